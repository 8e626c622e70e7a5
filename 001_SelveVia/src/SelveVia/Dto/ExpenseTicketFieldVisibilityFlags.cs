namespace SelveVia.Dto
{
    /// <summary>
    /// The visibility of a ticket configuration's fields. The configuration stores each field's
    /// flags as AvailableRequiredFlags; None is the value of a field that is not shown.
    /// </summary>
    public static class ExpenseTicketFieldVisibilityFlags
    {
        public const AvailableRequiredFlags None = AvailableRequiredFlags.None;
    }
}
