using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SelveVia.Interfaces;
using SelveVia.Models;
using SelveVia.ErrorHandling;
using SelveVia.Dto;
using SelveVia.Enums;
using SelveVia.MetricReporting;

namespace SelveVia.Managers
{
    /// <summary>
    /// Handles saving, loading and tracking of user login state and local user data.
    /// </summary>
    public abstract class PasswordLoginManagerBase : IPasswordLoginManager, ILoginManager
    {
        /// <summary>
        /// The number of bad login attempts that will trigger a client side lockout.
        /// </summary>
        private const int MaxNumberOfLoginAttempts = 5;

        /// <summary>
        /// The amount of time in minutes that the client will lock out the phone from trying to login once the <see cref="MaxNumberOfLoginAttempts"/> has been reached.
        /// </summary>
        private const double MinutesToLockoutDevice = 5;

        /// <summary>
        /// The amount of time that must past without another bad login attempt before the bad attempt counter is reset.
        /// </summary>
        private const int MinutesUntilBadAttemptCounterRefresh = 2;

        /// <summary>
        /// Gets an existing user or creates one if it doesn't exist.
        /// </summary>
        public abstract UserBase User { get; }

        /// <summary>
        /// Calls the server to log in with the given credentials.
        /// </summary>
        /// <param name="dto">The login credentials.</param>
        /// <returns>A task that returns the result of the remote login.</returns>
        protected abstract Task<LoginResponse> CallRemoteLoginAsync(LoginDTO dto);

        /// <summary>
        /// Gets the login email for this user.
        /// </summary>
        public string Username => Container.Get<ILocalDataBase>().Username;

        /// <summary>
        /// Gets the login password for this user.
        /// </summary>
        public string Password => Container.Get<ILocalDataBase>().Password;

        /// <summary>
        /// A boolean designating whether the user wants to remember their password or not.
        /// </summary>
        public bool RememberMe => Container.Get<ILocalDataBase>().RememberMe;

        /// <summary>
        /// Gets or sets the user's pin code that can be used to login if the user doesnt want to or cannot log in with a password.
        /// </summary>
        public string PIN
        {
            get { return Container.Get<ILocalDataBase>().PIN; }
            set
            {
                Container.Get<ILocalDataBase>().PIN = value;
            }
        }

        /// <summary>
        /// Gets the api key for this user.
        /// </summary>
        public string ApiKey => Container.Get<ILocalDataBase>().ApiKey;

        /// <summary>
        /// Gets the user's id on the server.
        /// </summary>
        public int ServerId => Container.Get<ILocalDataBase>().ServerUserKey;

        /// <summary>
        /// Gets the user's first name.
        /// </summary>
        public string FirstName => Container.Get<ILocalDataBase>().FirstName;

        /// <summary>
        /// Gets the user's last name.
        /// </summary>
        public string LastName => Container.Get<ILocalDataBase>().LastName;

        /// <summary>
        /// Gets or sets the utc time corresponding to the last time the user enters their PIN.
        /// </summary>
        public DateTime? LastPinEntryTimeUtc
        {
            get { return Container.Get<ILocalDataBase>().LastPinEntryTimeUtc; }
            set
            {
                Container.Get<ILocalDataBase>().LastPinEntryTimeUtc = value;
            }
        }

        /// <summary>
        /// Gets or sets the user's company name.
        /// </summary>
        public string Company { get; set; }

        /// <summary>
        /// Gets the value determining if a company has been assigned to this user.
        /// </summary>
        public int? CompanyId => Username != null ? Container.Get<ILocalDataBase>().CompanyId : (int?)null;

        /// <summary>
        /// Gets a value indicating whether any user is logged in.
        /// </summary>
        public bool IsAnyUserLoggedIn => !string.IsNullOrEmpty(ApiKey) && Container.Get<ILocalDataBase>().IsUserInfoLoaded;

        public bool ForceAutoSyncOnLogin { get; set; }

