using Xamarin.Forms;

namespace SelveVia.Interfaces
{
    public interface IThreadManager
    {
        /// <summary>
        /// Standardizes the iOs vs Android method pairs already provided
        /// </summary>
        bool IsOnMainThread();

        /// <summary>
        /// Throws an exception if we're not on the UI thread and doesn't do anything if we are in the expected area
        /// </summary>
        void EnsureUIThread(string caller = null);
    }
}
