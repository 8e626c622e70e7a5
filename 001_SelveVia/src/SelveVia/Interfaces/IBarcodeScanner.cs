/*
 * Opens barcode or QR scanners that each take a validation function over the scanned string,
 * offers a plain scan, and inherits the app-resume handling contract.
 */
using System;
using System.Threading.Tasks;
using SelveVia.ErrorHandling;

namespace SelveVia.Interfaces
{
    public interface IBarcodeScanner : IBackgroundingOperation
    {
        Task<GeneralResponse<string>> ShowBarcodeScannerAsync(Func<string, string> validation);
        Task<GeneralResponse<string>> ShowQrScannerAsync(Func<string, string> validation);
        Task<BarcodeScannerResult> ScanBarcodeAsync();
    }
}
