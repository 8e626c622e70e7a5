/*
 * Builds a ticket through a chain of async steps: each Decide method either pushes a page whose
 * handler stores the entry and calls the next step, or applies a default and calls the next step
 * directly. All steps write into one WaterTicketModel created by StartFlow. The configuration is
 * held in a field mirrored into FlowHelperUtilities.CurrentConfiguration, so the steps after it
 * assume it is set. The parent of a split load is fetched by reference whenever needed and
 * supplies defaults and the place the ticket is saved. Saving stamps the time and timed events and
 * persists local data; each submission entry sends its ticket and saves again on success.
 */
using SelveVia;
using SelveVia.Dto;
using SelveVia.ErrorHandling;
using SelveVia.Flows;
using SelveVia.Forms.Cells;
using SelveVia.Forms.ViewModels;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.Models.Enums;
using SelveVia.Pages;
using SelveVia.Utilities;
using SelveVia.ViewModels;
using SelveVia.ViewModels.DocumentSubmission;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IxleRia.Logic;
using WaterTicket.DataAccess;
using WaterTicket.Pages;
using WaterTicket.Printing;
using WaterTicket.Remote;
using WaterTicket.ViewModels;
using Xamarin.Forms;

namespace WaterTicket.Flows
{
    /// <summary>
    /// Creates a water ticket. The steps run in this order, each one skipped when the ticket's
    /// configuration does not ask for it: well and tank, lease information, primary trucking
    /// company, configuration, AFE/LOE, product type (and hazmat class when the product needs
    /// one), truck and trailer, grindout, tank accepted or rejected, gauge or volume, heights and
    /// seals, destination, comments, witness, paper ticket number, time entry, review, PIN and
    /// submission. The ticket is saved on the submission page before it is sent, and the flow
    /// ends on the page it was started from.
    /// </summary>
    public partial class NewWaterTicketFlow : FlowBase, IFlow
    {
        /// <summary>
        /// Created by InitializeNewTicket and filled by every step; exposed to callers as the
        /// flow's main document.
        /// </summary>
        private WaterTicketModel currentTicket;

        /// <summary>
        /// Changed only through SetConfiguration. It is null until a configuration is chosen, and
        /// again after the trucking company changes, yet the AFE/LOE, product type, truck and time
        /// steps read it without a null check.
        /// </summary>
        private ExpenseTicketConfiguration currentConfiguration;

        /// <summary>
        /// Receives the well list state from the well and tank selection.
        /// </summary>
        private readonly WaterTicketViewModel ticketViewModel = new WaterTicketViewModel();

        /// <summary>
        /// Set for a split load; the parent is looked up again whenever it is needed.
        /// </summary>
        private readonly TicketReference parentTicketReference;

        private bool rejectedTicketHasBrokenSeals;

        /// <summary>
        /// The load request the ticket is made for. No step of this flow selects one, so it stays
        /// null and every step that reads it falls back to its other sources.
        /// </summary>
        private readonly LoadRequestModel LoadRequest;

        object IFlow.MainDocument => currentTicket;

        private string TicketTypeTitleText => Strings.Get("T_NewWaterTicket_WaterTicketFlow");

        /// <summary>
        /// Looked up again on every read, so it follows the latest ProductTypeId. It is null when
        /// no type is set or the id is unknown.
        /// </summary>
        private ProductType TicketProductType => Container.Get<IFinder>().GetProductTypeById(currentTicket?.ProductTypeId);

        /// <summary>
        /// Only a reference to the parent is kept, and GetParentWaterTicketFromReference resolves
        /// it later against the current data.
        /// </summary>
        public NewWaterTicketFlow(WaterTicketModel parentTicket) : base(true)
        {
            if (parentTicket != null)
            {
                parentTicketReference = new TicketReference();
                parentTicketReference.SetFrom(parentTicket);
            }

            // The timer starts when the flow object is created; StartFlow then records the ticket
            // start as an event.
            TimerViewModel = new TimerViewModel(DateTime.UtcNow);
        }

        /// <summary>
        /// InitializeNewTicket must come first, because the timer event and the well selection both
        /// read currentTicket.
        /// </summary>
        public async Task StartFlow()
        {
            TrackMethod();
            InitializeNewTicket();
            TimerViewModel.AddOrUpdate(TimedEventType.TicketStart);
            await GoToWellTankSelectionFlow();
        }

        private void InitializeNewTicket()
        {
            var user = Container.Get<IPinLoginManager>().User;

            // The creator and the start time identify the ticket in a TicketReference, so they
            // are set once here and never changed.
            currentTicket = new WaterTicketModel
            {
                CreatorUserId = user.UserServerId.ToString(),
                CreatorCompanyId = user.CompanyId,
                PrimaryTruckingCompanyId = user.CompanyId,
                TicketLookupTimeUtcTicks = DateTime.UtcNow.Ticks,
            };
            // The ticket carries the device's time zone, which the print table uses to turn UTC
            // times into local ones.
            currentTicket.TimeZoneModel.SetFrom(Container.Get<IDateAndTime>().LocalTimeZone);
            // Clears any configuration left in the shared helper by an earlier flow.
            FlowHelperUtilities.CurrentConfiguration = null;

            // A split load is usually hauled with the same truck and bill of lading as its parent,
            // so those are offered again; the truck page still lets the driver change them.
            var parentTicket = GetParentWaterTicketFromReference();
            if (parentTicket != null)
            {
                currentTicket.TruckId = parentTicket.TruckId;
                currentTicket.TruckNumber = parentTicket.TruckNumber;
                currentTicket.TrailerNumber = parentTicket.TrailerNumber;
                currentTicket.ManualBillOfLadingNumber = parentTicket.ManualBillOfLadingNumber;
            }
        }

