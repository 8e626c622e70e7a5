/*
 * Carries the delivery side of a ticket: delivery and meter numbers, volumes, gravity,
 * temperature, meter readings, factors, weights and miles. Nearly every value is nullable, so an
 * unmeasured value stays empty. NetBarrels and GrossBarrels are old names kept as aliases.
 */
using System;

namespace SelveVia.Dto {
    public class TicketDeliveryDataDTO {
        public int ObjectId { get; set; }
        public string DeliveryTicketNumber { get; set; }
        public string DeliveryMeterNumber { get; set; }
        public string RailCarNumber { get; set; }
        /// <summary>
        /// Reads and writes NetVolume directly, so callers using the old name and the new one share
        /// a single value.
        /// </summary>
        [Obsolete("Use NetVolume")]
        public decimal? NetBarrels
        {
            get { return NetVolume; }
            set
            {
                NetVolume = value;
            }
        }
        public decimal? NetVolume { get; set; }

        /// <summary>
        /// The same aliasing, here for GrossVolume.
        /// </summary>
        [Obsolete("Use GrossVolume")]
        public decimal? GrossBarrels
        {
            get { return GrossVolume; }
            set { GrossVolume = value; }
        }
        public decimal? GrossVolume { get; set; }
        public decimal? ObsTemperature { get; set; }
        public decimal? ObsGravity { get; set; }
        public decimal? ActualGravity { get; set; }
        public decimal? SpecificGravity { get; set; }
        public decimal? AverageTemp { get; set; }
        public decimal? MeterFactor { get; set; }
        public decimal? CompressionFactor { get; set; }
        public decimal? OpenMeter { get; set; }
        public decimal? CloseMeter { get; set; }
        public decimal? Bsw { get; set; }
        /// <summary>
        /// Defaults to 0 rather than null, so a new instance reports measure type 0 until it is
        /// set.
        /// </summary>
        public int? MeterMeasureTypeId { get; set; } = 0;
        public decimal? CorrectionFactor { get; set; }
        public decimal? Miles { get; set; }
        public decimal? TareWeight { get; set; }
        public decimal? GrossWeight { get; set; }
        public decimal? UnloadedWeight { get; set; }
        public decimal? NetWeight { get; set; }
        public decimal? BillableBarrels { get; set; }
        public DeliveryCommentDTO Comments { get; set; }
    }
}
