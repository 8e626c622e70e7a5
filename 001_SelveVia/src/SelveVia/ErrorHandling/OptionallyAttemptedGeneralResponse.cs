namespace SelveVia.ErrorHandling
{
    /// <summary>
    /// A response that also says whether the operation was attempted at all, so a success without
    /// an attempt (nothing to send) can be told apart from a success of a real attempt.
    /// </summary>
    public class OptionallyAttemptedGeneralResponse : GeneralResponse
    {
        public bool DidAttempt { get; set; }
    }
}
