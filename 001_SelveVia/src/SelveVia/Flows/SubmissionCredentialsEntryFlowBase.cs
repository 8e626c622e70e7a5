/*
 * Asks the user to confirm a submission with their credentials, worded as attaching an electronic
 * signature. StartFlow shows a username and password page when a password login manager is
 * registered with an empty PIN. Otherwise it shows a PIN page, including when no such manager is
 * registered. Either page reports success through SuccessfulCredentialsEntered, which the caller
 * must set, and TicketType must be set before starting on both paths.
 */
using SelveVia.ErrorHandling;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Pages;
using SelveVia.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SelveVia.Flows {
	public class SubmissionCredentialsEntryFlowBase : FlowBase {
		public SubmissionCredentialsEntryFlowBase() : base(trackFlow: true) { }
		public string TicketType { get; set; }
		public string PageTitle { get; set; }
		/// <summary>
		/// Called by whichever page accepts the credentials; its task is returned to that page's
		/// success handler.
		/// </summary>
		public Func<Task> SuccessfulCredentialsEntered;

		public async Task StartFlow() {
			if(Container.Has<IPasswordLoginManager>() && string.IsNullOrEmpty(Container.Get<IPasswordLoginManager>().PIN)) {
				await DoOnce(function: GoToUsernamePasswordPage);
			} else {
				await DoOnce(function: GoToPinPage);
			}
		}

		async Task GoToUsernamePasswordPage() {
			if(string.IsNullOrEmpty(TicketType)) {
				throw new InvalidOperationException("The TicketType property must be set before starting the flow");
			}
			var viewModel = new LoginViewModel();
			viewModel.ShouldShowRememberMeUi = false;
			viewModel.LoginBehavior = LoginBehavior.CompareToLoggedInUsernamePass;
			viewModel.LoginButtonText = "Submit";
			viewModel.MessageText = $"By entering my email and password I acknowledge that I am attaching my Electronic signature to this {TicketType.ToLower()} certifying all entered data is correct.";

			viewModel.ShouldCheckServer = false;

			var page = new PasswordLoginPage();
			page.SuccessfulLogin += () => {
				return SuccessfulCredentialsEntered();
			};

			page.Title = "Submit " + TicketType;
			page.ViewModel = viewModel;
			await PushPageAsync(page);
		}

		async Task GoToPinPage() {
			var viewModel = new PinLoginViewModel();

			// TicketType is lower-cased into the message, so it must be non-null on the PIN path
			// too, though only the password path checks it.
			viewModel.Message = Strings.Format("T_ByEnteringPin_Submission",TicketType.ToLower());
			if(Container.Has<IPasswordLoginManager>()) {
				viewModel.Username = Container.Get<IPasswordLoginManager>().Username;
			}
			viewModel.LoginBehavior = LoginBehavior.CompareToLoggedInUsernamePass;

			viewModel.IsForgotPinButtonVisible = false;
			viewModel.ForgotPinClicked = HandleForgotPinClicked;

			var page = new PinPage();
			page.SuccessfulPinEntered += () => {
				return SuccessfulCredentialsEntered();
			};

			page.ViewModel = viewModel;
			page.CreateLayout(isNumberPadVisible: true);

			// The PIN page keeps its default title unless PageTitle is non-empty, while the
			// password page's title is always built from TicketType.
			if(!String.IsNullOrEmpty(this.PageTitle)) {
				page.Title = this.PageTitle;
			}

			await PushPageAsync(page);
		}

		/// <summary>
		/// Pops the PIN page without animation before pushing the password page, so the password
		/// page replaces it rather than stacking on it.
		/// </summary>
		async void HandleForgotPinClicked() {
			await Container.Get<INavigation>().PopAsync(animated: false);
			await GoToUsernamePasswordPage();

		}
	}
}
