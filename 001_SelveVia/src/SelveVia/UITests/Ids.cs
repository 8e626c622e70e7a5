/*
 * Holds well ids and names, with some wells as Well objects that carry id, name, company and Api
 * text, plus a basin id and one constant well id. Wells whose Name comes from nameof take it from
 * the field itself, so renaming such a field also renames the expected value. WellForIxleRias and
 * WellForWaterTickets read MobileServiceIntegrationProducer1 for their CompanyId, while
 * WellSharedFromMsit1ToMsitSc1 writes 1202 as a literal. Tank objects in Ids.Tanks.cs copy several
 * of these well ids as literals, so a changed well id needs the matching tank edit.
 */
using Xamarin.Forms;

namespace SelveVia.UITests
{
    using Models;
    public partial class Ids
    {
        /// <summary>
        /// The only const in Ids. It is a compile-time value that callers copy into their own
        /// compiled code, so it can appear in attributes and switch cases, and code that uses it
        /// must be rebuilt after a change.
        /// </summary>
        public const int PumpSubTestWellId = 30920;

        public static int AppalachianBasinId = 32;

        private static int? wellForIxleRias = null;

        
     
        /// <summary>
        /// nameof(WellForIxleRias) is resolved at compile time to "WellForIxleRias", so Name always
        /// equals the field name.
        /// </summary>
        public static Well WellForIxleRias = new Well
        {
            WellId = 30884,
            Name = nameof(WellForIxleRias),
            CompanyId = MobileServiceIntegrationProducer1
        };

        public static Well WellForWaterTickets = new Well
        {
            WellId = 30886,
            Name = nameof(WellForWaterTickets),
            CompanyId = MobileServiceIntegrationProducer1
        };

        public static string Prod2ToMk1Name = "Prod2ToMk1";

        /// <summary>
        /// Expected value for the ixleria well shown in the ticket forms; kept as a plain
        /// string.
        /// </summary>
        public static string WellForIxleRiasCoc = "FedTribLic";

        public static string NoCrudeWellName = "NoCrudeWell";

        /// <summary>
        /// The name text equals WellForWaterTkMsip2Name below.
        /// </summary>
        public static Well WellMobileServiceIntegrationProducer2 = new Well
        {
            WellId = 46788,
            Name = "WellForWaterTkMsip2"
        };

        /// <summary>
        /// The name equals WaterTicketMsip3WellName, while WellId 44719 differs from the value of
        /// WaterTicketMsip3Well (47133).
        /// </summary>
        public static Well WellMobileServiceIntegrationProducer3 = new Well
        {
            WellId = 44719,
            Name = "WaterTicketMsip3Well"
        };

        /// <summary>
        /// Crude type id the ixleria well is expected to carry.
        /// </summary>
        public static int WellForIxleRiasCrudeType = 1;

        public static int WellForWaterTkMsip2Id = 33333333;

        public static string WellForWaterTkMsip2Name = "WellForWaterTkMsip2";

        public static int NoCrudeWell = 30888;

        /// <summary>
        /// 44757 is also the WellId of the OilFromMultipleSources tank.
        /// </summary>
        public static int WellSharedFromMultipleSources = 44757;
        
        public static int WellPumperIsAssignedToId = 29877;

        public static string WellPumperIsAssignedToName = "WellPumperIsAssingnedTo";

        /// <summary>
        /// Name comes from nameof, giving "WellWithTurnByTurn", and Api holds the text
        /// "TurnByTurnApi".
        /// </summary>
        public static Well WellWithTurnByTurn = new Well
        {
            WellId = 30918,
            Name = nameof(WellWithTurnByTurn),
            Api = "TurnByTurnApi"
        };

    
        public static int WtoMk2Only = 30926;

        public static int Prod2ToMk1 = 44723;

        public static int OnAppalachian = 30927;

        public static int DispatchWell = 30928;

        public static int DispMGagReq_Well = 30929;

