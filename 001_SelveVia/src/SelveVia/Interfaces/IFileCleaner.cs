using SelveVia.ErrorHandling;
using System.Collections.Generic;

namespace SelveVia.Interfaces
{
    public interface IFileCleaner
    {
        /// <summary>
        /// Do not mutate this or expect it to be rebuilt on every property call. 
        /// It's designed for reliability in long-running tasks and to not 
        /// accidentally trash data 
        /// </summary>
        List<string> XmlFilesToRemoveAndIgnore { get; }
        /// <summary>
        /// Removes stale files from the database folder and reports problems in the response
        /// instead of throwing.
        /// </summary>
        GeneralResponse TryCleanDatabaseFolder();
    }
}
