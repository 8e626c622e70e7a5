/*
 * Runs a multi-page edit of a gauged ticket's tank heights and valve seals. StartFlow fills a
 * shared view model and the in-memory AllSeals list from the ticket, together with either an
 * expense configuration or a gauger ticket, and then pushes the main page. A valve click on that
 * page opens a seal-edit popup whose view model is built from AllSeals, GaugerBackingData and
 * DisagreementComments. The popup's Next writes seals, times and comments back into those lists
 * and redraws the main page from GetEffectiveSeals. userRole, mainTicket and GaugerBackingData are
 * set during StartFlow, and every later seal lookup reads them. Subclasses supply the open and
 * close height handlers, and callers subscribe to NextClicked to leave the page.
 */
using SelveVia.Dto;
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
using Xamarin.Forms;

namespace SelveVia.Flows
{
    public abstract class HeightSealsCombinedFlowBase : FlowBase
    {
        /// <summary>
        /// Created in CreateHeightSealsMainPage and redrawn with SetFrom after each valve edit, so
        /// a valve edit must come after StartFlow.
        /// </summary>
        private HeightSealsMainPageSkia heightSealsMainPage;
        /// <summary>
        /// Decides whether the open color cut is shown; the height section hides it only when this
        /// is Exclude.
        /// </summary>
        protected ColorCutRequirement colorCutRequirement;
        private EnterVolumeOrGaugeHeight volumeOrHeight;
        /// <summary>
        /// Set in InitializeFlowModels. Every Seal.GetSealType call in this class passes it, so the
        /// seal types looked up and written depend on the role given to StartFlow.
        /// </summary>
        private UserRole userRole;
        /// <summary>
        /// Set in StartFlowInternal; each valve edit view model takes its TimeZoneId from it.
        /// </summary>
        protected IGaugedTicket mainTicket;
        /// <summary>
        /// Backing fields for the sales valve times. CreateValveSealEditViewModel writes them
        /// directly, so loading a stored time does not raise the edited flags.
        /// </summary>
        private DateTime? salesOffTimeUtc;
        private DateTime? salesOnTimeUtc;

        public HeightSealsPageViewModel HeightSealsMainPageViewModel { get; private set; }
        /// <summary>
        /// Working seal list, filled from the ticket at start and changed by ApplyValve. In
        /// GetEffectiveSeals each entry replaces any gauger seal with the same seal type and valve
        /// type.
        /// </summary>
        public List<Seal> AllSeals { get; private set; } = new List<Seal>();
        /// <summary>
        /// ApplyDisagreementComments removes existing entries before it adds one, so each
        /// disagreement location holds at most one comment.
        /// </summary>
        public List<DisagreementCommentModelShared> DisagreementComments { get; private set; } = new List<DisagreementCommentModelShared>();
        /// <summary>
        /// Stays null on the expense-ticket path, which several seal lookups test for through
        /// null-conditional access.
        /// </summary>
        protected GaugerTicketModelBase GaugerBackingData { get; set; }

        protected abstract Task OnOpenHeightClicked();

        protected abstract Task OnCloseHeightClicked();

        public LoadingOrDelivering LoadingOrDelivery { get; set; }

        public DateTime? SalesValveOffTimeUtc
        {
            get
            {
                return this.salesOffTimeUtc;
            }
            set
            {
                // Only the year, month, day, hour and minute are compared. For example, a change
                // from 10:15:05 to 10:15:40 keeps the old value and leaves the flag alone. A
                // change between null and a value counts as an edit, but null to null does not.
                if (value?.Hour != this.salesOffTimeUtc?.Hour || value?.Minute != this.salesOffTimeUtc?.Minute || value?.Day != this.salesOffTimeUtc?.Day || value?.Month != this.salesOffTimeUtc?.Month || value?.Year != this.salesOffTimeUtc?.Year)
                {
                    // Nothing in this class resets this flag once it is set.
                    this.SealsOffTimeWasEdited = true;
                    this.salesOffTimeUtc = value;
                }
            }
        }
        public bool SealsOnTimeWasEdited = false;
        public bool SealsOffTimeWasEdited = false;

