/*
 * Shows lease details with a too-far-away message, an optional map and Back/Next buttons. The
 * layout is built once, on the first binding to a LeaseViewViewModel, not in the constructor.
 * While the view model reports it is obtaining the user's location, Back and Next bind their
 * visibility to that flag through an InverterConverter, and a review prompt binds to it directly.
 * Scanning a tank barcode writes the result into the view model.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using SelveVia.ErrorHandling;
using SelveVia.Forms.ValueConverters;
using SelveVia.Forms.Views;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.ViewModels;
using SelveVia.Views;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace SelveVia.Pages
{
	public class LeaseInformationPageBase : FlowGridPageBase
	{
		protected LeaseInformationView leaseInformationView;

		public LeaseInformationPageBase()
			: base(true, true)
		{
			BindingContextChanged += HandleBindingContextChangedInternal;
			Title = Strings.Get("T_LeaseInformationTitle_LeaseInfoPage");
		}

		private void HandleBindingContextChangedInternal(object sender, System.EventArgs e)
		{
			// BindingContextChanged fires on every change. hasCreated limits the layout to the
			// first context that is a LeaseViewViewModel, so later contexts reuse the existing
			// bindings and nothing is rebuilt.
			if (ViewModel != null && !hasCreated)
			{
				hasCreated = true;
				CreateLayout();
			}
		}

		public event Func<Task> NextClicked;

		public LeaseViewViewModel ViewModel => BindingContext as LeaseViewViewModel;
		bool hasCreated;

		/// <summary>
		/// The name of the view model property the expression reads, for bindings to the page's
		/// BindingContext.
		/// </summary>
		static string GetPropertyNameFromContext(Expression<Func<LeaseViewViewModel, object>> property)
		{
			var body = property.Body is UnaryExpression boxed ? boxed.Operand : property.Body;
			return ((MemberExpression)body).Member.Name;
		}

		private void CreateLayout()
		{
			CreateLeaseInformationView();

			MainStackLayout.Children.Add(leaseInformationView);

			AddGap(30);

			var tooFarAway = CreateTooFarMessageUi();

			MainStackLayout.Children.Add(tooFarAway);

			// The map and its trailing gap appear only when the device supports maps and the app
			// option to use device location is on.
			if (Container.Get<IDevice>().SupportsMaps && Container.Get<IAppOptionsManager>().UseDeviceLocation)
			{
				AddMapUi(MainStackLayout);

				AddGap(30);
			}

			// The Next lambda invokes NextClicked directly, so the event needs a subscriber by the
			// time Next validation succeeds. ViewModel is non-null here because CreateLayout runs
			// only after that check.
			AddBackNextButtons(
				afterSuccessfulNextValidation: async () => await NextClicked(), 
				nextText: ViewModel?.NextButtonText
			);

			BackButton.SetBinding(
				VisualElement.IsVisibleProperty, 
				GetPropertyNameFromContext(leaseInformationViewModel =>
					leaseInformationViewModel.IsObtainingUserLatLon),
				converter: new InverterConverter());

			NextButton.SetBinding(
				VisualElement.IsVisibleProperty, 
				GetPropertyNameFromContext(leaseInformationViewModel =>
					leaseInformationViewModel.IsObtainingUserLatLon),
				converter: new InverterConverter());

			StyledLabel pleaseReviewLabel = new StyledLabel
			{
				Text = Strings.Get("T_PleaseReviewWhileLocation_LeaseInfoPage")
			};

			pleaseReviewLabel.SetBinding(
				VisualElement.IsVisibleProperty, 
				GetPropertyNameFromContext(leaseInformationViewModel => 
					leaseInformationViewModel.IsObtainingUserLatLon));

			BottomStackLayout.Children.Add(pleaseReviewLabel);
		}

		private View CreateTooFarMessageUi()
		{
			StyledLabel tooFarAway = new StyledLabel();

			tooFarAway.SetBinding(
				Label.TextProperty, 
				GetPropertyNameFromContext(leaseInformationViewModel => 
					leaseInformationViewModel.TooFarText));

			tooFarAway.SetBinding(
				VisualElement.IsVisibleProperty, 
				GetPropertyNameFromContext(leaseInformationViewModel => leaseInformationViewModel.ShowTooFarAwayLabel));

			return tooFarAway;
		}

		private void CreateLeaseInformationView()
		{
			leaseInformationView = new LeaseInformationView();
			leaseInformationView.VerifyTankBarcodeScanClicked += HandleVerifyTankBarcodeScanClicked;
		}

		private async void HandleVerifyTankBarcodeScanClicked(object sender, EventArgs args)
		{
			// On success the scanned text goes into the view model; on failure the response's
			// message is shown instead.
			GeneralResponse<string> response = 
				await Container.Get<IBarcodeScanner>().ShowBarcodeScannerAsync(ValidationCheck);

			if (response.Succeeded)
			{
				HandleBarcode(response.Data);
			}
			else
			{
				await Container.Get<IPopup>().ShowMessage(response.Message, null);
			}
		}



		private string ValidationCheck(string arg)
		{
			return null;
		}

		private void HandleBarcode(string scannedBarcode)
		{
			ViewModel.ScannedTankBarcode = scannedBarcode;
		}

		/// <summary>
		/// leaseInformationView exists only after CreateLayout, so a LeaseViewViewModel must have
		/// been bound before this is called.
		/// </summary>
		public async Task RefreshLatLong()
		{
			await leaseInformationView.RefreshLatLong();
		}

		protected void AddMapUi(StackLayout stackLayout)
		{
			MapWithDirections map = new MapWithDirections(ViewModel);

			stackLayout.Children.Add(map);
		}
	}
}
