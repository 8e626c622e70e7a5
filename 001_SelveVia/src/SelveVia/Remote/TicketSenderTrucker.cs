/*
 * Sends locally stored unsent ticket data for every PIN-login user and reports how much is left.
 * The main method shows a syncing toast, gathers users with unsent items through
 * GetUserKeysWithUnsentDocuments, and hands each user to whichever TicketSenderBase Container
 * returns. It keeps a running total of unsent items and lowers it after each user by what that
 * send cleared. Cancellation is checked between steps and before each user.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SelveVia.DataAccess;
using SelveVia.ErrorHandling;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using IxleRia.Models;

namespace SelveVia.Remote
{
	public abstract class TicketSenderTrucker : TicketSenderBase
	{
        /// <summary>
        /// Returns the total still unsent, counting both users that were processed and users that
        /// were not reached. With no unsent users it hides the toast and returns 0.
        /// </summary>
        public async Task<int?> SendAnyUnsentForAllUsersAndThenReturnCountOfRemainingUnsent<T>(CancellationToken ct)
            where T : TruckerUserCreatedDataBase
		{
            Container.Get<IMetricReporting>().TrackMethod();

			ct.ThrowIfCancellationRequested();

            var popup = Container.Get<IPopup>();

			var toast = await popup.ShowToast(Strings.Get("T_FetchingData_Syncing"), true);

		    ct.ThrowIfCancellationRequested();

            var userKeysWithUnsentTickets = GetUserKeysWithUnsentDocuments<T>();

		    ct.ThrowIfCancellationRequested();

            var allUserUnsentItemCountRemaining = 0;

		    bool errorEncountered = false;

            if (userKeysWithUnsentTickets.Any())
            {
                // Example: user A has 3 unsent and user B has 2, so the total starts at 5. If A's
                // send leaves 1, the total drops by 3 - 1 to 3. If B then sends all, it drops by 2
                // to 1.
                allUserUnsentItemCountRemaining = userKeysWithUnsentTickets.Values.Sum(userData => userData.GetUnsentData().TotalItemsToSend);

                toast.Text = Strings.Get("T_SendingUnsentTickets_SyncSend");

                foreach (var kvp in userKeysWithUnsentTickets)
                {
                    ct.ThrowIfCancellationRequested();

                    var userKey = kvp.Key;
                    var userData = kvp.Value;
                    var countOfThisUsersUnsentItems = userData.GetUnsentData().TotalItemsToSend;

                    var response = await Container.Get<TicketSenderBase>()
                        .TrySendAllAsync(ct, Background.WhatToSend.All, popup, userData, userKey);

		            // On the first failed send, the toast is hidden, the response message is shown
		            // and the loop stops. Later users are not attempted, and their counts stay in
		            // the total.
		            if (!response.Succeeded)
		            {
		                errorEncountered = true;
                        await popup.HideToast(toast);
                        await popup.ShowMessage(response.Message);
                        break;
		            }
                    
                    var unsentTicketCountAfterSend = userData.GetUnsentData().TotalItemsToSend;
                    // Both branches subtract the number cleared for this user. When nothing
                    // remains, that difference equals the user's starting count.
                    if (unsentTicketCountAfterSend == 0)
                    {
                        // This user's tickets were all sent
                        allUserUnsentItemCountRemaining -= countOfThisUsersUnsentItems;
                    }
                    else
                    {
                        // Not all tickets were sent for that user. Update the total count of Unsent Items
                        // to whatever remains unsent
                        allUserUnsentItemCountRemaining -= (countOfThisUsersUnsentItems - unsentTicketCountAfterSend);
                    }
                }
            }

            // Hide the toast right away on success
		    if (!errorEncountered)
			{
				// This is skipped after an error because the error path has already hidden the
				// toast.
				await popup.HideToast(toast);
			}

            return allUserUnsentItemCountRemaining;
        }

        public int CountOfUnsentDataForAnyUser<T>() where T : TruckerUserCreatedDataBase
		{
			var count = 0;
            foreach (var pinLoginUser in Container.Get<LocalDataTrucker>().AllPinLoginUsers)
            {
                var existingUserDataResp = Container.Get<LocalDataTrucker>().GetUserData<T>(pinLoginUser.UserKey);
                // Users whose data lookup fails or returns null are skipped, so they neither add
                // to the count nor stop the sum.
                if (!existingUserDataResp.Succeeded || existingUserDataResp.Data == null)
                {
                    continue;
                }

                var existingUserData = existingUserDataResp.Data;
                count += existingUserData.GetUnsentData().TotalItemsToSend;
            }

            return count;
        }

        public Dictionary<string, T> GetUserKeysWithUnsentDocuments<T>() where T : TruckerUserCreatedDataBase
		{
            var dict = new Dictionary<string, T>();
            foreach (var pinLoginUser in Container.Get<LocalDataTrucker>().AllPinLoginUsers)
            {
                var existingUserDataResp = Container.Get<LocalDataTrucker>().GetUserData<T>(pinLoginUser.UserKey);
                if (!existingUserDataResp.Succeeded || existingUserDataResp.Data == null)
                {
                    continue;
                }

                var existingUserData = existingUserDataResp.Data;

                if (existingUserData.GetUnsentData().TotalItemsToSend > 0)
                {
                    // Add throws ArgumentException if AllPinLoginUsers holds the same UserKey
                    // twice with unsent data.
                    dict.Add(pinLoginUser.UserKey, existingUserData);
                }
            }

            return dict;
        }
    }
}
