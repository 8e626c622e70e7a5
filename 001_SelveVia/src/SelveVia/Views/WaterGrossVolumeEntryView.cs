/*
 * Shows a framed volume card: a title, a subtitle, a numeric entry shown while CanEnterVolume is
 * true, and a read-only label whose visibility follows the same flag through InverterConverter.
 * The inner controls bind to this view's own bindable properties, because their BindingContext is
 * this. Outside code therefore binds to Volume, ReadonlyVolume and CanEnterVolume on the view
 * rather than to the inner controls. Subtitle text reaches its label through a property-changed
 * callback. CustomScale resizes the entry and fonts in place.
 */
using SelveVia.Forms;
using SelveVia.Forms.Views;
using SelveVia.Forms.ValueConverters;
using SelveVia.Managers;

using Xamarin.Forms;

namespace SelveVia.Views
{
    public class WaterGrossVolumeEntryView : Frame
    {
        /// <summary>
        /// Two-way by default, so a plain binding from a view model to Volume carries text typed in
        /// the entry back to the source. Defaults to an empty string.
        /// </summary>
        public static BindableProperty VolumeProperty =
           BindableProperty.Create("Volume", typeof(string), typeof(WaterGrossVolumeEntryView), "", BindingMode.TwoWay);

        public static BindableProperty ReadonlyVolumeProperty =
           BindableProperty.Create("ReadonlyVolume", typeof(string), typeof(WaterGrossVolumeEntryView), "", BindingMode.TwoWay);
        
        /// <summary>
        /// Defaults to true, so the editable entry shows until a binding supplies false.
        /// </summary>
        public static BindableProperty CanEnterVolumeProperty =
           BindableProperty.Create("CanEnterVolume", typeof(bool), typeof(WaterGrossVolumeEntryView), true, BindingMode.OneWay);

        // Loads a valid label Text value into the view, e.g. GrossBbl
        public static BindableProperty LabelSubtitleTextProperty =
           BindableProperty.Create("LabelSubtitleText", typeof(string), typeof(WaterGrossVolumeEntryView), "", BindingMode.TwoWay, null, new BindableProperty.BindingPropertyChangedDelegate(HandleSubittleTextPropertyChanged), null, null, null);

        /// <summary>
        /// Runs only when the value actually changes. The default empty string never triggers it,
        /// so the subtitle keeps the constructor's localized text until a different value is set.
        /// </summary>
        static void HandleSubittleTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
            => (bindable as WaterGrossVolumeEntryView).labelSubtitle.Text = (string)newValue;

        public string Volume
        {
            get => (string)GetValue(VolumeProperty);
            set => SetValue(VolumeProperty, value);
        }

        public string ReadonlyVolume
        {
            get => (string)GetValue(ReadonlyVolumeProperty);
            set => SetValue(ReadonlyVolumeProperty, value);
        }

        public bool CanEnterVolume
        {
            get => (bool)GetValue(CanEnterVolumeProperty);
            set => SetValue(CanEnterVolumeProperty, value);
        }

        public string LabelSubtitleText
        {
            get => (string)GetValue(LabelSubtitleTextProperty);
            set => SetValue(LabelSubtitleTextProperty, value);
        }

        double customScale = 1.0;
        /// <summary>
        /// Each set immediately rescales through RefreshToScale. If it is never set, no scaling is
        /// applied and the controls keep their style sizes.
        /// </summary>
        public double CustomScale
        {
            get { return customScale; }
            set {
                customScale = value;
                RefreshToScale();
            }
        }

        /// <summary>
        /// Reads and writes the title label directly, with no bindable property. Setting it
        /// replaces the constructor's localized title.
        /// </summary>
        public string ReadonlyLabelTitleText
        {
            get { return labelTitle.Text; }
            set { labelTitle.Text = value; }
        }

        ExtendedEntry entry;
        StyledLabel labelTitle;
        StyledLabel labelSubtitle;
        StackLayout innerStackLayout;

        public WaterGrossVolumeEntryView() : base()
        {
            Padding = 5;
            HasShadow = false;
            VerticalOptions = LayoutOptions.Fill;
            HorizontalOptions = LayoutOptions.Fill;
            BorderColor = Styling.LabelTextColor;
            BackgroundColor = Styling.StyledListCellBackground;

            innerStackLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                Spacing = 1
            };

            Content = innerStackLayout;

            labelTitle = new StyledLabel
            {
                Text = Strings.Get("T_Volume_HeightInformation"),
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            innerStackLayout.Children.Add(labelTitle);

            labelSubtitle = new StyledLabel
            {
                Text = Strings.Get("T_GrossBbl_HeightInformation"),
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            innerStackLayout.Children.Add(labelSubtitle);

            // BindingContext is set to this, so the entry's bindings resolve against this view's
            // properties and not the page's context.
            entry = new ExtendedEntry
            {
                Placeholder = Strings.Get("T_VolumePlaceholder_HeightInformation"),
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                BindingContext = this,
                Keyboard = Keyboard.Numeric,
                AllowDecimal = true,
                AllowNegative = false,
                AutomationId = "Volume_Entry"
            };

            // Links the entry text to Volume in both directions.
            entry.SetBinding(Entry.TextProperty, nameof(Volume), BindingMode.TwoWay);
            entry.SetBinding(IsVisibleProperty, nameof(CanEnterVolume));

            innerStackLayout.Children.Add(entry);

            var entryReadOnly = new StyledLabel
            {
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                BindingContext = this
            };
            entryReadOnly.SetBinding(Label.TextProperty, nameof(ReadonlyVolume));
            // Uses the same flag as the entry, through InverterConverter, to decide when the
            // read-only label shows.
            entryReadOnly.SetBinding(IsVisibleProperty, nameof(CanEnterVolume), converter: new InverterConverter());

            innerStackLayout.Children.Add(entryReadOnly);
        }

        /// <summary>
        /// Multiplies fixed base sizes by CustomScale. For example, a scale of 1.5 gives an entry
        /// width of 45 and font sizes of 19.5.
        /// </summary>
        void RefreshToScale()
        {
            entry.WidthRequest = 30 * CustomScale;
            entry.FontSize = 13 * CustomScale;
            labelTitle.FontSize = 13 * CustomScale;
            labelSubtitle.FontSize = 13 * CustomScale;
        }
    }
}
