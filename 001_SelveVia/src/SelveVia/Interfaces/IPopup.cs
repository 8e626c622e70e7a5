/*
 * Drives modal UI: spinners with optional progress, message boxes with one or two buttons whose
 * callbacks come as Action or Func<Task>, toasts, replacing popups of a type, and popping. The
 * DoOnUiThread overloads are marked obsolete as errors, so any call to them fails to compile.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using SelveVia.Popups;

namespace SelveVia.Interfaces
{
    public interface IPopup
    {
        Task<SpinnerPopup> ShowSpinner(string message, int? maxProgress = null);
        Task UpdateSpinner(string newMessage, int? currentProgress = null);
        Task ShowMessage(string message, Action continueCallback = null);
        Task ShowMessageAsync(string message, Func<Task> continueCallback = null);
        Task ShowYesNoMessage(string message, Action yesClick, Action noClick = null);
        /// <summary>
        /// The Func&lt;Task&gt; overloads let button callbacks run awaited async work instead of
        /// plain Actions.
        /// </summary>
        Task ShowYesNoMessage(string message, Func<Task> yesClicked, Func<Task> noClicked = null);
        Task ShowOkCancelMessage(string message, Action okClick, Action cancelClick = null);
        Task ShowOkCancelMessage(string message, Func<Task> okClick, Func<Task> cancelClick = null);
        Task ShowCustomMessage(string message, string firstClickText, string secondClickText, Action firstClick, Action secondClick = null);
        Task ShowContinueBackMessage(string message, Action continueClick, Action backClick = null);
        Task ShowContinueBackMessage(string message, Func<Task> continueClick, Func<Task> backClick = null);
        Task HideMessageBox();
        Task PushAndReplaceExistingOfType<T>(T pageToPush) where T : PopupPage;
        /// <summary>
        /// The error flag is false, so calls still compile and produce only a warning.
        /// </summary>
        [Obsolete("Please switch to async Tasks to free UI and only calling Task.Run when you actually need a new thread.", false)]
        Task DoInBackground(Action action, Task taskToWaitFor = null);
        [Obsolete("Use Xamarin.Forms.Device.BeginInvokeOnMainThread", true)]
        void DoOnUiThread(Action action);
        [Obsolete("Use Xamarin.Forms.Device.BeginInvokeOnMainThread and Device.StartTimer", true)]
        void DoOnUiThread(Action action, double secondsDelay);
        [Obsolete("Use either HideSpinner or HideToast")]
        Task HideSpinnersAndToast();
        Task HideSpinner(SpinnerPopup existingSpinner = null);
        /// <summary>
        /// By default the toast blocks the UI and times out after 2000 ms, and the nullable type
        /// also allows a null timeout.
        /// </summary>
        Task<Toast> ShowToast(string message, bool blockUi = true, double? timeoutMs = 2000);
        Task UpdateToast(string message);
        void UpdateToastBlockUi(bool blockUi);
        Task HideToast(Toast toast = null);
        Task ReactToOrientationChange();
        Task PopAsync();
    }
}
