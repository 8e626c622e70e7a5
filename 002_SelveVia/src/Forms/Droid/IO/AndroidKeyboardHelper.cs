/*
 * Hides the on-screen keyboard. It asks the input method manager to close the soft input for the
 * focused window of the current activity, then clears focus from that window's root view.
 */
using Android.App;
using Android.Content;
using Android.Views.InputMethods;
using Android.Widget;
using SelveVia.Forms.BackgroundService.Droid;

namespace SelveVia.Forms.Droid.IO
{
    public class AndroidKeyboardHelper : IKeyboard
    {
        public void HideKeyboard()
        {
            var context = AndroidApplicationStatus.CurrentActivity ?? Application.Context;
            var inputMethodManager = context.GetSystemService(Context.InputMethodService) as InputMethodManager;
            // The keyboard belongs to the current activity's window; without one nothing is hidden.
            if (inputMethodManager != null && context is Activity)
            {
                var activity = context as Activity;
                // If no view has focus, the token is null and is passed on as it is.
                var token = (context as Activity).CurrentFocus?.WindowToken;
                inputMethodManager.HideSoftInputFromWindow(token, HideSoftInputFlags.None);
                // Clearing focus after hiding stops the focused view from keeping its focus.
                activity.Window.DecorView.ClearFocus();
            }
        }
    }
}
