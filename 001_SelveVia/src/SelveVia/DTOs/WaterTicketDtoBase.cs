using System.Collections.Generic;
using SelveVia.Dto;
using SelveVia.Enums;
using SelveVia.Models;

namespace SelveVia.DTOs
{
    /// <summary>
    /// What a water ticket and a water delivery ticket send alike: tank heights and color cuts or
    /// the entered volume, seals, the destination, comments and timed events.
    /// </summary>
    public class WaterTicketDtoBase
    {
        public string ClientReferenceId { get; set; }

        public decimal? OpeningTankHeightInches { get; set; }

        public decimal? ClosingTankHeightInches { get; set; }

        public decimal? OpeningColorCutHeightInches { get; set; }

        public decimal? ClosingColorCutHeightInches { get; set; }

        public EnterVolumeOrGaugeHeight VolumeOrHeightEntered { get; set; }

        public decimal? TruckMeterVolume { get; set; }

        public List<SealDTO> Seals { get; set; } = new List<SealDTO>();

        public ExpenseTicketLocationType DestinationLocationType { get; set; }

        public int? DestinationTankId { get; set; }

        public string DestinationPredefinedFacilityNumber { get; set; }

        public DestinationDTONew Destination { get; set; }

        public string Comments { get; set; }

        /// <summary>
        /// The trucking company the load is hauled for, when it is not the driver's own.
        /// </summary>
        public int? PrimaryTruckingCompanyId { get; set; }

        public List<RecordedTimedEventDto> RecordedTimedEvents { get; set; } = new List<RecordedTimedEventDto>();
    }
}
