using SelveVia.Models;

namespace SelveVia.UITests.Shared.FlowAutomation
{
    /// <summary>
    /// Home page steps used by UI test flows.
    /// </summary>
    public interface IHomePageFlowAutomation
    {
        /// <summary>
        /// Perform sync and return after it
        /// </summary>
        void Sync();
        /// <summary>
        /// Waits for a sync that is already running to finish.
        /// </summary>
        void WaitForSync();
        void TicketFromHomePage(IxleRiaMeasurementMethod measurementMethod);
        void HomePageAddDeliveryTicketPopUp(bool addDelTicket);
    }
}
