/*
 * Runs the additional-freight-charges sequence for one ticket. The charge edit page comes first,
 * then optionally the PIN credentials flow, then a submission page that saves and sends the
 * charges. The page's NextClicked event and the credentials flow's SuccessfulCredentialsEntered
 * event each move the flow one step forward. Subclasses supply how a ticket is found from a
 * TicketReference and how the charges are sent. Each step reads the owning ticket through
 * CurrentTicket, and the edited model is held in AdditionalFreightCharges between the edit page
 * and the save.
 */
using SelveVia.DataAccess;
using SelveVia.ErrorHandling;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.Pages;
using SelveVia.Popups;
using SelveVia.ViewModels;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace SelveVia.Flows
{
	public abstract class AdditionalFreightChargesFlowBase : FlowBase
	{
		public enum FlowBehavior
		{
			SaveAndSubmit,
			ExitAfterFreightChargesPage
		}

		public enum FreightChargeEditBehavior { CreateNew, EditFirst }

		public event Func<Task> AfterFlowFinished;
		
		/// <summary>
		/// With ExitAfterFreightChargesPage the flow exits right after the edit page, so the model
		/// built in AdditionalFreightCharges is not saved or sent by this class.
		/// </summary>
		public FlowBehavior EndOfFlowBehavior { get; set; } = FlowBehavior.SaveAndSubmit;
		
		public AdditionalFreightChargesModel AdditionalFreightCharges { get; private set; }
		protected TicketReference ticketReference;
		private IAddFrtChargesTicket ticket;
		/// <summary>
		/// Looks up the ticket through TryGetTicket on first read when the flow was built from a
		/// reference. A null result is not kept, so the lookup runs again on every read until it
		/// finds a ticket.
		/// </summary>
		protected IAddFrtChargesTicket CurrentTicket
		{
			get
			{
				if (ticket == null)
				{
					ticket = TryGetTicket(ticketReference);
				}
				return ticket;
			}
			set
			{
				ticket = value;
			}
		}

		public AdditionalFreightChargesFlowBase(IAddFrtChargesTicket owningTicket) : base(trackFlow: true)
		{
			CurrentTicket = owningTicket;
		}

		public AdditionalFreightChargesFlowBase(TicketReference ticketReferenceToAddTo) : base(trackFlow: true)
		{
			ticketReference = ticketReferenceToAddTo;
		}

		public async Task StartFlow()
		{
			await DecideAdditionalFreightCharges();
		}

		private async Task DecideAdditionalFreightCharges()
		{
			await GoToAdditionalFreightChargesPage();
		}

		private async Task GoToAdditionalFreightChargesPage()
		{
			var viewModel = new AdditionalFreightChargesEditPageViewModel();
			var ticket = CurrentTicket;
			if (ticket == null)
			{
				throw new NullReferenceException("owningTicket");
			}

			var parent = TryGetParentFor(ticketReference);
			// The page is prefilled from the ticket's last charge, which is the entry that
			// SaveAdditionalFreightCharges later replaces, so the page edits that charge rather
			// than adding another.
			var lastCharge = ticket.AdditionalFreightCharges.LastOrDefault();
			if (lastCharge != null)
			{
				viewModel.SetFrom(lastCharge);
			}

			// Copies the measurement method only for the two ticket classes checked here; for any
			// other ticket type the view model keeps its default.
			if (ticket is IxleRiaModel ixleRia)
			{
				viewModel.OwningTicketMeasurementType = ixleRia.IxleRiaMeasurementMethod;	
			}
			else if (ticket is MeteredTicket meteredTicket)
			{
				viewModel.OwningTicketMeasurementType = meteredTicket.IxleRiaMeasurementMethod;
			}

			var page = new AdditionalFreightChargesEditPage();
			page.BindingContext = viewModel;
			page.Title = Strings.Get("T_AddFrtChargTitle_AFC");
			page.NextClicked += () => HandleChargeClicked(viewModel);
			await PushPageAsync(page, true);

			// Runs after the page is pushed, so the location refresh happens on a page that is
			// already on screen.
			await page.RefreshLatLong();
		}

		/// <summary>
		/// Builds a new model on every Next click and tags it with the DemurrageAsIndividualCharges
		/// version before the view model copies its values in, so earlier clicks leave nothing
		/// behind.
		/// </summary>
		private async Task HandleChargeClicked(AdditionalFreightChargesEditPageViewModel viewModel)
		{
			AdditionalFreightCharges = new AdditionalFreightChargesModel();
			AdditionalFreightCharges.Version = AdditionalFreightChargesModel.AdditionalFreightChargesVersion.DemurrageAsIndividualCharges;
			viewModel.ApplyTo(AdditionalFreightCharges);
			await ProceedAfterAdditionalFreightChargesPage();
		}

		private async Task ProceedAfterAdditionalFreightChargesPage()
		{
			if (EndOfFlowBehavior == FlowBehavior.SaveAndSubmit)
			{
				await DecideOnPinPage();
			}
			else
			{
				await ExitFlow();
			}
		}

		private async Task DecideOnPinPage()
		{
			await GoToPinPage();
		}

		private async Task GoToPinPage()
		{
			var flow = new SubmissionCredentialsEntryFlowBase();
			// The flow continues only when the credentials flow raises
			// SuccessfulCredentialsEntered; if no credentials are entered, nothing past this point
			// runs.
			flow.SuccessfulCredentialsEntered += ProceedAfterPinPage;
			flow.TicketType = Strings.Get("T_AdditionalFreightCharges_Submission");
			await flow.StartFlow();
		}

		protected async Task ProceedAfterPinPage()
		{
			await DecideOnSubmissionPage();
		}

		private async Task DecideOnSubmissionPage()
		{
			await GoToSubmissionPage();
		}

		private async Task GoToSubmissionPage()
		{
			var viewModel = new TicketAddonSubmissionViewModel();
			viewModel.Message = Strings.Get("T_SendingAddFrtCharges_AFC");
			viewModel.ShowSubtitleBar = false;
			var page = new TicketAddonSubmissionPage();
			page.Title = Strings.Get("T_SendingAddFrtChargesTitle_AFC");
			page.BindingContext = viewModel;
			page.NextClicked += ExitFlow;
			await PushPageAsync(page, true);

			// StartSending is async void and is not awaited, so this method returns while saving
			// and sending are still in progress, and the page shows progress through the view
			// model's Message.
			StartSending(viewModel);
		}

		/// <summary>
		/// Saves the charge locally and stops there if that fails. Otherwise it sends the charge
		/// through the subclass and saves local data again only after a successful send. The
		/// response from the last step that ran decides the message.
		/// </summary>
		private async void StartSending(TicketAddonSubmissionViewModel viewModel)
		{
			IPopup popup = Container.Get<IPopup>();
			SpinnerPopup spinner = await popup.ShowSpinner(Strings.Get("T_SavingAddFrtCharges_AFC"));
			GeneralResponse response = await SaveAdditionalFreightCharges();
			await popup.HideSpinner(spinner);

			if (!response.Succeeded)
			{
				viewModel.Message = Strings.Get("T_SavingAddFrtChargesFailed_AFC");
			}
			else
			{
				IAddFrtChargesTicket owner = CurrentTicket ?? TryGetTicket(ticketReference);
				if (owner != null)
				{
					spinner = await popup.ShowSpinner(Strings.Get("T_SendingAddFrtCharges_AFC"));
					response = await SendAdditionalFreightChargesAsync(owner);
					if (response.Succeeded)
					{
						response = await Container.Get<LocalDataTrucker>().SaveUserCreatedData();
					}
					await popup.HideSpinner(spinner);

					// A failure from either the send or the second local save appears here, with
					// response.Message put into the formatted failure text.
					viewModel.Message = response.Succeeded ? Strings.Get("T_SaveAndSentSuccess_AFC") : Strings.Format("T_SentFailedWithMessage_AFC", response.Message);
				}
				else
				{
					viewModel.Message = Strings.Get("T_CantFindAssocaitedTicket_AFC");
				}
			}
		}

		/// <summary>
		/// Replaces the ticket's last charge with the new one, or appends it when there are none,
		/// then saves local data. For example, a list [A, B] becomes [A, C], and an empty list
		/// becomes [C].
		/// </summary>
		protected async Task<GeneralResponse> SaveAdditionalFreightCharges()
		{
			var result = GeneralResponse.SuccessfulResponse;
			IAddFrtChargesTicket owner = TryGetTicket(ticketReference);
			if (owner == null)
			{
				result.Succeeded = false;
				result.Message = Strings.Get("T_CantFindAssocaitedTicket_AFC");
			}

			if (result.Succeeded)
			{
				if (owner.AdditionalFreightCharges.Count > 0)
				{
					owner.AdditionalFreightCharges.RemoveAt(owner.AdditionalFreightCharges.Count - 1);
				}
				owner.AdditionalFreightCharges.Add(AdditionalFreightCharges);
				result = await Container.Get<LocalDataTrucker>().SaveUserCreatedData();
			}

			return result;
		}

		protected abstract Task<GeneralNetworkResponse> SendAdditionalFreightChargesAsync(IAddFrtChargesTicket parentTicket);
		protected abstract IAddFrtChargesTicket TryGetParentFor(TicketReference ticketReference);
		protected abstract IAddFrtChargesTicket TryGetTicket(TicketReference ticketReference);
		/// <summary>
		/// The base exit runs first. Invoking a multicast Func&lt;Task&gt; returns only the last
		/// handler's task, so with several subscribers only that one is awaited.
		/// </summary>
		protected override async Task ExitFlow()
		{
			await base.ExitFlow();

			if (AfterFlowFinished != null)
			{
				await AfterFlowFinished();
			}
		}
	}
}
