/*
 * Shows read-only destination details from the supplied view model. Below them come a
 * latitude/longitude display that refreshes whenever the page appears, a map with directions when
 * the device supports maps and device location is enabled, and back/next buttons. Next is wired
 * straight to the view model's AfterSuccessfulValidation. While the view model is obtaining the
 * user's position, the buttons are hidden and an instruction label is shown instead.
 */
using SelveVia.Forms.ValueConverters;
using SelveVia.Forms.Views;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.ViewModels;
using SelveVia.Views;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelveVia.Pages
{
    public class DestinationInfoPage : FlowScrollingPageBase
    {
        public DestinationInfoPageViewModel ViewModel
        {
            get { return BindingContext as DestinationInfoPageViewModel; }
        }

        private LatLongRefreshableDisplay latLongDisplay;

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // The field is assigned in CreateLayout during construction, so it is set before the
            // page can appear.
            await latLongDisplay.Refresh();
        }

        public DestinationInfoPage(DestinationInfoPageViewModel viewModel) : base(true)
        {
            // Set before CreateLayout, because CreateLayout dereferences ViewModel to get the next
            // action.
            this.BindingContext = viewModel;

            CreateLayout();
        }

        private void CreateLayout()
        {
            MainStackLayout.Spacing = 5;

            var adder = new ReadonlyDisplayAdder()
            { StackLayout = MainStackLayout };

            adder.AddSection(Strings.Get("T_DestinationInforamtion_DeliveryTicket"));
            adder.AddBoundLeftRightField(Strings.Get("T_PurchasingCompany_DeliveryTicket"), "PurchasingCompany");
            adder.AddBoundLeftRightField(Strings.Get("T_DestinationDescription_DeliveryTicket"), "DestinationDescription");
            adder.AddBoundLeftRightField(Strings.Get("T_FacilityOperator_DeliveryTicket"), "FacilityOperator");
            adder.AddBoundLeftRightField(Strings.Get("T_ForTheAccountOf_DeliveryTicket"), "Account");
            adder.AddBoundLeftRightField(Strings.Get("T_County_DeliveryTicket"), "FacilityOperatorCounty", null, "FacilityOperatorCounty", new StringToVisibleNullConverter());
            // The county and metered rows each bind their visibility to their own value through
            // StringToVisibleNullConverter.
            adder.AddBoundLeftRightField(Strings.Get("T_Metered_DeliveryTIcket"), "FacilityOperatorIsMetered", null, "FacilityOperatorIsMetered", new StringToVisibleNullConverter());            

            latLongDisplay = new LatLongRefreshableDisplay();
            MainStackLayout.Children.Add(latLongDisplay);

            if (Container.Get<IDevice>().SupportsMaps && Container.Get<IAppOptionsManager>().UseDeviceLocation)
            {
                AddMapUi();
            }

            var buttonStack = AddBackNextButtons(ViewModel.AfterSuccessfulValidation);
            buttonStack.SetBinding(VisualElement.IsVisibleProperty, "IsObtainingUserLatLon", BindingMode.Default, new InverterConverter());

            var clickNextLabel = new StyledLabel();
            clickNextLabel.Text = Strings.Get("T_ReviewLeaseInformation_DeliveryTicket");
            clickNextLabel.SetBinding(VisualElement.IsVisibleProperty, "IsObtainingUserLatLon");
            MainStackLayout.Children.Add(clickNextLabel);
        }

        private void AddMapUi()
        {
            // The directions map takes the whole view model rather than individual bindings.
            var map = new MapWithDirections(ViewModel);
            MainStackLayout.Children.Add(map);
        }        
    }
}
