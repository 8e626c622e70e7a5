using System;
using System.Collections.Generic;
using System.Linq;
using SelveVia.Interfaces;

namespace SelveVia.Models
{
    /// <summary>
    /// The entire response from the a search operation performed on
    /// the server for a given ticket
    /// </summary>
    public class SearchIxleRiaResponseModel
    {
        /// <summary>
        /// The model that was used to search for this ticket
        /// </summary>
        public IxleRiaSearchRequestModel IxleRiaSearchRequestModel { get; set; }
        
        /// <summary>
        /// True if the search had any delivery tickets
        /// Currently we do not support seal events for
        /// delivery tickets
        /// </summary>
        public bool HasDeliveryTickets { get; set; }
        
        /// <summary>
        /// If a metered ticket was found with the search this
        /// is the ticket
        /// </summary>
        public MeteredTicket MeteredTicket { get; set; }
        
        /// <summary>
        /// If a ixleria was found with the search this
        /// is the ixleria
        /// </summary>
        public IxleRiaModel IxleRia { get; set; }
        
        /// <summary>
        /// If the ticket search had returned a split metered
        /// ticket then a list of them
        /// This can only occur if <see cref="MeteredTicket"/>
        /// had a ParentMeteredTicketId value
        /// </summary>
        public List<MeteredTicket> SplitMeteredTickets { get; set; }
        
        /// <summary>
        /// If the ticket search had returned a split run
        /// ticket then a list of them
        /// This can only occur if <see cref="IxleRia"/>
        /// had a ParentIxleRiaId value
        /// </summary>
        public List<IxleRiaModel> SplitIxleRias { get; set; }
        
        /// <summary>
        /// Finds the ticket the search was for. Only the first non-blank search field is used,
        /// checked in this order: Cyvi bill of lading, ticket number, trucking bill of lading, then
        /// order number. Returns null if no field is set or nothing matches.
        /// </summary>
        public TicketBase GetSelectedTicket()
        {
            // Enumerate all of the tickets
            IEnumerable<TicketBase> AllTickets()
            {
                // The parent tickets are yielded before the split tickets, so a parent wins when
                // both have the same value.
                if (IxleRia != null)
                    yield return IxleRia;
                if (MeteredTicket != null)
                    yield return MeteredTicket;
                if (this.SplitIxleRias != null)
                    foreach (var ticket in this.SplitIxleRias)
                        yield return ticket;
                if (this.SplitMeteredTickets != null)
                    foreach (var ticket in this.SplitMeteredTickets)
                        yield return ticket;
            }

            // Search for the ticket in all tickets
            if (!IxleRiaSearchRequestModel.SelveViaBillOfLadingNumber.IsNullOrWhiteSpace())
                return AllTickets().FirstOrDefault(item => string.Equals(item.SelveViaBillOfLadingNumber,
                                                               IxleRiaSearchRequestModel.SelveViaBillOfLadingNumber,
                                                               StringComparison.InvariantCultureIgnoreCase));
            // Reached only when the bill of lading search field is blank, and the comparison
            // ignores case.
            if (!IxleRiaSearchRequestModel.SelveViaTicketNumber.IsNullOrWhiteSpace())
                return AllTickets().FirstOrDefault(item => string.Equals(item.SelveViaTicketNumber,
                                                               IxleRiaSearchRequestModel.SelveViaTicketNumber,
                                                               StringComparison.InvariantCultureIgnoreCase));
            // The trucking company number is compared against each ticket's manual bill of lading
            // number.
            if (!IxleRiaSearchRequestModel.TruckingCompanyBillOfLadingNumber.IsNullOrWhiteSpace())
                return AllTickets().FirstOrDefault(item => string.Equals(item.ManualBillOfLadingNumber,
                                                               IxleRiaSearchRequestModel.TruckingCompanyBillOfLadingNumber,
                                                               StringComparison.InvariantCultureIgnoreCase));
            // The order number comes from each ticket's load request, which may involve a lookup
            // per ticket until one matches.
            if (!IxleRiaSearchRequestModel.OrderNumber.IsNullOrWhiteSpace())
            {
                var finder = Container.Get<IFinder>();

                string OrderNumber(TicketBase ticket)
                {
                    // The cached load request is used when present, and the finder is queried only
                    // otherwise. A ticket whose load request cannot be found yields null and never
                    // matches.
                    var loadRequest = ticket.CachedLoadRequest ?? finder.GetLoadRequestByServerKey(ticket.ParentLoadRequestId);
                    return loadRequest?.OrderNumber;
                }
                
                return AllTickets().FirstOrDefault(item => string.Equals(OrderNumber(item),
                                                               IxleRiaSearchRequestModel.OrderNumber,
                                                               StringComparison.InvariantCultureIgnoreCase));
            }

            return null;
        }

        /// <summary>
        /// Returns the parent ticket only when the selected ticket came from one of the split
        /// lists. It is null for a parent itself or when there is no match.
        /// </summary>
        public TicketBase GetSelectedTicketParent()
        {
            var ticket = GetSelectedTicket();

            // Contains uses the type's equality, so this relies on GetSelectedTicket returning an
            // element of the list itself.
            if (ticket is MeteredTicket && this.SplitMeteredTickets != null && this.SplitMeteredTickets.Contains(ticket))
                return this.MeteredTicket;
            if (ticket is IxleRiaModel && this.SplitIxleRias != null && this.SplitIxleRias.Contains(ticket))
                return this.IxleRia;
            
            return null;
        }
    }
}
