/*
 * Holds plain-text names and descriptions for the companies, driver, gauger, truck, trailer,
 * material, source lease, tank and meters, and destination tank and facility.
 */
namespace SelveVia.Models
{
    /// <summary>
    /// The values are strings held on this object, so they stay as set even if the records they
    /// name change elsewhere.
    /// </summary>
    public class AssetNameSnapshot
    {
        public string PrimaryTruckingCompanyName{ get; set; }

        public string ProducerCompanyName{ get; set; }

        public string CreatorCompanyName{ get; set; }

        public string TruckDriverName{ get; set; }

        public string OpeningGaugerName{ get; set; }

        public string TruckingCoTruckNumber{ get; set; }

        public string TruckingCoTrailerNumber{ get; set; }

        public string MaterialDesc{ get; set; }

        public string SourceFieldName{ get; set; }

        public string SourceLeasePadName{ get; set; }

        public string SourceLeasePadFederalTribalNumber{ get; set; }

        public string SourceLeasePadLegalDescription{ get; set; }

        public string SourceLeasePadCountyName{ get; set; }

        public string SourceLeasePadStateAbbreviation{ get; set; }

        public string SourceTankProducerTankNumber{ get; set; }

        public string SourceTankCapacityDescription{ get; set; }

        /// <summary>
        /// This is the only non-string member, and null means no denominator was set for the source
        /// tank.
        /// </summary>
        public int? SourceTankIncrementDenominator { get; set; }

        public string SourceMeterName{ get; set; }

        public string TruckMeterName{ get; set; }

        public string DestinationTankProducerTankNumber{ get; set; }

        public string DestinationTankCapacityDescription{ get; set; }

        public string DestinationLeasePadName{ get; set; }

        public string DestinationFacilityOperator{ get; set; }

        public string DestinationFacilityName{ get; set; }

        public string DestinationForTheAccountOf{ get; set; }

    }
}
