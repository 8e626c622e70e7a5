/*
 * Walks the user through recording an Arrived At Shop time on a water ticket: summary page, time
 * entry page, a confirm popup, a credentials flow, then a submission page that saves and sends.
 * Each page's NextClicked handler starts the next step. Whether the ticket had been sent at
 * construction picks the send path. A sent ticket sends only the new event, while an unsent one is
 * saved and then everything unsent goes out through TrySendAllAsync. The shared arrivalEventModel
 * is filled on confirmation and read by the later save, send and removal steps. The submission
 * page's Next exits the flow and then fires AfterFlowFinished.
 */
using SelveVia.Flows;
using SelveVia.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using SelveVia.Pages;
using SelveVia.ViewModels;
using System.Linq;
using SelveVia.Remote;
using WaterTicket.Remote;
using SelveVia;
using SelveVia.Interfaces;
using SelveVia.ErrorHandling;
using WaterTicket.DataAccess;
using SelveVia.Managers;
using SelveVia.Popups;
using SelveVia.Background;

namespace WaterTicket.Flows
{
	public class ArrivedAtShopFlow : FlowBase
	{
		/// <summary>
		/// Optional callback, invoked only after the base ExitFlow has completed.
		/// </summary>
		public Action AfterFlowFinished;

		/// <summary>
		/// Snapshot of HasBeenSent taken in the constructor, so the send path depends on the
		/// ticket's state before this arrival was added.
		/// </summary>
		private bool ticketIsSent;

		private WaterTicketModel currentTicket { get; set; }

		private WaterDeliveryTicket currentDeliveryTicket { get; set; }

		/// <summary>
		/// Shared between steps: its event is added to the ticket when saving, sent on the
		/// single-event path, and removed again if that send fails.
		/// </summary>
		private WaterTicketShopArrivalEvent arrivalEventModel = new WaterTicketShopArrivalEvent ();

		/// <summary>
		/// A null ticket throws at once. The delivery ticket is optional and is only passed on to
		/// the summary view model.
		/// </summary>
		public ArrivedAtShopFlow (WaterTicketModel ticket, WaterDeliveryTicket deliveryTicket = null)
			: base (true)
		{
			if (ticket == null)
			{
				throw new Exception ("ticket required.");
			}

			this.currentTicket = ticket;
			ticketIsSent = ticket.HasBeenSent;
			if (deliveryTicket != null)
			{
				currentDeliveryTicket = deliveryTicket;
			}
		}

		public async Task StartFlow ()
		{
			TrackMethod ();
			await GoToTicketSummeryPage ();
		}

		private async Task GoToTicketSummeryPage ()
		{
			var summaryViewModel = new WaterTicketSummeryViewModel ();
			summaryViewModel.SetFrom (currentTicket, currentDeliveryTicket);

			var page = new WaterTicketSummeryPage ();
			page.Title = "Water Ticket";
			page.NextClicked += GoToTimeEntryPage;
			page.BindingContext = summaryViewModel;

			await PushPageAsync (page, true);
		}

		private async Task GoToTimeEntryPage ()
		{
			var viewModel = new ArrivedAtShopTimeEntryViewModel ();

			viewModel.DateLocal = DateTime.Now;
			viewModel.TimeLocal = DateTime.Now.TimeOfDay;
			// Picks the event with the latest EventTimeUtc, with ties going to the first in list
			// order. With no recorded events the predicate never runs, so the value is null.
			viewModel.MostRecentTimedEventOnTicket = currentTicket.RecordedTimedEvents.FirstOrDefault (item => item.EventTimeUtc == currentTicket.RecordedTimedEvents.Max (x => x.EventTimeUtc));

			var page = new ArrivedAtShopTimeEntryPage ();
			page.Title = "Arrived At Shop";
			// The lambda captures this view model, so confirmation reads the date and time the
			// user actually entered.
			page.NextClicked += () => ConfirmArriveAtShopTime (viewModel);
			page.BindingContext = viewModel;
			await PushPageAsync (page, true);
		}