        public static int DispTGagReq_Well = 30930;

        public static int DispTGagRegAssignTrucker_Well = 44695;

        /// <summary>
        /// WellId 30931 is also the WellId of the WaterTank_SharedByProdAndMark tank.
        /// </summary>
        public static Well WellWithWaterTankToMkt = new Well
        {
            WellId = 30931,
            Name = "WellWithWaterTankToMkt"
        };

        public static int PurchaserInternalNumberWell = 30935;

        public static int ReallyLongWellNameId = 34690;

        public static int WellThroughM2ToT1 = 44692;

        public static int ChangesUpdateDateWell = 44693;
        public static string ChangesUpdateDateWellName = "ChangesUpdateDate";

        public static int WellOWShrdMrktoOWtrk = 46781;
        public static string WellOWShrdMrktoOWtrkName = "WellOWShrdMrktoOWtrk";
        
        public static int WellSharedFromMsip1ToMsiwt1 = 46787;
        public static string WellSharedFromMsip1ToMsiwt1Name = "WellSharedFromMsip1ToMsiwt1";

        public static int WellSharedFromMsip1ToMsitSc1 = 46782;
        public static string WellSharedFromMsip1ToMsitSc1Name = "WellSharedFromMsip1ToMsitSc1";
        
        public static int WellSharedFromMsip1AndMsitSc1ToSc2 = 44759;
        public static string WellSharedFromMsip1AndMsitSc1ToSc2Name = "WellSharedFromMsip1AndMsitSc1ToSc2";
 
        /// <summary>
        /// CompanyId 1202 is a literal equal to MobileServiceIntegrationProducer1. CrudeTypeId and
        /// Api are set to null explicitly, and WellId 44754 is repeated on the
        /// OilFromMsit1ToMsitSc1 tank.
        /// </summary>
        public static Well WellSharedFromMsit1ToMsitSc1 = new Well
        {
            WellId = 44754,
            Name = "WellSharedFromMsit1ToMsitSc1",
            CrudeTypeId = null,
            CompanyId = 1202,
            Api = null
        };
        
        public static int LongAPIWell = 44749;
        public static string LongAPIWellName = "LongAPIWell";
        
        public static int NoAPIWell = 44750;
        public static string NoAPIWellName = "NoAPIWell";

        public static int MeteredWellForTickets = 30885;
        public static string MeteredWellForTicketsName ="MeteredWellForTickets";

        public static int MeteredWellWithTank = 44733;
        public static string MeteredWellWithTankName = "MeteredWellWithTank";
        
        public static int WellFromMsim1ToMsit1 = 47018;
        public static string WellFromMsim1ToMsit1Name = "WellFromMsim1ToMsit1";
        
        public static int TankFromMsim1ToMsit1 = 33635;
        public static string TankFromMsim1ToMsit1Name = "TankFromMsim1ToMsit1";

        public static int Prod2ToMk2 = 47133;
        public static string Prod2ToMk2Name = "Prod2ToMk2";


        /// <summary>
        /// Holds 47133, the same value as Prod2ToMk2 above.
        /// </summary>
        public static int WaterTicketMsip3Well = 47133;
        public static string WaterTicketMsip3WellName = "WaterTicketMsip3Well";


        public static int WellSharedFromMSIP4ToMIST4 = 47150;
        public static string WellSharedFromMSIP4ToMIST4Name = "WellSharedFromMSIP4ToMIST4";
        
        public static int WellNoOneUses = 44694;


        public static Well ToMsiwtAndMsiwtsc1 = new Well
        {
            WellId = 47203,
            Name = "ToMsiwtAndMsiwtsc1"
        };

        /// <summary>
        /// Only WellId and Name are set; CompanyId and the other properties keep their defaults.
        /// </summary>
        public static Well WellForMeteredWaterTickets = new Well
        {
            WellId = 46779,
            Name = "WellForMeteredWaterTickets"
        };
    }
}
