/*
 * Handles the ticket-detail actions for choosing a marketer, entering paper ticket and bill of
 * lading numbers, picking a well, tank or meter, and setting the meter measure type. Each click
 * handler either warns through a yes/no prompt before it changes data that is already entered, or
 * pushes an entry page whose next or selection handler writes to currentTicketBase. Every handler
 * that writes to the ticket then calls RefreshMainPageViewModel and pops its page. Changing the
 * marketer rebuilds the ticket and may pick a trucker automatically. Well and tank selection runs
 * a separate flow, and its barcode check applies rules based on the producer, the marketer and the
 * trucker.
 */
using SelveVia;
using SelveVia.ErrorHandling;
using SelveVia.Flows;
using SelveVia.Forms.Cells;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.Pages;
using SelveVia.Popups;
using SelveVia.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WaterTicket.Flows;
using Xamarin.Forms;

namespace IxleRia.Flows
{
    public abstract partial class NewDocumentBasedTicketFlow : FlowBase, IFlow
    {
        private async Task DecideMarketerClicked()
        {
            // A ticket counts as having entered details if a tank or meter is set; it also counts
            // when the user's company is not trucking and a primary trucker is chosen, because
            // changing the marketer clears that trucker.
            bool doesTicketHaveTankOrMeter = currentTicketBase.TankId > 0 || currentTicketBase.MeterId > 0;

            if (CurrentCompanyType != CompanyType.Trucking && (currentTicketBase.PrimaryTruckingCompanyId ?? 0) > 0)
            {
                doesTicketHaveTankOrMeter = true;
            }

            if (doesTicketHaveTankOrMeter)
            {
                var message = Strings.Get("T_ChangeMarketerReEnter_TicketDetails");
                // The navigation is handed to the yes/no prompt as its callback instead of being
                // run at once, so the user is asked before the details are reset.
                await Popup.ShowYesNoMessage(message, async () =>
                {
                    await GoToSelectMarketingCompany();
                });
            }
            else
            {
                await GoToSelectMarketingCompany();
            }
        }

        /// <summary>
        /// Builds a list page of eligible marketers wrapped in view models. Selecting one runs
        /// ProceedAfterMarketingCompanySelected, which pops this page, and only then the optional
        /// afterSelectLogic.
        /// </summary>
        private async Task GoToSelectMarketingCompany(Action afterSelectLogic = null)
        {
            var marketersList = GetEligibleOilMarketers();

            var noMarketingCompaniesMessageError = GetNoMarketingCompaniesMessageError();

            var page = new ListViewPage<BasicTextCell, ToStringToDescriptionViewModel>();
            page.Title = TicketTypeTitleText;
            page.ViewModel.SubtitleText = Strings.Get("T_SelectMarketer_SelectMarketerList");
            // With an empty list, for example a split ticket whose parent creator does not share
            // the tank, the page shows this text in place of items.
            page.ViewModel.MessageShownIfNoItems = noMarketingCompaniesMessageError;
            var vmItems = marketersList.Select((d) => new ToStringToDescriptionViewModel(d)).ToList();
            foreach (var item in vmItems)
            {
                page.ViewModel.Add(item);
            }

            page.ItemSelected += async (not, used) =>
            {
                await ProceedAfterMarketingCompanySelected(page.ViewModel.SelectedItem);
                afterSelectLogic?.Invoke();
            };

            await PushPageAsync(page);
        }

        private async Task ProceedAfterMarketingCompanySelected(ToStringToDescriptionViewModel selectedItem)
        {
            // BackingData is the Company that was wrapped when the list was built.
            var newMarketer = selectedItem.BackingData as Company;
            // Picking the marketer that is already set leaves the ticket untouched; the page is
            // popped either way.
            if (currentTicketBase.MarketingCompanyId != newMarketer.CompanyId)
            {
                ReactToMarketingCompanyChanged(newMarketer);
            }
            await PopAsync();
        }

