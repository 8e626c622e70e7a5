/*
 * Runs the delivery-comment sequence, in which a required comment is entered, PIN credentials are
 * given, and the comment is saved and sent. The comment page's NextClicked is handled by the
 * subclass, which is expected to call ProceedAfterDeliveryComment to continue. The credentials
 * flow's success event then opens the submission page, which saves and sends. Subclasses decide
 * how the comment is put into its parent ticket, how it is sent and what the save-error text says.
 * The ticketReference field must be set before StartFlow, because the parent type is read from it.
 */
using System;
using SelveVia.Models;
using SelveVia.ViewModels;
using SelveVia.Pages;
using Xamarin.Forms;
using SelveVia.Popups;
using SelveVia.Interfaces;
using System.Threading.Tasks;
using SelveVia.ErrorHandling;
using SelveVia.Managers;

namespace SelveVia.Flows
{
	public abstract class DeliveryCommentFlowBase : FlowBase
	{
		public Action AfterFlowFinished;
		protected DeliveryComment deliveryCommentModel;
		protected TicketReference ticketReference;

		protected DeliveryCommentFlowBase() : base(trackFlow: true)
		{
		}

		public async Task StartFlow()
		{
			var metricReporting = Container.Get<IMetricReporting>();
			metricReporting.TrackMethod("DeliveryCommentFlowBase");
			// Both the start and the submission step go through DoOnce, each under its own key
			// string.
			await DoOnce(GoToCommentEntryPage, "StartFlow");
		}

		private async Task GoToCommentEntryPage()
		{
			Container.Get<IMetricReporting>().TrackMethod("DeliveryCommentFlowBase");
			// Ticket types not listed keep IxleRia as the parent type.
			CommentParentType parentType = CommentParentType.IxleRia;
			switch(ticketReference.TicketType)
			{
				case Models.Enums.TicketType.MeteredTicket:
					parentType = CommentParentType.MeteredTicket;
					break;
				case Models.Enums.TicketType.IxleRia:
					parentType = CommentParentType.IxleRia;
					break;
				case Models.Enums.TicketType.WaterTicket:
					parentType = CommentParentType.WaterTicket;
					break;
			}

			var viewModel = new CommentViewModel();
			viewModel.CommentType = CommentType.Delivery;
			viewModel.ParentType = parentType;
			// Marks the comment as required on the view model that the comments page is bound to.
			viewModel.IsRequired = true;

			var page = new CommentsPage();
			page.NextClicked += () => HandleDeliveryCommentNextClick(viewModel);
			page.Title = Strings.Get("T_AddDeliveryCommentTitle_DeliveryComment");
			page.BindingContext = viewModel;
			await PushPageAsync(page, animated: true);
		}
		
		protected async Task ProceedAfterDeliveryComment()
		{
			await DecideOnPinPage();
		}
		
		private async Task DecideOnPinPage()
		{
			await GoToPinPage();
		}

		private async Task GoToPinPage()
		{
			var flow = new SubmissionCredentialsEntryFlowBase();
			// The submission step runs only when the credentials flow reports success.
			flow.SuccessfulCredentialsEntered += HandleAfterPinEntered;
			flow.TicketType = Strings.Get("T_DeliveryComment_Submission");
			await flow.StartFlow();
		}

		private async Task HandleAfterPinEntered()
		{
			await DecideOnSubmissionPage();
		}

		private async Task DecideOnSubmissionPage()
		{
			await DoOnce(GoToSubmissionPage, "DecideOnSubmissionPage");
		}

		private async Task GoToSubmissionPage()
		{
			var viewModel = new TicketAddonSubmissionViewModel();
			viewModel.Message = Strings.Get("T_SendingDeliveryComment_DeliveryComment");
			viewModel.ShowSubtitleBar = false;
			var page = new TicketAddonSubmissionPage();
			page.Title = Strings.Get("T_DeliveryCommentTitle_DeliveryCommentSubmission");
			page.BindingContext = viewModel;
			page.NextClicked += async () =>
			{
				await ExitFlow();
			};
			await PushPageAsync(page, animated: true);

			// Not awaited: StartSending is async void, so sending continues after the submission
			// page is on screen.
			StartSending(viewModel);
		}

		/// <summary>
		/// First inserts the comment into the parent ticket and saves locally; a failed save or any
		/// exception turns the response to failure and skips sending. After a successful send,
		/// local data is saved again on a background thread, and the result of that save does not
		/// change the message. The final message shows success or the failing response's Message.
		/// </summary>
		public async void StartSending(TicketAddonSubmissionViewModel viewModel)
		{
			IPopup popup = Container.Get<IPopup>();
			SpinnerPopup spinner = await popup.ShowSpinner(Strings.Get("T_SendingDeliveryComment_DeliveryComment"));
			// Starts as a success that involved no network attempt, so it stays successful unless
			// the save or the send changes it.
			GeneralNetworkResponse response = GeneralNetworkResponse.SuccessfulWithoutAttempt;

			try
			{
				InsertDeliveryCommentIntoParentTicket();
				GeneralResponse localSaveResponse = await Container.Get<ILocalDataBase>().SaveUserCreatedData();
				if (localSaveResponse.Succeeded == false)
				{
					// Copies the save failure into the network response so that the send is
					// skipped and the failure text reaches the final message.
					response.SetFrom(localSaveResponse);
					viewModel.Message = GetErrorSavingMessage();
				}
			}
			catch (Exception e)
			{
				Container.Get<IMetricReporting>().Report(e, "DeliveryCommentFlow", "Error saving delivery comment.", SelveVia.MetricReporting.SelveViaSeverity.Error);
				response.Succeeded = false;
				response.Message = GetErrorSavingMessage();
			}
			
			if(response.Succeeded)
			{
				GeneralNetworkResponse sendingResponse = await SendDeliveryComment();
				if (sendingResponse.Succeeded == true)
				{
					GeneralResponse saveResponse = await Task.Run(() =>
					{
						return Container.Get<ILocalDataBase>().SaveUserCreatedData();
					});
				}
				else
				{
					// The send result replaces the response, so its own Message is what the page
					// shows.
					response = sendingResponse;
				}
			}

			if (response.Succeeded == true)
			{
				viewModel.Message = Strings.Get("T_DeliveryCommentSent_DeliveryComment");
			}
			else
			{
				viewModel.Message = response.Message;
			}

			await popup.HideSpinner(spinner);
		}

		protected abstract Task HandleDeliveryCommentNextClick(CommentViewModel viewModel);

		protected abstract string GetErrorSavingMessage();
		protected abstract void InsertDeliveryCommentIntoParentTicket();
		protected abstract Task<GeneralNetworkResponse> SendDeliveryComment();

		protected override async Task ExitFlow()
		{
			await base.ExitFlow();

			AfterFlowFinished?.Invoke();
		}
	}
}
