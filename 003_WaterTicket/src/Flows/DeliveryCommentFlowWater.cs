using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;

using SelveVia;
using SelveVia.Background;
using SelveVia.ErrorHandling;
using SelveVia.Flows;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.ViewModels;
using WaterTicket.Remote;

namespace WaterTicket.Flows
{
	/// <summary>
	/// Starts the flow sequence necessary to create and add a delivery comment to the specified ticket.
	/// </summary>
	public class DeliveryCommentFlowWater : DeliveryCommentFlowBase
	{
		/// <summary>
		/// The WaterTicket that a delivery comment will be created for.
		/// </summary>
		private WaterTicketModel WaterTicket
		{
			// Looked up again on every access, so it reflects the current stored ticket and is
			// null when the reference matches nothing.
			get
			{
				if (ticketReference == null)
				{
					return null;
				}

				return Container.Get<IFinder>()
								 .GetAllWaterTickets()
								 .FirstOrDefault(item => ticketReference.Matches(item));
			}
		}

		#region Constants

		/// <summary>
		/// The new constant hides the base member; code holding a DeliveryCommentFlowBase reference
		/// still sees the base value.
		/// </summary>
		public new const bool CanCreateDeliveryComments = false;

		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="DeliveryCommentFlowWater"/> class with a water ticket object.
		/// </summary>
		/// <param name="waterTicket">The water ticket to attach the delivery comment to</param>
		public DeliveryCommentFlowWater(WaterTicketModel waterTicket)
		{
			ticketReference = new TicketReference();
			ticketReference.SetFrom(waterTicket);
		}

		#region Overrides

		protected override async Task HandleDeliveryCommentNextClick(CommentViewModel viewModel)
		{
			deliveryCommentModel = new DeliveryComment()
			{
				WaterTicketId = WaterTicket.ServerKey.GetValueOrDefault(),
				CommentText = viewModel.Comment
			};
			deliveryCommentModel.CommentTimeUtc = DateTime.UtcNow;

			await ProceedAfterDeliveryComment();
		}

		protected override string GetErrorSavingMessage()
		{
			return Strings.Format("T_ErrorSavingDeliveryComment_DeliveryComment", WaterTicket.ServerKey.ToString());
		}

		protected override void InsertDeliveryCommentIntoParentTicket()
		{
			WaterTicket.DeliveryComments.Add(deliveryCommentModel);
		}

		protected override async Task<GeneralNetworkResponse> SendDeliveryComment()
		{
			var networkResponse = new GeneralNetworkResponse();

			var metricReporter = Container.Get<IMetricReporting>();
			metricReporter.Track("Send Delivery Comment", new Dictionary<string, string>
			{
				{ "CommentText", deliveryCommentModel.CommentText }
			});

			// Check to see if the parent ticket has been sent.
			if (WaterTicket.ServerKey.GetValueOrDefault() <= 0)
			{
				metricReporter.Track("Delivery Comment unsent, parent unsent");

				networkResponse.Succeeded = false;
				networkResponse.Message = Strings.Get("T_ParentTicketNotSubmitted_DeliveryComment");
			}
			else
			{
				// Attempt to send if the parent ticket has been sent.
				networkResponse = await Container.Get<TicketSenderWater>()
												 .SendDeliveryComment(deliveryCommentModel,
																	  Container.Get<IPinLoginManager>().UserApiKey);
				if (networkResponse.Succeeded)
				{
					metricReporter.Track("Send Delivery Comment success");
					networkResponse.Message = Strings.Format("T_DeliveryCommentForTicketSent_DeliveryComment", WaterTicket.SelveViaTicketNumber);
				}
				else
				{
					metricReporter.Track("Send Delivery Comment failed");
					// The sender's own message is kept inside the formatted error text rather than
					// being discarded.
					networkResponse.Message = Strings.Format("T_ErrorSendingDeliveryComment_DeliveryComment", WaterTicket.SelveViaTicketNumber, networkResponse.Message);
				}
			}

			return networkResponse;
		}

		#endregion
	}
}
