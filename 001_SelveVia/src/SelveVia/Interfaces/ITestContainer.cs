using System.Collections.Generic;
using System.Threading.Tasks;

namespace SelveVia.Interfaces
{
    /// <summary>
    /// Used so the UI can request what tests there are to execute to enumerate them
    /// This design is to reduce the number of web service calls to manage on the server to a single flexible call made
    /// at app startup while in portal debug mode
    /// </summary>
    public interface ITestContainer
    {
        /// <summary>
        /// Test names grouped by category; RunTest takes one category and one name from this list.
        /// </summary>
        Dictionary<string, IReadOnlyCollection<string>> GetTestNames();
        /// <summary>
        /// This has already been initialized and authenticated by the UITest framework to utilize its admin MainAppContainer
        /// </summary>
        Task RunTest(string category, string testName);
    }
}
