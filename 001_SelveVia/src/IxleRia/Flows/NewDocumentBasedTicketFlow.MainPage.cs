/*
 * Drives the main editing page of a new ticket flow: it creates the page and its view model,
 * builds the displayed ticket table through IxleRiaPrintBuilder, and maps cell keys to the async
 * handlers that run when a cell is tapped. All methods share the flow's state: currentTicketBase,
 * mainViewModel, mainPage, parentTicketReference and associatedGaugerData.
 * InitializeNewTicketAndFlow must set currentTicketBase before the click map or the table are
 * built, because both read it without a null check. Whenever the ticket changes in a way that
 * moves a gate, RefreshMainPageViewModel rebuilds both the click map and the table. The Next
 * button fills in missing sales valve times before moving on to the credentials step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Container = SelveVia.Container;
using System.Linq;
using System.Threading.Tasks;
using SelveVia;
using SelveVia.DataAccess;
using SelveVia.Enums;
using SelveVia.ExtensionMethods;
using SelveVia.Flows;
using SelveVia.Forms;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.Pages;
using SelveVia.Printing;
using IxleRia.Printing;
using SelveVia.ViewModels;
using Xamarin.Forms;

namespace IxleRia.Flows
{
    public abstract partial class NewDocumentBasedTicketFlow : FlowBase, IFlow
    {
        /// <summary>
        /// Builds the map from cell key to click handler that RefreshMainPageViewModel hands to the
        /// page. Each gate below decides which cells are tappable right now. Dictionary.Add throws
        /// on a duplicate key, so each key may be added at most once along any path through this
        /// method. For example, "Specific Grav" appears in both branches of the truck-meter
        /// if/else, but only one of those branches runs.
        /// </summary>
        private Dictionary<string, Func<Task>> GetCellClickActions()
        {
            var toReturn = new Dictionary<string, Func<Task>>();

            // The marketer can only be picked on a ticket that is not split and is not tied to a
            // parent load request.
            if (!IsSplitTicket)
            {
                if (!currentTicketBase.ParentLoadRequestId.HasValue)
                {
                    toReturn.Add("MarketingCompany", HandleMarketerClicked);
                }
            }

            // Until a marketing company is chosen (id above 0), no other cell is tappable. A split
            // ticket therefore gets an empty map at this point.
            if (currentTicketBase.MarketingCompanyId > 0)
            {
                toReturn.Add("Paper Ticket #", HandlePaperTicketNumberClicked);
                toReturn.Add("Bill of Lading #", HandleManualBillOfLadingClicked);
                toReturn.Add("Lease/Pad Name", LeasePadNameClicked);
                toReturn.Add("Tank Number", HandleTankNumberClicked);
                toReturn.Add("Meter Name", HandleMeterClicked);
                // The flag passed in tells the ticket whether the user's company is a Producer.
                // The result is read again further down, so it is computed once here.
                var hasNecessaryAssetsSelected = currentTicketBase.HasNecessaryAssetsSelected(CurrentUserCompany.CompanyTypeAsEnum == CompanyType.Producer);
                toReturn.Add("Truck #", HandleTruckClicked);
                toReturn.Add("Trailer #", HandleTrailerClicked);
                // The primary trucking company is editable only on a non-split ticket with no
                // parent load request. It also needs either the assets to be selected or a user
                // company that is not Trucking. For example, a Trucking user who has not yet
                // picked assets gets no entry here.
                if (!IsSplitTicket && ParentLoadRequest == null)
                {
                    if (hasNecessaryAssetsSelected || CurrentUserCompany.CompanyTypeAsEnum != CompanyType.Trucking)
                    {
                        toReturn.Add("Trucking Company", HandlePrimaryTruckingCompanyClicked);
                    }
                }

                // Every key from here to the end of the method requires the necessary assets to be
                // selected first.
                if (hasNecessaryAssetsSelected)
                {
                    if (CurrentUserCompany.CompanyTypeAsEnum != CompanyType.Trucking)
                    {
                        toReturn.Add("Hauling Company", HandleThirdPartyTruckingCompanyClicked);
                    }

                    toReturn.Add("Status", HandleStatusClicked);

                    // Observed gravity, observed temperature and BS&W depth share one handler.
                    // BS&W percent has a handler of its own.
                    toReturn.Add("Obs Grav.", HandleManualObsClicked);
                    toReturn.Add("Obs Temp.", HandleManualObsClicked);
                    toReturn.Add("BS&W %", HandleBswPercentageClicked);
                    toReturn.Add("BS&W Depth", HandleManualObsClicked);
                    // All eight open/close gauge fields (feet, inches, fraction, temperature)
                    // route to the same handler.
                    toReturn.Add("OpenFeet", HandleOpenCloseClicked);
                    toReturn.Add("OpenInches", HandleOpenCloseClicked);
                    toReturn.Add("OpenFraction", HandleOpenCloseClicked);
                    toReturn.Add("OpenTemperature", HandleOpenCloseClicked);
                    toReturn.Add("CloseFeet", HandleOpenCloseClicked);
                    toReturn.Add("CloseInches", HandleOpenCloseClicked);
                    toReturn.Add("CloseFraction", HandleOpenCloseClicked);
                    toReturn.Add("CloseTemperature", HandleOpenCloseClicked);

                    // Lease-meter tickets do not offer crude type editing.
                    if (currentTicketBase.IxleRiaMeasurementMethod != IxleRiaMeasurementMethod.LeaseMeter)
                    {
                        toReturn.Add("Crude Type", HandleCrudeTypeClicked);
                    }

                    // Each seal key joins a valve name with Open, Existing or Close. All of them
                    // go to HandleSealsClicked, except the freight-charge entry placed among them.
                    toReturn.Add("Tank Sales ValveOpen", HandleSealsClicked);
                    toReturn.Add("Tank Sales ValveClose", HandleSealsClicked);
                    toReturn.Add("Production Inlet ValveOpen", HandleSealsClicked);
                    toReturn.Add("Production Inlet ValveExisting", HandleSealsClicked);
                    toReturn.Add("Production Inlet ValveClose", HandleSealsClicked);
                    toReturn.Add("Left Eq./ Overflow ValveOpen", HandleSealsClicked);
                    toReturn.Add("Left Eq./ Overflow ValveExisting", HandleSealsClicked);
                    toReturn.Add("Left Eq./ Overflow ValveClose", HandleSealsClicked);
                    toReturn.Add("Right Eq./ Overflow ValveOpen", HandleSealsClicked);
                    toReturn.Add("Right Eq./ Overflow ValveExisting", HandleSealsClicked);
                    toReturn.Add("Right Eq./ Overflow ValveClose", HandleSealsClicked);
                    toReturn.Add("TapToAddFreightCharges", HandleAdditionalFreightChargesClicked);
                    toReturn.Add("Drain ValveExisting", HandleSealsClicked);
                    // Opening gauger entry is offered only while no gauger data is associated and
                    // the company type is Trucking. InitializeNewTicketAndFlow clears
                    // associatedGaugerData, so new tickets start eligible.
                    if (associatedGaugerData == null && CurrentCompanyType == CompanyType.Trucking)
                    {
                        toReturn.Add("Opening Gauger", HandleOpeningGaugerClicked);
                    }
                    // Driver name is editable only by companies that are not Trucking.
                    if (CurrentUserCompany.CompanyTypeAsEnum != CompanyType.Trucking)
                    {
                        toReturn.Add("Driver", HandleDriverNameClicked);
                    }
                    // The meter may be null. Each `?.` check compared with `== true` then treats
                    // the meter as having no fields, which leaves only Transaction Number.
                    var effectiveMeter = SelectedEffectiveMeter;
                    toReturn.Add("Transaction Number", HandleMeterValuesClicked);
                    // A Producer on a truck-meter ticket sees every meter field whatever the
                    // meter's flags say. BS&W depth appears only while the grindout checkbox is
                    // checked, and that is why toggling the checkbox triggers a refresh.
                    if (currentTicketBase.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.TruckMeter && CurrentUserCompany.CompanyTypeAsEnum == CompanyType.Producer)
                    {
                        toReturn.Add("Specific Grav", HandleMeterValuesClicked);
                        toReturn.Add("Corrected Grav", HandleMeterValuesClicked);
                        toReturn.Add("Average Temp", HandleMeterValuesClicked);
                        toReturn.Add("Open Meter", HandleMeterValuesClicked);
                        toReturn.Add("Close Meter", HandleMeterValuesClicked);
                        toReturn.Add("Gross Volume", HandleMeterValuesClicked);
                        toReturn.Add("Meter Meter Factor", HandleMeterValuesClicked);
                        toReturn.Add("Net Volume", HandleMeterValuesClicked);
                        toReturn.Add("Meter Tare Weight", HandleMeterValuesClicked);
                        toReturn.Add("Meter Gross Weight", HandleMeterValuesClicked);
                        toReturn.Add("Meter Unloaded Weight", HandleMeterValuesClicked);
                        toReturn.Add("Meter Net Weight", HandleMeterValuesClicked);
                        toReturn.Add("Meter Observed Temp", HandleMeterGrindOutValuesClicked);
                        toReturn.Add("Observed Grav", HandleMeterGrindOutValuesClicked);
                        toReturn.Add("Meter BS&W %", HandleMeterBswPercentageClicked);
                        toReturn.Add("Measure Type", HandleMeasureTypeClicked);

                        if (mainViewModel.IsEnterGrindoutChecked)
                        {
                            toReturn.Add("Meter BS&W Depth", HandleMeterGrindOutValuesClicked);
                        }
                    }
                    else
                    {
                        // Otherwise each meter field follows the matching capability flag of the
                        // meter. GrindoutRequired forces observed temperature, observed gravity,
                        // BS&W percent and BS&W depth on, even without their own flags.
                        if (effectiveMeter?.HasSpecificGravity == true)
                        {
                            toReturn.Add("Specific Grav", HandleMeterValuesClicked);
                        }
                        if (effectiveMeter?.HasActualGravity == true)
                        {
                            toReturn.Add("Corrected Grav", HandleMeterValuesClicked);
                        }
                        if (effectiveMeter?.HasAverageTemp == true)
                        {
                            toReturn.Add("Average Temp", HandleMeterValuesClicked);
                        }
                        if (effectiveMeter?.HasOpenMeter == true)
                        {
                            toReturn.Add("Open Meter", HandleMeterValuesClicked);
                        }
                        if (effectiveMeter?.HasCloseMeter == true)
                        {
                            toReturn.Add("Close Meter", HandleMeterValuesClicked);
                        }
                        if (effectiveMeter?.HasGrossVolume == true)
                        {
                            toReturn.Add("Gross Volume", HandleMeterValuesClicked);
                        }
                        if (effectiveMeter?.HasMeterFactor == true)
                        {
                            toReturn.Add("Meter Meter Factor", HandleMeterValuesClicked);
                        }
                        if (effectiveMeter?.HasNetVolume == true)
                        {
                            toReturn.Add("Net Volume", HandleMeterValuesClicked);
                        }
                        if (effectiveMeter?.HasTareWeight == true)
                        {
                            toReturn.Add("Meter Tare Weight", HandleMeterValuesClicked);
                        }
                        if (effectiveMeter?.HasGrossWeight == true)
                        {
                            toReturn.Add("Meter Gross Weight", HandleMeterValuesClicked);
                        }
                        if (effectiveMeter?.HasUnloadedWeight == true)
                        {
                            toReturn.Add("Meter Unloaded Weight", HandleMeterValuesClicked);
                        }
                        if (effectiveMeter?.HasNetWeight == true)
                        {
                            toReturn.Add("Meter Net Weight", HandleMeterValuesClicked);
                        }
                        if (effectiveMeter?.HasObsTemp == true || effectiveMeter?.GrindoutRequired == true)
                        {
                            toReturn.Add("Meter Observed Temp", HandleMeterGrindOutValuesClicked);
                        }
                        if (effectiveMeter?.HasObsGravity == true || effectiveMeter?.GrindoutRequired == true)
                        {
                            toReturn.Add("Observed Grav", HandleMeterGrindOutValuesClicked);
                        }
                        if (effectiveMeter?.HasBSW == true || effectiveMeter?.GrindoutRequired == true)
                        {
                            toReturn.Add("Meter BS&W %", HandleMeterBswPercentageClicked);
                        }
                        if (effectiveMeter?.GrindoutRequired == true)
                        {
                            toReturn.Add("Meter BS&W Depth", HandleMeterGrindOutValuesClicked);
                        }
                    }

                    // Cargo and HAZMAT are not editable on split tickets.
                    if (!IsSplitTicket)
                    {
                        toReturn.Add("Cargo", HandleCargoClicked);
                        toReturn.Add("HAZMAT Class", HandleHazmatClicked);
                    }

                    toReturn.Add("Lease Comment", HandleLeaseCommentClicked);
                    toReturn.Add("Witness Comment", HandleWitnessCommentClicked);
                    // The three destination-related cells share one handler. They are offered only
                    // when the ticket is marked valid and is not split.
                    if (currentTicketBase.IsValid == true && !IsSplitTicket)
                    {
                        toReturn.Add("Destination", HandleDestinationClicked);
                        toReturn.Add("Facility Operator", HandleDestinationClicked);
                        toReturn.Add("For the Account of", HandleDestinationClicked);
                    }

                    toReturn.Add("RtmLoadRequestTank", HandleRtmLoadRequestTankClicked);
                    toReturn.Add("DeliveryLocation", HandleDeliveryLocationClicked);

                    // The disagreement location names do not collide with any key added above, so
                    // Add does not throw here.
                    foreach (var item in GetGaugerTicketDisagreementLocations())
                    {
                        toReturn.Add(item, HandleTicketDisagreementLocationClicked);
                    }

                    // Freight charge rows come from the parent ticket when the reference resolves,
                    // and from the current ticket otherwise. Each charge index adds twelve keys.
                    // For example, two charges give AFC_ChargeType0 through AFC_TruckType1, which
                    // is 24 entries.
                    var ticket = TryGetTicketFromReference(parentTicketReference) ?? currentTicketBase;

                    for (int i = 0; i < ticket.AdditionalFreightCharges.Count; i++)
                    {
                        toReturn.Add($"AFC_ChargeType{i}", HandleAdditionalFreightChargesClicked);
                        toReturn.Add($"AFC_Comments{i}", HandleAdditionalFreightChargesClicked);
                        toReturn.Add($"AFC_ChainUp{i}", HandleAdditionalFreightChargesClicked);
                        toReturn.Add($"AFC_GrindOut{i}", HandleAdditionalFreightChargesClicked);
                        toReturn.Add($"AFC_Split{i}", HandleAdditionalFreightChargesClicked);
                        toReturn.Add($"AFC_SuttleBobTail{i}", HandleAdditionalFreightChargesClicked);
                        toReturn.Add($"AFC_MinimumLoadCharge{i}", HandleAdditionalFreightChargesClicked);
                        toReturn.Add($"AFC_LeaseLocationIssue{i}", HandleAdditionalFreightChargesClicked);
                        toReturn.Add($"AFC_CreateAlert{i}", HandleAdditionalFreightChargesClicked);
                        toReturn.Add($"AFC_H2S{i}", HandleAdditionalFreightChargesClicked);
                        toReturn.Add($"AFC_AuthorizationNumber{i}", HandleAdditionalFreightChargesClicked);
                        toReturn.Add($"AFC_TruckType{i}", HandleAdditionalFreightChargesClicked);
                    }
                }
            }

            return toReturn;
        }

        /// <summary>
        /// Builds the view model for the main page: editing is on, and ticket images are editable.
        /// </summary>
        private NewOilTicketDetailsViewModel CreateMainViewModel()
        {
            var viewModel = new NewOilTicketDetailsViewModel { CanEdit = true};
            var areAssetsEdited = true;
            viewModel.CanEditCurrentTicketImages = areAssetsEdited;
            // A ticket with a ParentId above 0 is treated as rejected. Freight charges can then no
            // longer be removed, even by a Trucking company.
            var isRejectedTicket = currentTicketBase.ParentId > 0;
            viewModel.CanRemoveAdditionalFreightCharges = CurrentCompanyType == CompanyType.Trucking && !isRejectedTicket;
            viewModel.CreatorCompanyType = CurrentUserCompany.CompanyTypeAsEnum;
            // Grindout checkbox changes reach the flow through this subscription. See
            // HandleMainViewModelPropertyChanged.
            viewModel.PropertyChanged += HandleMainViewModelPropertyChanged;
            viewModel.BackingData = currentTicketBase;
            viewModel.ShowNextButton = true;
            return viewModel;
        }

        /// <summary>
        /// Reacts only to the grindout checkbox and ignores every other property name.
        /// </summary>
        private void HandleMainViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(NewOilTicketDetailsViewModel.IsEnterGrindoutChecked))
            {
                HandleIsEnterGrindoutCheckChanged();
            }
        }

        /// <summary>
        /// Switching grindout mode throws away the values entered for the other mode. Unchecking
        /// clears the tank-side observed values, if there is a valid tank. Checking clears the
        /// observed values on the meter measure, if it is a MeterMeasure.
        /// </summary>
        private void HandleIsEnterGrindoutCheckChanged()
        {
            if (!mainViewModel.IsEnterGrindoutChecked)
            {
                if (currentTicketBase.ValidTank != null)
                {
                    currentTicketBase.ValidTank.BswDepthInInches = null;
                    currentTicketBase.ValidTank.BswPercentage = null;
                    currentTicketBase.ValidTank.ObsGravity = null;
                    currentTicketBase.ValidTank.ObsTemp = null;
                }
            }
            else if (currentTicketBase.MeterMeasure is MeterMeasure meterMeasure)
            {
                meterMeasure.Bsw = null;
                meterMeasure.ObsGravity = null;
                meterMeasure.ObsTemperature = null;
            }

            // Refreshing is needed because the "Meter BS&W Depth" key and the table depend on the
            // checkbox state.
            RefreshMainPageViewModel();
        }

        /// <summary>
        /// Lazily yields 17 fixed cell keys. GetCellClickActions maps every one of them to the
        /// disagreement handler.
        /// </summary>
        private IEnumerable<string> GetGaugerTicketDisagreementLocations()
        {
            yield return "OpeningTankHeight";
            yield return "SalesValveOpenSeal";
            yield return "SalesValveCloseSeal";
            yield return "ProductionValveExistingSeal";
            yield return "ProductionValveCloseSeal";
            yield return "ProductionValveOpenSeal";
            yield return "DrainValveExistingSeal";
            yield return "EqualizingOverflowValveExistingSeal";
            yield return "EqualizingOverflowValveClosingSeal";
            yield return "EqualizingOverflowValveOpeningSeal";
            yield return "EqualizingOverflowRightValveExistingSeal";
            yield return "EqualizingOverflowRightValveClosingSeal";
            yield return "EqualizingOverflowRightValveOpeningSeal";
            yield return "RecycleValveExistingSeal";
            yield return "RecycleValveClosingSeal";
            yield return "RecycleValveOpeningSeal";
            yield return "ObsBsw";
        }

        /// <summary>
        /// This updates the view model for the main page.
        /// </summary>
        private void RefreshMainPageViewModel()
        {
            // Without a page, only the container registration below takes place.
            if (mainPage != null)
            {
                // The click map is rebuilt on each refresh because its gates depend on the
                // ticket's current state.
                var data = GetCellClickActions();
                mainPage.SetCellClickActions(data);
                // The split view always holds exactly one table after this, built fresh from the
                // ticket.
                mainViewModel.TablesInSplit.Clear();
                mainViewModel.TablesInSplit.Add(GetTableForTicket());

                mainViewModel.TicketImages.Clear();
                // If currentTicketBase is null, the null-conditional comparison is false and no
                // images are added.
                if (currentTicketBase?.AssociatedImages.Count > 0)
                {
                    mainViewModel.TicketImages.AddRange(currentTicketBase.AssociatedImages);
                }

                mainPage.Title = TicketTypeTitleText;
            }

            // Registers this flow as the current IFlow in the container, whether or not a page
            // exists.
            Container.Set<IFlow>(this);
        }

        /// <param name="detailPage">What the UI will show</param>
        /// <param name="viewModel">The view model to set the page to</param>
        private void CreateAndSetTable(OilTicketEditDetailsPage detailPage, NewOilTicketDetailsViewModel viewModel)
        {
            // Both arguments are required, and either one being null throws ArgumentNullException.
            // detailPage is only checked here and is not used further.
            if (detailPage == null)
            {
                throw new ArgumentNullException(nameof(detailPage));
            }

            if (viewModel == null)
            {
                throw new ArgumentNullException(nameof(viewModel));
            }

            // The new table is built before the old ones are removed. An exception in
            // GetTableForTicket therefore leaves the existing tables in place.
            var newTable = GetTableForTicket();

            // Removes from the front until empty, leaving only the new table.
            while (viewModel.TablesInSplit.Any())
            {
                viewModel.TablesInSplit.RemoveAt(0);
            }

            viewModel.TablesInSplit.Add(newTable);
        }

        /// <summary>
        /// Builds the ticket table through the print builder, then overrides two cells found by
        /// AutomationId. A cell that is missing is simply left as it is.
        /// </summary>
        private Table GetTableForTicket()
        {
            var toReturn = IxleRiaPrintBuilder.GetTable(GetTableParameters());

            var ticketNumberCell = toReturn.Cells.FirstOrDefault(item => item.AutomationId == "SelveViaTicketNumber");
            if (ticketNumberCell != null)
            {
                // The ticket number is shown as a placeholder, because the ticket is still
                // unsubmitted while this page is editing it.
                ticketNumberCell.ValueText = "Ticket # Issued after submit";
            }

            var dateCell = toReturn.Cells.FirstOrDefault(item => item.AutomationId == "Date");


            if (dateCell != null)
            {
                // The date cell is blanked rather than showing a value from the builder.
                dateCell.ValueText = "";
            }

            return toReturn;
        }

        /// <summary>
        /// Sets up the print builder for the full-ticket display mode used while editing a ticket.
        /// </summary>
        private IxleRiaPrintBuilder.GetTableParameters GetTableParameters()
        {
            var toReturn = new IxleRiaPrintBuilder.GetTableParameters();
            toReturn.DisplayMode = DisplayMode.BuildingFullTicket;
            toReturn.CurrentTicket = currentTicketBase;
            // Null when there is no parent reference, which is always the case right after
            // InitializeNewTicketAndFlow.
            toReturn.CurrentTicketParent = TryGetTicketFromReference(parentTicketReference);
            toReturn.CurrentUserCompanyType = CurrentUserCompany.CompanyTypeAsEnum;
            // Producers do not see the destination section, and every other company type does.
            if (CurrentUserCompany.CompanyTypeAsEnum == CompanyType.Producer)
            {
                toReturn.IncludeDestination = false;
            }
            else
            {
                toReturn.IncludeDestination = true;
            }

            toReturn.IncludeProducer = true;
            toReturn.IncludeSignatureBoxAtBottom = false;
            toReturn.VoidedTicket = null;
            toReturn.PreviousTicketOnTank = null;
            toReturn.PreviousTicketState = IxleRiaPrintBuilder.PreviousTicketState.HeaderOnly;
            toReturn.IncludeCopyInfoAtTop = false;
            toReturn.AlwaysLeaveRoomForValues = true;
            // The grindout checkbox and the barrels/gallons switch need the same condition that
            // unlocks the full meter field list in GetCellClickActions: a Producer user on a
            // truck-meter ticket.
            toReturn.ShouldShowEnterGrindoutCheckbox = CurrentUserCompany.CompanyTypeAsEnum == CompanyType.Producer && currentTicketBase.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.TruckMeter;
            toReturn.ShouldShowBarrelsOrGallonsSwitch = CurrentUserCompany.CompanyTypeAsEnum == CompanyType.Producer && currentTicketBase.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.TruckMeter;
            return toReturn;
        }

        /// <summary>
        /// Creates the editing page and connects its events to this flow's handlers.
        /// HandleMainPageNext and HandleBackClicked are the navigation entry points.
        /// </summary>
        private OilTicketEditDetailsPage CreateMainIxleRiaPage()
        {
            // Starts with an empty list of strings. Cell click actions are supplied later through
            // SetCellClickActions.
            var toReturn = new OilTicketEditDetailsPage(new List<string>())
            {
                EditableCellColor = Styling.HighlightColor,
                MinimumBorderedCellHeight = 90,
                Title = TicketTypeTitleText,
            };

            toReturn.NextClicked += HandleMainPageNext;

            toReturn.BackClicked += HandleBackClicked;

            toReturn.AddImageClicked += GoToAddImage;
            toReturn.DeleteAdditionalFreightChargeClicked += HandleDeleteAdditionalFreightCharges;

            toReturn.ViewImageClicked += image => GoToViewImage(image);

            toReturn.XButtonClicked += image => GoToHandleImageXButtonClicked(image);

            toReturn.AddImageDebugClicked += DebugAddImageToTicket;

            return toReturn;
        }

        /// <summary>
        /// Starts a blank ticket and resets the flow state tied to the previous one. Lease-meter
        /// measurement needs the MeteredTicket type, and every other method uses IxleRiaModel.
        /// </summary>
        private void InitializeNewTicketAndFlow(IxleRiaMeasurementMethod measurementMethod)
        {
            if (measurementMethod == IxleRiaMeasurementMethod.LeaseMeter)
            {
                currentTicketBase = new MeteredTicket();
            }
            else
            {
                currentTicketBase = new IxleRiaModel();
            }

            // GetCellClickActions and GetTableParameters read this stored method to decide which
            // meter and crude fields appear.
            currentTicketBase.IxleRiaMeasurementMethod = measurementMethod;
            // Clearing the parent reference makes the table and the freight charge rows use the
            // new ticket only.
            parentTicketReference = null;
            var user = Container.Get<ILoginManager>().User;

            var company = Container.Get<IFinder>().GetCompanyByKey(user.CompanyId);

            // A Trucking company becomes both the primary trucking company and the hauling
            // company. Any other company type marks the ticket as paper instead.
            if (company.CompanyTypeAsEnum == CompanyType.Trucking)
            {
                currentTicketBase.PrimaryTruckingCompanyId = user.CompanyId;
                currentTicketBase.HaulingCompanyId = user.CompanyId;
            }
            else
            {
                currentTicketBase.IsPaper = true;
            }

            currentTicketBase.UserApiKey = user.ApiKey;

            currentTicketBase.IsValid = true;
            // Records the lookup moment as UTC ticks.
            currentTicketBase.LookUpDateTime = DateTime.UtcNow.Ticks;
            // Resets the send and insert flags so the new ticket is not treated as already
            // submitted.
            isTicketAlreadySent = false;
            isTicketAlreadyInserted = false;

            currentTicketBase.ParentLoadRequestId = null;

            // With no gauger data, the opening gauger cell becomes available to Trucking users.
            associatedGaugerData = null;
            currentTicketBase.EffectiveCrudeTypeId = null;
            currentTicketBase.MeterId = 0;

            // The view model may not exist yet on the first run. When it does exist, it is rebound
            // to the new ticket.
            if (mainViewModel != null)
            {
                mainViewModel.BackingData = currentTicketBase;
            }

            ApplyTimeValues();
        }

        /// <summary>
        /// Asks for confirmation before leaving. The page is popped only on yes, and no action is
        /// given for no.
        /// </summary>
        private async Task HandleBackClicked()
        {
           
            string yesNoExit = Strings.Get("T_AreYouSureExit_TicketDetails");
            await Popup.ShowYesNoMessage(yesNoExit, async () => await PopAsync(), null);
            
        }

        /// <summary>
        /// Fills the ticket number from the trucker's reserved numbers, but only when local trucker
        /// data is registered. A number that is already set is never replaced.
        /// </summary>
        private void ApplyReservedTicketNumber()
        {
            if (Container.Has<LocalDataTrucker>())
            {
                var trucker = Container.Get<LocalDataTrucker>();
                var haveReservedNumbers = trucker.ReservedTicketNumbers.Count > 0;
                var ticketNumberIsEmpty = string.IsNullOrEmpty(currentTicketBase.SelveViaTicketNumber);
                if (haveReservedNumbers && ticketNumberIsEmpty)
                {
                    // Takes the first number in the reserved list.
                    currentTicketBase.SelveViaTicketNumber = trucker.ReservedTicketNumbers.First();
                }
            }
        }

        /// <summary>
        /// Applies only to valid tickets that use manual gauging. Any sales valve event still
        /// missing from the timer gets a default entry.
        /// </summary>
        private void AddMissingSalesValveSealTimes()
        {
            if (currentTicketBase.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.ManualGauging && currentTicketBase.IsValid == true)
            {
                var missingCloseValveTime = !TimerViewModel.RecordedTimes.Any(item => item.EventType == TimedEventType.SalesValveOff);
                var missingOpenValveTime = !TimerViewModel.RecordedTimes.Any(item => item.EventType == TimedEventType.SalesValveOn);

                if (missingCloseValveTime)
                {

                    // The close time defaults to the lease lookup time, falling back to the ticket
                    // start time. One of those two events must already be recorded, because
                    // `.Value` is taken on the result.
                    var timeToSet = TimerViewModel.RecordedTimes.FirstOrDefault(item => item.EventType == TimedEventType.LeaseLookUp)?.EventTimeUtc ?? TimerViewModel.RecordedTimes.FirstOrDefault(item => item.EventType == TimedEventType.TicketStart)?.EventTimeUtc;

                    TimerViewModel.AddOrUpdate(TimedEventType.SalesValveOff, timeToSet.Value, true);
                }

                if (missingOpenValveTime)
                {
                    // A missing open-valve event is added with no time.
                    TimerViewModel.AddOrUpdate(TimedEventType.SalesValveOn, null, true);
                }
            }
        }

        /// <summary>
        /// Missing sales valve times must be filled in before the credentials step runs.
        /// </summary>
        private async Task HandleMainPageNext()
        {
            AddMissingSalesValveSealTimes();
            await DecideOnCredentials();
        }

        /// <summary>
        /// Delegates to DecideMarketerClicked so it matches the Func&lt;Task&gt; shape used in the
        /// click map.
        /// </summary>
        private async Task HandleMarketerClicked()
        {
            await DecideMarketerClicked();
        }
    }
}
