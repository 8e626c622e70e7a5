using Xamarin.Forms;

namespace SelveVia.Forms.Views
{
    /// <summary>
    /// An ExtendedToggleSwitch with a label in front of it. The control is its own Switch, so
    /// bindings set on either reach the same IsToggled.
    /// </summary>
    public class ExtendedLabeledToggleSwitch : ExtendedToggleSwitch
    {
        public static readonly BindableProperty LabelTextProperty = BindableProperty.Create(nameof(LabelText), typeof(string), typeof(ExtendedLabeledToggleSwitch), null, propertyChanged: HandleLabelTextChanged);

        private readonly StyledLabel label;

        public string LabelText
        {
            get => (string)GetValue(LabelTextProperty);
            set => SetValue(LabelTextProperty, value);
        }

        public ExtendedToggleSwitch Switch => this;

        public string SwitchAutomationId
        {
            get => ToggleAutomationId;
            set => ToggleAutomationId = value;
        }

        public ExtendedLabeledToggleSwitch()
        {
            label = new StyledLabel { VerticalOptions = LayoutOptions.Center };
            SwitchStack.Children.Insert(0, label);
        }

        private static void HandleLabelTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((ExtendedLabeledToggleSwitch)bindable).label.Text = (string)newValue;
        }
    }
}
