/*
 * Walks a driver through tank height readings for a ticket, in the order opening height, opening
 * color cut, closing height and closing color cut, starting at any of them and ending at a chosen
 * last page. Each page's Next button runs the method that builds the next view model and pushes
 * the next page. The four view model properties are shared: later pages read opening values from
 * them, or from the ticket when they were never created. Set HaulingWaterOrOil, LoadRequest,
 * LoadingOrDelivering and IsClosingColorCutRequired before StartFlow, because pages read them as
 * they are built.
 */
using System;
using System.Threading.Tasks;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.Pages;
using SelveVia.Interfaces;
using SelveVia.ViewModels;
using static SelveVia.ViewModels.TankHeightViewModel;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace SelveVia.Flows
{
    /// <summary>
    /// The view models are created only on a page's first visit, so values entered earlier stay in
    /// place if a page is built again.
    /// </summary>
    public class EditHeightColorCutFlow : FlowBase
    {
        ColorCutRequirement colorCutRequirement;
        /// <summary>
        /// The ticket supplies starting values for each page, and is the fallback for opening
        /// values when their view models were never created.
        /// </summary>
        ITankHeightValues ticket;
        int tankId;
        /// <summary>
        /// startingPage and lastPage together decide how many pages HandleFlowEnd takes off the
        /// navigation stack.
        /// </summary>
        EditHeightFlowPage startingPage;
        EditHeightFlowPage lastPage;

        /// <summary>
        /// HandleFlowEnd invokes this without a null check, so a handler must be attached before
        /// the flow can finish.
        /// </summary>
        public event Func<Task> FlowFinished;

        public EditHeightFlowResult Result { get; } = new EditHeightFlowResult();

        public TankHeightViewModel OpeningTankHeightViewModel { get; private set; }
        public TankHeightViewModel OpeningColorCutHeightViewModel { get; private set; }
        public ColorCutConsideringTankHeightViewModel ClosingTankHeightViewModel { get; private set; }
        public ColorCutConsideringTankHeightViewModel ClosingColorCutHeightViewModel { get; private set; }
        
        public bool IsClosingColorCutRequired { get; set; }
        public WaterOrOil HaulingWaterOrOil { get; set; }
        public LoadRequestModel LoadRequest { get; set; }
        public LoadingOrDelivering LoadingOrDelivering { get; set; }

        public EditHeightColorCutFlow() : base(true)
        {
        }

        /// <summary>
        /// The ticket's TankId must have a value, because .Value throws on null. The default last
        /// page is ClosingHeight, so by default the flow stops before the closing color cut.
        /// </summary>
        public async Task StartFlow(ITankHeightValues ticket, EditHeightFlowPage startingPage, ColorCutRequirement colorCutRequirement, EditHeightFlowPage lastPage = EditHeightFlowPage.ClosingHeight)
        {
            this.colorCutRequirement = colorCutRequirement;
            this.lastPage = lastPage;
            this.ticket = ticket;
            tankId = ticket.TankId.Value;
            this.startingPage = startingPage;

            switch (startingPage)
            {
                case EditHeightFlowPage.OpeningHeight:
                    await GoToOpeningHeightPage();
                    break;
                case EditHeightFlowPage.OpeningColorCut:
                    await GoToColorCutPage();
                    break;
                // Starting at the closing height skips the opening pages. The opening view models
                // are built here from the ticket alone, so the closing pages can read the opening
                // height and cut from them.
                case EditHeightFlowPage.ClosingHeight:
                    OpeningTankHeightViewModel = new TankHeightViewModel
                    {
                        TotalSelectedInches = ticket.OpeningTankHeightInches
                    };
                    OpeningColorCutHeightViewModel = new TankHeightViewModel
                    {
                        TotalSelectedInches = ticket.OpeningColorCutHeightInches
                    };
                    await GoToClosingHeightPage();
                    break;
                // Here the closing height view model is also prebuilt from the ticket. The closing
                // color cut page clamps its value to it and takes its maximum from it.
                case EditHeightFlowPage.ClosingColorCut:
                    ClosingTankHeightViewModel = new ColorCutConsideringTankHeightViewModel
                    {
                        TotalSelectedInches = ticket.ClosingTankHeightInches
                    };
                    ClosingTankHeightViewModel.WaterOrOil = HaulingWaterOrOil;
                    OpeningTankHeightViewModel = new TankHeightViewModel
                    {
                        TotalSelectedInches = ticket.OpeningTankHeightInches
                    };
                    OpeningColorCutHeightViewModel = new TankHeightViewModel
                    {
                        TotalSelectedInches = ticket.OpeningColorCutHeightInches
                    };
                    await GoToClosingColorCutPage();
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// The first visit fills the height from the ticket. If the ticket has none, it uses the
        /// tank type's height in feet times 12. For example, a 10 ft tank gives 120 inches. A
        /// missing tank type leaves the height null through the ?. operator.
        /// </summary>
        async Task GoToOpeningHeightPage()
        {
            const int INCHES_IN_FOOT = 12;

            if (OpeningTankHeightViewModel == null)
            {
                OpeningTankHeightViewModel = new TankHeightViewModel();
                OpeningTankHeightViewModel.IncrementDenominator = 2;
                OpeningTankHeightViewModel.MeasurementResolution = MeasurementResolution.HalfInch;

                if (ticket.OpeningTankHeightInches != null)
                {
                    OpeningTankHeightViewModel.TotalSelectedInches = ticket.OpeningTankHeightInches;
                }
                else
                {
                    var finder = Container.Get<IFinder>();
                    var tank = finder.GetTankByKey(tankId);

                    if (tank != null)
                    {
                        var associatedTankType = finder.GetAssociatedTankType(tank);
                        OpeningTankHeightViewModel.TotalSelectedInches = associatedTankType?.HeightInFeet *
                                                                               INCHES_IN_FOOT;
                    }
                }
            }

            // This is refreshed on every visit, not only on creation. It is null when no load
            // request is set.
            OpeningTankHeightViewModel.StrapOnCallTotalInches = LoadRequest?.StrapOnCallInches;
            
            var title = LoadingOrDelivering == LoadingOrDelivering.Loading ?
                Strings.Get("T_OpenTankHeightTitle_HeightSealsFlow") : Strings.Get("T_BeginningTankHeightTitle_HeightSealsFlow");

            // A flow that starts at the opening height must end on a later page.
            if (lastPage == EditHeightFlowPage.OpeningHeight)
            {
                throw new NotImplementedException();
            }

            Func<Task> proceedAction;

            // Exclude skips the color cut page. If the last page is OpeningColorCut, the flow then
            // ends right after the opening height.
            if (colorCutRequirement == ColorCutRequirement.Exclude)
            {
                if (lastPage == EditHeightFlowPage.OpeningColorCut)
                {
                    proceedAction = HandleFlowEnd;
                }
                else
                {
                    proceedAction = GoToClosingHeightPage;
                }
            }
            else
            {
                proceedAction = GoToColorCutPage;
            }

            await PrepareHeightReadingPageAndViewModel(OpeningTankHeightViewModel, title, proceedAction);
        }

        async Task GoToColorCutPage()
        {
            if (OpeningColorCutHeightViewModel == null)
            {
                OpeningColorCutHeightViewModel = new TankHeightViewModel();
                OpeningColorCutHeightViewModel.IncrementDenominator = 2;
                OpeningColorCutHeightViewModel.MeasurementResolution = MeasurementResolution.HalfInch;

                // With Required or Exclude, the N/A toggle is shown and only the ticket's cut is
                // used, so null stays possible. Otherwise the cut defaults to the ticket value,
                // then to the opening tank height.
                if (colorCutRequirement == ColorCutRequirement.Required || colorCutRequirement == ColorCutRequirement.Exclude)
                {
                    OpeningColorCutHeightViewModel.ShowNaToggle = true;
                    OpeningColorCutHeightViewModel.TotalSelectedInches = ticket?.OpeningColorCutHeightInches;
                }
                else
                {
                    OpeningColorCutHeightViewModel.ShowNaToggle = false;
                    OpeningColorCutHeightViewModel.TotalSelectedInches = ticket?.OpeningColorCutHeightInches ??
                                                                         OpeningTankHeightViewModel?.TotalSelectedInches;
                }

                OpeningColorCutHeightViewModel.CustomPrefix = Strings.Get("T_EstWaterBarrels_HeightSealsFlow") + " ";

                // Keeps the cut from exceeding the tank height. For example, a cut of 50 against a
                // height of 40 becomes 40. If either value is null the lifted comparison is false
                // and nothing changes.
                if (OpeningColorCutHeightViewModel?.TotalSelectedInches >
                    OpeningTankHeightViewModel?.TotalSelectedInches)
                {
                    OpeningColorCutHeightViewModel.TotalSelectedInches = OpeningTankHeightViewModel.TotalSelectedInches;
                }
            }

            OpeningColorCutHeightViewModel.OpeningColorCutRequirement = colorCutRequirement;

            var title = Strings.Get("T_ColorCutHeight_HeightSealsFlow");

            Func<Task> proceedAction;

            if (lastPage == EditHeightFlowPage.OpeningColorCut)
            {
                proceedAction = HandleFlowEnd;
            }
            else
            {
                proceedAction = GoToClosingHeightPage;
            }

            // The maximum is the ticket's opening height, or 0 when that is null. When the opening
            // view model exists its total is used instead, and it must then be set, because .Value
            // throws on null.
            decimal? maxHeight = ticket.OpeningTankHeightInches ?? 0;
            if (OpeningTankHeightViewModel != null)
                maxHeight = OpeningTankHeightViewModel.TotalSelectedInches.Value;
            

            await PrepareHeightReadingPageAndViewModel(OpeningColorCutHeightViewModel, title, proceedAction, maxHeight);
        }

        async Task GoToClosingHeightPage()
        {
            if (ClosingTankHeightViewModel == null)
            {
                ClosingTankHeightViewModel = new ColorCutConsideringTankHeightViewModel();
                ClosingTankHeightViewModel.WaterOrOil = HaulingWaterOrOil;

                ClosingTankHeightViewModel.OpenOrClose = OpenOrClose.Close;
                ClosingTankHeightViewModel.IncrementDenominator = 2;
                ClosingTankHeightViewModel.MeasurementResolution = MeasurementResolution.HalfInch;

                // Without a ticket value, the closing height starts at the opening height.
                if (ticket.ClosingTankHeightInches != null)
                {
                    ClosingTankHeightViewModel.TotalSelectedInches = ticket.ClosingTankHeightInches;
                }
                else
                {
                    ClosingTankHeightViewModel.TotalSelectedInches = OpeningTankHeightViewModel?.TotalSelectedInches;
                }

                // When loading, the closing height may not start above the opening height. For
                // example, an opening of 60 and a ticket closing of 72 start the page at 60.
                if (ClosingTankHeightViewModel?.TotalSelectedInches >
                    OpeningTankHeightViewModel?.TotalSelectedInches && LoadingOrDelivering == LoadingOrDelivering.Loading)
                {
                    ClosingTankHeightViewModel.TotalSelectedInches = OpeningTankHeightViewModel.TotalSelectedInches;
                }
            }

            // The closing pages read the opening height and opening cut from the view models when
            // those exist, and from the ticket otherwise. The ticket's opening height must be set
            // then, because .Value throws on null.
            if (OpeningTankHeightViewModel != null)
            {
                ClosingTankHeightViewModel.OpeningHeightTotalInches = OpeningTankHeightViewModel.TotalSelectedInches.Value;
            }
            else
            {
                ClosingTankHeightViewModel.OpeningHeightTotalInches = ticket.OpeningTankHeightInches.Value;
            }

            if (OpeningColorCutHeightViewModel != null)
            {
                ClosingTankHeightViewModel.ColorCutHeight = OpeningColorCutHeightViewModel.TotalSelectedInches;
            }
            else
            {
                ClosingTankHeightViewModel.ColorCutHeight = ticket.OpeningColorCutHeightInches;
            }

            var title = LoadingOrDelivering == LoadingOrDelivering.Loading ?
                Strings.Get("T_ClosingTankHeightTitle_HeightSealsFlow") : Strings.Get("T_EndTankHeightTitle_HeightSealsFlow");

            Func<Task> proceedAction;

            // Unless the flow ends here, Next runs the barrel check before the closing color cut
            // page.
            if (lastPage == EditHeightFlowPage.ClosingHeight)
            {
                proceedAction = HandleFlowEnd;
            }
            else
            {
                proceedAction = ValidateBblsNumberAgainstMax;
            }

            // Loading caps the reading at the opening height. Delivering sets the opening height
            // as the minimum depth and leaves the maximum as the tank's own.
            decimal? maxHeight = null;
            if (LoadingOrDelivering == LoadingOrDelivering.Loading)
            {
                maxHeight = ClosingTankHeightViewModel.OpeningHeightTotalInches;
            }
            else if (LoadingOrDelivering == LoadingOrDelivering.Delivering)
            {
                ClosingTankHeightViewModel.MinDepth = OpeningTankHeightViewModel?.TotalSelectedInches;
            }


            await PrepareColorCutHeightReadingPageAndViewModel(ClosingTankHeightViewModel, title, proceedAction, maxHeight);
        }

        /// <summary>
        /// If the volume removed is above 225 barrels, a yes/no prompt appears. Yes continues to
        /// the closing color cut page. No only closes the prompt and leaves the closing height page
        /// open for a new reading. A null volume compares false, so the flow goes straight on.
        /// </summary>
        async Task ValidateBblsNumberAgainstMax()
        {
            const int MAXIMUM_BARRELS = 225;

            if (ClosingTankHeightViewModel?.TotalVolumeRemoved > MAXIMUM_BARRELS)
            {
                await Popup.ShowYesNoMessage(Strings.Format("T_TruckBarrelsGreaterTruckWarning_WaterTankPage", MAXIMUM_BARRELS),
                    GoToClosingColorCutPage, HandleNoToBblWarning);
            }
            else
            {
                await GoToClosingColorCutPage();
            }
        }
        
        async Task HandleNoToBblWarning()
        {
            await Popup.HideMessageBox();
        }

        async Task GoToClosingColorCutPage()
        {
            if (ClosingColorCutHeightViewModel == null)
            {
                ClosingColorCutHeightViewModel = new ColorCutConsideringTankHeightViewModel();
                ClosingColorCutHeightViewModel.WaterOrOil = HaulingWaterOrOil;

                ClosingColorCutHeightViewModel.OpenOrClose = OpenOrClose.Close;
                ClosingColorCutHeightViewModel.IsClosingColorCut = true;
                ClosingColorCutHeightViewModel.IncrementDenominator = 2;
                ClosingColorCutHeightViewModel.MeasurementResolution = MeasurementResolution.HalfInch;
                // The N/A toggle is offered only when a closing cut is not required.
                ClosingColorCutHeightViewModel.ShowNaToggle = !IsClosingColorCutRequired;
                ClosingColorCutHeightViewModel.TotalSelectedInches = ticket.ClosingColorCutHeightInches;
            }

            if (OpeningTankHeightViewModel != null)
            {
                ClosingColorCutHeightViewModel.OpeningHeightTotalInches = OpeningTankHeightViewModel.TotalSelectedInches.Value;
            }
            else
            {
                ClosingColorCutHeightViewModel.OpeningHeightTotalInches = ticket.OpeningTankHeightInches.Value;
            }

            if (OpeningColorCutHeightViewModel != null)
            {
                ClosingColorCutHeightViewModel.ColorCutHeight =
                    OpeningColorCutHeightViewModel.TotalSelectedInches;
            }
            else
            {
                // Without an opening cut view model, the ticket's opening cut must be set, because
                // .Value throws on null.
                ClosingColorCutHeightViewModel.ColorCutHeight = ticket.OpeningColorCutHeightInches.Value;
            }

            // The closing cut is clamped first to the closing height and then, when loading, to
            // the opening cut. For example, a ticket cut of 30 with a closing height of 24 and an
            // opening cut of 20 starts the page at 20.
            if (ClosingColorCutHeightViewModel.TotalSelectedInches >
                ClosingTankHeightViewModel?.TotalSelectedInches)
            {
                ClosingColorCutHeightViewModel.TotalSelectedInches = ClosingTankHeightViewModel?.TotalSelectedInches;
            }

            if (ClosingColorCutHeightViewModel.TotalSelectedInches > OpeningColorCutHeightViewModel?.TotalSelectedInches &&
                LoadingOrDelivering == LoadingOrDelivering.Loading)
            {
                ClosingColorCutHeightViewModel.TotalSelectedInches = OpeningColorCutHeightViewModel?.TotalSelectedInches;
            }
            
            // When delivering, the opening cut is the lowest closing cut the page allows.
            if (LoadingOrDelivering == LoadingOrDelivering.Delivering)
            {
                ClosingColorCutHeightViewModel.MinDepth = OpeningColorCutHeightViewModel?.TotalSelectedInches;
            }

            var title = LoadingOrDelivering == LoadingOrDelivering.Loading ?
                Strings.Get("T_ClosingColorCutHeightTitle_HeightSealsFlow") : Strings.Get("T_EndColorCutHeightTitle_HeightSealsFlow");

            Func<Task> proceedAction = HandleFlowEnd;

            decimal? maxHeight;

            // When loading, the maximum is the smaller of the opening cut and the closing height.
            // For example, an opening cut of 30 and a closing height of 24 give 24. If the opening
            // cut is null the comparison is false, the maximum stays null and the tank's own
            // maximum is kept.
            if (LoadingOrDelivering == LoadingOrDelivering.Loading)
            {
                maxHeight = OpeningColorCutHeightViewModel?.TotalSelectedInches;

                if (ClosingTankHeightViewModel.TotalSelectedInches < maxHeight)
                {
                    maxHeight = ClosingTankHeightViewModel.TotalSelectedInches;
                }
            }
            else
            {
                maxHeight = ClosingTankHeightViewModel.TotalSelectedInches;
        }

            await PrepareColorCutHeightReadingPageAndViewModel(ClosingColorCutHeightViewModel, title, proceedAction, maxHeight);
        }

        /// <summary>
        /// A new page is built on each visit, and the proceed action is attached to that page's
        /// NextClicked, so that page's Next leads on to the next step.
        /// </summary>
        async Task PrepareHeightReadingPageAndViewModel(TankHeightViewModel viewModel, string title, Func<Task> proceedAction, 
            decimal? overridingMaxHeightInches = null)
        {
            PrepareTankHeightViewModel(viewModel, overridingMaxHeightInches);

            var tankHeightPage = new TankHeightPage();
            tankHeightPage.BindingContext = viewModel;
            tankHeightPage.Title = title;
            tankHeightPage.NextClicked += proceedAction;
            
            await PushPageAsync(tankHeightPage, true);
        }

        /// <summary>
        /// This is the same as PrepareHeightReadingPageAndViewModel, but it shows the color cut
        /// page type used for the closing readings.
        /// </summary>
        async Task PrepareColorCutHeightReadingPageAndViewModel(ColorCutConsideringTankHeightViewModel viewModel, 
            string title, Func<Task> proceedAction, decimal? overridingMaxHeightInches = null)
        {
            PrepareTankHeightViewModel(viewModel, overridingMaxHeightInches);

            var tankHeightPage = new ColorCutConsideringTankHeightPage();
            tankHeightPage.BindingContext = viewModel;
            tankHeightPage.Title = title;
            tankHeightPage.NextClicked += proceedAction;

            await PushPageAsync(tankHeightPage, true);
        }

        /// <summary>
        /// The tank is looked up again for every page. If the ticket's tank ID is not found, an
        /// InvalidOperationException is thrown before any page is pushed.
        /// </summary>
        void PrepareTankHeightViewModel(TankHeightViewModel viewModel, decimal? overridingMaxHeightInches)
        {
            var tank = Container.Get<IFinder>().GetTankByKey(tankId);

            if (tank == null)
            {
                throw new InvalidOperationException($"Ticket references ID {tankId}, which is not in the database");
            }

            viewModel.ShowTemperature = false;
            viewModel.ShowMinDepth = false;
            viewModel.LoadingOrDelivering = LoadingOrDelivering;
            viewModel.UpdateToTank(tank);
            // The half-inch settings are set after UpdateToTank, so these are the values in place
            // when the page opens.
            viewModel.IncrementDenominator = 2;

            if (overridingMaxHeightInches != null)
            {
                // The override is given in inches and stored in quarter inches. For example, 120
                // inches becomes 480.
                viewModel.MaxHeightInQuarterInches = overridingMaxHeightInches.Value * 4;
            }

            viewModel.MeasurementResolution = MeasurementResolution.HalfInch;
        }

        /// <summary>
        /// This counts the pages the flow pushed and takes them off the stack. The count depends on
        /// the starting page, including whether the color cut page was skipped, less the pages
        /// after lastPage that were never shown. For example, starting at OpeningHeight without
        /// Exclude and ending at ClosingHeight gives 4 - 1 = 3 pages.
        /// </summary>
        async Task HandleFlowEnd()
        {
            int numberOfPagesToPop = 0;

            switch (startingPage)
            {
                case EditHeightFlowPage.OpeningHeight:
                    if (colorCutRequirement == ColorCutRequirement.Exclude)
                    {
                        numberOfPagesToPop = 3;
                    }
                    else
                    {
                        numberOfPagesToPop = 4;
                    }
                    break;
                case EditHeightFlowPage.OpeningColorCut:
                    numberOfPagesToPop = 3;
                    break;
                case EditHeightFlowPage.ClosingHeight:
                    numberOfPagesToPop = 2;
                    break;
                case EditHeightFlowPage.ClosingColorCut:
                    numberOfPagesToPop = 1;
                    break;
                default:
                    throw new NotImplementedException();
            }

            switch (lastPage)
            {
                case EditHeightFlowPage.ClosingHeight:
                    numberOfPagesToPop--;
                    break;
                case EditHeightFlowPage.OpeningColorCut:
                    numberOfPagesToPop -= 2;
                    break;
                case EditHeightFlowPage.OpeningHeight:
                    numberOfPagesToPop -= 3;
                    break;
                case EditHeightFlowPage.ClosingColorCut:
                    break;
            }


            // this calc must happen before `.PopAsync()` call below
            var navigation = Container.Get<INavigation>();
            var stack = navigation.NavigationStack;
            // The flow's pages are the top numberOfPagesToPop entries. For example, with 5 pages
            // on the stack and 3 to pop, removal starts at index 2.
            var indexToRemoveFrom = stack.Count - numberOfPagesToPop;
            
            // Every page except the last one counted is removed with RemovePage at the computed
            // index. Only the final step uses PopAsync on the top page. With a count of zero,
            // nothing is removed, but the flow still reports that it finished.
            for (var i = 0; i < numberOfPagesToPop; i++)
            {
                if (i == numberOfPagesToPop - 1)
                {
                    await Container.Get<INavigation>().PopAsync();
                }
                else
                {
                    navigation.RemovePage(stack[indexToRemoveFrom]);
                }
            }

            // Callers read Result after FlowFinished, and Continue is the only outcome this flow
            // sets.
            Result.FinishAction = EditHeightFlowResult.AfterFlowAction.Continue;
            await FlowFinished();
        }
    }
}
