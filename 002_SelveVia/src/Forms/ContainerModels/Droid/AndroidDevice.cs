#region Using Directives

using System;
using System.Linq;
using System.Reflection;
using Android.Bluetooth;
using Android.Content;
using Android.Gms.Common;
using Android.Hardware;
using Android.Hardware.Camera2;
using Android.Net.Wifi;
using Android.OS;
using Android.Provider;
using Android.Telephony;
using SelveVia.Date;
using SelveVia.Forms.BackgroundService.Droid;
using SelveVia.Interfaces;
using DateTimeOffset = System.DateTimeOffset;

#endregion Using Directives

namespace SelveVia.Forms.ContainerModels.Droid
{
    /// <summary>
    /// Defines the <see cref="AndroidDevice" />
    /// </summary>
    public class AndroidDevice : IDevice
    {
        /// <summary>
        /// Gets the ApplicationContext
        /// </summary>
        private static Context ApplicationContext
        {
            get
            {
                return BackgroundService.Droid.AndroidApplicationStatus.ApplicationContext;
            }
        }

        /// <summary>
        /// Gets a value indicating whether GooglePlayServiceIsAvailable
        /// </summary>
        public bool GooglePlayServiceIsAvailable
        {
            get
            {
                // With no application context yet, Play Services counts as unavailable rather than
                // throwing.
                if (ApplicationContext == null)
                {
                    return false;
                }

                try
                {
                    if (GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(ApplicationContext) != global::Android.Gms.Common.ConnectionResult.Success)
                    {
                        return false;
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    // Any failure of the availability check is reported and treated as
                    // unavailable.
                    Container.Get<IMetricReporting>().Report(ex, nameof(GooglePlayServiceIsAvailable), $"ExceptionMessage: {ex.Message}");
                    return false;
                }
            }//end:get
        }// end:property

        /// <summary>
        /// Gets the AppVersionNumber
        /// </summary>
        public string AppVersionNumber
        {
            get
            {
                return ApplicationContext.PackageManager.GetPackageInfo(ApplicationContext.PackageName, 0).VersionName;
            }
        }// end:property

        /// <summary>
        /// Gets the ApplicationName
        /// </summary>
        public string ApplicationName
        {
            get
            {
                return ApplicationContext.ApplicationInfo.LoadLabel(ApplicationContext.PackageManager);
            }
        }// end:property

        /// <summary>
        /// Gets the AppBuildNumber
        /// </summary>
        public int AppBuildNumber
        {
            get
            {
                // VersionCode is read as a 32-bit int.
                return ApplicationContext.PackageManager.GetPackageInfo(ApplicationContext.PackageName, 0).VersionCode;
            }
        }// end:property

        /// <summary>
        /// Gets the OperatingSystem
        /// </summary>
        public string OperatingSystem
        {
            get
            {
                return "Android";
            }
        }// end:property

        /// <summary>
        /// Gets the OperatingSystemVersion
        /// </summary>
        public Version OperatingSystemVersion { get; private set; }

        /// <summary>
        /// Gets the Manufacturer
        /// </summary>
        public string Manufacturer
        {
            get
            {
                return Build.Manufacturer;
            }
        }// end:property

        /// <summary>
        /// Gets the Model
        /// </summary>
        public string Model
        {
            get
            {
                return Build.Model;
            }
        }// end:property

        /// <summary>
        /// Gets the CarrierName
        /// </summary>
        public string CarrierName
        {
            get
            {
                // The carrier name falls back to "No Carrier" only when the operator name is null;
                // an empty name is returned unchanged.
                return ((TelephonyManager)ApplicationContext.GetSystemService(Context.TelephonyService)).NetworkOperatorName ?? "No Carrier";
            }
        }// end:property

        /// <summary>
        /// Gets a value indicating whether IsBluetoothOn
        /// </summary>
        public bool IsBluetoothOn
        {
            get
            {
                // From API 18 the adapter comes from BluetoothManager, and older versions use the
                // default adapter; in both cases a missing radio reads as off.
                if ((int)Build.VERSION.SdkInt >= 18)
                {
                    var bluetoothManager = (BluetoothManager)ApplicationContext.GetSystemService(Context.BluetoothService);

                    //An Android device will have either a Bluetooth radio or no Bluetooth radio at all
                    //For lower level devices that do not have a bluetooth radio, the adapter will be null.
                    //Therefore if retrieving the adapter is null, it will return false.
                    //Otherwise it returns true or false based on whether or not it is enabled.
                    var adapter = bluetoothManager.Adapter;
                    return (adapter != null) && adapter.IsEnabled;
                }
                return (BluetoothAdapter.DefaultAdapter != null) && BluetoothAdapter.DefaultAdapter.IsEnabled;

            }// end:get
        }// end:property

        /// <summary>
        /// Gets a value indicating whether IsWiFiOn
        /// </summary>
        public bool IsWiFiOn
        {
            get
            {
                var wm = (WifiManager)ApplicationContext.GetSystemService(Context.WifiService);
                // A missing Wi-Fi service reads as off.
                return wm != null && wm.IsWifiEnabled;
            }// end:get
        }// end:property

        /// <summary>
        /// Gets a value indicating whether SupportsMaps
        /// </summary>
        public bool SupportsMaps => true;

        /// <summary>
        /// Gets the AssemblyInfo
        /// </summary>
        public Assembly AssemblyInfo
        {
            get
            {
                return GetType().GetTypeInfo().Assembly;
            }// end:get
        }// end:property

        /// <summary>
        /// Gets a value indicating whether IsOnEmulator
        /// </summary>
        public bool IsOnEmulator
        {
            get
            {
                // The device counts as an emulator when the model names the Android SDK or the
                // hardware is goldfish or ranchu.
                return Build.Model.Contains("Android SDK") || (Build.Hardware.Equals("goldfish") || Build.Hardware.Equals("ranchu"));
            }
        }// end:property

        /// <summary>
        /// Initializes a new instance of the <see cref="AndroidDevice"/> class.
        /// </summary>
        public AndroidDevice()
        {
            var version = Build.VERSION.Release;

            // A release with no dot, such as "10", becomes "10.0.0" because Version cannot parse a
            // single number.
            if (!version.Contains("."))
            {
                version += ".0.0";
            }

            OperatingSystemVersion = new Version(version);
        }// end:constructor

        /// <summary>
        /// The GetIdentifier
        /// </summary>
        /// <returns>The <see cref="string"/></returns>
        public string GetIdentifier()
        {
            return Settings.Secure.GetString(ApplicationContext.ContentResolver, Settings.Secure.AndroidId);
        }// end:method

        /// <summary>
        /// The HasRearFacingCamera
        /// </summary>
        /// <returns>The <see cref="bool"/></returns>
        public bool HasRearFacingCamera()
        {
            bool toReturn = false;

            // Camera2 is used from API 21; earlier versions use the deprecated Camera API.
            if ((int)Build.VERSION.SdkInt >= 21)
            {
                toReturn = HasRearFacingCamerNewSdk(toReturn);
            }
            else
            {
                toReturn = HasRearFacingCameraOldSdk(toReturn);
            }

            return toReturn;
        }// end:method

        /// <summary>
        /// The IsDeviceYearCurrent
        /// </summary>
        /// <returns>The <see cref="bool"/></returns>
        public bool IsDeviceYearCurrent()
        {
            DateTime testDate = new DateTime(2021, 1, 1, 1, 1, 1, DateTimeKind.Utc);
            // This is true only while the device clock reads 2021 or later in UTC.
            return testDate.Year <= DateTimeOffset.UtcNow.Year;
        }// end:method

        /// <summary>
        /// The HasRearFacingCameraOldSdk
        /// </summary>
        /// <param name="toReturn">The <see cref="bool"/></param>
        /// <returns>The <see cref="bool"/></returns>
        private static bool HasRearFacingCameraOldSdk(bool toReturn)
        {
#pragma warning disable CS0618 // Type or member is obsolete

            //Camera1 is what is used to check cameras on devices on Android earlier than 5.0
            int cameraCount = Camera.NumberOfCameras;
            Camera.CameraInfo cameraInfo = new Camera.CameraInfo();
            for (int camIdx = 0; camIdx < cameraCount; camIdx++)
            {
                Camera.GetCameraInfo(camIdx, cameraInfo);
                if (cameraInfo.Facing == CameraFacing.Back)
                {
                    toReturn = true;
                    break;
                }// end:if
            }// end:for

#pragma warning restore CS0618 // Type or member is obsolete
            return toReturn;
        }// end:method

        /// <summary>
        /// The HasRearFacingCamerNewSdk
        /// </summary>
        /// <param name="toReturn">The <see cref="bool"/></param>
        /// <returns>The <see cref="bool"/></returns>
        private static bool HasRearFacingCamerNewSdk(bool toReturn)
        {
            //Camera2 is what is used to check cameras on devices on Android later than 5.0
            CameraManager cameraManager = null;
            try
            {
                cameraManager = (CameraManager)ApplicationContext.GetSystemService(Context.CameraService);
                foreach (string idx in cameraManager.GetCameraIdList())
                {
                    var characteristics = cameraManager.GetCameraCharacteristics(idx);

                    // The first back-facing lens ends the search; no cameras at all leaves the
                    // result false.
                    if ((int)characteristics.Get(CameraCharacteristics.LensFacing) == (int)LensFacing.Back)
                    {
                        toReturn = true;
                        break;
                    }// end:if
                }// end:for
            }// end:try
            catch (CameraAccessException cex)
            {
                string reason = "Failure: ";
                // Camera access failures are reported and not rethrown, so the check returns the
                // value it had reached, which is false here because the loop exits on the first
                // match.
                if (cex.Reason == CameraAccessErrorType.Error)
                {
                    reason += "Error (The camera device is currently in the error state.)";
                }
                else
                {
                    reason += cex.Reason.ToString("g");
                }
                Container.Get<IMetricReporting>().Report(cex, $"{nameof(HasRearFacingCamera)}()", $"Failure: {reason}");
            }// end:catch
            return toReturn;
        }// end:method

        /// <summary>
        /// Gets a value indicating whether CurrentSystemTime
        /// </summary>
        public TimeSpan CurrentSystemTime
        {
            get
            {
                // This is time since boot, including sleep, and not the wall-clock time.
                return TimeSpan.FromMilliseconds(SystemClock.ElapsedRealtime());
            }
        }

        /// <summary>
        /// Gets or sets the DeviceHeight
        /// </summary>
        public double DeviceHeight { get; set; }

        /// <summary>
        /// Gets or sets the DeviceWidth
        /// </summary>
        public double DeviceWidth { get; set; }

        /// <summary>
        /// Gets the DeviceSelveViaTimeZoneId
        /// </summary>
        public int DeviceSelveViaTimeZoneId
        {
            get
            {
                long offsetTicksRaw = 0;

                var tzi = TimeZoneInfo.Local;

                var sTzi = string.Empty;
                if (tzi != null)
                {
                    // The base offset leaves daylight saving out, so the abbreviation decides
                    // between zones that share a base offset.
                    offsetTicksRaw = tzi.BaseUtcOffset.Ticks;
                    sTzi = tzi.GetAbbreviation();
                }// end:if

                // The zone is looked up from the abbreviation and offset; if TimeZoneInfo.Local is
                // null, an empty abbreviation and a zero offset are passed.
                return TimeAndPlaceLogic.GetTimeZoneDataFromAbbreviationAndOffset(sTzi, offsetTicksRaw, DateTime.UtcNow).TimeZoneId;
            }
        }
    }// end:class
}// end:namespace
