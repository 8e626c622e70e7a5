/*
 * Extends a water ticket model with pumper-review state: local-time fields for the review,
 * correction and paper flags, and the driver phone number. Unlike the metered and ixleria classes,
 * its review methods work on DownloadedComments.
 */
using System.Collections.Generic;
using System.Linq;
using SelveVia.Dto.Enums;
using SelveVia.Models;
using SelveVia.Models.Interfaces;
using PumperMobile.Interfaces;

namespace PumperMobile.Models
{
    public class PumperAppWaterTicket : WaterTicketModel, IPumperReviewableTicket, IImageContainingTicket
    {
        public string PumperReviewLocalTimeAbbreviation { get; set; }
        public string PumperReviewLocalTimeDescription { get; set; }
        public long PumperReviewLocalTimeOffset { get; set; }

        public bool HasReviewBeenSent { get; set; }

        public string DriverPhoneNumber { get; set; }

        public bool IsCorrection { get; set; }
        public bool IsPaper { get; set; }

        /// <summary>
        /// Reads through TimeZoneModel, so this throws if that model is null.
        /// </summary>
        long IPumperReviewableTicket.TimeZoneOffset => TimeZoneModel.Offset;

        public void MarkReviewAsSent()
        {
            HasReviewBeenSent = true;

            foreach (var comment in DownloadedComments.Where(item => item.CommentType == ServerCommentType.Pumper))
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
            // ToArray copies the kept comments before Clear, because a lazy query would see the
            // emptied list. Example: three comments, one newly created, leave two.
            var keepComments = DownloadedComments
                .Where(item => !item.IsNewlyCreatedComment)
                .ToArray();

            DownloadedComments.Clear();

            DownloadedComments.AddRange(keepComments);
        }
    }
}