        private void ReactToMarketingCompanyChanged(Company newMarketer)
        {
            // The new id is written before it is read back into newMarketerId, so newMarketerId
            // holds the selected company's id.
            currentTicketBase.MarketingCompanyId = newMarketer.CompanyId;
            var ticketNumber = currentTicketBase.SelveViaTicketNumber;

            var newMarketerId = currentTicketBase.MarketingCompanyId;
            // Reinitializing starts the ticket over with the same measurement method. The ticket
            // number and marketer id are captured before this call and written back after it, so
            // they survive it.
            InitializeNewTicketAndFlow(currentTicketBase.IxleRiaMeasurementMethod);
            currentTicketBase.SelveViaTicketNumber = ticketNumber;
            currentTicketBase.MarketingCompanyId = newMarketerId;

            // Users from a trucking company are the trucker themselves, so only other company
            // types get their trucker and hauler cleared and looked up again.
            if (CurrentUserCompany.CompanyTypeAsEnum != CompanyType.Trucking)
            {
                currentTicketBase.PrimaryTruckingCompanyId = null;
                currentTicketBase.HaulingCompanyId = null;

                //See if there is only 1 trucker that makes sense, if so set it
                var availableTruckers = this.GetEligiblePrimaryTruckingCompanies();
                // The trucker is set automatically only when exactly one is eligible; with zero or
                // several, both the primary trucker and the hauler stay null until the user picks.
                if (availableTruckers.Length == 1)
                {
                    ReactToPrimaryTruckingCompanyChanged(availableTruckers[0]);
                    // Finds the first well-access record pairing the new marketer with the trucker
                    // that was just set, to learn who hauls for that pair.
                    var accessObject = Container.Get<IFinder>().GetAllWellAccess()
                        .FirstOrDefault(item => item.FirstPurchasingMarketerCompanyId == currentTicketBase.MarketingCompanyId && item.PrimaryTruckingCompanyId == currentTicketBase.PrimaryTruckingCompanyId.Value);
                    if (accessObject != null)
                    {
                        // The hauler falls back to the primary trucker: a record with
                        // HaulingCompanyId null and PrimaryTruckingCompanyId 12 sets the hauler to
                        // 12.
                        currentTicketBase.HaulingCompanyId = accessObject.HaulingCompanyId ?? accessObject.PrimaryTruckingCompanyId;
                    }
                }
            }

            RefreshMainPageViewModel();
        }

        /// <summary>
        /// Starts from the generic "no marketer" text. A split ticket whose parent creator company
        /// can be found gets a message naming that company instead.
        /// </summary>
        private string GetNoMarketingCompaniesMessageError()
        {
            var noMarketingCompaniesMessageError = Strings.Get("T_NoMarketerCompany_SelectMarketerList");
            if (IsSplitTicket)
            {
                var parentTicketCompany = Container.Get<IFinder>().GetCompanyByKey(parentTicketReference.CreatorCompanyId);
                if (parentTicketCompany != null)
                {
                    noMarketingCompaniesMessageError = Strings.Format("T_TankNotAvailableForMarketer_SelectMarketerList", parentTicketCompany.CompanyName);
                }
            }
            return noMarketingCompaniesMessageError;
        }

        /// <summary>
        /// Marketers sharing the selected tank with the user's company, sorted by name. On a split
        /// ticket the list narrows to entries whose id equals the parent ticket's creator, so it
        /// can end up empty.
        /// </summary>
        private IReadOnlyCollection<Company> GetEligibleOilMarketers()
        {
            var marketersList = Container.Get<IFinder>().GetMarketingCompaniesSharingTankToUserCompany(GetSelectedTank())
                .OrderBy(item => item.CompanyName).ToArray();
            if (IsSplitTicket)
            {
                marketersList = marketersList.Where(c => c.CompanyId == parentTicketReference.CreatorCompanyId).ToArray();
            }

            return marketersList;
        }

        private Company GetPreselectedMarketingCompany()
        {
            // The marketer from the referenced parent ticket takes priority; the parent load
            // request's marketer is used only when that is null. If both are null, null is passed
            // to GetCompanyByKey.
            int? selectedMarketerId = TryGetTicketFromReference(parentTicketReference)?.MarketingCompanyId;
            if (selectedMarketerId == null)
            {
                selectedMarketerId = ParentLoadRequest?.MarketingCompanyId;
            }

            var finder = Container.Get<IFinder>();

            return finder.GetCompanyByKey(selectedMarketerId);
        }

