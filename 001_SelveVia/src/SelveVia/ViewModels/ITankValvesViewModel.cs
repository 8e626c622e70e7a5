namespace SelveVia.ViewModels
{
    /// <summary>
    /// Marks the view model of a tank valve diagram; nothing reads the diagram through this
    /// interface, so it has no members.
    /// </summary>
    public interface ITankValvesViewModel
    {
    }
}
