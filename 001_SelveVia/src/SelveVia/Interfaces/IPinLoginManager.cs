/*
 * Manages PIN login for users stored on the device and the device's registration with a company.
 * Callers log in with a user key and PIN or skip the PIN, and can choose whether to record that
 * user as the last one logged in. Users are added, updated, unregistered or replaced as a company
 * set through async calls that return GeneralResponse.
 */
using SelveVia.ErrorHandling;
using SelveVia.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SelveVia.Interfaces
{
    public interface IPinLoginManager : ILoginManager
    {
        string UserApiKey { get; }
        /// <summary>
        /// Hides the inherited ILoginManager.User with a PinLoginUserBase type, so code typed as
        /// ILoginManager reads the base member and implementers must supply both.
        /// </summary>
        PinLoginUserBase User { get; }
        string LastLoggedInUserKey { get; }
        bool NeedsToLoadUser { get; }
        GeneralResponse LoginWithFirstUser();
        GeneralResponse Login(string userKey, string pin, bool updateLastLoggedInUser);
        GeneralResponse ForceLoginWithoutPin(string userKey, bool updateLastLoggedInUser);
        Task<GeneralResponse> UnregisterUser(PinLoginUserBase user);
        Task<GeneralResponse> AddNewUser(PinLoginUserBase newUser);
        Task<GeneralResponse> UpdateExistingUser(PinLoginUserBase newUser);
        IReadOnlyCollection<PinLoginUserBase> GetAllUsers();
        Task<GeneralResponse> SetDefaultStateId(int stateId);
        Task<bool> MarkSignatureAsSent();
        Task<GeneralResponse> AddCompanyLocally(DeviceCompany deviceCompany);
        bool IsRegisteredWithCompany { get; }
        bool IsRegisteredAsIndividual { get; }
        /// <summary>
        /// Allows for one time registration by an admin so that drivers can directly login after the
        /// admin sets the entire app up
        /// </summary>
        string DeviceKey { get; }

        DeviceCompany DeviceCompany { get; }
        Task<GeneralResponse> SetCompanyUsers(IEnumerable<PinLoginUserBase> users);
        void Logout();
    }
}
