/*
 * Lists the current user's water tickets and sends any that are unsent. RefreshViewModels rebuilds
 * the rows: each top-level ticket forms a group with its children, and gap flags mark where each
 * group starts and ends. The send button is enabled only while unsent tickets remain. Clicking it
 * sends everything, turns cancellation and errors into messages, and hides spinners. It then shows
 * the error, or refreshes and shows a success message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using WaterTicket.Converters;
using WaterTicket.DataAccess;
using WaterTicket.Remote;
using Xamarin.Forms;
using SelveVia;
using SelveVia.Background;
using SelveVia.ErrorHandling;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.MetricReporting;
using SelveVia.Models;
using SelveVia.ViewModels;

namespace WaterTicket.ViewModels
{
	public class TicketListPageViewModel : ListViewCustomViewModel<WaterTicketListViewModel>
	{
		private int SendTicketsCurrentStep;
		private const int SendTicketsTotalStepCount = 3;

		public int UnsentCount
		{
			// Queried live from the sender on each read.
			get { return Container.Get<TicketSenderWater>().GetUnsentTicketCountForCurrentUser(); }
		}

		[DependsOn(nameof(AllItems))]
		public string SendButtonText { get { return Strings.Format("T_SendUnsentWithNumber_ViewTickets", UnsentCount); } }

		public Command SendButtonCommand { get; private set; }

		public TicketListPageViewModel()
		{
			// CanExecute is re-evaluated when RefreshViewModels calls ChangeCanExecute.
			SendButtonCommand = new Command(HandleSendButtonClicked, () => UnsentCount != 0);
		}

		private async void HandleSendButtonClicked()
		{
			var popup = Container.Get<IPopup>();
			// A default token can never be cancelled, so the cancellation branch only covers
			// cancellation raised inside the sender.
			var cancelToken = new CancellationToken();
			var response = new GeneralNetworkResponse { Succeeded = false };

			try
			{
				response = await Container.Get<TicketSenderWater>().TrySendAllAsync(cancelToken, WhatToSend.All, popup);
			}
			catch (OperationCanceledException)
			{
				response.Succeeded = false;
				response.Message = Strings.Get("T_SendingCancelled_ViewTickets");
			}
			catch (Exception ex)
			{
				response.Succeeded = false;
				response.Message = Strings.Get("T_SendingFailed_ViewTickets");

				// Only general failures are reported as metrics; cancellation is not.
				Container.Get<IMetricReporting>().Report(ex, "TicketListPage", "HandleSendButtonClicked", SelveViaSeverity.Warning);
			}

			SendTicketsCurrentStep = 0;
			await popup.HideSpinnersAndToast();

			if (!response.Succeeded)
			{
				await popup.ShowMessage(response.Message);
			}
			else
			{
				RefreshViewModels();

				var successfulSendMessage = Strings.Get("T_SentSuccessfully_ViewTickets");

				if (response.ServerDateTimeUtc != null)
				{
					var timeDetails = TimeOffsetLogic.GetMessageForServerTime(response.ServerDateTimeUtc.Value);
					if (timeDetails != null)
						successfulSendMessage += " " + timeDetails;
				}

				// A Conflict status replaces the whole message, including any server time details.
				if (response.StatusCode == System.Net.HttpStatusCode.Conflict)
				{
					successfulSendMessage = Strings.Get("T_ProblemWithSubmittedTicket_ViewTickets");
				}

				await popup.ShowMessage(successfulSendMessage, null);
			}
		}

		public void RefreshViewModels()
		{
			AllItems.Clear();

			Container.Get<WaterTicketModelToViewModelConverter>();

			// OrderBy on a bool puts false first, so unsent tickets lead; within each group, newer
			// save ticks come first.
			var sortedModels = Container.Get<LocalDataWater>().UserCreatedData.WaterTickets.OrderBy(item => item.HasBeenSent).ThenByDescending(item => item.TicketSaveTimeUtcTicks);

			var allViewModels = new List<WaterTicketListViewModel>();

			foreach (var firstLevelModel in sortedModels)
			{
				var list = new List<WaterTicketModel>();
				list.Add(firstLevelModel);
				list.AddRange(firstLevelModel.Children);
				// The parent is sorted with its children, so a child saved after its parent
				// appears above it.
				list = list.OrderByDescending(item => item.TicketSaveTimeUtcTicks).ToList();

				for (int i = 0; i < list.Count; i++)
				{
					var model = list[i];
					var viewModel = new WaterTicketListViewModel();
					viewModel.SetFrom(model);
					var isTopItem = i == 0;
					// A group with a single ticket gets both GapAbove and GapBelow.
					viewModel.GapAbove = isTopItem;

					var isBottomItem = i == list.Count - 1;
					viewModel.GapBelow = isBottomItem;

					allViewModels.Add(viewModel);
				}
			}

			foreach (var item in allViewModels)
			{
				Add(item);
			}

			// Raising AllItems refreshes SendButtonText, and ChangeCanExecute re-checks the new
			// unsent count.
			NotifyPropertyChanged(nameof(AllItems));
			SendButtonCommand.ChangeCanExecute();
		}
	}
}
