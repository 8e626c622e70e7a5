using System;
using SelveVia.Managers;
using Xamarin.Forms;

namespace SelveVia.Forms.Views
{
    /// <summary>
    /// A toggle shown as a button that names its current state (OnText while toggled, OffText
    /// otherwise; Yes and No when not given); a tap flips it. The button carries
    /// ToggleAutomationId, which the control also takes as its own id when it has none, so UI
    /// automation finds it by either id.
    /// </summary>
    public class ExtendedToggleSwitch : ContentView
    {
        public static readonly BindableProperty IsToggledProperty = BindableProperty.Create(nameof(IsToggled), typeof(bool), typeof(ExtendedToggleSwitch), false, BindingMode.TwoWay, propertyChanged: HandleIsToggledChanged);

        public static readonly BindableProperty OnTextProperty = BindableProperty.Create(nameof(OnText), typeof(string), typeof(ExtendedToggleSwitch), null, propertyChanged: HandleStateTextChanged);

        public static readonly BindableProperty OffTextProperty = BindableProperty.Create(nameof(OffText), typeof(string), typeof(ExtendedToggleSwitch), null, propertyChanged: HandleStateTextChanged);

        private readonly StyledButton toggleButton;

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
            get => toggleButton.AutomationId;
            set
            {
                toggleButton.AutomationId = value;
                AutomationId ??= value;
            }
        }

        public ExtendedToggleSwitch()
        {
            toggleButton = new StyledButton { HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center };
            toggleButton.Clicked += (not, used) => IsToggled = !IsToggled;
            // Bound to this control rather than the binding context.
            toggleButton.SetBinding(IsEnabledProperty, new Binding(nameof(IsEnabled), source: this));

            SwitchStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            SwitchStack.Children.Add(toggleButton);
            Content = SwitchStack;

            UpdateStateText();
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
            toggleButton.Text = IsToggled ? OnText ?? Strings.Get("T_Yes") : OffText ?? Strings.Get("T_No");
        }
    }
}
