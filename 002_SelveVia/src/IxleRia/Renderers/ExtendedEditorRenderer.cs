/*
 * Adjusts the native Android editor after the base renderer creates it. The native Enabled flag is
 * copied from IsEnabledFix when the element is an ExtendedEditor. The background is tinted with
 * the enabled or disabled text colour from Styling. On the devices flagged below, the background,
 * text and hint colours are also set explicitly. Property-change handling is left to the base,
 * except that an ObjectDisposedException it raises is swallowed.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using SelveVia.Interfaces;
using SelveVia.Forms;
using SelveVia.Forms.Views;
using Android.Graphics;

namespace IxleRia.Renderers
{
	[Preserve (AllMembers = true)]
	public class ExtendedEditorRenderer : EditorRenderer
	{
		public ExtendedEditorRenderer (Context context) : base (context)
		{

		}

		protected override void OnElementChanged (ElementChangedEventArgs<Editor> e)
		{
			base.OnElementChanged (e);
			// Control is null until the base has created the native view, so every step below is
			// skipped in that case.
			if (Control != null) {
				var extendedEditor = e.NewElement as ExtendedEditor;
				// For a plain Editor the cast gives null and the native Enabled state is left as
				// the base set it.
				if (extendedEditor != null)
					Control.Enabled = extendedEditor.IsEnabledFix;
				var control = Control;
				var device = SelveVia.Container.Get<IDevice> ();
				// True whenever the device reports "Android" with a major version below 5: 4.4
				// gives true, 5.0 gives false.
				var isSamsung = device.OperatingSystem  == "Android" && device.OperatingSystemVersion.Major < 5;
				// The colours follow Element.IsEnabled, which is read separately from IsEnabledFix
				// above.
				if (Element.IsEnabled) {
					// SrcIn keeps the background drawable's shape and alpha but replaces its
					// colour with the given one.
					control.Background.SetColorFilter (Styling.EnabledEntryAndPickerTextColor.ToAndroid (), PorterDuff.Mode.SrcIn);

					if (isSamsung) {
						control.SetBackgroundColor (Styling.EnabledEntryAndPickerSamsungBackgroundColor.ToAndroid ());
						control.SetTextColor (Styling.EnabledEntryAndPickerTextColor.ToAndroid ());
						control.SetHintTextColor (Styling.EnabledEntryAndPickerPlaceholderColor.ToAndroid ());
					}
				} else {
					control.Background.SetColorFilter (Styling.DisabledEntryAndPickerTextColor.ToAndroid (), PorterDuff.Mode.SrcIn);
					if (isSamsung) {
						control.SetBackgroundColor (Styling.DisabledEntryAndPickerBackgroundColor.ToAndroid ());
						control.SetTextColor (Styling.DisabledEntryAndPickerTextColor.ToAndroid ());
						control.SetHintTextColor (Styling.DisabledEntryAndPickerPlaceholderColor.ToAndroid ());
					}
				}
			}
		}

		protected override void OnAttachedToWindow ()
		{
			base.OnAttachedToWindow ();
		}

		protected override void OnElementPropertyChanged (object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// An ObjectDisposedException from the base is dropped here, so a property change
			// arriving after the native view is gone does not crash the page.
			try {
				base.OnElementPropertyChanged (sender, e);
			} catch (System.ObjectDisposedException) {
			}
		}
	}
}
