/*
 * Reports the app's build and version, the device maker and model, Bluetooth and Wi-Fi state, the
 * operating system and the service provider for diagnostics.
 */
namespace SelveVia.Dto
{
    public class UserDiagnosticDTO {
        //App phone data:
        public int AppBuildNumber { get; set; }
        public string AppVersionName { get; set; }
        public string DeviceManufacturer { get; set; }
        public string DeviceModel { get; set; }
        public bool IsBluetoothOn { get; set; }
        public bool IsWifiOn { get; set; }
        public string OperatingSystem { get; set; }
        public string OperatingSystemVersion { get; set; }
        public string ServiceProvider { get; set; }
    }
}
