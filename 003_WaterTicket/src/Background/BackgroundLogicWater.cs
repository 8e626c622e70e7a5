/*
 * Sends the first unsent water ticket or freight charge for a user in the background, raises a
 * notification about it, and hands data sync to SyncerWater. The shared trucker logic chooses
 * whose data to send and returns a response that this override may replace. Sending goes through
 * the registered TicketSenderBase, and the user-created data is then saved either as the current
 * user's or under the sending user's key. Each later step runs only while the response so far has
 * succeeded, so a failed send skips both the save and the notification.
 */
using SelveVia;
using SelveVia.Background;
using SelveVia.DataAccess;
using SelveVia.Enums;
using SelveVia.ErrorHandling;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.Remote;
using IxleRia.Models;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using WaterTicket.DataAccess;
using WaterTicket.Models;

namespace WaterTicket.Background
{
    /// <summary>
    /// Abstract, so it is used only through a derived type.
    /// </summary>
    public abstract class BackgroundLogicWater
        : BackgroundLogicTrucker
    {
        #region Protected Methods

        protected override async Task<GeneralNetworkResponse> SendFirstUnsentTicketAsync(CancellationToken ct, IPopup popup = null)
        {
            // Null user data means there is nothing to send, an empty key also skips the send, and
            // the flag picks which store saves the data afterwards.
            var (ticketSentResponse, usersDataForTicketSending, userKeyForTicketSending, sendingDataForCurrentUser) = await SendFirstUnsentTicketAsyncLogic<WaterTicketUserCreatedData>(ct, popup);

            // Stops before any sending if cancellation arrived while the shared logic ran.
            ct.ThrowIfCancellationRequested();

            var response = GeneralNetworkResponse.SuccessfulWithoutAttempt;
            if (response.Succeeded && usersDataForTicketSending != null)
            {
                if (!string.IsNullOrEmpty(userKeyForTicketSending))
                {

                    if (popup != null) await popup.ShowToast(Strings.Get("T_SendingFirstUnsent_Syncing"));
                    var whatToSend = WhatToSend.First;
                    // Read before the send starts, so the notification below describes what was
                    // unsent when sending began.
                    var unsentData = usersDataForTicketSending.GetUnsentData();
                    var wsResponse = await Container.Get<TicketSenderBase>().TrySendAllAsync(ct, whatToSend, popup, usersDataForTicketSending, userKeyForTicketSending);

                    response.SetFrom(wsResponse);
                    if (response.Succeeded)
                    {
                        // Marks the shared logic's response as attempted, because that is the
                        // response returned on success.
                        ticketSentResponse.DidAttempt = true;
                        var code = response.StatusCode;
                        // The current user's data is saved through ILocalDataBase; another user's
                        // data is saved through LocalDataTrucker under that user's key.
                        if (sendingDataForCurrentUser)
                        {
                            var saveResponse = await Container.Get<ILocalDataBase>().SaveUserCreatedData();
                            response.SetFrom(saveResponse);
                        }
                        else
                        {
                            if (String.IsNullOrEmpty(userKeyForTicketSending))
                            {
                                throw new InvalidOperationException($"{nameof(userKeyForTicketSending)} cannot be null/empty");
                            }

                            var saveResponse = await Container.Get<LocalDataTrucker>().SaveUserCreatedData(userKeyForTicketSending, usersDataForTicketSending);
                            response.SetFrom(saveResponse);
                        }
                    }

                    if (response.Succeeded)
                    {
                        var title = "";
                        var message = "";
                        // Tickets take precedence: any unsent ticket gives the ticket message,
                        // otherwise unsent freight charges give the freight message, and with
                        // neither the message stays empty and no notification is dispatched.
                        if (unsentData.WaterTickets.Any())
                        {
                            title = Strings.Get("T_TicketSentTitle_TicketSubmission");
                            message = Strings.Get("T_TicketSentMessage_TicketSubmission");
                        }
                        else if (unsentData.AddFrtCharges.Any())
                        {
                            title = Strings.Get("T_FreightChargeSentTitle_AFC");
                            message = Strings.Get("T_FreightChargeSentMessage_AFC");
                        }

                        if (!message.IsNullOrWhiteSpace())
                        {
                            Container.Get<IPersistentNotifier>().DispatchNotification(title, message);
                        }
                    }

                }
            }

            // Returns the response from the shared logic, unless the send or save result built
            // above failed.
            return response.Succeeded ? ticketSentResponse : response;
        }

        #endregion

        #region Abstract Methods

        /// <summary>
        /// Calls the data sync
        /// </summary>
        /// <returns>Returns a GeneralResponse that indicates the results of the sync</returns>
        protected override async Task<GeneralNetworkResponse> CallSyncAllDataAsync(IPopup popup, GeneralNetworkResponse response, CancellationToken ct)
        {
           return await Container.Get<SyncerWater>().PerformFullSyncAsync(ct, popup);
        }

        #endregion

    }
}
