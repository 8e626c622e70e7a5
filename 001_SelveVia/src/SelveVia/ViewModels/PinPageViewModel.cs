/*
 * Checks a typed PIN against the PIN of the user held by the PIN login manager, and lets that user
 * fetch a new PIN from the server. The constructor copies the user's PIN into UserPin, and
 * Validate compares EnteredPin with that copy. HandleForgotPinClicked shows a spinner and
 * retrieves the PIN on a background task. It then writes the new PIN to both the shared user
 * object and UserPin and saves the shared user data. Finally it hides the spinner and shows either
 * a failure message or the success message.
 */
using SelveVia.DataAccess;
using SelveVia.Dto;
using SelveVia.ErrorHandling;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using System;
using System.Threading.Tasks;

namespace SelveVia.ViewModels
{
    public class PinPageViewModel : ViewModel
    {
        private string _message;
        private string _enteredPin;
        public string UserPin { get; private set; }

        public string Message
        {
            get { return _message; }
            set { this.SetProperty(ref _message, value); }
        }

        public string EnteredPin
        {
            get { return _enteredPin; }
            set { this.SetProperty(ref _enteredPin, value); }
        }

        public PinPageViewModel()
        {
            // UserPin is read once here, so a later change to the manager's user is not seen,
            // except through HandleForgotPinClicked, which updates both.
            PinLoginUserBase user = Container.Get<IPinLoginManager>().User;
            this.UserPin = user.UserPin;
        }

        protected override void AddValidationRules()
        {
        }

        public override GeneralResponse Validate()
        {
            var response = base.Validate();
            // This is plain string equality, so a null or padded entry never matches a set PIN.
            // The message replaces whatever the base validation produced.
            if (this.EnteredPin != this.UserPin)
            {
                response.Succeeded = false;
                response.Message = Strings.Get(Strings.KEYS.T_IncorrectPin_PinLogin);
            }
            return response;
        }


        //Handle Forgot Pin Clicked
        public async void HandleForgotPinClicked()
        {
            // The handler is async void, so callers cannot await it or observe its completion.
            PinLoginUserBase selectedUser = Container.Get<IPinLoginManager>().User;
            IPopup popup = Container.Get<IPopup>();

            await popup.ShowSpinner(Strings.Get(Strings.KEYS.T_Retrieving_PinLogin));

            // failed starts as true, so only the success branch can clear it. Any other path falls
            // through to the error message.
            bool failed = true;
            string friendlyMessage = null;
            try
            {
                PinResponse response = await Task.Run(() => Container.Get<ITruckerWebServices>().RetrievePin(selectedUser.UserKey));
                if (response.Succeeded)
                {
                    failed = false;
                    // Both copies get the new PIN so that Validate accepts it immediately and the
                    // saved shared data contains it.
                    selectedUser.UserPin = response.NewPinForUser;
                    this.UserPin = response.NewPinForUser;
                    // If the save fails, the new PIN is still set in memory, but the user is told
                    // it was retrieved and not saved.
                    GeneralResponse localDataResp = await Task.Run(() => Container.Get<LocalDataTrucker>().SaveSharedUserData(nameof(HandleForgotPinClicked)));
                    if (!localDataResp.Succeeded)
                    {
                        failed = true;
                        friendlyMessage = Strings.Get(Strings.KEYS.T_PinRetrievedButNotSaved_PinLogin);
                    }
                }
                else
                {
                    failed = true;
                    // Connectivity failures get a fixed localized text; any other failure shows
                    // the server's own message unchanged.
                    if (response.IsConnectivityFailure)
                    {
                        friendlyMessage = Strings.Get(Strings.KEYS.T_CouldNotContactServer_RegistrationFlow);
                    }
                    else
                    {
                        friendlyMessage = response.Message;
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception sets failed to true, so this message is the one
                // shown.
                failed = true;
                friendlyMessage = Container.Get<IExceptionHandler>().FormatMessage(e, true);
            }

            // The catch keeps exceptions from the web call and save inside the method, so in those
            // cases the spinner is hidden before either message is shown.
            popup.HideSpinnersAndToast();
            if (failed)
            {
                popup.ShowMessage(friendlyMessage);
            }
            else
            {
                popup.ShowMessage(Strings.Get(Strings.KEYS.T_PinDownloadSucceed_PinLogin));
            }
        }

    }
}
