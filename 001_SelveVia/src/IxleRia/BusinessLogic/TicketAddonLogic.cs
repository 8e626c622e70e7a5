/*
 * Decides whether a ticket may receive delivery, paper-ticket-number or added-freight-charge
 * add-ons, based on its void and valid flags, its parent and child tickets, and when tickets were
 * saved. Each public check reads the pool built by GetAllTickets, which joins metered tickets and
 * IxleRias from the registered IFinder. Two of the checks narrow that pool to non-void tickets
 * saved within the last 72 hours. The freight check instead compares against the single most
 * recently saved ticket.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelveVia;
using SelveVia.Interfaces;
using SelveVia.Models;

namespace IxleRia.BusinessLogic
{
    public static class TicketAddonLogic
    {
        private const int hoursOfEligibilty = 72;
        
        public static bool DetermineEligibilityForDeliveryAddons(TicketBase selectedTicket, TicketBase parentTicket)
        {
            bool eligible = false;

            if (!selectedTicket.IsVoid)
            {
                // The parent decides the outcome when one is given, so a child is judged through
                // its parent.
                var ticketToCheck = parentTicket ?? selectedTicket;
                if (ticketToCheck.IsDownloaded)
                {
                    // A downloaded ticket skips the time window, and any IsValid other than true
                    // gives false.
                    eligible = ticketToCheck.IsValid == true;
                }
                else
                {
                    var ticketAndChildren = new List<TicketBase>();
                    if (parentTicket != null)
                    {
                        ticketAndChildren.Add(parentTicket);
                        ticketAndChildren.AddRange(parentTicket.ChildTickets);
                    }
                    else
                    {
                        ticketAndChildren.Add(selectedTicket);
                        ticketAndChildren.AddRange(selectedTicket.ChildTickets);
                    }
                    // One recent, valid, non-void member of the family is enough; e.g. a parent
                    // saved 80 hours ago is outside the window, but a valid child saved 10 hours
                    // ago still makes it eligible.
                    eligible = GetAllTicketsFromEligibleHours(hoursOfEligibilty)
                                   .Intersect(ticketAndChildren)
                                   .Where(item => item.IsValid == true && !item.IsVoid).Any();
                }
            }

            return eligible;
        }

        public static bool DetermineEligibilityForPaperTicketNumberAddons(TicketBase selectedTicket)
        {
            bool eligible = false;

            if (!selectedTicket.IsVoid)
            {
                // Only recent tickets that have no paper ticket number yet qualify.
                eligible =  GetAllTicketsFromEligibleHours(hoursOfEligibilty).Contains(selectedTicket)&&
                               selectedTicket.PaperTicketNumber == null;
            }

            return eligible;
        }

        public static bool DetermineEligibilityForAddFrtChargesAddons(TicketBase selectedTicket)
        {
            bool eligible = false;

            if (!selectedTicket.IsVoid)
            {
                // If no tickets exist, lastTicket is null and the non-null selected ticket
                // compares unequal, giving false.
                var lastTicket = GetAllTickets().OrderByDescending(x => x.SaveTime).FirstOrDefault();
				eligible = selectedTicket == lastTicket;
            }

            return eligible;
        }

        static IReadOnlyCollection<TicketBase> GetAllTicketsFromEligibleHours(int numberOfHours = hoursOfEligibilty)
        {
            var list = GetAllTickets();

            // The cutoff is in UTC ticks, so SaveTime must be a UTC tick count; with 72 hours, a
            // ticket saved 73 hours ago is dropped.
            var eligibleHoursAgo = DateTime.UtcNow.AddHours(-numberOfHours);
            var eligibleHoursAgoUtcTicks = eligibleHoursAgo.Ticks;

            var items = list.Where(item => item.SaveTime >= eligibleHoursAgoUtcTicks && !item.IsVoid);

            // ToArray runs the filter once, so callers share one snapshot taken at a single cutoff
            // time.
            return items.ToArray();
        }

        static IReadOnlyCollection<TicketBase> GetAllTickets()
        {
            var finder = Container.Get<IFinder>();
            var list = new List<TicketBase>();

            list.AddRange(finder.GetAllMeteredTicketsRecursively());
            list.AddRange(finder.GetAllIxleRiasRecursively());

            return list;
        }
    }
}
