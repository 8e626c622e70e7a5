/*
 * Holds login form input and settings and runs the login. Validate returns only the first problem
 * it finds, checking the email before the password. PerformLoginAsync passes the credentials,
 * remember-me choice and server-check flag to IPasswordLoginManager, then copies the LoginResponse
 * fields into a GeneralResponse. PerformLoginAsync does not call Validate, so callers must
 * validate first.
 */
using SelveVia.ErrorHandling;
using SelveVia.Interfaces;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SelveVia.ViewModels
{
    public class LoginViewModel : ViewModel
    {
        public bool ShouldCheckServer
        {
            get
            {
                return Get<bool>();
            }
            set
            {
                Set(value);
            }
        }

        public string MessageText
        {
            get
            {
                return Get<string>();
            }
            set
            {
                Set(value);
            }
        }

        public string UsernameEntryText
        {
            get;
            set;
        }

        public string PasswordEntryText
        {
            get;
            set;
        }

        public string LoginButtonText
        {
            get
            {
                return Get<string>();
            }
            set
            {
                Set(value);
            }
        }

        public string RememberMeText
        {
            get
            {
                return "Remember me";
            }
        }

        public bool ShouldShowRememberMeUi
        {
            get
            {
                return Get<bool>();
            }
            set
            {
                Set(value);
            }
        }

        public bool ShowManagePasswordButton
        {
            get
            {
                return Get<bool>();
            }
            set
            {
                Set(value);
            }
        }

        public LoginBehavior LoginBehavior
        {
            get
            {
                return Get<LoginBehavior>();
            }
            set
            {
                Set(value);
            }
        }

        public bool IsRememberMeOn
        {
            get;
            set;
        }

        /// <summary>
        /// Read from the device service on every access and prefixed with "v".
        /// </summary>
        public string VersionNumberText
        {
            get
            {
                return "v" + Container.Get<IDevice>().AppVersionNumber;
            }
        }

        /// <summary>
        /// Defaults: check the server, show the remember-me option, and label the button "Login".
        /// </summary>
        public LoginViewModel()
        {
            ShouldCheckServer = true;
            ShouldShowRememberMeUi = true;
            LoginButtonText = "Login";
        }

        protected override void AddValidationRules()
        {

        }

        /// <summary>
        /// Overrides the base validation. Because the checks are chained, an empty username and
        /// empty password produce only "A valid email is required". A valid email with an empty
        /// password gives "Password is required".
        /// </summary>
        public override GeneralResponse Validate()
        {
            GeneralResponse response = new GeneralResponse()
            {
                Succeeded = true,
            };

            if (this.UsernameEntryText == null || string.IsNullOrEmpty(UsernameEntryText) || !this.UsernameEntryText.IsValidEmail())
            {
                response.Succeeded = false;
                response.Message = "A valid email is required";
            }
            else if (this.PasswordEntryText == null || string.IsNullOrEmpty(PasswordEntryText))
            {
                response.Succeeded = false;
                response.Message = "Password is required";
            }

            return response;
        }

        /// <summary>
        /// Exceptions thrown by the login manager are not caught here and reach the caller. A
        /// failed login comes back as Succeeded false, carrying the manager's message and ids.
        /// </summary>
        public async Task<GeneralResponse> PerformLoginAsync()
        {
            GeneralResponse response = new GeneralResponse();
            LoginResponse login = await Container.Get<IPasswordLoginManager>().TryPerformLoginAsync(UsernameEntryText, PasswordEntryText, IsRememberMeOn, ShouldCheckServer);

            response.ContextualId = login.ContextualId;
            response.Identifier = login.Identifier;
            response.Message = login.Message;
            response.Succeeded = login.Succeeded;
            return response;
        }
    }
}
