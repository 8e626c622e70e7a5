using SelveVia.ErrorHandling;
using SelveVia.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace SelveVia.Background
{
    /// <summary>
    /// Runs one background sync at a time with a 120 second timeout, and always calls
    /// PerformFinalBackgroundLogicCleanup when the sync ends, whatever the outcome.
    /// </summary>
    public abstract class SelveViaBackgroundLogicBase : IBackgroundLogic
    {
        protected const int backgroundSyncInterval = 240; // 4 hours
        /// <summary>
        /// 1 minute.
        /// </summary>
        protected const int fasterBackgroundSyncInterval = 1; // 1 minute


        public int MinutesBetweenBackgroundSync { get { return backgroundSyncInterval; } }

        public bool SyncInProgress
        {
            get
            {
                // A sync counts as running while any caller is registered or a cancellation source
                // exists; both are cleared together in the finally block.
                return backgroundSyncCallers.Count > 0 || cts != null;
            }
        }

        public SemaphoreSlim SyncSemaphore { get; private set; } = new SemaphoreSlim(1, 1); // we only want one task accessing our DB, just to prevent errors

        List<string> backgroundSyncCallers = new List<string>();

        protected abstract Task<GeneralNetworkResponse> BackgroundLogicAsync(CancellationToken ct, IPopup popup);
        protected CancellationTokenSource cts = null;

        protected abstract void PerformFinalBackgroundLogicCleanup();

        public abstract void ScheduleNextBackgroundSync();

        /// <summary>
        /// Returns Succeeded false without running when a sync is already in progress; callers must
        /// not read that as a failed sync.
        /// </summary>
        public async Task<AsyncOperationResponse> PerformBackgroundLogicAsync(string callerInformation, IPopup popup)
        {
            var response = new AsyncOperationResponse() { Succeeded = false };
            if (!this.SyncInProgress)
            {
                var metricReporting = Container.Get<IMetricReporting>();
                metricReporting.TrackMethod();

                using (metricReporting.TrackTime($"{nameof(PerformBackgroundLogicAsync)} time"))
                {
                    //snap our own copy of the list
                    string[] backgroundSyncCallerListSnapshot = backgroundSyncCallers.ToArray();

                    // Checked again inside the timing scope; when it is true the snapshot lists
                    // the current callers in the warning report.
                    if (this.SyncInProgress)
                    {
                        var errorMessage = "Background Sync is already in progress from:";
                        foreach (var item in backgroundSyncCallerListSnapshot)
                        {
                            errorMessage += "\n" + item;
                        }
                        errorMessage += "\nError - trying to call sync again by " + callerInformation;
                        var exceptionToReport = new Exception(errorMessage);
                        metricReporting.Report(exceptionToReport, "SelveViaBackgroundLogicBase", "PerformBackgroundLogicAsync", MetricReporting.SelveViaSeverity.Warning);
                    }
                    else
                    {
                        //do the task and handle the response

                        var innerResponse = new GeneralNetworkResponse() { Succeeded = true }; //we are just trying to catch exceptions here        

                        try
                        {
                            backgroundSyncCallers.Add(callerInformation);
                            // The sync is cancelled after 120 seconds, or earlier by
                            // ReactToForeground; either surfaces as OperationCanceledException
                            // below.
                            cts = new CancellationTokenSource(TimeSpan.FromSeconds(120));
                            var ct = cts.Token;
                            innerResponse = await BackgroundLogicAsync(ct, popup);
                        }
                        catch (OperationCanceledException)
                        {
                            // innerResponse keeps Succeeded true here, so a cancelled sync is
                            // reported through WasOperationCancelled rather than as a failure.
                            innerResponse.Message = "The background sync was cancelled.";
                            response.WasOperationCancelled = true;
                        }
                        catch (Exception ex)
                        {
                            metricReporting.Report(ex, typeof(SelveViaBackgroundLogicBase).Name, nameof(PerformBackgroundLogicAsync), MetricReporting.SelveViaSeverity.Error);
                            innerResponse.Succeeded = false;
                            innerResponse.Message = ex.Message;
                        }
                        finally
                        {
                            // Runs on success, failure and cancellation, so a temporary login is
                            // always undone before the busy state is cleared.
                            this.PerformFinalBackgroundLogicCleanup();

                            //seems silly to just be setting the response params like this, but it is in case we end up putting in new logic stuffs
                            //this then doesnt change our actual logic
                            response.ContextualId = innerResponse.ContextualId;
                            response.Identifier = innerResponse.Identifier;
                            response.IsConnectivityFailure = innerResponse.IsConnectivityFailure;
                            response.Message = innerResponse.Message;
                            response.StatusCode = innerResponse.StatusCode;
                            response.Succeeded = innerResponse.Succeeded;

                            // cts is cleared last together with the caller entry, so
                            // SyncInProgress stays true until the cleanup above has finished.
                            cts?.Dispose();
                            cts = null;
                            backgroundSyncCallers.Remove(callerInformation);
                        }
                    }
                }
            }
            return response;
        }

        /// <summary>
        /// Because on iOS when the login popup is presented, iOS stops executing our code (because the UI is blocked waiting on the user), thus we keep running into 
        /// syncing being in progress or something like that, we just cancel any current syncs.
        /// </summary>
        public void ReactToForeground()
        {
            // A registered caller with no cancellation source is only logged, because there is
            // nothing to cancel.
            if (SyncInProgress)
            {
                var metricReporting = Container.Get<IMetricReporting>();
                if (this.cts == null)
                {
                    metricReporting.Track(nameof(SelveViaBackgroundLogicBase),
                        new Dictionary<string, string>
                        {
                            { "Method", nameof(ReactToForeground) },
                            { nameof(SyncInProgress), SyncInProgress.ToString() },
                            { "cts", "cts is null" }
                        });
                    return;
                }

                var cancellationTokenSourceIsCancellationRequested = cts.IsCancellationRequested.ToString();
                metricReporting.Track(nameof(SelveViaBackgroundLogicBase),
                    new Dictionary<string, string>
                    {
                        { "Method", nameof(ReactToForeground) },
                        { nameof(SyncInProgress), SyncInProgress.ToString() },
                        { nameof(cts.IsCancellationRequested), cancellationTokenSourceIsCancellationRequested }
                    });

                // Only cancel it when we have not cancelled it already
                if (cts?.IsCancellationRequested == false)
                {
                    cts?.Cancel();
                }
            }
        }


    }
}
