// Stand-in for the phone itself: what its sensors, radios and camera answer. The host program
// (the start) and the tests set these; the Android and library stand-ins read them.
using System;

namespace StandIn.Device
{
    public static class HostDevice
    {
        /// <summary>The GPS position the device reports; null while it has no fix.</summary>
        public static double? Latitude { get; set; } = 47.0;
        public static double? Longitude { get; set; } = -103.0;

        /// <summary>Whether a network (Wi-Fi) is connected.</summary>
        public static bool NetworkAvailable { get; set; } = true;

        /// <summary>Whether the user grants the permissions the app asks for.</summary>
        public static bool PermissionsGranted { get; set; } = true;

        /// <summary>The text of the next barcode the scanner reads; null cancels the scan.</summary>
        public static string NextBarcode { get; set; }

        /// <summary>Whether the phone has a camera.</summary>
        public static bool HasCamera { get; set; } = true;

        /// <summary>The image file the camera returns for the next picture; null cancels it.</summary>
        public static string CameraPicturePath { get; set; }

        /// <summary>The screen in pixels and its density.</summary>
        public static int ScreenWidth { get; set; } = 1080;
        public static int ScreenHeight { get; set; } = 1920;
        public static double ScreenDensity { get; set; } = 2.625;

        /// <summary>The version of the phone's operating system.</summary>
        public static Version OsVersion { get; set; } = new Version(13, 0);

        /// <summary>The name of the Bluetooth printer paired with the phone; null when none is paired.</summary>
        public static string PairedPrinterName { get; set; } = "Printer (host)";

        /// <summary>The file the paired printer appends what it is sent to; by default in the data folder.</summary>
        public static string PrinterOutputPath
        {
            get { return printerOutputPath ?? System.IO.Path.Combine(DataFolder, "bluetooth-printer.out"); }
            set { printerOutputPath = value; }
        }

        private static string printerOutputPath;

        /// <summary>The folder that holds the app's files (its private storage on a phone).</summary>
        public static string DataFolder { get; set; } =
            Environment.GetEnvironmentVariable("WATERTICKET_DATA") ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "waterticket-data");
    }
}
