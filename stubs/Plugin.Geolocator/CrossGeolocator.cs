// Stand-in for Xam.Plugin.Geolocator's CrossGeolocator: the phone supports location, and a position
// is available while the host gives it one (HostDevice.Latitude/Longitude).
using Plugin.Geolocator.Abstractions;
using StandIn.Device;

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static bool IsSupported => true;

        public static IGeolocator Current { get; } = new HostGeolocator();

        private class HostGeolocator : IGeolocator
        {
            public bool IsGeolocationAvailable => HostDevice.Latitude.HasValue && HostDevice.Longitude.HasValue;
        }
    }
}

namespace Plugin.Geolocator.Abstractions
{
    public interface IGeolocator
    {
        bool IsGeolocationAvailable { get; }
    }
}