        #region Well, tank and lease information

        private async Task GoToWellTankSelectionFlow()
        {
            var finder = Container.Get<IFinder>();
            // The creator's company is used for the well access check, not the primary trucking
            // company chosen later.
            var truckingCompanyId = currentTicket.CreatorCompanyId;
            var flow = new WellTankMeterSelectionFlow
            {
                ShouldShowUserLatLong = Container.Get<IDevice>().SupportsMaps && Container.Get<IAppOptionsManager>().UseDeviceLocation,
                ParentTicketReference = parentTicketReference,
                TruckingCompanyId = truckingCompanyId,
                SharingRequirement = SharingRelationships.SharedByProducer,
                TimerViewModel = TimerViewModel,
            };

            // A scanned tank must belong to a well that a producer shares with the driver's
            // company, as the tanks in the lists do.
            flow.BarcodeValidationFunc = tank =>
            {
                // A scanned tank fails either when its well is not in the synced data or when no
                // well access entry contains the well with no first purchasing marketer and the
                // driver's company as primary trucker.
                var response = GeneralResponse.SuccessfulResponse;
                var well = finder.GetWellByKey(tank.WellId);
                if (well == null)
                {
                    response.Succeeded = false;
                    response.Message = Strings.Get("T_CantFindScannedTank_BarcodeUi");
                }
                else if (!finder.GetAllWellAccess().Any(item => item.ContainsWell(well.WellId)
                                                              && item.FirstPurchasingMarketerCompanyId == null
                                                              && item.PrimaryTruckingCompanyId == truckingCompanyId))
                {
                    response.Succeeded = false;
                    response.Message = Strings.Get("T_SelectedTankNotAvailableToTrucker_OilTicket");
                }

                return response;
            };

            // The flow ends when Next is tapped on the lease information page.
            flow.FlowEnded += () => HandleWellTankSelected(flow);
            // The selection starts at its beginning and uses manual gauging.
            await flow.StartFlow(WellTankMeterSelectionStartLocation.Beginning, false, IxleRiaMeasurementMethod.ManualGauging);
        }

        private async Task HandleWellTankSelected(WellTankMeterSelectionFlow flow)
        {
            var selectedTank = flow.SelectedTank;
            // Compares before overwriting. On the first pass the ticket has no tank yet, so the
            // reset runs on empty values; returning and picking the same tank keeps the readings.
            if (currentTicket.SourceTankId != selectedTank.TankId)
            {
                ResetDueToTankChange();
            }

            currentTicket.SourceTankId = selectedTank.TankId;
            // The well selected in the lists wins; a scanned tank supplies its own well.
            currentTicket.SourceWellId = flow.WellsViewModel?.SelectedWell?.WellId ?? selectedTank.WellId;
            ticketViewModel.WellsViewModel = flow.WellsViewModel;
            TimerViewModel.AddOrUpdate(TimedEventType.LeaseLookUp);

            await DecidePrimaryTruckingCompany();
        }

        /// <summary>
        /// Readings and seals belong to the tank they were taken on, so another tank starts
        /// without them.
        /// </summary>
        private void ResetDueToTankChange()
        {
            currentTicket.OpeningTankHeightInches = null;
            currentTicket.OpeningColorCutHeightInches = null;
            currentTicket.ClosingTankHeightInches = null;
            currentTicket.ClosingColorCutHeightInches = null;
            currentTicket.TruckMeterVolume = null;
            currentTicket.ValidTank = null;
            currentTicket.StartingValveSeals.Clear();
            currentTicket.EndingValveSeals.Clear();
            currentTicket.AfeLoe = null;
        }

        #endregion

        #region Primary trucking company

        private async Task DecidePrimaryTruckingCompany()
        {
            // Reads SourceWellId.Value, so this step must run after HandleWellTankSelected has set
            // the well.
            var eligibleCompanies = PrimaryTruckingCompanyLogic.GetEligibleWaterTicketPrimaryTruckingCompanies(
                currentTicket.SourceWellId.Value, GetParentWaterTicketFromReference());

            // The list is shown only when there is a choice to make. A single company is taken as
            // it is, and with none the driver's own company stays.
            if (eligibleCompanies.Count > 1)
            {
                await GoToSelectPrimaryTruckingCompany(eligibleCompanies);
            }
            else
            {
                if (eligibleCompanies.Count == 1)
                {
                    ApplyPrimaryTruckingCompany(eligibleCompanies.First());
                }

                await ProceedAfterPrimaryTruckingCompany();
            }
        }

