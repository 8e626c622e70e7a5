/*
 * Defines meter ids and names, plus three Meter objects whose Has flags set out which readings
 * each meter records. GrndReqMet names TruckId 1057, the id of the GrndReqrd truck and of
 * GrindoutRequiredTruck. Each Meter object is a single shared static instance, so a property
 * changed by one test stays changed for the rest of the run.
 */
namespace SelveVia.UITests
{
    using Models;
    public partial class Ids
    {
        public static int MeterForTickets = 8043;
        public static string MeterForTicketsName = "MeterForTickets";

        /// <summary>
        /// Only the id and name are set; every other property keeps its type's default.
        /// </summary>
        public static Meter MeterForWaterTickets = new Meter
        {
            MeterId = 8201,
            MeterName = "MeterForWaterTickets",
        };
        
        public static int MaxMeter = 8183;
        public static string MaxMeterName = "MaxMeter";

        public static int MinMeter = 8180;
        public static string MinMeterName = "MinMeter";

        public static int GallonsMeter = 8209;
        public static string GallonsMeterName = "GallonsMeter";
        

        public static int MetPrvMet = 8105;

        /// <summary>
        /// Same id, 8107, as DeliveryLocationMeter_Meter.MeterId.
        /// </summary>
        public static int DeliveryLocationMeter = 8107;

        public static int OTrkMet = 8093;
        public static string OTrkMetName = "OTrkMet";

        public static int GrindoutRequiredTruckMeter = 8096;

        public static int MeterForTestATTrucking1DotCom = 7988;

        public static int MSITBothTrkMeter1Id = 8178;

        public static int MeterForProvingEvents = 8240;
        
        /// <summary>
        /// Gross and net volume, open and close readings, BSW, meter factor, both gravities, both
        /// temperatures, barrels and specific gravity are on. Compression factor, gallons and
        /// correction factor are off, and no well or delivery location is linked.
        /// </summary>
        public static Meter AllNoGrindoutTruckMeter = new Meter
        {
            MeterId = 8243, 
            MeterName = "AllNoGrindOutMeter", 
            HasGrossVolume = true,
            HasNetVolume = true,
            HasOpenMeter = true,
            HasCloseMeter = true,
            HasBSW = true,
            HasMeterFactor= true,
            HasCompressionFactor = false,
            WellId = null,
            HasObsGravity = true,
            HasActualGravity = true,
            HasObsTemp = true,
            HasAverageTemp = true,
            HasGallons = false,
            HasBarrels = true,
            HasCorrectionFactor = false,
            HasSpecificGravity = true,
            DeliveryLocationId = null
        };

        /// <summary>
        /// No MeterId is set, so it keeps its default. Of the Has flags, gross volume, net volume,
        /// open and close readings and barrels are the ones set to true, and GrindoutRequired is
        /// true.
        /// </summary>
        public static Meter GrndReqMet = new Meter
        {
            MeterName = "GrndReqMet",
            HasGrossVolume = true,
            HasNetVolume = true,
            HasOpenMeter = true,
            HasCloseMeter = true,
            HasBSW = false,
            HasMeterFactor= false,
            HasCompressionFactor = false,
            WellId = null,
            HasObsGravity = false,
            HasActualGravity = false,
            HasObsTemp = false,
            HasAverageTemp = false,
            HasGallons = false,
            HasBarrels = true,
            HasCorrectionFactor = false,
            HasSpecificGravity = false,
            DeliveryLocationId = null,
            IsDisabled = false,
            PreviousId = null,
            TruckId = 1057,
            GrindoutRequired = true
        };


        // OilAndWater tests
        public static int OandWTruck = 1039; //"OAndW01"
        public static string OandWTruckName = "OAndW01";
    }
}
