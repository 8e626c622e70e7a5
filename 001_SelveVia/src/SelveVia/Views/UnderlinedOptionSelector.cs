/*
 * A two-option selector: two tappable labels side by side with a one-unit underline under each,
 * where only the underline of the selected option shows. Tapping a label writes its index to the
 * SelectedIndex bindable property, which defaults to two-way binding, so the choice flows back to
 * a bound source. Its change handler then refreshes the underlines and raises
 * SelectedIndexChanged. FirstText and SecondText replace the labels' placeholder text when set.
 */
using System;
using Xamarin.Forms;
using SelveVia.Forms.Views;
using SelveVia.Forms;

namespace SelveVia.Views {
    public class UnderlinedOptionSelector : Grid {
        BoxView firstUnderline;
        BoxView secondUnderline;

        StyledLabel firstLabel;
        StyledLabel secondLabel;

        /// <summary>
        /// Nullable so that no option is selected by default; null, or any value other than 0 or 1,
        /// hides both underlines.
        /// </summary>
        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(
                propertyName: nameof(SelectedIndex),
                returnType: typeof(int?),
                declaringType: typeof(UnderlinedOptionSelector),
                defaultValue: null,
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: HandleSelectedIndexPropertyChanged
            );

        public int? SelectedIndex {
            get {
                return (int?)this.GetValue(SelectedIndexProperty);
            }
            set {
                this.SetValue(SelectedIndexProperty, value);
            }
        }

        /// <summary>
        /// Runs for taps and for values pushed through a binding alike, so subscribers to
        /// SelectedIndexChanged hear of both; the event passes null as its arguments.
        /// </summary>
        static void HandleSelectedIndexPropertyChanged(BindableObject bindable, object oldValue, object newValue) {
            var self = bindable as UnderlinedOptionSelector;

            self.RefreshUnderlineVisibility();
            self.SelectedIndexChanged?.Invoke(self, null);
        }
        public static readonly BindableProperty FirstTextProperty =
            BindableProperty.Create(
                propertyName: nameof(FirstText),
                returnType: typeof(string),
                declaringType: typeof(UnderlinedOptionSelector),
                defaultValue: null,
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: HandleFirstTextPropertyChanged
            );

        public string FirstText {
            get {
                return (string)GetValue(FirstTextProperty);
            }
            set {
                SetValue(FirstTextProperty, value);
            }
        }

        /// <summary>
        /// Copies the new value straight onto the first label; until FirstText is set, the label
        /// keeps its placeholder text.
        /// </summary>
        static void HandleFirstTextPropertyChanged(BindableObject bindable, object oldValue, object newValue) {
            (bindable as UnderlinedOptionSelector).firstLabel.Text = (string)newValue;
        }
        public static readonly BindableProperty SecondTextProperty =
            BindableProperty.Create(
                propertyName: nameof(SecondText),
                returnType: typeof(string),
                declaringType: typeof(UnderlinedOptionSelector),
                defaultValue: null,
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: HandleSecondTextPropertyChanged
            );

        public string SecondText {
            get {
                return (string)GetValue(SecondTextProperty);
            }
            set {
                SetValue(SecondTextProperty, value);
            }
        }

        /// <summary>
        /// Same as the first text handler, writing to the second label.
        /// </summary>
        static void HandleSecondTextPropertyChanged(BindableObject bindable, object oldValue, object newValue) {
            (bindable as UnderlinedOptionSelector).secondLabel.Text = (string)newValue;
        }

        public event EventHandler SelectedIndexChanged;

        public UnderlinedOptionSelector() {
            CreateLayout();
        }

        /// <summary>
        /// Row 0 holds the labels and row 1 the underlines, one pair per equal star column: column
        /// 0 is option 0 and column 1 is option 1.
        /// </summary>
        void CreateLayout() {
            firstUnderline = new BoxView();
            secondUnderline = new BoxView();
            this.ColumnDefinitions = new ColumnDefinitionCollection
            {  
                    new ColumnDefinition{ Width = GridLength.Star },
                    new ColumnDefinition{ Width = GridLength.Star }
            };

            this.RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition(){ Height = GridLength.Auto },
                new RowDefinition(){ Height = GridLength.Auto }
            };

            firstLabel = new StyledLabel();
            firstLabel.FontSize = Styling.LargeFontSize;
            firstLabel.Text = "First";
            firstLabel.HorizontalOptions = LayoutOptions.Center;
            firstLabel.VerticalOptions = LayoutOptions.Center;
            var textTap = new TapGestureRecognizer();
            textTap.Tapped += (not, used) => {
                SelectedIndex = 0;
            };
            firstLabel.GestureRecognizers.Add(textTap);
            this.Children.Add(firstLabel, 0, 0);

            firstUnderline.BackgroundColor = Styling.LabelTextColor;
            firstUnderline.HeightRequest = 1;
            firstUnderline.HorizontalOptions = LayoutOptions.Fill;
            this.Children.Add(firstUnderline, 0, 1);

            secondLabel = new StyledLabel();
            secondLabel.FontSize = Styling.LargeFontSize;
            secondLabel.Text = "Second";
            secondLabel.HorizontalOptions = LayoutOptions.Center;
            secondLabel.VerticalOptions = LayoutOptions.Center;
             // A fresh recognizer is assigned here while the first stays attached to firstLabel,
             // so each label sets its own index.
             textTap = new TapGestureRecognizer();
            textTap.Tapped += (not, used) => {
                SelectedIndex = 1;
            };
            secondLabel.GestureRecognizers.Add(textTap);
            this.Children.Add(secondLabel, 1, 0);

            secondUnderline.BackgroundColor = Styling.LabelTextColor;
            secondUnderline.HeightRequest = 1;
            secondUnderline.HorizontalOptions = LayoutOptions.Fill;
            this.Children.Add(secondUnderline, 1, 1);

            // Needed because the change handler doesn't run for the default null; without this
            // call, both BoxViews would start visible.
            RefreshUnderlineVisibility();
        }

        /// <summary>
        /// Compares a nullable int, so a null index matches neither option and both underlines
        /// hide.
        /// </summary>
        void RefreshUnderlineVisibility() {
            firstUnderline.IsVisible = (SelectedIndex == 0);
            secondUnderline.IsVisible = (SelectedIndex == 1);
        }
    }
}
