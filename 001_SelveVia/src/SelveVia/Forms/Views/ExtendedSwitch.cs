using Xamarin.Forms;

namespace SelveVia.Forms.Views
{
    /// <summary>
    /// Switch that names its two states, for example "Yes" and "No", for the platform renderer
    /// to show on the switch.
    /// </summary>
    public class ExtendedSwitch : Switch
    {
        public static readonly BindableProperty OnTextProperty = BindableProperty.Create(nameof(OnText), typeof(string), typeof(ExtendedSwitch), null);

        public static readonly BindableProperty OffTextProperty = BindableProperty.Create(nameof(OffText), typeof(string), typeof(ExtendedSwitch), null);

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
    }
}