        private async Task HandlePaperTicketNumberClicked()
        {
            var viewModel = new PaperTicketNumberEditViewModel();
            // The page opens with the current number filled in, or empty when the ticket has none.
            viewModel.BarcodeEntryText = currentTicketBase.PaperTicketNumber?.Number;
            viewModel.IsRequired = false;
            var page = new PaperTicketNumberPage();
            page.BindingContext = viewModel;
            var appOptions = Container.Get<SettingsPageViewModel>();
            if (appOptions.IsTrainingModeEnabled)
            {
                // In training mode the page title gets the training prefix, for example "Training
                // Paper Ticket".
                page.Title = $"{appOptions.TrainingModePageTitleText} {page.Title}";
            }
            page.NextClicked += async (not, used) =>
            {
                await HandlePaperTicketNumberNext(viewModel);
            };
            await PushPageAsync(page);
        }

        private async Task HandlePaperTicketNumberNext(PaperTicketNumberEditViewModel viewModel)
        {
            // Blank or whitespace input clears the number to null, not to a model holding an empty
            // string.
            if (viewModel.BarcodeEntryText.IsNullOrWhiteSpace())
            {
                currentTicketBase.PaperTicketNumber = null;
            }
            else
            {
                var paperTicketNumberModel = new PaperTicketNumberModel();
                paperTicketNumberModel.Number = viewModel.BarcodeEntryText;
                currentTicketBase.PaperTicketNumber = paperTicketNumberModel;
            }
            RefreshMainPageViewModel();
            await PopAsync();
        }

        #region Dispatching

        private async Task HandleManualBillOfLadingClicked()
        {
            await GoToBillOfLadingPage();
        }

        /// <summary>
        /// Opens the bill of lading page with the current manual number as both the entered text
        /// and ParentBillOfLading. Entry is optional, and the next button hands the view model to
        /// HandleBillOfLadingPageNext.
        /// </summary>
        private async Task GoToBillOfLadingPage()
        {
            var viewModel = new BillOfLadingNumberViewModel();
            viewModel.Message = Strings.Get("T_BillOfLadingEntryLabel_BillOfLading");
            viewModel.SubtitleText = Strings.Get("T_BillOfLadingPageSubtitle_BillOfLading");
            viewModel.EnteredText = currentTicketBase.ManualBillOfLadingNumber;
            viewModel.IsRequired = false;
            viewModel.ParentBillOfLading = currentTicketBase.ManualBillOfLadingNumber;
            var page = new BillOfLadingNumberPage();
            page.NextClicked += () => HandleBillOfLadingPageNext(viewModel);
            page.Title = TicketTypeTitleText;
            page.BindingContext = viewModel;
            viewModel.SubtitleText = Strings.Get("T_BillOfLadingPageSubtitle_BillOfLading");
            await PushPageAsync(page);
        }

        private async Task HandleBillOfLadingPageNext(BillOfLadingNumberViewModel viewModel)
        {
            // As with the paper ticket number, whitespace-only input is stored as null.
            if (viewModel.EnteredText.IsNullOrWhiteSpace())
            {
                currentTicketBase.ManualBillOfLadingNumber = null;
            }
            else
            {
                currentTicketBase.ManualBillOfLadingNumber = viewModel.EnteredText;
            }

            RefreshMainPageViewModel();
            await PopAsync();
        }

        #endregion Dispatching

        /// <summary>
        /// Choosing the lease or pad name, the tank number or the meter all lead through the same
        /// decision logic.
        /// </summary>
        private async Task LeasePadNameClicked()
        {
            await DecideOnWellTankMeterSelectionFlow();
        }

