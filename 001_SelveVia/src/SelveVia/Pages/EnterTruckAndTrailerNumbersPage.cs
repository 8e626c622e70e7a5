/*
 * Builds a scrolling flow page where the user gives a truck number, by picking it from a list or
 * typing it, and then a trailer number. Every control's visibility and enabled state is bound to a
 * TruckAndTrailerNumbersViewModel set as the binding context. The constructor builds the whole
 * layout once, in this order: truck section, gap, trailer section, then back and next buttons.
 * Next only raises NextClicked, and the owner of the page decides what happens then. The picker
 * and its reset button sit side by side in one grid row, while the typed entry and a no-trucks
 * label are shown or hidden by their own view-model flags.
 */
using System;
using SelveVia.Forms.Views;
using SelveVia.Managers;
using SelveVia.ViewModels;
using SelveVia.Views;
using Xamarin.Forms;

namespace SelveVia.Pages
{
    [Obsolete("Used in the 'old' ixleria flow, and probably in water ticket. RTM 20.0 splits up the truck and " +
              "trailer number into separate UI.")]
    public class EnterTruckAndTrailerNumbersPage : FlowScrollingPageBase
    {
        public event EventHandler NextClicked;
        /// <summary>
        /// Returns null when the binding context is not a TruckAndTrailerNumbersViewModel, so code
        /// that uses it needs that view model set first.
        /// </summary>
        public TruckAndTrailerNumbersViewModel ViewModel => BindingContext as TruckAndTrailerNumbersViewModel;

        /// <summary>
        /// AutomationId values for this page's controls, extending the base page's ids. The trailer
        /// entry's value contains spaces and a '#', and UI tests must look it up by that exact
        /// string.
        /// </summary>
        public class Ids : FlowPageBase.Ids
        {
            public const string ManualTruckNumberEntry = "ManualTruckNumberEntry";
            public const string TruckNumberPicker = "TruckNumberPicker";
            public const string ResetTruckNumberButton = "ResetTruckNumberButton";
            public const string TrailerNumberEntry = "Trailer # TextBox";
        }

        /// <summary>
        /// Controls are created here, before any binding context exists. Their name-based bindings
        /// resolve once a view model is assigned.
        /// </summary>
        public EnterTruckAndTrailerNumbersPage()
            : base(true)
        {
            CreateLayout();
        }

        private void CreateLayout()
        {
            Title = Strings.Get(Strings.TruckAndTrailerNumber.Title);
            AddTruckNumberUi();
            AddGap();
            AddTrailerNumberUi();
            // Next raises NextClicked with null event args, so handlers must not read e.
            AddBackNextButtons(() => NextClicked?.Invoke(this, null));
        }

