namespace SelveVia.Models.Enums
{
    /// <summary>
    /// default(TransactionType) is 0, which matches no member, so an unset value can be told apart.
    /// </summary>
    public enum TransactionType  
    {
        // no zero here, zero is intentionally not a member of this enum
        IxleRia = 1,
        MeteredTicket = 2,
    }

}
