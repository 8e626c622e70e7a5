/*
 * Builds a PIN-user registration form once a RegisterPinUserViewModelBase is set as binding
 * context. Each field is a label plus entry row bound two-way to the view model, followed by
 * submit/cancel buttons and a connection test button. Submitting runs a chain: the DTO goes to the
 * server, the returned user is updated or added locally depending on whether its API key is
 * already on the device, then the user logs in with the new PIN and the app version is submitted.
 * Each step runs only if the previous one succeeded. Failures appear as a popup message, and
 * success raises SubmitClicked.
 */
using System;
using System.Threading.Tasks;
using SelveVia.ErrorHandling;
using SelveVia.Forms.Views;
using SelveVia.Interfaces;
using Xamarin.Forms;
using SelveVia.Managers;
using SelveVia.Popups;
using SelveVia.Dto;
using SelveVia.Models;
using SelveVia.DataAccess;
using SelveVia.Pages;
using SelveVia.ViewModels;
using SelveVia.Content;

namespace SelveVia.Forms
{
    public class RegisterIndividualPage : FlowScrollingPageBase
    {
        /// <summary>
        /// Automation ids given to each entry, so the fields can be found by id.
        /// </summary>
        public class Ids : FlowPageBase.Ids
        {
            public const string EmailEntry = "EmailEntry";
            public const string FirstNameEntry = "FirstNameEntry";
            public const string LastNameEntry = "LastNameEntry";
            public const string PhoneNumberEntry = "PhoneNumberEntry";
            public const string PinEntry = "PinEntry";
            public const string ConfirmPinEntry = "ConfirmPinEntry";
            public const string AuthCodeEntry = "AuthCodeEntry";
        }

        public event EventHandler SubmitClicked;

        public RegisterPinUserViewModelBase ViewModel
        {
            get { return BindingContext as RegisterPinUserViewModelBase; }
            set { BindingContext = value; }
        }

        /// <summary>
        /// The layout is built on BindingContextChanged rather than in the constructor, because
        /// every row binds to the view model.
        /// </summary>
        public RegisterIndividualPage() : base(true)
        {
            this.BindingContextChanged += (c, d) => this.CreateLayout();
        }

        protected void CreateLayout()
        {
            // Nothing is built while the context is not a RegisterPinUserViewModelBase.
            if (ViewModel == null)
                return;

            this.AddGap(10);
            this.CreateEmailUi();
            this.CreateFirstNameLastNameUi();
            this.CreatePhoneNumberUi();
            this.AddGap(5);
            this.CreatePinUi();
            this.CreateAuthCodeUi();
            this.AddGap(10);
            // HandleNextClicked becomes the submit action, with Submit and Cancel as the button
            // texts.
            AddBackNextButtons(this.HandleNextClicked, null, Strings.Get(Strings.T.T_Submit), Strings.Get(Strings.T.T_Cancel), null);
            AddSpacingBox();
            AddConnectionTestButton();
        }

        /// <summary>
        /// The spinner is hidden before any error message is shown. SubmitClicked fires only when
        /// the whole registration chain succeeded.
        /// </summary>
        async Task HandleNextClicked()
        {
            var popup = Container.Get<IPopup>();
            var spinner = await popup.ShowSpinner(Strings.Get(Strings.T.T_RegisteringSpinner_RegistrationFlow));
            var response = await PerformRegistrationAsync(popup);
            await popup.HideSpinner(spinner);

            if (!response.Succeeded)
            {
                await popup.ShowMessage(response.Message);
            }
            else
            {
                SubmitClicked?.Invoke(this, null);
            }
        }

        /// <summary>
        /// The spinner text counts the two server-and-save stages as (1/2) and (2/2). Any exception
        /// becomes a failed response carrying the full exception text, and is reported as critical.
        /// </summary>
        private async Task<GeneralResponse> PerformRegistrationAsync(IPopup popupProgress)
        {
            var response = GeneralResponse.SuccessfulResponse;
            try
            {
                // Call server and save if successful
                await popupProgress.UpdateSpinner(Strings.Get(Strings.T.T_ProcessingPopup_RegistrationFlow) + " (1/2)...");
                var registerServerResponse = await SubmitRegisterDto(ViewModel.ToDTO());
                if (!registerServerResponse.Succeeded)
                {
                    response = registerServerResponse;
                }
                else
                {
                    // If success, save info
                    response = await SaveRegistration(registerServerResponse.RegisterResponseValues, popupProgress);
                }

                // If save successful, log in
                if (response.Succeeded)
                {
                    // Login uses the API key returned by the server together with the PIN typed on
                    // this page.
                    response = PerformLoginAfterRegistration(registerServerResponse.RegisterResponseValues);
                }
            }
            catch (Exception ex)
            {
                response.Succeeded = false;
                response.Message = ex.ToString();
                Container.Get<Interfaces.IMetricReporting>().Report(ex, MetricReporting.SelveViaSeverity.Critical);
            }
            return response;
        }