        public DateTime? SalesValveOnTimeUtc
        {
            get
            {
                return this.salesOnTimeUtc;
            }
            set
            {
                // Same minute-level comparison as the off time, applied to the on time and its own
                // flag.
                if (value?.Hour != this.salesOnTimeUtc?.Hour || value?.Minute != this.salesOnTimeUtc?.Minute || value?.Day != this.salesOnTimeUtc?.Day || value?.Month != this.salesOnTimeUtc?.Month || value?.Year != this.salesOnTimeUtc?.Year)
                {
                    this.SealsOnTimeWasEdited = true;
                    this.salesOnTimeUtc = value;
                }
            }
        }

        /// <summary>
        /// Raised by OnMainPageNextClicked when the main page's Next is pressed.
        /// </summary>
        public event Func<Task> NextClicked;

        public HeightSealsCombinedFlowBase(EnterVolumeOrGaugeHeight volumeOrHeight, HeightSealsPageViewModel viewModel, ColorCutRequirement colorCutRequirement) :
            base(true)
        {
            // Kept until InitializeFlowModels copies it onto the view model.
            this.volumeOrHeight = volumeOrHeight;
            this.HeightSealsMainPageViewModel = viewModel;
            this.colorCutRequirement = colorCutRequirement;
        }

        /// <summary>
        /// For expense tickets
        /// </summary>
        public async Task StartFlow(UserRole userRole, IGaugedTicket ticket, ExpenseTicketConfiguration configuration)
        {
            // The expense path requires a configuration and passes no gauger ticket.
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }
            await this.StartFlowInternal(userRole, ticket, null, configuration);
        }

        /// <summary>
        /// For gauger tickets (non expense)
        /// </summary>
        public async Task StartFlow(UserRole userRole, IGaugedTicket ticket, GaugerTicketModelBase gaugerTicket)
        {
            // The gauger path passes a null configuration, so InitializeFlowModels skips the
            // configuration-driven required and available flags.
            await this.StartFlowInternal(userRole, ticket, gaugerTicket, null);
        }

        protected virtual async System.Threading.Tasks.Task StartFlowInternal(
            UserRole userRole,
            IGaugedTicket ticket,
            GaugerTicketModelBase gaugerTicket,
            ExpenseTicketConfiguration configuration)
        {
            //Display wait spinner
            this.TrackMethod(nameof(StartFlowInternal));
            // These two must be assigned before InitializeFlowModels, which reads
            // GaugerBackingData to set HasGaugerData.
            this.mainTicket = ticket;
            this.GaugerBackingData = gaugerTicket;
            // The spinner stays up through loading and is hidden by GoToHeightSealsMainPage only
            // after the main page has been pushed.
            var spinner = await this.Popup.ShowSpinner(Strings.Get("T_GettingTankInfo_HeightSealsFlow"));

            await this.InitializeFlowModels(userRole, ticket, gaugerTicket, configuration);

            await this.GoToHeightSealsMainPage(spinner);
        }

        private async Task GoToHeightSealsMainPage(SpinnerPopup spinner)
        {
            // The page has to be built and wired before it is pushed, so that its events already
            // reach this flow.
            await this.CreateHeightSealsMainPage();
            await this.PushPageAsync(this.heightSealsMainPage);
            await this.Popup.HideSpinner(spinner);
        }

        private async Task CreateHeightSealsMainPage()
        {
            this.heightSealsMainPage = new HeightSealsMainPageSkia(this.HeightSealsMainPageViewModel);
            // The page is constructed on the calling thread; filling it with seals and attaching
            // its handlers run inside Task.Run.
            await Task.Run(() =>
            {
                var seals = this.GetEffectiveSeals();
                this.heightSealsMainPage.SetFrom(seals);
                this.heightSealsMainPage.Title = Strings.Get("T_Title_HeightSealsFlow");
                // Each valve click opens the seal-edit popup for that valve through
                // HandleValveEditClicked.
                this.heightSealsMainPage.ValveClicked += valveType => this.HandleValveEditClicked(valveType);
                this.heightSealsMainPage.OpenHeightClicked += (not, used) => this.OnOpenHeightClicked();
                this.heightSealsMainPage.CloseHeightClicked += (not, used) => this.OnCloseHeightClicked();
                this.heightSealsMainPage.NextClicked += OnMainPageNextClicked;
                // Back pops the navigation stack directly and does not go through this flow's own
                // PopAsync.
                this.heightSealsMainPage.BackClicked += Container.Get<INavigation>().PopAsync;
            });
        }

