/*
 * Declares lookups for the current user's incomplete load requests, IxleRia records and metered
 * tickets, each returned read-only.
 */
using System.Collections.Generic;
using SelveVia.Models;

namespace SelveVia.Interfaces
{
    public interface IUserCreatedDataFinder
    {
        IReadOnlyCollection<LoadRequestModel> GetCurrentUserIncompleteLoadRequests();
        IReadOnlyCollection<IxleRiaModel> GetCurrentUserIxleRias();
        IReadOnlyCollection<MeteredTicket> GetCurrentUserMeteredTickets();
    }
}