        /// <summary>
        /// Saves last logged in user and saves user data. Call this when the user explicitly logs out.
        /// </summary>
        public void LogOut()
        {
            Container.Get<IMetricReporting>().Track(nameof(PasswordLoginManagerBase), "Method", nameof(LogOut));

            Container.Get<ILocalDataBase>().SaveSharedUserData(nameof(LogOut));
            Container.Get<ILocalDataBase>().UnloadLocalUserAndUserCreatedData();
        }

        /// <summary>
        /// Saves the last logged in user to persistence.
        /// </summary>
        /// <returns>A task that performs the save operation and returns a general response.</returns>
        protected async Task<GeneralResponse> SaveLastLoggedInUser()
        {
            Container.Get<ILocalDataBase>().LastLoggedInUser = Username;
            return await Container.Get<ILocalDataBase>().SaveSharedUserData(nameof(SaveLastLoggedInUser));
        }

        /// <summary>
        /// Logs in asynchronously. First it attempts a remote login if <paramref name="shouldCheckServerFirst"/> is true or if the last logged in user is different than the one attempting to log in here.
        /// If it is unable to perform a remote login due to connectivity or service issues (not due to causes such as a failed login) then it will attempt to perform a local login.
        /// If <paramref name="shouldCheckServerFirst"/> is set to false, it will attempt to perform a local login using <see cref="PerformLocalLogin(string, string, bool)"/> first.
        /// If a local login fails due to connectivity/service issues (not due to causes such as a failed login) it will attempt to perform a remote login.
        /// </summary>
        /// <param name="email">The user's email.</param>
        /// <param name="password">The user's password.</param>
        /// <param name="rememberMe">True to save the user's credentials locally, false otherwise.</param>
        /// <param name="shouldCheckServerFirst">True to perform a remote login before performing a local login, false to perform a local login before performing a remote login.</param>
        /// <returns>An asynchronous task that returns a LoginResponse that contains the result of the login.</returns>
        public async Task<LoginResponse> TryPerformLoginAsync(string email, string password, bool rememberMe, bool shouldCheckServerFirst = true)
        {
            // Stored usernames are lowercased too (see PerformRemoteLoginAsync), so the Username
            // == email check below and the local data lookup ignore case.
            email = email.ToLowerInvariant();

            var response = new LoginResponse();

            // One timestamp is used for the counter refresh, the lockout check and the counter
            // update, so all three see the same moment. It is device system time, the same clock
            // as the stored LoginAttempt.SystemTimeStamp values, not UtcNow.
            var loginAttemptTimeStamp = Container.Get<IDevice>().CurrentSystemTime;

            // The refresh must run before the lockout check. It clears only the counter and
            // LastBadLoginAttempt after 2 idle minutes. IsLocallyLockedOut is left alone and
            // expires separately after 5 minutes.
            CheckIfTimeToRefreshBadAttemptCounter(loginAttemptTimeStamp);
            // While locked out, no login is attempted and the counter is not touched, so attempts
            // made during a lockout neither count nor extend it.
            response = CheckIfLockedOutLocally(loginAttemptTimeStamp);

            if (response.Succeeded)
            {
                // Local-first is used only when the caller asks for it and the same user is
                // already loaded. Every other case goes to the server first.
                if (!shouldCheckServerFirst && IsAnyUserLoggedIn && Username == email)
                {
                    response = await PerformLocalLogin(email, password, rememberMe);

                    // Performing a local login will set the Message to why the login failed. Remote login must be performed to determine if the login failure is due to bad login or connectivity failure
                    if (!response.Succeeded)
                    {
                        // A local failure cannot tell a wrong password from a stale local
                        // password, so the server decides. If the server is unreachable, the local
                        // failure stands with an offline message.
                        response = await PerformRemoteLoginAsync(email, password, rememberMe);

                        if (response.IsConnectivityFailure)
                        {
                            response.Message = "Could not log in with this username and password. This device is not connected to a network, so this username and password cannot be verified.\n\nIf you believe this username and password are correct, please attempt to log in while connected to a network.";
                        }
                    }
                }
                else
                {
                    // A server rejection is final. Only a connectivity failure falls back to the
                    // local password check.
                    response = await PerformRemoteLoginAsync(email, password, rememberMe);

                    if (response.IsConnectivityFailure)
                    {
                        response = await PerformLocalLogin(email, password, rememberMe);

                        if (!response.Succeeded)
                        {
                            response.Message = "Could not log in with this username and password. This device is not connected to a network, so this username and password cannot be verified.\n\nIf you believe this username and password are correct, please attempt to log in while connected to a network.";
                        }
                    }
                }

                // The counter is updated once per call, using the final response. Example: the
                // server is unreachable and the local login succeeds, so the counter resets to 0.
                await UpdateBadLoginAttemptCounter(response, loginAttemptTimeStamp);
            }

            return response;
        }

