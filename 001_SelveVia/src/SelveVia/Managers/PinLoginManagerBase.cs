using SelveVia.DataAccess;
using SelveVia.ErrorHandling;
using SelveVia.Interfaces;
using SelveVia.Models;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SelveVia.Managers
{
    /// <summary>
    /// Stores User Data and Settings, and contains login functionality.
    /// </summary>
    public class PinLoginManagerBase : IPinLoginManager, ILoginManager
    {
        /// <summary>
        /// The device's registered company.
        /// </summary>
        public DeviceCompany DeviceCompany
        {
            // This is stored in LocalDataTrucker, and the setter does not save. Only
            // AddCompanyLocally assigns it, and it saves afterwards.
            get => Container.Get<LocalDataTrucker>().DeviceCompany;
            private set => Container.Get<LocalDataTrucker>().DeviceCompany = value;
        }

        /// <summary>
        /// The Device Key, or null if not registered.
        /// </summary>
        public string DeviceKey => DeviceCompany?.AccessKey;

        /// <summary>
        /// Whether or not we are registered with a user independent of a company.
        /// </summary>
        public bool IsRegisteredAsIndividual => !IsRegisteredWithCompany & GetAllUsers().Any();

        /// <summary>
        /// Whether or not we are registered with a company.
        /// </summary>
        public bool IsRegisteredWithCompany => DeviceCompany != null;

        /// <summary>
        /// Last used api key. Used for pin-based login.
        /// </summary>
        public string LastLoggedInUserKey
        {
            get => Container.Get<LocalDataTrucker>().LastLoggedInUser;
            // Every assignment also saves shared user data.
            protected set
            {
                Container.Get<LocalDataTrucker>().LastLoggedInUser = value;
                Container.Get<LocalDataTrucker>().SaveSharedUserData(nameof(LastLoggedInUserKey));
            }
        }

        /// <summary>
        /// Whether or not we should be loading a new user to replace the current one
        /// </summary>
        public bool NeedsToLoadUser => User == null || string.IsNullOrEmpty(User.ApiKey);

        /// <summary>
        /// Our current user, or null if we have not registered.
        /// </summary>
        public PinLoginUserBase User => Container.Get<LocalDataTrucker>().CurrentUser;

        /// <summary>
        /// The api key our current user is logged in with
        /// </summary>
        public string UserApiKey { get; protected set; }

        /// <summary>
        /// The explicit interface member returns the same CurrentUser object, typed as UserBase.
        /// </summary>
        UserBase ILoginManager.User => Container.Get<LocalDataTrucker>().CurrentUser;

        /// <summary>
        /// Adds a register company from server
        /// </summary>
        /// <param name="deviceCompany">The company information registered by the device</param>
        public async Task<GeneralResponse> AddCompanyLocally(DeviceCompany deviceCompany)
        {
            var response = new GeneralResponse();
            response.Succeeded = true;

            if (deviceCompany == null)
            {
                response.Succeeded = false;
                response.Message = "Device company is null!";
            }

            // The Succeeded guard keeps this from dereferencing a null deviceCompany.
            if (response.Succeeded && string.IsNullOrEmpty(deviceCompany.AccessKey))
            {
                response.Succeeded = false;
                response.Message = "New company device has an invalid access key.";
            }

            // Save the company info
            if (response.Succeeded)
            {
                // The company is assigned before saving, so it stays set in memory even if the
                // save fails.
                DeviceCompany = deviceCompany;
                response = await Container.Get<LocalDataTrucker>().SaveSharedUserData(nameof(AddCompanyLocally));
            }

            return response;
        }

        /// <summary>
        /// Registers a new user
        /// </summary>
        /// <param name="newUser">The user to register.</param>
        public async Task<GeneralResponse> AddNewUser(PinLoginUserBase newUser)
        {
            var response = new GeneralResponse();
            response.Succeeded = true;

            if (string.IsNullOrEmpty(newUser.ApiKey))
            {
                response.Succeeded = false;
                response.Message = "New user has an invalid user key";
            }

            if (response.Succeeded)
            {
                // UserApiKey is set before the create and save steps and stays set if they fail.
                // Each later step runs only if the previous one succeeded.
                UserApiKey = newUser.ApiKey;
                response = Container.Get<LocalDataTrucker>().CreateUserCreatedData(newUser);

                if (response.Succeeded)
                {
                    response = await Container.Get<LocalDataTrucker>().SaveUserCreatedData(newUser.ApiKey);
                }

                if (response.Succeeded)
                {
                    response = await Container.Get<LocalDataTrucker>().AddNewUserToSharedData(newUser, true);
                }
            }

            return response;
        }

        /// <summary>
        /// Updates an existing user
        /// </summary>
        /// <param name="newUser">The user to update.</param>
        public async Task<GeneralResponse> UpdateExistingUser(PinLoginUserBase newUser)
        {
            var response = new GeneralResponse();
            response.Succeeded = true;

            if (string.IsNullOrEmpty(newUser.ApiKey))
            {
                response.Succeeded = false;
                response.Message = "New user has an invalid user key";
            }

            if (response.Succeeded)
            {
                UserApiKey = newUser.ApiKey;
                // Unlike AddNewUser, this does not touch the shared user list.
                response = Container.Get<LocalDataTrucker>().UpdateUserData(newUser);

                if (response.Succeeded)
                {
                    response = await Container.Get<LocalDataTrucker>().SaveUserCreatedData(newUser.ApiKey);
                }
            }

            return response;
        }

        /// <summary>
        /// Gets all the users, including users that have not submitted their signatures and do not have API keys to log in
        /// </summary>
        /// <returns>A list of all users.</returns>
        public virtual IReadOnlyCollection<PinLoginUserBase> GetAllUsers()
        {
            // Null entries are filtered out. The result is always a new list and never null; it is
            // empty when there are no users.
            var list = new List<PinLoginUserBase>();
            var foundUsers = Container.Get<LocalDataTrucker>()
                .AllPinLoginUsers
                .Where(item => item != null);

            if (foundUsers != null && foundUsers.Any())
            {
                list.AddRange(foundUsers);
            }

            return list;
        }

        /// <summary>
        /// Login with Pin code to support first name and last name login in the phone
        /// </summary>
        /// <param name="userKey">Api Key of user</param>
        /// <param name="pin">pin of user</param>
        /// <param name="updateLastLoggedInUser">Whether or not to update the last logged in user property with this user. This should be used during the signature before tickets are saved.</param>
        /// <returns>The outcome of the login.</returns>
        public GeneralResponse Login(string userKey, string pin, bool updateLastLoggedInUser)
        {
            var response = GeneralResponse.UnsuccessfulResponse;
            try
            {
                PinLoginUserBase userInfo = null;

                // Both key and PIN must match. For duplicates the first match wins; no match gives
                // null, which yields "Could not find the user".
                userInfo = GetAllUsers()
                    .Where(item => item.UserKey == userKey && item.UserPin == pin)
                    .FirstOrDefault();

                response = LoginAndLoadDataFor(userInfo, updateLastLoggedInUser);
            }
            catch (System.Exception e)
            {
                response.Succeeded = false;
                // Exceptions become a failed response that carries the full exception text.
                response.Message = $"Failed to log in\n:{e.ToString()}";
            }

            return response;
        }

        /// <summary>
        /// Login without pin code to support password login or when the pin login is disabled in the phone
        /// </summary>
        /// <param name="userKey">Api Key of user</param>
        /// <param name="updateLastLoggedInUser">Whether or not to update the last logged in user property with this user.</param>
        /// <returns>The outcome of the login.</returns>
        public GeneralResponse ForceLoginWithoutPin(string userKey, bool updateLastLoggedInUser)
        {
            var response = GeneralResponse.UnsuccessfulResponse;

            try
            {
                PinLoginUserBase userInfo = null;

                // Matches by key alone, with no PIN check.
                userInfo = GetAllUsers()
                    .Where(item => item.UserKey == userKey)
                    .FirstOrDefault();

                response = LoginAndLoadDataFor(userInfo, updateLastLoggedInUser);

            }
            catch (System.Exception e)
            {
                response.Succeeded = false;
                response.Message = $"Failed to log in\n:{e.ToString()}";
            }

            return response;
        }

        /// <summary>
        /// Logs in using the user information and updates all local variables
        /// </summary>
        /// <param name="foundUserInfo">The user information to log in with</param>
        /// <param name="updateLastLoggedInUser">Whether or not to update the last logged in user property with this user. This should be used during the signature before tickets are saved.</param>
        /// <returns>The outcome of the login.</returns>
        private GeneralResponse LoginAndLoadDataFor(PinLoginUserBase foundUserInfo, bool updateLastLoggedInUser)
        {
            var response = GeneralResponse.UnsuccessfulResponse;

            // Unable to find user
            if (foundUserInfo == null)
            {
                response.Succeeded = false;
                response.Message = "Could not find the user";
            }
            else if (string.IsNullOrEmpty(foundUserInfo.UserKey))
            {
                response.Succeeded = false;
                response.Message = "The user does not have an API key";
            }
            else
            {
                // Determine if the last login was a different user
                var lastLoggedInUser = LastLoggedInUserKey;
                UserApiKey = foundUserInfo.ApiKey;
                var userIsNew = lastLoggedInUser != foundUserInfo.ApiKey;

                response.Succeeded = true;

                // Data is reloaded when the user differs from either the last logged-in user or
                // the one currently loaded. Otherwise the in-memory data is kept.
                if (userIsNew || Container.Get<LocalDataTrucker>().CurrentUser?.ApiKey != foundUserInfo.ApiKey)
                {
                    // Try to load user created data from persistence
                    var loginResponse = Container.Get<LocalDataTrucker>().LoadUserCreatedData(foundUserInfo.ApiKey);

                    // Failed to load user created data from persistence, create a new user created data
                    if (!loginResponse.Succeeded)
                    {
                        // A failed load does not fail the login; a new empty record is created
                        // instead.
                        Container.Get<LocalDataTrucker>().CreateNewUserAndUserCreatedData(foundUserInfo.ApiKey);
                    }
                }

                if (response.Succeeded && updateLastLoggedInUser)
                {
                    // The setter of LastLoggedInUserKey also saves shared data.
                    LastLoggedInUserKey = foundUserInfo.ApiKey;
                }
            }
            return response;
        }

        /// <summary>
        /// Quick Login, prioritizes user logged in, then first user in phone, then null
        /// </summary>
        /// <returns>Results from the quick Login</returns>
        public GeneralResponse LoginWithFirstUser()
        {
            var response = new GeneralResponse
            {
                Succeeded = false
            };

            try
            {
                // Picks the first non-null user in stored order, whichever user is currently
                // logged in.
                var foundUser = GetAllUsers()
                    .FirstOrDefault();

                if (foundUser == null)
                {
                    response.Succeeded = false;
                    response.Message = "No user with valid API key found";
                }
                else
                {
                    // Passes false, so LastLoggedInUserKey is left unchanged.
                    response = LoginAndLoadDataFor(foundUser, false);

                    if (!response.Succeeded)
                    {
                        response.Message = "Unable to login with user key: " + foundUser.UserKey;
                    }
                }
            }
            catch (System.Exception e)
            {
                response.Succeeded = false;
                response.Message = e.Message;
            }

            return response;
        }

        /// <summary>
        /// Logs out the current user and unloads all local data without deleting any persisted information.
        /// </summary>
        public void Logout()
        {
            Container.Get<LocalDataTrucker>().UnloadLocalUserAndUserCreatedData();
        }

        /// <summary>
        /// Marks that the signature has been sent to the server, this will allow the user login without the signature screen
        /// </summary>
        public async Task<bool> MarkSignatureAsSent()
        {
            // Requires a loaded user. User is null when no user is loaded.
            User.HasSubmittedSignature = true;

            return (await Container.Get<LocalDataTrucker>().SaveSharedUserData(nameof(MarkSignatureAsSent))).Succeeded;
        }

        /// <summary>
        /// Sets the collection of signed, company users for this device.
        /// </summary>
        /// <param name="users">The users to save.</param>
        /// <returns>A task that performs the save then returns the result.</returns>
        public async Task<GeneralResponse> SetCompanyUsers(IEnumerable<PinLoginUserBase> users)
        {
            var response = new GeneralResponse();
            response.Succeeded = true;

            if (response.Succeeded)
            {
                response = await Container.Get<LocalDataTrucker>().ReplaceAllUsersWithInSharedData(users);
            }

            return response;
        }

        /// <summary>
        /// Update the default pin login user's state Id 
        /// </summary>
        /// <param name="stateId">Default State Id</param>
        public async Task<GeneralResponse> SetDefaultStateId(int stateId)
        {
            // Requires a loaded user, as in MarkSignatureAsSent.
            User.DefaultStateId = stateId;

            return await Container.Get<LocalDataTrucker>().SaveSharedUserData(nameof(SetDefaultStateId));
        }

        /// <summary>
        /// Delete a user from the collection of signed, company users for this device.
        /// </summary>
        /// <param name="user">The user to remove.</param>
        /// <returns>A task that performs the save then returns the result.</returns>
        public async Task<GeneralResponse> UnregisterUser(PinLoginUserBase user)
        {
            return await Container.Get<LocalDataTrucker>().RemoveUserFromSharedData(user);
        }
    }
}
