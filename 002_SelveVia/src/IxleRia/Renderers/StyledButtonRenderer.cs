/*
 * Adjusts native buttons for StyledButton elements: all-caps is turned off and the text size is
 * taken from FontSize. The text colour is set from the enabled state when the element attaches and
 * again whenever IsEnabled changes. Both base calls run inside catch blocks, so their failures are
 * ignored.
 */
using Android.Content;
using SelveVia.Forms;
using SelveVia.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
namespace IxleRia.Renderers
{
	[Preserve (AllMembers = true)]
	public class StyledButtonRenderer : ButtonRenderer
	{
		public StyledButtonRenderer (Context context) : base (context)
		{
		}

		protected override void OnElementPropertyChanged (object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// The colour is set before the base handles the change, using the Styling colour for
			// the new IsEnabled value.
			if (e.PropertyName == "IsEnabled")
				AdjustTextColor ((sender as StyledButton));
			try {
				base.OnElementPropertyChanged (sender, e);
			} catch {
			}
		}


		protected override void Dispose (bool disposing)
		{
			base.Dispose (disposing);
		}

		 
		protected override void OnElementChanged (ElementChangedEventArgs<Button> e)
		{
		 
			// A NullReferenceException from the base is swallowed. The Control check below then
			// decides whether any styling happens.
			try
			{
				base.OnElementChanged (e);
			}
			catch (System.NullReferenceException)
			{
			}
		 

			if (Control != null) {
				var button = e.NewElement as StyledButton;
				if (button != null) {
					Control.SetAllCaps (false);
					Control.TextSize = (float)button.FontSize;
					AdjustTextColor (button);
				}
			}
		}

		/// <summary>
		/// Writes straight to Control, so it needs the native button to exist.
		/// </summary>
		void AdjustTextColor (StyledButton button)
		{
			if (!button.IsEnabled)
				Control.SetTextColor (Styling.DisabledButtonTextColor.ToAndroid ());
			else
				Control.SetTextColor (Styling.ButtonTextColor.ToAndroid ());
		}
	}
}
