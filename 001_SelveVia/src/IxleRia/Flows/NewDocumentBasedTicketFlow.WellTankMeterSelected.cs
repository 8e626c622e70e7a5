/*
 * Handles the end of well, tank and meter selection in a document-based ticket flow and opens the
 * meter info page. A tank that differs from the parent load request's tank sends the user to a
 * disagreement comment, with SelectTruckMeter handed along. Otherwise the ticket follows either
 * the lease meter path or the truck meter path. Both paths can offer an incomplete dispatched load
 * that matches the selected meter. ShowMeterInfoPage builds its view model from the chosen meter
 * and calculation plan, and the page's AfterValidation event hands control to
 * HandleMeterInfoComplete.
 */
using SelveVia;
using SelveVia.Flows;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.Models.CalculationPlans;
using SelveVia.ViewModels;
using IxleRia.Forms;
using IxleRia.ViewModels;
using System;
using System.Linq;
using System.Threading.Tasks;
using WaterTicket.Flows;
using Xamarin.Forms;

namespace IxleRia.Flows
{
	public abstract partial class NewDocumentBasedTicketFlow : FlowBase, IFlow
	{
		public enum TicketCreationType
		{
			Basic,
			Split
		}

		private async Task HandleWellTankMeterSelectionComplete(WellTankMeterSelectionFlow wellTankSelectionFlow)
		{
			TimerViewModel.AddOrUpdate(TimedEventType.General, null, true);

			var finder = Container.Get<IFinder>();

			if (ParentLoadRequest?.TankId != null && wellTankSelectionFlow.SelectedTank.TankId != ParentLoadRequest.TankId)
			{
				await GoToEditDisagreementComment("RtmLoadRequestTank", SelectTruckMeter);
			}
			else
			{
				// A matching tank, or a parent request with no tank, drops any earlier tank
				// disagreement so a stale comment is not left on the ticket.
				currentTicketBase.DisagreementComments.RemoveAll(item => item.DisagreementType == "RtmLoadRequestTank");

				if (currentTicketBase.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.LeaseMeter)
				{
					await HandleLeaseTypeSelectionBasedOnMeters();
				}
				else
				{
					await SelectTruckMeter();
				}
			}

			async Task SelectTruckMeter()
			{
				if (currentTicketBase.MeterId != wellTankSelectionFlow.SelectedMeter.MeterId)
				{
					// The previous well is read through the old MeterId before it is overwritten
					// on the next line, so this step must stay first.
					var previousWell = finder.GetWellByKey(finder.GetMeterByKey(currentTicketBase.MeterId)?.WellId);

					currentTicketBase.MeterId = wellTankSelectionFlow.SelectedMeter.MeterId;
					var currentWell = finder.GetWellByKey(wellTankSelectionFlow.SelectedMeter.WellId);
					// HandleWellChange runs only when the well itself changes. Switching between
					// two meters on the same well skips it but still resets the meter-dependent
					// values.
					if (previousWell != currentWell)
					{
						HandleWellChange(currentWell);
					}

					ResetDueToMeterChange();
				}

				RefreshMainPageViewModel();

				await wellTankSelectionFlow.PopAllFlowPages();

				var incompleteLoadRequest = this.GetIncompleteDispatchedLoad(wellTankSelectionFlow.SelectedMeter);
				// The load is offered only when the ticket is not yet tied to a parent load
				// request, and the yes callback applies it after the fact.
				if (incompleteLoadRequest != null && currentTicketBase.ParentLoadRequestId == null)
				{
					await Container.Get<IPopup>().ShowYesNoMessage(Strings.Get("T_AssignedLoadMatchesMeter_TankSelectionList"), async () =>
					{
						await ApplyAfterTheFactLoadRequest(incompleteLoadRequest);
					});
				}
			}

			async Task HandleLeaseTypeSelectionBasedOnMeters()
			{
				await HandleLeaseMeterSelection();
			}

			async Task HandleLeaseMeterSelection()
			{
				var incompleteLoadRequest = this.GetIncompleteDispatchedLoad(wellTankSelectionFlow.SelectedMeter);
				if (incompleteLoadRequest != null && currentTicketBase.ParentLoadRequestId == null)
				{
					await Container.Get<IPopup>().ShowYesNoMessage(Strings.Get("T_AssignedLoadMatchesMeter_LeaseMeterSelection"), async () =>
					{
						await ApplyAfterTheFactLoadRequest(incompleteLoadRequest);
					});

					// Both branches end in the same continuation, so lease meter selection goes on
					// whether or not a matching load exists.
					await HandleLeaseMeterSelectionAfterProperLoadRequestWasSelectedOrNotAvailable();
				}
				else
				{
					await HandleLeaseMeterSelectionAfterProperLoadRequestWasSelectedOrNotAvailable();
				}
			}
		}

		private async Task ShowMeterInfoPage()
		{
			var calculationPlans = Container.Get<IFinder>().GetAllCalculationPlans();
			CalculationPlan calculationPlan = null;

			// A selected lease meter takes precedence over the truck meter.
			var selectedMeter = SelectedLeaseMeter ?? SelectedTruckMeter;
			if (selectedMeter?.CalculationPlanId != null)
			{
				// First throws if no plan has this id.
				calculationPlan = calculationPlans.First(item => item.Id == selectedMeter.CalculationPlanId);
			}

			var viewModel = new MeterInfoViewModel(selectedMeter, calculationPlan, ParentLoadRequest);

			if (CurrentCompanyType == CompanyType.Producer && currentTicketBase.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.TruckMeter)
			{
				// When grindout entry is checked, gravity, temperature and BSW are not entered by
				// hand.
				var requiresManualEntry = !mainViewModel.IsEnterGrindoutChecked;
				viewModel.MeterViewModel.HasObsGravity = requiresManualEntry;
				viewModel.MeterViewModel.HasObsTemp = requiresManualEntry;
				viewModel.MeterViewModel.HasBSWPercent = requiresManualEntry;

				// A measure type id of 2 shows gallons. Any other id, or a missing measure, shows
				// barrels.
				var isGallons = currentTicketBase.MeterMeasure?.MeterMeasureTypeId == 2;
				viewModel.MeterViewModel.HasGallons = isGallons;
				viewModel.MeterViewModel.HasBarrels = !isGallons;
			}

			viewModel.SetFrom(currentTicketBase);
			viewModel.CalculationPlan = calculationPlan;
			viewModel.CanUserReject = true;
			viewModel.SubtitleText = Strings.Get("T_Title_MeterPage");
			viewModel.IsSplit = IsSplitTicket;

			if (CurrentCompanyType == CompanyType.Producer)
			{
				viewModel.MeterViewModel.IsCreatingValuesWithoutBackingMeter = currentTicketBase.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.TruckMeter;
			}

			var page = new MeterInfoPage();
			page.AfterValidation += () => HandleMeterInfoComplete(viewModel);
			page.Title = TicketTypeTitleText;
			page.BindingContext = viewModel;

			await PushPageAsync(page, true);
		}
	}
}