        /// <summary>
        /// Attempts to log in locally. Will fail if the given password doesn't match up with the local username's password or some unknown situation occurs loading the user.
        /// </summary>
        /// <param name="email">The user's email / username.</param>
        /// <param name="password">The incoming password.</param>
        /// <param name="rememberMe">True to remember the user, false to not remember.</param>
        /// <returns>A task that returns a login response.</returns>
        public async Task<LoginResponse> PerformLocalLogin(string email, string password, bool rememberMe)
        {
            // Matches the lowercase form used when the user was stored.
            email = email.ToLowerInvariant();

            var success = false;
            var response = new LoginResponse();
            

            // Success needs a successful load, a non-null database with user info loaded, and an
            // exact, case-sensitive password match. This method neither checks the lockout nor
            // updates the counter; TryPerformLoginAsync does both around it.
            if (Container.Get<ILocalDataBase>().TryLoadAndAssignLocalData(email, out ILocalDataBase dataBase).Succeeded && dataBase != null && dataBase.IsUserInfoLoaded)
                success = dataBase.Password == password;
            
            
            response.Succeeded = success;

            if (success)
            {
                // A failed load of user-created data does not fail the login. A fresh record is
                // created, and the load message is returned on a succeeded response.
                var loadResponse = Container.Get<ILocalDataBase>().LoadUserCreatedData(email);

                if (!loadResponse.Succeeded)
                {
                    response.Message = loadResponse.Message;
                    Container.Get<ILocalDataBase>().CreateNewUserAndUserCreatedData(email);
                }

                // Saves only when the flag actually changes, so an ordinary login causes no
                // user-data write here.
                if (Container.Get<ILocalDataBase>().RememberMe != rememberMe)
                {
                    Container.Get<ILocalDataBase>().RememberMe = rememberMe;
                    await Container.Get<ILocalDataBase>().SaveUserCreatedData();
                }

                //Set LastLoggedInUser and save shared data
                await SaveLastLoggedInUser();
            }
            else
            {
                response.Message = "Could not log in with this username/password. Please try again.";
            }

            return response;
        }

