/*
 * Turns a string into base64 text of its gzip-compressed UTF-8 bytes and back. The one-argument
 * constructor compresses into GzippedJson, and GetDecompressed undoes the same three steps in
 * reverse order.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace SelveVia.Remote
{
	/// <summary>
	/// This class is meant to wrap up json in compression.
	/// </summary>
	public class CompressedJsonWrapper
	{
		public string GzippedJson { get; set; }
		
		/// <summary>
		/// Leaves GzippedJson null until it is assigned, and calling GetDecompressed before then
		/// makes Convert.FromBase64String throw.
		/// </summary>
		public CompressedJsonWrapper() { }

		public CompressedJsonWrapper(string uncompressed)
		{
			GzippedJson = Compress(uncompressed);
		}

		private string Compress(string body)
		{
			var bytes = Encoding.UTF8.GetBytes(body);

			byte[] gzippedArray;
			
			using(var ms = new MemoryStream())
			{
				// The GZipStream must be disposed before ms.ToArray runs so that the gzip footer
				// is written, otherwise the output is truncated.
				using(var zip = new GZipStream(ms, CompressionMode.Compress))
				{
					zip.Write(bytes, 0, bytes.Length);
					zip.Flush();
				}

				gzippedArray = ms.ToArray();
			}

			return Convert.ToBase64String(gzippedArray);
		}

		public string GetDecompressed()
		{
			return Decompress(this.GzippedJson);
		}

		private static string Decompress(string text)
		{
			using(var ms = new MemoryStream(Convert.FromBase64String(text)))
			using(var zip = new GZipStream(ms, CompressionMode.Decompress))
			{
				var outStream = new MemoryStream();
				var buffer = new byte[32768];

				int count;
				// Reads 32 KB chunks until Read returns 0, so the output size does not depend on
				// the buffer size.
				while ((count = zip.Read(buffer, 0, buffer.Length)) > 0)
				{
					outStream.Write(buffer, 0, count);
					outStream.Flush();
				}

				return Encoding.UTF8.GetString(outStream.ToArray());
			}
		}
	}
}
