/*
 * Validation and sync-waiting helpers used by the page base. Both validation helpers run Validate
 * on the page's ViewModel binding context. On failure they call the failure callback and show the
 * result message; on success they run the success callback. A page whose context is not a
 * ViewModel only records a metric, and the sync helpers poll the background logic's SyncInProgress
 * flag with a spinner around the wait.
 */
using SelveVia.Forms.Views;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SelveVia.Pages
{
    public static class SelveViaPageBaseExtensions
    {
        public static async Task PerformValidationAndAction(this ContentPage contentPage, Action afterSuccessfulValidation = null, Action afterFailedValidation = null)
        {
            if (contentPage.BindingContext is ViewModel viewModel)
            {
                var result = viewModel.Validate();
                if (!result.Succeeded)
                {
                    // The failure callback runs before the message is shown, and the method then
                    // returns without running the success callback.
                    afterFailedValidation?.Invoke();
                    await Container.Get<IPopup>().ShowMessage(result.Message);
                    return;
                }

                afterSuccessfulValidation?.Invoke();
            }
            else
            {
                // Neither callback runs on this path.
                Container.Get<IMetricReporting>().Track("FlowPageBase", "PerformValidationAndAction", "Unable to validate before Next click");
            }
        }

        public static async Task ShowSpinnerUntilFinishedSyncing()
        {
            // No spinner is shown when no sync is running.
            if (Container.Get<IBackgroundLogic>().SyncInProgress)
            {
                var popup = Container.Get<IPopup>();
                await popup.ShowSpinner(Strings.Get("T_Syncing_Syncing"));
                await WaitForSyncingToFinish();
                // The spinner is hidden only after the wait loop ends.
                await popup.HideSpinnersAndToast();
            }
        }

        public static async Task WaitForSyncingToFinish()
        {
            // Re-resolves IBackgroundLogic and checks the flag every 300 ms with no timeout; a
            // sync that ends 1 second after the call is seen at the check near 1.2 seconds.
            while (Container.Get<IBackgroundLogic>().SyncInProgress)
            {
                await Task.Delay(300);
            }
        }

        /// <summary>
        /// Task-returning form of PerformValidationAndAction that awaits both callbacks; the
        /// failure callback is awaited before the message appears.
        /// </summary>
        public static async Task PerformValidationAndFunc(this ContentPage contentPage, Func<Task> afterSuccessfulValidation = null, Func<Task> afterFailedValidation = null)
        {
            if (contentPage.BindingContext is ViewModel viewModel)
            {
                var result = viewModel.Validate();
                if (!result.Succeeded)
                {
                    if (afterFailedValidation != null)
                        await afterFailedValidation();

                    await Container.Get<IPopup>().ShowMessage(result.Message);
                }
                else if (afterSuccessfulValidation != null)
                {
                    await afterSuccessfulValidation();
                }
            }
            else
            {
                Container.Get<IMetricReporting>().Track("SelveViaPageBase", "PerformValidationAndFunc", "Unable to validate before Next click");
            }
        }
    }
}
