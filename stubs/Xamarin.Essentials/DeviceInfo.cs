// Stand-in for Xamarin.Essentials' DeviceInfo and DeviceDisplay: the phone's system version and
// screen as the host plays them.
using System;
using StandIn.Device;

namespace Xamarin.Essentials
{
    public static class DeviceInfo
    {
        public static Version Version => HostDevice.OsVersion;
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(HostDevice.ScreenHeight);
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double height)
        {
            Height = height;
        }

        /// <summary>In pixels.</summary>
        public double Height { get; }
    }
}
