/*
 * Builds a two-section height panel in code: opening values fill rows 0–2 and closing values fill
 * rows 4–5 of a six-row Auto grid, with a 20-unit spacer in row 3 between them. Each section sits
 * on a gray BoxView whose tap raises OpenVolumesClicked or CloseVolumesClicked. The constructor
 * adds each box first and then calls the Add* helpers. Those helpers build input-transparent
 * stacks from CreateInnerStackLayout and CreateValueLabel, and bind label text and stack
 * visibility to properties of the inherited HeightInformationStackViewModel binding context.
 */
using System;
using SelveVia.Managers;
using SelveVia.ViewModels;
using Xamarin.Forms;

namespace SelveVia.Views {

    public class HeightInformationStack : Grid {

        /// <summary>
        /// AutomationId strings set on the tap boxes and value labels so UI automation can find
        /// them; two of them contain spaces, so lookups must match them exactly.
        /// </summary>
        public static class Ids {
            public const string OpenVolumes = "Open Volumes";
            public const string OpenGaugeValue = "OpenGaugeValue";
            public const string OpenColorCutValue = "OpenColorCutValue";
            public const string CloseGaugeValue = "CloseGaugeValue";
            public const string CloseColorCutValue = "CloseColorCutValue";
            public const string CloseVolumes = "Close Volumes";
		}
        
        /// <summary>
        /// Raised with null EventArgs when the opening section's gray box is tapped, so handlers
        /// should not read the args.
        /// </summary>
        public event EventHandler OpenVolumesClicked;

        public event EventHandler CloseVolumesClicked;

        /// <summary>
        /// Null whenever BindingContext is not a HeightInformationStackViewModel. The bindings
        /// below use it only inside nameof, which is resolved at compile time, so they do not
        /// depend on it being set.
        /// </summary>
        public HeightInformationStackViewModel ViewModel => BindingContext as HeightInformationStackViewModel;

        public HeightInformationStack () { 
            RowSpacing = 4;
            // Six Auto rows: 0 header, 1 opening height, 2 opening color cut, 3 spacer, 4 closing
            // height, 5 closing color cut.
            RowDefinitions = new RowDefinitionCollection() {
                new RowDefinition() { Height = GridLength.Auto },
                new RowDefinition() { Height = GridLength.Auto },
                new RowDefinition() { Height = GridLength.Auto },
                new RowDefinition() { Height = GridLength.Auto },
                new RowDefinition() { Height = GridLength.Auto },
                new RowDefinition() { Height = GridLength.Auto },
            };

            // Added before the header and stacks so it draws beneath them; a row span of 3 makes
            // the gray background and tap target cover the whole opening section.
            var openBoxView = new BoxView{ BackgroundColor = Color.FromRgb(180, 180, 180) };
            Children.Add(openBoxView, 0, 0);
            openBoxView.AutomationId = Ids.OpenVolumes;
            SetRowSpan(openBoxView, 3);
            var openTapGestureRecognizer = new TapGestureRecognizer();
            // The lambda ignores its parameters, and ?.Invoke does nothing when the event has no
            // subscribers.
            openTapGestureRecognizer.Tapped += (not, used) => OpenVolumesClicked?.Invoke(this, null);
            openBoxView.GestureRecognizers.Add(openTapGestureRecognizer);

            var volumeHeaderLabel = new Label {
                TextColor = Color.Black,
                FontSize = 15,
                Text = Strings.Get("T_Volume_HeightInformation"),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
            };
            // Shares row 0 with the gray box and is added after it, so it draws on top.
            Children.Add(volumeHeaderLabel, 0, 0);

            AddOpeningHeightUi();
            AddOpeningColorCutUi();

            //Add Spacer

            var spacerBox = new BoxView {
                HeightRequest = 20,
            };
            // Holds row 3 alone, keeping the two gray sections 20 units apart plus two row
            // spacings of 4.
            Children.Add(spacerBox, 0, 3);

            //Add Closing Header

            var closeBoxView = new BoxView {
                Color = Color.FromRgb(180, 180, 180),
            };
            // With a span of 2 this box covers rows 4 and 5, the closing height and closing color
            // cut stacks.
            Children.Add(closeBoxView, 0, 4);
            closeBoxView.AutomationId = Ids.CloseVolumes;
            SetRowSpan(closeBoxView, 2);
            var closeTapGestureRecognizer = new TapGestureRecognizer();
            closeTapGestureRecognizer.Tapped += (not, used) => CloseVolumesClicked?.Invoke(this, null);
            closeBoxView.GestureRecognizers.Add(closeTapGestureRecognizer);

            AddClosingHeightUi();
            AddClosingColorCutUi();

            // Called after every child is placed, so any row it adds comes after row 5 and holds
            // none of them.
            this.AddRow(GridLength.Auto);
        }
            
