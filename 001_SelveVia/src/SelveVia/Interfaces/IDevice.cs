/*
 * Reports device and app facts: app version and build, OS name and version, maker and model,
 * emulator status, radio and camera capabilities, current system time and a SelveVia time zone id.
 * DeviceHeight and DeviceWidth are the only settable members, so callers can store the screen size
 * there.
 */
using SelveVia.ErrorHandling;
using System;
using System.Reflection;
using Xamarin.Forms;

namespace SelveVia.Interfaces
{
    public interface IDevice
    {
        string AppVersionNumber { get; }
        int AppBuildNumber { get; }
        string ApplicationName { get; }
        string OperatingSystem { get; }
        Version OperatingSystemVersion { get; }
        string Manufacturer { get; }
        string Model { get; }
        Assembly AssemblyInfo { get; }
        bool IsOnEmulator { get; }
        string GetIdentifier();
        bool HasRearFacingCamera();
        bool IsDeviceYearCurrent();
        string CarrierName { get; }
        bool IsBluetoothOn { get; }
        bool IsWiFiOn { get; }
        bool SupportsMaps { get; }
        TimeSpan CurrentSystemTime { get; }
        double DeviceHeight { get; set; }
        double DeviceWidth { get; set; }
        int DeviceSelveViaTimeZoneId { get; }
    }
}
