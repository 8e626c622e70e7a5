/*
 * Numbers eleven delivery ticket entry steps 1 through 11 as constants. The values are
 * consecutive, so inserting a step means renumbering every step after it.
 */
namespace SelveVia.UITests.Shared.FlowAutomation
{
    public class DeliveryTicketEntryOrder
    {
        public const int AdditionalSending = 1;
        public const int AgreeDisagreeDestination = 2;
        public const int SelectDestination = 3;
        public const int DeliveryTransactionNumber = 4;
        public const int DeliveryMeter = 5;
        public const int RailCarNumber = 6;
        public const int Comments = 7;
        public const int TimeEntry = 8;
        public const int PleaseReview = 9;
        public const int Pin = 10;
        public const int ReturnAfterSend = 11;
    }
}
