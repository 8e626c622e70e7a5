/*
 * Android renderer for ExtendedEntry that sets the native text field's input type and colors from
 * the element's properties. When an element is attached, it applies the keyboard type, the colors
 * and select-all-on-focus. Later property changes reapply only the colors, for enablement and
 * color properties, or only the keyboard, for DefaultShowNumberKeyboardMode. Colors come from
 * Styling, with extra explicit colors on Android below major version 5, as reported by the IDevice
 * taken from Container. The numeric keyboard variant depends on the device manufacturer.
 */
using System.ComponentModel;
using Android.Content;
using Android.Text;
using Android.Graphics;
using Android.Widget;
using Android.Views.InputMethods;
using SelveVia.Forms;
using SelveVia.Forms.Views;
using SelveVia.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using SelveVia.Interfaces;

[assembly: ExportRenderer(typeof(SelveVia.Forms.Views.ExtendedEntry), typeof(ExtendedEntryRenderer))]

namespace SelveVia.Renderers
{
    [Preserve(AllMembers = true)]
    public class ExtendedEntryRenderer : EntryRenderer
    {
        public ExtendedEntryRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            // Control is the native view made by the base renderer, so configuration waits until
            // it exists.
            if (Control != null)
            {
                var entry = e.NewElement as ExtendedEntry;
                UpdateKeyboardType(entry);
                UpdateControlColor(entry);
                Control?.SetSelectAllOnFocus(entry.SelectAllOnFocus);
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Property names are matched as plain strings, so a renamed property on the element
            // would stop triggering these updates.
            if (e.PropertyName == "IsEnabled" || e.PropertyName == "BackgroundColor" || e.PropertyName == "TextColor" || e.PropertyName == "PlaceholderColor")
            {
                var entry = sender as ExtendedEntry;
                UpdateControlColor(entry);
            }
            
            if (e.PropertyName == "DefaultShowNumberKeyboardMode")
            {
                var entry = sender as ExtendedEntry;
                UpdateKeyboardType(entry);
            }
        }

        private void UpdateControlColor(ExtendedEntry entry)
        {
            var nativeEntry = Control;

            var device = Container.Get<IDevice>();
            // The check needs both the platform name "Android" and a major version below 5; any
            // other platform never gets the extra coloring.
            bool isBadOperatingSystem = device.OperatingSystem == "Android" && device.OperatingSystemVersion.Major < 5;
            if (entry.IsEnabled)
            {
                // SrcIn mode tints the existing background drawable with the filter color while
                // keeping the drawable's shape.
                nativeEntry.Background.SetColorFilter(Styling.EnabledEntryAndPickerTextColor.ToAndroid(), PorterDuff.Mode.SrcIn);

                // On older versions, the background, text and hint colors are also set directly,
                // beyond the background tint.
                if(isBadOperatingSystem)
                {
                    nativeEntry.SetBackgroundColor(Styling.EnabledEntryAndPickerSamsungBackgroundColor.ToAndroid());
                    nativeEntry.SetTextColor(Styling.EnabledEntryAndPickerTextColor.ToAndroid());
                    nativeEntry.SetHintTextColor(Styling.EnabledEntryAndPickerPlaceholderColor.ToAndroid());
                }
            }
            else
            {
                nativeEntry.Background.SetColorFilter(Styling.DisabledEntryAndPickerTextColor.ToAndroid(), PorterDuff.Mode.SrcIn);

                if (isBadOperatingSystem)
                {
                    nativeEntry.SetBackgroundColor(Styling.DisabledEntryAndPickerBackgroundColor.ToAndroid());
                    nativeEntry.SetHintTextColor(Styling.DisabledEntryAndPickerPlaceholderColor.ToAndroid());
                }
                
                // The disabled text color is applied on every version, whereas the enabled text
                // color is only set on older versions.
                nativeEntry.SetTextColor(Styling.DisabledEntryAndPickerTextColor.ToAndroid());
            }
        }

        private void UpdateKeyboardType(ExtendedEntry entry)
        {
            // Either being null means there is nothing to configure, so the method does nothing.
            if(entry != null && Control != null)
            {
                if (entry.Keyboard == Keyboard.Numeric)
                {
                    if(entry.IsPassword)
                    {
                        // A numeric password takes priority over manufacturer handling and
                        // AllowDecimal or AllowNegative, and returns early.
                        Control.InputType = InputTypes.ClassNumber | InputTypes.NumberVariationPassword;
                        return;
                    }

                    DetermineAndSetCorrectNumericKeyboard(entry);
                }
                else if (entry.Keyboard == Keyboard.Text || entry.Keyboard == Keyboard.Default) 
                {
                    // With DefaultShowNumberKeyboardMode off, the two flags IsPassword and
                    // CapitalizeWords pick one of four text input types; for example, both true
                    // gives ClassText combined with password and cap-words flags.
                    if (entry.DefaultShowNumberKeyboardMode == false)
                    {
                        //special handling for different flavors
                        if (entry.IsPassword == false && entry.CapitalizeWords == false)
                        {
                            Control.InputType = InputTypes.ClassText;
                        }
                        else if (entry.IsPassword == false && entry.CapitalizeWords == true)
                        {
                            Control.InputType = InputTypes.ClassText | InputTypes.TextFlagCapWords;
                        }
                        else if (entry.IsPassword == true && entry.CapitalizeWords == false)
                        {
                            Control.InputType = InputTypes.ClassText | InputTypes.TextVariationPassword;
                        }
                        else
                        {
                            Control.InputType = InputTypes.ClassText | InputTypes.TextVariationPassword | InputTypes.TextFlagCapWords;
                        }
                    }
                    else
                    {
                        // When the mode is on, this single variation flag replaces the whole input
                        // type.
                        Control.InputType = InputTypes.TextVariationVisiblePassword;
                    }
                }
            }
        }

        private void DetermineAndSetCorrectNumericKeyboard(ExtendedEntry entry)
        {
            // Lowercasing makes the match case-insensitive, so "Motorola" becomes "motorola" and
            // is accepted.
            string normalizedManufacturer = Container.Get<IDevice>().Manufacturer.ToLowerInvariant();

            if (normalizedManufacturer == "htc" || normalizedManufacturer == "lge" || normalizedManufacturer == "google" || normalizedManufacturer == "motorola")
            {
                // AllowDecimal adds NumberFlagDecimal and AllowNegative adds NumberFlagSigned to
                // ClassNumber; both false gives plain ClassNumber.
                if (entry.AllowDecimal == false && entry.AllowNegative == false)
                {
                    Control.InputType = InputTypes.ClassNumber;
                }
                else if (entry.AllowDecimal == false && entry.AllowNegative == true)
                {
                    Control.InputType = InputTypes.ClassNumber | InputTypes.NumberFlagSigned;
                }
                else if (entry.AllowDecimal == true && entry.AllowNegative == false)
                {
                    Control.InputType = InputTypes.ClassNumber | InputTypes.NumberFlagDecimal;
                }
                else //Negative and Decimal
                {
                    Control.InputType = InputTypes.ClassNumber | InputTypes.NumberFlagDecimal | InputTypes.NumberFlagSigned;
                }
            }
            else
            {
                // For any manufacturer outside the list, the shared element's Keyboard is reset to
                // Default rather than setting a native numeric type.
                entry.Keyboard = Keyboard.Default;
            }
        }
    }
}
