/*
 * Holds the outcome of a barcode scan: whether it was cancelled, and its text.
 */
namespace SelveVia.Interfaces
{
    public class BarcodeScannerResult
    {
        public bool ScanCancelled { get; set; }
        public string ScanResult { get; set; }
    }
}
