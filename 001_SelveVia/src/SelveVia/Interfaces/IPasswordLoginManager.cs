using SelveVia.ErrorHandling;
using System.Threading.Tasks;

namespace SelveVia.Interfaces
{
    public interface IPasswordLoginManager : ILoginManager
    {
        string ApiKey { get; }
        int ServerId { get; }
        string Username { get; }
        string FirstName { get; }
        string LastName { get; }
        string Password { get; }
        /// <summary>
        /// True when any user is logged in, not only the one whose values are shown.
        /// </summary>
        bool IsAnyUserLoggedIn { get; }
        string PIN { get; set; }
        bool RememberMe { get; }
        /// <summary>
        /// Null when the user has no company.
        /// </summary>
        int? CompanyId { get; }
        string Company { get; set; }
        /// <summary>
        /// Used to tell when we need to redirect them after a general timeout period to the driver name page
        /// </summary>
        System.DateTime? LastPinEntryTimeUtc { get; set; }
        /// <summary>
        /// Saves the shared user data right away only when asked, so lockout state survives a
        /// restart.
        /// </summary>
        void IncreaseBadLoginAttemptCounter(bool saveSharedUserData = false);
        /// <summary>
        /// Lets other things clean up after this call the way it should be when someone is logged out
        /// </summary>
        void LogOut();
        /// <summary>
        /// By default the server is tried first; passing false allows a purely local login.
        /// </summary>
        Task<LoginResponse> TryPerformLoginAsync(string email, string password, bool rememberMe, bool shouldCheckServerFirst = true);
        /// <summary>
        /// PIN login checks only the data stored on the device.
        /// </summary>
        Task<LoginResponse> PerformLocalPinLogin(string email, string pin);
        Task<LoginResponse> PerformLocalLogin(string email, string password, bool rememberMe);
		/// <summary>
		/// Restores lockout state after a restart, using the last bad attempt time.
		/// </summary>
		void ResetLocalLockoutAfterPhoneRestart();    
    }
}
