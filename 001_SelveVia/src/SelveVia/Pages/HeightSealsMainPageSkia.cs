/*
 * Builds a scrolling page with an animated tank cutout diagram and a seal display for each valve
 * the user may seal, and passes user actions out through events. The constructor adds rows to
 * MainStackLayout from top to bottom: open/close tabs, well and tank labels, a top grid of
 * equalization seals, a middle grid with the diagram and the right-hand seals, a bottom grid of
 * sales, drain and recycle seals, and two button rows that IsManualSealEvent switches between.
 * Every seal display is made by CreateSealDisplay and stored in sealDisplays. SetFrom and
 * SetSealDisplaysFrom later walk that list to fill in seal values. While the page is visible, a
 * loop steps the view model's animation and redraws the diagram about sixty times a second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelveVia.Dto;
using SelveVia.Forms;
using SelveVia.Forms.Views;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.ViewModels;
using SelveVia.Views;
using Xamarin.Forms;

namespace SelveVia.Pages
{
    /// <summary>
    /// Which seal displays exist depends on the role and on view-model flags read once in the
    /// constructor, so later changes to those flags only affect the bound visibility, not which
    /// displays are built.
    /// </summary>
    public class HeightSealsMainPageSkia : FlowScrollingPageBase
    {
        /// <summary>
        /// AutomationId strings given to the seal displays, extending the ids of the base flow
        /// page.
        /// </summary>
        public class Ids : FlowPageBase.Ids
        {
            public static string EqualizingOverflowLeftSeals = "EqualizationOverflowLeftDisplay";
            public static string EqualizingOverflowRightSeals = "EqualizationOverflowRightDisplay";
            public static string ProductionSeals = "ProductionDisplay";
            public static string RecycleSeals = "RecycleDisplay";
            public static string Recycle2Seals = "Recycle2Display";
            public static string SalesSeals = "SalesDisplay";
            public static string DrainSeals = "DrainDisplay";
            public static string Drain2Seals = "Drain2Display";
            public const string OpenVolumes = "Open Volumes";
            public const string CloseVolumes = "Close Volumes";
        }

        private WaterGrossVolumeEntryView tankOrManualEntryVolume;
        private WaterGrossVolumeEntryView volumeRemovedEntryView;
        private StyledLabel tankNameLabel;
        private StyledLabel tankDescLabel;

        /// <summary>
        /// Null when BindingContext is not a HeightSealsPageViewModel; the animation code checks
        /// for null, while the layout builders read it directly.
        /// </summary>
        private HeightSealsPageViewModel ViewModel => BindingContext as HeightSealsPageViewModel;

        /// <summary>
        /// Raised from each seal display's Clicked handler with that display's valve type; the
        /// handler returns a Task.
        /// </summary>
        public event Func<ValveTypes, Task> ValveClicked;

        public event Func<Task> BackClicked;

        /// <summary>
        /// Awaited by HandleNextClicked, which both the standard next button and the manual-event
        /// review button use.
        /// </summary>
        public event Func<Task> NextClicked;

        /// <summary>
        /// Copied from the view model once; it picks the valve types to show and the category each
        /// valve falls into.
        /// </summary>
        public UserRole UserRole { get; private set; }

        /// <summary>
        /// Raised with this page as sender and null args when the height information stack's
        /// open-volumes button is clicked.
        /// </summary>
        public event EventHandler OpenHeightClicked;

        public event EventHandler CloseHeightClicked;

        /// <summary>
        /// True from OnAppearing until OnDisappearing; AnimationLoop keeps running only while it
        /// stays true.
        /// </summary>
        private bool pageIsActive;

        public HeightSealsMainPageSkia(HeightSealsPageViewModel viewModel)
            : base(true)
        {
            // Must come first, because ViewModel reads BindingContext and the builder methods
            // below read flags such as IsManualSealEvent and IsIxleRia straight from it.
            BindingContext = viewModel;
            UserRole = viewModel.UserRole;

            AddGaugerDescriptionLabel(nameof(HeightSealsPageViewModel.HasGaugerData));

            //For height seal event you can view open/close seals and volumes
            var openCloseButton = AddViewOpenCloseTabs();
            MainStackLayout.Children.Add(openCloseButton);

            // Each Add call in this sequence sets the vertical order of the rows on the page.
            AddWellNameAndSize();
            AddFirstViewNotification();

            AddGap(5);

            AddTankNameAndSize();

            AddGap(5);

            // Each grid builder calls GetValveTypesToShow on its own and places only the valve
            // types its switch handles.
            var topSealsGrid = CreateTopSealsGrid();
            MainStackLayout.Children.Add(topSealsGrid);

            var middleGrid = CreateMiddleGrid();
            MainStackLayout.Children.Add(middleGrid);

            var bottomSealsGrid = CreateBottomSealsGrid();
            MainStackLayout.Children.Add(bottomSealsGrid);

            var backNextButtonsGrid = AddBackNextButtons(HandleNextClicked, HandleBackClicked);
            // The standard back/next row is hidden for manual seal events; additionalSealsGrid
            // below is bound the other way, so only one set of buttons shows at a time.
            backNextButtonsGrid.SetBinding(IsVisibleProperty, nameof(ViewModel.IsManualSealEvent), converter: new Forms.ValueConverters.InverterConverter());

            // Two equal star rows stack the review button above the back button.
            var additionalSealsGrid = new Grid
            {
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                }
            };

            additionalSealsGrid.SetBinding(IsVisibleProperty, nameof(ViewModel.IsManualSealEvent));

            var nextButton = CreateAsyncNextButton(HandleNextClicked, Managers.Strings.Get("T_ReviewSealEvents_HeightSealsFlow"));
            nextButton.BackgroundColor = Forms.Styling.AdditionalSealsButtonColor;
            nextButton.TextColor = Forms.Styling.AdditionalSealsButtonTextColor;
            additionalSealsGrid.Children.Add(nextButton, 0, 0);

            var backButton = CreateBackButton(null, backText: Managers.Strings.Get("T_Back"));
            additionalSealsGrid.Children.Add(backButton, 0, 1);

            MainStackLayout.Children.Add(additionalSealsGrid);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Both refreshes run before the loop starts, so bound flags are current when the page
            // first shows.
            ViewModel?.RefreshHasAnyDataBeenEntered();
            ViewModel?.RefreshShowOpenCloseViewButtons();
            // Set before the loop starts; otherwise the while condition fails at once and no
            // animation runs.
            pageIsActive = true;

            // This await lasts while the page is visible, so OnAppearing does not finish until the
            // page disappears.
            await AnimationLoop();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // The loop notices this at its next check, at most one frame delay later.
            pageIsActive = false;
        }

        /// <summary>
        /// Polls every 1/60 s, about 16.7 ms. It steps the animation and redraws only while either
        /// the water or the oil state is not Finished. Once both finish, it keeps waking up but
        /// does nothing until the page disappears.
        /// </summary>
        private async Task AnimationLoop()
        {
            while (pageIsActive && ViewModel != null)
            {
                if (ViewModel.WaterAnimationState != HeightSealsPageViewModel.AnimationState.Finished ||
                    ViewModel.OilAnimationState != HeightSealsPageViewModel.AnimationState.Finished)
                {
                    ViewModel?.DoAnimationLogic();
                    tankCutoutDiagram?.InvalidateSurface();
                }

                await Task.Delay(TimeSpan.FromSeconds(1d / 60));
            }
        }

        /// <summary>
        /// Assigned in CreateMiddleGrid and null before then, hence the null-conditional call in
        /// the loop.
        /// </summary>
        TankVolumeCutoutDiagramSkia tankCutoutDiagram;

        View CreateMiddleGrid()
        {
            // Star widths 0.7 and 0.3 split the row 70/30; a 400-unit-wide row gives the diagram
            // 280 and the right column 120.
            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = new GridLength(0.7, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) },
                },
                RowSpacing = 0,
                ColumnSpacing = 0,
            };

            tankCutoutDiagram = new TankVolumeCutoutDiagramSkia();
            // The diagram is asked to be half the device height.
            tankCutoutDiagram.HeightRequest = Container.Get<IDevice>().DeviceHeight / 2;
            // These values are copied once, not bound, so later view-model changes do not reach
            // the diagram. A null diameter or height becomes 0 through default.
            tankCutoutDiagram.DrawManualSealEventSealLines = ViewModel.IsManualSealEvent;

            tankCutoutDiagram.TankHeightDiameterRatio = ViewModel.TankHeightDiameterRatio;
            tankCutoutDiagram.TankDiameterFeet = ViewModel.TankDiameter ?? default;
            tankCutoutDiagram.TankHeightFeet = ViewModel.TankHeightInFeet ?? default;

            // The Displayed ratios change as DoAnimationLogic steps, and the loop's
            // InvalidateSurface redraws the diagram with them.
            tankCutoutDiagram.SetBinding(TankVolumeCutoutDiagramSkia.OilRatioProperty, nameof(ViewModel.DisplayedOilHeightRatio));
            tankCutoutDiagram.SetBinding(TankVolumeCutoutDiagramSkia.WaterRatioProperty, nameof(ViewModel.DisplayedWaterHeightRatio));
            tankCutoutDiagram.SetBinding(TankVolumeCutoutDiagramSkia.IsTankInsideVisibleProperty, nameof(ViewModel.IsTankInsideVisible));

            // Valve indicators are added once, before the diagram goes into the grid.
            AddValveIndicatorMeasurements(tankCutoutDiagram);    


            grid.Children.Add(tankCutoutDiagram, 0, 0);

            var rightSealsLayout = CreateRightSealsLayout();


            var heightInformationStack = new HeightInformationStack();
            // The stack gets its own binding context, the sub view model, instead of inheriting
            // the page's.
            heightInformationStack.SetBinding(BindingContextProperty, nameof(ViewModel.HeightInformationStackViewModel));
            heightInformationStack.SetBinding(IsVisibleProperty, nameof(ViewModel.ShowHeightInformation));
            // Sender and args are ignored; the page raises its own event with itself as sender.
            heightInformationStack.OpenVolumesClicked += (not, used) =>
            {
                OpenHeightClicked.Invoke(this, null);
            };
            heightInformationStack.CloseVolumesClicked += (not, used) =>
            {
                CloseHeightClicked.Invoke(this, null);
            };
            rightSealsLayout.Children.Add(heightInformationStack);


            tankOrManualEntryVolume = new WaterGrossVolumeEntryView();
            // The same view carries an editable volume bound to ManuallyEnteredWaterVolume and a
            // read-only one bound to VolumeLeftInTank, with CanEnterVolume bound alongside.
            // Nullable decimals pass through a string converter.
            tankOrManualEntryVolume.SetBinding(WaterGrossVolumeEntryView.VolumeProperty, nameof(ViewModel.ManuallyEnteredWaterVolume), converter: new ValueConverters.NullableDecimalToStringConverter());
            tankOrManualEntryVolume.SetBinding(WaterGrossVolumeEntryView.ReadonlyVolumeProperty, nameof(ViewModel.VolumeLeftInTank), converter: new ValueConverters.NullableDecimalToStringConverter());
            tankOrManualEntryVolume.SetBinding(WaterGrossVolumeEntryView.CanEnterVolumeProperty, nameof(ViewModel.CanEnterVolume));
            tankOrManualEntryVolume.SetBinding(IsVisibleProperty, nameof(ViewModel.ShowWaterVolumeUi));
            rightSealsLayout.Children.Add(tankOrManualEntryVolume);

            // Shows VolumeAddedOrRemoved read-only, under a fixed title and a bound subtitle.
            volumeRemovedEntryView = new WaterGrossVolumeEntryView();
            volumeRemovedEntryView.ReadonlyLabelTitleText = Managers.Strings.Get("T_Volume_HeightInformation");
            volumeRemovedEntryView.SetBinding(WaterGrossVolumeEntryView.LabelSubtitleTextProperty, nameof(ViewModel.VolumeAddedRemovedSubtitleText));
            volumeRemovedEntryView.SetBinding(IsVisibleProperty, nameof(ViewModel.ShowWaterRemainingVolumeUi));
            volumeRemovedEntryView.SetBinding(WaterGrossVolumeEntryView.ReadonlyVolumeProperty, nameof(ViewModel.VolumeAddedOrRemoved), converter: new ValueConverters.NullableDecimalToStringConverter());
            volumeRemovedEntryView.SetBinding(WaterGrossVolumeEntryView.CanEnterVolumeProperty, nameof(ViewModel.CanEnterVolume));
            rightSealsLayout.Children.Add(volumeRemovedEntryView);

            // Column 1 is the narrower 30% column.
            grid.Children.Add(rightSealsLayout, 1, 0);

            return grid;
        }

        /// <summary>
        /// Sales, drain and production indicators are always added. The two equalizing ones are
        /// added only when IsIxleRia is true when the diagram is built.
        /// </summary>
        private void AddValveIndicatorMeasurements(TankVolumeCutoutDiagramSkia tankDiagram)
        {
            tankDiagram.ValveIndicators.Add(ValveIndicatorValues.CreateSalesValveMeasurements());
            tankDiagram.ValveIndicators.Add(ValveIndicatorValues.CreateDrainValveMeasurements());
            tankDiagram.ValveIndicators.Add(ValveIndicatorValues.CreateProductionValveMeasurements());

            if (ViewModel.IsIxleRia)
            {
                tankDiagram.ValveIndicators.Add(ValveIndicatorValues.CreateEqualizingLeftMeasurements());
                tankDiagram.ValveIndicators.Add(ValveIndicatorValues.CreateEqualizingRightMeasurements());
            }
        }

        /// <summary>
        /// Handles only Production, Recycle and Recycle2. Recycle appears here only for manual seal
        /// events; CreateBottomSealsGrid places it otherwise, so it lands in just one of the two
        /// layouts.
        /// </summary>
        StackLayout CreateRightSealsLayout()
        {
            var sealsToShow = GetValveTypesToShow();
            var layout = new StackLayout
            {
                Spacing = 10
            };
            layout.SetBinding(IsVisibleProperty, nameof(ViewModel.ShowRightSealsGrid));

            foreach (ValveTypes type in sealsToShow)
            {
                SealOnOffOpenDisplay display = null;
                switch (type)
                {
                    case ValveTypes.Production:
                        display = CreateSealDisplay(type);
                        // The comparison is an exact, case-sensitive string match: Android gets
                        // 70, every other value gets 90.
                        if (Container.Get<IDevice>().OperatingSystem == "Android")
                        {
                            display.HeightRequest = 70;
                        }
                        else
                        {
                            display.HeightRequest = 90;
                        }
                        display.AutomationId = Ids.ProductionSeals;
                        layout.Children.Add(display);
                        break;
                    case ValveTypes.Recycle:
                        if (ViewModel.IsManualSealEvent)
                        {
                            display = CreateSealDisplay(type);
                            display.AutomationId = Ids.RecycleSeals;
                            display.HeightRequest = 85;
                            layout.Children.Add(display);
                        }
                        break;
                    case ValveTypes.Recycle2:
                        display = CreateSealDisplay(type);
                        display.AutomationId = Ids.Recycle2Seals;
                        layout.Children.Add(display);
                        break;
                }
            }

            return layout;
        }

        /// <summary>
        /// A 2x2 grid. Drain sits top-left, Sales top-right and Recycle bottom-left. Cell indexes
        /// are given as column, row.
        /// </summary>
        Grid CreateBottomSealsGrid()
        {
            var sealsToShow = GetValveTypesToShow();

            var grid = new Grid
            {
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star },
                },
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                }
            };

            foreach (ValveTypes type in sealsToShow)
            {
                SealOnOffOpenDisplay display = null;
                switch (type)
                {
                    case ValveTypes.Sales:
                        display = CreateSealDisplay(type);
                        display.AutomationId = Ids.SalesSeals;
                        grid.Children.Add(display, 1, 0);
                        break;

                    case ValveTypes.Drain:
                        display = CreateSealDisplay(type);
                        display.AutomationId = Ids.DrainSeals;
                        // For IsIxleRia the drain display hides its second row.
                        if (ViewModel.IsIxleRia)
                        {
                            display.IsSecondRowVisible = false;
                        }
                        grid.Children.Add(display, 0, 0);
                        break;

                    case ValveTypes.Drain2:
                        display = CreateSealDisplay(type);
                        display.AutomationId = Ids.Drain2Seals;
                        // The four-argument form takes left, right, top and bottom edges, so
                        // 0,1,1,2 is column 0, row 1, the same cell Recycle uses when it is placed
                        // here.
                        grid.Children.Add(display, 0, 1, 1, 2);
                        break;

                    case ValveTypes.Recycle:
                        if (!ViewModel.IsManualSealEvent)
                        {
                            display = CreateSealDisplay(type);
                            display.AutomationId = Ids.RecycleSeals;
                            // This overrides the reopen visibility that CreateSealDisplay just set
                            // from the valve category.
                            display.IsSealReopenVisible = false;
                            grid.Children.Add(display, 0, 1);
                        }
                        break;
                }
            }

            return grid;
        }

        /// <summary>
        /// Starts from the role's valve types. A manual seal event keeps only the types that are
        /// also seal-event types: role {Sales, Drain, Production} and event {Drain, Production,
        /// Recycle} give {Drain, Production}. A rejected-water ticket then replaces the whole set,
        /// ignoring both role and manual filtering.
        /// </summary>
        private IEnumerable<ValveTypes> GetValveTypesToShow()
        {
            var valveTypes = UserRole.GetValveTypesForUser();
            if (ViewModel.IsManualSealEvent)
            {
                var manualEventValveTypes = ValveTypeExtensions.GetValveTypesForSealEvent();
                valveTypes = valveTypes.Intersect(manualEventValveTypes);
            }

            if (ViewModel.TicketIsRejectedWater)
            {
                valveTypes = ValveTypeExtensions.GetValveTypesForRejectedWaterTicket();
            }
            return valveTypes;
        }

        /// <summary>
        /// Two equal columns hold the left and right equalization overflow seals side by side, each
        /// 85 high.
        /// </summary>
        Grid CreateTopSealsGrid()
        {
            var valveTypes = GetValveTypesToShow();

            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                }
            };

            foreach (ValveTypes type in valveTypes)
            {
                SealOnOffOpenDisplay display = null;
                switch (type)
                {
                    case ValveTypes.EqualizationOverflowLeft:
                        display = CreateSealDisplay(type);
                        display.AutomationId = Ids.EqualizingOverflowLeftSeals;
                        display.HeightRequest = 85;
                        grid.Children.Add(display, 0, 0);
                        break;

                    case ValveTypes.EqualizationOverflowRight:
                        display = CreateSealDisplay(type);
                        display.AutomationId = Ids.EqualizingOverflowRightSeals;
                        display.HeightRequest = 85;
                        grid.Children.Add(display, 1, 0);
                        break;
                }
            }

            return grid;
        }

        /// <summary>
        /// Holds every display built by CreateSealDisplay. SetFrom and SetSealDisplaysFrom fill
        /// only the displays in this list.
        /// </summary>
        List<SealOnOffOpenDisplay> sealDisplays = new List<SealOnOffOpenDisplay>();
        /// <summary>
        /// Each display is visible only while AreSealsAvailable is true, and shows its reopen row
        /// only for valves in the producer category for this role. Callers may change both settings
        /// afterward.
        /// </summary>
        SealOnOffOpenDisplay CreateSealDisplay(ValveTypes valveType)
        {
            var display = new SealOnOffOpenDisplay(UserRole);
            display.SetBinding(IsVisibleProperty, nameof(ViewModel.AreSealsAvailable));
            display.IsSealReopenVisible = valveType.GetValveCategory(UserRole) == ValveCategory.ProducerValves;
            display.ValveType = valveType;
            display.IsIxleRia = ViewModel.IsIxleRia;
            // The lambda captures this display's valveType, so each click reports its own valve.
            display.Clicked += () => ValveClicked(valveType);

            sealDisplays.Add(display);

            return display;
        }

        /// <summary>
        /// Tab texts come from OpenTabTextText and CloseTabText, and the selected tab is bound to
        /// CurrentDisplayIndex.
        /// </summary>
        View AddViewOpenCloseTabs()
        {
            var switcher = new UnderlinedOptionSelector();
            switcher.SetBinding(UnderlinedOptionSelector.FirstTextProperty, nameof(ViewModel.OpenTabTextText));
            switcher.SetBinding(UnderlinedOptionSelector.SecondTextProperty, nameof(ViewModel.CloseTabText));
            switcher.SetBinding(UnderlinedOptionSelector.SelectedIndexProperty, nameof(ViewModel.CurrentDisplayIndex));
            switcher.SetBinding(IsVisibleProperty, nameof(ViewModel.ShowOpenCloseViewButtons));

            return switcher;
        }
        /// <summary>
        /// Adds itself straight to MainStackLayout, so its position depends on where the
        /// constructor calls it. The framed InstructionText shows only while
        /// ShowFirstViewNotification is true.
        /// </summary>
        void AddFirstViewNotification()
        {
            var frame = new Frame
            {
                Padding = 10,
                HasShadow = false,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                BorderColor = Forms.Styling.LabelTextColor,
                BackgroundColor = Forms.Styling.StyledListCellBackground,
            };
            frame.SetBinding(IsVisibleProperty, nameof(ViewModel.ShowFirstViewNotification));

            var label = new StyledLabel
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Forms.Styling.LabelTextColor,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };
            label.SetBinding(Label.TextProperty, nameof(ViewModel.InstructionText));

            frame.Content = label;

            MainStackLayout.Children.Add(frame);
        }

        /// <summary>
        /// Tank name is left-aligned and the description right-aligned in two equal columns. The
        /// description hides through StringToVisibleNullConverter, and the whole row is hidden for
        /// manual seal events.
        /// </summary>
        void AddTankNameAndSize()
        {
            var grid = new Grid
            {
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star)},
                },
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)},
                },
            };

            tankNameLabel = new StyledLabel();
            tankNameLabel.HorizontalOptions = LayoutOptions.Start;
            tankNameLabel.SetBinding(Label.TextProperty, nameof(ViewModel.TankNameDisplay));
            grid.Children.Add(tankNameLabel, 0, 0);

            tankDescLabel = new StyledLabel();
            tankDescLabel.HorizontalOptions = LayoutOptions.End;
            tankDescLabel.SetBinding(Label.TextProperty, nameof(ViewModel.TankDescription));
            tankDescLabel.SetBinding(IsVisibleProperty, nameof(ViewModel.TankDescription), converter: new Forms.ValueConverters.StringToVisibleNullConverter());
            grid.Children.Add(tankDescLabel, 1, 0);

            grid.SetBinding(IsVisibleProperty, nameof(ViewModel.IsManualSealEvent), converter: new Forms.ValueConverters.InverterConverter());

            MainStackLayout.Children.Add(grid);
        }

        void AddWellNameAndSize()
        {
            var adder = new ReadonlyDisplayAdder
            {
                StackLayout = MainStackLayout,
            };

            // This changes spacing for every child of MainStackLayout, not just the rows added
            // here.
            MainStackLayout.Spacing = 3;
            // Both fields pass IsManualSealEvent as their show binding. The 20-unit gap after them
            // is visible only in that mode.
            adder.AddBoundLeftRightField(Managers.Strings.Get("T_Well_HeightSealsFlow"), nameof(ViewModel.LeasePadName), showBindingField: nameof(ViewModel.IsManualSealEvent));
            adder.AddBoundLeftRightField(Managers.Strings.Get("T_Tank_HeightSealsFlow"), nameof(ViewModel.ProducerId), showBindingField: nameof(ViewModel.IsManualSealEvent));

            AddGap(20).SetBinding(IsVisibleProperty, nameof(ViewModel.IsManualSealEvent));
        }

        private async Task HandleNextClicked()
        {
            await NextClicked?.Invoke();
        }

        /// <summary>
        /// Returning true consumes the hardware back press, so navigation is left to BackClicked
        /// subscribers. HandleBackClicked is not awaited, so this returns before the handler
        /// finishes.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            HandleBackClicked();
            return true;
        }

        private async Task HandleBackClicked()
        {
            await BackClicked?.Invoke();
        }

        /// <summary>
        /// Replaces the view model's AllSeals contents and only then asks for missing seals, so the
        /// missing list reflects the new seals. Each display then gets its Off, On and Reopen
        /// values and missing flags for its own valve type.
        /// </summary>
        public void SetFrom(List<Seal> seals)
        {
            ViewModel.AllSeals.Clear();
            ViewModel.AllSeals.AddRange(seals);

            var role = ViewModel.UserRole;
            var missingSeals = ViewModel.GetMissingSeals();

            //For each seal display set values and missing
            foreach (var display in sealDisplays)
            {
                var matchingType = display.ValveType;

                // Seal.GetSealType maps an OnOffOpen kind, valve and role to a seal type.
                // FirstOrDefault means the first matching seal wins when there are duplicates, and
                // the value is null when there is no match.
                var sealOffForThis = ViewModel.AllSeals.FirstOrDefault(seal => seal.ValveType == matchingType &&
                    seal.SealType == Seal.GetSealType(OnOffOpen.Off, matchingType, role));
                var sealOnForThis = ViewModel.AllSeals.FirstOrDefault(seal => seal.ValveType == matchingType
                    && seal.SealType == Seal.GetSealType(OnOffOpen.On, matchingType, role));
                var sealReforThis = ViewModel.AllSeals.FirstOrDefault(seal => seal.ValveType == matchingType
                    && seal.SealType == Seal.GetSealType(OnOffOpen.Reopen, matchingType, role));

                // A flag is true when any missing seal has this valve type and resolves to that
                // OnOffOpen kind for the role.
                var offMissingForThis = missingSeals.Any(item => item.ValveType == matchingType && (item.GetOnOffOpenType(role) == OnOffOpen.Off));
                var onMissingForThis = missingSeals.Any(item => item.ValveType == matchingType && (item.GetOnOffOpenType(role) == OnOffOpen.On));
                var reMissingForThis = missingSeals.Any(item => item.ValveType == matchingType && (item.GetOnOffOpenType(role) == OnOffOpen.Reopen));

                display.OffValue = sealOffForThis?.SealValue;
                display.OffSealMissing = offMissingForThis;

                display.OnValue = sealOnForThis?.SealValue;
                display.OnSealMissing = onMissingForThis;

                display.ReopenValue = sealReforThis?.SealValue;
                display.ReopenSealMissing = reMissingForThis;
            }
        }

        /// <summary>
        /// Category is worked out with the Pumper role, whatever the page's UserRole is. Missing
        /// flags are left unchanged; only the values are set.
        /// </summary>
        public void SetSealDisplaysFrom(List<SealEventSealModel> sealEventSeals)
        {
            var role = UserRole.Pumper;

            foreach (var display in sealDisplays)
            {
                var matchingType = display.ValveType;

                // For producer valves, the OpenProducer, ClosedProducer and ReopenProducer
                // statuses fill Off, On and Reopen, and a value is null when no seal matches.
                if (matchingType.GetValveCategory(role) == ValveCategory.ProducerValves)
                {
                    var sealOffForThis = sealEventSeals.FirstOrDefault(seal => seal.ValveType == matchingType
                        && seal.SealRecordStatus == SealRecordStatuses.OpenProducer);

                    var sealOnForThis = sealEventSeals.FirstOrDefault(seal => seal.ValveType == matchingType
                        && seal.SealRecordStatus == SealRecordStatuses.ClosedProducer);

                    var sealReforThis = sealEventSeals.FirstOrDefault(seal => seal.ValveType == matchingType
                        && seal.SealRecordStatus == SealRecordStatuses.ReopenProducer);

                    display.OffValue = sealOffForThis?.SealValue;
                    display.OnValue = sealOnForThis?.SealValue;
                    display.ReopenValue = sealReforThis?.SealValue;
                }
                else
                {
                    var sealOffForThis = sealEventSeals.FirstOrDefault(seal => seal.ValveType == matchingType
                        && seal.SealRecordStatus == SealRecordStatuses.ExistingTrucker);
                    var observedSealOffForThis = sealEventSeals.FirstOrDefault(seal => seal.ValveType == matchingType
                        && seal.SealRecordStatus == SealRecordStatuses.ObservedTrucker);

                    var sealOnForThis = sealEventSeals.FirstOrDefault(seal => seal.ValveType == matchingType
                        && seal.SealRecordStatus == SealRecordStatuses.NewTrucker);

                    // For other valves, Off joins the existing and observed trucker seals:
                    // existing "A1" and observed "B2" give "A1, B2", observed alone gives "B2",
                    // and neither gives an empty string rather than null.
                    display.OffValue = sealOffForThis?.SealValue ?? string.Empty;
                    if (observedSealOffForThis != null)
                    {
                        if (string.IsNullOrEmpty(display.OffValue))
                        {
                            display.OffValue = observedSealOffForThis.SealValue;
                        }
                        else
                        {
                            display.OffValue = display.OffValue + ", " + observedSealOffForThis.SealValue;
                        }
                    }

                    display.OnValue = sealOnForThis?.SealValue;
                    
                    // Reopen does not apply to these valves, so it shows the localized
                    // not-applicable text.
                    display.ReopenValue = Managers.Strings.Get("T_NA");
                }
            }
        }
    }
}
