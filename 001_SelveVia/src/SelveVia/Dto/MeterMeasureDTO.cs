/*
 * Holds one meter reading's values, which the base ticket class carries as MeterMeasure. Every
 * measured value is a nullable decimal, so a reading can leave any field null instead of zero, and
 * callers must check HasValue before using it.
 */
using Newtonsoft.Json;

namespace SelveVia.Dto
{
    public class MeterMeasureDTO
    {
        /// <summary>
        /// The record id and its type id are plain ints, so they default to zero when unset.
        /// </summary>
        public int MeterMeasureId { get; set; }
        public int MeterMeasureTypeId { get; set; }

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
        public string SerialNumber { get; set; }
        public decimal? Miles { get; set; }
        public decimal? TareWeight { get; set; }
        public decimal? GrossWeight { get; set; }
        public decimal? UnloadedWeight { get; set; }
        public decimal? NetWeight { get; set; }
        public decimal? BillableBarrels { get; set; }
    }
}
