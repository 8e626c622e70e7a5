/*
 * Restyles the native Android search view when a search bar element is attached. The magnifier
 * icon and the search plate are tinted with the enabled or disabled colours from Styling. On
 * Android below version 5, the plate also gets a solid background, and the inner text field gets
 * explicit text and hint colours. Each child view is found through an Android framework resource
 * identifier looked up by name, and each step is skipped when its view is not found.
 */
using System;
using SelveVia.Forms.Views;
using SelveVia.Interfaces;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using SelveVia.Forms.Droid;
using SelveVia.Forms.Droid.Renderers;

namespace SelveVia.Forms.Droid.Renderers {
	[Preserve]
	public class CustomSearchBarRenderer : SearchBarRenderer
	{
		public CustomSearchBarRenderer (Context context) : base (context)
		{
		}

		protected override void OnElementChanged (ElementChangedEventArgs<SearchBar> e)
		{
			// The base call creates Control, so it must run before Control is read below.
			base.OnElementChanged (e);

            if (Control != null)
            {
				// Only IsEnabled is read from this element in the steps below.
				var element = e.NewElement as StyledSearchBar;

                var searchView = Control;

                // Change magnifying glass icon
                int searchIconId = searchView.Context.Resources.GetIdentifier("android:id/search_mag_icon", null, null);
                // An unknown resource name gives identifier 0. The null check that follows skips
                // the tint when the view is not found.
                ImageView searchIcon = (ImageView)searchView.FindViewById(searchIconId);
                if (searchIcon != null)
                {
                    Xamarin.Forms.Color color = element.IsEnabled ? Styling.EnabledEntryAndPickerTextColor : Styling.DisabledEntryAndPickerTextColor;
                    // SrcIn keeps the icon's shape and replaces its pixels with the chosen colour.
                    searchIcon.SetColorFilter(color.ToAndroid(), PorterDuff.Mode.SrcIn);
                }
                var deviceInfo = Container.Get<IDevice>();
                // True only on Android with a major version below 5; for example, 4.4 gives 4,
                // which is below 5. This flag adds the extra background and text colouring.
                var oldSamsung = deviceInfo.OperatingSystem == Device.Android && deviceInfo.OperatingSystemVersion.Major < 5;
                int editPlateId = searchView.Context.Resources.GetIdentifier("android:id/search_plate", null, null);
                ViewGroup editPlate = (ViewGroup)searchView.FindViewById(editPlateId);
                // The null-conditional check skips all plate styling when either the plate view or
                // its background drawable is missing.
                if (editPlate?.Background != null)
                {
                    if (element.IsEnabled)
                    {
                        editPlate.Background.SetColorFilter(Styling.EnabledEntryAndPickerTextColor.ToAndroid(), PorterDuff.Mode.SrcIn);
                        if (oldSamsung)
                        {
                            // On these older versions the plate gets a solid background colour as
                            // well as the tint.
                            editPlate.SetBackgroundColor(Styling.EnabledEntryAndPickerSamsungBackgroundColor.ToAndroid());
                        }
                    }
                    else
                    {
                        editPlate.Background.SetColorFilter(Styling.DisabledEntryAndPickerTextColor.ToAndroid(), PorterDuff.Mode.SrcIn);
                        if (oldSamsung)
                        {
                            editPlate.SetBackgroundColor(Styling.DisabledEntryAndPickerBackgroundColor.ToAndroid());
                        }
                    }
                }

                if (oldSamsung)
                {
                    // On older versions the inner edit field's text and hint colours are also set,
                    // looked up by name in the same way as the icon and plate.
                    int inputTextId = searchView.Context.Resources.GetIdentifier("android:id/search_src_text", null, null);
                    EditText inputText = (EditText)searchView.FindViewById(inputTextId);
                    if (inputText != null)
                    {
                        if (element.IsEnabled)
                        {
                            inputText.SetTextColor(Styling.EnabledEntryAndPickerTextColor.ToAndroid());
                            inputText.SetHintTextColor(Styling.EnabledEntryAndPickerPlaceholderColor.ToAndroid());
                        }
                        else
                        {
                            inputText.SetTextColor(Styling.DisabledEntryAndPickerTextColor.ToAndroid());
                            inputText.SetHintTextColor(Styling.DisabledEntryAndPickerPlaceholderColor.ToAndroid());
                        }
                    }
                }
            }
		}
	}
}
