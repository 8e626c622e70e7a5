/*
 * Shows the destination view and switches its buttons on IsReviewingLoadRequest. While not
 * reviewing, Back and Next appear and Next runs AfterSuccessfulValidation. While reviewing,
 * agree/disagree controls and a lone Back button appear instead. Agree runs the same callback, and
 * disagree runs DisagreeWithLoadRequestClicked. The layout waits for a DestinationViewModel
 * binding context.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;

using SelveVia.Forms;
using SelveVia.Forms.Views;
using SelveVia.ViewModels;
using SelveVia.Forms.ValueConverters;
using SelveVia.Pages;
using SelveVia.Views;

namespace IxleRia.Pages
{
	public class CustomDestinationEntryPage : FlowScrollingPageBase
	{
		public DestinationViewModel ViewModel => BindingContext as DestinationViewModel;

		public event EventHandler NextClicked;

		public CustomDestinationEntryPage() : base(true)
		{
			NavigationPage.SetHasNavigationBar(this, true);
			// The navigation bar stays, but without its back arrow.
			NavigationPage.SetHasBackButton(this, false);
			BindingContextChanged += HandleBindingContextChangedInternal;
		}

		private void HandleBindingContextChangedInternal(object sender, EventArgs e)
		{
			if (ViewModel != null)
			{
				CreateLayout();
			}
		}

		protected void CreateLayout()
		{
			AddDestinationView();

		    AddGap(10);
            // The inverter makes Back/Next visible exactly when IsReviewingLoadRequest is false,
            // the opposite of the gauger controls and the lone Back button.
            AddBackNextButtons(
				() =>
				{
					ViewModel?.AfterSuccessfulValidation?.Invoke();
				}
			).SetBinding(IsVisibleProperty, nameof(ViewModel.IsReviewingLoadRequest), converter: new InverterConverter());

            // AlternateWarningText is read once here, not bound, so later changes to it are not
            // shown.
            AddGaugerControls(
				agreeClicked: () =>
				{
					ViewModel.AfterSuccessfulValidation.Invoke();
					return Task.CompletedTask;
	            },
	            disagreeClicked: () =>
				{
					ViewModel.DisagreeWithLoadRequestClicked.Invoke();
					return Task.CompletedTask;
	            },
	            visibilityBinding: nameof(ViewModel.IsReviewingLoadRequest),
	            stackLayout: MainStackLayout,
				alternateWarningText: ViewModel.AlternateWarningText);

			AddBackButton().SetBinding(IsVisibleProperty, nameof(ViewModel.IsReviewingLoadRequest));
			
			
		}

		private void AddDestinationView()
		{
			var destinationView = new DestinationView();
			MainStackLayout.Children.Add(destinationView);
		}
	}
}
