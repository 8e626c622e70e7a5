// Stand-in for Xamarin.Essentials' Geolocation: the phone's position (HostDevice.Latitude and
// Longitude), null while it has no fix; it needs the location permission.
using System;
using System.Threading;
using System.Threading.Tasks;
using StandIn.Device;

namespace Xamarin.Essentials
{
    public static class Geolocation
    {
        /// <summary>
        /// The request is never read in this stub, so the host's position comes back at once
        /// whatever DesiredAccuracy or Timeout say, whereas Xamarin.Essentials waits for a fix up
        /// to Timeout.
        /// </summary>
        public static Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken)
        {
            cancelToken.ThrowIfCancellationRequested();
            if (!HostDevice.PermissionsGranted)
                throw new PermissionException("LocationWhenInUse permission was not granted");
            double? latitude = HostDevice.Latitude, longitude = HostDevice.Longitude;
            return Task.FromResult(latitude.HasValue && longitude.HasValue ? new Location(latitude.Value, longitude.Value) : null);
        }
    }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
            DesiredAccuracy = accuracy;
            Timeout = timeout;
        }

        public GeolocationAccuracy DesiredAccuracy { get; }

        public TimeSpan Timeout { get; }
    }

    public enum GeolocationAccuracy
    {
        Best
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }

    public class PermissionException : UnauthorizedAccessException
    {
        public PermissionException(string message) : base(message)
        {
        }
    }
}