        /// <summary>
        /// Attempts to log in locally. Will fail if the given PIN doesn't match up with the pin provided by the phone or if there is no username given. If the user was already
        /// logged in the login will succeed on PIN alone.
        /// </summary>
        /// <param name="email">The username or email of the user to log in</param>
        /// <param name="pin">The PIN of the user.</param>
        /// <returns>A task that returns a login response.</returns>
        public async Task<LoginResponse> PerformLocalPinLogin(string email, string pin)
        {
            // This initial value is replaced by the lockout check on the next lines.
            var response = new LoginResponse { Succeeded = true };
            email = email.ToLowerInvariant();
            var loginAttemptTimeStamp = Container.Get<IDevice>().CurrentSystemTime;

            CheckIfTimeToRefreshBadAttemptCounter(loginAttemptTimeStamp);
            response = CheckIfLockedOutLocally(loginAttemptTimeStamp);

            if (response.Succeeded)
            {
                // A failed load counts as a bad attempt just like a wrong PIN, because
                // loadResponse is what feeds the counter.
                var loadResponse = Container.Get<ILocalDataBase>().TryLoadAndAssignLocalData(email, out ILocalDataBase dataBase);

                if (loadResponse.Succeeded && dataBase != null && dataBase.PIN != pin)
                {
                    loadResponse = GeneralResponse.UnsuccessfulResponse;
                    loadResponse.Message = Strings.Get("T_IncorrectPin_PinLogin");
                }

                response.Succeeded = loadResponse.Succeeded;

                // The counter is updated before any user data is loaded, so a later load failure
                // is not counted as a bad attempt.
                await UpdateBadLoginAttemptCounter(loadResponse, loginAttemptTimeStamp);

                if (response.Succeeded)
                {
                    // If a user is already logged in, their loaded data is kept and the matching
                    // PIN alone completes the login.
                    if (!IsAnyUserLoggedIn)
                    {
                        var localLoginResponse = Container.Get<ILocalDataBase>().LoadUserCreatedData(email);

                        if (!localLoginResponse.Succeeded)
                        {
                            response.Message = localLoginResponse.Message;
                            Container.Get<ILocalDataBase>().CreateNewUserAndUserCreatedData(email);
                        }
                    }

                    // Uses wall-clock UTC, unlike the device system time used by the lockout
                    // logic.
                    Container.Get<ILocalDataBase>().LastPinEntryTimeUtc = DateTime.UtcNow;

                    await Container.Get<ILocalDataBase>().SaveUserCreatedData();

                    await SaveLastLoggedInUser();
                }
                else
                {
                    // Every failure, including a failed load, reaches the caller as the
                    // incorrect-PIN message.
                    response.Message = Strings.Get("T_IncorrectPin_PinLogin");
                }
            }

            return response;
        }

