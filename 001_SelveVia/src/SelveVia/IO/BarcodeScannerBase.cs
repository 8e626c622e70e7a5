using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SelveVia.ErrorHandling;
using SelveVia.Interfaces;
using ZXing;
using ZXing.Mobile;

namespace SelveVia.IO
{
	/// <summary>
	/// Scans with the camera's scanner view. The view is a screen of its own, so it sends the app
	/// to the background; the flag stays set until the app has come back (HandleAppResume), so
	/// that the return is not taken for a return after inactivity.
	/// </summary>
	public abstract class BarcodeScannerBase : IBarcodeScanner
	{
		private static readonly List<BarcodeFormat> BarcodeFormats = new List<BarcodeFormat>
		{
			BarcodeFormat.CODE_128, BarcodeFormat.CODE_39, BarcodeFormat.CODE_93, BarcodeFormat.CODABAR,
			BarcodeFormat.EAN_8, BarcodeFormat.EAN_13, BarcodeFormat.UPC_A, BarcodeFormat.UPC_E,
			BarcodeFormat.ITF, BarcodeFormat.PDF_417, BarcodeFormat.DATA_MATRIX, BarcodeFormat.QR_CODE
		};

		private static readonly List<BarcodeFormat> QrFormats = new List<BarcodeFormat> { BarcodeFormat.QR_CODE };

		public bool InitiatedBackgroundingOfApp { get; private set; }

		public void HandleAppResume()
		{
			InitiatedBackgroundingOfApp = false;
		}

		public virtual Task<GeneralResponse<string>> ShowBarcodeScannerAsync(Func<string, string> validation)
		{
			return ScanAndValidateAsync(BarcodeFormats, validation);
		}

		public virtual Task<GeneralResponse<string>> ShowQrScannerAsync(Func<string, string> validation)
		{
			return ScanAndValidateAsync(QrFormats, validation);
		}

		/// <summary>
		/// A scan the user backs out of is ScanCancelled; the text is returned as read.
		/// </summary>
		public async Task<BarcodeScannerResult> ScanBarcodeAsync()
		{
			var result = await ScanAsync(BarcodeFormats);
			return new BarcodeScannerResult { ScanCancelled = result == null, ScanResult = result?.Text };
		}

		private async Task<Result> ScanAsync(List<BarcodeFormat> formats)
		{
			InitiatedBackgroundingOfApp = true;
			var options = new MobileBarcodeScanningOptions { PossibleFormats = formats };
			return await new MobileBarcodeScanner().Scan(options);
		}

		/// <summary>
		/// The scanned text, trimmed, must pass the validation (null or empty = acceptable);
		/// otherwise the response carries the validation's message.
		/// </summary>
		private async Task<GeneralResponse<string>> ScanAndValidateAsync(List<BarcodeFormat> formats, Func<string, string> validation)
		{
			var response = new GeneralResponse<string>();
			var result = await ScanAsync(formats);
			if (result == null)
			{
				response.Succeeded = false;
				response.Identifier = GeneralResponse.ErrorType.UserCancelled;
				response.Message = "The scan was cancelled.";
				return response;
			}
			var scanned = result.Text?.Trim();
			var validationMessage = validation?.Invoke(scanned);
			if (!string.IsNullOrEmpty(validationMessage))
			{
				response.Succeeded = false;
				response.Message = validationMessage;
				return response;
			}
			response.Succeeded = true;
			response.Data = scanned;
			return response;
		}
	}
}
