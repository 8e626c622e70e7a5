/*
 * Describes a water ticket as uploaded: its source well and tank, truck and trailer, product and
 * material, haul times local to the well, rejection and witness details, and its creator. It
 * builds on WaterTicketDtoBase and gives DisagreementComments and LocalTimeOffset non-null
 * defaults.
 */
using System.Collections.Generic;
using SelveVia.Models;

namespace SelveVia.Dto {
    [System.Diagnostics.DebuggerDisplay("Well ID {Well} Tank ID {Tank}")]

    public class WaterTicketDto : SelveVia.DTOs.WaterTicketDtoBase {
        public string SelveViaLoadRequestNumber { get; set; }
        public int ProducerCompanyId { get; set; }
        public int Well { get; set; }
        public int SourceTankId { get; set; }
        public string TruckNumber { get; set; }

        public int? TruckId { get; set; }
        public string TrailerNumber { get; set; }
        public string AfeLoe { get; set; }
        public int ProductType { get; set; }
        public int? MaterialId { get; set; }
        public int? ParentTicketKey { get; set; }
        public string HaulStartDateTimeLocalToWell { get; set; }
        public string HaulEndDateTimeLocalToWell { get; set; }
        public int? TotalHaulMinutes { get; set; }
        public bool IsRejected { get; set; }
        public ValidTankDTO ValidTank { get; set; }
        /// <summary>
        /// Starts as an empty list, so callers can add to it without a null check.
        /// </summary>
        public List<DisagreementCommentDTO> DisagreementComments { get; set; } = new List<DisagreementCommentDTO>();
        public string WitnessComments { get; set; }
        public string SendToWitnessEmail { get; set; }
        public int ExpenseTicketConfigurationId { get; set; }
        public string CreatorUserKey { get; set; }
        public int CompanyId { get; set; }
        public string ManualBillOfLadingNumber { get; set; }
        public string PaperTicketNumber { get; set; }
        /// <summary>
        /// A public field rather than a property, created fresh for each instance.
        /// </summary>
        public LocalTimeOffsetDTO LocalTimeOffset = new LocalTimeOffsetDTO();
    }
}
