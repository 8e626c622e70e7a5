/*
 * Extends the metered ticket with the extra fields a downloaded ticket carries: user, pumper and
 * trucking names, review status, comments, freight charges and delivery tickets. Several paper
 * ticket numbers are held in a list, so the single inherited PaperTicketNumber is blocked.
 */
using SelveVia.DTOs;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SelveVia.Dto
{
    public class MeteredTicketDownloadDTO : MeteredTicketDTO
    {
        public int UserId { get; set; }

        public string UserFirstName { get; set; }

        public string UserLastName { get; set; }

        public string DriverPhoneNumber { get; set; }

        public string PumperFirstName { get; set; }

        public string PumperLastName { get; set; }

        public bool IsPaper { get; set; }

        /// <summary>
        /// A ticket is a correction when it points to a voided ticket but is not void itself; for
        /// example VoidedTicketId 42 with IsVoid false gives true, and the same id with IsVoid true
        /// gives false.
        /// </summary>
        public bool IsCorrection => VoidedTicketId.HasValue && !IsVoid;

        public int? TruckingCompanyId { get; set; }

        public string TruckingCompanyName { get; set; }

        public string ThirdPartyHaulingCompanyName { get; set; }

        public string TruckNumber { get; set; }

        public PumperReviewStatus PumperReviewStatus { get; set; } = PumperReviewStatus.NotReviewed;

        /// <summary>
        /// Read and written in JSON under the name Comments rather than the property name.
        /// </summary>
        [JsonProperty("Comments")]
        public List<CommentDownloadDTO> DownloadedComments { get; set; } = new List<CommentDownloadDTO>();

        public DateTime? PumperReviewDateTimeUtc { get; set; }

        public List<string> PaperTicketNumbers { get; set; } = new List<string>();

        public List<string> AssociatedImageUrls { get; set; } = new List<string>();

        /// <summary>
        /// Reading throws so callers must use PaperTicketNumbers; the setter does nothing, so
        /// assignments are dropped without an exception.
        /// </summary>
        public override string PaperTicketNumber
        {
            get
            {
                throw new InvalidOperationException("For downloaded tickets which may have multiple paper ticket numbers use the array");
            }
            set
            {
            }
        }

        public override string ToString() =>  MeteredTicketId.ToString();

        /// <summary>
        /// This is just obselete, this exists so we can handle old tickets that used this. Should never
        /// be set  
        /// </summary>
        public AdditionalFreightChargesDtoOld AdditionalFreightCharges { get; set; }
        public AdditionalFreightChargesDto AdditionalFreightChargesNew { get; set; }

        public List<DeliveryTicketDTO> DeliveryTickets { get; set; }
    }
}
