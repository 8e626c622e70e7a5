/*
 * Serializes any object to JSON, encrypts it and writes it to the shared user data path, returning
 * the file save result. If encryption produces null or empty text, nothing is written, so the
 * existing file is not overwritten with empty content. That failure is reported with the caller's
 * name, the object's ToString output and the text length.
 */
using Newtonsoft.Json;
using SelveVia.ErrorHandling;
using SelveVia.Models;
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace SelveVia.Interfaces
{
	public static class LocalDataBaseExtensions
	{
		/// <summary>
		/// The caller name comes from CallerMemberName. A null argument is reported as Critical,
		/// but the method still goes on to serialize and save.
		/// </summary>
		public static async Task<GeneralResponse> SaveSharedUserDataImplementation(this object userAgnosticData, [CallerMemberName] string caller = null)
		{
			if (userAgnosticData == null)
			{
				var exception = new ArgumentNullException(nameof(userAgnosticData), $"Called by {caller}");
				Container.Get<IMetricReporting>().Report(exception, SelveVia.MetricReporting.SelveViaSeverity.Critical);
			}

			var text = JsonConvert.SerializeObject(userAgnosticData);
			var encryptedText = Container.Get<IEncrypter>().EncryptString(text);

			if (!string.IsNullOrEmpty(encryptedText))
			{
				var response = await Container.Get<IFileOperations>().SaveTextAsync(Container.Get<IPathManager>().LocalSharedUserPath, encryptedText);
				return response;
			}
			else
			{
				var response = GeneralResponse.UnsuccessfulResponse;
				response.Message = "Error saving the shared user data - this would have wiped out user data, so no saving occurred.";
				// Builds a diagnostic message for the report; the returned response carries only
				// the shorter message.
				var message = response.Message + "\nCaller:" + caller + "\nUserAgnosticData Info:" + (userAgnosticData != null ? "User Data Info:" + userAgnosticData.ToString() : "Null user") + "\nUserAgnosticData Xml length:" + (text?.Length ?? 0) + "\nEncrypted:" + encryptedText;
				var newException = new Exception(message);
				Container.Get<IMetricReporting>().Report(newException, SelveVia.MetricReporting.SelveViaSeverity.Error);
				return response;
			}
		}
	}
}
