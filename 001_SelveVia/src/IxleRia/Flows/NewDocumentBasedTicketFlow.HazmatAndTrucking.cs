/*
 * Lets the user pick the hazmat material, cargo tank, truck, trailer number and primary or
 * third-party trucking company for the ticket being edited. Each section follows the same path:
 * push a list page or popup, wire its selection or OK event to a handler, write the choice into
 * currentTicketBase, then call RefreshMainPageViewModel so the details page shows it. Truck
 * selection does more, because it can scan a truck-meter QR code and can switch the ticket between
 * manual gauging and truck-meter measurement. Switching clears meter or tank data and reloads or
 * drops associatedGaugerData, which this flow shares with its other parts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelveVia;
using SelveVia.Flows;
using SelveVia.Forms;
using SelveVia.Forms.Cells;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.ViewModels;
using IxleRia.Logic;
using SelveVia.Models.External;
using Newtonsoft.Json;
using SelveVia.MetricReporting;
using SelveVia.Popups;
using SelveVia.ErrorHandling;
using SelveVia.ExtensionMethods;
using SelveVia.Pages;
using Xamarin.Forms;
using IxleRia.Pages;

namespace IxleRia.Flows
{
    public abstract partial class NewDocumentBasedTicketFlow : FlowBase, IFlow
    {
        #region Hazmat
        /// <summary>
        /// Offers every active material, sorted by its Ordering value. Choosing a row runs
        /// HandleHazmatSelected, which returns to the details page or first asks for a free-text
        /// description.
        /// </summary>
        private async Task GoToHazmatClass()
        {
            ListViewPage<TwoTextCell, MaterialListViewModel> page =
                new ListViewPage<TwoTextCell, MaterialListViewModel>(false);

            page.Title = this.TicketTypeTitleText;
            page.ViewModel.SubtitleText = Strings.Get("T_SelectHazmat_Hazmat", null);

            List<Material> allMaterials =
                Container.Get<IFinder>()
                .GetAllMaterials()
                .Where(m => m.IsActive)
                .OrderBy(m => m.Ordering)
                .ToList();

            // Liquid petroleum gas materials are offered only on lease-meter tickets. With any
            // other measurement method they are removed from the list.
            if (this.currentTicketBase.IxleRiaMeasurementMethod != IxleRiaMeasurementMethod.LeaseMeter)
            {
                allMaterials = allMaterials.Where(item => !item.IsLiquidPetroleumGas).ToList();
            }

            foreach (Material m in allMaterials)
            {
                MaterialListViewModel vm = new MaterialListViewModel();
                vm.BackingData = m;
                page.ViewModel.Add(vm);
            }

            // The handler ignores the event arguments and reads the choice from
            // page.ViewModel.SelectedItem instead.
            page.ItemSelected += async (not, used) =>
            {
                await this.HandleHazmatSelected(page.ViewModel.SelectedItem);
            };

            await this.PushPageAsync(page, true);
        }

        /// <summary>
        /// MaterialId is stored before branching, so an "other" material also keeps its id on the
        /// ticket next to the description entered later.
        /// </summary>
        private async Task HandleHazmatSelected(MaterialListViewModel viewModel)
        {
            Material newMaterial = viewModel.BackingData;

            this.currentTicketBase.MaterialId = newMaterial.MaterialId;

            if (viewModel.IsOtherMaterial)
            {
                await this.GoToOtherMaterialEntryPage();
            }
            else
            {
                await this.ProceedAfterMaterialSelection();
            }
        }

        /// <summary>
        /// Callers may pass their own callback. Without one, the entry goes to
        /// HandleOtherMaterialEntered through DoOnce, which is keyed by this method's name. The
        /// callback runs only once the view model reports a successful validation.
        /// </summary>
        protected async Task GoToOtherMaterialEntryPage(Action<CustomMaterialViewModel> nextClicked = null)
        {
            CustomMaterialViewModel viewModel = new CustomMaterialViewModel();
            if (nextClicked == null)
            {
                nextClicked = async viewModelInternal =>
                {
                    await this.DoOnce<CustomMaterialViewModel>(
                        this.HandleOtherMaterialEntered, viewModelInternal, nameof(this.GoToOtherMaterialEntryPage));
                };
            }
            viewModel.SubtitleText = Strings.Get("T_EnterDescription_Hazmat", null);
            // nextClicked is an Action, so the async default callback starts here and is not
            // awaited by the validation hook.
            viewModel.AfterSuccessfulValidation = () => { nextClicked(viewModel); };
            CustomMaterialEntryPage page = new CustomMaterialEntryPage();
            page.Title = this.TicketTypeTitleText;
            page.BindingContext = viewModel;
            await this.PushPageAsync(page, true);
        }

        /// <summary>
        /// The free text is stored, and then the entry takes the same exit path as a normal
        /// material choice.
        /// </summary>
        private async Task HandleOtherMaterialEntered(CustomMaterialViewModel viewModel)
        {
            this.currentTicketBase.OtherMaterialDescription = viewModel.Text;
            await this.ProceedAfterMaterialSelection();
        }

        /// <summary>
        /// Refreshing first means the details page already shows the new material when it
        /// reappears. PopBackToLast removes the list page, and for other materials the entry page
        /// too, rather than popping a single page.
        /// </summary>
        private async Task ProceedAfterMaterialSelection()
        {
            RefreshMainPageViewModel();
            await this.PopBackToLast<OilTicketEditDetailsPage>();
        }
        #endregion

        #region Cargo Tank
        /// <summary>
        /// Entry point for the cargo tank field. It passes through DecideCargoTank, which currently
        /// always opens the list.
        /// </summary>
        public async Task HandleCargoClicked()
        {
            await this.DecideCargoTank();
        }

        private async Task DecideCargoTank()
        {
            await this.GoToCargoTank();
        }

        /// <summary>
        /// Lists every cargo tank returned by the finder, in the order it returns them and with no
        /// filtering. Each tank is wrapped in a ToStringToDescriptionViewModel.
        /// </summary>
        private async Task GoToCargoTank()
        {
            ListViewPage<BasicTextCell, ToStringToDescriptionViewModel> page =
                new ListViewPage<BasicTextCell, ToStringToDescriptionViewModel>(false);

            page.Title = this.TicketTypeTitleText;
            page.ViewModel.SubtitleText = Strings.Get("T_Title_SelectCargoList", null);

            foreach (CargoTankModel m in
                Container.Get<IFinder>()
                .GetAllCargoTanks())
            {
                ToStringToDescriptionViewModel vm = new ToStringToDescriptionViewModel(m);
                page.ViewModel.Add(vm);
            }

            page.ItemSelected += async (not, used) =>
            {
                await this.HandleCargoTankSelected(page.ViewModel.SelectedItem);
            };

            await this.PushPageAsync(page, true);
        }

        private async Task HandleCargoTankSelected(ToStringToDescriptionViewModel selectedItem)
        {
            // The cast holds because every row on this page was built from a CargoTankModel. Only
            // the tank's Id is kept on the ticket, and a single PopAsync returns to the details
            // page.
            var model = (CargoTankModel)selectedItem.BackingData;
            currentTicketBase.CargoTanksId = model.Id;
            RefreshMainPageViewModel();
            await PopAsync();
        }
        #endregion

        #region Truck
        public async Task HandleTruckClicked()
        {
            await this.DecideTruckPage();
        }

        /// <summary>
        /// On a truck-meter ticket that already has meter values, changing the truck means those
        /// values must be entered again, so the user confirms first. Yes continues to the barcode
        /// question. No passes null, so nothing further is started from here.
        /// </summary>
        private async Task DecideTruckPage()
        {
            if ((this.DoesTicketHaveAnyMeterValues()) && (this.currentTicketBase.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.TruckMeter))
            {
                string message = Strings.Get("T_ChangeTruckMeterReEnter_TicketDetails", null);
                await Popup.ShowYesNoMessage(message, AskIfTruckMeterHasBarcode, null);
            }
            else
            {
                await this.AskIfTruckMeterHasBarcode();
            }
        }

        /// <summary>
        /// Builds the truck popup. Truck number is required only for trucking companies.
        /// Manual-gauging and lease-meter tickets get a ManualTruck placeholder first in the list
        /// so a number can be typed, followed by all trucks sorted by TruckNumber. SetFrom preloads
        /// the current ticket values. OK runs HandleTruckNext.
        /// </summary>
        private async Task GoToTruckPage()
        {
            TruckSelectionViewModel viewModel = new TruckSelectionViewModel();
            viewModel.ShowSubtitleBar = true;
            viewModel.SubtitleText = Strings.Get("T_Title_TruckAndTrailerNumber", null);
            viewModel.ShowTruckUi = true;
            viewModel.IsTruckNumberRequired = this.CurrentCompanyType == CompanyType.Trucking;

            List<object> options = new List<object>();
            if ((this.currentTicketBase.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.ManualGauging) ||
                (this.currentTicketBase.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.LeaseMeter))
            {
                ManualTruck manualTruck = new ManualTruck();
                options.Add(manualTruck);
            }
            options.AddRange(
                Container.Get<IFinder>()
                .GetAllTrucks()
                .OrderBy(item => item.TruckNumber)
                .ToList());
            viewModel.AvailableOptions = options;
            viewModel.SetFrom(this.currentTicketBase);

            TruckSelectionPopup page = new TruckSelectionPopup();
            page.BindingContext = viewModel;
            page.OkClicked += async () => { await HandleTruckNext(viewModel); };
            await Popup.PushAndReplaceExistingOfType(page);
        }

        /// <summary>
        /// Resets every truck-meter field, including the raw barcode JSON. The start and stop times
        /// go back to 0 rather than null.
        /// </summary>
        private void ClearMeterValues()
        {
            this.currentTicketBase.MeterTransactionNumber = null;
            this.currentTicketBase.MeterMeasure = null;
            this.currentTicketBase.TruckMeterBarcodeDataRawJSON = null;
            this.currentTicketBase.TruckMeterStartTime = 0;
            this.currentTicketBase.TruckMeterStopTime = 0;
        }

        /// <summary>
        /// Clears only the transaction number and measure. The callers in
        /// AskIfShouldSwitchTicketType also call ClearMeterValues for the rest. The gauger ticket
        /// for ParentLoadRequest is fetched again and, if one exists, applied to the ticket.
        /// </summary>
        private void ResetDueToSwitchToManualGauging()
        {
            this.currentTicketBase.MeterTransactionNumber = null;
            this.currentTicketBase.MeterMeasure = null;

            this.associatedGaugerData =
                Container.Get<IFinder>()
                    .GetAssociatedGaugerTicket(ParentLoadRequest);
            if (this.associatedGaugerData != null)
            {
                this.ApplyGaugerTicketDataToTicket();
            }
        }

        /// <summary>
        /// Tank-based data does not apply to a truck-meter ticket, so the tank, both tank measures
        /// and any seals are removed and the gauger data is dropped. Seals may be null, but
        /// DisagreementComments is dereferenced directly.
        /// </summary>
        private void ResetDueToSwitchToTruckMeter()
        {
            this.currentTicketBase.ValidTank = null;
            this.currentTicketBase.OpenTankMeasure = null;
            this.currentTicketBase.CloseTankMeasure = null;
            this.currentTicketBase.Seals?.Clear();

            this.associatedGaugerData = null;
            this.RefreshMainPageViewModel();

            // The locations are collected into an array once, so the RemoveAll predicate checks
            // them without calling GetGaugerTicketDisagreementLocations for every comment.
            string[] gaugerDisagreementLocations = this.GetGaugerTicketDisagreementLocations().ToArray();

            // Only disagreement comments whose type matches a gauger location are removed.
            // Comments of any other type stay on the ticket.
            this.currentTicketBase.DisagreementComments.RemoveAll(item => gaugerDisagreementLocations.Contains(item.DisagreementType));
        }

        /// <summary>
        /// The scan option appears only if some truck points at a meter that has a non-blank serial
        /// number. Example: meter 1 has serial "A1" and meter 2 a blank serial, and the only
        /// metered truck uses meter 2, so the result is false and the truck popup opens directly.
        /// If true, yes opens the scanner and no opens the truck popup.
        /// </summary>
        private async Task AskIfTruckMeterHasBarcode()
        {
            bool barcodeEnabled = false;
            IFinder finder = Container.Get<IFinder>();
            // This is a lazy query, so its filter runs again for the Any call below and for each
            // Contains inside the truck check.
            IEnumerable<int> barcodeEnabledMeters =
                finder.GetAllMeters()
                .Where(m => !string.IsNullOrWhiteSpace(m.SerialNumber))
                .Select(m => m.MeterId);

            if (barcodeEnabledMeters.Any())
            {
                barcodeEnabled =
                    finder.GetAllTrucks()
                    .Any(t => t.MeterId.HasValue && barcodeEnabledMeters.Contains(t.MeterId.Value));
            }

            if (barcodeEnabled)
            {
                await Container.Get<IPopup>().ShowYesNoMessage(
                    Strings.Get("T_QRCodeEnabledMeter_TruckAndTrailerNumber", null),
                    async () => await GoToTruckMeterBarcodePage(),
                    async () => await GoToTruckPage()
                    );
            }
            else
            {
                await GoToTruckPage();
            }
        }

        /// <summary>
        /// Opens the QR scanner with a validator that accepts only text that deserializes to
        /// TruckMeterBarcodeData. After a successful scan, the ticket is filled from the barcode
        /// and the truck popup opens with those values. If no truck was resolved, a no-match
        /// message is shown instead. A failed or cancelled scan shows the scanner's own message.
        /// </summary>
        private async Task GoToTruckMeterBarcodePage()
        {
            TrackMethod(nameof(GoToTruckMeterBarcodePage), null);
            Func<string, string> validator = barcodeValue =>
            {
                bool isValid = false;
                try
                {
                    // Malformed JSON throws and is reported below. Valid JSON such as the literal
                    // null deserializes to null and is rejected here without a report.
                    isValid = JsonConvert.DeserializeObject<TruckMeterBarcodeData>(barcodeValue) != null;
                }
                catch (Exception e)
                {
                    // The raw scanned text is sent with the warning so rejected codes can be
                    // inspected.
                    Container.Get<IMetricReporting>().Report(
                        e,
                        new Dictionary<string, string>
                        {
                            { "TruckMeterBarcode", "Validation" },
                            { "JSON String", barcodeValue }
                        },
                        SelveViaSeverity.Warning);
                    isValid = false;
                }
                if (!isValid)
                {
                    return "Invalid QR code.";
                }

                // An empty string tells the scanner the value is acceptable. Any other string is
                // the error text shown to the user.
                return String.Empty;
            };

            GeneralResponse<string> response =
                await Container.Get<IBarcodeScanner>().ShowQrScannerAsync(validator);

            if (response.Succeeded)
            {
                bool success = ApplyTruckMeterBarcodeToTicket(response.Data);
                if (success)
                {
                    RefreshMainPageViewModel();
                    await GoToTruckPage();
                }
                else
                {
                    await Container.Get<IPopup>().ShowMessage(
                        Strings.Get("T_NoMatchingTruckAndMeter_BarcodeUi", null),
                        null);
                }
            }
            else
            {
                await Container.Get<IPopup>().ShowMessage(response.Message, null);
            }
        }

        /// <summary>
        /// The truck and all meter fields are wiped first, so values from an earlier truck or scan
        /// cannot survive when the barcode omits them. ApplyToTicket then fills what the barcode
        /// carries. The result is true only if it set a TruckId.
        /// </summary>
        private bool ApplyTruckMeterBarcodeToTicket(string barcodeDataJsonString)
        {
            this.currentTicketBase.TruckId = null;
            this.currentTicketBase.ManualTruckNumber = null;

            this.ClearMeterValues();

            // The same text was already accepted by the scanner's validator, so deserializing it
            // again here is expected to succeed.
            TruckMeterBarcodeData data = JsonConvert.DeserializeObject<TruckMeterBarcodeData>(barcodeDataJsonString);
            data.ApplyToTicket(this.currentTicketBase);

            // This must come after ClearMeterValues, which sets this field to null.
            this.currentTicketBase.TruckMeterBarcodeDataRawJSON = barcodeDataJsonString;

            return (this.currentTicketBase.TruckId.HasValue);
        }

        /// <summary>
        /// Keeps the measurement method consistent with the chosen truck. On a truck-meter ticket,
        /// a truck with no meter and no SelectedTruckMeter leads to an offer to switch to manual
        /// gauging; declining removes the truck instead. On a manual-gauging ticket with a truck
        /// that has a meter, non-producer companies are offered a switch to truck meter. In every
        /// other case, including when no truck is found, nothing happens.
        /// </summary>
        private async Task AskIfShouldSwitchTicketType()
        {
            TruckModel truck = Container.Get<IFinder>().GetTruckByKey(this.currentTicketBase.TruckId);
            IPopup popup = Container.Get<IPopup>();

            if (truck != null)
            {
                if (this.currentTicketBase.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.TruckMeter)
                {
                    if (!truck.MeterId.HasValue && this.SelectedTruckMeter == null)
                    {
                        string message = Strings.Format(
                            "T_RegularTicketInstead_TruckAndTrailerNumber", truck.TruckNumber);
                        await popup.ShowYesNoMessage(
                            message,
                            () =>
                            {
                                // The method is changed before the reset, so anything computed
                                // during the reset already sees manual gauging.
                                this.currentTicketBase.IxleRiaMeasurementMethod = IxleRiaMeasurementMethod.ManualGauging;
                                this.ResetDueToSwitchToManualGauging();
                                this.ClearMeterValues();
                                this.RefreshMainPageViewModel();
                                return Task.CompletedTask;
                            },
                            () =>
                            {
                                // Declining keeps the truck-meter ticket but removes the meterless
                                // truck, so the ticket cannot keep a truck that cannot be metered.
                                this.currentTicketBase.TruckId = null;
                                this.ClearMeterValues();
                                this.RefreshMainPageViewModel();
                                return Task.CompletedTask;
                            });
                    }
                }
                else if (this.currentTicketBase.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.ManualGauging)
                {
                    if (truck.MeterId.HasValue && this.CurrentCompanyType != CompanyType.Producer)
                    {
                        string message = Strings.Format("T_TruckMeterTicketInstead_TruckAndTrailerNumber", truck.TruckNumber);
                        await popup.ShowYesNoMessage(
                            message,
                            () =>
                            {
                                // Declining this offer passes null, so the ticket stays manual
                                // gauging with the metered truck.
                                this.currentTicketBase.IxleRiaMeasurementMethod = IxleRiaMeasurementMethod.TruckMeter;
                                this.ResetDueToSwitchToTruckMeter();
                                this.RefreshMainPageViewModel();
                                return Task.CompletedTask;
                            },
                            null);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the popup result in three cases: nothing selected clears both truck fields, a
        /// real truck sets TruckId, and the ManualTruck placeholder keeps only the typed number.
        /// After that, grindout values may be cleared, the ticket type may be switched, and the
        /// page is refreshed.
        /// </summary>
        private async Task HandleTruckNext(TruckSelectionViewModel viewModel)
        {
            if (viewModel.SelectedItem == null)
            {
                this.currentTicketBase.TruckId = null;
                this.currentTicketBase.ManualTruckNumber = null;
            }
            else if (viewModel.SelectedItem is TruckModel truck)
            {
                // Meter values are cleared only when the truck really changes. Example: the ticket
                // has truck 5 and truck 5 is chosen again, so truckChanged is false and the
                // readings stay. Lease-meter tickets never clear them here.
                bool truckChanged = this.currentTicketBase.TruckId != truck.TruckId;
                this.currentTicketBase.TruckId = truck.TruckId;
                this.currentTicketBase.ManualTruckNumber = null;

                if ((this.currentTicketBase.IxleRiaMeasurementMethod != IxleRiaMeasurementMethod.LeaseMeter) &&
                    truckChanged)
                {
                    this.ClearMeterValues();
                }
            }
            else if (viewModel.SelectedItem is ManualTruck)
            {
                this.currentTicketBase.TruckId = null;
                this.currentTicketBase.ManualTruckNumber = viewModel.TruckNumber;
            }
            // When no meter is selected or the selected meter does not require a grindout, the
            // grindout values are cleared. This runs before AskIfShouldSwitchTicketType, so it is
            // based on the method in place before any switch.
            if (this.currentTicketBase.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.TruckMeter)
            {
                if (this.SelectedTruckMeter == null || !this.SelectedTruckMeter.GrindoutRequired)
                {
                    // The ticket is passed with an "as" cast to IxleRiaModel, so a ticket of
                    // another type arrives as null.
                    GrindOutFlow.ClearGrindoutValues(this.currentTicketBase as IxleRiaModel, this.ParentLoadRequest, this.associatedGaugerData);
                }
            }
            await AskIfShouldSwitchTicketType();
            this.RefreshMainPageViewModel();
        }
        #endregion

        #region Trailer
        private async Task HandleTrailerClicked()
        {
            await this.DecideTrailerPage();
        }

        /// <summary>
        /// Currently always opens the trailer popup, whose trailer number is optional.
        /// </summary>
        private async Task DecideTrailerPage()
        {
            await this.GoToTruckAndTrailerPage();
        }

        /// <summary>
        /// Preloads the current trailer number through SetFrom. PushAndReplaceExistingOfType takes
        /// the place of an open popup of the same type instead of stacking another one.
        /// </summary>
        private async Task GoToTruckAndTrailerPage()
        {
            TrailerNumberViewModel viewModel = new TrailerNumberViewModel();
            viewModel.ShowSubtitleBar = true;
            viewModel.SubtitleText = Strings.Get("T_Title_TruckAndTrailerNumber", null);
            viewModel.IsTrailerNumberRequired = false;
            viewModel.SetFrom(this.currentTicketBase);

            TrailerNumberPopup page = new TrailerNumberPopup();
            page.BindingContext = viewModel;
            page.OkClicked += async () => { await HandleTrailerNext(viewModel); };
            await Popup.PushAndReplaceExistingOfType(page);
        }

        /// <summary>
        /// Copies the number as entered, including empty or null. The work is synchronous, so a
        /// completed task is returned.
        /// </summary>
        private Task HandleTrailerNext(TrailerNumberViewModel viewModel)
        {
            this.currentTicketBase.TrailerNumber = viewModel.TrailerNumber;
            this.RefreshMainPageViewModel();
            return Task.CompletedTask;
        }
        #endregion

        #region Primary Trucking Company
        private async Task HandlePrimaryTruckingCompanyClicked()
        {
            await this.DecidePrimaryTruckingCompany();
        }

        /// <summary>
        /// The picker opens only when at least two companies are eligible; otherwise one of several
        /// messages is shown. For producers, zero companies and exactly one company each get their
        /// own message. For other company types, a single company that is not the user's own gets a
        /// message naming it, and every remaining case gets the generic one.
        /// </summary>
        private async Task DecidePrimaryTruckingCompany()
        {
            Company[] eligibleTruckingCompanies = this.GetEligiblePrimaryTruckingCompanies();

            if (eligibleTruckingCompanies.Length < 2)
            {
                UserBase user = Container.Get<ILoginManager>().User;
                if (this.CurrentUserCompany.CompanyTypeAsEnum == CompanyType.Producer)
                {
                    if (eligibleTruckingCompanies.Length == 0)
                    {
                        string message = Strings.Get("T_SelectedMarketerSharesNoWellsToAnyTruckers_TicketDetails", null);
                        await Popup.ShowMessage(message, null);
                    }
                    else
                    {
                        string message = Strings.Format("T_WellOnlySharedToTrucking_TicketDetails", eligibleTruckingCompanies[0].CompanyName);
                        await Popup.ShowMessage(message, null);
                    }
                }
                else if ((eligibleTruckingCompanies.Length == 1) && (eligibleTruckingCompanies[0].CompanyId != user.CompanyId))
                {
                    await Popup.ShowMessage(
                        Strings.Format("T_OnlySharedByTrucking_TicketDetails", eligibleTruckingCompanies[0].CompanyName), null);
                }
                else
                {
                    await Popup.ShowMessage(Strings.Get("T_NoOtherTruckingCompaniesShared_TicketDetails", null), null);
                }
            }
            else
            {
                await this.GoToSelectPrimaryTruckingCompany();
            }
        }

        /// <summary>
        /// Builds a filterable list of the eligible companies. MessageShownIfNoItems uses a
        /// split-ticket-aware message. The selection handler is wired before the rows are added,
        /// and BindingContext is set last, after the list is filled.
        /// </summary>
        private async Task GoToSelectPrimaryTruckingCompany(EventHandler truckingCompanySelected = null)
        {
            Company[] eligibleTruckingCompanies = this.GetEligiblePrimaryTruckingCompanies();
            string errorMessage = this.GetNoTruckingCompaniesErrorMessage();

            FilterableListViewPage<BasicTextCell> page = new FilterableListViewPage<BasicTextCell>(true);

            page.Title = TicketTypeTitleText;
            FilterableListSelectionViewModel<ToStringToDescriptionViewModel> viewModel =
                new FilterableListSelectionViewModel<ToStringToDescriptionViewModel>();
            viewModel.SubtitleText = Strings.Get("T_SelectPrimaryTruckingCompany_List", null);
            viewModel.MessageShownIfNoItems = errorMessage;
            // Matching is a case-insensitive substring test, done by lowercasing both sides.
            // Example: filter "HAUL" matches the description "north hauling". FilterText is
            // dereferenced, so it is expected to be non-null.
            viewModel.FilterPredicate = (item) => item.Description.ToLowerInvariant().Contains(viewModel.FilterText.ToLowerInvariant());

            page.ItemSelected += async (not, used) =>
            {
                await this.HandleSelectPrimaryTruckingCompany(viewModel);
            };

            foreach (Company c in eligibleTruckingCompanies)
            {
                viewModel.Add(new ToStringToDescriptionViewModel(c));
            }
            page.BindingContext = viewModel;

            await this.PushPageAsync(page, true);
        }

        /// <summary>
        /// Trucking users get the result of PrimaryTruckingCompanyLogic for the well, the marketing
        /// company and the parent ticket, sorted by name. Producers get the companies taken from
        /// well-access records and need a positive MarketingCompanyId, or an
        /// InvalidOperationException is thrown. Any other company type throws
        /// NotSupportedException, which also reaches DecidePrimaryTruckingCompany and
        /// GoToSelectPrimaryTruckingCompany.
        /// </summary>
        protected Company[] GetEligiblePrimaryTruckingCompanies()
        {
            CompanyType ourType = this.CurrentUserCompany.CompanyTypeAsEnum;
            if (ourType == CompanyType.Trucking)
            {
                return PrimaryTruckingCompanyLogic.GetEligibleOilTicketPrimaryTruckingCompanies(
                    SelectedWellId,
                    currentTicketBase.MarketingCompanyId,
                    this.TryGetTicketFromReference(this.parentTicketReference))
                    .OrderBy(item => item.CompanyName)
                    .ToArray();
            }
            else if (ourType == CompanyType.Producer)
            {
                int actualMarketingCompanyId = this.currentTicketBase.MarketingCompanyId;
                if (actualMarketingCompanyId <= 0)
                {
                    throw new InvalidOperationException();
                }

                IFinder finder = Container.Get<IFinder>();
                // Takes the well-access rows whose first purchasing marketer is the ticket's
                // marketer, removes duplicate trucking ids, and resolves each id to a company,
                // dropping ids the finder does not know. Example: rows with ids 7, 7 and 9 give 7
                // and 9; if 9 is unknown, one company is returned. The result is not sorted.
                Company[] availableTruckingCompanies =
                    finder.GetAllWellAccess()
                    .Where(item => item.FirstPurchasingMarketerCompanyId == actualMarketingCompanyId)
                    .ToArray()
                    .Select(item => item.PrimaryTruckingCompanyId)
                    .Distinct()
                    .ToArray()
                    .Select(item => finder.GetCompanyByKey(item))
                    .Where(item => item != null)
                    .ToArray();
                return availableTruckingCompanies;
            }
            throw new NotSupportedException();
        }

        /// <summary>
        /// The generic message is replaced only on a split ticket whose parent can be found and
        /// names a primary trucking company that the finder can resolve. That message names the
        /// parent's company.
        /// </summary>
        private string GetNoTruckingCompaniesErrorMessage()
        {
            string errorMessage = Strings.Get("T_NoCompaniesShared_PrimaryTrucking", null);

            if (this.IsSplitTicket)
            {
                TicketBase parentTicket = this.TryGetTicketFromReference(parentTicketReference);
                if (parentTicket != null)
                {
                    if (parentTicket.PrimaryTruckingCompanyId.HasValue)
                    {
                        Company primaryTruckingCompanyOnParentTicket = Container.Get<IFinder>()
                            .GetCompanyByKey(parentTicket.PrimaryTruckingCompanyId);
                        if (primaryTruckingCompanyOnParentTicket != null)
                        {
                            errorMessage = Strings.Format(
                                "T_WellNotShared_PrimaryTrucking", primaryTruckingCompanyOnParentTicket.CompanyName);
                        }
                    }
                }
            }

            return errorMessage;
        }

        private async Task HandleSelectPrimaryTruckingCompany(FilterableListSelectionViewModel<ToStringToDescriptionViewModel> viewModel)
        {
            // BackingData is cast with "as" because every row was built from a Company.
            Company newPrimaryTruckingCompany =
                (viewModel.SelectedItem.BackingData as Company);

            // Choosing the same company again changes nothing, but the page is popped in either
            // case.
            if (this.currentTicketBase.PrimaryTruckingCompanyId != newPrimaryTruckingCompany.CompanyId)
            {
                this.ReactToPrimaryTruckingCompanyChanged(newPrimaryTruckingCompany);
            }

            await this.PopAsync();
        }

        /// <summary>
        /// The hauling company always follows the primary trucking company and is set to the same
        /// id.
        /// </summary>
        private void ReactToPrimaryTruckingCompanyChanged(Company newPrimaryTruckingCompany)
        {
            this.currentTicketBase.PrimaryTruckingCompanyId = newPrimaryTruckingCompany.CompanyId;
            this.currentTicketBase.HaulingCompanyId = newPrimaryTruckingCompany.CompanyId;
            this.RefreshMainPageViewModel();
        }
        #endregion

        #region Third Party Trucking Company
        private async Task HandleThirdPartyTruckingCompanyClicked()
        {
            await this.DecideThirdPartyTruckingCompany();
        }

        /// <summary>
        /// Unlike the primary picker, fewer than two eligible companies opens nothing and shows no
        /// message.
        /// </summary>
        private async Task DecideThirdPartyTruckingCompany()
        {
            if (this.GetEligibleThirdPartyTruckingCompanies().Length >= 2)
            {
                await this.GoToSelectThirdPartyTruckingCompany();
            }
        }

        /// <summary>
        /// Same layout and case-insensitive filter as the primary picker, but no empty-list message
        /// is set. The choice is handled by HandleSelectThirdPartyTruckingCompany.
        /// </summary>
        private async Task GoToSelectThirdPartyTruckingCompany()
        {
            Company[] eligibleThirdPartyTruckingCompanies = this.GetEligibleThirdPartyTruckingCompanies();

            FilterableListViewPage<BasicTextCell> page = new FilterableListViewPage<BasicTextCell>(true);

            page.Title = TicketTypeTitleText;
            FilterableListSelectionViewModel<ToStringToDescriptionViewModel> viewModel =
                new FilterableListSelectionViewModel<ToStringToDescriptionViewModel>();
            viewModel.SubtitleText = Strings.Get("T_SelectThirdPartyTruckingCompany_List", null);
            viewModel.FilterPredicate = (item) => item.Description.ToLowerInvariant().Contains(viewModel.FilterText.ToLowerInvariant());
            page.ItemSelected += async (not, used) =>
            {
                await this.HandleSelectThirdPartyTruckingCompany(viewModel);
            };

            foreach (Company c in eligibleThirdPartyTruckingCompanies)
            {
                viewModel.Add(new ToStringToDescriptionViewModel(c));
            }
            page.BindingContext = viewModel;

            await this.PushPageAsync(page, true);
        }
        #endregion
    }
}