        private async Task GoToSelectPrimaryTruckingCompany(IReadOnlyCollection<Company> eligibleCompanies)
        {
            var viewModel = new FilterableListSelectionViewModel<ToStringToDescriptionViewModel>();
            viewModel.SubtitleText = Strings.Get("T_SelectPrimaryTruckingCompany_List");
            viewModel.MessageShownIfNoItems = Strings.Get("T_NoCompaniesShared_PrimaryTrucking");
            // Matches a case-insensitive substring of the company description.
            viewModel.FilterPredicate = item => item.Description.ToLowerInvariant().Contains(viewModel.FilterText.ToLowerInvariant());
            foreach (var company in eligibleCompanies.OrderBy(item => item.CompanyName))
            {
                viewModel.Add(new ToStringToDescriptionViewModel(company));
            }

            var page = new PrimaryTruckingCompanyListPage
            {
                Title = TicketTypeTitleText,
                BindingContext = viewModel
            };
            page.ItemSelected += async (not, used) =>
            {
                // The selected list item wraps the Company, so BackingData is cast back to it.
                ApplyPrimaryTruckingCompany(viewModel.SelectedItem.BackingData as Company);
                await ProceedAfterPrimaryTruckingCompany();
            };

            await PushPageAsync(page);
        }

        /// <summary>
        /// The ticket starts with the driver's company as primary trucker, so choosing that same
        /// company keeps the configuration already chosen.
        /// </summary>
        private void ApplyPrimaryTruckingCompany(Company company)
        {
            // The configurations on offer depend on the trucking company, so a new company means
            // the configuration is chosen again.
            if (currentTicket.PrimaryTruckingCompanyId != company.CompanyId)
            {
                SetConfiguration(null);
            }

            currentTicket.PrimaryTruckingCompanyId = company.CompanyId;
        }

        /// <summary>
        /// Single continuation point, so both the list page and the automatic choice reach the
        /// configuration step the same way.
        /// </summary>
        private async Task ProceedAfterPrimaryTruckingCompany()
        {
            await DecideOnConfiguration();
        }

        #endregion

        #region Configuration

        /// <summary>
        /// Configurations of the source well's producer and of the primary trucking company; a
        /// configuration that names no producer or no trucking company fits any.
        /// </summary>
        private IReadOnlyCollection<ExpenseTicketConfiguration> GetEligibleConfigurations()
        {
            var finder = Container.Get<IFinder>();
            // When the well is not found, producerId is null, and only configurations that name no
            // producer remain.
            var producerId = finder.GetWellByKey(currentTicket.SourceWellId)?.CompanyId;
            return finder.GetAllExpenseTicketConfigurations()
                .Where(item => (item.ProducerId == null || item.ProducerId == producerId)
                            && (item.TruckingCompanyId == null || item.TruckingCompanyId == currentTicket.PrimaryTruckingCompanyId))
                .OrderBy(item => item.Name)
                .ToArray();
        }

        private async Task DecideOnConfiguration()
        {
            var eligibleConfigurations = GetEligibleConfigurations();

            // A split load proposes its parent's configuration, and a single eligible one is
            // proposed as well; the driver agrees or picks from the list.
            var parentConfigurationId = GetParentWaterTicketFromReference()?.ExpenseTicketConfigurationId;
            // Without a parent, nothing matches. A parent configuration that is no longer eligible
            // is not proposed either, and the single-configuration rule applies instead.
            var proposedConfiguration = eligibleConfigurations.FirstOrDefault(item => item.ExpenseTicketConfigurationId == parentConfigurationId);
            // For example, with two eligible configurations and no parent, nothing is proposed and
            // the list is shown; with one, it is proposed.
            if (proposedConfiguration == null && eligibleConfigurations.Count == 1)
            {
                proposedConfiguration = eligibleConfigurations.First();
            }

            if (proposedConfiguration != null)
            {
                await GoToConfigurationAgreeDisagreePage(proposedConfiguration, eligibleConfigurations);
            }
            else if (eligibleConfigurations.Any())
            {
                await GoToConfigurationListPage(eligibleConfigurations);
            }
            else
            {
                // The ticket cannot go on without a configuration; the driver stays on the lease
                // page and can pick another tank.
                await Popup.ShowMessage("No water ticket configuration is set up for this well and trucking company.");
            }
        }

        private async Task GoToConfigurationAgreeDisagreePage(ExpenseTicketConfiguration proposedConfiguration, IReadOnlyCollection<ExpenseTicketConfiguration> eligibleConfigurations)
        {
            var viewModel = new ConfigurationAgreeDisagreeViewModel
            {
                ConfigurationId = proposedConfiguration.ExpenseTicketConfigurationId
            };
            var page = new ConfigurationAgreeDisagreePage
            {
                Title = TicketTypeTitleText,
                BindingContext = viewModel
            };
            page.AgreeClicked += () => HandleConfigurationSelected(proposedConfiguration);
            // Disagreeing opens the full eligible list, the proposed configuration included.
            page.DisagreeClicked += () => GoToConfigurationListPage(eligibleConfigurations);

            await PushPageAsync(page);
        }

        private async Task GoToConfigurationListPage(IReadOnlyCollection<ExpenseTicketConfiguration> eligibleConfigurations)
        {
            var viewModel = new FilterableListSelectionViewModel<ExpenseTicketConfigurationListViewModel>();
            viewModel.FilterPredicate = item => item.Title?.ToLowerInvariant().Contains(viewModel.FilterText.ToLowerInvariant()) ?? false;
            foreach (var configuration in eligibleConfigurations)
            {
                var item = new ExpenseTicketConfigurationListViewModel();
                item.SetFrom(configuration, true);
                viewModel.Add(item);
            }

            var page = new ConfigurationListPage
            {
                BindingContext = viewModel
            };
            // The list item's BackingData is the configuration itself, so it goes straight to
            // HandleConfigurationSelected.
            page.ItemSelected += async (not, used) => await HandleConfigurationSelected(viewModel.SelectedItem.BackingData);

            await PushPageAsync(page);
        }

