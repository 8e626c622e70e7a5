/*
 * Backs a barcode entry screen with label and button texts, editable entry text, a scan button
 * that can be shown or hidden, a settable next-button action and an async start of the scanner.
 */
using SelveVia.ErrorHandling;
using System;
using System.Threading.Tasks;

namespace SelveVia.Interfaces
{
    public interface IScanBarcodeViewModel
    {
        string BarcodeLabelText { get; }
        string BarcodeEntryText { get; set; }
        string ScanButtonText { get; }
        bool IsScanButtonVisible { get; set; }
        string NextButtonText { get; }
        string BackButtonText { get; }
        string SubjectForValidationFailMessage { get; }
        Action NextButtonClicked { get; set; }
        Task<GeneralResponse> StartBarcodeScannerAsync();
    }
}
