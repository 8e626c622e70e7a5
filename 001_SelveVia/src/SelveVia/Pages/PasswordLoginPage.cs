/*
 * Builds a sign-in page from a login view and two buttons whose text and visibility bind to the
 * LoginViewModel set as BindingContext. The login button runs HandleLoginClicked through
 * PerformValidationAndFunc. That handler picks either the view model's own login or a local check
 * against the password login manager's current credentials. It then raises SuccessfulLogin or
 * shows the reply's message in a popup. The other events only pass clicks from the view and the
 * manage-password button on to subscribers.
 */
using System;
using System.Threading.Tasks;
using SelveVia.ErrorHandling;
using SelveVia.Forms.Views;
using SelveVia.Interfaces;
using SelveVia.ViewModels;
using SelveVia.Views;
using Xamarin.Forms;

namespace SelveVia.Pages
{
    /// <summary>
    /// Email and password sign-in. With LoginBehavior.PerformFullLogin the login manager signs the
    /// user in; with CompareToLoggedInUsernamePass the entries must be those of the user already
    /// logged in (to sign a submission). SuccessfulLogin is raised after either succeeds.
    /// </summary>
    public class PasswordLoginPage : FlowPageBase, ILoginPage
    {
        public new class Ids : FlowPageBase.Ids
        {
            public const string LoginButton = "Login_Button";
            public const string ManagePasswordButton = "ManagePassword_Button";
        }

        /// <summary>
        /// Awaited with no null check after a login succeeds, so a handler must be attached before
        /// the login button can be pressed.
        /// </summary>
        public event Func<Task> SuccessfulLogin;
        public event EventHandler VersionLabelClicked10Times;
        public event Func<Task> DebugTestsClicked;
        public event Func<Task> ManagePasswordClicked;

        /// <summary>
        /// False keeps the hardware back button from leaving the page.
        /// </summary>
        public bool AllowBackButton { get; set; } = true;

        /// <summary>
        /// Null when BindingContext is not a LoginViewModel; the login handlers read it without a
        /// check, so it must be set before the page is used.
        /// </summary>
        public LoginViewModel ViewModel
        {
            get => BindingContext as LoginViewModel;
            set => BindingContext = value;
        }

        public PasswordLoginPage() : base(true, true)
        {
            var loginView = new PasswordLoginView();
            // The event is raised again with the view's own sender and arguments.
            loginView.VersionLabelClicked10Times += (sender, e) => VersionLabelClicked10Times?.Invoke(sender, e);
            MainStackLayout.Children.Add(loginView);

            var loginButton = new StyledButton { AutomationId = Ids.LoginButton };
            loginButton.SetBinding(Button.TextProperty, nameof(LoginViewModel.LoginButtonText));
            loginButton.ClickedAsync += () => this.PerformValidationAndFunc(HandleLoginClicked);
            MainStackLayout.Children.Add(loginButton);

            AddGap(5);

            var managePasswordButton = new StyledButton
            {
                Text = "Manage Password",
                AutomationId = Ids.ManagePasswordButton,
            };
            managePasswordButton.SetBinding(IsVisibleProperty, nameof(LoginViewModel.ShowManagePasswordButton));
            managePasswordButton.ClickedAsync += async () =>
            {
                // With no subscriber, a click does nothing.
                if (ManagePasswordClicked != null)
                {
                    await ManagePasswordClicked();
                }
            };
            MainStackLayout.Children.Add(managePasswordButton);
        }

        private async Task HandleLoginClicked()
        {
            // Any behavior other than PerformFullLogin takes the local comparison, which returns
            // at once and is not awaited.
            var response = ViewModel.LoginBehavior == LoginBehavior.PerformFullLogin
                ? await ViewModel.PerformLoginAsync()
                : CompareToLoggedInUser();

            if (response.Succeeded)
            {
                await SuccessfulLogin();
            }
            else
            {
                // Either path's failure shows its Message; the local comparison supplies its own
                // text.
                await Container.Get<IPopup>().ShowMessage(response.Message);
            }
        }

        /// <summary>
        /// The email is compared without regard to case, the password exactly.
        /// </summary>
        private GeneralResponse CompareToLoggedInUser()
        {
            var loginManager = Container.Get<IPasswordLoginManager>();
            if (string.Equals(loginManager.Username, ViewModel.UsernameEntryText, StringComparison.OrdinalIgnoreCase)
                && loginManager.Password == ViewModel.PasswordEntryText)
            {
                return GeneralResponse.SuccessfulResponse;
            }

            var response = GeneralResponse.UnsuccessfulResponse;
            response.Message = "The email or password does not match the logged in user.";
            return response;
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the press as handled, so with AllowBackButton false the back
            // button leaves the page where it is.
            return AllowBackButton ? base.OnBackButtonPressed() : true;
        }
    }
}
