/*
 * Carries barrel and gravity figures as nullable decimals, so an unset figure stays null rather
 * than zero. CalculatedWithActualStrappings is a plain bool that reads false when never set.
 */
namespace SelveVia.UITests.Models
{
    public class CalcInfoCache
    {
        public decimal? NetBarrels { get; set; }

        public decimal? CorrectedGravity { get; set; }

        public decimal? StandardOpeningBarrels { get; set; }

        public decimal? StandardClosingBarrels { get; set; }

        public decimal? ActualOpeningBarrels { get; set; }

        public decimal? ActualClosingBarrels { get; set; }

        public decimal? GrossStandardBarrels { get; set; }

        public decimal? GrossActualBarrels { get; set; }

        public decimal? OpeningNetBarrels { get; set; }

        public decimal? ClosingNetBarrels { get; set; }

        public bool CalculatedWithActualStrappings { get; set; }
    }
}
