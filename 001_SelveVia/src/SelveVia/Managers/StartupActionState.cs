/*
 * Progress of the startup action check, with implicit values 0 (NotChecked) to 3.
 */
namespace SelveVia.Managers
{
    public enum StartupActionState
    {
        NotChecked,
        Checking,
        Failed,
        Succeeded
    }
}
