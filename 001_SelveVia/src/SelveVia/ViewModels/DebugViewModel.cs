/*
 * Debug switches as plain auto-properties: they raise no change notifications and add no
 * validation rules.
 */
using SelveVia.Managers;

namespace SelveVia.ViewModels
{
    public class DebugViewModel : ViewModel
    {
        public DebugViewModel()
        {

        }

        public bool DelayObtainingLatLong { get; set; }
        public bool DoubleSubmitTickets { get; set; }
        public bool DeliveryTicketFastNotify { get; set; } = false;
        public bool SetPinRememberMeStatusToPinNeeded { get; set; } = false;

        protected override void AddValidationRules()
        {
        }
    }
}