        protected virtual async Task OnMainPageNextClicked()
        {
            // Raises NextClicked and waits for the subscriber's task.
            await this.NextClicked.Invoke();
        }

        protected async Task InitializeFlowModels(
            UserRole userRole,
            IGaugedTicket ticket,
            GaugerTicketModelBase gaugerTicket,
            ExpenseTicketConfiguration configuration)
        {
            // All model setup runs inside Task.Run, so the view model properties are set off the
            // calling thread.
            await Task.Run(() =>
            {
                // Apply config first, so we can overwrite with gaugerData if both are present.
                if (configuration != null)
                {
                    // True only for a rejected water ticket. In that case requirements are turned
                    // off and only availability is taken from the configuration.
                    var shouldUseGaugerDataForNaThis = false;
                    if (ticket is WaterTicketModel waterTicket)
                    {
                        this.HeightSealsMainPageViewModel.IsWaterTicket = true;
                        this.HeightSealsMainPageViewModel.TicketIsRejected = waterTicket.IsRejected;
                        shouldUseGaugerDataForNaThis = waterTicket.IsRejected;
                    }
                    else
                    {
                        this.HeightSealsMainPageViewModel.IsWaterTicket = false;

                        if (ticket is TicketBase tb)
                        {
                            // For other ticket bases, the ticket counts as rejected when IsValid
                            // is false.
                            this.HeightSealsMainPageViewModel.TicketIsRejected = tb.IsValid == false;
                        }
                    }

                    // Example: for a rejected water ticket with nonzero SealsFlags, seals become
                    // available but not required, and volume likewise becomes not required.
                    if (shouldUseGaugerDataForNaThis)
                    {
                        // The user rejected this ticket when the ticket was originally recorded, and is now changing/complete it. Use the original gauger data for unrequired/unavailable
                        // values
                        this.HeightSealsMainPageViewModel.AreSealsRequired = false;
                        // Availability means any bit of the flag value is set; a zero value leaves
                        // the item unavailable.
                        this.HeightSealsMainPageViewModel.AreSealsAvailable = (uint)configuration.SealsFlags > 0;
                        this.HeightSealsMainPageViewModel.ClosingColorCutFlags = configuration.ClosingColorCutFlags;
                        this.HeightSealsMainPageViewModel.IsVolumeRequired = false;
                        this.HeightSealsMainPageViewModel.AreEitherHeightOrVolumeAvailable = (uint)configuration.VolumeMeasurementFlags > 0;


                    }
                    else
                    {
                        this.HeightSealsMainPageViewModel.AreSealsRequired = configuration.SealsFlags.IsRequired();
                        this.HeightSealsMainPageViewModel.AreSealsAvailable = (uint)configuration.SealsFlags > 0;
                        this.HeightSealsMainPageViewModel.ClosingColorCutFlags = configuration.ClosingColorCutFlags;
                        this.HeightSealsMainPageViewModel.IsVolumeRequired = configuration.VolumeMeasurementFlags.IsRequired();
                        this.HeightSealsMainPageViewModel.AreEitherHeightOrVolumeAvailable = (uint)configuration.VolumeMeasurementFlags > 0;
                    }
                }

                // The role branch runs after the configuration block, so it can override
                // AreEitherHeightOrVolumeAvailable for a manual-gauging ixleria.
                if (userRole is UserRole.RtmTrucker)
                {
                    this.HeightSealsMainPageViewModel.FirstLiquidRemoved = WaterOrOil.Oil;
                    this.HeightSealsMainPageViewModel.IsIxleRia = true;
                    // For a manual-gauging ixleria, height or volume counts as available only
                    // when the ticket is valid, whatever the configuration said.
                    if (ticket is IxleRiaModel ixleRia && ixleRia.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.ManualGauging)
                    {
                        this.HeightSealsMainPageViewModel.AreEitherHeightOrVolumeAvailable = ixleRia.IsValid == true;
                    }
                }
                else
                {
                    this.HeightSealsMainPageViewModel.FirstLiquidRemoved = WaterOrOil.Water;
                    // A water ticket whose product type reports grindout has oil as its first
                    // removed liquid; otherwise water is removed first.
                    if (ticket is WaterTicketModel waterTicket && Container.Get<IFinder>().GetProductTypeById(waterTicket.ProductTypeId)?.HasGrindoutOnWaterTicket() == true)
                    {
                        this.HeightSealsMainPageViewModel.FirstLiquidRemoved = WaterOrOil.Oil;
                    }
                }

                this.HeightSealsMainPageViewModel.EnterVolumeOrGaugeHeight = this.volumeOrHeight;
                this.HeightSealsMainPageViewModel.UserRole = userRole;
                this.userRole = userRole;
                // Reads the field set in StartFlowInternal, so this is false on the expense path.
                this.HeightSealsMainPageViewModel.HasGaugerData = this.GaugerBackingData != null;

                // The ticket is applied after the flags above, and gauger data is applied after
                // the ticket, so the gauger opening height can replace the ticket's.
                this.HeightSealsMainPageViewModel.SetFrom(ticket);

                if (gaugerTicket != null)
                {
                    this.ApplyGaugerTicketToFlowModel(gaugerTicket, ticket as IxleRiaModel);
                }

                // The open color cut is shown for every requirement except Exclude.
                this.HeightSealsMainPageViewModel.HeightInformationStackViewModel.ShouldShowOpenColorCut = this.colorCutRequirement != ColorCutRequirement.Exclude;

                var xmlManager = Container.Get<IXmlManager>();
                // AllSeals receives the Clone result for each of the ticket's seals, not the
                // ticket's own seal items. Later edits are made on this list.
                this.AllSeals.AddRange(ticket.AllSeals.Select(item => xmlManager.Clone(item)));
            });

        }