        private void AddOpeningHeightUi () {
            var tempStackLayout = CreateInnerStackLayout();
            
            var openGaugeLabel = new Label { 
                TextColor = Color.FromRgb(142, 84, 52),
                FontSize = 14,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
            };
            // The text comes from OpenGaugeLabelText on the binding context; nameof only supplies
            // the path string.
            openGaugeLabel.SetBinding(Label.TextProperty, nameof(ViewModel.OpenGaugeLabelText));
            tempStackLayout.Children.Add(openGaugeLabel);

            var openingHeightDisplayLabel = CreateValueLabel();
            openingHeightDisplayLabel.SetBinding(Label.TextProperty, nameof(ViewModel.OpeningHeightDisplay));
            openingHeightDisplayLabel.FontSize = 14;
            openingHeightDisplayLabel.AutomationId = Ids.OpenGaugeValue;
            tempStackLayout.Children.Add(openingHeightDisplayLabel);

            Children.Add(tempStackLayout, 0, 1);
        }

        private void AddOpeningColorCutUi () {
            var tempStackLayout = CreateInnerStackLayout();
            // The whole stack, key label and value label together, shows or hides with
            // ShouldShowOpenColorCut.
            tempStackLayout.SetBinding(VisualElement.IsVisibleProperty, nameof(ViewModel.ShouldShowOpenColorCut));
            
            var openColorCutKeyLabel = new Label { 
                TextColor = Color.FromRgb(52, 102, 142),
                Text = Strings.Get("T_ColorCut_HeightInformation"),
                FontSize = 14,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
            };
            tempStackLayout.Children.Add(openColorCutKeyLabel);

            var openColorCutValueLabel = CreateValueLabel();
            openColorCutValueLabel.SetBinding(Label.TextProperty, nameof(ViewModel.OpeningColorCutHeightDisplay));
            openColorCutValueLabel.FontSize = 14;
            openColorCutValueLabel.AutomationId = Ids.OpenColorCutValue;
            tempStackLayout.Children.Add(openColorCutValueLabel);
            Children.Add(tempStackLayout, 0, 2);
        }

        private void AddClosingHeightUi () {
            var tempStackLayout = CreateInnerStackLayout();
            
            var closeGaugeLabel = new Label { 
                TextColor = Color.FromRgb(0, 99, 14),
                FontSize = 14,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
            };
            closeGaugeLabel.SetBinding(Label.TextProperty, nameof(ViewModel.CloseGaugeLabel));
            tempStackLayout.Children.Add(closeGaugeLabel);

            var closingHeightDisplayLabel = CreateValueLabel();
            closingHeightDisplayLabel.SetBinding(Label.TextProperty, nameof(ViewModel.ClosingHeightDisplay));
            closingHeightDisplayLabel.FontSize = 14;
            closingHeightDisplayLabel.AutomationId = Ids.CloseGaugeValue;
            tempStackLayout.Children.Add(closingHeightDisplayLabel);
            Children.Add(tempStackLayout, 0, 4);
        }

        private void AddClosingColorCutUi () {
            var tempStackLayout = CreateInnerStackLayout();
            tempStackLayout.SetBinding(VisualElement.IsVisibleProperty, nameof(ViewModel.ShouldShowClosingColorCut));
            // Adding the stack to the grid before filling it is fine, because labels added to it
            // afterward still appear.
            Children.Add(tempStackLayout, 0, 5);
            
            var closeColorCutKeyLabel = new Label { 
                TextColor = Color.FromRgb(52, 102, 142),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
            };
            closeColorCutKeyLabel.SetBinding(Label.TextProperty, nameof(ViewModel.CloseColorCutLabel));
            tempStackLayout.Children.Add(closeColorCutKeyLabel);

            var closeColorCutValueLabel = CreateValueLabel();
            closeColorCutValueLabel.SetBinding(Label.TextProperty, nameof(ViewModel.ClosingColorCutHeightDisplay));
            closeColorCutValueLabel.AutomationId = Ids.CloseColorCutValue;
            tempStackLayout.Children.Add(closeColorCutValueLabel);
        }

        /// <summary>
        /// InputTransparent lets taps pass through these stacks and their labels to the gray
        /// BoxView below, so taps on the value area still raise the click events. Spacing 0 and
        /// padding 3 keep each key and value pair tight.
        /// </summary>
        private StackLayout CreateInnerStackLayout () {
            var stackLayout = new StackLayout {
                InputTransparent = true,
                Spacing = 0,
                Padding = 3,
            };

            return stackLayout;
        }

        /// <summary>
        /// Creates and styles the label; the caller binds it and adds it to a stack.
        /// </summary>
        private Label CreateValueLabel () {

            // Fill plus a white background stretches a white band across the stack's width, while
            // the text alignment centres the value inside it.
            var valueLabel = new Label { 
                TextColor = Color.Black,
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Center,
            };
            return valueLabel;
        }
    }
}
