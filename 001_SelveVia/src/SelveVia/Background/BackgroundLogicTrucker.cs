/*
 * Runs one background sync pass for truckers. It first asks the subclass to send a single unsent
 * ticket, and runs the timed full sync only when that reports success without any attempt. The
 * full sync may temporarily log in the last logged-in user, sends all tickets, then calls the
 * subclass's CallSyncAllDataAsync. userToLogBackInAs is captured at the start of the pass and
 * loggedInAsDifferentUser is set by a successful temporary login.
 * PerformFinalBackgroundLogicCleanup, which the base class calls in its finally block after every
 * pass, uses both fields to restore or log out and then clears them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SelveVia.DataAccess;
using SelveVia.ErrorHandling;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.Remote;
using IxleRia.Models;

namespace SelveVia.Background
{
    public abstract class BackgroundLogicTrucker : SelveViaBackgroundLogicBase
    {
        /// <summary>
        /// API key of the user who was loaded when the pass began. When it is null or empty,
        /// UndoTemporaryLogin logs out instead of restoring a user.
        /// </summary>
        string userToLogBackInAs;
        /// <summary>
        /// Becomes true only after PerformTemporaryLogin succeeds, and gates whether cleanup
        /// changes the login at all.
        /// </summary>
        bool loggedInAsDifferentUser;

        /// <summary>
        /// BackgroundLogicAsync reads the result this way: Succeeded with DidAttempt false means no
        /// ticket was sent, so the full sync may run.
        /// </summary>
        protected abstract Task<GeneralNetworkResponse> SendFirstUnsentTicketAsync(CancellationToken ct, IPopup popup);
        /// <summary>
        /// Called only after ticket sending in PerformBackgroundSyncAsync has succeeded, and
        /// receives that sending response.
        /// </summary>
        protected abstract Task<GeneralNetworkResponse> CallSyncAllDataAsync(IPopup popup, GeneralNetworkResponse response, CancellationToken ct);

        protected override async Task<GeneralNetworkResponse> BackgroundLogicAsync(CancellationToken ct, IPopup popup)
        {
            var pinLoginManager = Container.Get<IPinLoginManager>();
            ct.ThrowIfCancellationRequested();

            if (popup != null)
            {
                await popup.ShowToast(Strings.Get(Strings.T.T_StartingBackgroundSync_Syncing));
            }

            var response = GeneralNetworkResponse.SuccessfulWithoutAttempt;

            // The current user is recorded before any temporary login can replace UserApiKey, so
            // cleanup can switch back to it.
            if (pinLoginManager.NeedsToLoadUser == false)
            {
                userToLogBackInAs = pinLoginManager.UserApiKey;
            }

            var resultOfSendingSingleTicket = await SendFirstUnsentTicketAsync(ct, popup);
            ct.ThrowIfCancellationRequested();

            // Send single ticket was either successful, failed, or could not find any ticket to sned (meaning we get this succeeded response)
            if (resultOfSendingSingleTicket.Succeeded == true && resultOfSendingSingleTicket.DidAttempt == false)
            {
                // Nothing was attempted - this means we didn't send anything
                response = await PerformBackgroundSyncAsync(ct, popup);
            }
            else
            {
                response = resultOfSendingSingleTicket;
            }
            return response;
        }

        /// <summary>
        /// Based on remote/local data, determines a user who has tickets that need to be sent
        /// </summary>
        protected virtual async Task<(GeneralNetworkResponse response, TruckerUserCreatedDataBase usersDataForTicketSending, string usersWhoseTicketsWillBeSentApiKey, bool local)> SendFirstUnsentTicketAsyncLogic<T>(CancellationToken ct, IPopup popup)
            where T : TruckerUserCreatedDataBase
        {
            // If user was changed here, it's always reverted to what it was before when the sync is completed, thanks to the wrap up logic in the base class
            TruckerUserCreatedDataBase usersDataForTicketSending = null;

            // This method only picks whose tickets to send and never sends anything itself. The
            // response it returns stays SuccessfulWithoutAttempt.
            var metricReporting = Container.Get<IMetricReporting>();
            metricReporting.TrackMethod();
            ct.ThrowIfCancellationRequested();

            var ticketSentResponse = GeneralNetworkResponse.SuccessfulWithoutAttempt;

            if (popup != null)
            {
                await popup.ShowToast(Strings.Get(Strings.T.T_CheckingLogin_Syncing));
            }

            bool local = false;
            string userKeyToLoadLifetimeDataFor = String.Empty;

            // The loaded user's local data wins whenever it has at least one item to send, and
            // local is then reported as true.
            if (Container.Get<IPinLoginManager>().NeedsToLoadUser == false)
            {
                var localUserData = Container.Get<LocalDataTrucker>().UserCreatedData;
                if (localUserData.GetUnsentData().TotalItemsToSend > 0)
                {
                    usersDataForTicketSending = localUserData;
                    userKeyToLoadLifetimeDataFor = Container.Get<IPinLoginManager>().UserApiKey;
                    local = true;
                }
            }

            ct.ThrowIfCancellationRequested();

            // Otherwise it falls back to any stored user with unsent documents of type T. If there
            // are none, it returns null data and an empty key.
            if (!local)
            {
                var userKeysAndDataWithTicketsToSend = Container.Get<TicketSenderTrucker>().GetUserKeysWithUnsentDocuments<T>();
                if (userKeysAndDataWithTicketsToSend.Any())
                {
                    userKeyToLoadLifetimeDataFor = DetermineWhichUserToSendTicketsFor(userKeysAndDataWithTicketsToSend.Keys.ToList());
                    usersDataForTicketSending = userKeysAndDataWithTicketsToSend[userKeyToLoadLifetimeDataFor];
                }
            }

            return (ticketSentResponse, usersDataForTicketSending, userKeyToLoadLifetimeDataFor, local);
        }

        async Task<GeneralNetworkResponse> PerformBackgroundSyncAsync(CancellationToken ct, IPopup popup)
        {
            var metricReporting = Container.Get<IMetricReporting>();
            metricReporting.TrackMethod(nameof(BackgroundLogicTrucker), nameof(PerformBackgroundSyncAsync));

            ct.ThrowIfCancellationRequested();

            // A sync runs if none has ever completed or if more than MinutesBetweenBackgroundSync
            // minutes have passed. For example, with the base value of 240, a sync three hours ago
            // (180 minutes) is skipped, while one five hours ago runs.
            var runSync = !Container.Get<ILocalDataBase>().LastFullSyncDateUtc.HasValue
                            || (DateTime.UtcNow - Container.Get<ILocalDataBase>().LastFullSyncDateUtc) > TimeSpan.FromMinutes(MinutesBetweenBackgroundSync);

            // If runSync is false, this untouched SuccessfulWithoutAttempt value is what gets
            // returned.
            var response = GeneralNetworkResponse.SuccessfulWithoutAttempt;

            ct.ThrowIfCancellationRequested();
            if (runSync)
            {
                if (popup != null)
                {
                    await popup.ShowToast(Strings.Get(Strings.T.T_CheckingLogin_Syncing));
                }

                // With no user loaded, the last logged-in user is logged in temporarily. Without a
                // stored last user, Succeeded becomes false and the later steps are skipped.
                if (Container.Get<IPinLoginManager>().NeedsToLoadUser)
                {
                    var lastLoggedInUser = Container.Get<LocalDataTrucker>().LastLoggedInUser;
                    if (!lastLoggedInUser.IsNullOrWhiteSpace())
                    {
                        var loginResponse = this.PerformTemporaryLogin(lastLoggedInUser);
                        response.SetFrom(loginResponse);
                    }
                    else
                    {
                        response.Succeeded = false;
                    }
                }
                else
                {
                    response.Succeeded = true;
                }

                // Sending runs only when a user is logged in; its result then gates the full sync
                // below.
                if (response.Succeeded)
                {
                    // The response is replaced by the sending result, so a send failure also
                    // blocks the full sync below.
                    response = await Container.Get<TicketSenderTrucker>().TrySendAllAsync(ct, WhatToSend.All);
                }

                ct.ThrowIfCancellationRequested();
                if (response.Succeeded)
                {
                    if (popup != null)
                    {
                        await popup.ShowToast(Strings.Get(Strings.T.T_Syncing_Syncing));
                    }
                    response = await CallSyncAllDataAsync(popup, response, ct);
                }
            }
            return response;
        }

        /// <summary>
        /// Returns UnsuccessfulResponse for an empty key or an unknown user. On success it sets
        /// loggedInAsDifferentUser, so that cleanup later undoes the login.
        /// </summary>
        GeneralResponse PerformTemporaryLogin(string userKey)
        {
            GeneralResponse response = GeneralResponse.UnsuccessfulResponse;
            if (!String.IsNullOrEmpty(userKey))
            {
                var userInfo = Container.Get<LocalDataTrucker>().GetUserInfo(userKey);
                if (userInfo != null)
                {
                    response = Container.Get<IPinLoginManager>().Login(userInfo.ApiKey, userInfo.UserPin, false);
                    if (!response.Succeeded)
                    {
                        response.Message = "Unable to login user\n" + response.Message;
                    }

                    if (response.Succeeded == true)
                    {
                        loggedInAsDifferentUser = true;
                    }
                }
                else
                {
                    response.Message = "Could not find user to login, userInfo is null";
                }
            }

            return response;
        }

        /// <summary>
        /// Restores the original user without a PIN, or logs out if there was none. It does this
        /// only after a temporary login happened, and resets both fields regardless so the next
        /// pass starts clean.
        /// </summary>
        void UndoTemporaryLogin()
        {
            if (loggedInAsDifferentUser)
            {
                if (!String.IsNullOrEmpty(userToLogBackInAs))
                {
                    Container.Get<IPinLoginManager>().ForceLoginWithoutPin(userToLogBackInAs, false);
                }
                else
                {
                    Container.Get<IPinLoginManager>().Logout();
                }
            }
            loggedInAsDifferentUser = false;
            userToLogBackInAs = null;
        }

        protected override void PerformFinalBackgroundLogicCleanup()
        {
            UndoTemporaryLogin();
        }


        /// <summary>
        /// Prefers the last logged-in user, otherwise takes the first key in list order. For
        /// example, keys [A, B] with last login B give B, and with last login C they give A. An
        /// empty list yields null.
        /// </summary>
        protected string DetermineWhichUserToSendTicketsFor(List<string> userKeysWithUnsentTickets)
        {
            var userKeyWithUnsentTicketsToUse = String.Empty;
            var lastLoggedInUserKey = Container.Get<IPinLoginManager>().LastLoggedInUserKey;

            // Always send the data for the last user to login, if possible
            if (userKeysWithUnsentTickets.Contains(lastLoggedInUserKey))
            {
                userKeyWithUnsentTicketsToUse = lastLoggedInUserKey;
            }
            else
            {
                userKeyWithUnsentTicketsToUse = userKeysWithUnsentTickets.FirstOrDefault();
            }

            return userKeyWithUnsentTicketsToUse;
        }
    }
}