		private async Task ConfirmArriveAtShopTime (ArrivedAtShopTimeEntryViewModel timeEntryViewModel)
		{
			// A 12-hour display format, so a local 14:05 shows as 02:05 PM after the date.
			var timestamp = timeEntryViewModel.CombinedDateTime.ToString ("MM/dd/yyyy hh:mm tt");

			// Cancel has no action, so nothing is recorded unless the user confirms.
			await Popup.ShowOkCancelMessage (
				$"Add Arrived At Shop time {timestamp} to ticket {currentTicket.SelveViaTicketNumber}?",
				async () => await ApplyArrivedAtShopTimeToTicket (timeEntryViewModel),
				null
			);
		}

		private async Task ApplyArrivedAtShopTimeToTicket (ArrivedAtShopTimeEntryViewModel timeEntryViewModel)
		{
			// The entered local time is converted to UTC. WhenRecordedUtc keeps the moment of
			// entry, and Manual marks it as typed in.
			var arrivalEvent = new RecordedTimedEvent ()
			{
				EventType = TimedEventType.ArrivedAtShop,
				EventTimeUtc = timeEntryViewModel.CombinedDateTime.ToUniversalTime (),
				RecordMode = RecordMode.Manual,
				WhenRecordedUtc = DateTime.UtcNow
			};

			// The event is only staged here; it joins the ticket's RecordedTimedEvents in
			// SaveArrivedAtShopEvent, after credentials succeed.
			arrivalEventModel.TicketNumber = currentTicket.SelveViaTicketNumber;
			arrivalEventModel.RecordedTimedEvent = arrivalEvent;

			await DecideOnPinPage ();
		}

		private async Task DecideOnPinPage ()
		{
			await GoToPinPage ();
		}

		private async Task GoToPinPage ()
		{
			var forceYouToLogInToAPageFlow = new SubmissionCredentialsEntryFlowBase ();
			// The submission page is reached only through this success event, so a cancelled or
			// failed credentials entry ends the sequence here.
			forceYouToLogInToAPageFlow.SuccessfulCredentialsEntered += ProceedAfterPinPage;
			forceYouToLogInToAPageFlow.TicketType = Strings.Get ("T_WaterTicket_Submission");

			await forceYouToLogInToAPageFlow.StartFlow ();
		}

		private async Task ProceedAfterPinPage ()
		{
			await GoToSubmissionPage ();
		}
		
		private async Task GoToSubmissionPage ()
		{
			var viewModel = new ArrivedAtShopSubmissionViewModel ();
			viewModel.TicketWasSentBeforeAddingArrival = ticketIsSent;
			// Status starts as Sending, and the async void senders below update it as they finish.
			viewModel.ArrivedAtShopSubmissionStatus = DocumentSubmissionStatus.Sending;
            
			var page = new ArrivedAtShopSubmissionPage ();
			page.Title = "Arrived At Shop Submission";
			page.BindingContext = viewModel;
			page.NextClicked += ExitFlow;

			// The page is pushed first so that its bound status reflects the changes the senders
			// make afterwards.
			await PushPageAsync (page, true);

			// These async void calls are not awaited, so this method returns while saving and
			// sending carry on.
			if (ticketIsSent == true)
			{
				StartSendingSingleEvent (viewModel);
			}
			else
			{
				StartSendingAllUnsent (viewModel);
			}
		}

		/// <summary>
		/// Saves the event locally before sending it alone. A failed send removes it and saves
		/// again, so the ticket does not keep an arrival the server never got.
		/// </summary>
		private async void StartSendingSingleEvent (ArrivedAtShopSubmissionViewModel submissionViewModel)
		{
			var popup = Container.Get<IPopup> ();
			var spinner = await Popup.ShowSpinner ("Sending Arrived At Shop time...");

			var saveResponse = await SaveArrivedAtShopEvent ();
			if (saveResponse.Succeeded == false)
			{
				submissionViewModel.FailedToSaveArrivedAtShop = true;
				submissionViewModel.ArrivedAtShopSubmissionStatus = DocumentSubmissionStatus.Failed;
				return;
			}

			var response = await Container.Get<TicketSenderWater> ().SendArrivedAtShopAsync (arrivalEventModel, currentTicket);
			if (response.Succeeded == true)
			{
				submissionViewModel.ArrivedAtShopSubmissionStatus = DocumentSubmissionStatus.Succeeded;
				await Container.Get<LocalDataWater> ().SaveUserCreatedData ();
			}
			else
			{
				submissionViewModel.ArrivedAtShopSubmissionStatus = DocumentSubmissionStatus.Failed;
				await RemoveFailedArrivalEventFromTicket ();
			}

			await popup.HideSpinner (spinner);
		}

