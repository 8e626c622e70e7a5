namespace SelveVia.Dto
{
    /// <summary>
    /// The server's reply to a user registration; ApiKey is used on later calls.
    /// </summary>
    public class RegisterUserResponseDto
    {
        public int UserId { get; set; }

        public string ApiKey { get; set; } = "";

        public int CompanyId { get; set; }

        public string CompanyName { get; set; } = "";

        public bool IsReRegistering { get; set; }

        /// <summary>
        /// Drivers only, this is a flag to store if they have a signature already stored server
        /// side, so that they don't need to sign or wait for a sync to view tickets that may
        /// require their signature.
        /// </summary>
        public bool HasSignature { get; set; }
    }
}
