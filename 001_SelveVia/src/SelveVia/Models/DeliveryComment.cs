using System;

namespace SelveVia.Models
{
    /// <summary>
    /// Holds comments for run, meter and water tickets; which ticket id is set depends on the
    /// ticket kind, and the others stay zero.
    /// </summary>
    public class DeliveryComment
    {
        //CommentId, DeliveryComments -> IxleRiaCommentId, DeliveryCommentId
        public int CommentId { get; set; }

        //IxleRiaId, DeliveryComments -> DeliveryTicketCommentId
        public int IxleRiaId { get; set; }

        //MeterTicketId, PurchaserComments -> PurchaserTicketCommentId
        public int MeterTicketId { get; set; }

        //WaterTicketId, PurchaserComments -> DeliveryTicketCommentId (Not Used)
        public int WaterTicketId { get; set; }

        //CommentText, DeliveryComments, PurchaserComments -> Comments
        public string CommentText { get; set; }

        //CommentTimestamp, DeliveryComments, PurchaserComments -> CommentTimeUtc
        public DateTime CommentTimeUtc { get; set; }

        //Sent, DeliveryComments, PurchaserComments
        public bool Sent { get; set; }
    }
}
