/*
 * Lists truck ids, some as Truck objects with their truck numbers, under meter and water ticket
 * headings. OilNWtrMtr and OilNWtrMtr_Meter refer to each other: truck 1127 names meter 8185, and
 * the meter names truck 1127, so both must change together. Truck 1057 appears twice, as GrndReqrd
 * and as GrindoutRequiredTruck.
 */
namespace SelveVia.UITests
{
    using Models;
    public partial class Ids
    {
        // Meters
        public static Truck AllMeter = new Truck
        {
            TruckId = 1102, TruckingCoTruckNumber = "AllMeter"
        };

        public static Truck AllNoGrindout = new Truck
        {
            TruckId = 1140, TruckingCoTruckNumber = "AllNoGrindOut"
        };

        public static Truck GrndReqrd = new Truck
        {
            TruckId = 1057, TruckingCoTruckNumber = "GrndReqrd"
        };
        
        public static int UtilTrk = 1055;

        public static int WOnlyTruck = 1054;

        public static int OilTruckWithMt = 1056; // "OTrkWMt"
        public static string OilTruckWithMtName = "OTrkWMt";

        public static int GrindoutRequiredTruck = 1057; // "GrndReqrd"

        public static int InvalidTruck = 0;

        public static int ObsBswTrk = 1058;

        public static int MetPrvTrk = 1061;

        // Water Tickets

        public static int WaterTruckWithMeter = 1112;

        /// <summary>
        /// TruckingCompanyId 1207 is written as a literal equal to
        /// MobileServiceIntegrationWaterTrucker1.CompanyId, not read from it.
        /// </summary>
        public static Truck WaterTuckWithoutMeter = new Truck
        {
            TruckId = 1116, TruckingCoTruckNumber = "NoMeter", TruckingCompanyId = 1207
        };

        public static int OilTruckOnWaterTruckingCompany = 1113;

        public static int UtilityTruckOnWaterTruckingCompany = 1114;

        public static int WaterAndOilTruckWithoutMeter = 1117;

        public static int WaterAndOilTruckWithMeter = 1115;
        public static string WaterAndOilTruckWithMeterName = "MSITBoth";

        /// <summary>
        /// TruckingCompanyId is read from MobileServiceIntegrationTruckerSubContracted1 (1243)
        /// while the static fields are initialized, and MeterId 8185 is the id of the meter below.
        /// </summary>
        public static Truck OilNWtrMtr = new Truck
        {
            TruckId = 1127,
            TruckingCompanyId = MobileServiceIntegrationTruckerSubContracted1,
            TruckingCoTruckNumber = "OilNWtrMtr",
            MeterId = 8185
        };
        public static Meter OilNWtrMtr_Meter = new Meter
        {
            MeterId = 8185,
            WellId = null,
            DeliveryLocationId = null,
            MeterName = "OilNWtrMtr",
            HasGrossVolume = true,
            HasOpenMeter = true,
            HasCloseMeter = true,
            HasBSW = true,
            HasMeterFactor = true,
            TruckId = 1127,
            HasBarrels = true
        };
    }
}
