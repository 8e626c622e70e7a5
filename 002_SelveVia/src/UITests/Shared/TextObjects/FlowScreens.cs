/*
 * Gives each screen of three ticket flows a 1-based position, one class per flow, and adds a class
 * of load request detail labels. Each flow numbers its screens consecutively with no gaps, from
 * Home = 1 to ReturnToHome. The same name can carry different numbers in different classes, so a
 * screen's position must come from the class of the flow being driven.
 */
namespace SelveVia.UITests.Shared.TextObjects
{
    /// <summary>
    /// Twenty-five screens, numbered 1 to 25.
    /// </summary>
    public class MTFlowScreens
    {
        public const int Home = 1;
        public const int DispatchedLoads = 2;
        public const int HaulingFor = 3;
        public const int SelectSupplier = 4;
        public const int SelectPurchaser = 5;
        public const int Well = 6;
        public const int Meter = 7;
        public const int LeaseInfo = 8;
        public const int SelectPrimaryTruckingCompany = 9;
        public const int SelectHazmat = 10;
        public const int SelectCargo = 11;
        public const int TruckAndTrailer = 12;
        public const int MeterEntries = 13;
        public const int SealEntry = 14;
        public const int Comments = 15;
        public const int WitnessForeman = 16;
        public const int BillOfLading = 17;
        public const int Destination = 18;
        public const int FacilityOperator = 19;
        public const int ForTheAccountOf = 20;
        public const int PaperTicketNumber = 21;
        public const int PleaseReview = 22;
        public const int EnterPIN = 23;
        public const int AdditionalSending = 24;
        public const int ReturnToHome = 25;
    }

    /// <summary>
    /// A twelve-step flow. Its first three constants match RTFlowScreens by name and number. Like
    /// the other flows, it ends with PleaseReview, EnterPIN, AdditionalSending and ReturnToHome.
    /// </summary>
    public class TicketEntryOrder
    {
        public const int Home = 1;
        public const int DispatchedLoadsList = 2;
        public const int LoadRequestInfoPage = 3;
        public const int Marketer = 4;
        public const int TruckingCompany = 5;
        public const int WellTankMeter = 6;
        public const int TruckMeterTicketTruck = 7;
        public const int SecondStageTicketLayout = 8;
        public const int PleaseReview = 9;
        public const int EnterPIN = 10;
        public const int AdditionalSending = 11;
        public const int ReturnToHome = 12;
    }

    /// <summary>
    /// Screen positions in the ixleria flow; shares names with MTFlowScreens but the numbers
    /// differ from LeaseInfo onward, so the two classes cannot be swapped.
    /// </summary>
    public class RTFlowScreens
    {
        public const int Home = 1;
        public const int DispatchedLoadsList = 2;
        public const int LoadRequestInfoPage = 3;
        public const int WellTank = 4;
        public const int LeaseInfo = 5;
        public const int SelectPurchaser = 6;
        public const int SelectPrimaryTruckingCompany = 7;
        public const int SelectHazmat = 8;
        public const int SelectCargo = 9;
        public const int TruckAndTrailer = 10;
        public const int OBSBSW = 11;
        public const int MeterMeasure = 12;
        public const int TankDiagram = 13;
        public const int Gauger = 14;
        /// <summary>
        /// Comments through ForTheAccountOf have the same numbers, 15 to 20, as in MTFlowScreens.
        /// The added DestinationInformation step then pushes PaperTicketNumber and later screens
        /// one higher.
        /// </summary>
        public const int Comments = 15;
        public const int WitnessForeman = 16;
        public const int BillOfLading = 17;
        public const int Destination = 18;
        public const int FacilityOperator = 19;
        public const int ForTheAccountOf = 20;
        public const int DestinationInformation = 21;
        public const int PaperTicketNumber = 22;
        public const int PleaseReview = 23;
        public const int EnterPIN = 24;
        public const int AdditionalSending = 25;
        public const int ReturnToHome = 26;
    }

    /// <summary>
    /// Has no access modifier, so unlike the other classes here it is internal to its assembly.
    /// </summary>
    class RTLoadRequestDetails
    {
        public const string LoadRequestNumber = "Load Request #";
        public const string OrderNumber = "Order #";
        public const string Producer = "Producer";
        public const string FieldOperator = "Field Operator";
        public const string Well = "Well";
        public const string Tank = "Tank";
        public const string CreatedBy = "Created By";
        public const string CreatedByPhone = "Created By Phone";
        public const string AvailableDate = "Available Date";
        public const string PullDate = "Pull Date";
        public const string CrudeType = "Crude Type";
        public const string EstimatedBarrels = "Estimated Barrels";
        public const string InchesPerDay = "Inches per Day";
        public const string BarrelsPerDay = "Barrels per Day";
        public const string Gauger = "Gauger";
        public const string StrapOnCallDate = "Strap on Call Date";
        public const string TruckType = "Truck Type";
        public const string Temperature = "Temperature";
        public const string DispatchDate = "Dispatch Date";
        public const string WitnessedLoad = "Witnessed Load?";
        public const string Destination = "Destination";
        public const string ForTheAccountOf = "For the Account of";
        public const string FacilityOperator = "Facility Operator";
        public const string LoadRequestComments = "Load Request Comments";
        public const string GaugedTicketComments = "Gauged Ticket Comments";
    }
}
