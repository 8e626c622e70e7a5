/*
 * Extends the water ticket with the data the server adds on download: driver and creator names,
 * paper, correction and void flags, hauling company names, the latest pumper review, destination
 * details, all comments and freight charges.
 */
using System.Collections.Generic;
using System.Diagnostics;
using SelveVia.Models;
using SelveVia.Models.Enums;

namespace SelveVia.Dto {
    /// <summary>
    /// Debugger windows show the ticket by its SelveVia number.
    /// </summary>
    [DebuggerDisplay("{SelveViaTicketNumber}")]
    public class WaterTicketDownloadDto : WaterTicketDto {
        public string DriverFirstName { get; set; }
        public string DriverLastName { get; set; }
        public string DriverPhoneNumber { get; set; }
        public string CreatorFirstName { get; set; }
        public string CreatorLastName { get; set; }
        public bool IsPaper { get; set; }
        public bool IsCorrection { get; set; }
        public bool IsVoid { get; set; }
        public string TruckingCompanyName { get; set; }
        public string ThirdPartyHaulingCompanyName { get; set; }
        public PumperAcceptedStatus MostRecentPumperAcceptedStatus { get; set; }
        public string MostRecentPumperReviewDateTimeUtc { get; set; }
        public string MostRecentPumperFirstName { get; set; }
        public string MostRecentPumperLastName { get; set; }
        public string PredefinedDestinationDescription { get; set; }
        public string PredefinedFacilityOperator { get; set; }
        public List<CommentDownloadDTO> AllComments { get; set;  }
        public string SelveViaTicketNumber { get; set; }
        public int ExpenseTicketId { get; set; }
        public AdditionalFreightChargesDtoOld FreightCharges { get; set; }
    }
}
