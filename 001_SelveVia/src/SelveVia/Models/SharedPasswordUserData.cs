using SelveVia.Dto;

namespace SelveVia.Models
{
    /// <summary>
    /// Used as a file to store data inside of a sql container
    /// All assetIds are shares wit eh host app UserData model
    /// that inherits off of RTCLoginData
    /// </summary>
    public class SharedPasswordUserData : UserAgnosticData
    {
        /// <inheritdoc />
        public string UserName { get; set; }
        
        /// <summary>
        /// Bad login attempt information
        /// </summary>
        public bool IsLocallyLockedOut { get; set; }
        /// <summary>
        /// The number of failed logins counted toward a local lockout.
        /// </summary>
        public int BadLoginAttemptCounter { get; set; }
        /// <summary>
        /// The time the local lockout took effect.
        /// </summary>
        public LoginAttempt LocalLockoutTimeStamp { get; set; }
        /// <summary>
        /// The saved sync filter state for this user.
        /// </summary>
        public string FullSyncFilters { get; set; }
        
        /// <summary>
        /// The last login attempt for this user
        /// </summary>
        public LoginAttempt LastBadLoginAttempt { get; set; }
    }
}
