/*
 * Coordinates the tank height steps of a ticket's height-and-seals screen: it builds and keeps an
 * opening and a closing TankHeightViewModelRtm, launches EditHeightFlowRtm for the open or close
 * page, and copies the values that flow applies back onto the main page view model. The start
 * methods set mainTicket and GaugerBackingData first, because currentTicket and the manual-gauger
 * checks read them. An opening-gauger selection flow can be launched from the edit flow or at
 * start, and its result is written into the opening view model. Before the main page's Next is
 * handed to the base class, a missing opening measure is filled from the gauger data.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using IxleRia.Flows;
using IxleRia.ViewModels;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.ViewModels;
using Xamarin.Forms;
using IxleRia.Pages;
using Rg.Plugins.Popup.Extensions;
using SelveVia.Interfaces;
using OpenOrClose = SelveVia.ViewModels.OpenOrClose;

namespace SelveVia.Flows
{
    public class HeightSealsCombinedFlowRtm : HeightSealsCombinedFlowBase
    {
        /// <summary>
        /// Casts the base ticket with as, so this is null whenever mainTicket is not an
        /// IxleRiaModel.
        /// </summary>
        IxleRiaModel currentTicket => mainTicket as IxleRiaModel;


        public string TicketTypeTitleText { get; set; }

        public bool IsSplitTicket { get; set; }

        public TankHeightViewModelRtm OpenTankHeightViewModel { get; private set; }

        public TankHeightViewModelRtm CloseTankHeightViewModel { get; private set; }

        public CompanyType CurrentUserCompanyType { get; set; }

        /// <summary>
        /// Passes ColorCutRequirement.Exclude to the base flow for every instance of this class.
        /// </summary>
        public HeightSealsCombinedFlowRtm(EnterVolumeOrGaugeHeight volumeOrHeight, HeightSealsPageViewModel viewModel)
            : base(volumeOrHeight, viewModel, ColorCutRequirement.Exclude)
        {
        }

        protected override async Task StartFlowInternal(UserRole userRole, IGaugedTicket ticket, GaugerTicketModelBase gaugerTicket, ExpenseTicketConfiguration configuration)
        {
            await base.StartFlowInternal(userRole, ticket, gaugerTicket, configuration);

            // A ticket counts as manually gauged only when gauger data is attached and the
            // ticket's measurement method is ManualGauging.
            var isManualGaugerTicket = GaugerBackingData != null && currentTicket.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.ManualGauging;
            
            // Null when the ticket has no valid tank or that tank has no BSW depth.
            HeightSealsMainPageViewModel.HeightInformationStackViewModel.OpeningColorCutHeightInches = currentTicket.ValidTank?.BswDepthInInches;

            // Also true when the opening view model does not exist yet, since the null-conditional
            // makes TotalSelectedInches read as null. A manual gauger ticket is therefore
            // (re)initialized until it holds an opening height.
            if (isManualGaugerTicket && OpenTankHeightViewModel?.TotalSelectedInches == null)
            {
                CreateAndInitializeOpenTankHeightViewModel(isManualGaugerTicket);
                HeightSealsMainPageViewModel.HeightInformationStackViewModel.OpeningTankHeightInches = OpenTankHeightViewModel.TotalSelectedInches;

                HeightSealsMainPageViewModel.CurrentDisplay = OpenOrClose.Open;
            }
            else
            {
                // In the other case, the opening view model is only built the first time, and only
                // if the ticket already stores an opening total.
                if (OpenTankHeightViewModel == null && currentTicket?.OpenTankMeasure?.TotalInches != null)
                {
                    CreateAndInitializeOpenTankHeightViewModel(isManualGaugerTicket);
                    HeightSealsMainPageViewModel.HeightInformationStackViewModel.OpeningTankHeightInches = OpenTankHeightViewModel.TotalSelectedInches;

                    HeightSealsMainPageViewModel.CurrentDisplay = OpenOrClose.Open;
                }


            }

            // Refreshed whether or not an opening view model was created, so the ratios and
            // open/close buttons match the current heights.
            HeightSealsMainPageViewModel.RefreshRatios();
            HeightSealsMainPageViewModel.RefreshShowOpenCloseViewButtons();
        }


        public async Task StartOnOpeningGaugerPage(UserRole userRole, IGaugedTicket ticket, GaugerTicketModelBase gaugerTicket)
        {
            TrackMethod();
            // Assigned before InitializeFlowModels because currentTicket and the gauger checks
            // depend on these fields.
            mainTicket = ticket;
            GaugerBackingData = gaugerTicket;
            await InitializeFlowModels(userRole, ticket, gaugerTicket, null);
            // Skip the open height start page and jump right over to opening gauger select flow.
            await GoToSelectOpeningGaugerFlow();
        }

        public async Task StartOnOpenHeightPage(UserRole userRole, IGaugedTicket ticket, GaugerTicketModelBase gaugerTicket, Action afterFinished)
        {
            TrackMethod();
            mainTicket = ticket;
            GaugerBackingData = gaugerTicket;
            await InitializeFlowModels(userRole, ticket, gaugerTicket, null);
            await OnOpenHeightClickedInternal(afterFinished);
        }

        public async Task StartOnCloseHeightPage(UserRole userRole, IGaugedTicket ticket, GaugerTicketModelBase gaugerTicket, Action afterFinished)
        {
            TrackMethod();
            mainTicket = ticket;
            GaugerBackingData = gaugerTicket;
            bool isManualGaugerTicket = GaugerBackingData != null && currentTicket.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.ManualGauging;

            // Ensure the open tank measurement data exists before entering this flow. Grab it from the other flow.
            CreateAndInitializeOpenTankHeightViewModel(isManualGaugerTicket);

            await InitializeFlowModels(userRole, ticket, gaugerTicket, null);
            await OnCloseHeightClickedInternal(afterFinished);
        }

        protected override async Task OnOpenHeightClicked()
        {
            await OnOpenHeightClickedInternal();
        }

        private async Task OnOpenHeightClickedInternal(Action afterFinished = null)
        {
            bool isManualGaugerTicket = GaugerBackingData != null && currentTicket.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.ManualGauging;

            if (OpenTankHeightViewModel == null)
            {
                // This is how we know the correct starting point for tank measurements.
                // The first time this is run we have to setup a new TankHeightViewModel object.
                // The data that was previously entered is stored in the current ticket model.
                CreateAndInitializeOpenTankHeightViewModel(isManualGaugerTicket);
            }


            // Both view models are passed, so the edit flow can move between the open and close
            // pages with the current values.
            EditHeightFlowRtm flow = new EditHeightFlowRtm(currentTicket, GaugerBackingData, OpenTankHeightViewModel, CloseTankHeightViewModel, TicketTypeTitleText)
            { TimerViewModel = TimerViewModel };

            if (afterFinished != null)
                flow.FlowFinished += (not, used) => { afterFinished(); };

            flow.ManualGaugerButtonClicked += async (not, used) =>
            {
                // Passing null makes GoToSelectOpeningGaugerFlow fall back to
                // HandleSelectOpeningGaugerFinished.
                await DoOnce<Action<OpeningGaugerFlowViewModel>>(GoToSelectOpeningGaugerFlow, null);
            };

            flow.ApplyChangedValues += HandleHeightFlowFinished;

            // If a closing height has already been entered, CloseHeight is passed as the second
            // page argument; otherwise OpenHeight is passed.
            EditHeightFlowRtm.Pages switchCurrentPage = HeightSealsMainPageViewModel.HeightInformationStackViewModel.ClosingTankHeightInches != null ? EditHeightFlowRtm.Pages.CloseHeight : EditHeightFlowRtm.Pages.OpenHeight;
            

            await flow.Start(EditHeightFlowRtm.Pages.OpenHeight, switchCurrentPage);
        }

        /// <summary>
        /// Creates the opening view model on the first call only. Every call then refreshes it from
        /// the current ticket, the load request and the tank.
        /// </summary>
        void CreateAndInitializeOpenTankHeightViewModel(bool considerGaugerTicket)
        {
            if (OpenTankHeightViewModel == null)
            {
                OpenTankHeightViewModel = new TankHeightViewModelRtm();
                // A new view model starts with no height; it stays null unless the ticket holds an
                // opening total.
                OpenTankHeightViewModel.TotalSelectedInches = null;

                var user = Container.Get<ILoginManager>().User;
                OpenTankHeightViewModel.CurrentUserFullName = user.FirstName + " " + user.LastName;

                // The opening-gauger button is shown only when gauger data is not being considered
                // and the user's company type is Trucking.
                OpenTankHeightViewModel.IsOpenGaugerButtonVisible = (!considerGaugerTicket && CurrentUserCompanyType == CompanyType.Trucking);
            }

            // An existing height is replaced only when the ticket has a total, so a value entered
            // earlier survives when the ticket has none.
            if (currentTicket.OpenTankMeasure?.TotalInches != null)
            {
                OpenTankHeightViewModel.TotalSelectedInches = currentTicket.OpenTankMeasure?.TotalInches;
            }

            var loadRequest = currentTicket.CachedLoadRequest;
            // Uses the cached load request if there is one, and otherwise looks it up by the
            // parent id. If neither is found, StrapOnCallTotalInches becomes null.
            if(loadRequest == null)
            {
                loadRequest = Container.Get<IFinder>().GetLoadRequestByServerKey(currentTicket.ParentLoadRequestId);
            }


            OpenTankHeightViewModel.StrapOnCallTotalInches = loadRequest?.StrapOnCallInches;
            OpenTankHeightViewModel.Temperature = currentTicket.OpenTankMeasure?.Temperature;
            OpenTankHeightViewModel.ManualGaugerId = currentTicket.ManualGaugerId;
            OpenTankHeightViewModel.ManualGaugerName = currentTicket.ManualGaugerName;
            // Only an explicit true counts as accepted; any other value takes the rejected
            // branches below.
            OpenTankHeightViewModel.IsAcceptedTicket = (currentTicket.IsValid == true);
            OpenTankHeightViewModel.TankId = currentTicket.TankId;
            var tank = Container.Get<IFinder>().GetTankByKey(currentTicket.TankId);

            if (tank != null)
                OpenTankHeightViewModel.IncrementDenominator = tank.IncrementDenominator;
            else
            {
                // A tank id with no matching tank stops initialization with an exception, leaving
                // the fields set so far in place.
                throw new NullReferenceException("Could not find tank with given tankId, tank is null");
            }

            if (currentTicket.IsValid == true)
            {
                OpenTankHeightViewModel.GaugerBackingData = GaugerBackingData;

                if (GaugerBackingData != null)
                {
                    // Only the first comment of type OpeningTankHeight is used.
                    var matchingDisagreeComments = currentTicket.DisagreementComments.FirstOrDefault(item => item.DisagreementType == "OpeningTankHeight");
                    OpenTankHeightViewModel.CommentText = matchingDisagreeComments?.Comments;

                    var hasDisagreeComments = matchingDisagreeComments != null;
                    // The agree/disagree UI is hidden once an opening-height disagreement comment
                    // exists, and that comment's text is shown instead.
                    OpenTankHeightViewModel.ShouldShowAgreeDisagreeUi = !hasDisagreeComments;

                }
            }
            else
            {
                // Since the ticket is currently rejected we want to treat it like a manual gauge ticket.
                // So set GaugerBackingData to null.
                OpenTankHeightViewModel.GaugerBackingData = null;
            }


            if (currentTicket.IsValid == true)
            {
                OpenTankHeightViewModel.SubtitleText = Strings.Get("T_AcceptedTitle_OpenTankPage");
            }
            else
            {
                OpenTankHeightViewModel.SubtitleText = Strings.Get("T_RejectedTitle_OpenTankPage");
            }

            // Cleared first so that repeated initialization does not add the observed temperature
            // twice.
            OpenTankHeightViewModel.OtherMeasurements.Clear();
            if (currentTicket.ValidTank?.ObsTemp != null)
            {
                var temperatureMeasurementText = Strings.Get("T_ObservedTemperature_TankPage");
                var obsTemp = currentTicket.ValidTank?.ObsTemp;
                var obsTempMeasurement = new TemperatureMeasurement(temperatureMeasurementText, obsTemp.Value);
                OpenTankHeightViewModel.OtherMeasurements.Add(obsTempMeasurement);
            }
        }

        protected override async Task OnCloseHeightClicked()
        {
            await OnCloseHeightClickedInternal();
        }

        private async Task OnCloseHeightClickedInternal(Action afterFinished = null)
        {

            // Unlike the open-height path, no opening view model is created here, so whatever
            // OpenTankHeightViewModel currently holds (possibly null) is passed on.
            EditHeightFlowRtm flow = new EditHeightFlowRtm(currentTicket, GaugerBackingData, OpenTankHeightViewModel, CloseTankHeightViewModel, TicketTypeTitleText)
            { TimerViewModel = TimerViewModel };

            if (afterFinished != null)
                flow.FlowFinished += (not, used) => { afterFinished(); };

            flow.ApplyChangedValues += HandleHeightFlowFinished;
            // The same page is passed for both arguments, so this path starts on and targets the
            // close page only.
            await flow.Start(EditHeightFlowRtm.Pages.CloseHeight, EditHeightFlowRtm.Pages.CloseHeight);
        }

        private async Task GoToSelectOpeningGaugerFlow(Action<OpeningGaugerFlowViewModel> nextClick = null)
        {
            var openingGaugerFlow = new SelectOpeningGaugerFlow(currentTicket.MarketingCompanyId);
            openingGaugerFlow.TopTitleText = TicketTypeTitleText;

            // Without a caller-supplied handler, the selection is applied to the opening view
            // model and the app navigates back to the tank height page.
            nextClick = nextClick == null ? HandleSelectOpeningGaugerFinished : nextClick;
            await openingGaugerFlow.StartFlow(() =>
            {
                // Runs when the selection flow completes and hands the handler that flow's view
                // model.
                nextClick(openingGaugerFlow.FlowViewModel);
            });
        }

        private async void HandleSelectOpeningGaugerFinished(OpeningGaugerFlowViewModel viewModel)
        {
            ApplyToOpeningTankViewModel(viewModel);
            // Pops navigation back to the last IxleRiaTankHeightPage after the selection has been
            // applied.
            await this.PopBackToLast<IxleRiaTankHeightPage>();
        }

        private void ApplyToOpeningTankViewModel(OpeningGaugerFlowViewModel viewModel)
        {
            // Exactly one of name and id is kept: a typed-in gauger keeps only the name, and a
            // picked gauger keeps only the id.
            if (viewModel.ManuallyEnteredOpeningGauger)
            {
                OpenTankHeightViewModel.ManualGaugerName = viewModel.ManualOpeningGaugerName;
                OpenTankHeightViewModel.ManualGaugerId = null;
            }
            else
            {
                OpenTankHeightViewModel.ManualGaugerId = viewModel.OpeningGaugerId;
                OpenTankHeightViewModel.ManualGaugerName = null;
            }
        }

        protected override async Task OnMainPageNextClicked()
        {
            // We have this null check in case we need to start without the opening height data.
            if (currentTicket.OpenTankMeasure == null && GaugerBackingData != null)
            {
                // Copies the gauger's opening inches and temperature into a new measure, so the
                // base step always sees an opening measure whenever gauger data exists.
                currentTicket.OpenTankMeasure = new TankMeasure();
                currentTicket.OpenTankMeasure.TotalInches = GaugerBackingData.OpeningTankInches;
                currentTicket.OpenTankMeasure.Temperature = GaugerBackingData.OpeningTankTemperature;
            }
            await base.OnMainPageNextClicked();
        }

        /// <summary>
        /// Receives the view models the edit flow worked on and replaces the stored ones for each
        /// side the flag says to apply.
        /// </summary>
        private void HandleHeightFlowFinished(bool applyOpeningHeights, bool applyClosingHeights, TankHeightViewModelRtm openTankMeasure, TankHeightViewModelRtm closeTankMeausre)
        {
            if (applyOpeningHeights)
            {

                OpenTankHeightViewModel = openTankMeasure;

                HeightSealsMainPageViewModel.HeightInformationStackViewModel.OpeningTankHeightInches = OpenTankHeightViewModel.TotalSelectedInches;
                HeightSealsMainPageViewModel.CurrentDisplay = OpenOrClose.Open;


                // Any earlier opening-height comment is removed first, so this list keeps at most
                // one comment of that type, and only one that is visible and non-empty.
                DisagreementComments.RemoveAll(item => item.DisagreementType == "OpeningTankHeight");
                if (openTankMeasure.IsGaugerCommentsVisibile && !openTankMeasure.CommentText.IsNullOrEmpty())
                {
                    DisagreementComments.Add(new DisagreementCommentModelShared()
                    {
                        Comments = openTankMeasure.CommentText,
                        DisagreementType = "OpeningTankHeight",
                        CommentTimeUtc = DateTime.UtcNow
                    });
                }
            }

            if (applyClosingHeights)
            {
                CloseTankHeightViewModel = closeTankMeausre;

                HeightSealsMainPageViewModel.HeightInformationStackViewModel.ClosingTankHeightInches = CloseTankHeightViewModel.TotalSelectedInches;
                // When both sides are applied, the display ends on Close because the closing block
                // runs second.
                HeightSealsMainPageViewModel.CurrentDisplay = OpenOrClose.Close;
            }

            // Runs even when neither side is applied, so the main page always re-evaluates its
            // ratios, data-entered state and buttons.
            HeightSealsMainPageViewModel.RefreshRatios();
            HeightSealsMainPageViewModel.RefreshHasAnyDataBeenEntered();
            HeightSealsMainPageViewModel.RefreshShowOpenCloseViewButtons();
        }

    }
}
