/*
 * Asks the user whether they agree with a tank. It shows the well and tank names bound from a
 * LoadRequestTankAgreementViewModel and offers agree and disagree buttons. Each button first calls
 * the matching action on the view model, when both the view model and the action exist, and then
 * awaits the page's matching event, if it has a subscriber. The layout is built in the
 * constructor, so the bound fields fill in once the binding context is set.
 */
using System;
using System.Threading.Tasks;
using SelveVia.Forms;
using SelveVia.Forms.Views;
using SelveVia.Managers;
using SelveVia.ViewModels;
using SelveVia.Views;
using Xamarin.Forms;

namespace SelveVia.Pages
{
	public class LoadRequestTankAgreementPage : FlowPageBase
	{
		public LoadRequestTankAgreementViewModel ViewModel { get { return BindingContext as LoadRequestTankAgreementViewModel; } }

		public event Func<Task> AgreeClicked;
		public event Func<Task> DisagreeClicked;

		public LoadRequestTankAgreementPage () : base(true, false, true)
		{
			CreateLayout ();
		}

		void CreateLayout ()
		{
			StyledLabel topLabel = CreateTopLabel();
            MainStackLayout.Children.Add(topLabel);
			AddGap(15);

			var readonlyStackLayoutAdder = new ReadonlyDisplayAdder { StackLayout = MainStackLayout };
			// The second argument is a property path on the binding context, so these fields show
			// values only once BindingContext has WellName and TankName properties.
			readonlyStackLayoutAdder.AddBoundLeftRightField(Strings.Get("T_Well_SharedTicketDetails"), nameof(LoadRequestTankAgreementViewModel.WellName));
			AddGap(10);
			readonlyStackLayoutAdder.AddBoundLeftRightField(Strings.Get("T_TankNumber_SharedTicketDetails"), nameof(LoadRequestTankAgreementViewModel.TankName));

            AddGap(30);

            AddAcceptRejectCancelButtons(
    			HandleAgreeClicked,
	    		HandleDisagreeClicked,
                null,
                acceptText: Strings.Get("T_Agree_AgreeDisagree"),
		    	rejectText: Strings.Get("T_Disagree_AgreeDisagree")
                );

		}

	    private static StyledLabel CreateTopLabel()
	    {
            return new StyledLabel()
		    {
		        Text = Strings.Get("T_DoYouAgreeWithTank_AgreeDisagree"),
                HorizontalOptions = LayoutOptions.Center
            };
	    }

	    private async Task HandleAgreeClicked()
	    {
            // The view model action runs before the page event, so any state the action sets is
            // already in place when AgreeClicked subscribers run.
            ViewModel?.AgreeButtonClicked?.Invoke();

            if (AgreeClicked != null)
	        {
				await AgreeClicked();
	        }
	    }

		private async Task HandleDisagreeClicked()
		{
            ViewModel?.DisagreeButtonClicked?.Invoke();

            if (DisagreeClicked != null)
			{
				await DisagreeClicked();
			}
		}

		public new class Ids : FlowPageBase.Ids
		{

		}
	}
}
