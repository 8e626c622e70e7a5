/*
 * Describes tanks for the UI tests in two forms: Tank objects and loose int and string fields. The
 * Tank objects carry id, name text, type, increment denominator, AfeLoe text, tank value and well
 * id. On these Tank objects ProducerId holds the tank's name text, such as "WaterTank", rather
 * than a number. Several WellId values repeat well ids from Ids.cs as literals instead of reading
 * those fields, so changing a well id there does not update the tank. Each Tank is one shared
 * static instance, so edits made by one test remain for later tests in the same run.
 */
namespace SelveVia.UITests
{
    using Models;

    public partial class Ids
    {
        /// <summary>
        /// WellId 30884 is a literal copy of WellForIxleRias.WellId.
        /// </summary>
        public static Tank TankForIxleRias = new Tank
        {
            TankId = 19110,
            ProducerId = "TankForIxleRias",
            WellId = 30884
        };

        /// <summary>
        /// Name/id pair for the second ixleria tank.
        /// </summary>
        public static string TankForIxleRias2Name = "TankForIxleRias2";
        
        public static int TankForIxleRias2 = 19142;
        

        /// <summary>
        /// Every water tank here that sets IncrementDenominator uses 4. The Msip2 and Msip3 water
        /// tanks below keep the same kinds of values in separate fields instead of a Tank object.
        /// </summary>
        public static Tank TankForWaterTickets = new Tank
        {
            TankId = 19111,
            ProducerId = "TankForWaterTicket",
            TankTypeId = 1,
            IncrementDenominator = 4,
            AfeLoe = "AfeLoe",
            TankValue = "2473200004"
        };

        public static Tank TankForWaterTicket2 = new Tank
        {
            TankId = 34170,
            ProducerId = "TankForWaterTicket2",
            AfeLoe = "TankForWaterAfeLoe",
            TankTypeId = 1,
            IncrementDenominator = 4
        };
        
        public static Tank SuperLarge3000Barrel = new Tank
        {
            TankId = 21196,
            ProducerId = "SuperLarge3000Barrel",
            TankTypeId = 1201
        };

        public static Tank WtStrappingTankIsOil = new Tank
        {
            TankId = 19159,
            ProducerId = "WtStrappingTankIsOil",
            TankTypeId = 1197,
            IncrementDenominator = 4
        };

        /// <summary>
        /// Loose fields for the second producer's water tank: id, name, AfeLoe, barcode, tank type
        /// 1 and increment denominator 4. They mirror the Tank objects above, with the tank value
        /// named as a barcode.
        /// </summary>
        public static int TankForWaterTicketsMsip2 = 33239;
        public static string TankForWaterTicketsNameMsip2 = "TankForWaterMsip2";
        public static string TankForWaterTicketsAfeLoeMsip2 = "AfeLoetmsip2";
        public static string TankForWaterTicketsBarcodeMsip2 = "2557800004";
        public static int TankForWaterTicketsTankTypeIdMsip2 = 1;
        public static int TankForWaterTicketsIncrementDenominatorMsip2 = 4;

        /// <summary>
        /// Id 21193 and the name "WaterTicketMsip3Tk" are repeated as WaterTicketMsip3Tk and
        /// WaterTicketMsip3TkName further down, so this tank can be reached through two sets of
        /// names.
        /// </summary>
        public static int TankForWaterTicketsMsip3 = 21193;
        public static string TankForWaterTicketsNameMsip3 = "WaterTicketMsip3Tk";
        public static string TankForWaterTicketsAfeLoeMsip3 = "";
        public static string TankForWaterTicketsBarcodeMsip3 = "2675200001";
        public static int TankForWaterTicketsTankTypeIdMsip3 = 590;
        public static int TankForWaterTicketsIncrementDenominatorMsip3 = 4;
        

         public static Tank TankNoAfeLoeWater = new Tank
        {
            TankId = 21189, 
            ProducerId = "NoAfeLoeWater",
            IncrementDenominator = 4,
            TankTypeId = 577,
            TankValue = "2473200018",
            AfeLoe = ""
        };
        
        /// <summary>
        /// Only the name and denominator of this tank are given. The same "WaterTank" text is the
        /// ProducerId of WaterTank_SharedByProdAndMark, which sits on well 30931.
        /// </summary>
        public static string TankOnWellWithWaterTankToMarketName = "WaterTank";
        
        public static int TankOnWellWithWaterTankToMarketIncrementDenominator = 4;
        
        public static int TankOnMeter = 21197;
        public static string TankOnMeterName = "TankOnMeter";
        