        /// <summary>
        /// Returns false only when the meter transaction number is blank and every listed
        /// MeterMeasure field is null. A null MeterMeasure makes each ?. check null, so it counts
        /// as having no values; any single non-null field returns true.
        /// </summary>
        private bool DoesTicketHaveAnyMeterValues()
        {
            if (currentTicketBase.MeterTransactionNumber.IsNullOrWhiteSpace()
                && currentTicketBase.MeterMeasure?.ActualGravity == null
                && currentTicketBase.MeterMeasure?.AverageTemp == null
                && currentTicketBase.MeterMeasure?.BillableBarrels == null
                && currentTicketBase.MeterMeasure?.Bsw == null
                && currentTicketBase.MeterMeasure?.CloseMeter == null
                && currentTicketBase.MeterMeasure?.GrossVolume == null
                && currentTicketBase.MeterMeasure?.GrossWeight == null
                && currentTicketBase.MeterMeasure?.MeterFactor == null
                && currentTicketBase.MeterMeasure?.MeterMeasureId == null
                && currentTicketBase.MeterMeasure?.MeterMeasureTypeId == null
                && currentTicketBase.MeterMeasure?.MeterTicketId == null
                && currentTicketBase.MeterMeasure?.Miles == null
                && currentTicketBase.MeterMeasure?.NetVolume == null
                && currentTicketBase.MeterMeasure?.NetWeight == null
                && currentTicketBase.MeterMeasure?.ObsGravity == null
                && currentTicketBase.MeterMeasure?.OpenMeter == null
                && currentTicketBase.MeterMeasure?.ProvedMeterFactor == null
                && currentTicketBase.MeterMeasure?.SpecificGravity == null
                && currentTicketBase.MeterMeasure?.TareWeight == null
                && currentTicketBase.MeterMeasure?.UnloadedWeight == null
                )
            {
                return false;
            }
            return true;
        }

        private async Task DecideOnWellTankMeterSelectionFlow()
        {
            // A ticket that came from a load request and already has a tank warns first, because a
            // new selection would replace the tank the load request set.
            if (currentTicketBase.ParentLoadRequestId.HasValue && currentTicketBase.TankId > 0)
            {
                var message = Strings.Get("T_ChangeTankFromLoadRequest_TicketDetails");
                await Popup.ShowYesNoMessage(message, () => GoToWellTankMeterSelectionFlow(WellTankMeterSelectionStartLocation.Beginning));
            }
            else if (DoesTicketHaveAnyMeterValues())
            {
                string message;
                // The warning speaks of a tank unless the measurement method is LeaseMeter, in
                // which case it speaks of a meter.
                if (currentTicketBase.IxleRiaMeasurementMethod != IxleRiaMeasurementMethod.LeaseMeter)
                {
                    message = Strings.Get("T_ChangeTankReEnter_TicketDetails");
                }
                else
                {
                    message = Strings.Get("T_ChangeMeterReEnter_TicketDetails");
                }
                await Popup.ShowYesNoMessage(message, () => GoToWellTankMeterSelectionFlow(WellTankMeterSelectionStartLocation.Beginning));
            }
            else
            {
                await GoToWellTankMeterSelectionFlow(WellTankMeterSelectionStartLocation.Beginning);
            }
        }

