/*
 * Three renderers give the date, time and general pickers their enabled or disabled colours from
 * Styling. The date and time renderers act only on Android below version 5, setting the background
 * colour, a background tint and the text colour once, when the element is attached. The general
 * picker renderer always sets the text colour and adds background and hint colours on those older
 * versions. It repeats this whenever IsEnabled, BackgroundColor or TextColor changes on the
 * element.
 */
using System;
using Android.Content;
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using SelveVia.Forms.Views;
using SelveVia.Interfaces;

namespace SelveVia.Forms.Droid.Renderers {
	[Preserve]
	public class ExtendedDatePickerRenderer: DatePickerRenderer
	{
		public ExtendedDatePickerRenderer (Context context) : base (context)
		{
		}

		protected override void OnElementChanged (ElementChangedEventArgs<DatePicker> e)
		{
			// The base call creates Control, so it must come before the null check.
			base.OnElementChanged (e);

			var element = e.NewElement as ExtendedDatePicker;
           
            if (Control != null)
            {
                var picker = Control;
                // The version test queries Container.Get<IDevice> twice. On Android 5 and later,
                // the control keeps the look that the base renderer gave it.
                if (Container.Get<IDevice>().OperatingSystem == Device.Android && Container.Get<IDevice>().OperatingSystemVersion.Major < 5)
                {
                    // Only IsEnabled is read from the element.
                    if (element.IsEnabled)
                    {
                        picker.SetBackgroundColor(Styling.EnabledEntryAndPickerBackgroundColor.ToAndroid());
                        // The background is tinted with the text colour, not the background
                        // colour, in SrcIn mode, after its base colour is set.
                        picker.Background.SetColorFilter(Styling.EnabledEntryAndPickerTextColor.ToAndroid(), PorterDuff.Mode.SrcIn);
                        picker.SetTextColor(Styling.EnabledEntryAndPickerTextColor.ToAndroid());
                    }
                    else
                    {
                        picker.SetBackgroundColor(Styling.DisabledEntryAndPickerBackgroundColor.ToAndroid());
                        picker.Background.SetColorFilter(Styling.DisabledEntryAndPickerTextColor.ToAndroid(), PorterDuff.Mode.SrcIn);
                        picker.SetTextColor(Styling.DisabledEntryAndPickerTextColor.ToAndroid());
                    }
                }
            }
		}
	}

	[Preserve]
	public class ExtendedTimePickerRenderer: TimePickerRenderer
	{
		public ExtendedTimePickerRenderer (Context context) : base (context)
		{
		}

		protected override void OnElementChanged (ElementChangedEventArgs<TimePicker> e)
		{
			base.OnElementChanged (e);

			// The time picker follows the same steps as the date renderer above, with the same
			// colour choices.
			var element = e.NewElement as ExtendedTimePicker;
           
            if (Control != null)
            {
                var picker = Control;

                // The version test is the same as in the date renderer: Android with a major
                // version below 5.
                if (Container.Get<IDevice>().OperatingSystem == Device.Android && Container.Get<IDevice>().OperatingSystemVersion.Major < 5)
                {
                    if (element.IsEnabled)
                    {
                        picker.SetBackgroundColor(Styling.EnabledEntryAndPickerBackgroundColor.ToAndroid());
                        picker.Background.SetColorFilter(Styling.EnabledEntryAndPickerTextColor.ToAndroid(), PorterDuff.Mode.SrcIn);
                        picker.SetTextColor(Styling.EnabledEntryAndPickerTextColor.ToAndroid());
                    }
                    else
                    {
                        picker.SetBackgroundColor(Styling.DisabledEntryAndPickerBackgroundColor.ToAndroid());
                        picker.Background.SetColorFilter(Styling.DisabledEntryAndPickerTextColor.ToAndroid(), PorterDuff.Mode.SrcIn);
                        picker.SetTextColor(Styling.DisabledEntryAndPickerTextColor.ToAndroid());
                    }
                }
            }
		}
	}

	[Preserve]
	public class ExtendedPickerRenderer: PickerRenderer
	{
		public ExtendedPickerRenderer (Context context) : base (context)
		{
		}

		protected override void OnElementChanged (ElementChangedEventArgs<Picker> e)
		{            
			base.OnElementChanged (e);

            if (Control != null)
            {
                // UpdateColors reads only IsEnabled from this element.
                var picker = e.NewElement as ExtendedPicker;

                UpdateColors(picker);
            }
		}

        /// <summary>
        /// Chooses colours from two flags: the enabled state and an Android major version below 5.
        /// For example, an enabled picker on version 4 gets the Samsung background, text and
        /// placeholder colours. On version 5 or later, only the text colour is set.
        /// </summary>
        void UpdateColors(ExtendedPicker picker)
        {
            var nativePicker = Control;
            var deviceInfo = Container.Get<IDevice>();
            var oldSamsung = deviceInfo.OperatingSystem == Device.Android && deviceInfo.OperatingSystemVersion.Major < 5;

            if (picker.IsEnabled)
            {
                if (oldSamsung)
                {
                    nativePicker.SetBackgroundColor(Styling.EnabledEntryAndPickerSamsungBackgroundColor.ToAndroid());
                    nativePicker.SetTextColor(Styling.EnabledEntryAndPickerTextColor.ToAndroid());
                    nativePicker.SetHintTextColor(Styling.EnabledEntryAndPickerPlaceholderColor.ToAndroid());
                }
                else
                {
                    nativePicker.SetTextColor(Styling.EnabledEntryAndPickerTextColor.ToAndroid());
                }
            }
            else
            {
                if (oldSamsung)
                {
                    nativePicker.SetBackgroundColor(Styling.DisabledEntryAndPickerBackgroundColor.ToAndroid());
                    nativePicker.SetTextColor(Styling.DisabledEntryAndPickerTextColor.ToAndroid());
                    // Only the disabled branch on older versions tints the background, after its
                    // colour is set.
                    nativePicker.Background.SetColorFilter(Styling.DisabledEntryAndPickerTextColor.ToAndroid(), PorterDuff.Mode.SrcIn);
                    nativePicker.SetHintTextColor(Styling.DisabledEntryAndPickerPlaceholderColor.ToAndroid());
                }
                else
                {
                    nativePicker.SetTextColor(Styling.DisabledEntryAndPickerTextColor.ToAndroid());
                }
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // A change to any of these three properties repeats the whole colouring, so the native
            // colours follow the element. Other property changes are left to the base renderer.
            if (e.PropertyName == Picker.IsEnabledProperty.PropertyName || e.PropertyName == Picker.BackgroundColorProperty.PropertyName || e.PropertyName == Picker.TextColorProperty.PropertyName)
            {
                if (Control != null)
                {
                    // The sender is the element whose property changed.
                    var picker = sender as ExtendedPicker;
                    UpdateColors(picker);
                }
            }
        }
    }
}
