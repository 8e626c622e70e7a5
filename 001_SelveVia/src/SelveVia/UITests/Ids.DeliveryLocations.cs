/*
 * Holds delivery-location ids and names, DlFtaco groups for two locations, and one fully described
 * delivery-location meter, all as shared public static members of Ids.
 */
namespace SelveVia.UITests
{
    using Models;

    public partial class Ids
    {
        public static int DeliveryLocation4MSITSc1 = 53;
        public static string DeliveryLocation4MSITSc1Name = "DeliveryLocation4MSITSc1";

        public static int DeliveryLocation1 = 78;
        public static string DeliveryLocation1Name = "DeliveryLocation1";

        /// <summary>
        /// Each DlFtaco group pairs an id with the destination location name, a marketer company
        /// name stored as Ftaco, and a facility operator name. Here FacOp equals
        /// FacilityOperatorName and Ftaco equals MobileServiceIntegrationMarketer2Name.
        /// </summary>
        public static int DeliveryLocation1_DlFtacoId = 111;
        public static string DeliveryLocation1_DlFtacoDestination = "DeliveryLocation1";
        public static string DeliveryLocation1_DlFtaco_Ftaco = "MobileServiceIntegrationMarketer2";
        public static string DeliveryLocation1_DlFtaco_FacOp = "FacilityOperator";

        public static int DeliveryLocation2_DlFtacoId = 129;
        public static string DeliveryLocation2_DlFtacoDestination = "DeliveryLocation2";
        public static string DeliveryLocation2_DlFtaco_Ftaco = "MobileServiceIntegrationMarketer1";
        public static string DeliveryLocation2_DlFtaco_FacOp = "FacilityOperator2";

        public static int MarketerGaugerReq = 81;
        public static string MarketerGaugerReqName = "MarketerGaugerReq";

        public static int DestinationForMsit1_DeliveryLocationForTheAccountOfId = 127;

        /// <summary>
        /// MeterId 8107 is the same number as the plain DeliveryLocationMeter field. WellId and
        /// TruckId are null, and the meter is attached through DeliveryLocationId 82. Every Has
        /// flag set here is true.
        /// </summary>
        public static Meter DeliveryLocationMeter_Meter = new Meter
        {
            MeterId = 8107,
            WellId = null,
            DeliveryLocationId = 82,
            MeterName = "DeliveryLocationMeter",
            TruckId = null,
            HasGrossVolume = true,
            HasNetVolume = true,
            HasBarrels = true,
            HasMiles = true,
            HasGrossWeight = true,
            HasUnloadedWeight = true,
            HasTareWeight = true,
            HasNetWeight = true,
            HasBillableBarrels = true
        };

        /// <summary>
        /// Id 52 is also the value of VirtualNonLeaseFacilityIdForExpenseLocationOfMSIWT1.
        /// </summary>
        public static int DeliveryLocation4Msiwt1 = 52;
        public static string DeliveryLocation4Msiwt1Name = "DeliveryLocation4Msiwt1";
    }
}