        /// <summary>
        /// The ixleRia argument comes from an "as" cast. A non-ixleria therefore arrives as
        /// null, and the DisagreementComments access throws.
        /// </summary>
        private void ApplyGaugerTicketToFlowModel(GaugerTicketModelBase gaugerTicket, IxleRiaModel ixleRia)
        {
            // The gauger opening height is copied only when the ixleria has no OpeningTankHeight
            // disagreement comment; a recorded disagreement keeps the ticket's own height.
            if (!ixleRia.DisagreementComments.Any(item => item.DisagreementType == "OpeningTankHeight"))
            {
                this.HeightSealsMainPageViewModel.HeightInformationStackViewModel.OpeningTankHeightInches
                    = gaugerTicket.OpeningTankInches;
            }
        }

        private async Task HandleValveEditClicked(ValveTypes valveType)
        {
            this.TrackMethod(nameof(this.HandleValveEditClicked));
            // The view model is built from the current AllSeals, so it reflects edits already made
            // to other valves in this flow.
            var viewModel = this.CreateValveSealEditViewModel(valveType, this.AllSeals);
            // The page receives UserRole.NotSpecified, while the view model gets the flow's role
            // through SetFrom.
            var valvePage = new ValveSealsEditPopupPage(UserRole.NotSpecified, valveType, isIxleRia: this.HeightSealsMainPageViewModel.IsIxleRia);
            // The Next handler captures this view model, and HandleValveEntryNext reads the user's
            // edits from it.
            valvePage.NextClicked += () => this.HandleValveEntryNext(viewModel);
            valvePage.BindingContext = viewModel;
            valvePage.Title = Strings.Get("T_ValveSealsTitle_HeightSealsFlow");
            await this.PushPageAsync(valvePage);
        }

