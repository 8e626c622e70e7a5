/*
 * Comment on a ticket, linked by TicketId, with its type ids, the author's user id and timestamps.
 */
using System;

namespace SelveVia.UITests.Models
{
    public class TicketComment
    {
        public int TicketCommentId { get; set; }
        public int TicketId { get; set; }
        public int CommentTypeId { get; set; }
        public int? TicketCommentSubTypeId { get; set; }
        public string Comment { get; set; }
        public int UserId { get; set; }
        /// <summary>
        /// UTC and local times are two separate fields; nothing here derives one from the other.
        /// </summary>
        public DateTime CommentDateTimeUtc { get; set; }
        public DateTime CommentDateTimeLocal { get; set; }
        public string ClientReferenceId { get; set; }
    }
}
