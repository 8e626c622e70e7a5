using Xamarin.Forms;

namespace SelveVia.Forms.Views
{
    /// <summary>
    /// A label and a toggle side by side; the label's column is TextCellWidth wide (a star by
    /// default) and the toggle takes what it needs. SwitchAutomationId names the toggle, and the
    /// control too when it has no id of its own.
    /// </summary>
    public class SwitchWithLabel : Grid
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(SwitchWithLabel), null, propertyChanged: HandleTextChanged);

        public static readonly BindableProperty IsToggledProperty = BindableProperty.Create(nameof(IsToggled), typeof(bool), typeof(SwitchWithLabel), false, BindingMode.TwoWay);

        private readonly StyledLabel label;
        private readonly ExtendedToggleSwitch toggle;

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public bool IsToggled
        {
            get => (bool)GetValue(IsToggledProperty);
            set => SetValue(IsToggledProperty, value);
        }

        public GridLength TextCellWidth
        {
            get => ColumnDefinitions[0].Width;
            set => ColumnDefinitions[0].Width = value;
        }

        public string SwitchAutomationId
        {
            get => toggle.ToggleAutomationId;
            set
            {
                toggle.ToggleAutomationId = value;
                AutomationId ??= value;
            }
        }

        public SwitchWithLabel()
        {
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            label = new StyledLabel { VerticalOptions = LayoutOptions.Center };
            Children.Add(label, 0, 0);

            toggle = new ExtendedToggleSwitch { VerticalOptions = LayoutOptions.Center };
            toggle.SetBinding(ExtendedToggleSwitch.IsToggledProperty, new Binding(nameof(IsToggled), BindingMode.TwoWay, source: this));
            Children.Add(toggle, 1, 0);
        }

        private static void HandleTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((SwitchWithLabel)bindable).label.Text = (string)newValue;
        }
    }
}
