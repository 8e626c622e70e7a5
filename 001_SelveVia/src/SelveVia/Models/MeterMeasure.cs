/*
 * Holds one set of captured values for a meter ticket, linked by MeterTicketId and typed by
 * MeterMeasureTypeId.
 */
namespace SelveVia.Models
{
    public class MeterMeasure
    {
        public int MeterMeasureId { get; set; }

        public int MeterTicketId { get; set; }

        public int MeterMeasureTypeId { get; set; }

        /// <summary>
        /// Every reading is a nullable decimal, so null marks a value never entered and stays
        /// distinct from an entered 0.
        /// </summary>
        public decimal? ObsTemperature { get; set; }

        public decimal? ObsGravity { get; set; }

        public decimal? NetVolume { get; set; }

        public decimal? GrossVolume { get; set; }

        public decimal? ActualGravity { get; set; }

        public decimal? SpecificGravity { get; set; }

        public decimal? AverageTemp { get; set; }

        public decimal? MeterFactor { get; set; }

        public decimal? ProvedMeterFactor { get; set; }

        public decimal? OpenMeter { get; set; }

        public decimal? CloseMeter { get; set; }

        public decimal? Bsw { get; set; }

        /// <summary>
        /// SerialNumber is the only text value here; all the others are ids or readings.
        /// </summary>
        public string SerialNumber { get; set; }

        public decimal? Miles { get; set; }

        public decimal? TareWeight { get; set; }

        public decimal? GrossWeight { get; set; }

        public decimal? UnloadedWeight { get; set; }

        public decimal? NetWeight { get; set; }

        public decimal? BillableBarrels { get; set; }
    }
}
