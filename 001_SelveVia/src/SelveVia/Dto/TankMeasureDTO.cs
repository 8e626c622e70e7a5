/*
 * One tank gauge reading; QuarterInches starts at 0, and HasTemperatureBeenSet is true once
 * Temperature is non-null.
 */
namespace SelveVia.Dto {
    public class TankMeasureDTO {
        public decimal? TotalInches { get; set; }
        public int? QuarterInches { get; set; } = 0;
        public int TankMeasureTypeId { get; set; }

        public bool HasTemperatureBeenSet => Temperature.HasValue;
        
        public decimal? Temperature { get; set; }

    }
}
