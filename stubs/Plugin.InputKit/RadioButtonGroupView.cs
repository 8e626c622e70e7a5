// Stand-in for InputKit's RadioButtonGroupView: a stack whose radio buttons (at any depth) keep
// one checked; SelectedItem is the checked button's Value and setting it checks the button whose
// Value equals it.
using System.Linq;
using Xamarin.Forms;

namespace Plugin.InputKit.Shared.Controls
{
    /// <summary>
    /// When a radio becomes checked, the others are cleared and SelectedItem takes its Value, which
    /// then rechecks radios by Value. Setting SelectedItem to null unchecks all of them.
    /// </summary>
    public class RadioButtonGroupView : StackLayout
    {
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(
            nameof(SelectedItem), typeof(object), typeof(RadioButtonGroupView), null, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((RadioButtonGroupView)bindable).CheckRadioOf(newValue));

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public RadioButtonGroupView()
        {
            DescendantAdded += (sender, e) =>
            {
                if (e.Element is RadioButton radioButton)
                {
                    radioButton.Checked += HandleRadioChecked;
                    if (SelectedItem != null)
                        radioButton.IsChecked = Equals(radioButton.Value, SelectedItem);
                }
            };
            DescendantRemoved += (sender, e) =>
            {
                if (e.Element is RadioButton radioButton)
                    radioButton.Checked -= HandleRadioChecked;
            };
        }

        private void HandleRadioChecked(object sender, System.EventArgs e)
        {
            var checkedRadio = (RadioButton)sender;
            if (!checkedRadio.IsChecked)
                return;
            foreach (var radio in Descendants().OfType<RadioButton>().Where(radio => radio != checkedRadio))
                radio.IsChecked = false;
            SelectedItem = checkedRadio.Value;
        }

        private void CheckRadioOf(object value)
        {
            foreach (var radio in Descendants().OfType<RadioButton>())
                radio.IsChecked = value != null && Equals(radio.Value, value);
        }
    }
}
