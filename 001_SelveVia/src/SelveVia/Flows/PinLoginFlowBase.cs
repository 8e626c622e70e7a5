using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SelveVia.Debugging;
using SelveVia.DataAccess;
using SelveVia.ErrorHandling;
using SelveVia.Enums;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.Pages;
using SelveVia.Popups;
using SelveVia.Remote;
using SelveVia.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SelveVia.Flows
{
    /// <summary>
    /// Base flow for the modal PIN login screen. Flow state (IsActive, the popup flags, the home
    /// page flags) is static, so it is shared by every instance and subclass.
    /// </summary>
    public abstract class PinLoginFlowBase : FlowBase
    {
        /// <summary>
        /// Set when the user logs in, cleared when they navigate away from the screen. We want
        /// to call CallOnAppearing on the home page when the user logs in, but it has the potential
        /// to be called twice: once from CallOnCreated which occurs whenever the onboarding stream is completed,
        /// and once after we log the user in from the login flow.
        ///
        /// Why is this necessary:
        /// The PushModal call in StartFlow in the OnboardingFlow call to StartFlow all
        /// occur in the same cycle, and we need it to be so early in the cycle that the on the thread is
        /// only there for a moment. So we can't hook into OnAppearing to get the callback we need.
        ///
        /// What we're doing now is calling CallOnAppearing on the home page when the login event fires, *and*
        /// from the event that occurs when the onboarding stream is completed. So this field
        /// is used to assure that it doesn't get called twice.
        /// </summary>
        public static bool HasAlreadyCalledHomePageOnAppearing;

        static bool isPermissionPopupVisible;

        /// <summary>
        /// Whether the pin flow currently active
        /// </summary>
        public static bool IsActive { get; set; }

        /// <summary>
        /// The last time we showed the permission popup and then hid it.
        /// </summary>
        /// <value>The last time permission popup hid.</value>
        public static DateTime LastTimePermissionPopupHid { get; private set; }

        /// <summary>
        /// Setting this to false records LastTimePermissionPopupHid, but only when the popup was
        /// visible before, so repeated false writes keep the first hide time.
        /// </summary>
        public static bool IsPermissionPopupVisible
        {
            get { return isPermissionPopupVisible; }
            set
            {
                if (value == false && value != isPermissionPopupVisible)
                {
                    LastTimePermissionPopupHid = DateTime.UtcNow;
                }
                isPermissionPopupVisible = value;
            }
        }

        /// <summary>
        /// Initialised to an empty delegate so it can be raised without a null check. The
        /// constructor also adds HandleAfterFinished.
        /// </summary>
        public event EventHandler AfterFinished = delegate { };

        public bool LoggedInAsDifferentUser { get; private set; }

        /// <summary>
        /// Whether the homepage was created and then was navigated to.
        /// Used in BG tasks to know if the app is closed or in background.
        /// </summary>
        public static bool HasProceededToHomePage { get; private set; }

		public PinLoginFlowBase() : base(trackFlow: true)
		{
			AfterFinished += HandleAfterFinished;
		}

        /// <summary>
        /// IsActive must be true before the modal is pushed. The login screen is shown when the
        /// device is registered with a company or already has any local user; otherwise
        /// registration opens directly.
        /// </summary>
        public async Task StartFlow(bool loadServerData = true)
        {
            TrackMethod();

            // Must set this true before we push the modal
            IsActive = true;

            // Only show the login page only if we're registered already. Otherwise go straight
            // to registration screen.
            if (Container.Get<IPinLoginManager>().IsRegisteredWithCompany || 
                Container.Get<IPinLoginManager>().GetAllUsers().Count > 0)
            {
                await GoToMultiUserPinLoginScreen(false);
            }
            else
            {
                await GoToRegisterNewUserClick(false);
            }

            // The file check runs before LoadServerDataAsync so the failure report only fires when
            // data was already on disk. A failed load with no prior file is not reported.
            if (loadServerData)
            {
				// First we need to check if ServerData exists CURRENTLY on the system already. We cannot
				// simply check the metadata, because it may have downloaded the server data but failed to
				// persist to the database for some crazy reason.
				string path = Container.Get<IPathManager>().GetLocalServerDataDbPath(Enums.ServerDataType.Assets);
				bool serverDataExists = Container.Get<IFileOperations>().FileExists(path);
				GeneralResponse response = await Container.Get<ILocalDataBase>().LoadServerDataAsync();

				if (serverDataExists)
				{
					// A null response counts as a failure here, and the message is then reported
					// as empty.
					if (response?.Succeeded != true)
					{
						Exception ex = new Exception("Server data failed to load");
						Dictionary<string, string> data = new Dictionary<string, string>{
							{ "Method", nameof(ILocalDataBase) + ".LoadServerDataAsync" },
                            { "Reason", "Attempt to load data failed with message: " + response?.Message },
							{ "Class",  nameof(PinLoginFlowBase) },
							{ "CallingMethod",  nameof(StartFlow) }
						};
						Container.Get<IMetricReporting>().Report(ex, data, MetricReporting.SelveViaSeverity.Warning);
					}
				}

				var mgr = Container.Get<VersionRelatedStartupManagerBase>();
                // The startup action is requested from the server only once, while its state is
                // still Undetermined.
                if(mgr.ActionState == StartupActionState.NotChecked)
                {
                    mgr.ObtainStartupActionFromServer();
                }             
            }
        }

		/// <summary>
		/// The page is pushed before its view model exists. The binding context is set after a
		/// spinner, so the page is briefly shown without data.
		/// </summary>
		async Task GoToMultiUserPinLoginScreen(bool animated) 
		{
            TrackMethod();

            var loginPage = CreateMultiUserPinLoginPage();

            // Handle requests to go to screen that registers new users.
            loginPage.NewUserClick += HandleRegisterNewUserClick;

            // Pin handling:
            loginPage.HandleLoginWithNewUser += () => HandleLogin(isNewUser: true);
            loginPage.HandleLoginWithSameUser += () => HandleLogin(isNewUser: false);
            // DoOnce wraps reauthorization so repeated taps while the confirmation is open do not
            // start several flows.
            loginPage.ReauthorizeClick += async (not, used) => await DoOnce(HandleMultiUserDeviceReauthorization);

            // Push the screen
            await PushPageModalAsync(loginPage, animated);

            var spinner = await Popup.ShowSpinner(null);
            // Do all the viewModel setup / creation 
            var viewModel = await CreateMultiUserPinLoginViewModel();
            loginPage.BindingContext = viewModel;

            //If we have logged in and then reauthorized to the same company again, 
            //then we need to check to make sure that we have this user's info, because
            //SelveVia may have grabbed the users from our own db which had not been updated
            //by RTA and retrieved by us yet.
            var deviceCompanyId = Container.Get<IPinLoginManager>().DeviceCompany?.CompanyId;
            // Any listed user whose CompanyId differs from the device company means the cached
            // list is from before a reauthorization. If DeviceCompany is null, every user with a
            // non-null CompanyId matches.
            var deviceHasReauthorizedToDifferentCompany = viewModel.AlphabetizedUserList != null &&
                  viewModel.AlphabetizedUserList.Any(u => u.CompanyId != deviceCompanyId);

            await Popup.HideSpinner(spinner);
            await SelveViaPageBaseExtensions.ShowSpinnerUntilFinishedSyncing();

            // Users are downloaded again when the cached list is stale, null or empty.
            if (deviceHasReauthorizedToDifferentCompany || //If the user has reauthorized to a different company
                viewModel.AlphabetizedUserList == null ||
                viewModel.AlphabetizedUserList.Count == 0) //Or (the user is downloaded from our server OR we're in offline mode)
            {
                viewModel.TryDownloadUsers(force: false);
            }
        }

        /// <summary>
        /// Runs on a successful PIN entry. isNewUser is stored in LoggedInAsDifferentUser before
        /// EndFlow, so AfterFinished handlers can read it.
        /// </summary>
        async Task HandleLogin(bool isNewUser)
        {
            TrackMethod();
            Logger.WriteLine("Handle pin login succeed");

            //Since we've logged in, there's a chance RTA has sent us new settings, so we check to see if they'll affect our app (popup if yes)
            Container.Get<VersionRelatedStartupManagerBase>().SubmitVersion();

            var user = Container.Get<IPinLoginManager>().User;
            Container.Get<IMetricReporting>().Track(nameof(PinLoginFlowBase), new Dictionary<string, string>{
				{"Method:", nameof(HandleLogin) },
				{"Driver Name:", $"{user?.DriverFirstName} {user?.DriverLastName}" },
				{"Driver User ID:", $"{user?.UserServerId}" },
				{"Driver Company:", $"{user?.CompanyName}" },
				{"Driver Company ID:", $"{user?.CompanyId}" }
			});

            LoggedInAsDifferentUser = isNewUser;

            // Inherited classes may need to ask the user about anything that happened while
            // they were in the login process and perhaps adjust things before closing this screen.
            await EndFlow();
        }

        void HandleAfterFinished(object sender, EventArgs e)
        {
            // Skipped on iOS, and otherwise runs at most once until a registration success resets
            // the flag. The flag is set even when the home page was not on top and OnAppearing was
            // not called.
            if (!HasAlreadyCalledHomePageOnAppearing && 
                Container.Get<IDevice>().OperatingSystem != "iOS")
            {
                // On iOS we don't want to call OnAppearing again because we're animating from the
                // login page to the homepage and we don't want to stop onAppearing from happening during
                // the transition.
                CallOnAppearingIfHomePageIsOnTop();
                HasAlreadyCalledHomePageOnAppearing = true;
            }
        }

        bool CallOnAppearingIfHomePageIsOnTop()
        {
            Logger.WriteLine("In CallOnAppearingIfHomePageIsOnTop");
            // This fails on iOS because we've Showing login, then showing homepage animated, then fire this
            // event because of back button click... at which point the stack checks are not representative of
            // a complete nav stack. This only seems to happen on iOS because
            // we don't animate the transition to the homepage on iOS.
            var navigation = Container.Get<INavigation>();
            var lastItemOnNavStack = navigation.NavigationStack.LastOrDefault();
            // The home page only counts as active once every modal, login and onboarding included,
            // has been dismissed and it is the last page on the navigation stack.
            var homePageIsNextToBePopped = navigation.ModalStack.Count == 0 &&
                lastItemOnNavStack is HomePageBase;
            
            // Important: Call OnPageAppearing() on the homepage. Since the login and onboarding screens are modal
            // the homepage is not considered "active" until after they are dismissed. The OnAppearing()
            // method doesn't seem to be fired consistently enough for this stuff. So we're telling the
            // homepage here: "you've become active." This screen waits for OnAppearing before setting
            // up the listeners.
            if (homePageIsNextToBePopped && lastItemOnNavStack is HomePageBase hp)
            {
                hp.CallOnAppearing();
            }

            // The return value is true only when OnAppearing was actually called on the home page.
            return homePageIsNextToBePopped;
        }

        async Task HandleMultiUserDeviceReauthorization()
        {
            string msg = Strings.Get("T_ReauthorizeConfirmation_PinLogin");
            // Nothing happens unless the user confirms with OK.
            await Container.Get<IPopup>().ShowOkCancelMessage(msg, async () =>
            {
                RegisterNewPinUserFlow reauthFlow = CreateRegisterNewPinUserFlow();

                // While waiting for reauth, pretend we're registering a company for the first time.
                reauthFlow.SelectedRegistrationType = RegisterNewPinUserFlow.RegistrationType.CompanyReauth;
                // Resetting the flag lets the next login call the home page OnAppearing again.
                reauthFlow.AfterRegistrationSuccess += (not, used) => {
                    // Regardless of login, show HomePage OnAppearing() next time it
                    // is called. This acts like a reset for login/onboarding flows,
                    // so the next time OnAppearing() is called on the HomePage it should
                    // run the code that it runs when a new user has been logged in.
                    HasAlreadyCalledHomePageOnAppearing = false;
                };

                // Set our flow to inactive *before* we pop or else couchdb changes that 
                // occur on pop will be ignored.
                IsActive = false;

                // Pop this modal screen, so that the flow can proceed.
                await Container.Get<INavigation>().PopModalAsync();

                // The reauthorization flow starts only after this modal is popped, so the login
                // modal is no longer on the stack.
                await reauthFlow.StartFlow();
            });
        }

        /// <summary>
        /// keepFlowActive lets a subclass end the screen while the flow still counts as active.
        /// Settings are loaded before the pop, so AfterFinished handlers see the user's settings.
        /// </summary>
        protected async Task EndFlow(bool keepFlowActive = false)
        {
            TrackMethod();

            IsActive = keepFlowActive;

            // If the user is not using the pin, then their settings are the shared settings.
            // so make sure the shared settings exist.
            if (!string.IsNullOrEmpty(Container.Get<IPinLoginManager>().UserApiKey))
            {
                // With no user API key, no user-specific settings are loaded here.
                LoadOrCreateUserSpecificSettings(Container.Get<IPinLoginManager>().UserApiKey);
            }


            await Container.Get<INavigation>().PopModalAsync();

            // Inform the people that we're complete.

#pragma warning disable CS0612 // Type or member is obsolete
            AfterFinished(this, EventArgs.Empty);
#pragma warning restore CS0612 // Type or member is obsolete
        }

        /// <summary>
        /// If the load fails, new settings are created. This assumes the load result is never null.
        /// </summary>
        static void LoadOrCreateUserSpecificSettings(string userName)
        {
            var settingsLoadResponse = Container.Get<LocalDataTrucker>().LoadUserSpecificSettings(userName);
            if (settingsLoadResponse.Succeeded == false)
            {
                Container.Get<LocalDataTrucker>().CreateNewUserSpecificSettings();
            }
        }

        /// <summary>
        /// The login flow is restarted only if the device is still registered. The current page is
        /// popped in every case, even after a new login modal is pushed.
        /// </summary>
        protected async Task HandlePoppedBackToLogin()
        {
            Container.Get<IMetricReporting>().TrackMethod(nameof(PinLoginFlowBase), nameof(HandlePoppedBackToLogin));

            IsActive = false;

            IPinLoginManager mgr = Container.Get<IPinLoginManager>();
            if (mgr.IsRegisteredWithCompany || mgr.IsRegisteredAsIndividual)
            {
                await CreatePinLoginFlow().StartFlow();
            }
            var nav = Container.Get<INavigation>();

            await nav.PopAsync(false);
        }

        async Task HandleRegisterNewUserClick()
        {
            TrackMethod();
            await GoToRegisterNewUserClick(shouldEndThisFlow: true);
        }

        /// <summary>
        /// When shouldEndThisFlow is true, the login modal is closed first so the registration flow
        /// is pushed onto a clean stack.
        /// </summary>
        protected async Task GoToRegisterNewUserClick(bool shouldEndThisFlow)
        {
            RegisterNewPinUserFlow registerFlow = CreateRegisterNewPinUserFlow();
            registerFlow.AfterRegistrationSuccess += (not, used) => {
                // Regardless of login, show HomePage OnAppearing() next time it
                // is called. This acts like a reset for login/onboarding flows,
                // so the next time OnAppearing() is called on the HomePage it should
                // run the code that it runs when a new user has been logged in.
                HasAlreadyCalledHomePageOnAppearing = false;
            };

            if (shouldEndThisFlow)
            {
                await EndFlow();
            }
            await registerFlow.StartFlow();

            // Important! This log must set active to true again because Register
            // sub-flow sets active to false when it pops itself.
            IsActive = true;
        }

        protected abstract Task<MultiUserPinLoginViewModelBase> CreateMultiUserPinLoginViewModel();
        protected abstract MultiPinUserLoginPageBase CreateMultiUserPinLoginPage();

        protected abstract RegisterNewPinUserFlow CreateRegisterNewPinUserFlow();
        protected abstract PinLoginFlowBase CreatePinLoginFlow();
    }


    /// <summary>
    /// The trucker login adds a "send unsent" action. Logging in cancels any send that is still
    /// running.
    /// </summary>
    public abstract class PinLoginFlowTrucker : PinLoginFlowBase
    {
        protected MultiUserPinLoginViewModelBase _loginPageViewModel;
        protected CancellationTokenSource cancellationTokenSource;

        protected override MultiPinUserLoginPageBase CreateMultiUserPinLoginPage()
        {
            var loginPage = new MultiPinUserLoginPageTrucker();
            loginPage.HandleSentUnsentClicked += () => HandleSendUnsentButtonClick(_loginPageViewModel);
            // Both login handlers cancel an in-progress send so it does not keep running after the
            // user logs in.
            loginPage.HandleLoginWithNewUser += () => { cancellationTokenSource?.Cancel(); return Task.CompletedTask; };
            loginPage.HandleLoginWithSameUser += () => { cancellationTokenSource?.Cancel(); return Task.CompletedTask; };
            return loginPage;
        }

        async Task HandleSendUnsentButtonClick(MultiUserPinLoginViewModelBase viewModel)
        {
            var truckerSenderMgrBase = Container.Get<TicketSenderBase>() as TicketSenderTrucker;
            // A non-null token source means a send is already running, so further clicks are
            // ignored until it completes.
            if (truckerSenderMgrBase != null && cancellationTokenSource == null && viewModel != null)
            {
                cancellationTokenSource = new CancellationTokenSource();
                var token = cancellationTokenSource.Token;

                var unsentCount = await truckerSenderMgrBase.SendAnyUnsentForAllUsersAndThenReturnCountOfRemainingUnsent<TruckerUserCreatedDataBase>(token);

                // The count of tickets still unsent for all users is shown on the login page after
                // the attempt.
                viewModel.AllUserUnsentItemCount = unsentCount;

                // The null-conditional is needed because a login may have cancelled the source
                // while the send was awaited.
                cancellationTokenSource?.Dispose();
                cancellationTokenSource = null;
            }
        }
    }
}