        #region Create layout

        void CreatePhoneNumberUi()
        {
            this.AddRow(Strings.Get(Strings.T.T_PhoneNumber_RegistrationFlow)
                , nameof(RegisterPinUserViewModelBase.PhoneNumber)
                , Ids.PhoneNumberEntry
                , Keyboard.Numeric
                , false
                , false);
        }

        /// <summary>
        /// Places the label and the entry in a two-column grid with a 1:2 star ratio, so on a
        /// 300-unit width the label gets 100 and the entry 200. A missing automation id defaults to
        /// "ID_" followed by the label text. The keyboard is replaced only when one is given.
        /// </summary>
        void AddRow(string labelText, string valueBinding, string automationId = null, Keyboard keyboard = null, bool isPassword = false, bool capitalizeWords = false)
        {
            var label = new StyledLabel()
            {
                Text = labelText,
                VerticalOptions = LayoutOptions.Center
            };
            if (automationId == null) automationId = $"ID_{labelText}";
            var entry = new ExtendedEntry()
            {
                AutomationId = automationId,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsPassword = isPassword,
                VerticalOptions = LayoutOptions.Center,
                CapitalizeWords = capitalizeWords
            };
            if (keyboard != null)
            {
                entry.Keyboard = keyboard;
            }

            // Binds the entry two-way to the view-model property named by valueBinding.
            entry.SetTextAndErrorBinding(valueBinding, BindingMode.TwoWay);

            Grid grid = new Grid()
            {
                ColumnDefinitions = new ColumnDefinitionCollection() {
                                new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) },
                                new ColumnDefinition() { Width = new GridLength(2, GridUnitType.Star) }
                            }
            };

            grid.Children.Add(
                label,
                0, 0);
            grid.Children.Add(
                entry,
                1, 0);

