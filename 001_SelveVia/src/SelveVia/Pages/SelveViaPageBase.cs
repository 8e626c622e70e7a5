/*
 * Base page that keeps back navigation and back/next button creation in one place. Two private
 * delegates hold what Back does. They start as a pop that allows for modal pages, and the
 * back-button factories can replace them so the on-screen button and the hardware back key run the
 * same code. Next-button factories route clicks through view model validation in
 * SelveViaPageBaseExtensions before running the caller's action.
 */
using SelveVia.Enums;
using SelveVia.Forms;
using SelveVia.Forms.Views;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SelveVia.Pages
{
    /// <remarks>
    /// Contains functionality to handle the Back button for all pages
    /// in SelveVia.
    /// </remarks>
    public class SelveViaPageBase : ContentPage
    {
        /// <summary>
        /// Height of the back and next buttons.
        /// </summary>
        public const int BackNextButtonHeight = 70;
        /// <summary>
        /// Used by Command-based back buttons and as the fallback in OnBackButtonPressed;
        /// BackButtonClickedAsync is checked first.
        /// </summary>
        private Action BackButtonClicked;
        private Func<Task> BackButtonClickedAsync;

        public bool IsModal { get; set; }

        public SelveViaPageBase()
        {
            // The async lambda fits the Action type, so the pop runs fire-and-forget.
            BackButtonClicked = async () => await PopConsideringModal();
            BackButtonClickedAsync = PopConsideringModalAsync;

            BackgroundColor = Styling.PageBackgroundColor;

            // An empty back-button title for this page in the navigation bar.
            NavigationPage.SetBackButtonTitle(this, "");
        }

        /// <summary>
        /// An override replaces both delegates, so the hardware back key runs the same action as
        /// this button; the Command captures the delegate current at creation.
        /// </summary>
        protected StyledButton CreateBackButton(Action overrideBackClicked = null, string backText = null)
        {
            // Null text falls back to the localized default; the automation ID is built from the
            // text, so "Done" gives "Done_Button".
            backText ??= Strings.Get("T_Back");

            if (overrideBackClicked != null)
            {
                BackButtonClicked = overrideBackClicked;
                BackButtonClickedAsync = () => { overrideBackClicked(); return Task.CompletedTask; };
            }

            var command = new Command(BackButtonClicked);
            return new StyledButton
            {
                Text = backText,
                Command = command,
                AutomationId = backText + "_Button",
                VerticalOptions = LayoutOptions.EndAndExpand,
                HeightRequest = BackNextButtonHeight,
                Margin = new Thickness(0, 0, 0, 10),
            };
        }

        protected StyledButton CreateAsyncBackButton(Func<Task> overrideBackClicked = null, string backText = null)
        {
            backText ??= Strings.Get("T_Back");

            // Only the async delegate is replaced; BackButtonClicked keeps whatever it held
            // before.
            if (overrideBackClicked != null)
                BackButtonClickedAsync = overrideBackClicked;

            StyledButton asyncBackButton = new StyledButton()
            {
                Text = backText,
                AutomationId = backText + "_Button",
                VerticalOptions = LayoutOptions.EndAndExpand,
                HeightRequest = BackNextButtonHeight,
                Margin = new Thickness(0, 0, 0, 10),
            };

            // Subscribes the delegate value held at this moment, so a later reassignment does not
            // change this button's handler.
            asyncBackButton.ClickedAsync += BackButtonClickedAsync;

            return asyncBackButton;
        }

        /// <summary>
        /// Prefers the async delegate, whose task is not awaited because this override must return
        /// synchronously. Returning true marks the press as handled, so the platform does not also
        /// pop the page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (BackButtonClickedAsync != null)
            {
                BackButtonClickedAsync();
            }
            else
            {
                BackButtonClicked?.Invoke();
            }
            return true;
        }

        /// <summary>
        /// IsModal, set by the caller, chooses between the modal stack and the navigation stack.
        /// </summary>
        protected async Task PopConsideringModal()
        {
            if (IsModal)
                await Container.Get<INavigation>().PopModalAsync();
            else
            {
                var animated = true;

                // Animation is turned off only when the device reports "UWP" and the app theme is
                // dark.
                if (Container.Get<IDevice>().OperatingSystem == "UWP" &&
                    Container.Get<IAppOptionsManager>().CurrentAppTheme == AppTheme.Dark)
                {
                    animated = false;
                }

                await Container.Get<INavigation>().PopAsync(animated);
            }
        }

        /// <summary>
        /// Same logic as PopConsideringModal, in the Func&lt;Task&gt; shape used as the default
        /// async back delegate.
        /// </summary>
        protected async Task PopConsideringModalAsync()
        {
            if (IsModal)
                await Container.Get<INavigation>().PopModalAsync();
            else
            {
                var animated = true;

                if (Container.Get<IDevice>().OperatingSystem == "UWP" &&
                    Container.Get<IAppOptionsManager>().CurrentAppTheme == AppTheme.Dark)
                {
                    animated = false;
                }

                await Container.Get<INavigation>().PopAsync(animated);
            }
        }

        protected StyledButton CreateNextButton(Action afterSuccessfulValidation = null, string nextText = null)
        {
            nextText ??= Strings.Get("T_Next");

            // The success action runs only after the binding-context ViewModel passes validation.
            var command = new Command(() => PerformValidationAndAction(afterSuccessfulValidation));

            return new StyledButton
            {
                Text = nextText,
                Command = command,
                AutomationId = nextText + "_Button",
                VerticalOptions = LayoutOptions.End,
                HeightRequest = BackNextButtonHeight,
                Margin = new Thickness(0, 0, 0, 10),
            };
        }

        protected StyledButton CreateAsyncNextButton(Func<Task> afterSuccessfulValidation = null, string nextText = null, Func<Task> afterFailedValidation = null)
        {
            nextText ??= Strings.Get("T_Next");

            StyledButton nextButton = new StyledButton
            {
                Text = nextText,
                AutomationId = nextText + "_Button",
                VerticalOptions = LayoutOptions.End,
                HeightRequest = BackNextButtonHeight,
                Margin = new Thickness(0, 0, 0, 10),
            };

            // With no success callback no handler is attached, so the button does nothing when
            // clicked.
            if (afterSuccessfulValidation != null)
                nextButton.ClickedAsync += async () => await PerformValidationAndFunc(afterSuccessfulValidation, afterFailedValidation);

            return nextButton;
        }

        /// <summary>
        /// This overload uses the Clicked event and sets no height or vertical options, unlike the
        /// other factories.
        /// </summary>
        protected StyledButton CreateNextButton(Action afterSuccessfulValidation = null, Action afterFailedValidation = null, string nextText = null)
        {
            nextText ??= Strings.Get("T_Next");

            var nextButton = new StyledButton
            {
                Text = nextText,
                AutomationId = nextText + $"_Button",
                Margin = new Thickness(0, 0, 0, 10),
            };

            nextButton.Clicked += (not, used) =>
            {
                PerformValidationAndAction(afterSuccessfulValidation, afterFailedValidation);
            };

            return nextButton;
        }

        /// <summary>
        /// async void lets it run from a Command or a Clicked handler, neither of which can await.
        /// </summary>
        private async void PerformValidationAndAction(Action afterSuccessfulValidation = null, Action afterFailedValidation = null)
        {
            await SelveViaPageBaseExtensions.PerformValidationAndAction(this, afterSuccessfulValidation, afterFailedValidation);
        }

        private Task PerformValidationAndFunc(Func<Task> afterSuccessfulValidation = null, Func<Task> afterFailedValidation = null)
        {
            return SelveViaPageBaseExtensions.PerformValidationAndFunc(this, afterSuccessfulValidation, afterFailedValidation);
        }

        /// <summary>
        /// Empty hook that subclasses can override.
        /// </summary>
        public virtual void OnResume()
        {
        }

        /// <summary>
        /// Completes at once when no sync is running.
        /// </summary>
        protected Task ShowSpinnerIfSyncing()
        {
            return SelveViaPageBaseExtensions.ShowSpinnerUntilFinishedSyncing();
        }
    }
}
