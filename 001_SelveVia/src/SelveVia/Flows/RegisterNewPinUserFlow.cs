/*
 * Runs the registration that signs a device up for PIN login, either as an individual or for a
 * company. StartFlow picks the registration type and shows the choice page only when the device
 * has no registration yet. It then walks through the electronic signature, smartphone use and EULA
 * pages in order, each Accept opening the next. SelectedRegistrationType then picks the individual
 * page or the company code page; the company path sends the code to the server, stores the
 * returned company locally and ends in HandleRegistrationSuccess. Subclasses supply the individual
 * view model, the debug page and the login flow started afterwards.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SelveVia.DataAccess;
using SelveVia.ErrorHandling;
using SelveVia.Forms;
using SelveVia.ViewModels;
using Microsoft.AppCenter.Analytics;
using SelveVia.Managers;
using Xamarin.Forms;
using SelveVia.Interfaces;
using SelveVia.MetricReporting;
using SelveVia.Models;
using SelveVia.Pages;
using SelveVia.Dto;
using Newtonsoft.Json;

namespace SelveVia.Flows {
	public abstract class RegisterNewPinUserFlow : FlowBase {
		public enum RegistrationType {
			Individual,
			Company,
			CompanyReauth
		}

		/// <summary>
		/// Supplied by the caller and run when the electronic signature terms are declined; the
		/// later Decline buttons pop one page instead.
		/// </summary>
		private readonly Func<Task> overrideBackButtonClicked;
		/// <summary>
		/// Recomputed on each read: the localised registration title, a space, then the app name
		/// given to the constructor.
		/// </summary>
		private string pageTitle {
			get => Strings.Get(key: "T_RegisterTitle_RegistrationFlow") + " " + AppName;
		}

		/// <summary>
		/// Raised from HandleRegistrationSuccess, after the notification tags refresh and before
		/// the stack is popped to root.
		/// </summary>
		public event EventHandler AfterRegistrationSuccess;

		public RegistrationType SelectedRegistrationType { get; set; }
		string AppName;

		public RegisterNewPinUserFlow(Func<Task> overrideBackButtonClicked,string appName) : base(trackFlow: true) {
			AppName = appName;
			this.overrideBackButtonClicked = overrideBackButtonClicked;
		}

		public async Task StartFlow() {
			await DecideRegisterChoicePage();
		}

		/// <summary>
		/// CompanyReauth is checked first, so a re-authorising company skips the choice page.
		/// Otherwise any existing company or individual registration forces Individual and also
		/// skips it, and only a device with neither sees the choice page.
		/// </summary>
		async Task DecideRegisterChoicePage() {
			var pinLoginManager = Container.Get<IPinLoginManager>();

			if(this.SelectedRegistrationType == RegistrationType.CompanyReauth) {
				await ProceedAfterRegisterChoicePage();
			}
			else if(pinLoginManager.IsRegisteredWithCompany || pinLoginManager.IsRegisteredAsIndividual) {
				this.SelectedRegistrationType = RegistrationType.Individual;
				await ProceedAfterRegisterChoicePage();
			} else {
				await GoToRegisterChoicePage();
			}
		}

		async Task GoToRegisterChoicePage() {
			TrackMethod("GoToRegisterChoicePage");
			var viewModel = new RegisterChoicePageViewModel();

			var page = CreateRegisterChoicePage();

			// Ten taps on the version label open a debug password page modally; a correct password
			// hands off to the subclass's GoToDebugPage.
			page.VersionLabelClicked10Times += HandleVersionLabelClicked10Times;

			page.Title = pageTitle;
			page.BindingContext = viewModel;
			// Both choices record the type before moving on, because DecideOnRegistrationType
			// reads it only after the EULA is accepted.
			page.GoToCompanyRegistrationPage = async () => {
				this.SelectedRegistrationType = RegistrationType.Company;
				await ProceedAfterRegisterChoicePage();
			};
			page.GoToIndividualRegistrationPage = async () => {
				this.SelectedRegistrationType = RegistrationType.Individual;
				await ProceedAfterRegisterChoicePage();
			};

			await PushPageAsync(page);
		}

		async void HandleVersionLabelClicked10Times(object sender, EventArgs e) {
			var page = new DebugPasswordPageBase();
			page.Title = Strings.Get("T_EnterDebugPassword");

			page.CorrectPasswordEntered = async () => {
				await GoToDebugPage(page);
			};
			await PushPageModalAsync(page);
		}

		protected abstract Task GoToDebugPage(Page passwordPage);

		RegisterChoicePageBase CreateRegisterChoicePage() {
			var page = new RegisterChoicePageBase();
			NavigationPage.SetHasBackButton(page, false);
			return page;
		}

		protected abstract RegisterPinUserViewModelBase CreateRegisterPinUserViewModel();

		async Task ProceedAfterRegisterChoicePage() {
			await DecideOnElectronicSignaturePage();
		}

		/// <summary>
		/// The signature terms page is always shown; no condition skips it.
		/// </summary>
		async Task DecideOnElectronicSignaturePage() {
			await ShowElectronicSignature();
		}

		async Task ShowElectronicSignature() {
			var viewModel = new GeneralTextViewModel();
			viewModel.Header = Strings.Get(key: "T_UseOfElectronicSigTitle_RegistrationFlow"); ;
			viewModel.Messages.Add(item: FullPageMessageManagerBase.ElectronicSignatureString);
			viewModel.CancelButtonText = Strings.Get("T_Decline");
			viewModel.AcceptButtonText = Strings.Get("T_Accept");
			// Declining the first terms page runs the caller's override rather than a pop.
			viewModel.CancelClick = async () => {
				await overrideBackButtonClicked();
			};
			viewModel.AcceptClick = ProceedAfterElectronicSignature;
			var page = new GeneralTextPage();
			page.Title = pageTitle;
			page.ViewModel = viewModel;
			NavigationPage.SetHasBackButton(page,false);
			await PushPageAsync(page);
		}

		void ProceedAfterElectronicSignature() {
			DecideOnUseOfSmartPhone();
		}

		void DecideOnUseOfSmartPhone() {
			DoOnce(function: ShowUseOfSmartPhone, caller: "DecideOnUseOfSmartPhone");
		}

		async Task ShowUseOfSmartPhone() {
			var viewModel = new GeneralTextViewModel();
			viewModel.Header = Strings.Get(key: "T_UseOfSmartPhoneTitle_RegistrationFlow");
			viewModel.Messages.Add(item: FullPageMessageManagerBase.UseOfSmartPhoneString);
			viewModel.CancelButtonText = Strings.Get("T_Decline");
			viewModel.AcceptButtonText = Strings.Get("T_Accept");
			// Declining pops only this page, leaving the signature terms page on top again.
			viewModel.CancelClick = () => {
				Container.Get<INavigation>().PopAsync();
			};
			viewModel.AcceptClick = () => {
				ProceedAfterUseOfSmartPhone();
			};
			var page = new GeneralTextPage();
			page.Title = pageTitle;
			page.ViewModel = viewModel;
			NavigationPage.SetHasBackButton(page, false);
			await PushPageAsync(page);
		}

		void ProceedAfterUseOfSmartPhone() {
			DecideOnEula();
		}

		void DecideOnEula() {
			DoOnce(function: ShowEULA, caller: "DecideOnEula");
		}

		async Task ShowEULA() {
			var viewModel = new GeneralTextViewModel();
			viewModel.Header = Strings.Get(key: "T_EulaTitle_RegistrationFlow");
			viewModel.Messages.AddRange(collection: FullPageMessageManagerBase.EulaMessages);
			viewModel.CancelButtonText = Strings.Get("T_Decline");
			viewModel.AcceptButtonText = Strings.Get("T_Accept"); ;
			// Same as the smartphone page: Decline pops back one page.
			viewModel.CancelClick = () => {
				Container.Get<INavigation>().PopAsync();
			};
			viewModel.AcceptClick = async () => {
				await DoOnce(function: ProceedAfterEula, caller: "ShowEULA");
			};
			var page = new GeneralTextPage();
			page.Title = pageTitle;
			page.ViewModel = viewModel;
			NavigationPage.SetHasBackButton(page, false);
			await PushPageAsync(page);
		}

		async Task ProceedAfterEula() {
			await DecideOnRegistrationType();
		}

		/// <summary>
		/// Individual opens the PIN user page. Company and CompanyReauth both open the company code
		/// page, CompanyReauth through the final else.
		/// </summary>
		async Task DecideOnRegistrationType() {
			if(SelectedRegistrationType == RegistrationType.Individual) {
				await DoOnce(function: ShowIndividualRegistration, caller: "DecideOnRegistrationType");
			} else if(SelectedRegistrationType == RegistrationType.Company) {
				await DoOnce(function: GoToMultiUserRegistration, caller: "DecideOnRegistrationType");
			} else {
				await DoOnce(function: GoToMultiUserRegistration, caller: "DecideOnRegistrationType");
			}
		}

		async Task ShowIndividualRegistration() {
			TrackMethod("ShowIndividualRegistration");
			var viewModel = CreateRegisterPinUserViewModel();
			var page = new RegisterIndividualPage();
			page.Title = pageTitle;
			page.ViewModel = viewModel;

			// Submitting the individual page goes straight to success handling; this flow sends no
			// server request for individuals.
			page.SubmitClicked += async (notused, used) => {
				await DoOnce(function: HandleRegistrationSuccess, caller: "ShowIndividualRegistration");
			};

			NavigationPage.SetHasBackButton(page, false);
			await PushPageAsync(page);
		}

		async Task GoToMultiUserRegistration() {
			TrackMethod("GoToMultiUserRegistration");
			var viewModel = new RegisterCompanyViewModel();
			var page = new RegisterCompanyPage();
			page.Title = pageTitle;

			// The view model captured here is the one bound below, so the code and device name
			// typed on the page are what PerformRegistration sends.
			page.NextClicked += async (notused, used) => {
				await DoOnce(function: PerformRegistration, value: viewModel, caller: "GoToMultiUserRegistration");
			};

			page.BindingContext = viewModel;
			NavigationPage.SetHasBackButton(page, false);
			await PushPageAsync(page);
		}

		async Task PerformRegistration(RegisterCompanyViewModel viewModel) {
			var popup = Container.Get<IPopup>();
			await popup.ShowSpinner(message: Strings.Get("T_RegisteringSpinner_RegistrationFlow"));
			// Progress<T> raises ProgressChanged on the context captured at construction, so each
			// message reported during the request replaces the spinner text.
			var progress = new Progress<SyncProgressUpdate>();
			progress.ProgressChanged += (progressSender, e) => {
				popup.UpdateSpinner(e.Message);
			};
			await RegisterForCompanyAsync(progress, viewModel);
		}

		/// <summary>
		/// failed starts true so an exception from the request falls through to the message branch.
		/// friendlyMessage then carries the exception's message.
		/// </summary>
		async Task RegisterForCompanyAsync(IProgress<SyncProgressUpdate> progress, RegisterCompanyViewModel viewModel) {
			var popup = Container.Get<IPopup>();

			bool failed = true;
			string friendlyMessage = null;

			try {
				var response = await PerformWebRegistrationRequestAsync(progress, viewModel);
				// On a failed response, failed stays true and its Message is shown;
				// PerformWebRegistrationRequestAsync has already replaced that message with a
				// localised explanation.
				if(!response.Succeeded) {
					failed = true;
					friendlyMessage = response.Message;
				} else {
					failed = false;
				}
			} catch(Exception ex) {
				friendlyMessage = ex.Message;
			} finally {
				// Hiding the spinner in finally clears it before the error message or the success
				// navigation, even when the request throws.
				await popup.HideSpinnersAndToast();
			}
			if(failed) {
				popup.ShowMessage(friendlyMessage);
			} else {
				await HandleRegistrationSuccess();
			}
		}

		/// <summary>
		/// Reports progress, posts the company code and device name, and on success returns the
		/// result of saving the company locally instead of the server result. Failure messages are
		/// overwritten: a connectivity failure says the server could not be contacted, and any
		/// other failure says the auth code is invalid. Example: the server accepts but the local
		/// save fails, so the local result and its message reach the user.
		/// </summary>
		async Task<GeneralResponse> PerformWebRegistrationRequestAsync(IProgress<SyncProgressUpdate> progress,RegisterCompanyViewModel viewModel) {

			progress?.Report(new SyncProgressUpdate {
				Message = Strings.Get("T_ContactingServerSpinner_RegistrationFlow")
			});

			RegisterMultiDTO requestDTO = ToDTO(viewModel);
			var webService = Container.Get<ITruckerWebServices>();
			var webServiceResult = await webService.RegisterMultiUserAsync(requestDTO);
			GeneralResponse result = webServiceResult;

			if(webServiceResult.Succeeded) {
				progress?.Report(new SyncProgressUpdate {
					Message = Strings.Get("T_SavingRegistrationSpinner_RegistrationFlow")
				});
				result = await AddNewCompanyLocally(webServiceResult.RegisterResponseValues,viewModel.DeviceName);
			} else if(webServiceResult.IsConnectivityFailure) {
				result.Message = Strings.Get("T_CouldNotContactServer_RegistrationFlow");
			} else {
				result.Message = Strings.Get("T_InvalidAuthCode_RegistrationFlow");
			}
			return result;
		}

		RegisterMultiDTO ToDTO(RegisterCompanyViewModel viewModel) {
			var dto = new RegisterMultiDTO {
				AuthCode = viewModel.CompanyCode,
				DeviceName = viewModel.DeviceName
			};
			return dto;
		}

		/// <summary>
		/// Stores the company built from the server response and the entered device name. Only when
		/// storing succeeds are the last user list sync time cleared and the hub tags refreshed; a
		/// failed result is returned unchanged.
		/// </summary>
		async Task<GeneralResponse> AddNewCompanyLocally(ResponseMultiDTO dto,string deviceName) {
			var company = GetDeviceCompanyFrom(dto,deviceName);
			var pinDb = Container.Get<IPinLoginManager>();
			var result = await pinDb.AddCompanyLocally(company);

			if(result.Succeeded) {
				var truckerDb = Container.Get<LocalDataTrucker>();
				//if it succeeded we want to sync to get all needed items.
				truckerDb.ClearLastCompanyUserListSyncUtc();
				//call refresh on db change.
				IAzureNotificationHub hub = Container.TryGet<IAzureNotificationHub>();
				if(hub != null) {
					await hub.RefreshDeviceSubscriptionTags(false);
				}
			}
			return result;
		}

		DeviceCompany GetDeviceCompanyFrom(ResponseMultiDTO dto,string deviceName) {
			return new DeviceCompany {
				CompanyDeviceId = dto.CompanyDeviceId,
				AccessKey = dto.AccessKey,
				CompanyName = dto.CompanyName,
				CompanyId = dto.CompanyId,
				DeviceName = deviceName
			};
		}

		/// <summary>
		/// Marks the PIN login flow inactive, refreshes tags when a hub is registered, raises
		/// AfterRegistrationSuccess and pops to root without animation. Company and CompanyReauth
		/// registrations then start a login flow that loads server data; individual ones stop at
		/// the root page.
		/// </summary>
		async Task HandleRegistrationSuccess() {
			PinLoginFlowBase.IsActive = false;
			if(Container.Has<IAzureNotificationHub>()) {
				await Container.Get<IAzureNotificationHub>().RefreshDeviceSubscriptionTags(forceRefresh: false);
			}
			AfterRegistrationSuccess?.Invoke(this, EventArgs.Empty);
			await Container.Get<INavigation>().PopToRootAsync(animated: false);
			if(SelectedRegistrationType == RegistrationType.Company || SelectedRegistrationType == RegistrationType.CompanyReauth) {
				//Successful registration should log you in
				PinLoginFlowBase.HasAlreadyCalledHomePageOnAppearing = true;
				await CreateLoginFlow().StartFlow(loadServerData: true);
			}
		}

		protected abstract PinLoginFlowBase CreateLoginFlow();
	}
}
