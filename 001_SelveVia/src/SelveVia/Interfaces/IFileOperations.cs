using SelveVia.ErrorHandling;
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

namespace SelveVia.Interfaces
{

    /// <summary>
    /// Gives us a simple bridge to this framework's file reading and writing methods without having to use
    /// the older Windows APIs
    /// </summary>
    public interface IFileOperations
    {
        /// <summary>
        /// The synchronous save blocks the calling thread; new code should use SaveTextAsync.
        /// </summary>
        [Obsolete("Use SaveTextAsync")]
        GeneralResponse SaveText(string path, string contents);
        Task<GeneralResponse> SaveTextAsync(string path, string contents);
        /// <summary>
        /// The out contents are meaningful only when the response reports success.
        /// </summary>
        GeneralResponse ReadText(string path, out string contents);
        /// <summary>
        /// Async read; the file contents come back inside the response.
        /// </summary>
        Task<GeneralResponse> ReadTextAsync(string path);
        /// <summary>
        /// Reads text from a file that's compiled as an embedded resource in the current domain. This method works in the following way
        /// <para> - There must be at least one instance of a class in the assembly containing the resource</para>
        /// <para> - Then you must provide the full path of the file to this method including the namespace and folders</para>
        /// <para> - The path is a string only, not actually associated with parameter names. eg: params string[] paths</para>
        /// <para>
        /// The full path would be something like "SelveVia.Resources.embedded.stateSpecificLists.OK" with OK being the file name
        /// </para>
        /// <para> - The build action is set to embedding resource</para>
        /// </summary>
        /// <param name="path">The NameSpace with folders and file name included separated with periods</param>
        /// <param name="typeInAssemblyWithResource">For loading embedded resources</param>
        /// <param name="contents">For getting the embedded resource stream</param>
        GeneralResponse ReadTextEmbeddedResource(string path, Type typeInAssemblyWithResource, out string contents);
        /// <summary>
        /// As stated in the name
        /// </summary>
        /// <param name="path">As named</param>
        /// <param name="assembly">As named</param>
        Stream GetManifestResourceStream( string path, Assembly assembly );
        /// <summary>
        /// Attempts to read the given file as bytes and provides a general response to communicate info to the user up the chain.
        /// </summary>
        GeneralResponse ReadBytes(string path, out byte[] byteArray, Type typeOfCallingClass);
        /// <summary>
        /// Existence checks, so callers can branch before reading or creating.
        /// </summary>
        bool FileExists(string path);
        bool DirectoryExists(string path);
        /// <summary>
        /// Creates the directory at the path so that files can be written into it.
        /// </summary>
        void CreateDirectory(string path);
        /// <summary>
        /// Attempts to delete the file at the associated path.
        /// </summary>
        /// <param name="path">The full path of the file</param>
        GeneralResponse DeleteFile(string path);
        /// <summary>
        /// For storing images, logs and other data
        /// </summary>
        GeneralResponse SaveToMyDocuments(string path, string contents);

        /// <summary>
        /// Runs the action up to numberOfTimesToTry times, for file access that fails only briefly,
        /// such as a locked file.
        /// </summary>
        void TryMultipleTimes(Action action, int numberOfTimesToTry = 5);
        
        /// <summary>
        /// Async form of the retry; the func is called again to produce a fresh task on each
        /// attempt.
        /// </summary>
        Task TryMultipleTimesAsync(Func<Task> asyncAction, int numberOfTimesToTry = 5);
        
        /// <summary>
        /// Returns the result of the first attempt that succeeds.
        /// </summary>
        Task<T> TryMultipleTimesAsync<T>(Func<Task<T>> asyncAction, int numberOfTimesToTry = 5);
    }
}
