/*
 * Runs app login in one of three ways. If the last user has a remembered PIN entered within the
 * past day, it logs in locally with that PIN; if the PIN is older, it asks for it; otherwise it
 * shows the password page. Subclasses supply what happens after a password or PIN login succeeds,
 * along with password management and the debug page, and they finish through GoToPinCreation and
 * EndFlow. EndFlow pops the top modal and raises AfterFinished on the main thread, and on Android
 * the built-in handler calls OnAppearing on a home page at most once. The static IsActive and
 * hasAlreadyCalledHomePageOnAppearing are shared by every instance.
 */
using Microsoft.AppCenter.Crashes;
using SelveVia.ErrorHandling;
using SelveVia.Forms;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Pages;
using SelveVia.Utilities;
using SelveVia.ViewModels;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SelveVia.Flows
{
    public abstract class PasswordLoginFlowBase : FlowBase
    {
        /// <summary>
        /// Result of GetPinRememberMeStatus, which picks the branch ForceStartFlow takes.
        /// </summary>
        private enum PinRememberMeStatus
        {
            NoPin,
            PinNeeded,
            PinRemembered,
        }

        /// <summary>
        /// Static, so the Android OnAppearing call in HandleAfterFinished happens only the first
        /// time any login flow finishes.
        /// </summary>
        private static bool hasAlreadyCalledHomePageOnAppearing = false;

        /// <summary>
        /// True while the login flow is running; set to false when the flow ends.
        /// </summary>
        public static bool IsActive { get; protected set; } = true;

        /// <summary>
        /// Set when the user chooses forgot PIN; HandleAfterFinished then skips the home page
        /// OnAppearing call but still marks it as done.
        /// </summary>
        protected bool hasTappedForgotPin;

        /// <summary>
        /// Captured at flow start so the username and company after a new login can be compared
        /// against them.
        /// </summary>
        protected string usernameOnFlowStart;
        protected int? companyIdOnFlowStart;

        /// <summary>
        /// Starts with an empty handler so EndFlow can raise it without a null check; the
        /// constructor adds HandleAfterFinished.
        /// </summary>
        public event EventHandler AfterFinished = (sender, e) => { };

        /// <summary>
        /// True if the password login worked and the username is not the same as at startup.
        /// </summary>
        public bool LoggedInAsDifferentUser { get; protected set; }

        /// <summary>
        /// True if the password login worked and the company id is not the same as at startup.
        /// </summary>
        public bool LoggedInAsDifferentCompany { get; protected set; }

        protected abstract bool CanManagePassword { get; }

        protected abstract Task HandlePasswordLoginSucceeded(LoginViewModel viewModel);

        protected abstract Task HandleManagePasswordClicked();

        protected abstract Task GoToDebugPage(Page passwordPage);

        protected abstract Task HandlePinLoginSucceeded(string userName);

        public PasswordLoginFlowBase() : base(true)
        {
            AfterFinished += HandleAfterFinished;
        }

        /// <summary>
        /// Records no separate metric first, unlike StartFlow; it resets IsActive and then chooses
        /// between a remembered PIN, PIN entry and password login.
        /// </summary>
        public async Task ForceStartFlow()
        {
            TrackMethod();
            IsActive = true;

            var versioningManager = Container.Get<VersionRelatedStartupManagerBase>();
            // The startup action is requested from the server only while its state is still
            // NotChecked.
            if (versioningManager.ActionState == StartupActionState.NotChecked)
            {
                versioningManager.ObtainStartupActionFromServer();
            }

            var loginManager = Container.Get<IPasswordLoginManager>();
            usernameOnFlowStart = loginManager.Username;
            companyIdOnFlowStart = loginManager.CompanyId;

            // For example, with RememberMe on and a PIN last entered 20 hours ago, the result is
            // PinRemembered and an automatic login; if it was entered 30 hours ago, the result is
            // PinNeeded and the PIN page.
            var pinRememberMeStatus = GetPinRememberMeStatus(out var pinValue);

            if (pinRememberMeStatus == PinRememberMeStatus.PinRemembered)
            {
                var viewModel = new PinLoginViewModel();

                viewModel.Username = Container.Get<ILocalDataBase>().LastLoggedInUser;

                viewModel.EnteredPin = pinValue;

                var loginResponse = await Container.Get<IPasswordLoginManager>().PerformLocalPinLogin(viewModel.Username, viewModel.EnteredPin);
                if (loginResponse.Succeeded)
                {
                    // No page is pushed after an automatic PIN login, so the home page is asked
                    // directly to run OnAppearing if it is already on top.
                    await this.HandlePinLoginSucceeded(viewModel.Username);

                    this.CallOnAppearingIfHomePageIsOnTop();
                }
                else
                {
                    // A failed automatic login falls back to the PIN page for the same user.
                    await Popup.ShowMessage(loginResponse.Message);
                    await GoToPinLoginScreen(viewModel.Username, pinValue);
                }
            }
            else if (pinRememberMeStatus == PinRememberMeStatus.PinNeeded)
            {
                await GoToPinLoginScreen(Container.Get<ILocalDataBase>().LastLoggedInUser, pinValue);
            }
            else
            {
                await GoToLoginScreen();
            }
        }
        public async Task StartFlow()
        {
            // Tracks the class name and then does the same as ForceStartFlow.
            Container.Get<IMetricReporting>().TrackMethod(nameof(PasswordLoginFlowBase));

            await ForceStartFlow();
        }

        #region LoginPage Methods

        /// <summary>
        /// Brings up the login page
        /// </summary>
        private async Task GoToLoginScreen()
        {
            TrackMethod();
            var page = CreatePasswordLoginPage();
            var viewModel = new LoginViewModel();
            viewModel.LoginButtonText = "Login";
            viewModel.ShowManagePasswordButton = CanManagePassword;
            page.ViewModel = viewModel;

            // Pushed as a modal without animation, with back disabled on the page, so the user
            // must log in.
            await PushPageModalAsync(page, false);
        }

        /// <summary>
        /// Creates a new password login page. Does not go to it
        /// </summary>
        private PasswordLoginPage CreatePasswordLoginPage()
        {
            var page = new PasswordLoginPage();

            page.AllowBackButton = false;

            // Clicking the version label ten times opens the debug password page.
            page.VersionLabelClicked10Times += HandleVersionLabelClicked10Times;

            page.SuccessfulLogin += () => HandlePasswordLoginSucceeded(page.ViewModel);

            page.DebugTestsClicked += () => HandleGoToTestsClicked();

            // The manage-password handler is wired only when the subclass allows it, which matches
            // the button visibility set in GoToLoginScreen.
            if (CanManagePassword)
            {
                page.ManagePasswordClicked += () => HandleManagePasswordClicked();
            }

            return page;
        }

        /// <summary>
        /// Handles the version label being clicked 10 times
        /// </summary>
        private async void HandleVersionLabelClicked10Times(object sender, EventArgs e)
        {
            var debugPasswordPage = new DebugPasswordPageBase();
            debugPasswordPage.Title = "Enter Debug Password";
            // Only a correct debug password reaches the subclass's debug page, which receives the
            // password page.
            debugPasswordPage.CorrectPasswordEntered = async () =>
            {
                await GoToDebugPage(debugPasswordPage);
            };

            await PushPageModalAsync(debugPasswordPage);
        }

        private async void HandleForgotPinClicked()
        {
            // Logs out, sets the flag that HandleAfterFinished reads, closes the PIN page and
            // shows password login instead; it is async void because it is assigned as a plain
            // callback.
            Container.Get<IPasswordLoginManager>().LogOut();
            hasTappedForgotPin = true;
            await PopModalAsync();
            await GoToLoginScreen();
        }

        private async Task HandleGoToTestsClicked()
        {
            var autoFlow = new AutomatedTestFlow();
            await autoFlow.Start();
        }

        #endregion Login Page Methods

        #region PIN

        /// <summary>
        /// Checks whether a PIN is remembered for the last logged in user and whether it was entered within the last day
        /// Assumes someone has already been logged in, so local data is loaded
        /// </summary>
        private PinRememberMeStatus GetPinRememberMeStatus(out string pinValue)
        {
            // Stays NoPin unless there is a last user and their local data loads with RememberMe
            // set and a non-empty PIN.
            var pinRememberMeStatus = PinRememberMeStatus.NoPin;
            pinValue = null;
            var username = Container.Get<ILocalDataBase>().LastLoggedInUser;
            if (!string.IsNullOrEmpty(username))
            {
                if (Container.Get<ILocalDataBase>().TryLoadAndAssignLocalData(username, out var newLocalDataBase).Succeeded &&
                    newLocalDataBase != null &&
                    newLocalDataBase.RememberMe &&
                    !string.IsNullOrEmpty(newLocalDataBase.PIN))
                {
                    pinValue = newLocalDataBase.PIN;
                    var now = DateTime.UtcNow;
                    var yesterday = now.AddDays(-1);
                    // A null timestamp counts as stale; only an entry strictly later than now
                    // minus one day, in UTC, counts as remembered.
                    if (newLocalDataBase.LastPinEntryTimeUtc != null && newLocalDataBase.LastPinEntryTimeUtc > yesterday)
                    {
                        pinRememberMeStatus = PinRememberMeStatus.PinRemembered;
                    }
                    else
                    {
                        pinRememberMeStatus = PinRememberMeStatus.PinNeeded;
                    }
                }
            }
            return pinRememberMeStatus;
        }

        /// <summary>
        /// Shows the PIN login screen
        /// </summary>
        protected async Task GoToPinLoginScreen(string username,string pinValue)
        {
            Container.Get<IMetricReporting>().Track(nameof(PasswordLoginFlowBase), "Method:", nameof(GoToPinLoginScreen));
            var viewModel = new PinLoginViewModel();
            viewModel.Message = "Enter your PIN:";
            viewModel.Username = username;
            viewModel.LoginBehavior = LoginBehavior.PerformFullLogin;
            viewModel.ForgotPinClicked = HandleForgotPinClicked;
            var pinPage = new PinPage();
            // Each PIN the page reports as entered runs the local PIN login in
            // HandlePinLoginClicked.
            pinPage.SuccessfulPinEntered += () =>
            {
                return HandlePinLoginClicked(viewModel);
            };
            pinPage.ViewModel = viewModel;
            pinPage.CreateLayout(false);
            await PushPageModalAsync(pinPage);
        }

        /// <summary>
        /// Passes the entered PIN to the login manager
        /// </summary>
        private async Task HandlePinLoginClicked(PinLoginViewModel viewModel)
        {
            var loginResponse = await Container.Get<IPasswordLoginManager>().PerformLocalPinLogin(viewModel.Username, viewModel.EnteredPin);
            // On failure the message is shown and the PIN page stays open for another try.
            if (loginResponse.Succeeded)
            {
                await this.HandlePinLoginSucceeded(viewModel.Username);
            }
            else
            {
                await Popup.ShowMessage(loginResponse.Message);
            }
        }

        #endregion PIN

        #region Misc

        private void HandleAfterFinished(object sender, EventArgs e)
        {
            // Runs at most once and only on Android; the forgot-PIN path still sets the flag, so
            // no later flow makes the call either.
            if (!hasAlreadyCalledHomePageOnAppearing && Container.Get<IDevice>().OperatingSystem == "Android")
            {
                if (!hasTappedForgotPin)
                {
                    CallOnAppearingIfHomePageIsOnTop();
                }
                hasAlreadyCalledHomePageOnAppearing = true;
            }
        }

        private void CallOnAppearingIfHomePageIsOnTop()
        {
            var navigation = Container.Get<INavigation>();
            var topOTheStack = navigation.NavigationStack.LastOrDefault();
            // Acts only when no modal page is open and a HomePageBase is at the top of the
            // navigation stack; otherwise nothing happens.
            if (navigation.ModalStack.Count == 0 && topOTheStack is HomePageBase homePage)
            {
                (homePage as HomePageBase)?.CallOnAppearing();
            }
        }

        protected void EndFlow()
        {
            // Cleared immediately, while hiding the keyboard, popping the modal and raising
            // AfterFinished happen later on the main thread.
            IsActive = false;
            Device.BeginInvokeOnMainThread(() =>
            {
                Container.Get<IKeyboard>().HideKeyboard();
                Container.Get<INavigation>().PopModalAsync();
                AfterFinished(this, EventArgs.Empty);
            });
        }

        /// <summary>
        /// Brings up the PIN entry page
        /// </summary>
        protected async Task GoToPinCreation()
        {
            TrackMethod();
            var viewModel = new PinCreationViewModel();
            var page = new PinCreationPage(viewModel);
            page.NextClicked += () =>
            {
                return HandlePinCreationNext(viewModel);
            };
            await PushPageModalAsync(page);
        }

        /// <summary>
        /// Passes the entered PIN from the viewModel into the login manager
        /// </summary>
        private async Task HandlePinCreationNext(PinCreationViewModel viewModel)
        {
            // A failed save shows its message and leaves the creation page open; on success that
            // page is popped, and then EndFlow pops the next modal and finishes.
            var setPinResponse = await SetAndSavePin(viewModel);
            if (!setPinResponse.Succeeded)
            {
                await Popup.ShowMessage(setPinResponse.Message);
            }
            else
            {
                await PopModalAsync();
                EndFlow();
            }
        }


        /// <summary>
        /// Takes the pin entries from the PinCreationViewModel, assigns them to the logged in user, and saves them
        /// </summary>
        private static async Task<GeneralResponse> SetAndSavePin(PinCreationViewModel viewModel)
        {
            var response = new GeneralResponse() { Succeeded = true };

            // The user should be logged in at this point
            if (!Container.Get<IPasswordLoginManager>().IsAnyUserLoggedIn)
            {
                // A user must be logged in; calling this earlier throws instead of saving.
                throw new InvalidOperationException("The user must be logged in prior to going to this page.");
            }

            // Update the stored pin, pass to the login manager, then save
            Container.Get<ILocalDataBase>().PIN = viewModel.FirstPinEntry;

            // The timestamp starts the one-day window that GetPinRememberMeStatus checks, so with
            // RememberMe set, the next start within a day logs in without asking.
            Container.Get<ILocalDataBase>().LastPinEntryTimeUtc = DateTime.UtcNow;

            Container.Get<IPasswordLoginManager>().PIN = viewModel.FirstPinEntry;

            // The save's own response is returned, so a save failure is what HandlePinCreationNext
            // reports.
            return await Container.Get<ILocalDataBase>().SaveUserCreatedData();
        }

        #endregion Misc
    }
}
