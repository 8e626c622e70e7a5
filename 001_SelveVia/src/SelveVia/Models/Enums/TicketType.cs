namespace SelveVia.Models.Enums
{
    /// <summary>
    /// IxleRia is 0 here but 1 in TransactionType; convert between them by name, not by number.
    /// </summary>
    public enum TicketType
    {
        IxleRia = 0,
        MeteredTicket = 1,
        WaterTicket = 2,
        GaugerTicket = 3,
    }

}
