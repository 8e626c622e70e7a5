using SelveVia.Enums;
using SelveVia.Dto;
using SelveVia.ErrorHandling;
using SelveVia.Models;
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace SelveVia.Interfaces
{
    /// <summary>
    /// Database for all our other data aside from anything using a normal XML object or a model
    /// </summary>
    public interface ILocalDataBase
    {
        /// <summary>
        /// Credentials and profile of the loaded user; changes persist only after the matching Save
        /// call.
        /// </summary>
        string ApiKey { get; set;}
        string Username { get; set;}
        string Password { get; set;}
        int ServerUserKey { get; set; }
        string PhoneNumber { get; set; }
        ServerUserRole UserRole { get; set; }
        int CompanyId { get; set; }
        string FirstName { get; set;}
        string LastName { get; set; }
        string LastLoggedInUser { get; set;}
        /// <summary>
        /// Local PIN for quick login; kept apart from the server password.
        /// </summary>
        string PIN{ get; set; }
        bool RememberMe { get; set; }
        /// <summary>
        /// False until user data has been loaded; read the user fields only after it is true.
        /// </summary>
        bool IsUserInfoLoaded { get; }
        /// <summary>
        /// Used when logging in as a driver to determine if they can IFTA their times for wait changes,
        /// unhooking, running ticket docks, or unloading
        /// </summary>
        bool SupportsExpenseTicketActivities { get; set; }
        /// <summary>
        /// Null until the user has entered a PIN.
        /// </summary>
        DateTime? LastPinEntryTimeUtc { get; set; }
        /// <summary>
        /// This isn't saved locally yet, but is supposed to be cloud initiated on a dynamic basis
        /// </summary>
        ServerRequestedStartupAction RequestedStartupAction { get; set; }
        /// <summary>
        /// Null until a first full sync has run.
        /// </summary>
        DateTime? LastFullSyncDateUtc { get; }
        /// <summary>
        /// Not nullable, unlike the full sync date.
        /// </summary>
        DateTime LastQuickSyncDateUtc { get; }
        /// <summary>
        /// Filters used by the last full sync, so a later sync can tell when they change.
        /// </summary>
        string LastFullSyncFilters { get; }

        Task<GeneralResponse> LoadSharedUserData();
        /// <summary>
        /// The caller member name is filled in by the compiler, recording which method asked for
        /// the save.
        /// </summary>
        Task<GeneralResponse> SaveSharedUserData([CallerMemberName] string caller = null);

        Task<GeneralResponse> SaveUserCreatedData();
        /// <summary>
        /// Saves the given data under the given API key rather than for the current user.
        /// </summary>
        Task<GeneralResponse> SaveUserCreatedData(string apiKey, object userData);
        /// <summary>
        /// Accepts an email or an API key to pick the user's data.
        /// </summary>
        GeneralResponse LoadUserCreatedData(string emailOrApiKey);
        /// <summary>
        /// Sets up an empty user entry and data store for that key.
        /// </summary>
        void CreateNewUserAndUserCreatedData(string emailOrApiKey);
        /// <summary>
        /// Tries to load the local data for a specific user
        /// </summary>
        /// <param name="userKey">The key associated with the user's data</param>
        /// <param name="localData">The local data for a specific user if found</param>
        /// <returns>Succes or failure of the operation with further info</returns>
        GeneralResponse TryLoadAndAssignLocalData(string userKey, out ILocalDataBase localData);
        /// <summary>
        /// Adds a ticket to the current user's created data; the result reports whether it
        /// succeeded.
        /// </summary>
        GeneralResponse AddUserCreatedIxleRia(IxleRiaModel ixleRia);
        GeneralResponse AddUserCreatedMeteredTicket(MeteredTicket meteredTicket);

        // Server data methods below
        Task<GeneralResponse> SaveServerDataAsync(ServerDataType whatToSave = ServerDataType.All);
        /// <summary>
        /// Synchronous and async loads of the server data; ServerDataType lets a save cover only
        /// part of it.
        /// </summary>
        GeneralResponse LoadServerData();
        Task<GeneralResponse> LoadServerDataAsync();

        /// <summary>
        /// Whether a user has been locked out for bad login
        /// </summary>
        bool IsLocallyLockedOut { get; set; }

        /// <summary>
        /// The counter for bad login attempts associated with all users
        /// </summary>
        int BadLoginAttemptCounter { get; set; }

        /// <summary>
        /// The time that a user has locally locked out at
        /// </summary>
        LoginAttempt LocalLockoutTimeStamp { get; set; }

        /// <summary>
        /// The last time they attempted to login, so that we can do a half measure of protection in case they restart the phone
        /// </summary>
        LoginAttempt LastBadLoginAttempt { get; set; }

        /// <summary>
        /// Used for logging out when you don't want to lose data for long periods of time
        /// </summary>
        void UnloadLocalUserAndUserCreatedData();
    }
}
