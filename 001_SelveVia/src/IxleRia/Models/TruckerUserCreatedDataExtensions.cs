/*
 * Collects everything in a trucker's local data that still has to be sent, as an UnsentData built
 * by GetUnsentData. Helpers flatten each top-level ticket list together with its direct children,
 * then keep items whose sent flag is false. Tickets that are already sent but still carry an
 * unsent associated image go into a separate list typed as IImageContainingTicket. Paper ticket
 * numbers already held by an unsent IxleRia or metered ticket are removed from the standalone list
 * so each one appears once. Nothing here changes any sent flag; each call reads the current state
 * of userData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelveVia.Models;
using SelveVia.Models.Interfaces;

namespace IxleRia.Models
{
    public static class TruckerUserCreatedDataExtensions
    {
        /// <summary>
        /// Each list is computed independently from userData, and the order of the image lists is
        /// IxleRias, metered, delivery, water, water delivery.
        /// </summary>
        public static UnsentData GetUnsentData(this TruckerUserCreatedDataBase userData)
        {
            var result = new UnsentData();

            result.IxleRias = GetUnsentIxleRias(userData);

            result.SentTicketsWithUnsentImages.AddRange(GetSentIxleRiasWithUnsentImages(userData));
            result.SentTicketsWithUnsentImages.AddRange(GetSentMeteredTicketsWithUnsentImages(userData));
            result.SentTicketsWithUnsentImages.AddRange(GetSentDeliveryTicketsWithUnsentImages(userData));
            result.SentTicketsWithUnsentImages.AddRange(GetSentWaterTicketsWithUnsentImages(userData));
            result.SentTicketsWithUnsentImages.AddRange(GetSentWaterDeliveryTicketsWithUnsentImages(userData));

            result.MeteredTickets = GetUnsentMeteredTickets(userData);
            result.DeliveryComments = GetUnsentDeliveryComments(userData);
            result.DeliveryTickets = GetUnsentDeliveryTickets(userData);
            result.PaperTicketNumbers = GetUnsentPaperTicketNumbers(userData);
            result.WaterTickets = GetUnsentWaterTickets(userData);
            result.WaterDeliveryTickets = GetUnsentWaterDeliveryTickets(userData);

            // Deferred queries over result.IxleRias and result.MeteredTickets; they must be
            // built after those lists are filled. Null paper ticket numbers are skipped.
            var paperTicketsHandledByIxleRia = result.IxleRias.Select(item => item.PaperTicketNumber).Where(item => item != null);
            var paperTicketsHandledByMeteredTickets = result.MeteredTickets.Select(item => item.PaperTicketNumber).Where(item => item != null);

            // Both sides come from the same tickets' PaperTicketNumber property, so the number of
            // any unsent ticket appears in both lists and is removed here. For example, with an
            // unsent IxleRia holding P and a sent metered ticket holding Q, both unsent numbers
            // give PaperTicketNumbers [Q, P]; P matches the IxleRia and is removed, leaving [Q].
            result.PaperTicketNumbers.RemoveAll(item => paperTicketsHandledByIxleRia.Contains(item) || paperTicketsHandledByMeteredTickets.Contains(item));//removes duplicate paperticket ids

            result.AddFrtCharges = GetUnsentAddFrtCharges(userData).ToList();

            return result;

        }

        /// <summary>
        /// Flattens exactly one level: top-level tickets first, then each one's ChildIxleRias;
        /// children of children are not visited. The result is lazy, so each enumeration re-reads
        /// userData.
        /// </summary>
        public static IEnumerable<IxleRiaModel> GetAllIxleRiasRecursively(this TruckerUserCreatedDataBase userData)
        {
            var children = userData.IxleRias.SelectMany(ticket => ticket.ChildIxleRias);
            return userData.IxleRias.Concat(children);
        }

        /// <summary>
        /// Same one-level flattening as for IxleRias, using ChildMeteredTickets: top-level tickets
        /// first, then their direct children.
        /// </summary>
        public static IEnumerable<MeteredTicket> GetAllMeteredTicketsRecursively(this TruckerUserCreatedDataBase userData)
        {
            var children = userData.MeteredTickets.SelectMany(ticket => ticket.ChildMeteredTickets);
            return userData.MeteredTickets.Concat(children);
        }

        /// <summary>
        /// Same one-level flattening for water tickets, using Children.
        /// </summary>
        public static IEnumerable<WaterTicketModel> GetAllWaterTickets(this TruckerUserCreatedDataBase userData)
        {
            var children = userData.WaterTickets.SelectMany(ticket => ticket.Children);
            return userData.WaterTickets.Concat(children);
        }

        /// <summary>
        /// Any ticket with IsSent false is included, whether top-level or child.
        /// </summary>
        public static List<IxleRiaModel> GetUnsentIxleRias(this TruckerUserCreatedDataBase userData)
        {
            var unsentTickets = new List<IxleRiaModel>();

            var allIxleRiasRecursively = userData.GetAllIxleRiasRecursively();

            unsentTickets.AddRange(allIxleRiasRecursively.Where(ticket => !ticket.IsSent));

            return unsentTickets.ToList();
        }

        private static List<MeteredTicket> GetUnsentMeteredTickets(this TruckerUserCreatedDataBase userData)
        {
            var unsentTickets = new List<MeteredTicket>();

            var allMeteredTicketsRecursively = userData.GetAllMeteredTicketsRecursively();

            unsentTickets.AddRange(allMeteredTicketsRecursively.Where(ticket => !ticket.IsSent));

            return unsentTickets.ToList();
        }

        /// <summary>
        /// Only sent tickets are checked; unsent ones are returned by GetUnsentIxleRias instead, so
        /// a ticket lands in at most one of the two lists.
        /// </summary>
        private static List<IImageContainingTicket> GetSentIxleRiasWithUnsentImages(this TruckerUserCreatedDataBase userData)
        {
            var sentTicketsWithUnsentImages = new List<IImageContainingTicket>();
            var allIxleRias = userData.GetAllIxleRiasRecursively();

            var sentIxleRiasWithImages = allIxleRias.Where(ticket => ticket.IsSent).ToList();

            foreach (var sentIxleRia in sentIxleRiasWithImages)
            {
                // A sent ticket with no images, or with every image sent, is left out.
                if (sentIxleRia.AssociatedImages.Any(item => !item.IsSent))
                    sentTicketsWithUnsentImages.Add(sentIxleRia);
            }

            return sentTicketsWithUnsentImages;
        }

        /// <summary>
        /// Same rule as for IxleRias: sent metered tickets, top-level or child, with at least one
        /// unsent image.
        /// </summary>
        private static List<IImageContainingTicket> GetSentMeteredTicketsWithUnsentImages(this TruckerUserCreatedDataBase userData)
        {
            var sentTicketsWithUnsentImages = new List<IImageContainingTicket>();
            var allMeteredTickets = userData.GetAllMeteredTicketsRecursively();

            var sentMeteredTicketsWithImages = allMeteredTickets.Where(ticket => ticket.IsSent).ToList();

            foreach (var sentMeteredTicket in sentMeteredTicketsWithImages)
            {
                if (sentMeteredTicket.AssociatedImages.Any(item => !item.IsSent))
                    sentTicketsWithUnsentImages.Add(sentMeteredTicket);
            }

            return sentTicketsWithUnsentImages;
        }

        /// <summary>
        /// Same rule for sent water tickets with at least one unsent image.
        /// </summary>
        private static List<IImageContainingTicket> GetSentWaterTicketsWithUnsentImages(this TruckerUserCreatedDataBase userData)
        {
            var sentTicketsWithUnsentImages = new List<IImageContainingTicket>();
            var allWaterTickets = userData.GetAllWaterTicketsRecursively();

            var sentWaterTicketsWithImages = allWaterTickets.Where(item => item.IsSent).ToList();

            foreach (var sentWaterTicket in sentWaterTicketsWithImages)
            {
                if (sentWaterTicket.AssociatedImages.Any(item => !item.IsSent))
                    sentTicketsWithUnsentImages.Add(sentWaterTicket);
            }
            return sentTicketsWithUnsentImages;
        }

        /// <summary>
        /// Delivery tickets are gathered from both metered tickets and IxleRias, top-level and
        /// child, metered first.
        /// </summary>
        private static List<IImageContainingTicket> GetSentDeliveryTicketsWithUnsentImages(this TruckerUserCreatedDataBase userData)
        {
            var sentTicketsWithUnsentImages = new List<IImageContainingTicket>();
            var sentDeliveryTicketsOnMetered = userData.GetAllMeteredTicketsRecursively().SelectMany(item => item.DeliveryTickets).Where(item => item.IsSent);
            var sentDeliveryTicketsOnIxleRias = userData.GetAllIxleRiasRecursively().SelectMany(item => item.DeliveryTickets).Where(item => item.IsSent);

            foreach (var sentDeliveryTicket in sentDeliveryTicketsOnMetered.Concat(sentDeliveryTicketsOnIxleRias))
            {
                if (sentDeliveryTicket.AssociatedImages.Any(item => !item.IsSent))
                    sentTicketsWithUnsentImages.Add(sentDeliveryTicket);
            }

            return sentTicketsWithUnsentImages;
        }

        /// <summary>
        /// Water delivery tickets are taken from every water ticket, whether the parent is sent or
        /// not.
        /// </summary>
        private static List<IImageContainingTicket> GetSentWaterDeliveryTicketsWithUnsentImages(this TruckerUserCreatedDataBase userData)
        {
            var sentTicketsWithUnsentImages = new List<IImageContainingTicket>();
            var allWaterTickets = userData.GetAllWaterTicketsRecursively();
            var sentWaterDeliveryTicketsOnWaterTickets = allWaterTickets.SelectMany(item => item.DeliveryTickets).Where(item => item.IsSent);

            foreach (var sentDeliveryTicket in sentWaterDeliveryTicketsOnWaterTickets)
            {
                if (sentDeliveryTicket.AssociatedImages.Any(item => !item.IsSent))
                    sentTicketsWithUnsentImages.Add(sentDeliveryTicket);
            }

            return sentTicketsWithUnsentImages;
        }

        public static List<WaterTicketModel> GetUnsentWaterTickets(this TruckerUserCreatedDataBase userData)
        {
            return userData.GetAllWaterTickets().Where(ticket => !ticket.IsSent).ToList();
        }

        /// <summary>
        /// A delivery ticket is picked by its own IsSent flag alone, independent of whether its
        /// parent water ticket was sent.
        /// </summary>
        public static List<WaterDeliveryTicket> GetUnsentWaterDeliveryTickets(this TruckerUserCreatedDataBase userData)
        {
            return userData.GetAllWaterTickets().SelectMany(item => item.DeliveryTickets).Where(item => !item.IsSent).ToList();
        }


        /// <summary>
        /// Unsent delivery tickets from metered tickets come first, then those from IxleRias; the
        /// parent's sent flag is not checked.
        /// </summary>
        private static List<DeliveryTicketModel> GetUnsentDeliveryTickets(this TruckerUserCreatedDataBase userData)
        {
            var meteredUnsent = userData.GetAllMeteredTicketsRecursively().SelectMany(item => item.DeliveryTickets).Where(item => !item.IsSent);
            var runTktUnsent = userData.GetAllIxleRiasRecursively().SelectMany(item => item.DeliveryTickets).Where(item => !item.IsSent);

            return meteredUnsent.Concat(runTktUnsent).ToList();
        }

        //users can start off by entering recovery without hitting okay on metered, and that would end up in here without having hit okay
        private static List<PaperTicketNumberModel> GetUnsentPaperTicketNumbers(this TruckerUserCreatedDataBase userData)
        {
            // PaperTicketNumber may be null; item?.Sent == false is false for null, so tickets
            // without a number are skipped along with numbers already sent.
            var meteredUnsent = userData.GetAllMeteredTicketsRecursively().Select(item => item.PaperTicketNumber).Where(item => item?.Sent == false);
            var rtUnsent = userData.GetAllIxleRiasRecursively().Select(item => item.PaperTicketNumber).Where(item => item?.Sent == false);

            return meteredUnsent.Concat(rtUnsent).ToList();

        }

        /// <summary>
        /// Comments are picked by their own Sent flag from metered tickets first, then IxleRias,
        /// whatever the parent ticket's state.
        /// </summary>
        public static List<DeliveryComment> GetUnsentDeliveryComments(this TruckerUserCreatedDataBase userData)
        {
            var meteredUnsent = userData.GetAllMeteredTicketsRecursively().SelectMany(item => item.DeliveryComments).Where(item => item.Sent == false);
            var runTktUnsent = userData.GetAllIxleRiasRecursively().SelectMany(item => item.DeliveryComments).Where(item => item.Sent == false);

            return meteredUnsent.Concat(runTktUnsent).ToList();
        }

        /// <summary>
        /// Unsent charges are gathered from metered tickets, then IxleRias, then water tickets, in
        /// that order, all including direct children.
        /// </summary>
        private static List<AdditionalFreightChargesModel> GetUnsentAddFrtCharges(this TruckerUserCreatedDataBase userData)
        {
            var fromMetered = userData.GetAllMeteredTicketsRecursively().SelectMany(item => item.AdditionalFreightCharges).Where(item => !item.IsSent);
            var fromRt = userData.GetAllIxleRiasRecursively().SelectMany(item => item.AdditionalFreightCharges).Where(item => !item.IsSent);
            var fromWt = userData.GetAllWaterTickets().SelectMany(item => item.AdditionalFreightCharges).Where(item => !item.IsSent).ToList();

            return fromMetered.Concat(fromRt).Concat(fromWt).ToList();

        }
    }
}
