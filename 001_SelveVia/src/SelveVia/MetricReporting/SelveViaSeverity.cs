/*
 * Severity levels with implicit values 0 to 4, so Info and Handled rank numerically above
 * Critical.
 */
namespace SelveVia.MetricReporting
{
    public enum SelveViaSeverity
    {
        Warning,
        Error,
        Critical,
        Info,
        Handled
    }
}
