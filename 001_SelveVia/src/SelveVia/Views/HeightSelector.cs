/*
 * A form control that shows a nullable height as a button and lets the user change it through a
 * popup slider. Tapping the main button builds a fresh popup page that holds a HeightSlider,
 * seeded from the current height, maximum and increment denominator, plus Cancel and OK buttons.
 * Only OK writes the slider's value back to HeightInInches. Changes to HeightInInches or
 * TankIncrementDenominator reformat the button text, and the X button clears the height to null. A
 * second grid row can show a minimum-depth message built from MinDepthMessageFormat and the
 * denominator.
 */
using Rg.Plugins.Popup.Services;
using SelveVia.Forms.Views;
using SelveVia.Managers;
using SelveVia.Math;
using SelveVia.Popups;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SelveVia.Views
{
    public class HeightSelector : ContentView
    {
        /// <summary>
        /// Defaults used when nothing is bound: a slider maximum of 10 and a denominator of 4,
        /// which the min-depth message renders as "1/4".
        /// </summary>
        const decimal DefaultMaxHeightInInches = 10M;
        const int DefaultTankIncrementDenominator = 4;

        /// <summary>
        /// Handed to the slider only when a popup opens, so a change shows up the next time the
        /// slider is shown, not in the button text.
        /// </summary>
        public static readonly BindableProperty MaxHeightInInchesProperty =
            BindableProperty.Create(nameof(MaxHeightInInches), typeof(decimal), typeof(HeightSelector), DefaultMaxHeightInInches,
            BindingMode.TwoWay, propertyChanged: MaxHeightInInchesPropertyChanged);
        static void MaxHeightInInchesPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }
        public decimal MaxHeightInInches
        {
            get { return (decimal)GetValue(MaxHeightInInchesProperty); }
            set { SetValue(MaxHeightInInchesProperty, value); }
        }

        public static readonly BindableProperty TankIncrementDenominatorProperty =
            BindableProperty.Create(nameof(TankIncrementDenominator), typeof(int), typeof(HeightSelector), DefaultTankIncrementDenominator,
            BindingMode.TwoWay, propertyChanged: HandleTankIncrementDenominatorPropertyChanged);
        /// <summary>
        /// A new denominator reformats the shown height, because the display string is built from
        /// both the height and the denominator.
        /// </summary>
        static void HandleTankIncrementDenominatorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as HeightSelector).UpdateButtonText();
        }
        public int TankIncrementDenominator
        {
            get { return (int)GetValue(TankIncrementDenominatorProperty); }
            set { SetValue(TankIncrementDenominatorProperty, value); }
        }

        /// <summary>
        /// Null means no height is chosen: the button shows the T_NoHeight_HeightSelector text and
        /// the slider opens at 0. The binding is two-way, so values set by OK and X flow back to a
        /// bound source.
        /// </summary>
        public static readonly BindableProperty HeightInInchesProperty =
            BindableProperty.Create(nameof(HeightInInches), typeof(decimal?), typeof(HeightSelector), null,
            BindingMode.TwoWay, propertyChanged: HandleHeightInInchesPropertyChanged);
        static void HandleHeightInInchesPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as HeightSelector).UpdateButtonText();
        }
        public decimal? HeightInInches
        {
            get { return (decimal?)GetValue(HeightInInchesProperty); }
            set { SetValue(HeightInInchesProperty, value); }
        }

        public static readonly BindableProperty IsXButtonVisibleProperty =
            BindableProperty.Create(nameof(IsXButtonVisible), typeof(bool), typeof(HeightSelector), true,
            BindingMode.TwoWay, propertyChanged: HandleXButtonVisiblePropertyChanged);

        /// <summary>
        /// Visibility is pushed straight onto xButton; the default of true matches a new button's
        /// default visibility.
        /// </summary>
        static void HandleXButtonVisiblePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as HeightSelector).xButton.IsVisible = (bool)newValue;
        }

        public bool IsXButtonVisible
        {
            get { return (bool)GetValue(IsXButtonVisibleProperty); }
            set { SetValue(IsXButtonVisibleProperty, value); }
        }

        /// <summary>
        /// One-way, so only the bound source sets it; the label is created hidden to match the
        /// false default.
        /// </summary>
        public static BindableProperty IsMinDepthMessageVisibleProperty =
            BindableProperty.Create(nameof(IsMinDepthMessageVisible), typeof(bool), typeof(HeightSelector), false,
            BindingMode.OneWay, propertyChanged: OnShowMinDepthChanged);

        static void OnShowMinDepthChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var selector = bindable as HeightSelector;
            selector.minDepthMessageLabel.IsVisible = selector.IsMinDepthMessageVisible;
        }

        public bool IsMinDepthMessageVisible
        {
            get { return (bool)GetValue(IsMinDepthMessageVisibleProperty); }
            set { SetValue(IsMinDepthMessageVisibleProperty, value); }
        }

        /// <summary>
        /// A plain field, not bindable. The label text is rebuilt only when a different format
        /// string is assigned, and the denominator text is passed as its only format argument.
        /// </summary>
        string minDepthMessageFormat;
        public string MinDepthMessageFormat
        {
            get { return minDepthMessageFormat; }
            set
            {
                if (value != minDepthMessageFormat)
                {
                    minDepthMessageFormat = value;
                    UpdateMinDepthMessage();
                }
            }
        }

        StyledButton mainButton;
        StyledLabel minDepthMessageLabel;
        StyledButton xButton;

        public class Ids
        {
            public const string HeightClearButton = nameof(HeightClearButton);
        }

        /// <summary>
        /// Reads the text that UpdateButtonText last set on mainButton.
        /// </summary>
        public string ButtonText
        {
            get { return mainButton.Text; }
        }

        public HeightSelector()
        {
            // Building the layout here means mainButton and the other views exist before any
            // property-changed callback uses them.
            CreateLayout();
        }

        private void CreateLayout()
        {
            // Two columns and two rows: the main button takes the star width, the X button takes
            // an auto-sized column, and the message row sits below both.
            var layout = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                },
                ColumnSpacing = 0,
                RowSpacing = 0
            };
            Content = layout;

            mainButton = new StyledButton();
            mainButton.Clicked += HandleButtonClicked;
            mainButton.FontSize = SelveVia.Forms.Styling.HeaderFontSize;
            // Sets the initial no-height text, since no HeightInInches callback fires for the null
            // default.
            UpdateButtonText();

            layout.Children.Add(mainButton);

            xButton = new StyledButton();
            xButton.Text = "X";
            xButton.WidthRequest = 35;
            xButton.Margin = new Thickness(2, 0, 0, 0);
            xButton.AutomationId = Ids.HeightClearButton;
            // Column 1, row 0, beside the main button, which sits in cell 0,0 by default.
            layout.Children.Add(xButton, 1, 0);
            xButton.Clicked += HandleXClicked;

            minDepthMessageLabel = new StyledLabel();
            minDepthMessageLabel.IsVisible = false;
            layout.Children.Add(minDepthMessageLabel, 0, 1);
            // Spanning both columns lets the message use the full width beneath both buttons.
            Grid.SetColumnSpan(minDepthMessageLabel, 2);
        }

        private static Grid CreateOkCancelGrid()
        {
            var grid = new Grid
            {
                MinimumHeightRequest = 50,
                ColumnDefinitions = new ColumnDefinitionCollection
                        {
                            new ColumnDefinition { Width = GridLength.Star },
                            new ColumnDefinition { Width = GridLength.Star },
                        },
            };
            return grid;
        }

        private StyledButton CreateOkButton(
            Rg.Plugins.Popup.Contracts.IPopupNavigation popupNavigation,
            SelveViaPopupPageBase page,
            HeightSlider heightSlider)
        {
            var okButton = new StyledButton { Text = Strings.Get("T_OK") };
            // Closes the popup and then commits the slider's value; the assignment runs
            // UpdateButtonText and pushes the value to any two-way binding.
            okButton.Clicked += (not, used) =>
            {
                popupNavigation.RemovePageAsync(page);
                HeightInInches = heightSlider.HeightInInches;
            };
            return okButton;
        }

        private static StyledButton CreateCancelButton(
            Rg.Plugins.Popup.Contracts.IPopupNavigation popupNavigation,
            SelveViaPopupPageBase page)
        {
            var cancelButton = new StyledButton { Text = Strings.Get("T_Cancel") };
            // Cancel only closes the page, so HeightInInches keeps its previous value.
            cancelButton.Clicked += (not, used) => { popupNavigation.RemovePageAsync(page); };
            return cancelButton;
        }

        private void UpdateButtonText()
        {
            if (!HeightInInches.HasValue)
            {
                mainButton.Text = Strings.Get("T_NoHeight_HeightSelector");
            }
            else
            {
                // The height and the current denominator both go into Measurement, and its short
                // display becomes the button text.
                mainButton.Text = new Measurement(HeightInInches.Value, TankIncrementDenominator).ToShortDisplay();
            }
        }

        private void UpdateMinDepthMessage()
        {
            // With the default denominator 4, this passes "1/4" into the format string.
            var denominatorString = "1/" + TankIncrementDenominator.ToString();
            minDepthMessageLabel.Text = string.Format(MinDepthMessageFormat, denominatorString);
        }

        private void HandleXClicked(object sender, EventArgs e)
        {
            // Setting null runs the change callback, which switches the button back to the
            // no-height text.
            HeightInInches = null;
        }

        /// <summary>
        /// An event handler must be async void; it only awaits opening the popup.
        /// </summary>
        async void HandleButtonClicked(object sender, System.EventArgs e)
        {
            await ShowHeightSliderPopup();
        }

        async Task ShowHeightSliderPopup()
        {
            // A new page, slider and button pair are built on every tap, so nothing from a
            // cancelled popup carries over to the next one.
            var popupNavigation = Rg.Plugins.Popup.Services.PopupNavigation.Instance;
            var page = new SelveViaPopupPageBase();
            var stackLayout = page.CreateLayoutWithStack(LayoutOptions.CenterAndExpand, false);
            var heightSlider = CreateHeightSlider();
            stackLayout.Children.Add(heightSlider);

            var okCancelGrid = CreateOkCancelGrid();
            stackLayout.Children.Add(okCancelGrid);

            var cancelButton = CreateCancelButton(popupNavigation, page);
            okCancelGrid.Children.Add(cancelButton);

            var okButton = CreateOkButton(popupNavigation, page, heightSlider);
            okCancelGrid.Children.Add(okButton, 1, 0);

            // Awaiting PushAsync waits only for the page to be shown; the chosen value arrives
            // later through the OK handler.
            await popupNavigation.PushAsync(page);
        }

        private HeightSlider CreateHeightSlider()
        {
            var heightSlider = new HeightSlider
            {
                TankIncrementDenominator = TankIncrementDenominator,
                MaxHeightInInches = MaxHeightInInches,
                HeightInInches = HeightInInches ?? 0,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
            };
            return heightSlider;
        }

        public void SendMainButtonClick()
        {
            // Raises the main button's Clicked event in code, so it opens the popup just as a tap
            // would.
            mainButton.SendClicked();
        }
    }
}
