/*
 * Tints the Android switch track with the on or off colour from Styling. The colour is set once
 * when the control is created and again after each check change. Each check change also writes the
 * new state back to the Forms element.
 */
using Android.Content;
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using SelveVia.Forms.Droid;

namespace SelveVia.Forms.Droid.Renderers {
	[Preserve]
	public class CustomSwitchRenderer : SwitchRenderer
	{
		public CustomSwitchRenderer (Context context) : base (context)
		{
		}

		protected override void OnElementChanged (ElementChangedEventArgs<Switch> e)
		{
			base.OnElementChanged (e);

			if (Control != null) {
                SetTrackColor();
				Control.CheckedChange += OnCheckedChanged;
			}
		}

        void OnCheckedChanged(object sender, Android.Widget.CompoundButton.CheckedChangeEventArgs e)
        {
            // Keeps the Forms Switch's IsToggled in step with the native control before the track
            // is tinted again.
            Element.IsToggled = e.IsChecked;

            if (Control != null)
            {
                SetTrackColor();
            }
        }

        void SetTrackColor()
        {
            // Any exception from tinting is swallowed, leaving the track colour as it was.
            try
            {
                var desiredColor = Control.Checked
                                     ? Styling.SwitchToggledOnTrackColor.ToAndroid()
                                   : Styling.SwitchToggledOffTrackColor.ToAndroid();
                Control.TrackDrawable.SetColorFilter(desiredColor, PorterDuff.Mode.SrcIn);
            }
            catch
            {
            }
        }
    }
}
