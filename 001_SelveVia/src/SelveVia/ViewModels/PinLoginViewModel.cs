/*
 * Checks a typed PIN on the login screen. Validate compares EnteredPin only when LoginBehavior is
 * CompareToLoggedInUsernamePass; any other behaviour succeeds. The expected PIN comes from the
 * password login manager if one is registered, otherwise from the current user of the PIN login
 * manager. GetWhyPinIsInvalid returns null for a match or the reason the PIN cannot be accepted,
 * which Validate copies into an unsuccessful response. The view raises ForgotPinClicked; it does
 * nothing until a handler is assigned. With a password login manager registered, Username must be
 * set before Validate runs.
 */
using System;
using SelveVia.ErrorHandling;
using SelveVia.Interfaces;
using SelveVia.Managers;
using Strings = SelveVia.Managers.Strings;

namespace SelveVia.ViewModels
{
    public class PinLoginViewModel : ViewModel
    {
        public string Username
        {
            get { return Get<string>(); }
            set { Set(value); }
        }
        public string EnteredPin
        {
            get { return Get<string>(); }
            set { Set(value); }
        }
        public string Message
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public LoginBehavior LoginBehavior
        {
            get { return Get<LoginBehavior>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Reads the version from the IDevice service on every access, prefixed with "v".
        /// </summary>
        public string VersionNumberText { get { return "v" + Container.Get<IDevice>().AppVersionNumber; } }
        
        public bool IsForgotPinButtonVisible
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Defaults to an empty action, so invoking it before assignment does nothing.
        /// </summary>
        public Action ForgotPinClicked = () => { };

        public PinLoginViewModel()
        {
            IsForgotPinButtonVisible = true;
        }

        public override GeneralResponse Validate()
        {
            // An empty username is an error only when password login is in use.
            if (string.IsNullOrEmpty(Username) && Container.Has<IPasswordLoginManager>())
            {
                throw new NotImplementedException("Username must be set prior to using this screen");
            }

            GeneralResponse response = GeneralResponse.SuccessfulResponse;

            // PINs are only checked against the logged-in user's; for any other behaviour validation
            // always succeeds.
            if (LoginBehavior == LoginBehavior.CompareToLoggedInUsernamePass)
            {
                string whyPinIsntValid = GetWhyPinIsInvalid();

                // Null and empty reasons both count as a match.
                if (whyPinIsntValid.IsNullOrEmpty())
                {
                    response = GeneralResponse.SuccessfulResponse;
                }
                else
                {
                    response = GeneralResponse.UnsuccessfulResponse;
                    response.Message = whyPinIsntValid;
                }
            }

            return response;
        }

        private string GetWhyPinIsInvalid()
        {
            bool hasPasswordLoginManager = Container.Has<IPasswordLoginManager>();
            bool hasPinLoginManager = Container.Has<IPinLoginManager>();

            string loginPin = null;

            // The password manager takes priority when both managers are registered.
            if (hasPasswordLoginManager)
            {
                loginPin = Container.Get<IPasswordLoginManager>().PIN;
            }
            else if (hasPinLoginManager)
            {
                loginPin = Container.Get<IPinLoginManager>().User?.UserPin;
            }

            // Missing managers are reported before the user check, and the user check before the
            // PIN comparison, so each message names the earliest problem.
            if (!hasPasswordLoginManager && !hasPinLoginManager)
            {
                return "An internal error has occurred. You should restart the app. Additional information: neither pin nor password managers are available";
            }
            else if (hasPinLoginManager && Container.Get<IPinLoginManager>().User == null)
            {
                return "User is not loaded. Please restart the app or log-out and log in again";
            }
            else if (loginPin != EnteredPin)
            {
                return Strings.Get("T_IncorrectPin_PinLogin");
            }

            return null;
        }

        protected override void AddValidationRules()
        {
        }
    }
}
