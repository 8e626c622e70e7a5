/*
 * Runs the page sequence where a user records observed BS&W percentage and crude type for a
 * ticket. The constructor builds one ObsBswViewModel from GrindOutFlowModel, and the main page,
 * the BSW percentage page and the crude type list all write their results into that same BswValues
 * instance. StartFlow either opens the main page, which raises NextClicked itself, or opens a
 * sub-page directly and raises NextClicked once that page is popped. The static helpers reset a
 * ticket's grindout values and pick a default crude type from gauger data, then the parent load
 * request, then the well behind the ticket's tank or meter.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SelveVia;
using SelveVia.Flows;
using SelveVia.Forms.Cells;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.ViewModels;
using SelveVia.Pages;
using Xamarin.Forms;
using IxleRia.FlowModel;

namespace IxleRia.Flows
{
	public class GrindOutFlow : FlowBase
	{
		public GrindOutFlowModel GrindOutFlowModel { get; set; }

		public ObsBswViewModel BswValues { get; private set; }

		private CrudeListViewModel CrudeListViewModel { get; set; }

		/// <summary>
		/// Looked up again on every access; a ticket without a parent load request id is looked up
		/// with key 0.
		/// </summary>
		protected LoadRequestModel ParentLoadRequest =>
			Container.Get<IFinder>().GetLoadRequestByServerKey(GrindOutFlowModel.CurrentTicket?.ParentLoadRequestId ?? 0);

		/// <summary>
		/// Raised by the main page's Next button, or after the sub-page closes when the flow
		/// started on that sub-page.
		/// </summary>
		public Func<Task> NextClicked;

		public Func<Task, Task> AuthorizationNumberClicked;

		public BswPercentageValidationStyle BswPercentageValidationStyle { get; set; }

		public enum StartLocation
		{
			GrindOutPage,
			CrudeType,
			BswPercentage
		}

		/// <summary>
		/// BswValues is built here, so GaugedTicket must already be set on the model. A
		/// BswPercentageValidationStyle assigned after construction is not yet visible at this
		/// point.
		/// </summary>
		public GrindOutFlow(GrindOutFlowModel grindOutFlowModel) : base(true)
		{
			GrindOutFlowModel = grindOutFlowModel;

			BswValues = CreateObsBswViewModel();
		}

		public async Task StartFlow(StartLocation startLocation)
		{
			// Copies the style again because it may have been assigned after the constructor built
			// BswValues.
			BswValues.BswPercentageViewModel.BswPercentageValidationStyle = BswPercentageValidationStyle;

			switch (startLocation)
			{
				case StartLocation.GrindOutPage:
					await GoToGrindOutPage();
					break;
				case StartLocation.CrudeType:
					// NextClicked returns a Task, but this Action wrapper does not await it.
					var crudeTypeClickedAction = new Action(() =>
					{
						NextClicked?.Invoke();
					});
					await GoToCrudeTypePage(afterPop: crudeTypeClickedAction);
					break;
				case StartLocation.BswPercentage:
					var nextClicked = new Action(() =>
					{
						NextClicked?.Invoke();
					});
					await GoToBswPercentagePage(afterPop: nextClicked);
					break;
			}
		}
		
		/// <summary>
		/// Builds the state shared by all pages of the flow, based on the ticket's measurement
		/// method, the user's company type and any gauger data.
		/// </summary>
		private ObsBswViewModel CreateObsBswViewModel(bool CanUserAcceptAndReject = true)
		{
			var bswValues = new ObsBswViewModel { TotalSelectedInches = null };
			var validTankModel = Container.Get<IFinder>().GetTankByKey(GrindOutFlowModel.GaugedTicket.TankId);
			bswValues.UpdateToTank(validTankModel);

			// The authorization number button is offered only to users whose company is a trucking
			// company.
			var shouldShowAddThirdPartyReportNumberButton = Container.Get<IFinder>().GetCompanyByKey(Container.Get<ILoginManager>().User.CompanyId).CompanyTypeAsEnum == CompanyType.Trucking;
			bswValues.CanAddAuthorizationNumber = shouldShowAddThirdPartyReportNumberButton;
			bswValues.IsAuthorizationNumberVisible = shouldShowAddThirdPartyReportNumberButton;

			bool isReviewingGauger;

			// Manual gauging with a parent load request takes its values from the gauger data, and
			// the crude type is locked whenever that data exists.
			var isManualGaugingWithLoadRequest = GrindOutFlowModel.CurrentTicket?.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.ManualGauging && GrindOutFlowModel.CurrentTicket?.ParentLoadRequestId != null;

			if (isManualGaugingWithLoadRequest)
			{
				bswValues.GaugerBackingData = GrindOutFlowModel.AssociatedGaugerData;
				bswValues.CanChangeCrudeType = GrindOutFlowModel.AssociatedGaugerData == null;
			}
			else
			{
				bswValues.GaugerBackingData = null;
				bswValues.CanChangeCrudeType = true;
				bswValues.SetFrom(GrindOutFlowModel.GaugedTicket.ValidTank);
			}				

			// The user reviews the gauger's values only if no "ObsBsw" disagreement comment exists
			// yet. With a null CurrentTicket, the chained Any yields null, and null == false is
			// false.
			isReviewingGauger = isManualGaugingWithLoadRequest
			                    && GrindOutFlowModel.AssociatedGaugerData != null
			                    && GrindOutFlowModel.CurrentTicket?.DisagreementComments.Any(item =>
				                    item.DisagreementType == "ObsBsw") == false;

			bswValues.IsReviewingGauger = isReviewingGauger;

			// When not reviewing, the form is prefilled with the earlier disagreement comment and
			// the tank's BSW percentage.
			if (!isReviewingGauger)
			{
				var existingComment = GrindOutFlowModel.CurrentTicket
					?.DisagreementComments
					.FirstOrDefault(item => item.DisagreementType == "ObsBsw")?.Comments;
				bswValues.CommentText = existingComment;
				bswValues.BswPercentage = GrindOutFlowModel.GaugedTicket.ValidTank?.BswPercentage;
			}

			// Grindout values are hidden only when a trucking user works in truck meter mode with
			// a meter whose GrindoutRequired is false.
			bool showGrindoutValues = true;
			if (GrindOutFlowModel.CurrentTicket?.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.TruckMeter)
			{
				if (GrindOutFlowModel.UserCompanyType == CompanyType.Trucking)
				{
					var meter = GrindOutFlowModel.SelectedTruckMeter;
					if (meter == null)
						throw new InvalidOperationException(
							"The IxleRia Flow is in TruckMeter mode and the user is a trucker, but the selected truck meter is null. We shouldn't ever get here");

					showGrindoutValues = meter.GrindoutRequired;
				}
				else
				{
					showGrindoutValues = true;
				}
			}

			bswValues.ShowGrindoutValues = showGrindoutValues;

			bswValues.SubtitleText = bswValues.ShowGrindoutValues ? Strings.Get("T_ObsBswTitle_ObsBswView") : Strings.Get("T_CrudeType_ObsBswView");

			bswValues.IsSplit = GrindOutFlowModel.IsSplit;

			bswValues.CanUserAcceptAndReject = CanUserAcceptAndReject;

			bswValues.BswPercentageViewModel.BswPercentageValidationStyle = BswPercentageValidationStyle;

			// Uses the ticket's crude type if it has one, otherwise the computed default. With no
			// ticket, CrudeTypeId is left unset.
			if (GrindOutFlowModel.CurrentTicket?.EffectiveCrudeTypeId != null)
			{
				bswValues.CrudeTypeId = GrindOutFlowModel.CurrentTicket.EffectiveCrudeTypeId;
			}
			else if (GrindOutFlowModel.CurrentTicket != null)
			{
				bswValues.CrudeTypeId = GetDefaultCrudeType(GrindOutFlowModel.CurrentTicket, ParentLoadRequest, GrindOutFlowModel.AssociatedGaugerData);
			}

			return bswValues;
		}

		private async Task GoToGrindOutPage()
		{
			BswValues.IsAccepted = GrindOutFlowModel.GaugedTicket.IsValid;

			ObsBswPage obsBswPage = new ObsBswPage(BswValues);

			// Passes null as afterPop, so choosing a crude type from the main page only returns to
			// it and does not advance the flow.
			obsBswPage.CrudeTypeClicked += async (not, used) => await DoOnce<Action>(GoToCrudeTypePage, null, nameof(GoToGrindOutPage));

			obsBswPage.Title = GrindOutFlowModel.TicketTypeTitleText;

			// The Task returned from GoToBswPercentagePage is not awaited by this handler.
			obsBswPage.BswButtonClicked += () => GoToBswPercentagePage(null);

			obsBswPage.NextClicked += async () =>
			{
				if (NextClicked != null)
				{
					await NextClicked();
				}
			};

			obsBswPage.AuthorizationNumberClicked += AuthorizationNumberClicked;

			await PushPageAsync(obsBswPage);
		}

		/// <summary>
		/// Edits happen on a separate view model and are copied back into BswValues only when Next
		/// is pressed. The page gets its BindingContext only after it is pushed and a further 100
		/// ms have passed.
		/// </summary>
		private async Task GoToBswPercentagePage(Action afterPop)
		{
			var viewModel = new BswPercentageViewModel();
			viewModel.Bsw = BswValues.BswPercentage;
			viewModel.SubtitleText = Strings.Get("T_BswPercentFullLabel_ObsBswView");
			viewModel.BswPercentageValidationStyle = BswPercentageValidationStyle;

			BswPercentagePage page = new BswPercentagePage();
			page.NextClicked += async (not, used) =>
			{
				await HandleBswPercentagePageNext(viewModel);

				afterPop?.Invoke();
			};
			page.Title = GrindOutFlowModel.TicketTypeTitleText;
			await PushPageAsync(page);
			await Task.Delay(TimeSpan.FromMilliseconds(100));
			page.BindingContext = viewModel;
		}

		/// <summary>
		/// Copies the percentage, the manual value and the selected index, then pops without
		/// animation.
		/// </summary>
		private async Task HandleBswPercentagePageNext(BswPercentageViewModel innerVm)
		{
			BswValues.BswPercentage = innerVm.Bsw;
			BswValues.ManualBsw = innerVm.ManualBsw;
			BswValues.SelectedBswIndex = innerVm.SelectedBswIndex;
			await Container.Get<INavigation>().PopAsync(false);
		}

		/// <summary>
		/// Finds the well through the gauged ticket's tank if it has a positive TankId, otherwise
		/// through the ticket's meter. The well may stay null, and PopulateFrom receives it as
		/// null.
		/// </summary>
		private async Task GoToCrudeTypePage(Action afterPop)
		{
			var listPage = new ListViewPage<TwoTextCell, CrudeTypeViewModel>();
			listPage.Title = Strings.Get("T_SelectCrudeType_ObsBswView");

			var ticket = GrindOutFlowModel.CurrentTicket;

			Well well = null;
			var finder = Container.Get<IFinder>();
			if (GrindOutFlowModel.GaugedTicket.TankId != null && GrindOutFlowModel.GaugedTicket.TankId > 0)
			{
				var tank = finder.GetTankByKey(GrindOutFlowModel.GaugedTicket.TankId);
				well = finder.GetWellByKey(tank?.WellId);
			}
			else if (ticket?.MeterId > 0)
			{
				var meter = finder.GetMeterByKey(ticket.MeterId);
				well = finder.GetWellByKey(meter?.WellId);
			}

			CrudeListViewModel = new CrudeListViewModel();
			CrudeListViewModel.PopulateFrom(well, ParentLoadRequest);

			foreach (var item in CrudeListViewModel.CrudeTypes)
				listPage.ViewModel.Add(item);

			listPage.ItemSelected += (not, used) =>
				HandleCrudeTypeSelected(listPage, afterPop);

			await PushPageAsync(listPage);
		}

		private async void HandleCrudeTypeSelected(ListViewPage<TwoTextCell, CrudeTypeViewModel> crudeListPage, Action afterPop)
		{
			var listViewModel = crudeListPage.ViewModel;

			// If the list contains crude types of the well and the user picked a different one, a
			// confirmation is shown. Yes commits the choice and pops the page; No clears the
			// selection and the page stays open.
			var anyWellCrudeTypesListed = listViewModel.AllItems.Any(x => x.IsWellCrudeType);

			if (anyWellCrudeTypesListed && !listViewModel.SelectedItem.IsWellCrudeType)
			{
				await Container.Get<IPopup>().ShowYesNoMessage(
					Strings.Get("T_SelectedCrudeTypeDiffers_ObsBswView"),
					async () =>
					{
						CrudeListViewModel.SelectedItem = crudeListPage.ViewModel.SelectedItem;
						var confirmedCrudeType = CrudeListViewModel.SelectedItem.BackingData;
						BswValues.CrudeTypeId = confirmedCrudeType.ServerKey;
						await Container.Get<INavigation>().PopAsync(false);

						afterPop?.Invoke();
					},
					() =>
					{
						crudeListPage.Deselect();
					});
				return;
			}

			CrudeListViewModel.SelectedItem = crudeListPage.ViewModel.SelectedItem;
			var selectedCrudeType = CrudeListViewModel.SelectedItem.BackingData;
			BswValues.CrudeTypeId = selectedCrudeType.ServerKey;
			await Container.Get<INavigation>().PopAsync(false);

			afterPop?.Invoke();
		}

		/// <summary>
		/// Replaces ValidTank with a new empty ValidTank only when one is already present, then
		/// resets the crude type to the computed default.
		/// </summary>
		public static void ClearGrindoutValues(TicketBase currentTicket, LoadRequestModel parentLoadRequest, GaugerTicketModelBase associatedGaugerData)
		{
			if (currentTicket.ValidTank != null)
				currentTicket.ValidTank = new ValidTank();

			currentTicket.EffectiveCrudeTypeId = GetDefaultCrudeType(currentTicket, parentLoadRequest, associatedGaugerData);
		}

		/// <summary>
		/// Precedence example: gauger CrudeType 5 gives 5 even if the load request has 7. If the
		/// gauger has none, the result is 7. If neither has one, the result is the CrudeTypeId of
		/// the well behind the tank, or behind the meter, or null when no well is found.
		/// </summary>
		private static int? GetDefaultCrudeType(TicketBase currentTicket, LoadRequestModel parentLoadRequest, GaugerTicketModelBase associatedGaugerData)
		{
			int? returnValue = null;

			if (associatedGaugerData?.CrudeType != null)
			{
				returnValue = associatedGaugerData.CrudeType;
			}
			else if (parentLoadRequest?.CrudeTypeId != null)
			{
				returnValue = parentLoadRequest.CrudeTypeId;
			}
			else
			{
				Well well = null;
				var finder = Container.Get<IFinder>();
				if (currentTicket.TankId > 0)
				{
					var tank = finder.GetTankByKey(currentTicket.TankId);
					well = finder.GetWellByKey(tank?.WellId);
				}
				else if (currentTicket.MeterId > 0)
				{
					var meter = finder.GetMeterByKey(currentTicket.MeterId);
					well = finder.GetWellByKey(meter?.WellId);
				}

				returnValue = well?.CrudeTypeId;
			}

			return returnValue;
		}

		/// <summary>
		/// Leaves the flow through ExitFlow.
		/// </summary>
		public async Task PopAllFlowPages()
		{
			await ExitFlow();
		}
	}
}
