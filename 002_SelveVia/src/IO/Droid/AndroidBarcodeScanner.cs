/*
 * Puts the base class's barcode and QR scanners behind an Android camera permission check. Both
 * public scan methods first await the shared permission routine. That routine reads the camera
 * status, asks the user when it is not already granted, and turns the outcome into a
 * GeneralResponse. Only when that response reports success does the call go on to the base
 * scanner, whose result then replaces the permission response. Exceptions from the permission
 * plugin or the base scanner are caught, reported through the metric service at Error severity,
 * and returned as a failed response instead of being thrown.
 */
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using SelveVia.ErrorHandling;
using SelveVia.Forms.BackgroundService.Droid;
using System;
using System.Threading.Tasks;

namespace SelveVia.IO.Droid
{
    public class AndroidBarcodeScanner : BarcodeScannerBase
    {
        /// <summary>
        /// Expression-bodied, so it reads the current activity again on each access instead of
        /// keeping one captured earlier.
        /// </summary>
        private static Android.Content.Context CurrentContext => AndroidApplicationStatus.CurrentActivity;
        /// <summary>
        /// Returns Succeeded true only when the final camera status is Granted; any other status,
        /// including a failed or unanswered request, gives a failure with a message for the user.
        /// </summary>
        private async Task<GeneralResponse<string>> DoCommonPermissionCameraLogic()
        {
            var toReturn = new GeneralResponse<string>() { Succeeded = true };
            var status = PermissionStatus.Unknown;

            try
            {
                status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                if (status != PermissionStatus.Granted)
                {
                    // The rationale result is discarded; the request below runs whatever it
                    // returns.
                    await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Camera);
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Camera });
                    // If the result map has no camera entry, status keeps the value from the first
                    // check, which is not Granted, so the method reports a denial.
                    if (results.ContainsKey(Permission.Camera))
                    {
                        status = results[Permission.Camera];
                    }
                }
            }
            catch (Exception ex)
            {
                toReturn.Succeeded = false;
                toReturn.Message = "Error attempting to get camera permission. Please restart IxleRiaMobile and try again.";
                Container.Get<Interfaces.IMetricReporting>().Report(ex, MetricReporting.SelveViaSeverity.Error);
            }

            // These branches run after the try/catch and set Succeeded and Message from status
            // alone. A status still at Unknown, for example because the first check threw, lands
            // in the last branch.
            if (status == PermissionStatus.Granted)
            {
                toReturn.Succeeded = true;
            }
            else if (status != PermissionStatus.Unknown)
            {
                toReturn.Succeeded = false;
                toReturn.Message = "Camera permissions are not available. Please allow IxleRiaMobile to use the camera to enable this functionality.";
            }
            else if (status == PermissionStatus.Unknown)
            {
                toReturn.Succeeded = false;
                toReturn.Message = "Camera permissions are not available. Please allow the app to use the camera to enable this functionality.";
            }

            return toReturn;
        }

        public override async Task<GeneralResponse<string>> ShowBarcodeScannerAsync(System.Func<string, string> validation)
        {
            var toReturn = await DoCommonPermissionCameraLogic();
            try
            {
                if (toReturn.Succeeded)
                {
                    // The base result replaces the permission response as a whole, so its
                    // Succeeded and Message are what the caller gets.
                    toReturn = await base.ShowBarcodeScannerAsync(validation);
                }
            }
            catch (Exception ex)
            {
                toReturn.Succeeded = false;
                toReturn.Message = "Error attempting to get camera permission. Please restart the app and try again.";
                Container.Get<Interfaces.IMetricReporting>().Report(ex, MetricReporting.SelveViaSeverity.Error);
            }
            return toReturn;
        }

        public override async Task<GeneralResponse<string>> ShowQrScannerAsync(System.Func<string, string> validation)
        {
            var toReturn = await DoCommonPermissionCameraLogic();
            try
            {
                if (toReturn.Succeeded)
                {
                    toReturn = await base.ShowQrScannerAsync(validation);
                }
            }
            catch (Exception ex)
            {
                toReturn.Succeeded = false;
                toReturn.Message = "Error attempting to get camera permission. Please restart the app and try again.";
                Container.Get<Interfaces.IMetricReporting>().Report(ex, MetricReporting.SelveViaSeverity.Error);
            }
            return toReturn;
        }
    }
}