        private async Task HandleConfigurationSelected(ExpenseTicketConfiguration configuration)
        {
            SetConfiguration(configuration);
            await DecideOnAfeLoe();
        }

        /// <summary>
        /// Keeps the field, the shared helper and the ticket's id in step. A null configuration
        /// stores id 0 on the ticket.
        /// </summary>
        private void SetConfiguration(ExpenseTicketConfiguration configuration)
        {
            currentConfiguration = configuration;
            FlowHelperUtilities.CurrentConfiguration = configuration;
            currentTicket.ExpenseTicketConfigurationId = configuration?.ExpenseTicketConfigurationId ?? 0;
        }

        #endregion

        #region AFE/LOE

        private async Task DecideOnAfeLoe()
        {
            // Reads the configuration without a null check, so this step relies on
            // HandleConfigurationSelected having run.
            if (currentConfiguration.AfeLoeNumberFlags.IsAvailable())
            {
                await GoToAfeLoePage();
            }
            else
            {
                // Without the page only a load request can supply the value; an empty one does not
                // overwrite the ticket's.
                if (LoadRequest?.AfeLoe.IsNullOrEmpty() == false)
                {
                    currentTicket.AfeLoe = LoadRequest.AfeLoe;
                }

                await ProceedAfterAfeLoe();
            }
        }

        private async Task GoToAfeLoePage(bool animated = true)
        {
            // The value entered before comes back first, then the load request's, then the one
            // the source tank carries.
            var viewModel = new AfeLoeEntryViewModel
            {
                IsValueRequired = currentConfiguration?.AfeLoeNumberFlags.IsRequired() == true,
                Value = currentTicket.AfeLoe ?? LoadRequest?.AfeLoe ?? Container.Get<IFinder>().GetTankByKey(currentTicket.SourceTankId)?.AfeLoe,
            };
            var page = new AfeLoePage
            {
                BindingContext = viewModel
            };
            page.NextClicked += () => HandleAfeLoeNext(viewModel);

            await PushPageAsync(page, animated);
        }

        private async Task HandleAfeLoeNext(AfeLoeEntryViewModel viewModel)
        {
            // Whitespace-only input is stored as null, so the print table's AFE/LOE row is left
            // out.
            currentTicket.AfeLoe = viewModel.Value.IsNullOrWhiteSpace() ? null : viewModel.Value;
            await ProceedAfterAfeLoe();
        }

        private async Task ProceedAfterAfeLoe()
        {
            await DecideOnProductType();
        }

        #endregion

        #region Product type and hazmat class

        private async Task DecideOnProductType()
        {
            if (currentConfiguration.ProductTypeFlags.IsAvailable())
            {
                await GoToProductTypePage();
            }
            else
            {
                // Without the page the configuration's default applies, else the load request's.
                await HandleProductTypeSelected(currentConfiguration.ProductTypeIdDefault ?? LoadRequest?.ProductTypeId);
            }
        }

        private async Task GoToProductTypePage()
        {
            var viewModel = new ProductTypeListViewModel
            {
                LoadRequest = LoadRequest
            };
            viewModel.FilterPredicate = item => item.Description?.ToLowerInvariant().Contains(viewModel.FilterText.ToLowerInvariant()) ?? false;
            // Only product types marked selectable on creation are listed. The label is the
            // localised string when there is a string id, else the stored description.
            foreach (var productType in Container.Get<IFinder>().GetAllProductTypes().Where(item => item.IsSelectableOnTicketCreation))
            {
                viewModel.Add(new ProductTypeViewModel
                {
                    ProductTypeId = productType.ProductTypeId,
                    Description = productType.StringId.IsNullOrEmpty() ? productType.Description : Strings.Get(productType.StringId)
                });
            }

            var page = new ProductTypeListPage
            {
                BindingContext = viewModel
            };
            page.ItemSelected += async (not, used) => await HandleProductTypeSelected(viewModel.SelectedItem.ProductTypeId);
            page.UseLoadRequestOption += () => HandleProductTypeSelected(LoadRequest.ProductTypeId);

            await PushPageAsync(page);
        }

        private async Task HandleProductTypeSelected(int? productTypeId)
        {
            // Stored first, because TicketProductType below reads the new id.
            currentTicket.ProductTypeId = productTypeId;

            // Grindout values are kept only for a product that has a grindout.
            if (TicketProductType?.HasGrindoutOnWaterTicket() != true)
            {
                currentTicket.ValidTank = null;
            }

            await DecideOnHazmatClass();
        }

        private async Task DecideOnHazmatClass()
        {
            if (TicketProductType?.RequiresMaterialSelection == true)
            {
                await GoToHazmatClassPage();
            }
            else
            {
                // A material picked for an earlier product type is removed, so the ticket never
                // keeps a hazmat class its product does not ask for.
                currentTicket.MaterialId = null;
                await ProceedAfterProductType();
            }
        }

