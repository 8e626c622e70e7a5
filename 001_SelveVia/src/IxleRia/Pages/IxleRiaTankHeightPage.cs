/*
 * Shows a tank height through IxleRiaTankHeightView and lets the user agree or disagree with a
 * gauger's reading. ShouldShowAgreeDisagreeUi switches between two button sets: the agree/disagree
 * controls with a Back button, or Back/Next. Agreeing raises NextClicked directly. Disagreeing
 * hides the agree/disagree controls so the user goes on through Back/Next. Owners subscribe to
 * NextClicked and ManualGaugerButtonClicked, which carry the page as sender and null arguments.
 */
using System;
using System.Threading.Tasks;
using SelveVia;
using IxleRia.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using SelveVia.Forms.ValueConverters;
using SelveVia.Pages;
using SelveVia.Views;

namespace IxleRia.Pages
{
    public class IxleRiaTankHeightPage : FlowScrollingPageBase
    {
        public TankHeightViewModelRtm ViewModel => BindingContext as TankHeightViewModelRtm;

	    public class Ids : FlowPageBase.Ids
	    {
		    public const string ManualGaugingDropdown = "GaugedByDropDown";
		    public const string TankTemperatureEntry = "TankTemperature_Entry";
		    public const string DisagreementComments = "DisagreementComments";
		    public const string HeightSelector = "HeightSelector";
	    }

        public event EventHandler ManualGaugerButtonClicked;
        public event EventHandler NextClicked;

        public IxleRiaTankHeightPage() : base(true)
        {
            // The layout is built in the constructor, before any view model exists; bindings given
            // by name resolve once one is assigned.
            CreateLayout();
        }

        protected void CreateLayout()
        {
            var tankHeightView = new IxleRiaTankHeightView();
			// The inner view's event is raised again as the page's own event, with the page as
			// sender.
			tankHeightView.ManualGaugerButtonClicked += (not, used) => ManualGaugerButtonClicked(this, null);
	        MainStackLayout.Children.Add(tankHeightView);

            AddGaugerDisagreementCommentView("IsGaugerCommentsVisibile", "CommentText", Ids.DisagreementComments, MainStackLayout);


            AddBackNextButtons(() =>
            {
               NextClicked(this, null);
            }, HandleBackClicked).SetBinding(IsVisibleProperty, nameof(ViewModel.ShouldShowAgreeDisagreeUi), mode: BindingMode.OneWay, converter: new InverterConverter());


          
            AddGaugerControls(HandleAgreeWithGauger, HandleDisagreeWithGauger, nameof(ViewModel.ShouldShowAgreeDisagreeUi), MainStackLayout);


			AddGap(5);
            AddBackButton().SetBinding(IsVisibleProperty, nameof(ViewModel.ShouldShowAgreeDisagreeUi));
        }


        private Task HandleAgreeWithGauger()
        {
            NextClicked(this, null);
            return Task.CompletedTask;
        }

        private Task HandleDisagreeWithGauger()
        {
            // Setting the flag to false swaps in the Back/Next buttons through the bindings above.
            ViewModel.ShouldShowAgreeDisagreeUi = false;
            return Task.CompletedTask;
        }

        private async void HandleBackClicked()
        {
            // After a disagreement, Back returns to the agree/disagree controls when gauger
            // backing info exists. Otherwise it leaves the page.
            if (!ViewModel.ShouldShowAgreeDisagreeUi && ViewModel.HasGaugerBackingInfo)
            {
                ViewModel.ShouldShowAgreeDisagreeUi = true;
            }
            else
            {
                var navigation = Container.Get<Xamarin.Forms.INavigation>();

                await navigation.PopAsync();
            }
        }

    }


}
