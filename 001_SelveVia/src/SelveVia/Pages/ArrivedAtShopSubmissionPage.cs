/*
 * Shows the outcome of an arrived-at-shop submission as a large heading plus a row with a status
 * image and a message, all bound to the view model, with a single continue button that raises
 * NextClicked. The back button is hidden, so continuing is the page's only way forward.
 */
using System;
using System.Threading.Tasks;
using SelveVia.Forms;
using SelveVia.Forms.Views;
using SelveVia.ViewModels;
using Xamarin.Forms;

namespace SelveVia.Pages
{
	public class ArrivedAtShopSubmissionPage : FlowGridPageBase
	{
		public event Func<Task> NextClicked;

		public ArrivedAtShopSubmissionViewModel ViewModel { get { return BindingContext as ArrivedAtShopSubmissionViewModel; } }

		public ArrivedAtShopSubmissionPage() : base(false, true)
		{
			NavigationPage.SetHasBackButton(this, false);

			CreateLayout();
		}

		private void CreateLayout()
		{
			CreateSubmissionStatusUi();

			AddNextButton(() => NextClicked(), SelveVia.Managers.Strings.Get("T_Continue"));
		}

		private void CreateSubmissionStatusUi()
		{
			var submissionStatusLabel = new StyledLabel();
			// nameof yields only the property name, so these bindings resolve against whatever
			// BindingContext holds at runtime.
			submissionStatusLabel.SetBinding(Label.TextProperty, nameof(ViewModel.SubmissionStatusLabelText));
			submissionStatusLabel.FontSize = SelveVia.Forms.Styling.LargeFontSize;
			MainStackLayout.Children.Add(submissionStatusLabel);

			var statusGrid = new Grid();
			statusGrid.Padding = new Thickness(8);
			statusGrid.BackgroundColor = SelveVia.Forms.Styling.ListLabelBackgroundColor;
			// The auto column sizes to the 50-unit-high image, and the star column gives the
			// message all the remaining width.
			statusGrid.AddColumn(GridLength.Auto);
			statusGrid.AddColumn(GridLength.Star);

			var statusImage = new Image();
			statusImage.SetBinding(Image.SourceProperty, nameof(ViewModel.ArrivedAtShopSubmissionStatusImageSource));
			statusImage.HeightRequest = 50;
			statusGrid.Children.Add(statusImage, 0, 0);

			var statusLabel = new StyledLabel();
			statusLabel.SetBinding(Label.TextProperty, nameof(ViewModel.ArrivedAtShopSubmissionStatusMessage));
			statusGrid.Children.Add(statusLabel, 1, 0);

			MainStackLayout.Children.Add(statusGrid);
		}
	}
}
