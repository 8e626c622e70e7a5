/*
 * Builds a data-entry form for additional freight charges entirely in code, all of it assembled
 * once from the constructor. Every control is bound by property name to the page's BindingContext,
 * so values flow to and from the view model without handlers on this page. The form holds an
 * authorization number, a grid of one-time charge switches, three demurrage sections (loading, en
 * route, unloading) that each expand to hours, minutes and a comment, a latitude/longitude
 * display, and back/next buttons. The owner drives the rest: it subscribes to NextClicked to act
 * on a validated Next press, and may call RefreshLatLong to update the location display.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SelveVia.Dto.Enums;
using SelveVia.Forms;
using SelveVia.Forms.ValueConverters;
using SelveVia.Forms.Views;
using SelveVia.Managers;
using SelveVia.ValueConverters;
using SelveVia.ViewModels;
using SelveVia.Views;
using Xamarin.Forms;

namespace SelveVia.Pages
{
    public class AdditionalFreightChargesEditPage : FlowPageBase
    {
        /// <summary>
        /// Created in AddLatLonDisplay during construction, so it is set by the time RefreshLatLong
        /// can be called on a constructed page.
        /// </summary>
        private LatLongRefreshableDisplay latLongDisplay;

        #region Properties

        /// <summary>
        /// Uses the as operator, so this is null when BindingContext is unset or of another type.
        /// The nameof uses elsewhere on this page only take member names and never read it.
        /// </summary>
        public new AdditionalFreightChargesEditPageViewModel ViewModel => BindingContext as AdditionalFreightChargesEditPageViewModel;

        #endregion

        /// <summary>
        /// Raised from the Next button's success callback in AddChargeCancelButtons with no null
        /// check, so a handler should be attached before the user can press Next. With several
        /// handlers, all run but only the last one's Task is returned.
        /// </summary>
        public event Func<Task> NextClicked;

        /// <summary>
        /// Builds the whole layout here, so the controls exist before any BindingContext is
        /// assigned; bindings resolve once the view model is set.
        /// </summary>
        public AdditionalFreightChargesEditPage() : base(true, true, true)
        {
            CreateLayout();
        }

        /// <summary>
        /// Children are added to MainStackLayout in call order, and that order is the on-screen
        /// top-to-bottom order. The three demurrage sections share one builder and differ only in
        /// caption and the four property names they bind to. Example: the loading section binds
        /// HasLoadingDemurrage, LoadingNumberOfHours, LoadingNumberOfMinutes and
        /// LoadingDemurrageComments.
        /// </summary>
        private void CreateLayout()
        {
            var authorizationNumberEditor = CreateAuthorizationNumberEditor();

            MainStackLayout.Children.Add(authorizationNumberEditor);

            AddOneTimeChargeSwitches();

            AddGap();

            var loadingDemurrageUi = CreateDemurrageUi(AdditionalFreightChargesType.Loading.GetFriendlyString(), nameof(ViewModel.HasLoadingDemurrage), nameof(ViewModel.LoadingNumberOfHours), nameof(ViewModel.LoadingNumberOfMinutes), nameof(ViewModel.LoadingDemurrageComments));

            MainStackLayout.Children.Add(loadingDemurrageUi);

            AddGap();

            var enRouteDemurrageUi = CreateDemurrageUi(AdditionalFreightChargesType.EnRoute.GetFriendlyString(), nameof(ViewModel.HasEnRouteDemurrage), nameof(ViewModel.EnRouteNumberOfHours), nameof(ViewModel.EnRouteNumberOfMinutes), nameof(ViewModel.EnRouteDemurrageComments));

            MainStackLayout.Children.Add(enRouteDemurrageUi);

            AddGap();

            var unloadingDemurrageUi = CreateDemurrageUi(AdditionalFreightChargesType.Unloading.GetFriendlyString(), nameof(ViewModel.HasUnloadingDemurrage), nameof(ViewModel.UnloadingNumberOfHours), nameof(ViewModel.UnloadingNumberOfMinutes), nameof(ViewModel.UnloadingDemurrageComments));

            MainStackLayout.Children.Add(unloadingDemurrageUi);

            AddGap();

            AddLatLonDisplay();

            AddGap();

            AddChargeCancelButtons();
        }

        /// <summary>
        /// Appends a centered header label, sized with the shared header font, to the main stack.
        /// </summary>
        private void AddDemurrageHeader()
        {
            var header = new StyledLabel { Text = Strings.Get("T_DemurrageTitle_AFC"), FontSize = Styling.HeaderFontSize, HorizontalTextAlignment = TextAlignment.Center };
            MainStackLayout.Children.Add(header);
        }

        /// <summary>
        /// The buttons grid and the review label bind the same IsObtainingUserLatLon property, the
        /// grid through InverterConverter, so as that flag changes the two swap visibility rather
        /// than appearing together.
        /// </summary>
        private void AddChargeCancelButtons()
        {
            // The Next callback runs only after the base class's validation succeeds, and it
            // simply forwards to NextClicked; Back is relabelled as Cancel.
            var grid = AddBackNextButtons(afterSuccessfulNextValidation: () => NextClicked(), nextText: Strings.Get("T_Next"), backText: Strings.Get("T_Cancel"));
            grid.SetBinding(IsVisibleProperty, nameof(ViewModel.IsObtainingUserLatLon), BindingMode.Default, new InverterConverter());
            var pleaseReview = new StyledLabel { Text = Strings.Get("T_PleaseReview_AFC") };
            pleaseReview.SetBinding(IsVisibleProperty, nameof(ViewModel.IsObtainingUserLatLon));
            MainStackLayout.Children.Add(pleaseReview);
        }

        /// <summary>
        /// Stores the display in a field so RefreshLatLong can reach it later, then places it below
        /// the demurrage sections.
        /// </summary>
        private void AddLatLonDisplay()
        {
            latLongDisplay = new LatLongRefreshableDisplay();

            MainStackLayout.Children.Add(latLongDisplay);
        }

        /// <summary>
        /// Awaits the display's own Refresh; exceptions from it propagate to the caller.
        /// </summary>
        public async Task RefreshLatLong() => await latLongDisplay.Refresh();

        /// <summary>
        /// Returns a 2-row, 3-column grid: row 0 holds the caption, hours entry and minutes picker,
        /// and the auto-height row 1 holds small unit labels under the entry and picker. Column
        /// widths are 1 : 0.5 : 0.5 stars, so of 400 units of width the caption gets 200 and the
        /// entry and picker get 100 each.
        /// </summary>
        View CreateTimeEntry(string numberOfHoursBinding, string numberOfMinutesBinding)
        {
            var layout = new Grid
            {
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(.5, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(.5, GridUnitType.Star) },
                }
            };

            var numHoursLabel = new StyledLabel
            {
                Text = Strings.Get("T_NumberOfHours_AFC"),
                VerticalOptions = LayoutOptions.Center
            };

            layout.Children.Add(numHoursLabel, 0,0);

            // Numeric keyboard with decimals and negatives disallowed, so the entry is meant to
            // hold a non-negative whole number of hours.
            var numberOfHoursEntry = new ExtendedEntry
            {
                VerticalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.Start,
                AllowDecimal = false,
                AllowNegative = false,
                Keyboard = Keyboard.Numeric
            };

            // Converts between the bound nullable int and the entry's text, so an empty entry can
            // map to no value rather than zero.
            var numberOfHoursConverter = new NullableIntToStringConverter();

            // Two-way, so edits flow back to the view model property named by
            // numberOfHoursBinding.
            numberOfHoursEntry.SetTextAndErrorBinding(numberOfHoursBinding, BindingMode.TwoWay, numberOfHoursConverter);
            numberOfHoursEntry.AutomationId = Ids.HoursEntry;
            layout.Children.Add(numberOfHoursEntry, 1,0);

            var hoursLabel = new StyledLabel
            {
                Text = Strings.Get("T_HoursAbbreviation_AFC"),
                TextColor = Styling.EnabledEntryAndPickerPlaceholderColor,
                VerticalTextAlignment = TextAlignment.Start,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 10
            };
            // Placed in row 1 of the entry's column so the unit caption sits directly under the
            // hours field.
            layout.Children.Add(hoursLabel, 1,1);

            // Minutes are limited to quarter-hour steps; the bound value is matched against these
            // four integers, so a value outside the list leaves no item selected.
            var minutesPicker = new ExtendedPicker
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ItemsSource = new List<int> { 0, 15, 30, 45 },
            };
            // Uses the picker property's default binding mode, since none is given here.
            minutesPicker.SetBinding(Picker.SelectedItemProperty, numberOfMinutesBinding);
            minutesPicker.AutomationId = Ids.MinutePicker;

            layout.Children.Add(minutesPicker, 2,0);

            var minutesLabel = new StyledLabel
            {
                Text = Strings.Get("T_MinutesAbbreviation_AFC"),
                TextColor = Styling.EnabledEntryAndPickerPlaceholderColor,
                VerticalTextAlignment = TextAlignment.Start,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 10
            };
            layout.Children.Add(minutesLabel, 2,1);

            return layout;
        }

        /// <summary>
        /// Appends a warning-styled message asking for a comment to the main stack.
        /// </summary>
        private void AddPleaseCommentMessage()
        {
            var warningLabel = new StyledWarning
            {
                Text = Strings.Get("T_PleaseComment_AFC")
            };

            MainStackLayout.Children.Add(warningLabel);
        }

        /// <summary>
        /// Builds a caption plus a multi-line editor whose text is bound two-way to the property
        /// named by commentBinding. Each demurrage section gets its own instance.
        /// </summary>
        View CreateCommentEditor(string commentBinding)
        {
            var layout = new StackLayout();

            var commentLabel = new StyledLabel { Text = Strings.Get("T_Comment_AFC"), HorizontalOptions = LayoutOptions.Start };
            layout.Children.Add(commentLabel);

            var editor = new ExtendedEditor();
            editor.SetTextAndErrorBinding(commentBinding, BindingMode.TwoWay);
            editor.AutomationId = Ids.CommentEditor;
            layout.Children.Add(editor);

            return layout;
        }

        /// <summary>
        /// Same shape as CreateCommentEditor but bound to the fixed AuthorizationNumber property.
        /// Its result is placed first on the page by CreateLayout.
        /// </summary>
        View CreateAuthorizationNumberEditor()
        {
            var layout = new StackLayout();

            var authLabel = new StyledLabel { Text = Strings.Get("T_AuthorizationNumber_AFC"), HorizontalOptions = LayoutOptions.Start };
            layout.Children.Add(authLabel);

            var editor = new ExtendedEditor();
            editor.SetTextAndErrorBinding(nameof(ViewModel.AuthorizationNumber), BindingMode.TwoWay);
            editor.AutomationId = Ids.AuthorizationNumberEditor;
            layout.Children.Add(editor);

            return layout;
        }

        /// <summary>
        /// Lays the one-time charge options out as label/switch pairs: each label goes in column 0
        /// and its switch in column 1 of the same row. The two columns share the width equally,
        /// with 8 units between rows.
        /// </summary>
        private void AddOneTimeChargeSwitches()
        {
            var header = new StyledLabel { Text = Strings.Get("T_AddFreightChargesSwitchesHeader_AFC"), FontSize = Styling.HeaderFontSize, HorizontalTextAlignment = TextAlignment.Center };
            MainStackLayout.Children.Add(header);

            var grid = new Grid
            {
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                },
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                },
                RowSpacing = 8
            };

            var chainUpLabel = new StyledLabel
            {
                Text = Strings.Get("T_ChainUp_AFC"),
                VerticalOptions = LayoutOptions.Center
            };

            grid.Children.Add(chainUpLabel, 0, 0);

            // ToggleAutomationId gives each switch a stable name from Ids for UI automation.
            var chainUpSwitch = new ExtendedToggleSwitch { ToggleAutomationId = Ids.ChainUpSwitch };
            // The binding path is the view model property's name, so renaming that property
            // without updating this nameof breaks the compile rather than failing silently.
            chainUpSwitch.SetBinding(ExtendedToggleSwitch.IsToggledProperty, nameof(ViewModel.ChainUp));

            grid.Children.Add(chainUpSwitch, 1, 0);

            var grindOutLabel = new StyledLabel
            {
                Text = Strings.Get("T_GrindOut_AFC"),
                VerticalOptions = LayoutOptions.Center
            };

            grid.Children.Add(grindOutLabel, 0, 1);

            var grindOutSwitch = new ExtendedToggleSwitch { ToggleAutomationId = Ids.GrindOutSwitch };
            grindOutSwitch.SetBinding(ExtendedToggleSwitch.IsToggledProperty, nameof(ViewModel.GrindOut));

            grid.Children.Add(grindOutSwitch, 1, 1);

            var splitLabel = new StyledLabel
            {
                Text = Strings.Get("T_Split_AFC"),
                VerticalOptions = LayoutOptions.Center
            };

            grid.Children.Add(splitLabel, 0, 2);

            var splitSwitch = new ExtendedToggleSwitch { ToggleAutomationId = Ids.SplitSwitch };
            splitSwitch.SetBinding(ExtendedToggleSwitch.IsToggledProperty, nameof(ViewModel.Split));

            grid.Children.Add(splitSwitch, 1, 2);

            var shuttleBobTailLabel = new StyledLabel
            {
                Text = Strings.Get("T_ShuttleBobTail_AFC"),
                VerticalOptions = LayoutOptions.Center
            };

            grid.Children.Add(shuttleBobTailLabel, 0, 3);

            var shuttleBobTailSwitch = new ExtendedToggleSwitch { ToggleAutomationId = Ids.ShuttleBobTailSwitch };
            shuttleBobTailSwitch.SetBinding(ExtendedToggleSwitch.IsToggledProperty, nameof(ViewModel.ShuttleBobTail));

            grid.Children.Add(shuttleBobTailSwitch, 1, 3);

            var minimumLoadChargeLabel = new StyledLabel
            {
                Text = Strings.Get("T_MinimumLoadCharge_AFC"),
                VerticalOptions = LayoutOptions.Center
            };

            grid.Children.Add(minimumLoadChargeLabel, 0, 4);

            var minimumLoadChargeSwitch = new ExtendedToggleSwitch { ToggleAutomationId = Ids.MinimumLoadChargeSwitch };
            minimumLoadChargeSwitch.SetBinding(ExtendedToggleSwitch.IsToggledProperty, nameof(ViewModel.MinimumLoadCharge));

            grid.Children.Add(minimumLoadChargeSwitch, 1, 4);

            var leaseLocationLabel = new StyledLabel
            {
                Text = Strings.Get("T_LeaseLocationIssue_AFC"),
                VerticalOptions = LayoutOptions.Center
            };

            grid.Children.Add(leaseLocationLabel, 0, 5);

            var leaseLocationSwitch = new ExtendedToggleSwitch { ToggleAutomationId = Ids.LeaseLocationSwitch };
            leaseLocationSwitch.SetBinding(ExtendedToggleSwitch.IsToggledProperty, nameof(ViewModel.LeaseLocationIssue));

            grid.Children.Add(leaseLocationSwitch, 1, 5);

            var createAlertLabel = new StyledLabel
            {
                Text = Strings.Get("T_CreateAlert_AFC"),
                VerticalOptions = LayoutOptions.Center
            };

            grid.Children.Add(createAlertLabel, 0, 6);

            var createAlertSwitch = new ExtendedToggleSwitch { ToggleAutomationId = Ids.CreateAlertSwitch };
            createAlertSwitch.SetBinding(ExtendedToggleSwitch.IsToggledProperty, nameof(ViewModel.CreateAlert));

            grid.Children.Add(createAlertSwitch, 1, 6);

            var h2SLabel = new StyledLabel
            {
                Text = Strings.Get("T_H2S_AFC"),
                VerticalOptions = LayoutOptions.Center
            };

            grid.Children.Add(h2SLabel, 0, 7);

            var h2SSwitch = new ExtendedToggleSwitch { ToggleAutomationId = Ids.H2SSwitch };
            h2SSwitch.SetBinding(ExtendedToggleSwitch.IsToggledProperty, nameof(ViewModel.H2S));

            grid.Children.Add(h2SSwitch, 1, 7);

            var pumpRequiredLabel = new StyledLabel
            {
                Text = Strings.Get("T_PumpRequired_AFC"),
                VerticalOptions = LayoutOptions.Center
            };

            // Both the pump-required label and its switch bind IsVisible to
            // ShowPumpRequiredOption, so the view model can hide the whole row, not only the
            // switch.
            pumpRequiredLabel.SetBinding(IsVisibleProperty, nameof(ViewModel.ShowPumpRequiredOption));

            grid.Children.Add(pumpRequiredLabel, 0, 8);

            var pumpRequiredSwitch = new ExtendedToggleSwitch { ToggleAutomationId = Ids.PumpRequiredSwitch };
            pumpRequiredSwitch.SetBinding(ExtendedToggleSwitch.IsToggledProperty, nameof(ViewModel.PumpRequired));
            pumpRequiredSwitch.SetBinding(IsVisibleProperty, nameof(ViewModel.ShowPumpRequiredOption));

            grid.Children.Add(pumpRequiredSwitch, 1, 8);

            MainStackLayout.Children.Add(grid);
        }

        /// <summary>
        /// Wraps one demurrage type in a frame: a caption with a toggle on top, then a details
        /// panel with time entry and comment. The toggle and the panel's IsVisible bind the same
        /// switchBinding property, so the details appear only while that flag is true.
        /// </summary>
        View CreateDemurrageUi(string translatedText, string switchBinding, string numberOfHoursBinding, string numberOfMinutesBinding, string commentBinding)
        {
            var frame = new StyledFrame();
            var stackLayout = new StackLayout();

            var grid = new Grid();
            // Two equal star columns put the caption and toggle side by side at half width each.
            grid.AddColumn(GridLength.Star);
            grid.AddColumn(GridLength.Star);

            var label = new StyledLabel { Text = translatedText, VerticalOptions = LayoutOptions.Center };
            grid.Children.Add(label, 0, 0);

            var toggleSwitch = new ExtendedToggleSwitch { ToggleAutomationId = Ids.ChainUpSwitch };
            toggleSwitch.SetBinding(ExtendedToggleSwitch.IsToggledProperty, switchBinding);
            grid.Children.Add(toggleSwitch, 1, 0);

            stackLayout.Children.Add(grid);

            var entriesLayout = new StackLayout();
            // Binding IsVisible directly to the boolean flag means turning the switch off only
            // hides the hours, minutes and comment; it does not clear their bound values.
            entriesLayout.SetBinding(IsVisibleProperty, switchBinding);

            var timeEntry = CreateTimeEntry(numberOfHoursBinding, numberOfMinutesBinding);
            entriesLayout.Children.Add(timeEntry);

            var commentEditor = CreateCommentEditor(commentBinding);
            entriesLayout.Children.Add(commentEditor);

            stackLayout.Children.Add(entriesLayout);

            frame.Content = stackLayout;
            return frame;
        }

        /// <summary>
        /// Hides the base Ids class with new and adds this page's names. Each constant equals its
        /// own member name through nameof. For example, HoursEntry is the string "HoursEntry",
        /// which is what the controls above receive as their automation identifiers.
        /// </summary>
        public new class Ids : FlowPageBase.Ids
        {
            public const string TypePicker = nameof(TypePicker);
            public const string AddlFreightChargesSwitch = nameof(AddlFreightChargesSwitch);
            public const string ChainUpSwitch = nameof(ChainUpSwitch);
            public const string GrindOutSwitch = nameof(GrindOutSwitch);
            public const string H2SSwitch = nameof(H2SSwitch);
            public const string SplitSwitch = nameof(SplitSwitch);
            public const string ShuttleBobTailSwitch = nameof(ShuttleBobTailSwitch);
            public const string MinimumLoadChargeSwitch = nameof(MinimumLoadChargeSwitch);
            public const string LeaseLocationSwitch = nameof(LeaseLocationSwitch);
            public const string CreateAlertSwitch = nameof(CreateAlertSwitch);
            public const string PumpRequiredSwitch = nameof(PumpRequiredSwitch);
            public const string AuthorizationNumberEditor = nameof(AuthorizationNumberEditor);
            public const string CommentEditor = nameof(CommentEditor);
            public const string HoursEntry = nameof(HoursEntry);
            public const string MinutePicker = nameof(MinutePicker);
        }
    }
}
