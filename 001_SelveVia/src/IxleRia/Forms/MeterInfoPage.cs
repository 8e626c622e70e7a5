/*
 * Collects a meter transaction number and meter readings, then records whether the meter load is
 * accepted or rejected. The layout is built once a MeterInfoViewModel arrives as binding context.
 * When the user may reject, Accept and Reject open yes/no popups, and confirming one sets
 * IsAcceptedTicket. Otherwise Next repeats the decision already stored on the view model. Either
 * confirmation validates, then awaits AfterValidation subscribers, then calls
 * AfterSuccessfulValidation. A failed validation only shows its message.
 */
using System;
using System.Threading.Tasks;
using SelveVia;
using SelveVia.ErrorHandling;
using SelveVia.Forms.Views;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Pages;
using IxleRia.ViewModels;
using IxleRia.Views;
using Xamarin.Forms;

namespace IxleRia.Forms
{
	public class MeterInfoPage : FlowPageBase
	{
		public MeterInfoViewModel ViewModel => BindingContext as MeterInfoViewModel;

		/// <summary>
		/// Invoking this multicast Func&lt;Task&gt; runs every subscriber but awaits only the task
		/// returned by the last one.
		/// </summary>
		public event Func<Task> AfterValidation;

		private MeterView meterView;

		public MeterInfoPage() : base(true, true, true)
		{
			BindingContextChanged += HandleBindingContextChangedInternal;
		}

		private void HandleBindingContextChangedInternal(object sender, EventArgs e)
		{
			// The layout must wait for the view model because it reads CanUserReject and
			// MeterViewModel from it.
			if (ViewModel != null)
			{
				CreateLayout();
			}
		}

		protected void CreateLayout()
		{
			MainStackLayout.Spacing = 5;

			AddAlphaNumericEntry(MainStackLayout, nameof(ViewModel.MeterTransactionNumber));

			meterView = new MeterView();
			// The meter view gets the nested MeterViewModel rather than the page's own view model.
			meterView.BindingContext = ViewModel.MeterViewModel;
			MainStackLayout.Children.Add(meterView);

			if (ViewModel.CanUserReject)
			{
				AddAcceptRejectCancelButtons( 
					async () => await HandleAcceptClicked(),
					async () => await HandleRejectClicked(),
					HandleCancelClicked);
			}
			else
			{
				AddBackNextButtons(
					async () => 
					{ 
						// Next replays whichever decision IsAcceptedTicket already holds, taking
						// the same confirm path as the popups.
						if (ViewModel.IsAcceptedTicket.Value) 
							{ await HandleConfirmAccept(); } 
						else
							{ await HandleConfirmReject(); }

					}, HandleCancelClicked);
			}
		}

		private void AddAlphaNumericEntry(StackLayout stackLayout, string property)
		{
			AddEntry(stackLayout, property, isNumeric: false);
		}

		private void AddNumericEntry(StackLayout stackLayout, string property)
		{
			AddEntry(stackLayout, property, isNumeric: true);
		}

		private void AddEntry(StackLayout stackLayout, string property, bool isNumeric)
		{
			var titleLabel = new StyledLabel()
			{
				HorizontalOptions = LayoutOptions.Center
			};
			// The title binds to the property name plus "Title". For MeterTransactionNumber that
			// is MeterTransactionNumberTitle, and the entry's AutomationId becomes
			// ID_MeterTransactionNumber.
			titleLabel.SetBinding(Label.TextProperty, property + "Title");

			stackLayout.Children.Add(titleLabel);

			var entry = new ExtendedEntry()
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Keyboard = isNumeric ? Keyboard.Numeric : Keyboard.Default,
				AutomationId = "ID_" + property
			};
			entry.SetTextAndErrorBinding(property);
			stackLayout.Children.Add(entry);
		}

		#region Event Handlers

		private async Task HandleRejectClicked()
		{
			var message = Strings.Get(ResourceKeys.T_RejectMeterLoad_AcceptRejectPopup);
			await Container.Get<IPopup>().ShowYesNoMessage(
				message: message,
				yesClicked: HandleConfirmReject);
		}

		private async Task HandleAcceptClicked()
		{
			var message = Strings.Get(ResourceKeys.T_MeterGoodToHaul_AcceptRejectPopup);
			await Container.Get<IPopup>().ShowYesNoMessage(
				message: message,
				yesClicked: HandleConfirmAccept,
				noClicked: async () => await HandleRejectClicked());
		}

		private async Task HandleConfirmAccept()
		{
			// The decision is stored before Validate so that validation sees it.
			ViewModel.IsAcceptedTicket = true;

			var validationResponse = ViewModel.Validate();
			if (validationResponse.Succeeded)
			{
				if (AfterValidation != null)
				{
					await AfterValidation.Invoke();
				}
				ViewModel?.AfterSuccessfulValidation();
			}
			else
			{
				// On failure nothing advances, and the page stays open for correction.
				await Container.Get<IPopup>().ShowMessage(validationResponse.Message);
			}
		}

		private async Task HandleConfirmReject()
		{
			ViewModel.IsAcceptedTicket = false;

			var validationResponse = ViewModel.Validate();
			if (validationResponse.Succeeded)
			{
				if (AfterValidation != null)
				{
					await AfterValidation.Invoke();
				}
				ViewModel?.AfterSuccessfulValidation();
			}
			else
			{
				await Container.Get<IPopup>().ShowMessage(validationResponse.Message);
			}
		}

		private async Task HandleCancelClicked()
		{
			var navigation = Container.Get<INavigation>();
			await navigation.PopAsync();
		}

		#endregion

	}
}
