using System;
using Xamarin.Forms;

namespace SelveVia.Forms.Views
{
    /// <summary>
    /// A switch followed by the name of its current state (OnText while toggled, OffText
    /// otherwise; nothing is shown for an empty name). The switch part carries ToggleAutomationId,
    /// so UI automation finds the control by either id.
    /// </summary>
    public class ExtendedToggleSwitch : ContentView
    {
        public static readonly BindableProperty IsToggledProperty = BindableProperty.Create(nameof(IsToggled), typeof(bool), typeof(ExtendedToggleSwitch), false, BindingMode.TwoWay, propertyChanged: HandleIsToggledChanged);

        public static readonly BindableProperty OnTextProperty = BindableProperty.Create(nameof(OnText), typeof(string), typeof(ExtendedToggleSwitch), null, propertyChanged: HandleStateTextChanged);

        public static readonly BindableProperty OffTextProperty = BindableProperty.Create(nameof(OffText), typeof(string), typeof(ExtendedToggleSwitch), null, propertyChanged: HandleStateTextChanged);

        private readonly Switch toggle;
        private readonly StyledLabel stateLabel;

        /// <summary>
        /// Raised after IsToggled changes, whether by a tap, a binding or code.
        /// </summary>
        public event EventHandler<ToggledEventArgs> Toggled;

        protected StackLayout SwitchStack { get; }

        public bool IsToggled
        {
            get => (bool)GetValue(IsToggledProperty);
            set => SetValue(IsToggledProperty, value);
        }

        public string OnText
        {
            get => (string)GetValue(OnTextProperty);
            set => SetValue(OnTextProperty, value);
        }

        public string OffText
        {
            get => (string)GetValue(OffTextProperty);
            set => SetValue(OffTextProperty, value);
        }

        public string ToggleAutomationId
        {
            get => toggle.AutomationId;
            set => toggle.AutomationId = value;
        }

        public ExtendedToggleSwitch()
        {
            toggle = new Switch { VerticalOptions = LayoutOptions.Center };
            // Bound to this control rather than the binding context, so the switch and IsToggled
            // always agree in both directions.
            toggle.SetBinding(Switch.IsToggledProperty, new Binding(nameof(IsToggled), BindingMode.TwoWay, source: this));
            toggle.SetBinding(IsEnabledProperty, new Binding(nameof(IsEnabled), source: this));

            stateLabel = new StyledLabel { VerticalOptions = LayoutOptions.Center, IsVisible = false };

            SwitchStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            SwitchStack.Children.Add(toggle);
            SwitchStack.Children.Add(stateLabel);
            Content = SwitchStack;
        }

        private static void HandleIsToggledChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var toggleSwitch = (ExtendedToggleSwitch)bindable;
            toggleSwitch.UpdateStateText();
            toggleSwitch.Toggled?.Invoke(toggleSwitch, new ToggledEventArgs((bool)newValue));
        }

        private static void HandleStateTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((ExtendedToggleSwitch)bindable).UpdateStateText();
        }

        private void UpdateStateText()
        {
            stateLabel.Text = IsToggled ? OnText : OffText;
            stateLabel.IsVisible = !string.IsNullOrEmpty(stateLabel.Text);
        }
    }
}
