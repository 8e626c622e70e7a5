namespace IxleRia.ViewModels
{
    /// <summary>
    /// Same numbers as SelveVia.ViewModels.OpenOrClose, but a separate type.
    /// </summary>
    public enum OpenOrClose
    {
        Open = 0,
        Close = 1
    }
}
