/*
 * Abstract base for ticket senders. Subclasses supply TrySendAllAsync, and the shared count method
 * reads the unsent total from the locally stored trucker user data.
 */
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
	public abstract class TicketSenderBase
	{
        public abstract Task<GeneralNetworkResponse> TrySendAllAsync(CancellationToken ct, Background.WhatToSend whatToSend, IPopup popup = null,
            TruckerUserCreatedDataBase userData = null, string userKey = null);

        public int GetUnsentTicketCountForCurrentUser()
        {
            var user = Container.Get<IPinLoginManager>().User;

            // The count is TotalItemsToSend of the unsent data held in
            // LocalDataTrucker.UserCreatedData.
            return Container.Get<LocalDataTrucker>().UserCreatedData.GetUnsentData().TotalItemsToSend;
        }
	}
}
