// Stand-in for the device parts of Mono.Android (Android.Bluetooth, .Net, .Net.Wifi, .Telephony,
// .Hardware, .Hardware.Camera2, .Media, .Provider, .Util, .Print, .Webkit). They answer from the
// phone the host plays (StandIn.Device.HostDevice): the Bluetooth adapter lists the paired printer
// and a socket to it writes what it is sent to HostDevice.PrinterOutputPath; the print service
// writes each job's document to a file; the network state is the host's.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using StandIn.Device;

namespace Android.Bluetooth
{
    public class BluetoothManager : Java.Lang.Object
    {
        public BluetoothAdapter Adapter => BluetoothAdapter.DefaultAdapter;
    }

    public class BluetoothAdapter : Java.Lang.Object
    {
        public static BluetoothAdapter DefaultAdapter { get; } = new BluetoothAdapter();

        /// <summary>
        /// Fixed here; on Android this reports whether Bluetooth is switched on.
        /// </summary>
        public bool IsEnabled => true;

        /// <summary>The devices paired with the phone: the host's printer, if it has one.</summary>
        public ICollection<BluetoothDevice> BondedDevices
        {
            get
            {
                var name = HostDevice.PairedPrinterName;
                return name == null ? new List<BluetoothDevice>() : new List<BluetoothDevice> { new BluetoothDevice(name) };
            }
        }
    }

    public class BluetoothDevice : Java.Lang.Object
    {
        internal BluetoothDevice(string name)
        {
            Name = name;
            // A made-up address from a hash of the name, the same for the same name, in place of
            // the device's hardware address.
            var hash = SHA256.HashData(Encoding.UTF8.GetBytes(name));
            Address = string.Join(":", hash.Take(6).Select(b => b.ToString("X2")));
        }

        public string Name { get; }

        public string Address { get; }

        /// <summary>
        /// The UUID is ignored here; on Android it names the service the socket connects to.
        /// </summary>
        public BluetoothSocket CreateRfcommSocketToServiceRecord(Java.Util.UUID uuid)
        {
            return new BluetoothSocket(this);
        }
    }

    /// <summary>A serial (RFCOMM) link to a paired device; the host's printer appends what it receives to its output file.</summary>
    public class BluetoothSocket : Java.Lang.Object
    {
        private readonly BluetoothDevice device;

        private Stream output;

        internal BluetoothSocket(BluetoothDevice device)
        {
            this.device = device;
        }

        public bool IsConnected => output != null;

        public Stream OutputStream => output ?? throw new Java.IO.IOException("socket not connected");

        public void Connect()
        {
            if (device.Name != HostDevice.PairedPrinterName)
            {
                throw new Java.IO.IOException("read failed, socket might closed or timeout, read ret: -1");
            }
            var path = HostDevice.PrinterOutputPath;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            output = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.Read);
        }

        public Task ConnectAsync()
        {
            return Task.Run(Connect);
        }

        public void Close()
        {
            output?.Dispose();
            output = null;
        }

        protected override void Dispose(bool disposing)
        {
            Close();
        }
    }
}

namespace Android.Net
{
    public class ConnectivityManager : Java.Lang.Object
    {
        public NetworkInfo ActiveNetworkInfo => HostDevice.NetworkAvailable ? new NetworkInfo() : null;
    }

    public class NetworkInfo : Java.Lang.Object
    {
        /// <summary>
        /// Both values are fixed: whatever network the host has shows as connected Wi-Fi.
        /// </summary>
        public bool IsConnected => true;

        public string TypeName => "WIFI";
    }
}

namespace Android.Net.Wifi
{
    public class WifiManager : Java.Lang.Object
    {
        public bool IsWifiEnabled => HostDevice.NetworkAvailable;
    }
}

namespace Android.Telephony
{
    public class TelephonyManager : Java.Lang.Object
    {
        /// <summary>The phone has no SIM card, so no operator.</summary>
        public string NetworkOperatorName => string.Empty;
    }
}

namespace Android.Hardware
{
    public enum CameraFacing
    {
        Back = 0,
        Front = 1
    }

    /// <summary>The old camera API: the phone has one back camera when HostDevice.HasCamera.</summary>
    public class Camera : Java.Lang.Object
    {
        public static int NumberOfCameras => HostDevice.HasCamera ? 1 : 0;

        public static void GetCameraInfo(int cameraId, CameraInfo cameraInfo)
        {
            if (cameraId < 0 || cameraId >= NumberOfCameras)
            {
                throw new Java.Lang.Exception("Unknown camera ID");
            }
            cameraInfo.Facing = CameraFacing.Back;
        }

        public class CameraInfo : Java.Lang.Object
        {
            public CameraFacing Facing { get; set; }
        }
    }
}

namespace Android.Hardware.Camera2
{
    public enum LensFacing
    {
        Front = 0,
        Back = 1,
        External = 2
    }

    public enum CameraAccessErrorType
    {
        Disabled = 1,
        Disconnected = 2,
        Error = 3,
        InUse = 4,
        MaxCamerasInUse = 5
    }

    public class CameraAccessException : Java.Lang.Exception
    {
        public CameraAccessException(CameraAccessErrorType reason) : base(reason.ToString())
        {
            Reason = reason;
        }

        public CameraAccessErrorType Reason { get; }
    }

    public class CameraManager : Java.Lang.Object
    {
        public string[] GetCameraIdList()
        {
            return HostDevice.HasCamera ? new[] { "0" } : new string[0];
        }

