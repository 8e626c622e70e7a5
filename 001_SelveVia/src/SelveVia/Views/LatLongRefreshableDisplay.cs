/*
 * Shows the device's current latitude and longitude for a view model that implements IUserLatLong,
 * with a button that requests location permission and reads a fresh fix. The layout only binds
 * visibility and text to the view model's flags. Refresh does the work and writes the coordinates,
 * the error flag and the in-progress flag back to the view model. The permission request goes
 * through RequestAsync_Fixed, which polls on iOS 14 and later. CancelToken is replaced on each
 * location attempt and cuts that attempt off after 25 seconds.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Essentials;
using DeviceInfo = Xamarin.Essentials.DeviceInfo;

using SelveVia.Interfaces;
using SelveVia.Managers;

using SelveVia.Forms.Views;
using SelveVia.ViewModels;
using SelveVia.Flows;
using SelveVia.Forms.ValueConverters;
using Xamarin.Forms.Internals;

namespace SelveVia.Views
{
    public class LatLongRefreshableDisplay : Grid
    {
        /// <summary>
        /// Public so outside code can cancel the location read in progress. Each attempt in Refresh
        /// swaps in a new source, so an instance read earlier may no longer be the current one.
        /// </summary>
        public CancellationTokenSource CancelToken { get; private set; } = new CancellationTokenSource();

        public LatLongRefreshableDisplay()
        {
            StyledLabel headerLabel = new StyledLabel();
            // Visible only while Refresh is working, because Refresh sets IsObtainingUserLatLon
            // true for the whole call and clears it in finally.
            headerLabel.SetBinding(IsVisibleProperty, nameof(IUserLatLong.IsObtainingUserLatLon));
            headerLabel.AutomationId = "Current Lat / Long_Label";
            headerLabel.Text = Strings.Get("T_ObtainingLatitudeAndLongitutde_RefreshableLatLong");
            Children.Add(headerLabel);

            StackLayout latLongDisplay = new StackLayout { Orientation = StackOrientation.Horizontal };
            latLongDisplay.SetBinding(IsVisibleProperty, nameof(IUserLatLong.ShowUserLatLong));

            StackLayout fieldStack = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
            latLongDisplay.Children.Add(fieldStack);

            var readonlyDisplayAdder = new ReadonlyDisplayAdder { StackLayout = fieldStack };

            // Invert this so we're not showing the user their current location when we're showing the lease information.
            readonlyDisplayAdder.AddBoundTopBottomField(Strings.Get("T_CurrentLatLong_RefreshableLatLong"), nameof(IUserLatLong.UserLatLongDisplay), nameof(IUserLatLong.HasSavedLatLong), new InverterConverter());

            // Binds the same UserLatLongDisplay value as the field above. The two fields differ
            // only in caption and in whether HasSavedLatLong passes through InverterConverter.
            readonlyDisplayAdder.AddBoundTopBottomField(Strings.Get("T_TicketLatLong_RefreshableLatLong"), nameof(IUserLatLong.UserLatLongDisplay), nameof(IUserLatLong.HasSavedLatLong));

            StyledButton refreshButton = new StyledButton();
            refreshButton.Text = Strings.Get("T_Refresh_RefreshableLatLong");
            refreshButton.VerticalOptions = LayoutOptions.Center;
            latLongDisplay.Children.Add(refreshButton);

            // Deal with the weirdness of using a StyledButton directly in the Layout's children collection.
            refreshButton.WidthRequest = 65;

            refreshButton.Clicked += HandleRefreshClicked;
            // Hidden once a lat/long has been saved, matching Refresh, which returns early in that
            // case.
            refreshButton.SetBinding(IsVisibleProperty, nameof(IUserLatLong.HasSavedLatLong), converter: new InverterConverter());

            Children.Add(latLongDisplay);
        }

        private async void HandleRefreshClicked(object sender, EventArgs e)
        {
            await Refresh();
        }

        public async Task Refresh()
        {
            Container.Get<IMetricReporting>().TrackMethod(nameof(LatLongRefreshableDisplay), nameof(Refresh));

            // A null context is allowed and makes Refresh return just below; any other type that
            // isn't IUserLatLong throws.
            if (BindingContext != null && !(BindingContext is IUserLatLong))
                throw new InvalidOperationException("The binding context must implement the IUserLatLong interface");

            var viewModel = (IUserLatLong)BindingContext;

            if (viewModel == null || viewModel.HasSavedLatLong)
                return;

            try
            {
                viewModel.IsObtainingUserLatLon = true;

                // Set for the duration of the permission and location calls and cleared in
                // finally, whatever the outcome.
                PinLoginFlowBase.IsPermissionPopupVisible = true;
                Container.Get<IMetricReporting>().TrackMethod(nameof(LatLongRefreshableDisplay), "Refresh before GetPositionAsync");

                Location position = null;
                var result = await RequestAsync_Fixed<Permissions.LocationWhenInUse>();
                // Only Denied and Disabled skip the lookup. Granted and every other status still
                // attempt it, which leaves position null if the lookup fails.
                if (result != PermissionStatus.Denied && result != PermissionStatus.Disabled)
                {
                    try
                    {
                        // The request allows 30 seconds, but the token cancels at 25, so a slow
                        // fix ends in cancellation. The empty catch then leaves position null, and
                        // the error branch below runs.
                        var request = new GeolocationRequest(GeolocationAccuracy.Best, TimeSpan.FromSeconds(30));
                        CancelToken = new CancellationTokenSource();
                        CancelToken.CancelAfter(TimeSpan.FromSeconds(25));
                        position = await Geolocation.GetLocationAsync(request, CancelToken.Token);
                    }
                    catch (Exception)
                    {
                    }
                }

                // A null position covers refused permission, a cancelled or failed lookup, and no
                // fix returned. In every one of these cases the old coordinates are cleared rather
                // than kept.
                if (position == null)
                {
                    Container.Get<IMetricReporting>().TrackMethod(nameof(LatLongRefreshableDisplay), "Refresh failed to get position");

                    viewModel.UserLatitude = null;
                    viewModel.UserLongitude = null;
                    viewModel.HadErrorGettingLatLong = true;
                }
                else
                {
                    Container.Get<IMetricReporting>().TrackMethod(nameof(LatLongRefreshableDisplay), "Refresh got position");

                    // Location provides doubles, while the view model stores decimals.
                    viewModel.UserLatitude = (decimal)position.Latitude;
                    viewModel.UserLongitude = (decimal)position.Longitude;
                    viewModel.HadErrorGettingLatLong = false;
                }
            }

            catch (Exception)
            {
                // Any other failure, such as one from the permission request or a view model
                // setter, only raises the error flag and leaves the coordinates as they were.
                viewModel.HadErrorGettingLatLong = true;
            }
            finally
            {
                viewModel.IsObtainingUserLatLon = false;
                PinLoginFlowBase.IsPermissionPopupVisible = false;
            }
        }

        private async Task<PermissionStatus> RequestAsync_Fixed<TPermission>() where TPermission : Permissions.BasePermission, new()
        {
            // Other platforms and iOS versions before 14 fall through to a plain awaited request
            // at the end.
            if (Device.RuntimePlatform == "iOS" && DeviceInfo.Version.Major >= 14)
            {
                // On iOS 14 we can't call CheckStatusAsync after requesting the permission. Xamarin.Essentials has a bug
                // where it calls CheckStatur, so we're working around that.
                // https://github.com/xamarin/Essentials/issues/1162
                Permissions.RequestAsync<TPermission>();

                // Wait for the user to hit allow...
                PermissionStatus requestedStatus;
                // Polling has no limit: the loop, and with it Refresh and its in-progress flag,
                // waits until the status leaves Unknown, checking every 500 ms.
                while ((requestedStatus = await Permissions.CheckStatusAsync<TPermission>()) == PermissionStatus.Unknown)
                {
                    await Task.Delay(500);
                }

                return requestedStatus;
            }

            return await Permissions.RequestAsync<TPermission>();
        }
    }
}
