/*
 * Builds a map panel from an IMapViewModel. The panel has a map whose visibility, user dot,
 * center, radius and map type follow view-model properties, an optional place pin, a small gap,
 * and a right-aligned row holding a satellite/street selector and a directions button. The view
 * model passed to the constructor becomes the binding context before any binding is created. The
 * selector and directions handlers read it back from BindingContext each time they fire. Clicking
 * directions opens the pin's coordinates in the platform's maps app through a URI.
 */
using System;
using System.Net;
using SelveVia.Content;
using SelveVia.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace SelveVia.Views
{
    public class MapWithDirections : StackLayout
    {
        public event EventHandler DirectionsClicked;
        
        private ViewModels.IMapViewModel ViewModel => BindingContext as ViewModels.IMapViewModel;

        public MapWithDirections(ViewModels.IMapViewModel viewModel)
        {
            // Set first so every binding created in CreateLayout resolves against this view model
            // straight away.
            BindingContext = viewModel;

            CreateLayout(viewModel);
        }
        
        private void CreateLayout(ViewModels.IMapViewModel viewModel)
        {
            var mapStackLayout = this;

            var basicExtendedMap = new SelveVia.Forms.Views.ExtendedMap();

            mapStackLayout.Children.Add(basicExtendedMap);
            // The nameof calls only supply property names as binding paths; the ViewModel getter
            // is not evaluated here.
            basicExtendedMap.SetBinding(IsVisibleProperty, nameof(ViewModel.ShowMap));
            basicExtendedMap.SetBinding(Map.IsShowingUserProperty, nameof(ViewModel.ShowUser));
            basicExtendedMap.SetBinding(SelveVia.Forms.Views.ExtendedMap.MapCenterProperty, nameof(ViewModel.MapCenter));
            basicExtendedMap.SetBinding(SelveVia.Forms.Views.ExtendedMap.MapRadiusInMilesProperty, nameof(ViewModel.MapDisplayRadius));
            basicExtendedMap.SetBinding(Map.MapTypeProperty, nameof(ViewModel.CurrentMapType));

            // The pin is added once, and only when both coordinates are present; later changes to
            // PinLat or PinLon do not add or move it, while the directions handler reads them
            // afresh on each click.
            if (viewModel.PinLat != null && viewModel.PinLon != null)
            {
                var mapPin = new Pin
                {
                    Type = PinType.Place,
                    Position = new Position((double)viewModel.PinLat!.Value, (double)viewModel.PinLon!.Value),
                    Label = Managers.Strings.Get("T_WellPinLabel_LeaseInfoPage")
                };
                
                basicExtendedMap.Pins.Add(mapPin);
            }

            AddGap(5, mapStackLayout);
            
            var mapViewButtonsGrid = new Grid()
            {
                ColumnDefinitions = new ColumnDefinitionCollection()
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto },
                }
            };

            // Bound to the same ShowMap flag as the map, so the buttons hide along with it.
            mapViewButtonsGrid.SetBinding(IsVisibleProperty, nameof(ViewModel.ShowMap));
            mapViewButtonsGrid.HorizontalOptions = LayoutOptions.End;
            var underlinedOptionSelector = new UnderlinedOptionSelector();
            underlinedOptionSelector.FirstText = Managers.Strings.Get("T_SatelliteButton_LeaseInfoPage");
            underlinedOptionSelector.SecondText = Managers.Strings.Get("T_StreetButton_LeaseInfoPage");
            // Assigned before the handler below is attached, so this initial value does not write
            // CurrentMapType; after that, index 0 selects satellite and any other index selects
            // street.
            underlinedOptionSelector.SelectedIndex = 0;

            underlinedOptionSelector.SelectedIndexChanged += (not, used) =>
            {
                var viewModel = BindingContext as ViewModels.IMapViewModel;
                
                if (underlinedOptionSelector.SelectedIndex == 0)
                    viewModel.CurrentMapType = MapType.Satellite;
                else
                    viewModel.CurrentMapType = MapType.Street;
            };
            
            mapViewButtonsGrid.Children.Add(underlinedOptionSelector);
            
            var directionsButton = new SelveVia.Forms.Views.ImageButton();
            directionsButton.Clicked += HandleDirectionsToMapClicked;
            directionsButton.ImageSource = Container.Get<ContentManager>().LoadGlobal("Directions.png");
                
            // Column 1, row 0 places the button to the right of the selector.
            mapViewButtonsGrid.Children.Add(directionsButton, 1, 0);

            mapStackLayout.Children.Add(mapViewButtonsGrid);
        }
        
        protected BoxView AddGap(float size, StackLayout stackLayout, string visibilityBinding = null)
        {
            var gap = new BoxView() { HeightRequest = size, Color = Color.Transparent };
            
            // Only a non-empty path is bound; otherwise the gap stays visible.
            if (!string.IsNullOrEmpty(visibilityBinding))
                gap.SetBinding(IsVisibleProperty, visibilityBinding);

            stackLayout.Children.Add(gap);
            return gap;
        }
        
        private async void HandleDirectionsToMapClicked(object sender, EventArgs e)
        {
            // Without both coordinates there is no destination, so the view model's message is
            // shown instead.
            if (ViewModel.PinLat == null || ViewModel.PinLon == null)
            {
                await Container.Get<Interfaces.IPopup>().ShowMessage(ViewModel.CannotNavigateMessage);
                return;
            }
            
            // Invariant formatting keeps '.' as the decimal mark whatever the device culture, so
            // the comma only separates latitude from longitude; e.g. 31.5 and -102.25 give "31.5,
            // -102.25".
            var locationString = FormattableString.Invariant($"{ViewModel.PinLat}, {ViewModel.PinLon}");

            switch (Xamarin.Forms.Device.RuntimePlatform)
            {
                case Xamarin.Forms.Device.iOS:
                    // UrlEncode turns that example into "31.5%2C+-102.25", encoding the space as
                    // '+'.
                    Xamarin.Forms.Device.OpenUri(new Uri($"http://maps.apple.com/?q={WebUtility.UrlEncode(locationString)}"));
                    break;
                
                case Xamarin.Forms.Device.Android:
                    Xamarin.Forms.Device.OpenUri(new Uri($"geo:0,0?q={WebUtility.UrlEncode(locationString)}"));
                    break;
                
                case Xamarin.Forms.Device.UWP:
                    // EscapeDataString encodes the space as %20 instead, giving
                    // "31.5%2C%20-102.25"; any platform other than these three matches no case and
                    // nothing opens.
                    Xamarin.Forms.Device.OpenUri(new Uri($"bingmaps:?where={Uri.EscapeDataString(locationString)}"));
                    break;
            }
        }
  }
}
