using SelveVia.DTOs;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SelveVia.Dto
{
	/// <summary>
	/// Whereas IxleRiaDTO represents what device uploads, this represents a ixleria coming
	/// from the server, which has a few more fields
	/// </summary>
	public class IxleRiaDownloadDTO : IxleRiaDTO
	{
        /// <summary>
        /// Holds the driver who submitted the ticket and the pumper who reviewed it.
        /// </summary>
        public int UserId { get; set; }

        public string UserFirstName { get; set; }

        public string UserLastName { get; set; }

        public string DriverPhoneNumber { get; set; }

        public string OpeningGaugerName { get; set; }

        public string PumperFirstName { get; set; }

        public string PumperLastName { get; set; }

        public bool IsPaper { get; set; }

        /// <summary>
        /// Kept as a string and passed along unchanged.
        /// </summary>
        public string CalcInfoCache { get; set; }

        public PumperReviewStatus PumperReviewStatus { get; set; } = PumperReviewStatus.NotReviewed;

        public string TruckingCompanyName { get; set; }

        public string ThirdPartyHaulingCompanyName { get; set; }

        public string TruckNumber { get; set; }

        public string TruckMeterName { get; set; }

        /// <summary>
        /// Sent and received under the JSON key "Comments".
        /// </summary>
        [JsonProperty("Comments")]
        public List<CommentDownloadDTO> DownloadedComments{ get; set; } = new List<CommentDownloadDTO>();

        /// <summary>
        /// Maps the three-state review status onto a nullable bool: null means not reviewed, true
        /// means reviewed, false means reviewed with exceptions.
        /// </summary>
        [Obsolete("Made obsolete some point before RTM 17.X")]
        public bool? PumperApproved
        {
            get
            {
                switch (PumperReviewStatus)
                {
                    case PumperReviewStatus.NotReviewed:
                        return null;

                    case PumperReviewStatus.Reviewed:
                        return true;

                    case PumperReviewStatus.ReviewedWithExceptions:
                        return false;

                    default:
                        // A review status other than the three above makes the getter throw.
                        throw new NotImplementedException();
                }
            }

            // Setting null, true or false writes the matching PumperReviewStatus, so both
            // properties always agree.
            set
            {
                if (!value.HasValue)
                {
                    PumperReviewStatus = PumperReviewStatus.NotReviewed;
                }
                else if (value.Value)
                {
                    PumperReviewStatus = PumperReviewStatus.Reviewed;
                }
                else
                {
                    PumperReviewStatus = PumperReviewStatus.ReviewedWithExceptions;
                }
            }
        }

        /// <summary>
        /// A string here, while the metered download uses DateTime? for this field.
        /// </summary>
        public string PumperReviewDateTimeUtc { get; set; }

        /// <summary>
        /// This is just obselete, this exists so we can handle old tickets that used this. Should never
        /// be set  
        /// </summary>
        public AdditionalFreightChargesDtoOld AdditionalFreightCharges { get; set; }

        public AdditionalFreightChargesDto AdditionalFreightChargesNew { get; set; }

        public List<string> PaperTicketNumbers { get; set; } = new List<string>();

        // Device validator does not support this, but the server may
        // This is depreciating though, have new tickets use the TruckMeter DTO. This is here for legacy support,
        // until all old tickets are out of the system
        public List<string> AssociatedImageUrls { get; set; } = new List<string>();

        public List<DeliveryTicketDTO> DeliveryTickets { get; set; }

        /// <summary>
        /// Reading throws InvalidOperationException because a download may carry several paper
        /// ticket numbers; use PaperTicketNumbers.
        /// </summary>
        public override string PaperTicketNumber
        {
            get { throw new InvalidOperationException("For downloaded tickets which may have multiple paper ticket numbers use the array"); }
            set { /* To prevent exception when SQLiteNet is creating the pseudo line */ }
        }
    }
}
