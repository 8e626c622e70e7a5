/*
 * Builds a native signature pad once, from the colours, stroke width, prompt and caption of the
 * shared SignaturePadView. If DefaultPoints holds JSON, those points are loaded into the pad. Four
 * delegates are then stored on the shared element: a JSON point string, a clear action, a point
 * count and a PNG byte array. Shared code works the pad only through these delegates, so they must
 * be set before SetNativeControl hands the pad to the page.
 */
using System;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Newtonsoft.Json;

namespace IxleRia.Renderers
{
	[Android.Runtime.Preserve (AllMembers = true)]
	public class SignaturePadRenderer : ViewRenderer<SelveVia.Views.SignaturePadView, Xamarin.Controls.SignaturePadView>
	{
		public SignaturePadRenderer (Context context) : base (context)
		{
		}

		protected override void OnElementChanged (ElementChangedEventArgs<SelveVia.Views.SignaturePadView> e)
		{
			base.OnElementChanged (e);

			// The pad is built only on a first attach. When an element is swapped (OldElement set)
			// or detached (Element null), no new pad is made and the old delegates stay in place.
			if (e.OldElement != null || Element == null)
				return;

			var signaturePad = new Xamarin.Controls.SignaturePadView (Context)
			{
				BackgroundColor = Element.BackgroundColor.ToAndroid (),
				StrokeColor = Element.StrokeColor.ToAndroid (),
				SignatureLineColor = Element.SignatureLineColor.ToAndroid ()
			};
			signaturePad.StrokeWidth = Element.StrokeWidth;
			signaturePad.SignaturePrompt.Text = Element.SignaturePrompt;
			signaturePad.SignaturePrompt.SetTextColor (Element.SignaturePromptColor.ToAndroid ());
			signaturePad.Caption.Text = Element.Caption;
			signaturePad.Caption.SetTextColor (Element.CaptionColor.ToAndroid ());
			// DefaultPoints must be a JSON array of PointF. If the JSON fails to parse or load,
			// the error is swallowed and the pad starts empty.
			if (!string.IsNullOrWhiteSpace (Element.DefaultPoints)) {
				try {
					var loadPointObjects = JsonConvert.DeserializeObject<System.Drawing.PointF []> (Element.DefaultPoints);
					signaturePad.LoadPoints (loadPointObjects);
				} catch (Exception) {
				}
			}

			// The same JSON form that DefaultPoints reads is produced here, so a saved string can
			// be fed back to restore the signature. If Points is null, an empty string is
			// returned.
			Element.GetPointString = () => {
				return signaturePad.Points != null
						? JsonConvert.SerializeObject (signaturePad.Points)
			                        : string.Empty;
			};
			Element.Clear = () => signaturePad.Clear ();
			// If Points is null the count is 0 instead of an exception.
			Element.GetPointCount = () => signaturePad.Points != null ? signaturePad.Points.Count () : 0;
			Element.GetSignatureAsByteArray = () => {
				// The bitmap is encoded as PNG, which is lossless, so Android ignores the quality
				// value of 100.
				Bitmap bitmap = signaturePad.GetImage (Android.Graphics.Color.Black, true, true);

				byte[] bitmapData;
				using (var stream = new MemoryStream ()) {
					bitmap.Compress (Bitmap.CompressFormat.Png, 100, stream);
					bitmapData = stream.ToArray ();
				}
				return bitmapData;
			};

			// The pad fills the parent's width and takes the height of its content.
			signaturePad.LayoutParameters = new Android.Views.ViewGroup.LayoutParams (Android.Views.ViewGroup.LayoutParams.MatchParent, Android.Views.ViewGroup.LayoutParams.WrapContent);
			SetNativeControl (signaturePad);
		}

		protected override void OnElementPropertyChanged (object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged (sender, e);
		}
	}
}
