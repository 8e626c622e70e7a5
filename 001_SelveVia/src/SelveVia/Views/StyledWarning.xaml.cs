/*
 * A centred warning box: a Frame in the warning colours from Styling that wraps one bold label,
 * whose text follows this control's bindable Text property.
 */
using SelveVia.Forms;
using SelveVia.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelveVia.Views
{
    public class StyledWarning : Frame
    {
        /// <summary>
        /// Created in the constructor; FontSize and TextColor read and write it directly.
        /// </summary>
        StyledLabel label;
        public string Text 
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Defaults to null; the label's Text binding set up in the constructor reads this
        /// property.
        /// </summary>
        public static BindableProperty TextProperty =
           BindableProperty.Create("Text", typeof(string), typeof(StyledWarning), null, BindingMode.OneWay, null, null, null, null, null);


        /// <summary>
        /// Plain property forwarding to the label, so unlike Text it cannot be a binding target; it
        /// starts at the platform's Small size.
        /// </summary>
        public double FontSize 
        {
            get => label.FontSize;
            set => label.FontSize = value;
        }

        public Color TextColor
        {
            get => label.TextColor;
            set => label.TextColor = value;
        }

        public StyledWarning()
        {
            Padding = 10;
            HasShadow = false;
            HorizontalOptions = LayoutOptions.Center;
            BorderColor = Styling.WarningLabelTextColor;
            BackgroundColor = Styling.WarningLabelBackground;

            label = new StyledLabel
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
            };

            // With the frame itself as binding context, the path "Text" resolves to TextProperty,
            // so each change to Text reaches the label.
            label.BindingContext = this;
            label.SetBinding(Label.TextProperty, "Text");

            label.TextColor = Styling.WarningLabelTextColor;
            Content = label;
        }
    }
}
