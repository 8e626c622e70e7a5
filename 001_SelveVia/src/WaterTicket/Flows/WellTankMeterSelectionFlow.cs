/*
 * Walks the user through choosing a well and then either a tank or a meter, optionally shows a
 * lease information page, and finally raises FlowEnded. StartFlow stores the start location, the
 * load-assignment flag and the measurement method, then DecideOnWellTankSelectionPage picks one of
 * three routes: straight to the lease step, straight to the meter list of an already chosen well,
 * or to a selection page offering by-tank, by-well, by-meter, nearby-well and barcode paths. Every
 * list of wells, tanks and meters is narrowed through GetAvailableWells, which filters by trucking
 * company and sharing relationship, by parent ticket, by producer and by measurement method.
 * Handlers write WellsViewModel.SelectedWell, SelectedTank and SelectedMeter, and later steps read
 * them, so callers set the filter properties (or call SetFrom) before StartFlow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelveVia;
using SelveVia.ErrorHandling;
using SelveVia.Flows;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.Models.Enums;
using SelveVia.Pages;
using SelveVia.Popups;
using SelveVia.Shared;
using SelveVia.ViewModels;
using IxleRia.ViewModels;
using WaterTicket.Pages;
using WaterTicket.ViewModels;
using Xamarin.Forms;

namespace WaterTicket.Flows
{
    /// <summary>
    /// Pages are pushed with FlowBase.PushPageAsync and removed together through PopAllFlowPages,
    /// which calls FlowBase.ExitFlow.
    /// </summary>
    public class WellTankMeterSelectionFlow : FlowBase
    {
        /// <summary>
        /// Set only by the second constructor. When non-null, the by-tank and by-meter buttons list
        /// only this well's tanks or meters instead of every available one, and the barcode page
        /// starts with this well as SelectedWell.
        /// </summary>
        private readonly Well alreadyChosenWell;
        /// <summary>
        /// Set by StartFlow and read only by filterWellsTanksByTruckCompanyId.
        /// </summary>
        private bool startingFromLoadAssignment;
        /// <summary>
        /// Only LeaseInfoPage changes behaviour: it skips every selection page and goes straight to
        /// the lease step.
        /// </summary>
        private WellTankMeterSelectionStartLocation startLocation;
        /// <summary>
        /// LeaseMeter switches the flow to meters. TruckMeter and ManualGauging use tanks.
        /// StartFlow defaults this to ManualGauging.
        /// </summary>
        private IxleRiaMeasurementMethod ixleRiaMeasurementMethod;

        /// <summary>
        /// Used when TruckingCompanyId is not set: wells, tanks and meters are then limited to the
        /// company that owns the parent ticket's well. If the reference resolves to no ticket, the
        /// well and tank lookups throw.
        /// </summary>
        public TicketReference ParentTicketReference { get; set; }

        /// <summary>
        /// When false, choosing a tank or meter raises FlowEnded directly and no lease page is
        /// pushed.
        /// </summary>
        public bool ShouldShowLeaseInformationPage { get; set; } = true;

        /// <summary>
        /// When true, RefreshLatLong runs on the lease page after it has been pushed.
        /// </summary>
        public bool ShouldShowUserLatLong { get; set; } = true;

        /// <summary>
        /// Copied onto the lease page's view model as its next button text.
        /// </summary>
        public string LeaseInfoNextButtonText { get; set; } =
            Strings.Get("T_NextStart_LeaseInfoPage");

        /// <summary>
        /// Holds SelectedWell for every step. It is replaced by SetFrom,
        /// DecideOnWellTankSelectionPage and GoToTankWellMeterSelectPage. The handlers dereference
        /// it without a check, so it must already exist before any selection handler runs.
        /// </summary>
        public WellsViewModel WellsViewModel { get; set; }

        public Tank SelectedTank { get; set; }

        /// <summary>
        /// When false, GetAllTanks drops every tank whose IsWater is true.
        /// </summary>
        public bool CanSelectWaterTanks { get; set; } = true;

        public Meter SelectedMeter { get; set; }

        /// <summary>
        /// When set, GetAvailableWells takes its trucking branch before any parent-ticket logic. It
        /// is also passed to the selection page's view model.
        /// </summary>
        public int? TruckingCompanyId { get; set; }

        /// <summary>
        /// When set, wells, tanks and listed meters are limited to this company. SetFrom fills it
        /// from the load request's well.
        /// </summary>
        public int? ProducerCompanyId { get; set; }

        /// <summary>
        /// Compared against FirstPurchasingMarketerCompanyId in the SharedByMarketer branch. A null
        /// value here matches accesses whose marketer is also null.
        /// </summary>
        public int? MarketingCompanyId { get; set; }

        /// <summary>
        /// True only when StartFlow was called with startingFromLoadAssignment and a trucking
        /// company id is set.
        /// </summary>
        private bool filterWellsTanksByTruckCompanyId => startingFromLoadAssignment && TruckingCompanyId.HasValue;

        /// <summary>
        /// Chooses the branch GetAvailableWells uses when TruckingCompanyId is set.
        /// </summary>
        public SharingRelationships SharingRequirement { get; set; }

        /// <summary>
        /// Shown above the full well list only.
        /// </summary>
        public string WellFilteringMessage { get; set; }

        /// <summary>
        /// Shown above the full tank list only. The single-well tank list has no top message.
        /// </summary>
        public string TankFilteringMessage { get; set; }

        /// <summary>
        /// When non-null, select-by-well is disabled on the selection page, and the lease page
        /// offers barcode verification outside LeaseMeter mode.
        /// </summary>
        public LoadRequestModel AssociatedLoadRequest { get; set; }

        /// <summary>
        /// Raised as the last step of the flow. If nothing subscribes, the flow just stops, with
        /// its pages still on the stack.
        /// </summary>
        public event Func<Task> FlowEnded;

        /// <summary>
        /// Optional extra check on a scanned tank. A response with Succeeded false shows its
        /// Message and keeps the user on the barcode page.
        /// </summary>
        public Func<Tank, GeneralResponse> BarcodeValidationFunc { get; set; }

        public WellTankMeterSelectionFlow()
            : base(true)
        {
        }

        /// <summary>
        /// A well chosen here limits the later tank or meter lists to that well (see
        /// alreadyChosenWell).
        /// </summary>
        public WellTankMeterSelectionFlow(Well alreadyChosenWell)
            : base(true)
        {
            this.alreadyChosenWell = alreadyChosenWell;
        }

        /// <summary>
        /// The arguments are stored in fields before dispatching because every later page and
        /// handler reads them from there, not from parameters.
        /// </summary>
        public async Task StartFlow(
            WellTankMeterSelectionStartLocation startLocation,
            bool startingFromLoadAssignment = false,
            IxleRiaMeasurementMethod ixleRiaMeasurementMethod = IxleRiaMeasurementMethod.ManualGauging)
        {
            this.startLocation = startLocation;
            this.startingFromLoadAssignment = startingFromLoadAssignment;
            this.ixleRiaMeasurementMethod = ixleRiaMeasurementMethod;
            await DecideOnWellTankSelectionPage();
        }

        /// <summary>
        /// Needed if say you start from load assignment, to setup the flow with values
        /// that you may already know
        /// </summary>
        public void SetFrom(LoadRequestModel loadRequest)
        {
            // Looks up the well and tank by the load request's keys. ProducerCompanyId is null if
            // the well key finds nothing. Unless the flow starts at LeaseInfoPage, StartFlow
            // replaces WellsViewModel, and the selection page also clears SelectedTank. Only
            // ProducerCompanyId and MarketingCompanyId then survive from this call.
            IFinder finder = Container.Get<IFinder>();

            this.WellsViewModel = new WellsViewModel
                                  {
                                      SelectedWell = finder.GetWellByKey(loadRequest.WellId)
                                  };

            this.SelectedTank = finder.GetTankByKey(loadRequest.TankId);

            this.ProducerCompanyId = this.WellsViewModel.SelectedWell?.CompanyId;
            this.MarketingCompanyId = loadRequest.MarketingCompanyId;
        }

        /// <summary>
        /// Example: a start location other than LeaseInfoPage in LeaseMeter mode with a chosen well
        /// goes to that well's meters. The same start in ManualGauging mode goes to the selection
        /// page. A LeaseInfoPage start skips selection entirely.
        /// </summary>
        private async Task DecideOnWellTankSelectionPage()
        {
            if (this.startLocation != WellTankMeterSelectionStartLocation.LeaseInfoPage)
            {
                // The meter list reads WellsViewModel.SelectedWell, so a fresh view model holding
                // the chosen well is set before it is shown.
                if (this.alreadyChosenWell != null && this.ixleRiaMeasurementMethod == IxleRiaMeasurementMethod.LeaseMeter)
                {
                    this.WellsViewModel = new WellsViewModel();
                    this.WellsViewModel.SelectedWell = this.alreadyChosenWell;
                    await this.GoToFilteredMeterPage();
                }
                else
                {
                    await this.GoToTankWellMeterSelectPage();
                }
            }
            else
            {
                // Relies on WellsViewModel and SelectedTank or SelectedMeter having been filled
                // beforehand, for example by SetFrom.
                await this.ProceedAfterWellTankSelection();
            }
        }

        /// <summary>
        /// Resets any earlier selection so stale tank and well values cannot leak into this pass.
        /// SelectedWell becomes alreadyChosenWell, which may be null.
        /// </summary>
        private async Task GoToTankWellMeterSelectPage()
        {
            this.WellsViewModel = new WellsViewModel();
            this.SelectedTank = null;
            this.WellsViewModel.SelectedWell = this.alreadyChosenWell;

            // Carries the trucking company, required producer and measurement method to the page.
            // Select-by-well is allowed only when no load request is attached.
            ManualEntryViewModel viewModel = new ManualEntryViewModel()
            {
                TruckingCompanyId = this.TruckingCompanyId,
                RequiredProducer = this.ProducerCompanyId,
                IxleRiaMeasurementMethod = this.ixleRiaMeasurementMethod,
                IsUserAbleToSelectByWell = this.AssociatedLoadRequest == null
            };

            WellTankMeterBarcodeSelectionPage selectionPage = new WellTankMeterBarcodeSelectionPage();

            // Without a chosen well this lists every available tank. With one, only that well's
            // tanks are listed.
            selectionPage.SelectByTankClicked += async () =>
            {
                if (this.alreadyChosenWell == null)
                {
                    await this.HandleSelectByTankClicked();
                }
                else
                {
                    await this.GoToFilteredTankPage();
                }
            };

            selectionPage.SelectByWellClicked += () => this.HandleSelectByWellClicked();

            // A nearby well is handled exactly like a well picked from the full list, through its
            // BackingData.
            selectionPage.NearbyWellSelected += () => this.HandleSelectNearbyWellClicked(viewModel);

            // Same split as by-tank: all available meters, or only the chosen well's meters.
            selectionPage.SelectByMeterClicked += async () =>
            {
                if (this.alreadyChosenWell == null)
                {
                    await this.HandleSelectByMeterClicked();
                }
                else
                {
                    await GoToFilteredMeterPage();
                }
            };

            // The barcode typed or scanned into the view model is checked when Next is pressed.
            selectionPage.BarcodeNextClicked += () => this.HandleBarcodeScanned(viewModel);

            selectionPage.BindingContext = viewModel;

            // Only the page title changes with the measurement method.
            if (this.ixleRiaMeasurementMethod == IxleRiaMeasurementMethod.LeaseMeter)
            {
                selectionPage.Title = Strings.Get("T_SelectWellMeter_WellSelectionList");
            }
            else
            {
                selectionPage.Title = Strings.Get("T_SelectWellTank_WellSelectionList");
            }

            await this.PushPageAsync(selectionPage, true);
        }

        private async Task HandleSelectByWellClicked()
        {
            await this.GoToAllWellPage();
        }

        /// <summary>
        /// The tank is looked up before the empty check. Checks run in order: empty barcode,
        /// unknown barcode, then BarcodeValidationFunc. The first failure shows a message and stops
        /// the flow here. Example: a known barcode whose validation returns Succeeded false shows
        /// that response's Message, and the flow stays on the page.
        /// </summary>
        private async Task HandleBarcodeScanned(ManualEntryViewModel viewModel)
        {
            Tank selectedTank = Container.Get<IFinder>().GetTankByBarcode(viewModel.TankBarcodeNumber);
            bool ticketTankMatches = true;

            // A blank or whitespace-only barcode is rejected even if the lookup happened to find a
            // tank.
            if (viewModel.TankBarcodeNumber.IsNullOrWhiteSpace())
            {
                await Popup.ShowMessage(Strings.Get("T_BarcodeCannotBeEmpty_BarcodeUi"));
                ticketTankMatches = false;
            }
            else if (selectedTank == null)
            {
                await Popup.ShowMessage(Strings.Get("T_CantFindScannedTank_BarcodeUi"));
                ticketTankMatches = false;
            }
            else if (this.BarcodeValidationFunc != null)
            {
                // Runs only when a tank was found, so the function never receives null.
                GeneralResponse errorResponse = this.BarcodeValidationFunc.Invoke(selectedTank);

                if (!errorResponse.Succeeded)
                {
                    await Popup.ShowMessage(errorResponse.Message);
                    ticketTankMatches = false;
                }
            }

            // On any failure the user stays on the selection page and can scan again.
            if (ticketTankMatches)
            {
                this.SelectedTank = selectedTank;

                // A well that was already chosen is kept only if the scanned tank belongs to it;
                // otherwise the well is taken from the scanned tank.
                if (this.WellsViewModel.SelectedWell == null || this.WellsViewModel.SelectedWell.WellId != selectedTank.WellId)
                {
                    this.WellsViewModel.SelectedWell = Container.Get<IFinder>().GetWellByKey(selectedTank.WellId);
                }

                // Goes straight to the lease step, which itself checks
                // ShouldShowLeaseInformationPage.
                await this.ProceedAfterWellTankSelection();
            }
        }

        /// <summary>
        /// Assumes the page set SelectedNearbyWell before raising the event.
        /// </summary>
        private async Task HandleSelectNearbyWellClicked(ManualEntryViewModel viewModel)
        {
            await this.HandleSelectedWell(viewModel.SelectedNearbyWell.BackingData);
        }

        #region Well Selection

        /// <summary>
        /// The page is pushed and its ItemSelected is wired before the well list is built. The list
        /// is then bound and the spinner hidden, so the page appears behind the spinner while the
        /// wells load.
        /// </summary>
        private async Task GoToAllWellPage()
        {
            SpinnerPopup spinner = await Popup.ShowSpinner(Strings.Get("T_GettingWells_WellSelectionList"));
            WellSelectionPage page = new WellSelectionPage
            {
                TopMessage = this.WellFilteringMessage,
                Title = Strings.Get("T_SelectWell_WellSelectionList")
            };
            page.ItemSelected += async (not, used) => await this.HandleSelectedWell(page.SelectedWell);
            await this.PushPageAsync(page, true);

            WellSelectionViewModel<WellListViewModel> viewModel = await this.CreateWellSelectionViewModel();
            page.BindingContext = viewModel;
            await Popup.HideSpinner(spinner);
        }

        /// <summary>
        /// Builds the list on a background task. Wells are sorted by Name. Each row's bottom-left
        /// text is the well's quadrants, section, township and range in parentheses. The Select is
        /// lazy, so the rows are created inside the foreach, after RefreshDataCache has run.
        /// </summary>
        private async Task<WellSelectionViewModel<WellListViewModel>> CreateWellSelectionViewModel()
        {
            WellSelectionViewModel<WellListViewModel> viewModel = new WellSelectionViewModel<WellListViewModel>();

            await Task.Run(() =>
            {
                IEnumerable<Well> unorderedWells = this.GetAvailableWells();
                IOrderedEnumerable<Well> orderedWells = unorderedWells?.OrderBy(item => item.Name);
                bool isMeterMode = this.ixleRiaMeasurementMethod == IxleRiaMeasurementMethod.LeaseMeter;
                IEnumerable<WellListViewModel> viewModels = orderedWells.Select(item =>
                {
                    WellListViewModel createdViewModel = new WellListViewModel(isMeterMode)
                                                         {
                                                             BackingData = item,
                                                             BottomLeftText = $"({item.Quadrants} {item.Section} {item.Township} {item.Range})"
                                                         };

                    return createdViewModel;
                });

                WellListViewModel.RefreshDataCache();

                foreach (WellListViewModel viewModelItem in viewModels)
                {
                    viewModel.Add(viewModelItem);
                }

                // Case-insensitive substring match on the row's top-left text. Example: filter
                // text "ab" matches "Abbott 2".
                viewModel.FilterPredicate =
                    wellListViewModel => wellListViewModel.TopLeftText.ToLowerInvariant()
                        .Contains(viewModel.FilterText.ToLowerInvariant());

                viewModel.RefreshPickerValues();
            });

            return viewModel;
        }

        /// <summary>
        /// Picks a source set, with trucking company first, then parent ticket, then all wells. It
        /// then keeps only the producer's wells, and finally keeps only wells that have a meter
        /// (LeaseMeter) or a tank (TruckMeter, ManualGauging). Example: trucking id 7 with
        /// SharedByProducer, producer 3 and ManualGauging yields wells shared to 7 with no
        /// marketer, owned by 3, that have at least one tank.
        /// </summary>
        private IReadOnlyCollection<Well> GetAvailableWells()
        {
            IReadOnlyCollection<Well> result = new List<Well>();
            IFinder finder = Container.Get<IFinder>();
            if (this.TruckingCompanyId.HasValue)
            {
                // Access rows where this trucking company is primary and no marketer is involved.
                // Their well ids are merged without duplicates.
                if (this.SharingRequirement == SharingRelationships.SharedByProducer)
                {
                    WellAccess[] wellAccesses = finder.GetAllWellAccess()
                                                      .Where(item => item.PrimaryTruckingCompanyId == this.TruckingCompanyId
                                                                  && item.FirstPurchasingMarketerCompanyId == null)
                                                      .ToArray();
                    HashSet<int> wellIds = wellAccesses.SelectMany(item => item.WellIds).Distinct().ToHashSet();
                    result = finder.GetAllWells().Where(item => wellIds.Contains(item.WellId)).ToArray();
                }
                else if (this.SharingRequirement == SharingRelationships.SharedByMarketer)
                {
                    // Here the trucking company may be either primary or hauling, and the marketer
                    // must equal MarketingCompanyId.
                    WellAccess[] wellAccesses = finder.GetAllWellAccess()
                                                      .Where(item => (item.PrimaryTruckingCompanyId == this.TruckingCompanyId
                                                                  || item.HaulingCompanyId == this.TruckingCompanyId)
                                                                  && item.FirstPurchasingMarketerCompanyId == this.MarketingCompanyId)
                                                      .ToArray();
                    HashSet<int> wellIds = wellAccesses.SelectMany(item => item.WellIds).Distinct().ToHashSet();
                    result = finder.GetAllWells().Where(item => wellIds.Contains(item.WellId) 
                                                        && (!this.ProducerCompanyId.HasValue
                                                            || item.CompanyId == this.ProducerCompanyId)).ToArray();
                }
                else
                {
                    // Any other sharing value uses the finder's shared-well lookup for this
                    // trucking company.
                    result = finder.GetSharedWellFromAnyCompanyToTrucking(this.TruckingCompanyId.Value);
                }
            }
            else if(this.ParentTicketReference != null)
            {
                // A matching water ticket takes precedence over a metered or IxleRia ticket.
                WaterTicketModel parentWaterTicket = this.GetParentWaterTicketFromReference();
                TicketBase parentValueTicket = this.GetParentTicketBaseFromReference();

                if (parentWaterTicket != null)
                {
                    Well parentTicketWell = finder.GetWellByKey(parentWaterTicket.SourceWellId);
                    result = finder.GetAllWells().Where(well => well.CompanyId == parentTicketWell.CompanyId).ToArray();
                }
                else if (parentValueTicket != null)
                {
                    // TankId is checked before MeterId. If neither is positive, the result stays
                    // an empty list.
                    if(parentValueTicket.TankId > 0)
                    {
                        Tank parentTicketTank = finder.GetTankByKey(parentValueTicket.TankId);
                        Well parentTicketWell = finder.GetWellByKey(parentTicketTank?.WellId);
                        result = finder.GetAllWells().Where(item => item.CompanyId == parentTicketWell?.CompanyId).ToArray();
                    }
                    else if (parentValueTicket.MeterId > 0)
                    {
                        Meter parentTicketMeter = finder.GetMeterByKey(parentValueTicket.MeterId);
                        Well parentTicketWell = finder.GetWellByKey(parentTicketMeter.WellId);
                        result = finder.GetAllWells().Where(item => item.CompanyId == parentTicketWell?.CompanyId).ToArray();
                    }
                }
                else
                {
                    // For MeteredTicket and IxleRia references, the ticket lookup uses First,
                    // which already throws when nothing matches. So this line is reached for other
                    // ticket types.
                    throw new Exception("Could not find parent ticket from parent ticket reference in WellTankMeterSelectionFlow:GoToAllWellPage");
                }
            }
            else
            {
                result = finder.GetAllWells();
            }

            // Applied after every source branch, so a set producer always narrows the list.
            if (this.ProducerCompanyId != null)
            {
                result = result
                         .Where(item => item.CompanyId == this.ProducerCompanyId)
                         .ToArray();
            }

            // Any other measurement method leaves the list unfiltered by meters or tanks.
            if (this.ixleRiaMeasurementMethod == IxleRiaMeasurementMethod.LeaseMeter)
            {
                HashSet<int?> allMeterWellIds = finder.GetAllMeters().Select(item => item.WellId).ToHashSet();
                result = result.Where(item => allMeterWellIds.Contains(item.WellId)).ToArray();
            }
            else if ((this.ixleRiaMeasurementMethod == IxleRiaMeasurementMethod.TruckMeter)
                     || (this.ixleRiaMeasurementMethod == IxleRiaMeasurementMethod.ManualGauging))
            {
                HashSet<int> allTankWellIds = finder.GetAllTanks().Select(item => item.WellId).ToHashSet();
                result = result.Where(item => allTankWellIds.Contains(item.WellId)).ToArray();
            }

            return result;
        }

        /// <summary>
        /// Records the well, then shows only that well's meters or tanks, depending on the
        /// measurement method.
        /// </summary>
        private async Task HandleSelectedWell(Well well)
        {
            this.WellsViewModel.SelectedWell = well;

            if (this.ixleRiaMeasurementMethod == IxleRiaMeasurementMethod.LeaseMeter)
            {
                await this.GoToFilteredMeterPage();
            }
            else
            {
                await this.GoToFilteredTankPage();
            }


        }
        #endregion

        #region Tank Selection

        private async Task HandleSelectByTankClicked()
        {
            await this.GoToAllTankListPage();
        }

        /// <summary>
        /// SelectedWell is cleared after the tanks load, so HandleSelectedTank derives the well
        /// from the tank that is picked.
        /// </summary>
        private async Task GoToAllTankListPage()
        {
            IEnumerable<Tank> tanksToConsider = await GetAllTanks();

            this.WellsViewModel.SelectedWell = null;

            await this.ShowTankSelectionPage(tanksToConsider, this.TankFilteringMessage);
        }

        /// <summary>
        /// Starts from the parent company's tanks when a parent reference exists, otherwise from
        /// all tanks. It then keeps tanks whose well is in GetAvailableWells, excluding water tanks
        /// if not allowed and other producers' tanks. The result is ordered by ProducerId.
        /// </summary>
        private async Task<IEnumerable<Tank>> GetAllTanks()
        {
            IFinder finder = Container.Get<IFinder>();
            IEnumerable<Tank> tanksToConsider = null;

            await Task.Run(() =>
            {
                //If we have a parent ticket reference, we can shortcut and filter the tanks
                //to wells owned by the producer referenced by the ParentTicketReference (this
                //works for selecting walk to truck business and for b2b business)
                if (this.ParentTicketReference != null)
                {
                    // A null set means no parent well could be resolved, so no tanks are offered.
                    HashSet<int> allMatchingWellIds = this.GetAllWellsOwnedByProducerReferencedByParentTicket();

                    if (allMatchingWellIds != null)
                    {
                        tanksToConsider = Container
                                          .Get<IFinder>()
                                          .GetAllTanks()
                                          .Where(tank => allMatchingWellIds.Contains(tank.WellId));
                    }
                    else
                    {
                        tanksToConsider = new List<Tank>();
                    }
                }
                else
                {
                    tanksToConsider = finder.GetAllTanks();
                }

                // With a parent reference this intersects the parent company's tanks with the
                // available wells. Dictionary.Add throws if two available wells share a WellId.
                IReadOnlyCollection<Well> availableWells = this.GetAvailableWells();
                Dictionary<int, Well> availableWellsDictionary = new Dictionary<int, Well>();

                foreach (Well well in availableWells)
                {
                    availableWellsDictionary.Add(well.WellId, well);
                }

                // This Where and the OrderBy are deferred. They run when the list page enumerates
                // them, reading CanSelectWaterTanks and ProducerCompanyId at that moment.
                tanksToConsider = tanksToConsider.Where(item =>
                {
                    availableWellsDictionary.TryGetValue(item.WellId, out Well parentWell);

                    if (parentWell == null)
                    {
                        return false;
                    }

                    if (item.IsWater && !this.CanSelectWaterTanks)
                    {
                        return false;
                    }

                    //when the producers are running this flow, they want these lists filtered by the producer's company
                    if (this.ProducerCompanyId != null)
                    {
                        return parentWell.CompanyId == this.ProducerCompanyId;
                    }

                    return true;
                });

                tanksToConsider = tanksToConsider?.OrderBy(item => item.ProducerId);
            });

            return tanksToConsider;
        }

        /// <summary>
        /// Returns the ids of every well owned by the company that owns the parent ticket's well,
        /// or null when that well cannot be resolved. It throws when the reference matches no
        /// ticket at all.
        /// </summary>
        private HashSet<int> GetAllWellsOwnedByProducerReferencedByParentTicket()
        {
            IFinder finder = Container.Get<IFinder>();
            HashSet<int> result = null;
            WaterTicketModel parentWaterTicket = null;
            TicketBase parentValueTicket = null;

            //water ticket (b2b usage)
            parentWaterTicket = this.GetParentWaterTicketFromReference();

            //walk to truck ticket
            parentValueTicket = this.GetParentTicketBaseFromReference();

            //this should only happen if we pass a parent ticket id that cannot be found
            if (parentWaterTicket == null && parentValueTicket == null)
            {
                throw new Exception("Could not find parent ticket from parent ticket reference in WellTankMeterSelectionFlow:GoToAllTankListPage");
            }
            else
            {
                Well parentTicketWell = null;

                // For a metered or IxleRia ticket, the well comes from its tank if TankId is
                // positive, otherwise from its meter.
                if (parentValueTicket?.TankId > 0)
                {
                    Tank parentTicketTank = finder.GetTankByKey(parentValueTicket.TankId);
                    parentTicketWell = finder.GetWellByKey(parentTicketTank?.WellId);
                }
                else if (parentValueTicket?.MeterId > 0)
                {
                    Meter parentTicketMeter = finder.GetMeterByKey(parentValueTicket.MeterId);
                    parentTicketWell = finder.GetWellByKey(parentTicketMeter?.WellId);
                }

                // Runs last, so a matching water ticket overrides the well found above. It expects
                // SourceTankId to have a value.
                if (parentWaterTicket != null)
                {
                    Tank parentTicketTank = finder.GetTankByKey(parentWaterTicket.SourceTankId.Value);
                    parentTicketWell = finder.GetWellByKey(parentTicketTank.WellId);
                }

                if (parentTicketWell != null)
                {
                    result =
                        Container
                            .Get<IFinder>()
                            .GetAllWells()
                            .Where(well => well.CompanyId == parentTicketWell.CompanyId)
                            .Select(well => well.WellId)
                            .ToHashSet();
                }
            }

            return result;
        }

        /// <summary>
        /// Narrows the same filtered tanks to the selected well, so SelectedWell must be non-null
        /// here.
        /// </summary>
        private async Task GoToFilteredTankPage()
        {
            IEnumerable<Tank> tanksToConsider = (await this.GetAllTanks())
                                                .Where(item => item.WellId == this.WellsViewModel.SelectedWell.WellId);

            await this.ShowTankSelectionPage(tanksToConsider);
        }

        /// <summary>
        /// Pushes the list page under a spinner, builds the rows on a background task, then binds
        /// and hides the spinner. Each row shows the tank's well name and tank type description.
        /// Either is null when its lookup misses.
        /// </summary>
        private async Task ShowTankSelectionPage(
            IEnumerable<Tank> tanksToConsider,
            string topText = null)
        {
            this.TrackMethod(nameof(this.ShowTankSelectionPage));

            SpinnerPopup spinner = await Popup.ShowSpinner(Strings.Get("T_GettingTanks_TankSelectionList"));
            TankListPageWater listPage = new TankListPageWater
            {
                TopMessage = topText,
                Title = Strings.Get("T_SelectTank_TankSelectionList")
            };

            await this.PushPageAsync(listPage, true);

            FilterableListSelectionViewModel<WaterTankListViewModel> viewModel =
                new FilterableListSelectionViewModel<WaterTankListViewModel>();
            // Case-insensitive substring match on the row title. A row with a null Title never
            // matches.
            viewModel.FilterPredicate =
                tankListViewModel => tankListViewModel.Title?.ToLowerInvariant()
                                                             .Contains(viewModel.FilterText.ToLowerInvariant()) ?? false;

            // Uses the view model's SelectedItem rather than the event arguments.
            listPage.ItemSelected += (not, used) => this.HandleSelectedTank(viewModel);

            IFinder finder = Container.Get<IFinder>();

            await Task.Run(() =>
            {
                // DistinctBy keeps the following Add from throwing on a repeated TankTypeId. The
                // wells below are not de-duplicated, so a repeated WellId would throw.
                TankType[] tankTypes = finder.GetAllTankTypes()
                                                   .DistinctBy(item => item.TankTypeId)
                                                   .ToArray();
                IReadOnlyCollection<Well> wells = finder.GetAllWells();
                Dictionary<int, TankType> tankTypeDictionary = new Dictionary<int, TankType>();

                foreach (TankType tankType in tankTypes)
                {
                    tankTypeDictionary.Add(tankType.TankTypeId, tankType);
                }

                Dictionary<int, Well> wellDictionary = new Dictionary<int, Well>();

                foreach (Well well in wells)
                {
                    wellDictionary.Add(well.WellId, well);
                }

                foreach (Tank tank in tanksToConsider)
                {
                    string tankType = null;

                    if (tankTypeDictionary.TryGetValue(tank.TankTypeId, out TankType tankTypeResult))
                    {
                        tankType = tankTypeResult.TankDescription;
                    }

                    string wellName = null;

                    if (wellDictionary.TryGetValue(tank.WellId, out Well well))
                    {
                        wellName = well?.Name;
                    }

                    WaterTankListViewModel tankListViewModel =
                        new WaterTankListViewModel(wellName, tankType) { BackingData = tank };

                    viewModel.Add(tankListViewModel);
                }
            });

            // Shown when the filtered tank list is empty.
            viewModel.MessageShownIfNoItems = Strings.Get("T_NoTanksFound_TankSelectionList");

            listPage.BindingContext = viewModel;
            await Popup.HideSpinner(spinner);
        }

        /// <summary>
        /// A well that is already set is kept. It is filled from the tank only after the full tank
        /// list has cleared it. Then the flow goes to the lease page or ends.
        /// </summary>
        private async void HandleSelectedTank(
            FilterableListSelectionViewModel<WaterTankListViewModel> viewModel)
        {
            WaterTankListViewModel selectedValue = viewModel.SelectedItem;
            this.SelectedTank = selectedValue.BackingData;

            if (this.WellsViewModel.SelectedWell == null)
            {
                this.WellsViewModel.SelectedWell = Container.Get<IFinder>().GetWellByKey(this.SelectedTank.WellId);
            }

            if (this.ShouldShowLeaseInformationPage)
            {
                await this.ProceedAfterWellTankSelection();
            }
            else
            {
                if (this.FlowEnded != null)
                {
                    await this.FlowEnded();
                }
            }
        }

        /// <summary>
        /// Single entry point for the lease step after a tank, meter or barcode has been chosen.
        /// </summary>
        private async Task ProceedAfterWellTankSelection()
        {
            await this.DecideOnLeaseInformationScreen();
        }

        #endregion

        #region Meter Selection

        private async Task HandleSelectByMeterClicked()
        {
            await this.GoToAllMeterListPage();
        }

        /// <summary>
        /// Clears SelectedWell so HandleSelectedMeter takes the well from the chosen meter.
        /// </summary>
        private async Task GoToAllMeterListPage()
        {
            IEnumerable<Meter> metersToConsider = await GetAllMeters();

            this.WellsViewModel.SelectedWell = null;

            await this.ShowMeterSelectionPage(metersToConsider, null);
        }

        /// <summary>
        /// Mirrors GetAllTanks for meters. Meters without a WellId are dropped, there is no water
        /// filter, and the result is ordered by MeterName.
        /// </summary>
        private async Task<IEnumerable<Meter>> GetAllMeters()
        {
            IFinder finder = Container.Get<IFinder>();
            IEnumerable<Meter> metersToConsider = null;

            await Task.Run(() =>
            {
                //If we have a parent ticket reference, we can shortcut and filter the meters
                //to wells owned by the producer referenced by the ParentTicketReference (this
                //works for selecting walk to truck business and for b2b business)
                if (this.ParentTicketReference != null)
                {
                    // A null set means the parent well could not be resolved, so no meters are
                    // offered.
                    HashSet<int> allMatchingWellIds = this.GetAllWellsOwnedByProducerReferencedByParentTicket();

                    if (allMatchingWellIds != null)
                    {
                        metersToConsider = Container
                                          .Get<IFinder>()
                                          .GetAllMeters()
                                          .Where(meter => meter.WellId.HasValue && allMatchingWellIds.Contains(meter.WellId.Value));
                    }
                    else
                    {
                        metersToConsider = new List<Meter>();
                    }
                }
                else
                {
                    metersToConsider = finder.GetAllMeters();
                }

                // Dictionary.Add throws if two available wells share a WellId.
                IReadOnlyCollection<Well> availableWells = this.GetAvailableWells();
                Dictionary<int, Well> availableWellsDictionary = new Dictionary<int, Well>();

                foreach (Well well in availableWells)
                {
                    availableWellsDictionary.Add(well.WellId, well);
                }

                // Deferred like the tank query: the predicate runs when the meter page enumerates
                // the list.
                metersToConsider = metersToConsider.Where(item =>
                {
                    if (!item.WellId.HasValue)
                    {
                        return false;
                    }

                    availableWellsDictionary.TryGetValue(item.WellId.Value, out Well parentWell);

                    if (parentWell == null)
                    {
                        return false;
                    }

                    if (this.ProducerCompanyId != null)
                    {
                        return parentWell.CompanyId == this.ProducerCompanyId;
                    }

                    return true;
                });

                metersToConsider = metersToConsider?.OrderBy(item => item.MeterName);
            });

            return metersToConsider;
        }

        /// <summary>
        /// Unlike the tank version, this lists every meter on the selected well without going
        /// through GetAvailableWells. Meters with a null WellId never match.
        /// </summary>
        private async Task GoToFilteredMeterPage()
        {
            IEnumerable<Meter> metersToConsider = Container.Get<IFinder>().GetAllMeters()
                                                           .Where(item => item.WellId == this.WellsViewModel.SelectedWell.WellId);
            await this.ShowMeterSelectionPage(metersToConsider);
        }

        /// <summary>
        /// Same pattern as the tank page: push first, fill the rows in the background, then bind.
        /// This page also gets a back button.
        /// </summary>
        private async Task ShowMeterSelectionPage(
            IEnumerable<Meter> metersToConsider,
            string topText = null)
        {
            this.TrackMethod(nameof(this.ShowMeterSelectionPage));

            SpinnerPopup spinner = await Popup.ShowSpinner(Strings.Get("T_GettingTanks_TankSelectionList"));
            MeterListPage listPage = new MeterListPage();
            listPage.AddBackButton();
            listPage.TopMessage = topText;
            listPage.Title = Strings.Get("T_SelectMeter_MeterSelectionList");

            await this.PushPageAsync(listPage, true);

            FilterableListSelectionViewModel<MeterListViewModel> viewModel =
                new FilterableListSelectionViewModel<MeterListViewModel>();
            viewModel.FilterPredicate =
                meterListViewModel => meterListViewModel.Title?.ToLowerInvariant()
                                                               .Contains(viewModel.FilterText.ToLowerInvariant()) ?? false;

            // Reads the view model's SelectedItem rather than the event arguments.
            listPage.ItemSelected += (not, used) => this.HandleSelectedMeter(viewModel);

            await Task.Run(() =>
            {
                foreach (Meter meter in metersToConsider)
                {
                    MeterListViewModel meterListViewModel =
                        new MeterListViewModel(meter);
                    viewModel.Add(meterListViewModel);
                }
            });

            // Shown when the meter list is empty.
            viewModel.MessageShownIfNoItems = Strings.Get("T_NoMeterFound_MeterSelectionList");

            listPage.BindingContext = viewModel;
            await Popup.HideSpinner(spinner);
        }

        /// <summary>
        /// Keeps a well that is already selected. Otherwise it looks the well up from the meter.
        /// Then it goes to the lease step or raises FlowEnded.
        /// </summary>
        private async Task HandleSelectedMeter(FilterableListSelectionViewModel<MeterListViewModel> viewModel)
        {
            MeterListViewModel selectedValue = viewModel.SelectedItem;
            this.SelectedMeter = selectedValue.BackingData;

            if (this.WellsViewModel.SelectedWell == null)
            {
                this.WellsViewModel.SelectedWell = Container.Get<IFinder>().GetWellByKey(this.SelectedMeter.WellId);
            }

            if (this.ShouldShowLeaseInformationPage)
            {
                await this.ProceedAfterWellTankSelection();
            }
            else
            {
                if (this.FlowEnded != null)
                {
                    await this.FlowEnded();
                }
            }
        }
        #endregion

        #region Lease Information

        /// <summary>
        /// When the page is skipped, the flow ends immediately through
        /// ProceedAfterLeaseInformationScreen.
        /// </summary>
        private async Task DecideOnLeaseInformationScreen()
        {
            if (this.ShouldShowLeaseInformationPage)
            {
                await this.GoToLeaseInformationScreen();
            }
            else
            {
                await this.ProceedAfterLeaseInformationScreen();
            }
        }

        /// <summary>
        /// The view model is built under the spinner, then the page is pushed and the spinner
        /// hidden. Latitude and longitude refresh only after the page is visible.
        /// </summary>
        private async Task GoToLeaseInformationScreen()
        {
            SpinnerPopup spinner = await Popup.ShowSpinner(Strings.Get("T_GettingLeaseInfo_LeaseInfoPage"));
            LeaseViewViewModel viewModel = await this.CreateLeaseViewViewModel();
            // Barcode verification is offered only for a load request in a tank mode, never in
            // LeaseMeter mode.
            viewModel.ShowVerifyByScanningBarcode = this.AssociatedLoadRequest != null && !(this.ixleRiaMeasurementMethod == IxleRiaMeasurementMethod.LeaseMeter);

            LeaseInformationPageBase leaseInformationPage = new LeaseInformationPageBase();
            // Next ends the flow. Removing the pages is left to FlowEnded subscribers or
            // PopAllFlowPages.
            leaseInformationPage.NextClicked += async () => await this.ProceedAfterLeaseInformationScreen();
            leaseInformationPage.BindingContext = viewModel;
            await this.PushPageAsync(leaseInformationPage, true);
            await Popup.HideSpinner(spinner);
            if (this.ShouldShowUserLatLong)
            {
                await leaseInformationPage.RefreshLatLong();
            }
        }

        /// <summary>
        /// In LeaseMeter mode the page is filled from SelectedMeter, otherwise from SelectedTank,
        /// so the matching one must be set.
        /// </summary>
        private async Task<LeaseViewViewModel> CreateLeaseViewViewModel()
        {
            LeaseViewViewModel viewModel = new LeaseViewViewModel();

            await Task.Run(() =>
            {
                if (this.ixleRiaMeasurementMethod == IxleRiaMeasurementMethod.LeaseMeter)
                {
                    viewModel.SetFrom(this.SelectedMeter);
                }
                else
                {
                    viewModel.SetFrom(this.SelectedTank);
                }
            });

            viewModel.NextButtonText = this.LeaseInfoNextButtonText;

            return viewModel;
        }

        /// <summary>
        /// With no subscriber, nothing happens and the pages stay pushed.
        /// </summary>
        private async Task ProceedAfterLeaseInformationScreen()
        {
            if (this.FlowEnded != null)
            {
                await this.FlowEnded();
            }
        }
        #endregion

        #region private helper methods

        /// <summary>
        /// First water ticket the reference matches, or null. Called only when
        /// ParentTicketReference is non-null.
        /// </summary>
        private WaterTicketModel GetParentWaterTicketFromReference()
        {
            return Container.Get<IFinder>()
                            .GetAllWaterTickets()
                            .FirstOrDefault(item => this.ParentTicketReference.Matches(item));
        }

        private TicketBase GetParentTicketBaseFromReference()
        {
            return this.TryGetTicketBaseFromReference(this.ParentTicketReference);
        }

        /// <summary>
        /// Returns null for a null reference or for a ticket type other than MeteredTicket or
        /// IxleRia. For those two types, First throws if no ticket matches.
        /// </summary>
        private TicketBase TryGetTicketBaseFromReference(TicketReference reference)
        {
            if (reference == null)
            {
                return null;
            }

            if (reference.TicketType == TicketType.MeteredTicket)
            {
                return Container
                       .Get<IFinder>()
                       .GetAllMeteredTickets().First(item => item != null && reference.Matches(item));
            }
            else if (reference.TicketType == TicketType.IxleRia)
            {
                return Container
                       .Get<IFinder>()
                       .GetAllIxleRias().First(item => item != null && reference.Matches(item));
            }

            return null;
        }
        #endregion

        #region exit methods

        /// <summary>
        /// Lets code outside the flow remove every page it pushed, since raising FlowEnded does not
        /// pop them.
        /// </summary>
        public async Task PopAllFlowPages()
        {
            await this.ExitFlow();
        }

        #endregion
    }
}
