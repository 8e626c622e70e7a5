/*
 * Shows the page that follows ticket creation and, the first time, starts the subclass's sending
 * logic. The ticket, its parent reference, a title text, an already-sent flag and the measurement
 * method are fixed at construction. The measurement method decides whether the ticket and its
 * parent are treated as metered tickets or as IxleRia. Subclasses supply the page and the sending
 * behaviour.
 */
using System.Linq;
using SelveVia.Models;
using IxleRia.ViewModels;
using System.Threading.Tasks;
using Xamarin.Forms;
using System;
using Newtonsoft.Json;
using SelveVia.DataAccess;
using SelveVia.Interfaces;

namespace SelveVia.Flows
{
	public abstract class AfterTicketCreationFlowBase : FlowBase
	{
		protected AfterTicketCreationViewModel afterTicketCreationViewModel;
		protected TicketBase currentTicketBase;
		protected TicketReference parentTicketReference;
		protected string ticketTypeTitleText;
		protected bool isTicketAlreadySent;
		protected IxleRiaMeasurementMethod ixleRiaMeasurementMethod;

		public AfterTicketCreationFlowBase(TicketBase currentTicketBase, 
										   TicketReference parentTicketReference, 
										   string ticketTypeTitleText,
										   bool isTicketAlreadySent,
										   IxleRiaMeasurementMethod ixleRiaMeasurementMethod)
			: base(trackFlow: true)
		{
			this.currentTicketBase = currentTicketBase;
			this.parentTicketReference = parentTicketReference;
			this.ticketTypeTitleText = ticketTypeTitleText;
			this.isTicketAlreadySent = isTicketAlreadySent;
			this.ixleRiaMeasurementMethod = ixleRiaMeasurementMethod;
		}

		public async Task StartFlow()
		{
			await ShowAfterTicketCreationPage();
		}

		private async Task ShowAfterTicketCreationPage()
		{
			TrackMethod(nameof(ShowAfterTicketCreationPage));
			afterTicketCreationViewModel = new AfterTicketCreationViewModel();
			// Only LeaseMeter counts as metered; every other measurement method is treated as a
			// ixleria.
			if(ixleRiaMeasurementMethod == IxleRiaMeasurementMethod.LeaseMeter)
			{
				afterTicketCreationViewModel.TicketType = Models.Enums.TicketType.MeteredTicket;
			}
			else
			{
				afterTicketCreationViewModel.TicketType = Models.Enums.TicketType.IxleRia;
			}
			
			afterTicketCreationViewModel.SelveViaTicketNumber = currentTicketBase.SelveViaTicketNumber;
			afterTicketCreationViewModel.Ticket = currentTicketBase;
			afterTicketCreationViewModel.ParentTicket = TryGetTicketFromReference(parentTicketReference);
			var page = CreateAfterTicketCreationPage();
			page.BindingContext = afterTicketCreationViewModel;
						
			// Set before the page is pushed, so the page opens with submission already chosen.
			afterTicketCreationViewModel.DoesUserWantToSubmit = true;
			
			await PushPageAsync(page, true);

			// The flag is set before the sending logic is awaited. A later call on the same
			// instance therefore skips sending even while the first send is still running.
			if(!isTicketAlreadySent)
			{
				isTicketAlreadySent = true;
				await DoSendingLogic();
			}
		}

		/// <summary>
		/// Returns null only when no reference is given. Otherwise it searches every metered ticket
		/// or every IxleRia, depending on the measurement method, and First throws
		/// InvalidOperationException if none matches.
		/// </summary>
		private TicketBase TryGetTicketFromReference(TicketReference reference)
		{
			if (reference == null)
			{
				return null;
			}

			if (ixleRiaMeasurementMethod == IxleRiaMeasurementMethod.LeaseMeter)
			{
				return Container.Get<IFinder>().GetAllMeteredTicketsRecursively().First(item => item != null && parentTicketReference.Matches(item));
			}
			else
			{
				return Container.Get<IFinder>().GetAllIxleRiasRecursively().First(item => item != null && parentTicketReference.Matches(item));
			}
		}

		protected abstract Task DoSendingLogic();

		protected abstract Page CreateAfterTicketCreationPage();
	}
}
