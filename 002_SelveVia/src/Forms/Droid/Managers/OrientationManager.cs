/*
 * Forces landscape or portrait by setting RequestedOrientation on the activity stored in
 * AndroidApplicationStatus.CurrentActivity, which keeps it until set again.
 */
using SelveVia.Interfaces;
using SelveVia.Forms.BackgroundService.Droid;

using Android.Content.PM;

namespace SelveVia.Forms.Droid.Managers
{
    public class OrientationManager : IOrientation
    {
        public void SetLandscape()
        {
            AndroidApplicationStatus.CurrentActivity.RequestedOrientation = ScreenOrientation.Landscape;
        }

        public void SetPortrait()
        {
            AndroidApplicationStatus.CurrentActivity.RequestedOrientation = ScreenOrientation.Portrait;
        }
    }
}