        private ValveSealsEditViewModel CreateValveSealEditViewModel(ValveTypes valveType, IEnumerable<Seal> existingSeals)
        {
            var vm = new ValveSealsEditViewModel();
            vm.SetFrom(this.userRole, valveType);
            vm.TimeZoneId = this.mainTicket.TimeZoneId;
            // Each seal slot (On, Off, Reopen) is matched in AllSeals and in the gauger seals by
            // both valve type and the role-specific seal type.
            var onSealType = Seal.GetSealType(OnOffOpen.On, valveType, this.userRole);
            var onSeal = existingSeals.FirstOrDefault(item => item.ValveType == valveType && item.SealType == onSealType);
            vm.EffectiveOnSeal = onSeal?.SealValue;

            if (this.userRole == UserRole.RtmTrucker && valveType == ValveTypes.Sales)
            {
                // For a trucker's sales valve, gauger on seals whose value is "N/A" are skipped,
                // so the first real value is shown instead.
                vm.OnSealGaugerData = this.GaugerBackingData?.Seals
                    .FirstOrDefault(item => item.ValveType == valveType && item.SealType == onSealType && item.SealValue != "N/A")
                    ?.SealValue;

                vm.DurationDisplayPrefix = Strings.Get("T_LoadingTime_HeightSealsFlow");

                vm.IsRequired = true; // Ixlerias from truckers really don't use this flow. But this implicitly treats loads this way now
            }
            else
            {
                vm.OnSealGaugerData = this.GaugerBackingData?.Seals
                .FirstOrDefault(item => item.ValveType == valveType && item.SealType == onSealType)
                    ?.SealValue;
            }

            // The N/A switch starts on only when the effective value is exactly "N/A".
            vm.IsOnButtonNASwitchToggled = vm.EffectiveOnSeal == "N/A";

            // The comment lookup runs only when the valve and seal type map to a disagreement
            // location.
            if (onSealType != null && DisagreementLocationsShared.HasDisagreementLocation(valveType, onSealType.Value))
            {
                var onSealComment = DisagreementComments.FirstOrDefault(x => x.DisagreementType == DisagreementLocationsShared.GetDisagreementLocation(valveType, onSealType.Value));
                if (onSealComment != null)
                {
                    vm.OnSealDisagreementComment = onSealComment.Comments;
                }
                else
                {
                    // The user created this ticket before as a gauger. Thus, we should use the disagreement data stored on the gauger ticket
                    if (this.GaugerBackingData != null)
                    {
                        // When there is no stored comment but gauger data exists, the effective
                        // seal is replaced with the gauger's value, which may be null.
                        vm.EffectiveOnSeal = vm.OnSealGaugerData;
                    }
                }
            }

            // The Off slot follows the same steps as the On slot but has no trucker "N/A" filter.
            var offSealType = Seal.GetSealType(OnOffOpen.Off, valveType, this.userRole);
            var offSeal = existingSeals.FirstOrDefault(item => item.ValveType == valveType && item.SealType == offSealType);
            vm.EffectiveOffSeal = offSeal?.SealValue;
            vm.OffSealGaugerData = this.GaugerBackingData?.Seals
                .FirstOrDefault(item => item.ValveType == valveType && item.SealType == offSealType)
                ?.SealValue;

            vm.IsOffButtonNASwitchToggled = vm.EffectiveOffSeal == "N/A";

            if (offSealType != null && DisagreementLocationsShared.HasDisagreementLocation(valveType, offSealType.Value))
            {
                var offSealComment = DisagreementComments.FirstOrDefault(x => x.DisagreementType == DisagreementLocationsShared.GetDisagreementLocation(valveType, offSealType.Value));
                if (offSealComment != null)
                {
                    vm.OffSealDisagreementComment = offSealComment.Comments;
                }
                else
                {
                    // The user created this ticket before as a gauger. Thus, we should use the disagreement data stored on the gauger ticket
                    if (this.GaugerBackingData != null)
                    {
                        vm.EffectiveOffSeal = vm.OffSealGaugerData;
                    }
                }
            }

            // The Reopen slot repeats the same steps, and its AllSeals entry is not kept in a
            // local variable.
            var reopenSealType = Seal.GetSealType(OnOffOpen.Reopen, valveType, this.userRole);
            vm.EffectiveReopenSeal = existingSeals.FirstOrDefault(item => item.ValveType == valveType && item.SealType == reopenSealType)?.SealValue;
            vm.ReopenSealGaugerData = this.GaugerBackingData?.Seals
                .FirstOrDefault(item => item.ValveType == valveType && item.SealType == reopenSealType)
                ?.SealValue;

            vm.IsReopenButtonNASwitchToggled = vm.EffectiveReopenSeal == "N/A";

            if (reopenSealType != null && DisagreementLocationsShared.HasDisagreementLocation(valveType, reopenSealType.Value))
            {
                var reopenSealComment = this.DisagreementComments.FirstOrDefault(x => x.DisagreementType == DisagreementLocationsShared.GetDisagreementLocation(valveType, reopenSealType.Value));
                if (reopenSealComment != null)
                {
                    vm.ReopenSealDisagreementComment = reopenSealComment.Comments;
                }
                else
                {
                    // The user created this ticket before as a gauger. Thus, we should use the disagreement data stored on the gauger ticket
                    if (this.GaugerBackingData != null)
                    {
                        vm.EffectiveReopenSeal = vm.ReopenSealGaugerData;
                    }
                }
            }

            // Manual start and end times exist only for a trucker's sales valve. Start is tied to
            // the Off seal (offSeal) and end to the On seal (onSeal).
            vm.CanEnterManualStartEndTime = this.userRole == UserRole.RtmTrucker && valveType == ValveTypes.Sales;

            // Only a trucker's sales valve fills in dates and times, and only here are the sales
            // time fields reset.
            if (vm.CanEnterManualStartEndTime)
            {
                DateTime? startDateTimeLocal = null;
                DateTime? endDateTimeLocal = null;

                // If seal times are set, update local date&time strings
                if (offSeal?.RecordedDateTimeUtc != null)
                {
                    // The recorded UTC time is shown in the device's local date and time, then
                    // converted back to UTC for the backing field.
                    startDateTimeLocal = offSeal.RecordedDateTimeUtc.Value.ToLocalTime();

                    vm.StartDateLocal = startDateTimeLocal?.Date;
                    vm.StartTimeLocal = startDateTimeLocal?.TimeOfDay;
                    // Writing the field rather than the property keeps SealsOffTimeWasEdited
                    // unchanged, so loading a time does not count as an edit.
                    this.salesOffTimeUtc = startDateTimeLocal?.ToUniversalTime();
                }
                else
                {
                    // With no recorded time, the date defaults to today's local date and the time
                    // is left blank.
                    var startingTimeOfTicket = DateTime.Now.Date;
                    vm.StartDateLocal = startingTimeOfTicket;
                    vm.StartTimeLocal = null;
                    this.salesOffTimeUtc = null;
                }


                if (onSeal?.RecordedDateTimeUtc != null)
                {
                    // The end time is taken from the On seal, just as the start time comes from
                    // the Off seal.
                    endDateTimeLocal = onSeal.RecordedDateTimeUtc.Value.ToLocalTime();

                    vm.EndDateLocal = endDateTimeLocal?.Date;
                    vm.EndTimeLocal = endDateTimeLocal?.TimeOfDay;
                    this.salesOnTimeUtc = endDateTimeLocal?.ToUniversalTime();
                }
                else
                {
                    var endingTimeOfTicket = DateTime.Now.Date;
                    vm.EndDateLocal = endingTimeOfTicket;
                    vm.EndTimeLocal = null;
                    this.salesOnTimeUtc = null;
                }

            }
            return vm;
        }