        public static int TankOnMeter2 = 33694;
        public static string TankOnMeter2Name = "TankOnMeter2";

        public static int TankNoCrude = 19113;

        public static int TankOnPumperAssignedWellId = 19105;

        public static string TankOnPumperAssignedWellName = "OnPumperAssignedWell";

        public static int TankOnPumperAssignedWellIncrementDenominator = 4;

        public static int StrapEighthOilTank = 19160;
        public static string StrapEighthOilTankName = "StrapEighthOilTank";

        public static int DispatchTank = 19161;
        public static Tank TankWellForTurnByTurn = new Tank
        {
            TankId = 21202,
            ProducerId = "TankWellForTurnByTrun"
        };

        /// <summary>
        /// WellId 30886 is written as a literal equal to WellForWaterTickets.WellId.
        /// </summary>
        public static Tank StrapEighthWaterTank = new Tank
        {
            TankId = 34689,
            ProducerId = "StrapEighthWaterTank",
            WellId = 30886
        };

        public static int TOnAppal = 19165;

        /// <summary>
        /// WellId 44757 equals WellSharedFromMultipleSources.
        /// </summary>
        public static Tank OilFromMultipleSources = new Tank
        {
            TankId = 21213,
            ProducerId = "OilFromMultipleSources",
            WellId = 44757
        };
        
        public static int DispMGagReq_Tank = 19162;

        public static int DispTGagReq_Tank = 19163;

        public static Tank WaterTank_SharedByProdAndMark = new Tank
        {
            TankId = 19164,
            ProducerId = "WaterTank",
            WellId = 30931
        };
        
        public static int TankForTestAtTrucking1DotCom = 3565;

        public static int ReallyLongTankNameId = 19178;

        public static int DispTGagRegAssignTrucker_Tank = 21187;

        public static int ChangesUpdateDateTank = 21184;
        public static string ChangesUpdateDateTankName = "ChangesUpdateDate";

        public static int TankWShrdMrktoOWtrk = 33231;
        public static string TankWShrdMrktoOWtrkName = "TankWShrdMrktoOWtrk";

        public static int TankOShrdMrktoOWtrk = 33232;
        public static string TankOShrdMrktoOWtrkName = "TankOShrdMrktoOWtrk";

        public static int TankShrdFromMsip1ToMsiwt1 = 33237;
        public static string TankShrdFromMsip1ToMsiwt1Name = "TankShrdFromMsip1ToMsiwt1";

        public static int WaterFromMultipleSources = 21214;
        public static string WaterFromMultipleSourcesName = "WaterFromMultipleSources";

        /// <summary>
        /// WellId 44754 equals WellSharedFromMsit1ToMsitSc1.WellId.
        /// </summary>
        public static Tank OilFromMsit1ToMsitSc1 = new Tank
        {
            TankId = 21211,
            WellId = 44754,
            ProducerId = "OilFromMsit1ToMsitSc1"
        };

    
        /// <summary>
        /// The name "ThisIsMaximumLength1" and the barcode are both 20 characters long. Twenty
        /// nines is larger than both long.MaxValue and ulong.MaxValue, so the barcode is kept as a
        /// string and would overflow if parsed into either type.
        /// </summary>
        public static int TankWithMaximumLengthBarcode = 33676;
        public static string TankWithMaximumLengthBarcodeName = "ThisIsMaximumLength1";
        public static string TankWithMaximumLengthBarcodeValue = "99999999999999999999";

        public static int Prod2ToMk1Tank = 21195;
        public static string Prod2ToMk1TankName = "Prod2ToMk1Tank";

        public static int Prod2ToMk2Tank = 33970;
        public static string Prod2ToMk2TankName = "Prod2ToMk2Tank";

        public static int WaterTicketMsip3Tk = 21193;
        public static string WaterTicketMsip3TkName = "WaterTicketMsip3Tk";

        public static int OilTankSharedFromMSIP4ToMIST4 = 34023;
        public static string OilTankSharedFromMSIP4ToMIST4Name = "OilTankSharedFromMSIP4ToMIST4";

        public static int WaterTankSharedFromMSIP4ToMIST4 = 34024;
        public static string WaterTankSharedFromMSIP4ToMIST4Name = "WaterTankSharedFromMSIP4ToMIST4";

        /// <summary>
        /// Only TankId and ProducerId are set, so WellId and the other properties keep their
        /// defaults.
        /// </summary>
        public static Tank TankOnToMsiwtAndMsiwtsc1 = new Tank
        {
            TankId = 34198,
            ProducerId = "TankOnToMsiwtAndMsiwtsc1"
        };
    }
}