        public CameraCharacteristics GetCameraCharacteristics(string cameraId)
        {
            if (!GetCameraIdList().Contains(cameraId))
            {
                // An unknown id throws CameraAccessException with Disconnected here, whereas
                // Android throws IllegalArgumentException.
                throw new CameraAccessException(CameraAccessErrorType.Disconnected);
            }
            return new CameraCharacteristics();
        }
    }

    public class CameraCharacteristics : Java.Lang.Object
    {
        public static Key LensFacing { get; } = new Key("android.lens.facing");

        public Java.Lang.Object Get(Key key)
        {
            return key == LensFacing ? new Java.Lang.Integer((int)Camera2.LensFacing.Back) : null;
        }

        public class Key : Java.Lang.Object
        {
            internal Key(string name)
            {
                Name = name;
            }

            public string Name { get; }
        }
    }
}

namespace Android.Media
{
    /// <summary>Plays a sound file headless: preparing and playing finish at once, each reported on the main thread.</summary>
    public class MediaPlayer : Java.Lang.Object
    {
        private readonly Handler handler = new Handler(Looper.MainLooper);

        public event EventHandler Prepared;

        public event EventHandler Completion;

        public string DataSource { get; private set; }

        public bool IsPlaying { get; private set; }

        public void SetDataSource(Java.IO.FileDescriptor fd, long offset, long length)
        {
            // Offset and length are ignored and only the path is kept, so the whole file is the
            // source, unlike Android, which uses just that range.
            DataSource = fd.Path;
        }

        public void PrepareAsync()
        {
            if (DataSource == null)
            {
                throw new Java.Lang.Exception("prepareAsync called in state 1");
            }
            handler.Post(() => Prepared?.Invoke(this, EventArgs.Empty));
        }

        public void Start()
        {
            IsPlaying = true;
            handler.Post(() =>
            {
                IsPlaying = false;
                Completion?.Invoke(this, EventArgs.Empty);
            });
        }

        public void Release()
        {
            IsPlaying = false;
            DataSource = null;
        }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            /// <summary>The phone's id: 16 hex digits, the same for the same machine and data folder.</summary>
            public static string GetString(ContentResolver resolver, string name)
            {
                // Any other name gives null here, whereas Android looks that setting up.
                if (name != AndroidId)
                {
                    return null;
                }
                var hash = SHA256.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "|" + HostDevice.DataFolder));
                return Convert.ToHexString(hash, 0, 8).ToLowerInvariant();
            }
        }
    }
}

namespace Android.Util
{
    public static class Log
    {
        public static int Debug(string tag, string msg)
        {
            // Writes to standard error, not the system log, and returns 0 where Android returns
            // the number of bytes written.
            Console.Error.WriteLine("D/" + tag + ": " + msg);
            return 0;
        }
    }
}

namespace Android.Webkit
{
    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageFinished(WebView view, string url)
        {
        }
    }

    /// <summary>Holds the page it is given (no rendering); its print adapter prints that page.</summary>
    public class WebView : Android.Views.ViewGroup
    {
        private WebViewClient client;

        public WebView(Context context) : base(context)
        {
        }

        internal string Data { get; private set; }

        public void SetWebViewClient(WebViewClient client)
        {
            this.client = client;
        }

        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            Data = data;
            new Handler(Looper.MainLooper).Post(() => client?.OnPageFinished(this, baseUrl));
        }

        public Android.Print.PrintDocumentAdapter CreatePrintDocumentAdapter(string documentName)
        {
            return new Android.Print.PrintDocumentAdapter(documentName, Data);
        }
    }
}

namespace Android.Print
{
    public class PrintAttributes : Java.Lang.Object
    {
    }

    public class PrintDocumentAdapter : Java.Lang.Object
    {
        internal PrintDocumentAdapter(string documentName, string content)
        {
            DocumentName = documentName;
            Content = content;
        }

        internal string DocumentName { get; }

        internal string Content { get; }
    }

    public class PrintJob : Java.Lang.Object
    {
        internal PrintJob(string label, string documentPath)
        {
            Label = label;
            DocumentPath = documentPath;
        }

        public string Label { get; }

        /// <summary>Where the printed document was written.</summary>
        public string DocumentPath { get; }
    }

    /// <summary>The phone's print service: each job's document is written to a file in the data folder's "print-service" folder.</summary>
    public class PrintManager : Java.Lang.Object
    {
        private readonly List<PrintJob> jobs = new List<PrintJob>();

        public IList<PrintJob> PrintJobs
        {
            get { lock (jobs) { return jobs.ToList(); } }
        }

        public PrintJob Print(string printJobName, PrintDocumentAdapter documentAdapter, PrintAttributes attributes)
        {
            lock (jobs)
            {
                // No dialog is shown and the attributes are ignored; the adapter's page is written
                // straight to a file named by the job's place in the list and the adapter's
                // document name, e.g. the third job for receipt goes to 003-receipt.html.
                var folder = Path.Combine(HostDevice.DataFolder, "print-service");
                Directory.CreateDirectory(folder);
                var path = Path.Combine(folder, $"{jobs.Count + 1:000}-{documentAdapter.DocumentName}.html");
                File.WriteAllText(path, documentAdapter.Content ?? string.Empty);
                var job = new PrintJob(printJobName, path);
                jobs.Add(job);
                return job;
            }
        }
    }
}