        /// <summary>
        /// Commits one valve popup: it stores times, seals and comments, then closes the popup and
        /// redraws the main page.
        /// </summary>
        private async Task HandleValveEntryNext(ValveSealsEditViewModel viewModel)
        {
            var valveType = viewModel.ValveType;
            var canEnterValveTiming = viewModel.CanEnterManualStartEndTime;

            if (canEnterValveTiming)
            {
                // Lifted DateTime? plus TimeSpan? addition gives null if either part is null. For
                // example, a midnight date plus 14:30 becomes that day at 14:30 local time before
                // conversion to UTC.
                this.SalesValveOffTimeUtc = (viewModel.StartDateLocal + viewModel.StartTimeLocal)?.ToUniversalTime();
                // Going through the property setters here marks the times as edited when they
                // differ to the minute.
                this.SalesValveOnTimeUtc = (viewModel.EndDateLocal + viewModel.EndTimeLocal)?.ToUniversalTime();
            }

            // Apply
            this.ApplyValve(viewModel.EffectiveOnSeal, valveType, OnOffOpen.On, canEnterValveTiming ? SalesValveOnTimeUtc : null);
            // When timing is allowed, the On and Off seals take the sales times just set;
            // otherwise ApplyValve stamps them with UtcNow. The reopen seal always gets UtcNow.
            this.ApplyValve(viewModel.EffectiveOffSeal, valveType, OnOffOpen.Off, canEnterValveTiming ? SalesValveOffTimeUtc : null);
            this.ApplyValve(viewModel.EffectiveReopenSeal, valveType, OnOffOpen.Reopen);

            // Comments are applied after the seals, and the view model's comment fields are
            // cleared afterwards.
            this.ApplyDisagreementComments(viewModel);

            // The popup is popped before the redraw, so the main page is shown again with the
            // updated seals.
            await this.PopAsync();

            var seals = this.GetEffectiveSeals();
            this.heightSealsMainPage.SetFrom(seals);
        }

