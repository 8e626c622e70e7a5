/*
 * Wraps file system and embedded resource access so that most failures come back as a
 * GeneralResponse with Succeeded false and the exception message, instead of being thrown.
 * SaveText, DeleteFile and ReadText take a shared lock object, while SaveTextAsync uses its own
 * one-slot semaphore; the two guards are independent of each other. Read failures are also
 * reported through the metric reporting service taken from Container. Embedded resource reads go
 * through GetManifestResourceStream, which throws with a list of the available names. The retry
 * helpers rerun an action up to a given count, pausing 200 ms after each failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using SelveVia.ErrorHandling;
using SelveVia.Interfaces;
using SelveVia.MetricReporting;
using SelveVia.Threading;


using System.Threading.Tasks;

namespace SelveVia.IO
{
	public class FileOperations : IFileOperations
	{
		/// <summary>
		/// Lets only one of SaveText, DeleteFile or ReadText touch the disk at a time within one
		/// instance.
		/// </summary>
		private readonly object fileLock = new object();

		/// <summary>
		/// Initial and maximum count of 1 make this an awaitable mutex for SaveTextAsync.
		/// </summary>
		private readonly SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1, 1);

		public GeneralResponse SaveText(string path, string contents)
		{
			GeneralResponse genResult = new GeneralResponse();
			// Starts as success, and only the catch clears it, so Succeeded is false exactly when
			// an exception was thrown.
			genResult.Succeeded = true;
			try
			{
				lock (this.fileLock)
				{
					string dir = System.IO.Path.GetDirectoryName(path);
					if (!System.IO.Directory.Exists(dir))
					{
						System.IO.Directory.CreateDirectory(dir);
					}

					System.IO.File.WriteAllText(path, contents);
				}
			}
			catch (Exception e)
			{
				genResult.Succeeded = false;
				genResult.Message = e.Message;
			}

			return genResult;
		}

		public async Task<GeneralResponse> SaveTextAsync(string path, string contents)
		{
			GeneralResponse response = new GeneralResponse();
			response.Succeeded = true;
			// The wait comes before the try, so the Release in finally runs only after the slot
			// was actually taken.
			await this.semaphoreSlim.WaitAsync();
			try
			{
				string dir = System.IO.Path.GetDirectoryName(path);
				if (!System.IO.Directory.Exists(dir))
				{
					System.IO.Directory.CreateDirectory(dir);
				}
				// The text goes to a sibling file named path plus "temp" (for example "a.xml"
				// becomes "a.xmltemp"), which is then copied over the target with overwrite.
				string tempFileLocation = path + "temp";
				using (FileStream sourceStream = new FileStream(tempFileLocation, FileMode.Create))
				{
					using (StreamWriter destinationWriter = new StreamWriter(sourceStream))
					{
						// Leaving the using blocks flushes and closes the temp file before
						// File.Copy reads it.
						await destinationWriter.WriteAsync(contents);
					}
				}
				System.IO.File.Copy(tempFileLocation, path, true);
			}
			catch (Exception ex)
			{
				response.Succeeded = false;
				response.Message = ex.Message;
			}
			finally
			{
				this.semaphoreSlim.Release();
			}
			return response;
		}


		public GeneralResponse DeleteFile(string path)
		{
			var result = new GeneralResponse { Succeeded = true };
			try
			{
				lock (this.fileLock)
				{
					System.IO.File.Delete(path);
				}
			}
			catch (Exception e)
			{
				result.Succeeded = false;
				result.Message = e.Message;
			}

			return result;
		}

		public GeneralResponse ReadText(string path, out string contents)
		{
			GeneralResponse genResult = new GeneralResponse();
			genResult.Succeeded = true;
			// Assigned before the try so the out value is null whenever the read fails.
			contents = null;
			try
			{
				lock (this.fileLock)
				{
					contents = System.IO.File.ReadAllText(path);
				}
			}
			catch (Exception e)
			{
				genResult.Succeeded = false;
				genResult.Message = e.Message;
				// Besides the failed response, the error is reported with severity Error, tagged
				// with the method and file name.
				Container.Get<IMetricReporting>().Report(e,
					new Dictionary<string, string>()
						{ { "Method", "ReadText" }, { "Filename", path } }, SelveViaSeverity.Error);
			}

			return genResult;
		}

		public async Task<GeneralResponse> ReadTextAsync(string path)
		{
			GeneralResponse response = new GeneralResponse();
			response.Succeeded = true;
			try
			{
				// The blocking read runs on a thread pool task and, unlike ReadText, takes no
				// lock.
				string text = await Task.Run(()=>
				{
					return System.IO.File.ReadAllText(path);
				});
				
				// On success the file text itself is carried in Message, so Message holds content
				// only when Succeeded is true.
				response.Message = text;
			}
			catch (Exception ex)
			{
				response.Succeeded = false;
				response.Message = ex.Message;
				Container.Get<IMetricReporting>().Report(ex,
					new Dictionary<string, string>()
						{ { "Method", "ReadText" }, { "Filename", path } }, SelveViaSeverity.Error);
			}
			return response;
		}
		
		public GeneralResponse ReadTextEmbeddedResource(string path, Type typeInAssemblyWithResource, out string contents)
		{
			// Nothing here is caught: a missing resource makes GetManifestResourceStream throw
			// ArgumentException, so the success response is returned only after the read
			// completes.
			GeneralResponse result = GeneralResponse.SuccessfulResponse;
			Assembly assembly = typeInAssemblyWithResource.Assembly;
			contents = null;

			using (Stream stream = this.GetManifestResourceStream(path, assembly))
			using (StreamReader sr = new StreamReader(stream))
			{
				contents = sr.ReadToEnd();
			}

			return result;
		}
		
		public bool FileExists(string path)
		{
			return System.IO.File.Exists(path);
		}

		public bool DirectoryExists(string path)
		{
			return System.IO.Directory.Exists(path);
		}

		public void CreateDirectory(string path)
		{
			System.IO.Directory.CreateDirectory(path);
		}

		public GeneralResponse ReadBytes(string path, out byte[] byteArray, Type typeOfCallingClass)
		{
			GeneralResponse genResult = new GeneralResponse();
			genResult.Succeeded = true;
			byteArray = null;
			try
			{
				// Any exception, including a missing resource, becomes a failed response with
				// byteArray left null.
				byteArray = ReadBytes(path, typeOfCallingClass);
			}
			catch (Exception e)
			{
				genResult.Succeeded = false;
				genResult.Message = e.Message;
			}


			return genResult;
		}

		private byte[] ReadBytes(string path, Type typeOfCallingClass)
		{

			Assembly assembly = typeOfCallingClass.Assembly;

			using (Stream stream = this.GetManifestResourceStream(path, assembly))
			{
				// The length is cast to int for Read, so the resource size must fit in the int
				// range.
				long bytes = stream.Length; // Get the Stream Length
				byte[] byteArray = new byte[bytes];
				stream.Read(byteArray, 0, (int)bytes);

				return byteArray;
			}

		}

		/// <summary>
		/// When the name is not found, throws ArgumentException whose message lists every manifest
		/// resource name in the assembly, or says there are none, which helps spot a mistyped name.
		/// </summary>
		public Stream GetManifestResourceStream(string path, Assembly assembly)
		{
			Stream returnValue = assembly.GetManifestResourceStream(path);
			if (returnValue == null)
			{
				string message = string.Format("Looking for file {0} in assembly {1} but could not find it.",
					path, assembly);
				var names = assembly.GetManifestResourceNames();
				if (names.Length > 0)
				{
					message += "\nFound names\n";
					foreach (var name in names)
					{
						message += name + "\n";
					}
				}
				else
				{
					message += "\nThis assembly contains no embedded resource images.";
				}

				throw new ArgumentException(message);
			}

			return returnValue;
		}

		public GeneralResponse SaveToMyDocuments(string relativePath, string contents)
		{
			var os = Container.Get<IDevice>().OperatingSystem;

			GeneralResponse genResult = new GeneralResponse();
			genResult.Succeeded = true;
			try
			{
				// No directory is created here, so a missing subfolder in relativePath surfaces as
				// a failed response.
				string fullPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), relativePath);

				System.IO.File.WriteAllText(fullPath, contents);
			}
			catch (Exception e)
			{
				genResult.Succeeded = false;
				genResult.Message = e.Message;
			}

			return genResult;
		}

		/// <summary>
		/// Calls action until it returns without throwing, at most numberOfTimesToTry times,
		/// sleeping 200 ms after each failure and rethrowing the exception from the last attempt.
		/// For example, with 5 and an action that always fails, there are 5 calls and 5 sleeps,
		/// then a throw. With a count of 0 or less the action never runs.
		/// </summary>
		public void TryMultipleTimes(Action action, int numberOfTimesToTry = 5)
		{
			int failureCount = 0;
			while (failureCount < numberOfTimesToTry)
			{
				try
				{
					action();
					break;
				}
				catch (Exception e)
				{
					failureCount++;
					// Wait a short time for the next attempt.
					System.Threading.Thread.Sleep(200);
					if (failureCount >= numberOfTimesToTry) 
					{
						throw e;
					}
				}
			}
		}

		/// <summary>
		/// Same loop as TryMultipleTimes, but it awaits the action and uses Task.Delay so the
		/// calling thread is not blocked.
		/// </summary>
		public async Task TryMultipleTimesAsync(Func<Task> asyncAction, int numberOfTimesToTry = 5)
		{
			int failureCount = 0;
			while (failureCount < numberOfTimesToTry)
			{
				try
				{
					await asyncAction();
					break;
				}
				catch (Exception e)
				{
					failureCount++;
						// Wait a short time for the next attempt.
						await Task.Delay(200);
				    if (failureCount >= numberOfTimesToTry)
				    {
				        throw e;
				    }
				}
			}
		}

		/// <summary>
		/// Returns the value from the first attempt that completes without throwing; default(T) is
		/// returned only when the count leaves the loop unentered.
		/// </summary>
		public async Task<T> TryMultipleTimesAsync<T>(Func<Task<T>> asyncAction, int numberOfTimesToTry = 5)
		{
			int failureCount = 0;
			T result = default(T);
			while (failureCount < numberOfTimesToTry)
			{
				try
				{
					result = await asyncAction();
					break;
				}
				catch (Exception e)
				{
					failureCount++;
					// Wait a short time for the next attempt.
					await Task.Delay(200);
					if (failureCount >= numberOfTimesToTry)
					{
						throw e;
					}
				}
			}

			return result;
		}
	}
}