        private async Task GoToHazmatClassPage()
        {
            var page = new ListViewPage<TwoTextCell, MaterialListViewModel>();
            page.Title = TicketTypeTitleText;
            page.ViewModel.SubtitleText = Strings.Get("T_SelectHazmat_Hazmat");
            // Only active materials that can be hauled on an expense ticket are listed, in their
            // configured order.
            var materials = Container.Get<IFinder>().GetAllMaterials()
                .Where(item => item.IsActive && item.CanBeHauledOnExpenseTicket)
                .OrderBy(item => item.Ordering);
            foreach (var material in materials)
            {
                page.ViewModel.Add(new MaterialListViewModel { BackingData = material });
            }

            page.ItemSelected += async (not, used) =>
            {
                currentTicket.MaterialId = page.ViewModel.SelectedItem.BackingData.MaterialId;
                await ProceedAfterProductType();
            };

            await PushPageAsync(page);
        }

        private async Task ProceedAfterProductType()
        {
            await DecideOnTruckAndTrailerNumbers();
        }

        #endregion

        #region Truck and trailer

        private async Task DecideOnTruckAndTrailerNumbers()
        {
            // One page serves both numbers; each part shows only if its own flag makes it
            // available.
            var showTruck = currentConfiguration.TruckNumberFlags.IsAvailable();
            var showTrailer = currentConfiguration.TrailerNumberFlags.IsAvailable();
            if (showTruck || showTrailer)
            {
                await GoToTruckAndTrailerNumbersPage(showTruck, showTrailer);
            }
            else
            {
                // With neither number configured the ticket carries none.
                ApplyTruckAndTrailerNumbersViewModel(new TruckAndTrailerNumbersViewModel());
                await ProceedAfterTruckAndTrailerNumbers();
            }
        }

        private async Task GoToTruckAndTrailerNumbersPage(bool showTruck, bool showTrailer)
        {
            var viewModel = new TruckAndTrailerNumbersViewModel
            {
                ShowTruckUi = showTruck,
                ShowTrailerUi = showTrailer,
                IsTruckNumberRequired = currentConfiguration.TruckNumberFlags.IsRequired(),
                IsTrailerNumberRequired = currentConfiguration.TrailerNumberFlags.IsRequired(),
            };

            // The manual entry comes first, then the company's trucks.
            var manualTruck = new ManualTruck();
            var options = new List<object> { manualTruck };
            options.AddRange(Container.Get<IFinder>().GetAllTrucks().OrderBy(item => item.TruckNumber));
            viewModel.AvailableOptions = options;

            // What the ticket holds comes back (entered before, or copied from the parent of a
            // split load); otherwise the configuration's defaults.
            var truck = options.OfType<TruckModel>().FirstOrDefault(item => item.TruckId == currentTicket.TruckId);
            var truckNumber = currentTicket.TruckNumber ?? currentConfiguration.TruckNumberDefault;
            // A truck id that no longer matches a known truck falls through to manual entry with
            // the stored number. For example, a parent's removed truck shows as manual with the
            // parent's truck number.
            if (currentTicket.TruckId != null && truck != null)
            {
                viewModel.SelectedItem = truck;
            }
            else if (!truckNumber.IsNullOrEmpty())
            {
                viewModel.SelectedItem = manualTruck;
                viewModel.TruckNumber = truckNumber;
            }

            // A trailer number on the ticket wins over the configuration's default; a null number
            // takes the default.
            viewModel.TrailerNumber = currentTicket.TrailerNumber ?? currentConfiguration.TrailerNumberDefault;

            var page = new EnterTruckAndTrailerNumbersPage
            {
                BindingContext = viewModel
            };
            page.NextClicked += async (not, used) =>
            {
                ApplyTruckAndTrailerNumbersViewModel(viewModel);
                await ProceedAfterTruckAndTrailerNumbers();
            };

            await PushPageAsync(page);
        }

        #endregion

        #region Paper ticket number

        /// <summary>
        /// The ticket holds one paper ticket number; a blank entry removes it.
        /// </summary>
        private void ReplacePaperTicketNumber(PaperTicketNumberEditViewModel viewModel)
        {
            // Cleared first, so at most one number remains after an edit.
            currentTicket.PaperTicketNumbers.Clear();
            if (!viewModel.BarcodeEntryText.IsNullOrWhiteSpace())
            {
                currentTicket.PaperTicketNumbers.Add(new PaperTicketNumberModel { Number = viewModel.BarcodeEntryText });
            }
        }

        /// <summary>
        /// Answering no removes any number entered earlier.
        /// </summary>
        private async Task HandlePaperTicketNumberNo()
        {
            currentTicket.PaperTicketNumbers.Clear();
            await ProceedAfterPaperTicketNumber();
        }

        private async Task ProceedAfterPaperTicketNumber()
        {
            await DecideOnTimeEntry();
        }

        #endregion

        #region Time entry

        private async Task DecideOnTimeEntry()
        {
            // As with volume, the mode applies only when time measurement is configured; the
            // driver chooses when the configuration leaves it open.
            if (currentConfiguration.TimeMeasurementFlags == AvailableRequiredFlags.None)
            {
                // The mode is set to Neither and all time values are cleared, so nothing from an
                // earlier pass stays.
                currentTicket.TimeEntryMode = TimeEntryMode.Neither;
                ClearTimeEntry();
                await ProceedAfterTimeEntry();
            }
            else if (currentConfiguration.TimeMeasurementMode == TimeMeasurementMode.StartAndEndTimes)
            {
                await GoToStartAndEndTimesPage();
            }
            else if (currentConfiguration.TimeMeasurementMode == TimeMeasurementMode.HoursAndMinutes)
            {
                await GoToHoursAndMinutesPage();
            }
            else
            {
                // Any other mode is left to the driver, who picks start and end times or hours and
                // minutes.
                await GoToTimeEntryModePage();
            }
        }

