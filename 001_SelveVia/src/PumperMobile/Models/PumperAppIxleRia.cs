/*
 * Extends an ixleria model with pumper-review state: a sent flag, a driver phone number, and
 * explicit interface members that expose LocalTimeOffset as the review offset. The three review
 * methods act on AllComments.
 */
using System.Collections.Generic;
using System.Linq;
using SelveVia.Dto.Enums;
using SelveVia.Models;
using SelveVia.Models.Interfaces;
using PumperMobile.Interfaces;

namespace PumperMobile.Models
{
    public class PumperAppIxleRia : IxleRiaModel, IPumperReviewableTicket, IImageContainingTicket
    {
        public PumperAppIxleRia()
        {
        }

        public PumperAppIxleRia(IxleRiaModel ixleRia) : base(ixleRia)
        {
        }

        public bool HasReviewBeenSent { get; set; }

        public string DriverPhoneNumber { get; set; }

        /// <summary>
        /// Review timing uses the ixleria's own save time and local offset.
        /// </summary>
        long IPumperReviewableTicket.TicketSaveTimeUtcTicks => SaveTime;

        long IPumperReviewableTicket.TimeZoneOffset => LocalTimeOffset;

        public void MarkReviewAsSent()
        {
            HasReviewBeenSent = true;

            foreach (var comment in AllComments.Where(item => item.CommentType == ServerCommentType.Pumper))
            {
                comment.HasCommentBeenSent = true;
            }
        }

        /// <summary>
        /// Only clears the flag; comments already marked sent stay marked.
        /// </summary>
        public void MarkReviewAsUnsent()
        {
            HasReviewBeenSent = false;
        }

        public void RemoveNewComments()
        {
            // ToArray takes a snapshot before Clear. The Where query is lazy, so without the
            // snapshot the re-add would read an already emptied list and keep nothing.
            var keepComments = AllComments
                .Where(item => !item.IsNewlyCreatedComment)
                .ToArray();

            AllComments.Clear();

            AllComments.AddRange(keepComments);
        }
    }
}
