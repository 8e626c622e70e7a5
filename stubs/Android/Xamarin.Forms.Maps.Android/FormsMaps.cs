// Stand-in for Xamarin.FormsMaps (Android): Init readies the maps for the activity; headless no map is drawn.
using Android.App;
using Android.OS;

namespace Xamarin
{
    public static class FormsMaps
    {
        public static bool IsInitialized { get; private set; }

        public static Activity Context { get; private set; }

        public static void Init(Activity activity, Bundle bundle)
        {
            Context = activity;
            IsInitialized = true;
        }
    }
}