        /// <summary>
        /// Sets up and starts WellTankMeterSelectionFlow. The flow is limited to the load request's
        /// well if there is one, and water tanks cannot be selected. Its barcode check and
        /// FlowEnded handler both use values worked out here.
        /// </summary>
        private async Task GoToWellTankMeterSelectionFlow(WellTankMeterSelectionStartLocation location)
        {
            var finder = Container.Get<IFinder>();
            var requiredWell = finder.GetWellByKey(ParentLoadRequest?.WellId);
            var wellTankSelectionFlow = new WellTankMeterSelectionFlow(requiredWell);
            wellTankSelectionFlow.ShouldShowUserLatLong = Container.Get<IDevice>().SupportsMaps && Container.Get<IAppOptionsManager>().UseDeviceLocation;
            wellTankSelectionFlow.ParentTicketReference = parentTicketReference;
            wellTankSelectionFlow.CanSelectWaterTanks = false;
            //Determine currently selected tank/well to later determine ownership company
            var ticket = TryGetTicketFromReference(parentTicketReference);
            // A producer user is restricted to its own company. Otherwise the producer is the
            // owner of the well under the parent ticket's tank, or its meter if it has no tank.
            // With no parent ticket it stays null, and the producer check below is skipped.
            int? requiredProducerId = null; // We need to figure out which producer is required to pick this other well
            var userCompany = CurrentUserCompany;
            if (userCompany.CompanyTypeAsEnum == CompanyType.Producer)
            {
                requiredProducerId = userCompany.CompanyId;
            }
            else if (ticket != null)
            {
                if (ticket.TankId > 0)
                {
                    var tank = finder.GetTankByKey(ticket.TankId);
                    var well = finder.GetWellByKey(tank?.WellId);
                    requiredProducerId = well?.CompanyId;
                }
                else if (ticket.MeterId > 0)
                {
                    var meter = finder.GetMeterByKey(ticket.MeterId);
                    var well = finder.GetWellByKey(meter?.WellId);
                    requiredProducerId = well?.CompanyId;
                }
            }

            wellTankSelectionFlow.ProducerCompanyId = requiredProducerId;
            wellTankSelectionFlow.MarketingCompanyId = currentTicketBase.MarketingCompanyId;
            // A trucking user acts as the trucker. Any other user must already have a primary
            // trucker chosen; without one this throws InvalidOperationException and the flow does
            // not start.
            int truckingCompanyId = 0;
            if (userCompany.CompanyTypeAsEnum == CompanyType.Trucking)
            {
                truckingCompanyId = userCompany.CompanyId;
            }
            else
            {
                if (currentTicketBase.PrimaryTruckingCompanyId == null) { throw new InvalidOperationException("There is no primary trucking company set, so the user should not be able to pick a well"); }
                truckingCompanyId = currentTicketBase.PrimaryTruckingCompanyId.Value;
            }
            wellTankSelectionFlow.TruckingCompanyId = truckingCompanyId;
            // Checks a scanned tank in order: water tanks are refused, then tanks whose well
            // cannot be found, then wells owned by a producer other than the required one. Last, a
            // well-access record must cover the well for this marketer and this trucker.
            wellTankSelectionFlow.BarcodeValidationFunc = (tank) =>
            {
                var well = finder.GetWellByKey(tank.WellId);
                GeneralResponse response = GeneralResponse.SuccessfulResponse;

                if (tank.IsWater)
                {
                    response.Succeeded = false;
                    response.Message = Strings.Get("T_CannotSelectWaterTank_TicketDetails");
                    return response;
                }
                else if (well == null)
                {
                    response.Succeeded = false;
                    response.Message = Strings.Get("T_CantFindScannedTank_BarcodeUi");
                    return response;
                }
                else if (requiredProducerId != null && well.CompanyId != requiredProducerId)
                {
                    response.Succeeded = false;
                    // Falls back to "Unknown Producer" when either company lookup returns null, so
                    // the message can always be formatted.
                    var wellOwnerName = finder.GetCompanyByKey(well.CompanyId)?.CompanyName ?? "Unknown Producer";
                    var requiredCompanyName = finder.GetCompanyByKey(requiredProducerId)?.CompanyName ?? "Unknown Producer";
                    response.Message = Strings.Format("T_TankDoesNotBelongToRequiredProducer", wellOwnerName, requiredCompanyName);
                    return response;
                }

                //Now check if it matches the required requirement.
                var requiredPair = finder.GetAllWellAccess()
                   .FirstOrDefault(item => item
                   .ContainsWell(well.WellId)
                  && item.FirstPurchasingMarketerCompanyId == this.currentTicketBase.MarketingCompanyId
                  && (item.PrimaryTruckingCompanyId == truckingCompanyId || item.HaulingCompanyId == truckingCompanyId));
                if (requiredPair == null)
                {
                    response.Succeeded = false;
                    response.Message = Strings.Get("T_SelectedTankNotAvailableToTrucker_OilTicket");
                    return response;
                }

                return response;
            };

            wellTankSelectionFlow.SharingRequirement = SharingRelationships.SharedByMarketer;
            // The flow reports its selection back through HandleAfterWellTankMeterSelected when it
            // ends.
            wellTankSelectionFlow.FlowEnded += () => HandleAfterWellTankMeterSelected(wellTankSelectionFlow);
            wellTankSelectionFlow.LeaseInfoNextButtonText = Strings.Get("T_Next");
            wellTankSelectionFlow.AssociatedLoadRequest = ParentLoadRequest;
            await wellTankSelectionFlow.StartFlow(location, false, currentTicketBase.IxleRiaMeasurementMethod);
        }

        /// <summary>
        /// Applies the incomplete load request.
        /// </summary>
        /// <param name="incompleteLoadRequest">The incomplete load request.</param>
        private Task ApplyAfterTheFactLoadRequest(LoadRequestModel incompleteLoadRequest)
        {
            // shouldProceed is passed by reference, so ApplyLoadRequestValuesToTicket can read and
            // change it. It starts as true.
            var shouldProceed = true;
            ApplyLoadRequestValuesToTicket(ref shouldProceed, incompleteLoadRequest);
            // Defaults are applied after the load request values so they can build on them, and
            // the page is refreshed only once both steps are done.
            ApplyDefaultsAfterSplitAndLoadRequest();
            RefreshMainPageViewModel();
            return Task.CompletedTask;
        }

