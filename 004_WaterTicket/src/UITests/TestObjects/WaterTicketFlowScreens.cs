/*
 * Numbers the water-ticket screens in flow order from 1 to 26, so tests can name a step or compare
 * positions in the flow.
 */
namespace WaterTicket.UITests.TestObjects
{
    public class WaterTicketFlowScreens
    {
        /// <summary>
        /// The numbers are consecutive, so one screen's number plus one gives the next screen.
        /// </summary>
        public const int Home = 1;
        public const int DispatchedLoadsList = 2;
        public const int LoadRequestInfoPage = 3;
        public const int TankAgreeDisagree = 4;
        public const int WellTank = 5;
        public const int LeaseInformation = 6;
        public const int SelectPrimaryTruckingCompany = 7;
        public const int SelectConfiguration = 8;
        public const int AFELOE = 9;
        public const int SelectHazmatClass = 10;
        public const int SelectProductType = 11;
        public const int TruckAndTrailer = 12;
        public const int GaugeOrVolume = 13;
        public const int SealsVolume = 14;
        public const int DeliveryAgreeDisagree = 15;
        public const int DeliveryLocation = 16;
        public const int Comments = 17;
        public const int WitnessForeman = 18;
        public const int AddPaperTicket = 19;
        public const int BillOfLading = 20;
        public const int SelectTimeEntryMode = 21;
        public const int StartandEndorHoursandMins = 22;
        public const int PleaseReview = 23;
        public const int EnterPIN = 24;
        public const int WrapUpScreen = 25;
        /// <summary>
        /// Closes the flow and comes after the wrap-up screen.
        /// </summary>
        public const int ReturnToHome = 26;
    }
}
