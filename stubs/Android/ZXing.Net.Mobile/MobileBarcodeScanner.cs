// Stand-in for ZXing.Net.Mobile's MobileBarcodeScanner (Android): Scan starts the scanner
// activity over the app (which pauses and stops the app's activity, as on a phone); the camera
// reads the phone's next barcode (HostDevice.NextBarcode, used up by the read; null = the user
// backs out), and the activity finishes, which brings the app's activity back.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using StandIn.Device;
using ZXing;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public List<BarcodeFormat> PossibleFormats { get; set; } = new List<BarcodeFormat>();
    }

    public class MobileBarcodeScanner
    {
        private static Context context;

        internal static TaskCompletionSource<Result> PendingScan;

        internal static MobileBarcodeScanningOptions PendingOptions;

        public static void Initialize(Application application)
        {
            context = application;
        }

        public Task<Result> Scan()
        {
            return Scan(new MobileBarcodeScanningOptions());
        }

        public Task<Result> Scan(MobileBarcodeScanningOptions options)
        {
            if (context == null)
            {
                throw new InvalidOperationException("Call MobileBarcodeScanner.Initialize (Application) before scanning");
            }
            PendingScan = new TaskCompletionSource<Result>();
            PendingOptions = options;
            context.StartActivity(new Intent(context, typeof(ZxingActivity)));
            return PendingScan.Task;
        }
    }

    /// <summary>The scanner screen: reads one barcode and closes.</summary>
    public class ZxingActivity : Activity
    {
        protected override void OnResume()
        {
            base.OnResume();
            var scan = MobileBarcodeScanner.PendingScan;
            if (scan == null)
            {
                return;
            }
            MobileBarcodeScanner.PendingScan = null;
            var text = HostDevice.NextBarcode;
            HostDevice.NextBarcode = null;
            var format = MobileBarcodeScanner.PendingOptions?.PossibleFormats?.FirstOrDefault() ?? BarcodeFormat.QR_CODE;
            Finish();
            scan.SetResult(text == null ? null : new Result(text, null, null, format));
        }
    }
}