        private async Task GoToTimeEntryModePage()
        {
            var page = new StartAndEndOrHoursAndMinutesPage();
            page.StartAndEndClicked += async (not, used) => await GoToStartAndEndTimesPage();
            page.HoursAndMinutesClicked += async (not, used) => await GoToHoursAndMinutesPage();

            await PushPageAsync(page);
        }

        private async Task GoToStartAndEndTimesPage()
        {
            // The page has no date button: the dates show as pickers from today, as on the seals pages.
            var viewModel = new EnterStartEndTimesViewModel
            {
                StartDateLocal = currentTicket.StartDateLocal ?? DateTime.Now.Date,
                StartTimeLocal = currentTicket.StartTimeLocal,
                EndDateLocal = currentTicket.EndDateLocal ?? DateTime.Now.Date,
                EndTimeLocal = currentTicket.EndTimeLocal,
            };
            var page = new EnterStartEndTimesPage
            {
                Title = Strings.Get("T_SelectTimeEntryMode_TimeEntry"),
                BindingContext = viewModel
            };
            page.NextClicked += () => HandleStartAndEndTimesNext(viewModel);

            await PushPageAsync(page);
        }

        private async Task HandleStartAndEndTimesNext(EnterStartEndTimesViewModel viewModel)
        {
            // Cleared first, so minutes from the other mode do not remain beside the times.
            ClearTimeEntry();
            currentTicket.TimeEntryMode = TimeEntryMode.StartAndEndTimes;
            currentTicket.StartDateLocal = viewModel.StartDateLocal;
            currentTicket.StartTimeLocal = viewModel.StartTimeLocal;
            currentTicket.EndDateLocal = viewModel.EndDateLocal;
            currentTicket.EndTimeLocal = viewModel.EndTimeLocal;
            await ProceedAfterTimeEntry();
        }

        private async Task GoToHoursAndMinutesPage()
        {
            var viewModel = new HourMinuteEntryViewModel
            {
                TotalMinutes = currentTicket.EnteredMinutes
            };
            var page = new TimeEntryPage
            {
                Title = Strings.Get("T_SelectTimeEntryMode_TimeEntry"),
                BindingContext = viewModel
            };
            page.NextClicked += async (not, used) => await HandleHoursAndMinutesNext(viewModel);

            await PushPageAsync(page);
        }

        private async Task HandleHoursAndMinutesNext(HourMinuteEntryViewModel viewModel)
        {
            // Cleared first, so start and end times from the other mode do not remain beside the
            // minutes.
            ClearTimeEntry();
            currentTicket.TimeEntryMode = TimeEntryMode.HoursAndMinutes;
            currentTicket.EnteredMinutes = viewModel.TotalMinutes;
            await ProceedAfterTimeEntry();
        }

        /// <summary>
        /// A ticket holds either start and end times or a number of minutes, never both.
        /// </summary>
        private void ClearTimeEntry()
        {
            currentTicket.StartDateLocal = null;
            currentTicket.StartTimeLocal = null;
            currentTicket.EndDateLocal = null;
            currentTicket.EndTimeLocal = null;
            currentTicket.EnteredMinutes = null;
        }

        private async Task ProceedAfterTimeEntry()
        {
            await GoToReviewPage();
        }

        #endregion

        #region Review and PIN

        /// <summary>
        /// The review shows the ticket as it will be saved, with its images; nothing is edited on
        /// it, Next goes on to the PIN.
        /// </summary>
        private async Task GoToReviewPage()
        {
            var viewModel = new WaterTicketDetailsPageViewModel
            {
                ShowNextButton = true,
                CanEditCurrentTicketImages = true,
            };
            // The review shows one table, the current ticket without its delivery tickets, so the
            // index is 0.
            viewModel.TablesInSplit.Add(GetTableForCurrentTicket());
            viewModel.CurrentTableIndex = 0;
            RefreshTicketImages(viewModel);

            var page = new WaterTicketDetailsPage(new List<string>())
            {
                Title = TicketTypeTitleText,
                BindingContext = viewModel
            };
            page.AddImageClicked += () => GoToAddImage(viewModel);
            // The handler must return a Task, so after removing the image and refreshing the list
            // it returns a completed one.
            page.XButtonClicked += image =>
            {
                currentTicket.AssociatedImages.Remove(image);
                RefreshTicketImages(viewModel);
                return Task.CompletedTask;
            };
            page.NextClicked += GoToPinPage;

            await PushPageAsync(page);
        }

        private async Task GoToAddImage(WaterTicketDetailsPageViewModel viewModel)
        {
            var flow = new CameraFlow(currentTicket);
            // The images are refreshed after the camera flow, so a new photo shows on the review.
            flow.AfterFlowFinished = () => RefreshTicketImages(viewModel);
            await flow.StartFlow();
        }

