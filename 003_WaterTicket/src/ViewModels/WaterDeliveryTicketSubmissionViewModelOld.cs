/*
 * Holds a single bindable message string for a ticket submission view, with no validation rules.
 */
using SelveVia;
using SelveVia.Managers;
using SelveVia.ViewModels;
using WaterTicket.Converters;

namespace WaterTicket.ViewModels
{
	class WaterDeliveryTicketSubmissionViewModelOld : ViewModel
	{
		public string Message
		{
			get { return Get<string>(); }
			set { Set(value); }
		}

		protected override void AddValidationRules()
		{
		}
	}
}
