/*
 * Shows a read-only delivery ticket for review. Below it come ticket images, a refreshable
 * latitude/longitude display, an optional map with satellite and street buttons, and back/next
 * buttons. The view model passed to the constructor is the binding context for every bound field.
 * Next and the image actions are forwarded through the page's Task-returning events and awaited.
 * The coordinates are refreshed each time the page appears. While the view model reports that it
 * is obtaining the user's position, the navigation buttons are swapped for an instruction label.
 */
using SelveVia.Forms.ValueConverters;
using SelveVia.Forms.Views;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.ViewModels;
using SelveVia.Views;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;


namespace SelveVia.Pages
{
    public class DeliveryTicketReviewPage : FlowScrollingPageBase
    {
        /// <summary>
        /// The events return Task, so the button callbacks that raise them can await the handlers.
        /// </summary>
        public event Func<Task> NextClicked;
        public event Func<Task> AddImageClicked;
        public event Func<TicketImageModel, Task> ViewImageClicked;
        public event Func<TicketImageModel, Task> XButtonClicked;
        public event Func<Task> AddImageDebugClicked;

        /// <summary>
        /// Returns null if the binding context is another type; CreateLayout dereferences it, so
        /// the constructor sets the context first.
        /// </summary>
        public DeliveryTicketReviewPageViewModel ViewModel
        {
            get { return BindingContext as DeliveryTicketReviewPageViewModel; }
        }

        private TicketImagesView ticketImagesView;
        private LatLongRefreshableDisplay latLongDisplay;

        public DeliveryTicketReviewPage(DeliveryTicketReviewPageViewModel viewModel) : base(true)
        {            
            // Must come before CreateLayout, which reads ViewModel.DeliveryTicket and
            // DeliveryTicketData directly.
            this.BindingContext = viewModel;            

            CreateLayout();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // The display is created in CreateLayout during construction, so it exists here.
            // Refreshing on every appearance also updates the coordinates after navigating back to
            // this page.
            await latLongDisplay.Refresh();
        }

        private void CreateLayout()
        {
            MainStackLayout.Spacing = 5;

            var adder = new ReadonlyDisplayAdder();
            adder.StackLayout = MainStackLayout;
            adder.AddSection(Strings.Get("T_Title_DeliveryTicket"));
            adder.AddBoundLeftRightField(Strings.Get("T_PurchasingCompany_DeliveryTicket"), "PurchasingCompany");
            adder.AddBoundLeftRightField(Strings.Get("T_DestinationDescription_DeliveryTicket"), "DestinationDescription");
            adder.AddBoundLeftRightField(Strings.Get("T_FacilityOperator_DeliveryTicket"), "FacilityOperator");
            adder.AddBoundLeftRightField(Strings.Get("T_ForTheAccountOf_DeliveryTicket"), "Account");
            // The county row's visibility is bound to the same FacilityOperatorCounty property
            // through StringToVisibleNullConverter.
            adder.AddBoundLeftRightField(Strings.Get("T_County_DeliveryTicket"), "FacilityOperatorCounty", null, "FacilityOperatorCounty", new StringToVisibleNullConverter());
            // Appends the ticket-specific rows through the same adder, so they land in
            // MainStackLayout after the rows above.
            TicketDetailView.AddDeliveryTicket(ViewModel.DeliveryTicket, adder, ViewModel.DeliveryTicketData);

            // The image capture section is left out when the device reports "UWP".
            if (Container.Get<IDevice>().OperatingSystem != "UWP")
            {
                CreateImageView();
            }

            latLongDisplay = new LatLongRefreshableDisplay();
            MainStackLayout.Children.Add(latLongDisplay);

            // The map is added only when the device supports maps and the app option to use device
            // location is on.
            if (Container.Get<IDevice>().SupportsMaps && Container.Get<IAppOptionsManager>().UseDeviceLocation)
            {
                AddMapUi();
            }           

            var buttonStack = AddBackNextButtons(
                async () => { await this.NextClicked.Invoke(); },
                null, 
                null,
                null,
                null);
            // The inverter hides back/next while IsObtainingUserLatLon is true, and the label
            // below binds the same property directly, so the two swap places.
            buttonStack.SetBinding(VisualElement.IsVisibleProperty, "IsObtainingUserLatLon", BindingMode.Default, new InverterConverter());

            var clickNextLabel = new StyledLabel();
            clickNextLabel.Text = Strings.Get("T_ReviewLeaseInformation_DeliveryTicket");
            clickNextLabel.SetBinding(VisualElement.IsVisibleProperty, "IsObtainingUserLatLon");
            MainStackLayout.Children.Add(clickNextLabel);
        }

        private void CreateImageView()
        {
            // The null check means repeated calls add the images view, and its surrounding gaps,
            // only once.
            if (ticketImagesView == null)
            {
                AddGap(5);

                ticketImagesView = new TicketImagesView();
                // Each images-view action is relayed to the matching page event, so the page's
                // owner handles it.
                ticketImagesView.AddImageButtonClicked += async () => await AddImageClicked.Invoke();
                ticketImagesView.ViewImageClicked += async (TicketImageModel image) => await ViewImageClicked.Invoke(image);
                ticketImagesView.XButtonClicked += async (TicketImageModel image) => await XButtonClicked.Invoke(image);
                MainStackLayout.Children.Add(ticketImagesView);

                AddGap(10);
            }
        }

        void CreateDebugAddImageButton()
        {            
        }

        private void AddMapUi()
        {
            var map = new ExtendedMap();
            map.SetBinding(VisualElement.IsVisibleProperty, "ShowMap");
            map.SetBinding(Map.IsShowingUserProperty, "ShowUser");
            // Centre, radius and map type all come from the view model. The buttons below change
            // CurrentMapType, which the map's MapType binding reads.
            map.SetBinding(ExtendedMap.MapCenterProperty, "MapCenter");
            map.SetBinding(ExtendedMap.MapRadiusInMilesProperty, "MapDisplayRadius");
            map.SetBinding(Map.MapTypeProperty, "CurrentMapType");
            MainStackLayout.Children.Add(map);

            AddGap(5);

            // Two equal star columns give the satellite button (column 0) and the street button
            // (column 1) matching widths.
            var mapTypeButtonsGrid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition
                    {
                        Width = new GridLength(.5, GridUnitType.Star)
                    },
                    new ColumnDefinition
                    {
                        Width = new GridLength(.5, GridUnitType.Star)
                    }
                },
            };
            mapTypeButtonsGrid.SetBinding(VisualElement.IsVisibleProperty, "ShowMap");

            var satelliteButton = new StyledButton();
            satelliteButton.Text = Strings.Get("T_Sattelite_DeliveryTicket");
            // Sets the map type on the view model rather than on the map itself.
            satelliteButton.Clicked += (object @not, EventArgs used) => ViewModel.CurrentMapType = MapType.Satellite;
            satelliteButton.SetBinding(VisualElement.IsEnabledProperty, "IsSatelliteButtonEnabled");
            mapTypeButtonsGrid.Children.Add(satelliteButton, 0, 0);

            var streetButton = new StyledButton();
            streetButton.Text = Strings.Get("T_Street_DeliveryTicket");
            streetButton.Clicked += (object @not, EventArgs used) => ViewModel.CurrentMapType = MapType.Street;
            streetButton.SetBinding(VisualElement.IsEnabledProperty, "IsStreetButtonEnabled");
            mapTypeButtonsGrid.Children.Add(streetButton, 1, 0);

            MainStackLayout.Children.Add(mapTypeButtonsGrid);
        }
    }
}