        private async Task HandleTankNumberClicked()
        {
            await DecideOnWellTankMeterSelectionFlow();
        }

        /// <summary>
        /// Gets the incomplete dispatched load.
        /// Gets the LoadRequests in the incompleted LoadRequest list. The incomplete LoadRequest list contains loads that we didn't complete yet in any status 1-7.
        /// From the list of incompleted LoadRequests we determine the AssignedDriverUserId and match up with the DriversUserId of the selected tank.
        /// </summary>
        /// <returns>LoadRequestModel model.</returns>
        /// <exception cref="System.NullReferenceException"></exception>
        private LoadRequestModel GetIncompleteDispatchedLoad(Tank selectedTank)
        {
            // A missing logged-in user throws instead of returning null, so callers never match
            // requests against an unknown driver.
            var user = Container.Get<ILoginManager>().User ?? throw new NullReferenceException("User is null cannot fetch load requests");
            var userId = user.UserServerId;

            var incompleteDispatchedLoadRequests = GetIncompleteLoadRequestsForSelectedCompanies();

            // Returns the first incomplete request assigned to this driver whose well and tank
            // match the selected tank and that is not metered, or null when none match.
            return incompleteDispatchedLoadRequests.FirstOrDefault(request => request.AssignedDriverUserId == userId && selectedTank.WellId == request.WellId
                    && selectedTank.TankId == request.TankId && request.IsMetered == false);
        }

        /// <summary>
        /// Clears the fields so as to not retain data.
        /// </summary>
        private void ResetDueToTankChange()
        {
            // Only the inch readings and BSW depth are cleared; the measure objects remain, and a
            // measure that is null is skipped.
            if (currentTicketBase.OpenTankMeasure != null)
            {
                currentTicketBase.OpenTankMeasure.TotalInches = null;
            }
            if (currentTicketBase.CloseTankMeasure != null)
            {
                currentTicketBase.CloseTankMeasure.TotalInches = null;
            }
            if (currentTicketBase.ValidTank != null)
            {
                currentTicketBase.ValidTank.BswDepthInInches = null;
            }
        }

        private async Task HandleMeasureTypeClicked()
        {
            var popup = new MultiOptionBox();
            popup.Title = $"Does the truck meter use gallons or barrels?";
            // The option maps to a measure type id: Gallons passes 2 and Barrels passes 1.
            popup.AddOption("Gallons", async () => await HandleMeasureTypeSet(2));
            popup.AddOption("Barrels", async () => await HandleMeasureTypeSet(1));
            await Popup.PushAndReplaceExistingOfType(popup);
        }

        private Task HandleMeasureTypeSet(int measureType)
        {
            var meterChanged = false;
            // A ticket with no MeterMeasure gets a new one, and that always counts as a change.
            if (currentTicketBase.MeterMeasure == null)
            {
                currentTicketBase.MeterMeasure = new MeterMeasure();
                meterChanged = true;
            }
            else
            {
                // Choosing the type already set, for example Barrels (1) when the type is 1,
                // counts as no change and keeps the entered values.
                meterChanged = currentTicketBase.MeterMeasure.MeterMeasureTypeId != measureType;
            }

            if (meterChanged)
            {
                currentTicketBase.MeterMeasure.MeterMeasureTypeId = measureType;
                // Runs only on a real change, for example switching from 2 to 1, so values entered
                // under the old unit are dropped.
                ReactToMeterMeasurmentTypeChanged();
            }
            RefreshMainPageViewModel();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Replaces MeterMeasure with a new instance that keeps only the type id, so readings
        /// entered under the other unit are discarded.
        /// </summary>
        private void ReactToMeterMeasurmentTypeChanged()
        {
            var meterMeasureType = currentTicketBase.MeterMeasure.MeterMeasureTypeId;
            currentTicketBase.MeterMeasure = new MeterMeasure();
            currentTicketBase.MeterMeasure.MeterMeasureTypeId = meterMeasureType;
        }

        private async Task HandleMeterClicked()
        {
            await DecideOnWellTankMeterSelectionFlow();
        }
    }
}
