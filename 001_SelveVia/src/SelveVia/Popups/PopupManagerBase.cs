/*
 * Wraps the Rg.Plugins.Popup navigation stack with helpers for spinners, toasts and message boxes,
 * plus small threading utilities. Existing popups are found by type on the shared PopupNavigation
 * stack, whose last entry is treated as the top. Spinners and message boxes are shown through
 * PushAndReplaceExistingOfType, so a new one replaces any of the same type, while a toast already
 * on the stack is reused in place. Message box buttons remove their box before running the
 * caller's callback, and the Show methods return once the box is pushed, not when the user
 * answers.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SelveVia.Interfaces;
using SelveVia.Managers;
using Xamarin.Forms.Xaml;
using SelveVia.MetricReporting;

namespace SelveVia.Popups
{
    public abstract class PopupManagerBase : IPopup
    {
        /// <summary>
        /// Toast lifetime in milliseconds, used as ShowToast's default timeout.
        /// </summary>
        public const double SHORT_TOAST = 2000;
        /// <summary>
        /// 200 * 17.5 = 3500 milliseconds.
        /// </summary>
        public const double LONG_TOAST = 200 * 17.5;

        /// <summary>
        /// Runs on the thread pool, first awaiting taskToWaitFor if given and then the action; a
        /// null action just waits. Any exception from either is reported as a warning and not
        /// rethrown, so the returned task completes normally.
        /// </summary>
        public async Task DoInBackground(Action action, Task taskToWaitFor = null)
        {

            try
            {
                await Task.Run(async () =>
                {
                    if(taskToWaitFor != null)
                    {
                        await taskToWaitFor;
                    }

                    action?.Invoke();
                });
            }
            catch (Exception e) {
                Container.Get<IMetricReporting>().Report(e, nameof(PopupManagerBase), nameof(DoInBackground), SelveViaSeverity.Warning);

            }
        }

        public void DoOnUiThread(Action action)
        {
            Device.BeginInvokeOnMainThread(action);
        }

        /// <summary>
        /// The delay is in seconds, unlike the toast timeouts in milliseconds; for example 1.5 runs
        /// the action about 1.5 s later on the main thread.
        /// </summary>
        public void DoOnUiThread(Action action,
            double secondsDelay)
        {
            Device.StartTimer(TimeSpan.FromSeconds(secondsDelay), () =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    action();
                });

                // Returning false stops the timer, so the action runs once.
                return false;
            });
        }


        public virtual async Task HideSpinnersAndToast()
        {
            // Passing null makes each hide look up the first popup of its type on the stack.
            await HideSpinner(null);
            await HideToast(null);
        }

        public async Task HideSpinner(SpinnerPopup existingSpinner)
        {
            try
            {
                var popupNav = PopupNavigation.Instance;

                // When no spinner is given, only the first spinner found on the stack is removed.
                if(existingSpinner == null)
                    existingSpinner = popupNav.PopupStack.FirstOrDefault(item => item is SpinnerPopup) as SpinnerPopup;

                // The Contains check skips a spinner already taken off the stack, such as one
                // replaced by a later ShowSpinner.
                if(existingSpinner != null && popupNav.PopupStack.Contains(existingSpinner))
                {
                    await popupNav.RemovePageAsync(existingSpinner);
                }
            }
            catch (InvalidOperationException)
            {
                // Do nothing, most likely the dialog is currently being dismissed caused by a
                // manual back press
            }
        }

        /// <summary>
        /// Any spinner already on the stack is removed before the new one is pushed; the returned
        /// instance can be passed to HideSpinner.
        /// </summary>
        public virtual async Task<SpinnerPopup> ShowSpinner(string message, int? maxProgress = null)
        {
            var popupNav = PopupNavigation.Instance;
            SpinnerPopup spinner = new SpinnerPopup();
            spinner.Text = message;
            await PushAndReplaceExistingOfType(spinner); 
            return spinner;
        }

        public virtual async Task UpdateSpinner(string newMessage, int? currentProgress = null)
        {
            bool found = false;
            var popupNav = PopupNavigation.Instance;

            try
            {
                List <PopupPage> pages = popupNav.PopupStack.ToList();
                // Walks from the top of the stack down, so only the topmost spinner gets the new
                // text.
                for(int i = pages.Count - 1; i > -1; i--)
                {
                    if (pages[i] is SpinnerPopup spinner)
                    {                        
                        spinner.Text = newMessage;
                        found = true;
                        break;
                    }
                }
            }
            catch
            {

            }

            // If no spinner was found, or the scan threw before finding one, a new spinner is
            // shown with the message instead.
            if (!found)
            {
                await ShowSpinner(newMessage, currentProgress);
            }
        }

        /// <summary>
        /// Reuses the first toast on the stack if there is one, so repeated calls update it instead
        /// of stacking toasts; only a newly created toast is pushed.
        /// </summary>
        public async Task<Toast> ShowToast(string message,
            bool blockUi = true,
            double? timeoutMs = SHORT_TOAST)
        {
            var popupNav = PopupNavigation.Instance;
            bool newToastCreated = false;
            Toast toast = popupNav.PopupStack.FirstOrDefault(item => item is Toast) as Toast;

            if(toast == null)
            {
                toast = new Toast();
                newToastCreated = true;
            }

            toast.SetColors();

            // A null timeout stops the removal timer, leaving the toast up until HideToast;
            // otherwise it is removed after the given time, e.g. LONG_TOAST gives 3500 ms.
            if(timeoutMs == null)
            {
                toast.StopRemovalTimer();
            }
            else
            {
                toast.SetTimeToRemove(TimeSpan.FromMilliseconds(timeoutMs.Value));
            }

            toast.Text = message;
            toast.BlockUi = blockUi;

            if(newToastCreated)
            {
                await popupNav.PushAsync(toast);
            }

            return toast;
        }

        /// <summary>
        /// Completes synchronously and does nothing if no toast is on the stack.
        /// </summary>
        public Task UpdateToast(string message)
        {
            if(PopupNavigation.Instance.PopupStack.FirstOrDefault(item => item is Toast) is Toast toast)
            {
                toast.Text = message;
            }

            return Task.CompletedTask;
        }

        public void UpdateToastBlockUi(bool blockUi)
        {
            if (PopupNavigation.Instance.PopupStack.FirstOrDefault(item => item is Toast) is Toast toast)
            {
                toast.BlockUi = blockUi;
            }
        }

        public async Task HideToast(Toast toast)
        {
            var popupNav = PopupNavigation.Instance;
            // A null argument falls back to the first toast on the stack.
            Toast toastToHide = toast ?? popupNav.PopupStack.FirstOrDefault(item => item is Toast) as Toast;
            if (toastToHide != null && popupNav != null && popupNav.PopupStack.Contains(toastToHide))
            {
                await popupNav.RemovePageAsync(toastToHide);
            }

            // The removal time is set to zero even when the toast was no longer on the stack.
            toastToHide?.SetTimeToRemove(TimeSpan.Zero);
        }

        /// <summary>
        /// The first callback and text belong to the OK-side button, the second pair to the
        /// cancel-side button.
        /// </summary>
        public async Task ShowCustomMessage(string message, string firstClickText,
                                                          string secondClickText,
                                                          Action firstClick,
                                                          Action secondClick = null)
        {
            await ShowTwoButtonMessagebox(message, firstClick, secondClick, firstClickText, secondClickText);
        }

        public async Task ShowContinueBackMessage(string message, Action continueClick,
                                                                  Action backClick = null)
        {
            await ShowTwoButtonMessagebox(message, continueClick, backClick, Strings.Get("T_Continue"), Strings.Get("T_Back"));
        }
        /// <summary>
        /// The Func&lt;Task&gt; overloads route to the variant that awaits the chosen callback.
        /// </summary>
        public async Task ShowContinueBackMessage(string message, Func<Task> continueClick,
                                                                  Func<Task> backClick = null)
        {
            await ShowTwoButtonMessagebox(message, continueClick, backClick, Strings.Get("T_Continue"), Strings.Get("T_Back"));
        }

        public async Task ShowOkCancelMessage(string message, Action okClick,
                                                              Action cancelClick = null)
        {
            await ShowTwoButtonMessagebox(message, okClick, cancelClick, Strings.Get("T_OK"), Strings.Get("T_Cancel"));
        }

        public async Task ShowOkCancelMessage(string message, Func<Task> okClick,
                                                              Func<Task> cancelClick = null)
        {
            await ShowTwoButtonMessagebox(message, okClick, cancelClick, Strings.Get("T_OK"), Strings.Get("T_Cancel"));
        }

        public async Task ShowYesNoMessage(string message, Action yesClick, 
                                                           Action noClick = null)
        {
            await ShowTwoButtonMessagebox(message, yesClick, noClick, Strings.Get("T_Yes"), Strings.Get("T_No"));
        }
        public async Task ShowYesNoMessage(string message, Func<Task> yesClicked,
                                                           Func<Task> noClicked = null)
        {
            await ShowTwoButtonMessagebox(message, yesClicked, noClicked, Strings.Get("T_Yes"), Strings.Get("T_No"));
        }

        /// <summary>
        /// Shows a single-button box; pushing it replaces any message box already on the stack. The
        /// callback runs after the box is removed, and this method returns before the user clicks.
        /// </summary>
        public async Task ShowMessage(string message,
                                      Action continueCallback = null)
        {
            var popupNav = PopupNavigation.Instance;
            MessageBox messageBox = new MessageBox();
            messageBox.OkButtonText = Strings.Get("T_OK");
            messageBox.IsCancelButtonVisible = false;
            messageBox.Text = message;
            messageBox.OkClick += async () =>
            {
                if(popupNav != null && messageBox != null && popupNav.PopupStack.Contains(messageBox))
                {
                    await popupNav.RemovePageAsync(messageBox);
                }

                if(continueCallback != null)
                {
                    continueCallback?.Invoke();
                }
            };
            await PushAndReplaceExistingOfType(messageBox);
        }

        /// <summary>
        /// Same as ShowMessage, but the OK handler awaits the callback.
        /// </summary>
        public async Task ShowMessageAsync(string message, 
                                           Func<Task> continueCallback = null)
        {
            MessageBox messageBox = new MessageBox();
            messageBox.OkButtonText = Strings.Get("T_OK");
            messageBox.IsCancelButtonVisible = false;
            messageBox.Text = message;
            messageBox.OkClickAsync += async () =>
            {
                var popupNav = PopupNavigation.Instance;
                if (popupNav != null && messageBox != null && popupNav.PopupStack.Contains(messageBox))
                {
                    await popupNav.RemovePageAsync(messageBox);
                }

                if (continueCallback != null)
                {
                    await continueCallback?.Invoke();
                }
            };
            await PushAndReplaceExistingOfType(messageBox);
        }

        /// <summary>
        /// Records the message when shown and which button was pressed; each button removes the box
        /// before its callback, so the callback runs with the box gone from the stack.
        /// </summary>
        private async Task ShowTwoButtonMessagebox(string message, 
                                                   Action continueClick,
                                                   Action backClick,
                                                   string okText, string cancelText)
        {
            var metricReporting = Container.Get<IMetricReporting>();
            metricReporting.TrackMethod(nameof(PopupManagerBase), nameof(ShowTwoButtonMessagebox), new Dictionary<string, string>()
                                       {
                                           { "Message", message }
                                       });

            MessageBox messageBox = new MessageBox();
            messageBox.OkButtonText = okText;
            messageBox.CancelButtonText = cancelText;
            messageBox.Text = message;
            messageBox.OkClick += async () =>
            {
                metricReporting.TrackMethod(nameof(PopupManagerBase), nameof(ShowTwoButtonMessagebox), new Dictionary<string, string>()
                                       {
                                           { "Action", "OkClick" }
                                       });
                var popupNav = PopupNavigation.Instance;
                // The Contains check avoids removing a box already dismissed, for instance one
                // replaced by a later message through PushAndReplaceExistingOfType.
                if (popupNav != null && messageBox != null && popupNav.PopupStack.Contains(messageBox))
                {
                    await popupNav.RemovePageAsync(messageBox);
                }

                if(continueClick != null)
                {
                    continueClick?.Invoke();
                }
            };
            messageBox.CancelClick += async () =>
            {
                metricReporting.TrackMethod(nameof(PopupManagerBase), nameof(ShowTwoButtonMessagebox), new Dictionary<string, string>()
                                       {
                                           { "Action", "CancelClick" }
                                       });
                var popupNav = PopupNavigation.Instance;
                if (popupNav != null && messageBox != null && popupNav.PopupStack.Contains(messageBox))
                {
                    await popupNav.RemovePageAsync(messageBox);
                }

                if(backClick != null)
                {
                    backClick?.Invoke();
                }
            };
            await PushAndReplaceExistingOfType(messageBox);
        }

        /// <summary>
        /// Mirrors the Action overload, but awaits the callbacks inside the async click handlers.
        /// </summary>
        private async Task ShowTwoButtonMessagebox(string message,
                                                   Func<Task> continueClick,
                                                   Func<Task> backClick,
                                                   string okText, string cancelText)
        {
            var metricReporting = Container.Get<IMetricReporting>();
            metricReporting.TrackMethod(nameof(PopupManagerBase), nameof(ShowTwoButtonMessagebox), new Dictionary<string, string>()
                                   {
                                       { "Message", message }
                                   });
            MessageBox messageBox = new MessageBox();
            messageBox.OkButtonText = okText;
            messageBox.CancelButtonText = cancelText;
            messageBox.Text = message;
            messageBox.OkClickAsync += async () =>
            {
                metricReporting.TrackMethod(nameof(PopupManagerBase), nameof(ShowTwoButtonMessagebox), new Dictionary<string, string>()
                                       {
                                           { "Action", "OkClick" }
                                       });
                var popupNav = PopupNavigation.Instance;
                if (popupNav != null && messageBox != null && popupNav.PopupStack.Contains(messageBox))
                {
                    await popupNav.RemovePageAsync(messageBox);
                }

                if (continueClick != null)
                {
                    await continueClick();
                }
            };
            messageBox.CancelClickAsync += async () =>
            {
                metricReporting.TrackMethod(nameof(PopupManagerBase), nameof(ShowTwoButtonMessagebox), new Dictionary<string, string>()
                                       {
                                           { "Action", "CancelClick" }
                                       });
                var popupNav = PopupNavigation.Instance;
                if (popupNav != null && messageBox != null && popupNav.PopupStack.Contains(messageBox))
                {
                    await popupNav.RemovePageAsync(messageBox);
                }

                if (backClick != null)
                {
                    await backClick();
                }
            };
            await PushAndReplaceExistingOfType(messageBox);
        }

        /// <summary>
        /// Removes every message box, top-down, working from a copy of the stack so removals don't
        /// disturb the loop.
        /// </summary>
        public async Task HideMessageBox()
        {
            var popupNav = PopupNavigation.Instance;
            List<PopupPage> pages = popupNav.PopupStack.ToList();

            for (int i = pages.Count - 1; i > -1; i--)
            {
                var page = pages[i];
                if (page is MessageBox)
                {
                    await popupNav.RemovePageAsync(page);
                }
            }
        }

        /// <summary>
        /// Removes every page on the stack that is a T, derived types included, then pushes the new
        /// page; T is the compile-time type, so passing a MessageBox clears message boxes and
        /// leaves spinners and toasts alone.
        /// </summary>
        public async Task PushAndReplaceExistingOfType<T>(T pageToPush)
            where T : PopupPage
        {
            var popupNav = PopupNavigation.Instance;
            
            try
            {
                // Lazy query, evaluated again on each Contains against the live stack, while pages
                // is a fixed copy walked from the top down.
                var existingPagesOfType = popupNav.PopupStack.Where(x => x is T);
                var pages = popupNav.PopupStack.ToList();
                for (int i = pages.Count - 1; i > -1; i--)
                {
                    var page = pages[i];
                    if (existingPagesOfType.Contains(page))
                    {
                        await popupNav.RemovePageAsync(page);
                    }
                }
            }catch(Exception ex)
            {
                // Errors while removing are swallowed so the push below still happens.
                var msg = ex.Message;
            }
            int attempts = 0;

            // If the first push throws, one retry follows after 100 ms; a second failure is
            // swallowed, so the page may not be shown and no error reaches the caller.
            try
            {
                await popupNav.PushAsync(pageToPush);
            }catch
            {
                attempts = 1;
            }

            if (attempts == 1)
            {
                await Task.Delay(100);
                
                try
                {
                    await popupNav.PushAsync(pageToPush);
                }
                catch
                {

                }
            }
        }
         
        /// <summary>
        /// Removes the top popup through the plugin.
        /// </summary>
        public async Task PopAsync()
        {
            await PopupNavigation.Instance.PopAsync();
        }

        /// <summary>
        /// Removes the top popup and pushes the same page back so it is laid out again for the new
        /// orientation; a page deriving from SelveViaPopupPageBase is forced to lay out first.
        /// Errors are swallowed.
        /// </summary>
        public async Task ReactToOrientationChange()
        {
            var popupNav = PopupNavigation.Instance;

            if (popupNav.PopupStack.Count > 0)
            {
                try
                {
                    // The last entry of the stack is the top page.
                    PopupPage topPage = popupNav.PopupStack.LastOrDefault();
                    if (topPage != null)
                    {
                        if(topPage is SelveViaPopupPageBase popupBase)
                        {
                            popupBase.ForceLayout();
                        }
                        await popupNav.RemovePageAsync(topPage);
                        await popupNav.PushAsync(topPage);
                    }
                }
                catch
                {

                }
            }
        }
    }
}
