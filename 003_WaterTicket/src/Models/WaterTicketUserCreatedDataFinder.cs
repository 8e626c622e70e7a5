using System.Collections.Generic;
using System.Linq;
using SelveVia;
using SelveVia.Interfaces;
using SelveVia.Models;

namespace WaterTicket.Models
{
    /// <summary>
    /// Finds the documents of the logged-in user: the load requests synced for the company and the
    /// tickets the user created on this device. Empty while no user data is loaded.
    /// </summary>
    public class WaterTicketUserCreatedDataFinder : IUserCreatedDataFinder
    {
        /// <summary>
        /// Load requests that are neither cancelled nor attached to a ticket yet.
        /// </summary>
        public IReadOnlyCollection<LoadRequestModel> GetCurrentUserIncompleteLoadRequests()
        {
            return Container.Get<IFinder>().GetAllLoadRequests()
                .Where(item => !item.IsCancelled && string.IsNullOrEmpty(item.AssociatedSelveViaTicketNumber))
                .ToArray();
        }

        public IReadOnlyCollection<IxleRiaModel> GetCurrentUserIxleRias()
        {
            return Container.Get<IFinder>().GetAllIxleRias();
        }

        public IReadOnlyCollection<MeteredTicket> GetCurrentUserMeteredTickets()
        {
            return Container.Get<IFinder>().GetAllMeteredTickets();
        }
    }
}
