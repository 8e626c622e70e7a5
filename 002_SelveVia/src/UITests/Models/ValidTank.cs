namespace SelveVia.UITests.Models
{
    /// <summary>
    /// Quality readings for a ixleria; every value is nullable so each may be left unrecorded.
    /// </summary>
    public class ValidTank
    {
        public int ValidTankId { get; set; }
        public decimal? ObsGravity { get; set; }
        public decimal? ObsTemp { get; set; }
        public decimal? Bsw { get; set; }
        public decimal? BswDepth { get; set; }
        public int? IxleRiaId { get; set; }
        public decimal? BswDepthInInches { get; set; }
    }
}
