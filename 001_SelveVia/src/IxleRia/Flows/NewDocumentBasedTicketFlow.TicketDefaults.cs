/*
 * Builds a new ticket's starting state from a parent ticket, a load request and any associated
 * gauger ticket, then moves the user on to the lease-info page or straight to the main ticket
 * page. ApplyLoadRequestValuesToTicket checks the load request's tank, well and marketer, and
 * signals failure through its ref flag. ProceedAfterLoadRequestFlow then fills defaults in a fixed
 * order: parent ticket, then load request, then destination, then gauger data, so later sources
 * overwrite earlier ones. The methods share the flow's currentTicketBase, parentTicketReference,
 * ParentLoadRequest and associatedGaugerData. Both navigation paths end in GoToMainPage.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Container = SelveVia.Container;
using System.Linq;
using System.Threading.Tasks;
using SelveVia;
using SelveVia.Flows;
using SelveVia.Models;
using SelveVia.ViewModels;
using System.Net.Http;

using Xamarin.Essentials;

using SelveVia.Managers;
using WaterTicket.Flows;
using Xamarin.Forms;
using IxleRia.DataAccess;
using SelveVia.Interfaces;
using SelveVia.Models.Enums;
using SelveVia.Pages;
using SelveVia.Shared;

namespace IxleRia.Flows
{
	public abstract partial class NewDocumentBasedTicketFlow : FlowBase, IFlow
	{
		/// <summary>
		/// Returns the tanks offered on the tank list, never null. With no well it starts from
		/// every tank; with a well it starts from that well's tanks only. Either set is then
		/// narrowed by the parent ticket's required producer and by the shared-well rule, and
		/// sorted by ProducerId.
		/// </summary>
		Tank[] GetAvailableTanksForTankListPage(Well well)
		{
			var finder = Container.Get<IFinder>();

			var producerRequired = GetProducerIdRequiredByParentTicket();

			TrackMethod();

			IEnumerable<Tank> tanks;

			if (well == null)
            {
				tanks = finder.GetAllTanks();
			}
			else
            {
				// The ordering here is necessary to guarantee that we match the producer on first attempt
				// if multiple tanks share a producer. This complements the second round of filtering that we
				// run later because tank database doesn't explicitly link tanks to wells, so only covering
				// one half of the empirically observed overlapping scenarios of tanks and wells.
				tanks = Container.Get<IFinder>().GetAllTanks().Where(tank => tank.WellId == well.ServerKey).OrderBy(tank => tank.ProducerId).ToArray();
			}

			// Only use allowed producers, to fix that a facility producer was being selected, 
			// when the user should have selected a battery producer.

			if (producerRequired != null)
			{
				// A tank stays only if its well's CompanyId equals the required producer, so a
				// tank whose well cannot be found is dropped.
				tanks = tanks?.Where(item => finder.GetWellByKey(item.WellId)?.CompanyId == producerRequired).ToArray();
			}

			var sharedWellIds = WellSharingLogic.GetWellIdsForIxleRias(null).ToHashSet();

			// Second pass used to narrow down tanks on well main id
			tanks = tanks?.Where(item => item.WellId == null || item.WellId == well?.ServerKey || sharedWellIds.Any(everyWell => everyWell == item.WellId)).OrderBy(item => item?.ProducerId).ToArray();

			// The null-conditional filters above yield null only if the finder returned null, so
			// this turns that case into an empty result.
			tanks ??= new Tank[] { };

			return tanks.ToArray();
		}


		/// <summary>
		/// Rebuilds the ticket after returning from a load request while keeping split linkage. The
		/// parent reference, parent id, parent type and creation type are read before
		/// InitializeNewTicketAndFlow so a split ticket can have them put back afterwards.
		/// </summary>
		void ResetDataReturningFromLoadRequest()
		{
			currentTicketBase.ParentLoadRequestId = null;

			var parentReference = parentTicketReference;

			var parentId = currentTicketBase.ParentId;
			var ticketType = currentTicketBase.ParentTicketType;

			var ticketCreationType = this.ticketCreationType;

			InitializeNewTicketAndFlow(currentTicketBase.IxleRiaMeasurementMethod);

			// restore split value
			if (ticketCreationType == TicketCreationType.Split)
			{
				parentTicketReference = parentReference;

				currentTicketBase.ParentId = parentId;
				currentTicketBase.ParentTicketType = ticketType;

				// Runs after the parent id and type are restored, so the split ticket is
				// re-derived from the restored parent.
				ApplyParentTicketInfoToCurrentSplitTicket();
			}
		}

		/// <summary>
		/// Order matters here: load-request values overwrite the parent ticket's, and gauger data,
		/// applied last, can overwrite the crude type set from the load request.
		/// </summary>
		void ApplyDefaultsAfterSplitAndLoadRequest()
		{
			var finder = Container.Get<IFinder>();

			// With no preselected marketing company, the id falls back to 0 rather than null.
			currentTicketBase.MarketingCompanyId = GetPreselectedMarketingCompany()?.CompanyId ?? 0;

			var parentTicket = TryGetTicketFromReference(parentTicketReference);

			if (parentTicket != null)
			{
				currentTicketBase.ManualBillOfLadingNumber = parentTicket.ManualBillOfLadingNumber;
				currentTicketBase.ManualTruckNumber = parentTicket.ManualTruckNumber;
				currentTicketBase.TrailerNumber = parentTicket.TrailerNumber;
				currentTicketBase.TruckId = parentTicket.TruckId;
				currentTicketBase.CargoTanksId = parentTicket.CargoTanksId;
				currentTicketBase.MaterialId = parentTicket.MaterialId;
				currentTicketBase.OtherMaterialDescription = parentTicket.OtherMaterialDescription;
				currentTicketBase.PrimaryTruckingCompanyId = parentTicket.PrimaryTruckingCompanyId;
			}

			var loadRequest = ParentLoadRequest;

			if (loadRequest != null)
			{
				// Trailer and truck are taken from the load request even when its values are null,
				// replacing what the parent ticket supplied.
				currentTicketBase.TrailerNumber = loadRequest.TrailerNumber;
				currentTicketBase.TruckId = loadRequest.TruckId;

				// More information defined on load request takes precedence.

				if (loadRequest.TruckingCompanyId != null)
				{
					currentTicketBase.PrimaryTruckingCompanyId = loadRequest.TruckingCompanyId;
				}

				// The load request's crude type wins; otherwise the crude type of the load
				// request's well is used, and null if that well isn't found.
				currentTicketBase.EffectiveCrudeTypeId = loadRequest.CrudeTypeId ?? finder.GetWellByKey(loadRequest.WellId)?.CrudeTypeId;

			}

			ApplyDefaultDestination();

			if (associatedGaugerData != null)
			{
				ApplyGaugerTicketDataToTicket();
			}
		}
		/// <summary>
		/// Gives the ticket a new Destination built from the parent ticket's destination. That
		/// destination is replaced entirely when the load request carries delivery-location
		/// information. In that case DeliveryLocationId and DestinationId are not set.
		/// </summary>
		void ApplyDefaultDestination()
		{
			// If this is a split, copy parent destination.
			var parentTicket = TryGetTicketFromReference(parentTicketReference);

			if (parentTicket?.Destination != null)
			{
				currentTicketBase.Destination = new Destination();

				currentTicketBase.Destination.Account = parentTicket.Destination.Account;
				currentTicketBase.Destination.DeliveryLocationAccountOfId = parentTicket.Destination.DeliveryLocationAccountOfId;
				currentTicketBase.Destination.DeliveryLocationId = parentTicket.Destination.DeliveryLocationId;
				currentTicketBase.Destination.DestinationDesc = parentTicket.Destination.DestinationDesc;
				currentTicketBase.Destination.DestinationId = parentTicket.Destination.DestinationId;
				currentTicketBase.Destination.FacilityOperator = parentTicket.Destination.FacilityOperator;
			}

			// If there is a load request, defer to it as the primary source for information on destination.
			var loadRequest = ParentLoadRequest;

			// if we have a load request, stomp over whatever we copied, since it's more reliable.

			if (this.DoesLoadRequestSpecifyAnyDeliveryLocationInformation())
			{
				currentTicketBase.Destination = new Destination();

				currentTicketBase.Destination.Account = loadRequest.AccountOf;
				currentTicketBase.Destination.FacilityOperator = loadRequest.FacilityOperator;
				currentTicketBase.Destination.DestinationDesc = loadRequest.DestinationDescription;
				currentTicketBase.Destination.DeliveryLocationAccountOfId = loadRequest.OilDeliveryLocationAccountOfId;
			}
		}

		/// <summary>
		/// Copies only the gauger fields that have values. ValidTank and OpenTankMeasure are
		/// replaced with new objects only when at least one of their source values is present, so
		/// existing measurements survive otherwise.
		/// </summary>
		void ApplyGaugerTicketDataToTicket()
		{
			if (associatedGaugerData.ObservedGravity != null || associatedGaugerData.ObservedTemperature != null || associatedGaugerData.BswDepthInInches != null || associatedGaugerData.BswPercentage != null)
			{
				currentTicketBase.ValidTank = new ValidTank();
				currentTicketBase.ValidTank.ObsGravity = associatedGaugerData.ObservedGravity;
				currentTicketBase.ValidTank.ObsTemp = associatedGaugerData.ObservedTemperature;
				currentTicketBase.ValidTank.BswPercentage = associatedGaugerData.BswPercentage;
				currentTicketBase.ValidTank.BswDepthInInches = associatedGaugerData.BswDepthInInches;
			}

			if (associatedGaugerData.CrudeType != null)
			{
				currentTicketBase.EffectiveCrudeTypeId = associatedGaugerData.CrudeType;
			}

			if (associatedGaugerData.OpeningTankInches != null || associatedGaugerData.OpeningTankTemperature != null)
			{
				currentTicketBase.OpenTankMeasure = new TankMeasure();
				currentTicketBase.OpenTankMeasure.TotalInches = associatedGaugerData.OpeningTankInches;
				currentTicketBase.OpenTankMeasure.Temperature = associatedGaugerData.OpeningTankTemperature;
			}

			// The seal list is cleared before refilling, so running this again does not pile up
			// entries, and seals with blank values are left out.
			currentTicketBase.Seals.Clear();

			foreach (var seal in associatedGaugerData.Seals)
			{
				if (!seal.SealValue.IsNullOrWhiteSpace())
				{
					var clonedSeal = Container.Get<IXmlManager>().Clone(seal);
					currentTicketBase.Seals.Add(clonedSeal);
				}
			}

		}

		/// <summary>
		/// Validates the load request and, on success, links it to the ticket. shouldProceed is
		/// only ever set to false, so the caller must start it at true. The candidate tank is
		/// returned even when validation fails.
		/// </summary>
		Tank ApplyLoadRequestValuesToTicket(ref bool shouldProceed, LoadRequestModel loadRequestModel)
		{
			Tank candidateTank;

			// A missing tank or well id becomes 0 and is looked up as such, which then fails the
			// existence checks below.
			var tankId = loadRequestModel.TankId ?? 0;
			var wellId = loadRequestModel.WellId ?? 0;

			if (currentTicketBase.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.TruckMeter)
			{
				associatedGaugerData = null;
			}
            else
            {
				associatedGaugerData = Container.Get<IFinder>().GetAssociatedGaugerTicket(loadRequestModel);
				// A gauger ticket naming both a well and a tank overrides the load request's tank
				// id. Truck-meter tickets skip gauger data entirely.
				if (associatedGaugerData?.Well != null && associatedGaugerData?.Tank != null)
				{
					tankId = associatedGaugerData.Tank.Value;
				}
			}

			candidateTank = Container.Get<IFinder>().GetTankByKey(tankId);
			var candidateWell = Container.Get<IFinder>().GetWellByKey(wellId);

			// Lease-meter tickets may go on without a tank, but every method needs the well to
			// exist.
			if (candidateTank == null && currentTicketBase.IxleRiaMeasurementMethod != IxleRiaMeasurementMethod.LeaseMeter)
			{
				Container.Get<IPopup>().ShowMessage(string.Concat(
						Strings.Get("T_NoAcessToTank_AgreeDisagree"),
						"\n",
						Strings.Get("T_Tank_HeightSealsFlow"),
						": ",
						$"{tankId}\n{Strings.Get("T_Well_HeightSealsFlow")}: {wellId}"));

				shouldProceed = false;
			}
            else if(candidateWell == null)
            {
				Container.Get<IPopup>().ShowMessage(string.Concat(
						Strings.Get("T_NoAcessToTankOrWell_AgreeDisagree"),
						"\n",
						Strings.Get("T_Tank_HeightSealsFlow"),
						": ",
						$"{tankId}\n{Strings.Get("T_Well_HeightSealsFlow")}: {wellId}"));

				shouldProceed = false;
			}
			else
			{
				if (loadRequestModel.MarketingCompanyId == null)
				{
					Container.Get<IPopup>().ShowMessage(Strings.Get("T_NoMarketer_LoadRequestFlow"));

					shouldProceed = false;
				}
                else
                {
					currentTicketBase.ParentLoadRequestId = loadRequestModel.ServerKey;

					// The tank is assigned here only when the user cannot pick one. The reset
					// chosen depends on whether the ticket measures by tank or by lease meter.
					if (!CanSelectTank())
					{
						currentTicketBase.TankId = tankId;

						if (currentTicketBase.IxleRiaMeasurementMethod != IxleRiaMeasurementMethod.LeaseMeter)
						{
							ResetDueToTankChange();
						}
						else
						{
							ResetDueToMeterChange();
						}
					}
				}

			}

			return candidateTank;
		}

		async Task ProceedAfterLoadRequestFlow()
		{
			ApplyDefaultsAfterSplitAndLoadRequest();
			await DecideOnLeaseInfoPage();
		}

		/// <summary>
		/// The lease-info page is shown only for load-request tickets that are not lease-meter.
		/// Every other ticket goes directly to the main page.
		/// </summary>
		async Task DecideOnLeaseInfoPage()
		{
			if (ParentLoadRequest != null && currentTicketBase.IxleRiaMeasurementMethod != IxleRiaMeasurementMethod.LeaseMeter)
			{
				await GoToLeaseInfoPage();
			}
			else
			{
				await ProceedAfterLeaseInfo();
			}
		}

		async Task GoToLeaseInfoPage()
		{
			var finder = Container.Get<IFinder>();

			var leaseInfoFlow = new WellTankMeterSelectionFlow(finder.GetWellByKey(ParentLoadRequest?.WellId))
			{
				ShouldShowUserLatLong = Container.Get<IDevice>().SupportsMaps && Container.Get<IAppOptionsManager>().UseDeviceLocation,
				ParentTicketReference = parentTicketReference
			};


			// HandleLeaseInfoNext runs when the lease-info flow ends, which continues to the main
			// page.
			leaseInfoFlow.FlowEnded += HandleLeaseInfoNext;

			leaseInfoFlow.LeaseInfoNextButtonText = Strings.Get("T_Next");
			leaseInfoFlow.AssociatedLoadRequest = ParentLoadRequest;
			leaseInfoFlow.SelectedTank = finder.GetTankByKey(currentTicketBase.TankId);

			await leaseInfoFlow.StartFlow(WellTankMeterSelectionStartLocation.LeaseInfoPage, false, currentTicketBase.IxleRiaMeasurementMethod);
		}

		async Task HandleLeaseInfoNext()
		{
			// Records the ticket start time only on the lease-info path. Tickets that skip that
			// page do not record it here.
			TimerViewModel.AddOrUpdate(TimedEventType.TicketStart, forceAutomatic: true);

			await ProceedAfterLeaseInfo();
		}

		async Task ProceedAfterLeaseInfo()
		{
			await GoToMainPage();
		}

		/// <summary>
		/// Creates the view model before the page, attaches the cell actions, and sets the binding
		/// context before CreateAndSetTable receives both. Only then is the page pushed.
		/// </summary>
		async Task GoToMainPage()
		{
			mainViewModel = CreateMainViewModel();
			mainPage = CreateMainIxleRiaPage();

			var actions = GetCellClickActions();

			mainPage.SetCellClickActions(actions);

			mainPage.BindingContext = mainViewModel;
			CreateAndSetTable(mainPage, mainViewModel);


			await PushPageAsync(mainPage, true);
		}
	}
}
