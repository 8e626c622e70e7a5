/*
 * Builds a scrollable ticket review screen from top to bottom: a correction-changes switch, a
 * stack of SkiaSharp-drawn tables, two image views, a correct-ticket button and back/next buttons,
 * all driven by bindings to view model properties named as strings. SetTables fills the table
 * stack. Its first call creates one grid per table with the drawing view as the grid's first
 * child. Every call then re-attaches the previous-ticket switch, seal record switch and tank
 * picker grid to the table cells whose text or automation ID marks them, and hands each table to
 * its view. Image, correct and next clicks leave the page through the public delegate and events,
 * and table touch handling is on only while the page is showing.
 */
using SelveVia.Enums;
using SelveVia.Forms;
using SelveVia.Forms.Views;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.Printing;
using SelveVia.ViewModels;
using SelveVia.Views;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SelveVia.Pages
{
    public class ReviewTicketTableViewPage : FlowScrollingPageBase
    {
        /// <summary>
        /// Holds one Grid per table, with zero spacing so the tables stack without gaps; SetTables
        /// and SkiaSharpViews both index into it by table position.
        /// </summary>
        private StackLayout skiaStackLayout;
        /// <summary>
        /// Created once and shared: SetTables places this same switch into whichever grid and cell
        /// carry the seal record.
        /// </summary>
        private ExtendedToggleSwitch showSealRecordSwitch;
        /// <summary>
        /// Created once and shared like the seal record switch; SetTables places it over the cell
        /// whose automation ID marks the seal record dropdown.
        /// </summary>
        private Grid sealRecordTankPickerGrid;


        #region List of Controls
        /// <summary>
        /// Recomputed on each read by casting every child to Grid and that grid's first child to
        /// TableSkiaSharpView. It relies on SetTables adding the drawing view before any switch, so
        /// index i here matches tables[i].
        /// </summary>
        private List<TableSkiaSharpView> SkiaSharpViews =>
             skiaStackLayout.Children.Select(item => item as Grid)
                             .Select(item => item.Children[0] as TableSkiaSharpView).ToList();
        #endregion


        /// <summary>
        /// Set by the owner; both TicketImagesView and TicketReviewImagesView forward the clicked
        /// image to it.
        /// </summary>
        public Func<TicketImageModel, Task> ViewImageClicked { get; set; }
        public event Func<Task> ReviewThisTicketClicked;
        public event Func<Task> CorrectTicketClicked;

        public ReviewTicketTableViewPage()
            : base(true)
        {
            Title = "Review Ticket Details";

            // The layout is built once here, and the table stack stays empty until SetTables is
            // called.
            CreateLayout();
        }

        #region UI Creation
        private void CreateLayout()
        {
            // The order of the Add calls fixes the vertical order on screen: comparison switch,
            // tables, images, review images, correct button, then back/next.
            SwitchWithLabel switchToShowComparison = CreateComparisonSwitch();
            MainStackLayout.Children.Add(switchToShowComparison);

            skiaStackLayout = new StackLayout();
            skiaStackLayout.Spacing = 0;
            MainStackLayout.Children.Add(skiaStackLayout);

            // Only stores the seal record switch and picker grid in fields; nothing is added to
            // MainStackLayout here, so they appear once SetTables puts them into a table's grid.
            CreateSealRecordViewAndDropdown();
            CreateSwitchForShowPreviousTicket();

            var imagesView = CreateImageView();
            MainStackLayout.Children.Add(imagesView);

            CreateReviewImagesView();

            StyledButton correctTicketButton = CreateCorrectTicketButton();
            MainStackLayout.Children.Add(correctTicketButton);

            // The base class builds the back/next grid; its next action raises
            // ReviewThisTicketClicked.
            var backNextButtonsGrid = AddBackNextButtons(() => ReviewThisTicketClicked(), nextText: "Review This Ticket");
            // The grid's second child is taken as the next button so that its visibility and text
            // follow the view model; "Review This Ticket" shows only until the ReviewButtonText
            // binding supplies a value.
            var nextButton = backNextButtonsGrid.Children[1];
            nextButton.SetBinding(IsVisibleProperty, "OriginalTicketHasBeenSent");
            nextButton.SetBinding(Button.TextProperty, "ReviewButtonText");
        }

        private StyledButton CreateCorrectTicketButton()
        {
            var correctTicketButton = new StyledButton()
            {
                Text = "Correct This Ticket",
            };

            correctTicketButton.ClickedAsync += async () =>
            {
                // With no subscriber the click is ignored instead of invoking a null event.
                if (CorrectTicketClicked != null)
                    await CorrectTicketClicked();
            };

            // Hidden unless the view model's ShowCorrectTicketButton is true.
            correctTicketButton.SetBinding(IsVisibleProperty, "ShowCorrectTicketButton");

            return correctTicketButton;
        }

        /// <summary>
        /// Each call returns a new switch bound to IsPreviousTicketExpanded; its PreviousSwitch
        /// automation ID is what SetTables later searches each grid for.
        /// </summary>
        private ExtendedToggleSwitch CreateSwitchForShowPreviousTicket()
        {
            var previousTicketSwitch = new ExtendedToggleSwitch();

            previousTicketSwitch.SetBinding(ExtendedToggleSwitch.IsToggledProperty, "IsPreviousTicketExpanded");
            previousTicketSwitch.SetBinding(IsVisibleProperty, "ShowPreviousTicketSwitch");
            // Uses the same localized on/off texts as the seal record switch.
            previousTicketSwitch.OffText = Strings.Get("T_HideTicket_PumperReview");
            previousTicketSwitch.OnText = Strings.Get("T_ViewTicket_PumperReview");
            previousTicketSwitch.HorizontalOptions = LayoutOptions.End;
            previousTicketSwitch.VerticalOptions = LayoutOptions.Start;
            previousTicketSwitch.AutomationId = Ids.PreviousSwitch;

            return previousTicketSwitch;
        }

        /// <summary>
        /// Static because it touches no instance state; the caller adds the result to the layout.
        /// </summary>
        private static SwitchWithLabel CreateComparisonSwitch()
        {
            var switchToShowComparison = new SwitchWithLabel();
            switchToShowComparison.SetBinding(SwitchWithLabel.IsToggledProperty, "IsComparisonShowing");
            switchToShowComparison.SetBinding(IsVisibleProperty, "ShowComparisonSwitch");
            switchToShowComparison.Text = "Correction changes (off/on)";
            // Auto width lets the label column size to the label text.
            switchToShowComparison.TextCellWidth = GridLength.Auto;
            switchToShowComparison.HorizontalOptions = LayoutOptions.Start;
            switchToShowComparison.SwitchAutomationId = Ids.CorrectionChangesSwitch;
            return switchToShowComparison;
        }

        private View CreateImageView()
        {
            var imagesView = new TicketImagesView();

            imagesView.ViewImageClicked += (image) => ViewImageClicked(image);

            return imagesView;
        }

        /// <summary>
        /// Unlike CreateImageView, this adds its view to MainStackLayout itself, with a gap of 5
        /// above and 10 below.
        /// </summary>
        private View CreateReviewImagesView()
        {
            AddGap(5);

            var imagesView = new TicketReviewImagesView();

            imagesView.ViewImageClicked += (image) => ViewImageClicked(image);

            MainStackLayout.Children.Add(imagesView);

            AddGap(10);

            return imagesView;
        }


        private void CreateSealRecordViewAndDropdown()
        {
            showSealRecordSwitch = new ExtendedToggleSwitch();
            showSealRecordSwitch.SetBinding(ExtendedToggleSwitch.IsToggledProperty, "IsSealRecordExpanded");
            showSealRecordSwitch.OffText = Strings.Get("T_HideTicket_PumperReview");
            showSealRecordSwitch.OnText = Strings.Get("T_ViewTicket_PumperReview");
            showSealRecordSwitch.HorizontalOptions = LayoutOptions.End;
            showSealRecordSwitch.VerticalOptions = LayoutOptions.Start;
            showSealRecordSwitch.AutomationId = Ids.SealRecordSwitch;

            // The 0.25/0.75 star split divides the width left after padding: on a 400-wide grid, 5
            // padding each side leaves 390, giving the label 97.5 and the picker 292.5.
            sealRecordTankPickerGrid = new Grid()
            {
                ColumnDefinitions = new ColumnDefinitionCollection()
                {
                    new ColumnDefinition() { Width = new GridLength(0.25, GridUnitType.Star) },
                    new ColumnDefinition() { Width = new GridLength(0.75, GridUnitType.Star) },
                },
                Padding = new Thickness(5, 0)
            };

            StyledLabel tankLabel = new StyledLabel();
            tankLabel.Text = "Tank";
            tankLabel.FontSize = Styling.LargeFontSize;
            tankLabel.HorizontalTextAlignment = TextAlignment.Start;
            // The label and the picker share the ShowSealsRecordTankPicker visibility, so they
            // show and hide together.
            tankLabel.SetBinding(IsVisibleProperty, "ShowSealsRecordTankPicker");
            sealRecordTankPickerGrid.Children.Add(tankLabel, 0, 0);

            ExtendedPicker tankPicker = new ExtendedPicker();
            tankPicker.VerticalOptions = LayoutOptions.Start;
            tankPicker.SetBinding(Picker.ItemsSourceProperty, "TankNamesOnCurrentWell");
            // SelectedIndex is a position in the TankNamesOnCurrentWell list bound just above.
            tankPicker.SetBinding(Picker.SelectedIndexProperty, "TanksOnCurrentWellSelectedIndex");
            tankPicker.SetBinding(IsVisibleProperty, "ShowSealsRecordTankPicker");
            tankPicker.AutomationId = Ids.SealRecordTankPicker;
            sealRecordTankPickerGrid.Children.Add(tankPicker, 1, 0);
        }

        #endregion


        public void SetTables(List<Table> tables)
        {
            // Grids are built only while the stack is empty. Later calls reuse them by index, so
            // tables must come in the same count and order as on the first call.
            if (skiaStackLayout.Children.Count == 0)
            {
                for (int i = 0; i < tables.Count; i++)
                {
                    var skiaTable = tables[i];

                    var grid = new Grid();
                    grid.Margin = new Thickness(1, 0, 1, 0);
                    grid.RowSpacing = 0;
                    grid.ColumnSpacing = 0;

                    var view = new TableSkiaSharpView();

                    grid.Children.Add(view);

                    // Cells are matched by text prefix, and only the first match in each table is
                    // used.
                    var previousTicketCell = skiaTable.Cells.FirstOrDefault(item => item.ValueText?.StartsWith("Previous Ticket ") == true);
                    var sealRecordCell = skiaTable.Cells.FirstOrDefault(item => item.ValueText?.StartsWith("Sales Valve Seal Record") == true);

                    if (previousTicketCell != null)
                    {
                        // A new switch per table, so each grid owns its own previous-ticket
                        // switch.
                        var previousTicketSwitch = CreateSwitchForShowPreviousTicket();
                        // The switch is registered with the cell and also added to the grid,
                        // where, with no row or column set, it sits over the drawing view in cell
                        // 0,0.
                        previousTicketCell?.XamarinFormsViews.Add(previousTicketSwitch);
                        grid.Children.Add(previousTicketSwitch);
                    }
                    
                    if (sealRecordCell != null)
                    {
                        sealRecordCell?.XamarinFormsViews.Add(showSealRecordSwitch);
                        grid.Children.Add(showSealRecordSwitch);
                    }

                    // The dropdown cell is matched by automation ID prefix, not by its text.
                    var sealRecordDropdownCell = skiaTable.Cells.FirstOrDefault(item => item.AutomationId?.StartsWith("SealsRecordDropdownCell") == true);

                    if (sealRecordDropdownCell != null)
                    {
                        sealRecordDropdownCell?.XamarinFormsViews.Add(sealRecordTankPickerGrid);
                        grid.Children.Add(sealRecordTankPickerGrid);
                    }

                    skiaStackLayout.Children.Add(grid);
                }
            }

            // Runs on every call, including the first, where the remove-then-add simply
            // re-registers what the build loop just added.
            for (int i = 0; i < tables.Count; i++)
            {
                var table = tables[i];

                var sealRecordCell = table.Cells.FirstOrDefault(item => item.ValueText?.StartsWith("Sales Valve Seal Record") == true);
                var sealRecordDropdownCell = table.Cells.FirstOrDefault(item => item.AutomationId?.StartsWith("SealsRecordDropdownCell") == true);
                var previousTicketCell = table.Cells.FirstOrDefault(item => item.ValueText?.StartsWith("Previous Ticket ") == true);
                // Finds the i-th grid's own switch by automation ID; the result is null when that
                // table had no previous ticket cell when the grids were built.
                var previousTicketSwitch = (skiaStackLayout.Children[i] as Grid).Children.FirstOrDefault(item => item.AutomationId == Ids.PreviousSwitch);

                if (previousTicketCell != null && previousTicketSwitch != null)
                {
                    // Removing before adding keeps a single entry for the switch in the cell's
                    // view list.
                    previousTicketCell.XamarinFormsViews.Remove(previousTicketSwitch);
                    previousTicketCell.XamarinFormsViews.Add(previousTicketSwitch);
                }

                if (sealRecordCell != null)
                {
                    //remove first so we don't add twice;
                    sealRecordCell?.XamarinFormsViews.Remove(showSealRecordSwitch);
                    sealRecordCell?.XamarinFormsViews.Add(showSealRecordSwitch);
                }

                if (sealRecordDropdownCell != null)
                {
                    sealRecordDropdownCell?.XamarinFormsViews.Remove(sealRecordTankPickerGrid);
                    sealRecordDropdownCell?.XamarinFormsViews.Add(sealRecordTankPickerGrid);
                }

                // The table goes to its drawing view only after its cells have their overlay views
                // registered.
                SkiaSharpViews[i].SetTable(table);
            }
        }

        /// <remarks>
        /// Subscribed to SkiaSharp touch events when we have them both here and in
        /// the <see cref="DashboardPage"/>. Having these in place on multiple layers
        /// allows for auto-clicking to pass up in order of their hit test bounds in
        /// that particular view.
        /// </remarks>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Before SetTables has run the list is empty and nothing is enabled.
            foreach (var skiaSharpView in SkiaSharpViews)
            {
                skiaSharpView.EnableTouchEvents = true;
            }
        }

        /// <inheritdoc cref="OnAppearing"/>
        protected override void OnDisappearing()
        {
            // Touch is turned off before the base handler runs.
            foreach (var skiaSharpView in SkiaSharpViews)
            {
                skiaSharpView.EnableTouchEvents = false;
            }

            base.OnDisappearing();
        }

        /// <summary>
        /// Automation ID values for the <see cref="ReviewTicketTableViewPage"/>.
        /// </summary>
        /// <remarks>
        /// While we can generate the IDs dynamically within a given page, having them
        /// globally defined in this manner makes it easy to determine which IDs are used
        /// where and to find associated tests quickly. In addition, we can use the same
        /// value for a single ID when referenced by different screens/elements safely.
        /// </remarks>
        public new class Ids : FlowPageBase.Ids
        {
            /// <summary>
            /// The toggle switch for displaying the previous ticket.
            /// </summary>
            public const string PreviousSwitch = "PreviousSwitch";

            /// <summary>
            /// The toggle switch for displaying the seal record.
            /// </summary>
            public const string SealRecordSwitch = "SealRecordSwitch";

            /// <summary>
            /// The toggle switch for showing the correction changes.
            /// </summary>
            public const string CorrectionChangesSwitch = "CorrectionChangesSwitch";

            /// <summary>
            /// The picker for selecting the <see cref="SealRecord"/> tank.
            /// </summary>
            public const string SealRecordTankPicker = "SealRecordTankPicker";
        }
    }
}
