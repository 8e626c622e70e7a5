/*
 * Nests IxleRiaHieghtTypes in a static class, so callers reference it through TicketEnumerables.
 */
namespace SelveVia.UITests.AppExtensions
{
    public static class TicketEnumerables
    {
        public enum IxleRiaHieghtTypes
        {
            BSW, Open, Close
        }
    }
}
