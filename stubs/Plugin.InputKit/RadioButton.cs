// Stand-in for InputKit's RadioButton: a horizontal row of an icon (a Grid holding a circle and a
// dot over a hole in the background colour, Children[0]) and a label (Children[1]). A tap checks it; every change of IsChecked shows or
// hides the dot and raises Checked.
using System;
using Xamarin.Forms;

namespace Plugin.InputKit.Shared.Controls
{
    /// <summary>
    /// A tap sets IsChecked to true and cannot clear it. Checked is raised with null arguments on
    /// every change, unchecking included, so handlers must read IsChecked. Colours and font size
    /// are copied from the shared GlobalSetting when a button is made, so later changes reach only
    /// buttons made afterwards.
    /// </summary>
    public class RadioButton : StackLayout
    {
        public static GlobalSetting GlobalSetting { get; } = new GlobalSetting();

        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(
            nameof(IsChecked), typeof(bool), typeof(RadioButton), false, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((RadioButton)bindable).HandleIsCheckedChanged());

        private readonly BoxView circle;
        private readonly BoxView dot;
        private readonly Label label;

        public event EventHandler Checked;

        public object Value { get; set; }

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public string Text
        {
            get => label.Text;
            set => label.Text = value;
        }

        public Color TextColor
        {
            get => label.TextColor;
            set => label.TextColor = value;
        }

        public Color CircleColor
        {
            get => circle.Color;
            set => circle.Color = value;
        }

        public RadioButton()
        {
            Orientation = StackOrientation.Horizontal;
            circle = new BoxView { WidthRequest = 20, HeightRequest = 20, CornerRadius = 10, Color = GlobalSetting.BorderColor };
            var hole = new BoxView { WidthRequest = 16, HeightRequest = 16, CornerRadius = 8, Color = GlobalSetting.BackgroundColor, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            dot = new BoxView { WidthRequest = 10, HeightRequest = 10, CornerRadius = 5, Color = GlobalSetting.Color, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, IsVisible = false };
            var icon = new Grid { VerticalOptions = LayoutOptions.Center, Children = { circle, hole, dot } };
            label = new Label { TextColor = GlobalSetting.TextColor, FontSize = GlobalSetting.FontSize, VerticalOptions = LayoutOptions.Center };
            Children.Add(icon);
            Children.Add(label);
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => IsChecked = true) });
        }

        private void HandleIsCheckedChanged()
        {
            dot.IsVisible = IsChecked;
            Checked?.Invoke(this, null);
        }
    }

    /// <summary>The defaults that new radio buttons take.</summary>
    public class GlobalSetting
    {
        public Color TextColor { get; set; } = Color.Black;
        public Color BackgroundColor { get; set; } = Color.Transparent;
        public Color Color { get; set; } = Color.Black;
        public Color BorderColor { get; set; } = Color.Black;
        public double FontSize { get; set; } = 14;
    }
}
