/*
 * Debug view model whose controls are always hidden, because ShowDebugControls returns false. It
 * still holds a bindable FailOnAdditionalFreightChargeSend flag.
 */
using WaterTicket.Remote;
using SelveVia.ViewModels;
using SelveVia.Managers;

namespace WaterTicket.ViewModels
{
    public class DebugViewModelWater : ViewModel
    {
        public bool ShowDebugControls
        {
            get { return false; }
        }

        public bool FailOnAdditionalFreightChargeSend
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public DebugViewModelWater()
		{

		}

        protected override void AddValidationRules()
        {

        }
    }
}
