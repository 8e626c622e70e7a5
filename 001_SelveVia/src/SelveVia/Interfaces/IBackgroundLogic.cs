/*
 * Exposes a background sync run that takes a caller description and an optional popup, a busy
 * flag, scheduling of the next sync and a hook for the app coming to the foreground.
 */
using System.Threading.Tasks;
using SelveVia.ErrorHandling;

namespace SelveVia.Interfaces
{
    public interface IBackgroundLogic
    {
        int MinutesBetweenBackgroundSync { get; }
        bool SyncInProgress { get; }
        Task<AsyncOperationResponse> PerformBackgroundLogicAsync(string callerInformation, IPopup popup = null);
        void ScheduleNextBackgroundSync();
        void ReactToForeground();
    }
}
