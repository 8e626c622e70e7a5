/*
 * Extends a metered ticket with pumper-review state (a sent flag and a driver phone number). It
 * implements the review interface's timing through explicit members over the ticket's SaveTime and
 * LocalTimeOffset.
 */
using System.Collections.Generic;
using System.Linq;
using SelveVia.Dto.Enums;
using SelveVia.Models;
using SelveVia.Models.Interfaces;
using PumperMobile.Interfaces;

namespace PumperMobile.Models
{
    public class PumperAppMeteredTicket : MeteredTicket, IPumperReviewableTicket, IImageContainingTicket
    {
        public PumperAppMeteredTicket()
        {
        }

        public PumperAppMeteredTicket(MeteredTicket meteredTicket):base(meteredTicket)
        {
        }

        public bool HasReviewBeenSent { get; set; }

        public string DriverPhoneNumber { get; set; }

        long IPumperReviewableTicket.TicketSaveTimeUtcTicks => SaveTime;

        long IPumperReviewableTicket.TimeZoneOffset => LocalTimeOffset;

        public void MarkReviewAsSent()
        {
            HasReviewBeenSent = true;

            // Only comments of type Pumper are marked sent; other comment types keep their flag.
            foreach (var comment in AllComments.Where(item => item.CommentType == ServerCommentType.Pumper))
            {
                comment.HasCommentBeenSent = true;
            }
        }

        public void MarkReviewAsUnsent()
        {
            HasReviewBeenSent = false;
        }

        public void RemoveNewComments()
        {
            // ToArray takes a snapshot, so Clear does not empty the source that the kept comments
            // are read from.
            var keepComments = AllComments
                .Where(item => !item.IsNewlyCreatedComment)
                .ToArray();

            AllComments.Clear();

            AllComments.AddRange(keepComments);
        }
    }
}