        /// <summary>
        /// A private helper method to log in and modify local properties based on the product of the call to <see cref="CallRemoteLoginAsync(LoginDTO)"/>.
        /// Once the total login has completed all pertinent data will have been saved to the phone.
        /// </summary>
        /// <param name="email">The email of the person to attempt to log in with.</param>
        /// <param name="password">The password of the person to attempt to log in with.</param>
        /// <param name="rememberMe">True to remember the credentials locally, false otherwise.</param>
        /// <returns>The asynchronous task that returns the results of the login attempt.</returns>
        private async Task<LoginResponse> PerformRemoteLoginAsync(string email, string password, bool rememberMe)
        {
            var localDb = Container.Get<ILocalDataBase>();
            var needsToSaveServerData = false;

            email = email.ToLowerInvariant();

            LoginResponse loginResponse = new LoginResponse();

            // Call the server and attempt to perform the login to get the user's information
            loginResponse = await CallRemoteLoginAsync(new LoginDTO { Email = email, Password = password });

            // Store the password and username to the phone
            if (loginResponse.Succeeded)
            {
                // This must be compared before Username is overwritten with email further down.
                var userDoesNotMatch = Username != email;

                // Stored data is loaded only when no user is loaded or the user changes. Otherwise
                // the in-memory data of the same user is kept.
                if (!IsAnyUserLoggedIn || userDoesNotMatch)
                {
                    var loadResponse = Container.Get<ILocalDataBase>().LoadUserCreatedData(email);

                    if (!loadResponse.Succeeded)
                    {
                        loginResponse.Message = loadResponse.Message;
                        Container.Get<ILocalDataBase>().CreateNewUserAndUserCreatedData(email);
                    }
                }

                Company = loginResponse.CompanyName;

                var userInfo = new Dictionary<string, string>
                {
                    { "email", email },
                    { "UserId", loginResponse.UserId.ToString() }
                };

                Container.Get<IMetricReporting>().Identify(loginResponse.UserId.ToString(), userInfo);

                // Values go partly to User and partly to localDb. User.PIN is cleared on every
                // successful remote login.
                User.ApiKey = loginResponse.ApiKey;
                User.CompanyId = loginResponse.CompanyId;
                localDb.Password = password;
                localDb.Username = email;
                User.UserServerId = loginResponse.UserId;
                localDb.RememberMe = rememberMe;
                User.PIN = null;
                User.FirstName = loginResponse.FirstName;
                User.LastName = loginResponse.LastName;
                localDb.PhoneNumber = loginResponse.PhoneNumber;

                // Server data is saved later only if this flag changed, to avoid a full
                // server-data save on each login.
                if (localDb.SupportsExpenseTicketActivities != loginResponse.SupportsExpenseTicketActivities)
                {
                    needsToSaveServerData = true;

                    localDb.SupportsExpenseTicketActivities = loginResponse.SupportsExpenseTicketActivities;
                }

                // A role id outside ServerUserRole is stored as Unknown in localDb only. In that
                // case User.UserRole keeps its previous value.
                if (!Enum.IsDefined(typeof(ServerUserRole), loginResponse.RoleId))
                {
                    localDb.UserRole = ServerUserRole.Unknown;
                }
                else
                {
                    localDb.UserRole = (ServerUserRole)loginResponse.RoleId;
                    User.UserRole = (ServerUserRole)loginResponse.RoleId;
                }
            }

            // The saves run in order, and each runs only if the previous step succeeded. Any
            // failed save turns the login into a failure carrying the save's message, even though
            // the server accepted the credentials.
            if (loginResponse.Succeeded)
            {
                var saveDataResponse = await Container.Get<ILocalDataBase>().SaveUserCreatedData();

                if (!saveDataResponse.Succeeded)
                {
                    loginResponse.Succeeded = saveDataResponse.Succeeded;
                    loginResponse.Message = saveDataResponse.Message;
                }
            }

            if (loginResponse.Succeeded)
            {
                // Set the LastLoggedInUser independent of any PIN-specific operations
                var response = await SaveLastLoggedInUser();

                if (!response.Succeeded)
                {
                    loginResponse.Succeeded = response.Succeeded;
                    loginResponse.Message = response.Message;
                }
            }

            if (loginResponse.Succeeded && needsToSaveServerData)
            {
                var saveServerDataResponse = await Container.Get<ILocalDataBase>().SaveServerDataAsync(ServerDataType.All);

                if (!saveServerDataResponse.Succeeded)
                {
                    loginResponse.Succeeded = saveServerDataResponse.Succeeded;
                    loginResponse.Message = saveServerDataResponse.Message;
                }
            }

            // On a server failure, the response from CallRemoteLoginAsync is returned unchanged,
            // including IsConnectivityFailure.
            return loginResponse;
        }

        /// <summary>
        /// Checks if the last bad login attempt was more than <see cref="MinutesUntilBadAttemptCounterRefresh"/> minutes ago. If so it resets the internal variables
        /// relating to the bad login attempt counter. Saves all shared user data on refresh.
        /// </summary>
        /// <param name="loginAttemptTimeStamp">The timestamp of the login attempt.</param>
        private void CheckIfTimeToRefreshBadAttemptCounter(TimeSpan loginAttemptTimeStamp)
        {
            var localDb = Container.Get<ILocalDataBase>();
            var lastLoginAttempt = localDb.LastBadLoginAttempt;

            if (lastLoginAttempt != null)
            {
                // Example: last bad attempt at system time 10:00 and a new attempt at 10:02 give
                // 2:00 - 2:00 = 0, so the counter resets. An attempt at 10:01:30 leaves 0:30, and
                // the counter is kept.
                var timeUntilCounterRefresh = TimeSpan.FromMinutes(MinutesUntilBadAttemptCounterRefresh) - (loginAttemptTimeStamp - lastLoginAttempt.SystemTimeStamp);

                if (timeUntilCounterRefresh <= TimeSpan.Zero)
                {
                    localDb.BadLoginAttemptCounter = 0;
                    localDb.LastBadLoginAttempt = null;

                    localDb.SaveSharedUserData(nameof(CheckIfTimeToRefreshBadAttemptCounter));
                }
            }
        }