            this.MainStackLayout.Children.Add(grid);
        }

        void CreateAuthCodeUi()
        {
            this.AddRow(Strings.Get(Strings.T.T_AuthCode_RegistrationFlow)
                , nameof(RegisterPinUserViewModelBase.AuthCode)
                , Ids.AuthCodeEntry
                , Keyboard.Numeric
                , false
                , false
                );
        }

        void CreatePinUi()
        {
            // A centered hint about PIN length sits above the two masked PIN rows.
            var pinLengthLabel = new StyledLabel() { Text = Strings.Get(Strings.T.T_PinLengthMessage_RegistrationFlow), HorizontalTextAlignment = TextAlignment.Center };
            this.MainStackLayout.Children.Add(pinLengthLabel);

            this.AddRow(Strings.Get(Strings.T.T_Pin_RegistrationFlow)
                , nameof(RegisterPinUserViewModelBase.Pin)
                , Ids.PinEntry
                , Keyboard.Numeric
                , true
                , false
                );
            this.AddRow(Strings.Get(Strings.T.T_ConfirmPin_RegistrationFlow)
                , nameof(RegisterPinUserViewModelBase.ConfirmPin)
                , Ids.ConfirmPinEntry
                , Keyboard.Numeric
                , true
                , false
                );
        }

        void CreateFirstNameLastNameUi()
        {
            // Word capitalization is enabled only for the name rows.
            this.AddRow(Strings.Get(Strings.T.T_FirstName_RegistrationFlow)
                , nameof(RegisterPinUserViewModelBase.FirstName)
                , Ids.FirstNameEntry
                , null
                , false
                , true
                );
            this.AddRow(Strings.Get(Strings.T.T_LastName_RegistrationFlow)
                , nameof(RegisterPinUserViewModelBase.LastName)
                , Ids.LastNameEntry
                , null
                , false
                , true
                );
        }

        void CreateEmailUi()
        {
            this.AddRow(Strings.Get(Strings.T.T_Email_RegistrationFlow)
                , nameof(RegisterPinUserViewModelBase.EMail)
                , Ids.EmailEntry
                , Keyboard.Email
                , false
                , false
                );
        }

        void AddSpacingBox()
        {
            // The box expands to fill the remaining vertical space, so the connection test button
            // added next sits below it.
            BoxView box = new BoxView()
            {
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            this.MainStackLayout.Children.Add(box);
        }
        void AddConnectionTestButton()
        {
            var button = new Forms.Views.ImageButton()
            {
                HorizontalOptions = LayoutOptions.Start,
                ImageSource = Container.Get<ContentManager>().LoadGlobal("icon_connectiontest.png"),
                WidthRequest = 48,
                HeightRequest = 48
            };
            button.Clicked += HandleConnectionTestButton;
            this.MainStackLayout.Children.Add(button);
        }
        /// <summary>
        /// The handler is async void, so every exception is caught here and tracked rather than
        /// allowed to escape. The spinners are hidden on both paths.
        /// </summary>
        private async void HandleConnectionTestButton(object sender, EventArgs args)
        {
            var popup = Container.Get<IPopup>();
            var spinner = await popup.ShowSpinner(Strings.Get(Strings.T.T_TestingConnection_Popup));
            try
            {
                var results = await Container.Get<IConnectionTesting>().TestConnection();
                // Spinners are hidden before the results are shown; on an exception the catch hides them.
                await popup.HideSpinnersAndToast();
                await popup.ShowMessage(results);
            }
            catch(Exception ex)
            {
                Container.Get<IMetricReporting>().Track(nameof(HandleConnectionTestButton), ex.GetType().ToString(), ex.Message);
                await popup.HideSpinnersAndToast();
            }
        }

        #endregion

        #region handle next

        /// <summary>
        /// Rewrites failure messages: connectivity failures get the common no-connectivity text,
        /// while other failures wrap the server's message in the invalid-auth-code text.
        /// </summary>
        private static async Task<RegisterResponse> SubmitRegisterDto(RegisterDTO dto)
        {
            var responseFromServer = await Container.Get<ITruckerWebServices>().RegisterIndividualAsync(dto);
            if (!responseFromServer.Succeeded)
            {
                if (responseFromServer.IsConnectivityFailure)
                {
                    responseFromServer.Message = Strings.Get(Strings.T.T_NoConnectivity_Common);
                }
                else
                {
                    responseFromServer.Message = Strings.Format(Strings.T.T_AuthCodeInvalidFromServer_RegistrationFlow, responseFromServer.Message);
                }
            }

            return responseFromServer;
        }

        /// <summary>
        /// Checking the API key against users already on the device chooses between update and add,
        /// so registering again on the same device updates that user.
        /// </summary>
        private async Task<GeneralResponse> SaveRegistration(RegisterUserResponseDto responseDto, IPopup progress)
        {
            var response = GeneralResponse.UnsuccessfulResponse;
            await progress.UpdateSpinner(Strings.Get(Strings.T.T_ProcessingPopup_RegistrationFlow) + " (2/2)...");

            if (Container.Get<LocalDataTrucker>().GetIfUserExistsOnDeviceByUserKey(responseDto.ApiKey))
            {
                response = await UpdateExistingUserLocally(responseDto);
            }
            else
            {
                response = await AddNewUserLocally(responseDto);
            }

            return response;
        }

        private async Task<GeneralResponse> AddNewUserLocally(RegisterUserResponseDto responseDto)
        {
            var user = ViewModel.ToUser(responseDto);

            var response = await Container.Get<IPinLoginManager>().AddNewUser(user);

            return response;
        }

        private async Task<GeneralResponse> UpdateExistingUserLocally(RegisterUserResponseDto responseDto)
        {
            var user = ViewModel.ToUser(responseDto);
            var response = await Container.Get<IPinLoginManager>().UpdateExistingUser(user);
            return response;
        }

        /// <summary>
        /// On a failed login the manager's message is replaced with a localized could-not-login
        /// text. The app version is submitted only after a successful login.
        /// </summary>
        GeneralResponse PerformLoginAfterRegistration(RegisterUserResponseDto responseDto)
        {
            var response = GeneralResponse.UnsuccessfulResponse;
            response = Container.Get<IPinLoginManager>().Login(responseDto.ApiKey, ViewModel.Pin, true);

            if (response.Succeeded)
            {
                SubmitAppVersion();
            }
            else
            {
                response.Succeeded = false;
                response.Message = Strings.Get(Strings.T.T_CouldNotLogin_RegistrationFlow);
            }

            return response;
        }

        void SubmitAppVersion()
        {
            Container.Get<Managers.VersionRelatedStartupManagerBase>().SubmitVersion();
        }

        #endregion
    }
}
