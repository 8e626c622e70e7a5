/*
 * Asks whether the user agrees with the destination and shows the destination description,
 * facility operator and account-of values bound from the view model. It then offers Agree and
 * Disagree buttons. These forward to the public AgreeClicked and DisagreeClicked delegates, which
 * the owner assigns. A button whose delegate is unassigned does nothing.
 */
using System;
using System.Threading.Tasks;
using SelveVia.Forms.Views;
using SelveVia.Managers;
using SelveVia.Pages;
using SelveVia.Views;
using IxleRia.ViewModels;
using Xamarin.Forms;

namespace IxleRia.Pages
{
	public class IxleRiaDestinationAgreeDisagreePage : FlowGridPageBase
	{
		private IxleRiaDestinationAgreeDisagreeViewModel ViewModel => BindingContext as IxleRiaDestinationAgreeDisagreeViewModel;

		public Func<Task> AgreeClicked;
		public Func<Task> DisagreeClicked;

		public IxleRiaDestinationAgreeDisagreePage() : base(true, true)
		{

		}

		/// <summary>
		/// Builds a question, a read-only summary of the ixleria's destination, and
		/// agree/disagree buttons labelled from resources.
		/// </summary>
		protected override void CreateLayout(bool shouldScroll)
		{
			// The base layout runs before any child is added to MainStackLayout.
			base.CreateLayout(shouldScroll);

			var topLabel =CreateTopLabel();
			MainStackLayout.Children.Add(topLabel);
			AddGap(15);

			CreateDestinationDisplay();

			// Only the agree and disagree actions are supplied; the cancel action and its label
			// are both null, and the two button captions come from resources.
			AddAcceptRejectCancelButtons(HandleAgreeClicked, HandleDisagreeClicked, 
				null, Strings.Get(ResourceKeys.T_Agree_AgreeDisagree), 
				Strings.Get(ResourceKeys.T_Disagree_AgreeDisagree), null);
		}

		View CreateTopLabel()
		{
			return new StyledLabel
			{
				Text = Strings.Get(ResourceKeys.T_DoYouAgreeWithDestination_AgreeDisagree),
				HorizontalOptions = LayoutOptions.Center
			};
		}

		void CreateDestinationDisplay()
		{
			// Spacing is set on the shared MainStackLayout, so it also applies between the
			// question label and the gap above.
			MainStackLayout.Spacing = 5;
			var readonlyDisplay = new ReadonlyDisplayAdder
			{
				StackLayout = MainStackLayout
			};
			readonlyDisplay.AddSection("Destination Information from IxleRia");
			// Each field pairs a resource-string caption with the name of the view-model property
			// it binds to.
			readonlyDisplay.AddBoundLeftRightField(
				Strings.Get(ResourceKeys.T_DestinationDescription_DeliveryTicket), 
				nameof(ViewModel.DestinationDescription));
			readonlyDisplay.AddBoundLeftRightField(
				Strings.Get(ResourceKeys.T_FacilityOperator_DeliveryTicket), 
				nameof(ViewModel.FacilityOperator));
			readonlyDisplay.AddBoundLeftRightField(
				Strings.Get(ResourceKeys.T_ForTheAccountOf_DeliveryTicket), 
				nameof(ViewModel.AccountOf));
		}

		private async Task HandleAgreeClicked()
		{
			// Leaving the delegate unassigned is allowed; the handler then completes without doing
			// anything.
			if (AgreeClicked != null) 
			{ 
				await AgreeClicked(); 
			}
		}

		private async Task HandleDisagreeClicked()
		{
			if (DisagreeClicked != null) 
			{ 
				await DisagreeClicked(); 
			}
		}

		public new class Ids
		{
			public const string DestinationDescriptionDisplay = "DestinationDescriptionDisplay";
			public const string FacilityOperatorDisplay = "FacilityOperatorDisplay";
			public const string AccountOfDisplay = "AccountOfDisplay";
		}
	}
}
