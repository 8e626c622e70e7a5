using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Net.Wifi;
using Android.Print;
using Android.Webkit;
using IxleRia.ErrorHandling;
using Java.Util;
using SelveVia.ErrorHandling;
using SelveVia.Forms.BackgroundService.Droid;
using SelveVia.ViewModels;

namespace SelveVia.Printing
{
    /// <summary>
    /// Prints on Android: to a paired Bluetooth printer through its serial port (CPCL label
    /// commands, or plain lines of text for the line printers), or through the Android print
    /// service (the items as HTML, from a web view).
    /// </summary>
    public class PrinterAndroid : SelveViaPrinterBase, IPrinter
    {
        /// <summary>
        /// The serial port profile, the service Bluetooth receipt and label printers offer.
        /// </summary>
        private static readonly UUID SerialPortProfile = UUID.FromString("00001101-0000-1000-8000-00805F9B34FB");

        /// <summary>
        /// Characters on a line of three-inch paper; wider paper takes proportionally more.
        /// </summary>
        private const int CharactersPerLineOnThreeInchPaper = 32;

        private static Context ApplicationContext => AndroidApplicationStatus.ApplicationContext;

        public bool RequiresUserToPickDeviceType => true;

        /// <summary>
        /// The paired Bluetooth devices (while Bluetooth is on), then the print service.
        /// </summary>
        public IReadOnlyCollection<object> GetAvailablePrinters()
        {
            var printers = new List<object>();
            var adapter = BluetoothAdapter.DefaultAdapter;
            if (adapter != null && adapter.IsEnabled)
            {
                printers.AddRange(adapter.BondedDevices.Select(device => new BluetoothPrinterToStringWrapper(device)));
            }
            printers.Add(new BluetoothPrinterToStringWrapper(PrinterConsts.AndroidPrintService));
            return printers;
        }

        /// <summary>
        /// Bluetooth printers need Bluetooth, the print service's network printers need Wi-Fi.
        /// </summary>
        public PrinterConnectionResponse IsPrintingAvailable()
        {
            var adapter = BluetoothAdapter.DefaultAdapter;
            var bluetoothOn = adapter != null && adapter.IsEnabled;
            var wifiOn = (ApplicationContext?.GetSystemService(Context.WifiService) as WifiManager)?.IsWifiEnabled == true;
            if (bluetoothOn || wifiOn)
            {
                return PrinterConnectionResponse.SuccessfulResponse;
            }
            var response = PrinterConnectionResponse.UnsuccessfulResponse;
            response.ConnectionIdentifier = PrinterConnectionResponse.ConnectionErrorType.NoBluetoothOrWifi;
            response.Message = "Turn on Bluetooth to print on a Bluetooth printer, or Wi-Fi to print through the print service.";
            return response;
        }

        public Task<GeneralResponse> PrintListItems(IEnumerable<LabeledListItem> listItems, PrintSettingsViewModel viewModel)
        {
            if (viewModel.IsAndroidPrintService)
            {
                return PrintWithPrintService(ConvertToMarkupText(listItems), viewModel);
            }
            var takesCpcl = TakesCpcl(viewModel.SelectedPrinterType);
            var formatter = new CpclPrinterFormatter
            {
                NumberOfCharactersPerLine = (int)(CharactersPerLineOnThreeInchPaper * viewModel.EffectivePaperWidthInInches / 3),
                StripTextCommands = !takesCpcl
            };
            var document = formatter.GetFormattedText(listItems);
            return PrintOverBluetooth(takesCpcl ? document : ToPlainLines(document), viewModel);
        }

        /// <summary>
        /// Without its label frame the formatter's text still carries the position of each line
        /// (TEXT and ML commands); a line printer takes the lines alone.
        /// </summary>
        private static string ToPlainLines(string document)
        {
            document = Regex.Replace(document, @"(?m)^(ML \d+ )?TEXT \d+ \d+ \d+ \d+ ", string.Empty);
            return Regex.Replace(document, @"(?m)^ENDML\r?\n", string.Empty);
        }

        /// <summary>
        /// Tables are laid out in CPCL, which only the label printers take.
        /// </summary>
        public Task<GeneralResponse> PrintTable(Table table, PrintSettingsViewModel viewModel)
        {
            var commands = new CpclPrinterFormatter().GetFormattedText(table, viewModel.EffectivePaperWidthInInches);
            return PrintOverBluetooth(commands, viewModel);
        }

        /// <summary>
        /// Citizen and Star print lines of text; the other types take CPCL.
        /// </summary>
        private static bool TakesCpcl(object printerType)
        {
            var type = printerType?.ToString();
            return type != PrinterTypes.Citizen && type != PrinterTypes.Star;
        }

        private static async Task<GeneralResponse> PrintOverBluetooth(string document, PrintSettingsViewModel viewModel)
        {
            var device = (viewModel.SelectedPrinterDevice as BluetoothPrinterToStringWrapper)?.BackingObject;
            if (device == null)
            {
                return new GeneralResponse { Succeeded = false, Message = "Select a Bluetooth printer to print on." };
            }
            // The printers take single-byte text.
            var bytes = Encoding.Latin1.GetBytes(viewModel.DuplicateAccordingToNumberOfCopies(document));
            try
            {
                using (var socket = device.CreateRfcommSocketToServiceRecord(SerialPortProfile))
                {
                    await socket.ConnectAsync();
                    await socket.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                    await socket.OutputStream.FlushAsync();
                    socket.Close();
                }
                return GeneralResponse.SuccessfulResponse;
            }
            catch (Java.IO.IOException ex)
            {
                return new GeneralResponse { Succeeded = false, Message = $"Could not print on {device.Name}: {ex.Message}" };
            }
        }

        /// <summary>
        /// The web view must be made on the main thread; the job is handed to the print service
        /// once the page has loaded.
        /// </summary>
        private static Task<GeneralResponse> PrintWithPrintService(string markup, PrintSettingsViewModel viewModel)
        {
            var activity = AndroidApplicationStatus.CurrentActivity;
            if (activity == null)
            {
                return Task.FromResult(new GeneralResponse { Succeeded = false, Message = "The print service needs the app on screen." });
            }
            var html = $"<html><body style=\"font-size:{viewModel.FontSize}px\">{markup}</body></html>";
            var printed = new TaskCompletionSource<GeneralResponse>();
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                var webView = new WebView(activity);
                webView.SetWebViewClient(new PrintWhenLoadedClient(activity, printed));
                webView.LoadDataWithBaseURL(null, html, "text/HTML", "UTF-8", null);
            });
            return printed.Task;
        }

        private class PrintWhenLoadedClient : WebViewClient
        {
            private readonly Activity activity;

            private readonly TaskCompletionSource<GeneralResponse> printed;

            public PrintWhenLoadedClient(Activity activity, TaskCompletionSource<GeneralResponse> printed)
            {
                this.activity = activity;
                this.printed = printed;
            }

            public override void OnPageFinished(WebView view, string url)
            {
                var printManager = (PrintManager)activity.GetSystemService(Context.PrintService);
                var jobName = activity.ApplicationInfo.LoadLabel(activity.PackageManager) + " Document";
                printManager.Print(jobName, view.CreatePrintDocumentAdapter(jobName), null);
                printed.TrySetResult(GeneralResponse.SuccessfulResponse);
            }
        }
    }
}