        private void ApplyDisagreementComments(ValveSealsEditViewModel viewModel)
        {
            // For each seal slot that has a disagreement location, the old comment is removed, and
            // a new one with the current UTC time is added only if text was entered.
            var offSealType = Seal.GetSealType(OnOffOpen.Off, viewModel.ValveType, viewModel.UserRole);

            if (offSealType != null && DisagreementLocationsShared.HasDisagreementLocation(viewModel.ValveType, offSealType.Value))
            {
                var disagreementType = DisagreementLocationsShared.GetDisagreementLocation(viewModel.ValveType, offSealType.Value);

                // Removing first means that clearing the text in the popup deletes the stored
                // comment.
                this.DisagreementComments.RemoveAll(x => x.DisagreementType == disagreementType);

                if (!string.IsNullOrWhiteSpace(viewModel.OffSealDisagreementComment))
                {
                    this.DisagreementComments.Add(new DisagreementCommentModelShared
                    {
                        DisagreementType = disagreementType,
                        Comments = viewModel.OffSealDisagreementComment,
                        CommentTimeUtc = DateTime.UtcNow
                    });
                }
            }

            var onSealType = Seal.GetSealType(OnOffOpen.On, viewModel.ValveType, viewModel.UserRole);

            // The On slot tests its text with IsNullOrEmpty, while the Off and Reopen slots use
            // IsNullOrWhiteSpace.
            if (onSealType != null && DisagreementLocationsShared.HasDisagreementLocation(viewModel.ValveType, onSealType.Value))
            {
                var disagreementType = DisagreementLocationsShared.GetDisagreementLocation(viewModel.ValveType, onSealType.Value);

                this.DisagreementComments.RemoveAll(x => x.DisagreementType == disagreementType);

                if (!string.IsNullOrEmpty(viewModel.OnSealDisagreementComment))
                {
                    this.DisagreementComments.Add(new DisagreementCommentModelShared
                    {
                        DisagreementType = disagreementType,
                        Comments = viewModel.OnSealDisagreementComment,
                        CommentTimeUtc = DateTime.UtcNow
                    });
                }
            }

            // The Reopen slot follows the same remove-then-add steps as the other two.
            var reopenSealType = Seal.GetSealType(OnOffOpen.Reopen, viewModel.ValveType, viewModel.UserRole);

            if (reopenSealType != null && DisagreementLocationsShared.HasDisagreementLocation(viewModel.ValveType, reopenSealType.Value))
            {
                var disagreementType = DisagreementLocationsShared.GetDisagreementLocation(viewModel.ValveType, reopenSealType.Value);

                this.DisagreementComments.RemoveAll(x => x.DisagreementType == disagreementType);

                if (!string.IsNullOrWhiteSpace(viewModel.ReopenSealDisagreementComment))
                {
                    this.DisagreementComments.Add(new DisagreementCommentModelShared
                    {
                        DisagreementType = disagreementType,
                        Comments = viewModel.ReopenSealDisagreementComment,
                        CommentTimeUtc = DateTime.UtcNow
                    });
                }
            }

            // Processed, clear for saving on next valve
            viewModel.OffSealDisagreementComment = viewModel.OnSealDisagreementComment = viewModel.ReopenSealDisagreementComment = null;
        }