        private void RefreshTicketImages(WaterTicketDetailsPageViewModel viewModel)
        {
            // Rebuilt from the ticket's list each time, so the page always mirrors the ticket.
            viewModel.TicketImages.Clear();
            foreach (var image in currentTicket.AssociatedImages)
            {
                viewModel.TicketImages.Add(image);
            }
        }

        private SelveVia.Printing.Table GetTableForCurrentTicket()
        {
            // No voided ticket is given, so no value shows an arrow, and neither the copy note nor
            // the comments block is added.
            var parameters = new WaterTicketTablePrintBuilder.GetTableParameters
            {
                IncludeAdditionalCommentsBlock = false,
                IncludeCopyInfoAtTop = false,
                VoidedTicket = null,
                DeliveryTicketDisplayMode = IxleRia.Printing.DisplayMode.Inline
            };

            // The parent is resolved again, so the Split From row reflects the current data.
            return WaterTicketTablePrintBuilder.GetWaterTicketTable(parameters, currentTicket, GetParentWaterTicketFromReference());
        }

        private async Task GoToPinPage()
        {
            var flow = new SubmissionCredentialsEntryFlowBase
            {
                TicketType = Strings.Get("T_WaterTicket_Submission"),
                PageTitle = TicketTypeTitleText,
            };
            // Only a successful PIN entry goes on to the submission page.
            flow.SuccessfulCredentialsEntered = GoToSubmissionPage;

            await flow.StartFlow();
        }

        #endregion

        #region Saving and sending

        /// <summary>
        /// Names of the assets as they are now, so the ticket still reads correctly after a sync
        /// drops or renames them.
        /// </summary>
        private void CreateAssetSnapShotForCurrentTicket()
        {
            // The names are read from the synced data at this moment; later lookups on the ticket
            // prefer them.
            var finder = Container.Get<IFinder>();
            var user = Container.Get<IPinLoginManager>().User;
            var well = finder.GetWellByKey(currentTicket.SourceWellId);
            var county = finder.GetCountyByKey(well?.CountyId);
            var tank = finder.GetTankByKey(currentTicket.SourceTankId);
            var destinationTank = finder.GetTankByKey(currentTicket.DestinationTankId);
            var deliveryLocation = finder.GetWaterTicketDeliveryLocation(currentTicket.DeliveryLocationNumber);

            currentTicket.AssetSnapShot = new AssetNameSnapshot
            {
                PrimaryTruckingCompanyName = finder.GetCompanyByKey(currentTicket.PrimaryTruckingCompanyId)?.CompanyName,
                ProducerCompanyName = finder.GetCompanyByKey(well?.CompanyId)?.CompanyName,
                CreatorCompanyName = finder.GetCompanyByKey(currentTicket.CreatorCompanyId)?.CompanyName,
                TruckDriverName = $"{user.DriverFirstName} {user.DriverLastName}",
                TruckingCoTruckNumber = currentTicket.TruckNumber,
                TruckingCoTrailerNumber = currentTicket.TrailerNumber,
                MaterialDesc = finder.GetMaterialByKey(currentTicket.MaterialId)?.MaterialDesc,
                SourceFieldName = finder.GetFieldByKey(well?.FieldId)?.FieldName,
                SourceLeasePadName = well?.Name,
                SourceLeasePadFederalTribalNumber = well?.COC,
                SourceLeasePadLegalDescription = well == null ? null : $"{well.Quadrants} {well.Section} {well.Township} {well.Range}",
                SourceLeasePadCountyName = county?.CountyName,
                SourceLeasePadStateAbbreviation = finder.GetStateByKey(county?.StateId)?.StateAbbreviation,
                SourceTankProducerTankNumber = tank?.ProducerId,
                SourceTankCapacityDescription = finder.GetTankTypeByKey(tank?.TankTypeId)?.TankDescription,
                SourceTankIncrementDenominator = tank?.IncrementDenominator,
                DestinationTankProducerTankNumber = destinationTank?.ProducerId,
                DestinationTankCapacityDescription = finder.GetTankTypeByKey(destinationTank?.TankTypeId)?.TankDescription,
                DestinationLeasePadName = finder.GetWellByKey(destinationTank?.WellId)?.Name,
                DestinationFacilityOperator = deliveryLocation?.FacilityOperator,
                DestinationFacilityName = deliveryLocation?.FacilityName,
            };
        }

        /// <summary>
        /// The ticket keeps the number of the load request it was made for, so that document is
        /// still named on the ticket after it leaves the synced data.
        /// </summary>
        private void CacheAssociatedDocuments()
        {
            // With no load request, the ticket's number stays as it is.
            if (LoadRequest != null)
            {
                currentTicket.SelveViaLoadRequestNumber = LoadRequest.SelveViaLoadRequestNumber;
            }
        }