        /// <summary>
        /// Checks if this user has to wait locally because they have locked themselves out from exceeded login attempts. If this is the case,
        /// it will determine the amount of time that has to pass before this user can try to login again and inform them of that fact.
        /// </summary>
        /// <param name="loginAttemptTimeStamp">The timestamp of the login attempt.</param>
        private LoginResponse CheckIfLockedOutLocally(TimeSpan loginAttemptTimeStamp)
        {
            var response = new LoginResponse { Succeeded = true };
            var localDb = Container.Get<ILocalDataBase>();
            var isLocallyLockedOut = localDb.IsLocallyLockedOut;

            if (isLocallyLockedOut)
            {
                var localLockoutTimeStamp = localDb.LocalLockoutTimeStamp;

                if (localLockoutTimeStamp != null)
                {
                    // Example: locked at 100:00 and an attempt at 102:30 give 5:00 - 2:30 = 2:30,
                    // shown as "2 minutes 30 seconds". Only the Minutes and Seconds parts are
                    // shown, which covers the 5-minute range.
                    var lockoutTimeRemaining = TimeSpan.FromMinutes(MinutesToLockoutDevice) - (loginAttemptTimeStamp - localLockoutTimeStamp.SystemTimeStamp);

                    if (lockoutTimeRemaining <= TimeSpan.Zero)
                    {
                        // Expiry also clears the counter, so the user gets a fresh set of 5
                        // attempts.
                        ResetLocalLockoutVariables();
                        isLocallyLockedOut = false;
                    }


                    if (isLocallyLockedOut)
                    {
                        var responseMessage = $"Too many login attempts, please wait {lockoutTimeRemaining.Minutes} minutes {lockoutTimeRemaining.Seconds} seconds and try again. " +
                                              $"If you continue to receive this message please contact support at (555) 010-0100 or support@helpdesk.example. ";

                        response.Message = responseMessage;
                        response.Succeeded = false;
                        response.IsConnectivityFailure = false;
                    }
                }
                else
                {
                    // A lockout flag without a timestamp is reported, not thrown. The lockout is
                    // then cleared, and this attempt proceeds as not locked out.
                    var ex = new NullReferenceException("localLockoutTimeStamp");

                    Container.Get<IMetricReporting>().Report(ex, nameof(PasswordLoginManagerBase), nameof(CheckIfLockedOutLocally), SelveViaSeverity.Error);

                    // Reset the local lockout variables if the "TimeStamp" is null
                    ResetLocalLockoutVariables();
                }
            }

            return response;
        }

        /// <summary>
        /// Resets the local lockout variables and saves the <see cref="ILocalDataBase"/> to persistence.
        /// </summary>
        private void ResetLocalLockoutVariables()
        {
            var localDb = Container.Get<ILocalDataBase>();

            localDb.LocalLockoutTimeStamp = null;
            localDb.LastBadLoginAttempt = null;
            localDb.BadLoginAttemptCounter = 0;
            localDb.IsLocallyLockedOut = false;

            localDb.SaveSharedUserData(nameof(ResetLocalLockoutVariables));
        }

        /// <summary>
        /// Updates the bad login attempt counter if the login attempt was a bad login. Saves the given data after performing any modifications.
        /// </summary>
        /// <param name="loginResponse">The result of the login attempt.</param>
        /// <param name="loginAttemptTimeStamp">The timestamp of the login attempt.</param>
        private async Task UpdateBadLoginAttemptCounter(GeneralResponse loginResponse, TimeSpan loginAttemptTimeStamp)
        {
            var localDb = Container.Get<ILocalDataBase>();

            if (loginResponse.Succeeded)
            {
                localDb.BadLoginAttemptCounter = 0;
            }
            else
            {
                var attemptValueShouldBeIncreased = true;

                // A rejection for an expired password means the credentials were right, so it
                // resets the counter instead of counting as a bad attempt.
                if (loginResponse is GeneralNetworkResponse networkResponse && networkResponse.ServerExceptionResponse?.ResponseCode == ServiceExceptionResponseCode.FailedLoginExpiredPassword)
                {
                    attemptValueShouldBeIncreased = false;
                    localDb.BadLoginAttemptCounter = 0;
                }

                if (attemptValueShouldBeIncreased)
                {
                    IncreaseBadLoginAttemptCounter();
                }
            }

            // Shared data is saved after every attempt, successful or not.
            await localDb.SaveSharedUserData(nameof(UpdateBadLoginAttemptCounter));
        }