        /// <summary>
        /// Inserts, updates or removes one seal in AllSeals, matched by seal type and valve type.
        /// </summary>
        private void ApplyValve(string sealValue, ValveTypes valveType, OnOffOpen onOffOpen, DateTime? overridingTime = null)
        {
            // UtcNow is used unless a caller supplies a time, as HandleValveEntryNext does for a
            // trucker's sales times.
            var dateTimeNow = DateTime.UtcNow;
            if (overridingTime != null)
            {
                dateTimeNow = overridingTime.Value;
            }
            var sealType = Seal.GetSealType(onOffOpen, valveType, this.userRole);
            // A null or empty value removes every matching seal, so clearing a field deletes the
            // seal instead of storing an empty one.
            if (string.IsNullOrEmpty(sealValue))
            {
                this.AllSeals.RemoveAll(item => item.SealType == sealType && item.ValveType == valveType);
                return;
            }

            // When the seal is missing it is created and added; when it exists it is updated in
            // place. Either way its value and recorded time are then set.
            var seal = this.AllSeals.FirstOrDefault(item => item.SealType == sealType && item.ValveType == valveType);

            if (seal == null)
            {
                seal = new Seal
                {
                    SealType = (SealTypes)sealType,
                    ValveType = valveType
                };

                this.AllSeals.Add(seal);
            }
            seal.SealValue = sealValue;
            seal.RecordedDateTimeUtc = dateTimeNow;
        }

        /// <summary>
        /// Builds the seal list the main page shows: gauger seals with non-empty values, after the
        /// trucker rules, with each AllSeals entry taking the place of the same seal type and valve
        /// type.
        /// </summary>
        public List<Seal> GetEffectiveSeals()
        {
            // Not all seals are stored back in the data model until the ticket is saved. Instead they sit in this memory model
            var seals = this.GaugerBackingData?.Seals.Where(x => !string.IsNullOrEmpty(x.SealValue)).ToList() ?? new List<Seal>();

            // The trucker rules act on the gauger seals only, before AllSeals is merged in.
            if (this.userRole is UserRole.RtmTrucker)
            {
                // Then there are special rules for RTM truckers.
                var onSealType = Seal.GetSealType(OnOffOpen.On, ValveTypes.Sales, this.userRole);
                // Gauger on seals of the sales valve that hold "N/A" are dropped for truckers.
                seals.RemoveAll(x => x.SealType == onSealType && x.SealValue == "N/A");


                // Set the start and end times and load times if needed
                var openSeal = seals.FirstOrDefault(item => item.SealType == SealTypes.Open && item.ValveType == ValveTypes.Sales);
                // When a sales Open seal exists it is stamped with the current UTC time, and a
                // sales Close seal gets that time plus 30 minutes. For example, 12:00 gives 12:30.
                if (openSeal != null)
                {
                    var currentDateTime = DateTime.UtcNow;
                    openSeal.RecordedDateTimeUtc = currentDateTime;

                    var closeSeal = seals.FirstOrDefault(item => item.SealType == SealTypes.Close && item.ValveType == ValveTypes.Sales);
                    if (closeSeal != null)
                    {
                        closeSeal.RecordedDateTimeUtc = currentDateTime.AddMinutes(30);
                    }
                }
            }

            // Merging AllSeals last makes edits win. For example, a gauger sales Off seal "123"
            // and an AllSeals sales Off seal "456" give one entry, "456".
            foreach (var seal in this.AllSeals)
            {
                seals.RemoveAll(item => item.SealType == seal.SealType && item.ValveType == seal.ValveType);
                seals.Add(seal);
            }

            return seals;
        }

        public async Task PopAllFlowPages()
        {
            // Delegates to ExitFlow to leave every page of this flow.
            await this.ExitFlow();
        }
    }
}