        /// <summary>
        /// Saves the ticket with the driver's data: a split load under its parent, any other
        /// ticket at the top level. A failed save is shown to the driver.
        /// </summary>
        private async Task<GeneralResponse> AddAndSaveNewTicket()
        {
            // Stamps the save time and copies the recorded events into a new list, so later timer
            // changes do not alter what was saved.
            TimerViewModel.AddOrUpdate(TimedEventType.SaveTime);
            currentTicket.TicketSaveTimeUtcTicks = DateTime.UtcNow.Ticks;
            currentTicket.RecordedTimedEvents = TimerViewModel.RecordedTimes.ToList();

            var localData = Container.Get<LocalDataWater>();
            var parentTicket = GetParentWaterTicketFromReference();
            // A split load is added to its parent's children, any other ticket to the top level;
            // either way, SaveUserCreatedData persists it.
            if (parentTicket != null)
            {
                parentTicket.Children.Add(currentTicket);
            }
            else
            {
                localData.AddWaterTicket(currentTicket);
            }

            var response = await localData.SaveUserCreatedData();
            if (!response.Succeeded)
            {
                // A failed save is shown to the driver and still returned, so the caller can stop.
                await Popup.ShowMessage(response.Message);
            }

            return response;
        }

        /// <summary>
        /// The sending entry of a ticket on the submission page. A ticket sent before shows as
        /// completed; otherwise it is sent with its parent's key and saved once it went out.
        /// </summary>
        private WaterTicketSubmissionViewModel CreateImageListFromWaterTicket(WaterTicketModel waterTicket, WaterTicketModel parentTicket = null)
        {
            var viewModel = new WaterTicketSubmissionViewModel
            {
                WaterTicket = waterTicket,
                Status = waterTicket.IsSent ? DocumentSubmissionStatus.Completed : DocumentSubmissionStatus.NotStarted,
            };
            viewModel.SendingFunc = async () =>
            {
                // Sent with no cancellation. Local data is saved only after success, so a ticket
                // that went out keeps its sent state on disk.
                var response = await Container.Get<TicketSenderWater>().SendTicketAsync(waterTicket, parentTicket, CancellationToken.None);
                if (response.Succeeded)
                {
                    await Container.Get<LocalDataWater>().SaveUserCreatedData();
                }

                return response;
            };

            return viewModel;
        }

        private WaterTicketModel GetParentWaterTicketFromReference()
        {
            if (parentTicketReference == null)
            {
                return null;
            }

            // Searches all water tickets on each call and returns null when the parent no longer
            // exists.
            return Container.Get<IFinder>().GetAllWaterTickets().FirstOrDefault(item => parentTicketReference.Matches(item));
        }

        /// <summary>
        /// The submission page marks images sent in memory only, so the driver's data is saved
        /// before the flow's pages close.
        /// </summary>
        protected override async Task ExitFlow()
        {
            // Saved before base.ExitFlow, so the in-memory changes are persisted before the pages
            // close.
            await Container.Get<LocalDataWater>().SaveUserCreatedData();
            await base.ExitFlow();
        }

        #endregion

        #region After sending

        private async Task ShowAfterSendTicketDetails()
        {
            // After sending, the page allows printing and viewing images but not editing them.
            var viewModel = new WaterTicketDetailsPageViewModel
            {
                IsSent = currentTicket.IsSent,
                CanPrint = true,
                CanViewLoadingTicketImages = true,
            };
            viewModel.TablesInSplit.Add(GetTableForCurrentTicket());
            viewModel.CurrentTableIndex = 0;
            RefreshTicketImages(viewModel);

            var page = new WaterTicketDetailsPage(new List<string>())
            {
                Title = Strings.Get("T_TicketDetailsTitle_ViewTickets"),
                BindingContext = viewModel
            };
            page.PrintClicked += HandlePrintTicketClicked;

            await PushPageAsync(page);
        }

        private async Task HandlePrintTicketClicked()
        {
            // The parent is passed so the printed copy can show the Split From row.
            await new PrintWaterTicketFlow(currentTicket, GetParentWaterTicketFromReference()).StartFlow();
        }

        private async Task HandleAddDeliveryTicketClicked()
        {
            // The delivery flow receives a reference built from the current ticket rather than the
            // ticket object.
            var reference = new TicketReference();
            reference.SetFrom(currentTicket);
            await new WaterDeliveryTicketFlow(reference).StartFlow();
        }

        private async Task HandleAddDeliveryComment(WaterTicketSubmissionPageViewModel viewModel)
        {
            var flow = new DeliveryCommentFlowWater(currentTicket);
            // The flag is updated when the comment flow ends, so the page knows a comment now
            // exists.
            flow.AfterFlowFinished = () => viewModel.AlreadyHasDeliveryComments = currentTicket.DeliveryComments.Any();
            await flow.StartFlow();
        }

        #endregion

        #region Heights outside the combined flow

        private EditHeightColorCutFlow CreateEditHeightColorCutFlow()
        {
            return new EditHeightColorCutFlow
            {
                HaulingWaterOrOil = TicketProductType?.HasGrindoutOnWaterTicket() ?? false ? WaterOrOil.Water : WaterOrOil.Oil,
                LoadingOrDelivering = LoadingOrDelivering.Loading,
                LoadRequest = LoadRequest,
                IsClosingColorCutRequired = currentConfiguration?.ClosingColorCutFlags.IsRequired() == true,
                TimerViewModel = TimerViewModel,
            };
        }

        /// <summary>
        /// Pops the top page; the root page stays.
        /// </summary>
        private async Task TryPopAsync()
        {
            var navigation = Container.Get<INavigation>();
            // Pops only while more than the root page is on the stack, e.g. a stack of one page is
            // left alone.
            if (navigation.NavigationStack.Count > 1)
            {
                await navigation.PopAsync(false);
            }
        }

        #endregion
    }
}
