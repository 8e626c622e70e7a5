/*
 * Expense ticket location kinds numbered 0 to 6; Unspecified is zero, the default.
 */
namespace SelveVia.Enums
{
    public enum ExpenseTicketLocationType
    {
        Unspecified = 0,
        PredefinedFacility = 1,
        ManuallyEnteredFacility = 2,
        Tank = 3,
        NoDestination = 4,
        WellSite = 5,
        Reallocate = 6
    }
}
