// Stand-in for Xamarin.Essentials' Platform (Android): Init keeps the activity the app started
// with. Permission requests are answered at once from the host (see Permissions), so no request
// waits for OnRequestPermissionsResult. The Android types come in as object and Array, so this
// stand-in needs no Android stand-in.
using System;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static object CurrentActivity { get; private set; }

        public static void Init(object activity, object bundle)
        {
            CurrentActivity = activity;
        }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Array grantResults)
        {
        }
    }
}
