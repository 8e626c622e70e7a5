/*
 * Captures the current activity's whole window as PNG bytes by drawing its root view onto a bitmap
 * of the same size. It returns null when no activity is current.
 */
using System.IO;
using Android.Graphics;
using SelveVia.Forms.BackgroundService.Droid;
using SelveVia.Interfaces;

namespace SelveVia.Forms.Droid
{
    public class ScreenshotServiceAndroid : IScreenShotService
    {
    private Android.App.Activity _currentActivity;
        public void SetActivity(Android.App.Activity activity)
        {
 this._currentActivity = activity;
        }

        public byte[] Capture()
        {
            if (AndroidApplicationStatus.CurrentActivity == null)
            {
                return null;
            }
            
             var view = AndroidApplicationStatus.CurrentActivity.Window.DecorView.RootView;
            
            // Argb8888 uses four bytes per pixel. The bitmap and canvas are disposed after the
            // bytes are copied out.
            using (var bitmap = Bitmap.CreateBitmap(view.Width, view.Height, Bitmap.Config.Argb8888))
            using (var canvas = new Canvas(bitmap))
            {
                view.Draw(canvas);
                using (var stream = new MemoryStream())
                {
                    // PNG is lossless, so the quality value 90 has no effect on the output.
                    bitmap.Compress(Bitmap.CompressFormat.Png, 90, stream);
                    return stream.ToArray();
                }
            }
        }
    }
}
