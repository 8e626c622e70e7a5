namespace SelveVia.UITests.Models
{
    /// <summary>
    /// Tank gauge reading tied to a ixleria by IxleRiaId; level is kept both as feet, inches,
    /// quarter inches and fraction text, and as an optional TotalInches.
    /// </summary>
    public class TankMeasure
    {
        public int TankMeasureId { get; set; }
        public int QuarterInches { get; set; }
        public int TankMeasureTypeId { get; set; }
        public int IxleRiaId { get; set; }
        public decimal Temperature { get; set; }
        public int Feet { get; set; }
        public int Inches { get; set; }
        public string Fraction { get; set; }

        /// <summary>
        /// Nullable, so a reading can exist before a total in inches is worked out or stored.
        /// </summary>
        public decimal? TotalInches { get; set; }
    }

}