        void AddTruckNumberUi()
        {
            var truckLabel = new StyledLabel
            {
                Text = Strings.Get("T_TruckNumberLabel_TruckAndTrailerNumber"),
                HorizontalOptions = LayoutOptions.Center
            };
            // Only the label follows ShowTruckUi. The picker row and the typed entry each follow
            // their own flag.
            truckLabel.SetBinding(IsVisibleProperty, nameof(ViewModel.ShowTruckUi));
            MainStackLayout.Children.Add(truckLabel);

            // One auto-height row with star columns at 1 : 0.2. The picker gets 1/1.2, about 83%
            // of the width, and the reset button about 17%.
            var pickerAndButtonGrid = new Grid()
            {
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition{Height = new GridLength(1, GridUnitType.Auto)}
                },
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength(0.2, GridUnitType.Star)}
                }
            };

            var truckNumberPicker = new FullPagePickerStandard
            {
                HorizontalOptions = LayoutOptions.Fill,
            };

            // The view model supplies the choices through AvailableOptions and holds the chosen
            // item in SelectedItem.
            truckNumberPicker.SetBinding(FullPagePickerStandard.ItemsSourceProperty, nameof(ViewModel.AvailableOptions));
            truckNumberPicker.SetBinding(FullPagePickerStandard.SelectedItemProperty, nameof(ViewModel.SelectedItem));
            truckNumberPicker.SetBinding(IsVisibleProperty, nameof(ViewModel.ShowTruckPickerUi));
            truckNumberPicker.SetBinding(IsEnabledProperty, nameof(ViewModel.IsTruckSelectorEnabled));
            truckNumberPicker.AutomationId = Ids.TruckNumberPicker;
            pickerAndButtonGrid.Children.Add(truckNumberPicker, column: 0, row: 0);

            var resetTruckNumberButton = new StyledButton
            {
                HorizontalOptions = LayoutOptions.Fill,
                Text = "X",
            };
            resetTruckNumberButton.Clicked += HandleResetTruckNumberClick;
            resetTruckNumberButton.SetBinding(IsEnabledProperty, nameof(ViewModel.IsSelectedTruckClearButtonEnabled));
            // Uses the same visibility flag as the picker, so the button appears and disappears
            // with it. Its enabled state follows a separate flag.
            resetTruckNumberButton.SetBinding(IsVisibleProperty, nameof(ViewModel.ShowTruckPickerUi));
            resetTruckNumberButton.AutomationId = Ids.ResetTruckNumberButton;
            pickerAndButtonGrid.Children.Add(resetTruckNumberButton, column: 1, row: 0);

            MainStackLayout.Children.Add(pickerAndButtonGrid);

            var manualEntry = new ExtendedEntry
            {
                Placeholder = Strings.Get("T_TapToEnterTruckNumber_TruckAndTrailerNumber"),
                DefaultShowNumberKeyboardMode = true,
            };
            // Two-way, so typed digits flow back into TruckNumber on the view model.
            manualEntry.SetTextAndErrorBinding(
                nameof(ViewModel.TruckNumber), BindingMode.TwoWay);
            manualEntry.SetBinding(IsVisibleProperty, nameof(ViewModel.ShowTruckEntryUi));
            manualEntry.AutomationId = Ids.ManualTruckNumberEntry;
            MainStackLayout.Children.Add(manualEntry);

            var noTrucksLabel = new StyledLabel
            {
                Text = Strings.Get("T_NoTrucksAvailable_TruckAndTrailerNumber"),
            };
            // Shown only when ShowNoTrucksLabel is true, which covers the case where the picker
            // has nothing to offer.
            noTrucksLabel.SetBinding(IsVisibleProperty, nameof(ViewModel.ShowNoTrucksLabel));
            MainStackLayout.Children.Add(noTrucksLabel);
        }

        void AddTrailerNumberUi()
        {
            // This label is for the trailer, despite the variable name. It and the entry below
            // both bind to ShowTrailerUi, so they show and hide together.
            var truckLabel = new StyledLabel
            {
                Text = Strings.Get("T_TrailerNumber_TruckAndTrailerNumber"),
                HorizontalOptions = LayoutOptions.Center
            };
            truckLabel.SetBinding(IsVisibleProperty, nameof(ViewModel.ShowTrailerUi));
            MainStackLayout.Children.Add(truckLabel);

            var entry = new ExtendedEntry
            {
                DefaultShowNumberKeyboardMode = true,
            };
            entry.SetTextAndErrorBinding(
                nameof(ViewModel.TrailerNumber), BindingMode.TwoWay);
            entry.SetBinding(IsVisibleProperty, nameof(ViewModel.ShowTrailerUi));
            entry.AutomationId = Ids.TrailerNumberEntry;
            entry.Placeholder = Strings.Get("T_TapToEnterTrailerNumber_TruckAndTrailerNumber");
            MainStackLayout.Children.Add(entry);
        }

        /// <summary>
        /// Clears both the picked item and the typed number, so neither input path keeps an old
        /// truck value. It reads ViewModel directly, so a binding context must be set.
        /// </summary>
        void HandleResetTruckNumberClick(object sender, EventArgs e)
        {
            ViewModel.SelectedItem = null;
            ViewModel.TruckNumber = null;
        }
    }
}