		/// <summary>
		/// The event is added in memory before saving, and the returned response only reports
		/// whether the save succeeded.
		/// </summary>
		protected async Task<GeneralResponse> SaveArrivedAtShopEvent ()
		{
			currentTicket.RecordedTimedEvents.Add(arrivalEventModel.RecordedTimedEvent);

			return await Container.Get<LocalDataWater> ().SaveUserCreatedData ();
		}

		private async Task RemoveFailedArrivalEventFromTicket ()
		{
			// Removes the event just added, not an older arrival event of the same type.
			currentTicket.RecordedTimedEvents.Remove (arrivalEventModel.RecordedTimedEvent);

			await Container.Get<LocalDataWater> ().SaveUserCreatedData ();
		}

		/// <summary>
		/// Saves the event, then sends all unsent tickets and assignment events with progress shown
		/// through the popup. Cancellation and any other exception are turned into a failed
		/// response carrying a localized message.
		/// </summary>
		private async void StartSendingAllUnsent (ArrivedAtShopSubmissionViewModel submissionViewModel)
		{
			var popup = Container.Get<IPopup> ();
			var spinner = await Popup.ShowSpinner ("Saving Arrived At Shop time...");

			var saveResponse = await SaveArrivedAtShopEvent ();

			await popup.HideSpinner (spinner);

			if (saveResponse.Succeeded == false)
			{
				submissionViewModel.FailedToSaveArrivedAtShop = true;
				submissionViewModel.ArrivedAtShopSubmissionStatus = DocumentSubmissionStatus.Failed;
				return;
			}

			submissionViewModel.ArrivedAtShopSubmissionStatus = DocumentSubmissionStatus.Sending;
			// A default token never requests cancellation, so OperationCanceledException can only
			// come from within the sender.
			var cancelToken = new System.Threading.CancellationToken ();
			var networkResponse = new GeneralNetworkResponse ();
			try
			{
				networkResponse = await Container.Get<TicketSenderWater> ().TrySendAllAsync (cancelToken, WhatToSend.TicketAndAssignmentEvent, popup);
			}
			catch (OperationCanceledException)
			{
				networkResponse.Succeeded = false;
				networkResponse.Message = Strings.Get ("T_SendingCancelled_ViewTickets");
			}
			catch (Exception)
			{
				networkResponse.Succeeded = false;
				networkResponse.Message = Strings.Get ("T_SendingFailed_ViewTickets");
			}

			await popup.HideSpinnersAndToast ();

			if (networkResponse.Succeeded == false)
			{
				await popup.ShowMessage (networkResponse.Message);
				submissionViewModel.ArrivedAtShopSubmissionStatus = DocumentSubmissionStatus.Failed;
				return;
			}

			var message = "Unsent Ticket and Arrived At Shop successfully sent.";
			// A successful TrySendAllAsync does not by itself prove this ticket went out. The
			// ticket's HasBeenSent decides between Succeeded and a Failed status with the
			// saved-but-not-sent message.
			if (currentTicket.HasBeenSent == true)
			{
				submissionViewModel.ArrivedAtShopSubmissionStatus = DocumentSubmissionStatus.Succeeded;
			}
			else
			{
				submissionViewModel.ArrivedAtShopSubmissionStatus = DocumentSubmissionStatus.Failed;
				message = "Unsent Ticket and Arrived At Shop were saved but not sent.";
			}

			await popup.ShowMessage (message);
		}

		protected override async Task ExitFlow ()
		{
			await base.ExitFlow ();

			AfterFlowFinished ?.Invoke ();
		}
	}
}
