namespace SelveVia.Models.Enums
{
    /// <summary>
    /// An unset field reads as Unknown (0).
    /// </summary>
    public enum TicketSentStatus
    {
        Unknown = 0,
        // the states below are "official" states, live in code
        NoSendAttempted = 1,
        FirstSendAttempt = 2,
        AdditionalSendAttempt = 3,
        SendFailed = 4,
        SendSucceeded = 5,
        // send outcomes below, not states
        NotSentDueToNoConnection = 6,
        TransferredTicket = 7,
    }
}