        /// <summary>
        /// Increments the bad login attempt counter by 1 and sets the <see cref="ILocalDataBase.LocalLockoutTimeStamp"/> to the attempt and sets the
        /// <see cref="ILocalDataBase.IsLocallyLockedOut"/> to true if the <see cref="ILocalDataBase.BadLoginAttemptCounter"/> is equal to or is greater than <see cref="MaxNumberOfLoginAttempts"/>.
        /// Saves the Bad Login Attempt Counter after making the modifications.
        /// </summary>
        public void IncreaseBadLoginAttemptCounter(bool saveSharedUserData = false)
        {
            var localDb = Container.Get<ILocalDataBase>();

            localDb.BadLoginAttemptCounter++;
            // Takes a fresh device timestamp rather than the attempt timestamp the callers hold.
            var lastLoginAttempt = new LoginAttempt
            {
                WasLoginSuccessful = false,
                SystemTimeStamp = Container.Get<IDevice>().CurrentSystemTime
            };

            localDb.LastBadLoginAttempt = lastLoginAttempt;

            // The lockout starts on the transition only. Example: the 5th failure makes the
            // counter 5, which is >= 5, so the lockout begins with this attempt's time.
            if (!localDb.IsLocallyLockedOut && localDb.BadLoginAttemptCounter >= MaxNumberOfLoginAttempts)
            {
                localDb.IsLocallyLockedOut = true;
                localDb.LocalLockoutTimeStamp = lastLoginAttempt;
            }

            // Defaults to false. UpdateBadLoginAttemptCounter relies on that and saves once itself
            // afterwards.
            if (saveSharedUserData)
            {
                localDb.SaveSharedUserData(nameof(IncreaseBadLoginAttemptCounter));
            }
        }

        /// <summary>
        /// Resets the local lockout in case the phone was restarted in the middle of a local lock.
        /// </summary>
        public void ResetLocalLockoutAfterPhoneRestart()
        {
            var localDb = Container.Get<ILocalDataBase>();
            var currentTimeStamp = Container.Get<IDevice>().CurrentSystemTime;

            var isLocallyLockedOut = localDb.IsLocallyLockedOut;
            var localLockoutTimeStamp = localDb.LocalLockoutTimeStamp;

            if (isLocallyLockedOut)
            {
                if (localLockoutTimeStamp != null)
                {
                    //If the time stamp is more than the current time, it indicates that the phone has been restarted since the last login attempt.
                    if (localLockoutTimeStamp.SystemTimeStamp > currentTimeStamp)
                    {
                        localLockoutTimeStamp.SystemTimeStamp = currentTimeStamp;
                    }
                }
                else
                {
                    var ex = new NullReferenceException("localLockoutTimeStamp");

                    Container.Get<IMetricReporting>().Report(ex, nameof(PasswordLoginManagerBase), nameof(CheckIfLockedOutLocally), SelveViaSeverity.Error);

                    // Reset the local lockout variables if the "TimeStamp" is null
                    ResetLocalLockoutVariables();
                }

                //If the time stamp is more than the current time, it indicates that the phone has been restarted since the last login attempt.
                if (localDb.LastBadLoginAttempt != null && localDb.LastBadLoginAttempt.SystemTimeStamp > currentTimeStamp)
                {
                    localDb.LastBadLoginAttempt.SystemTimeStamp = currentTimeStamp;
                }

                // Saves only when a lockout was active.
                localDb.SaveSharedUserData(nameof(ResetLocalLockoutAfterPhoneRestart));
            }
        }
    }
}
