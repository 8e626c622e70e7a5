/*
 * Coordinates the home page's send-and-sync cycle: it decides when an automatic sync is due, runs
 * startup actions requested by the server, and then sends unsent tickets and syncs the database
 * through abstract steps that subclasses supply. Entry points are the automatic path,
 * AutoSendAndSync then PerformAutoSendAndSyncIfTime, and the two button handlers, and all of them
 * funnel into SendAndSyncAsync. That method owns the shared cts field, and cts being non-null is
 * what CurrentlySendingAndSyncing reports, so other calls and CancelSendSyncTasks can see and
 * cancel a running sync. TryProceedFromHomePage gates navigation on login, sync and company state,
 * and the DoOnce helpers stop the same caller from re-entering while its previous call is still
 * awaiting.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.Pages;
using SelveVia.MetricReporting;
using SelveVia.Popups;
using SelveVia.ViewModels;
using SelveVia.ErrorHandling;
using SelveVia.Dto;

namespace SelveVia.Shared.Syncing
{
    public abstract class HomePageSyncLogicBase
    {
        public const int DaysBetweenFullReplacementSyncs = 7;

        /// <summary>
        /// Holds the keys of DoOnce calls that are still running; a key is present only between its
        /// Add and the finally that removes it.
        /// </summary>
        HashSet<string> doOnceSet = new HashSet<string>();

        protected abstract int TotalFullSyncSteps { get; }

        protected abstract SyncType DetermineAutomaticSyncType();

        public abstract int? LastFullSyncCompanyId { get; }

        /// <summary>
        /// Supplies DocumentSyncIntervalInMinutes, the period NeedsToAutoSync measures against.
        /// </summary>
        protected SyncTimesModel SyncTimesModel = new SyncTimesModel();

        protected abstract Task<GeneralNetworkResponse> SendUnsentTicketsAsync(SyncType syncType, CancellationToken ct, IPopup popup);

        protected abstract Task<GeneralNetworkResponse> SyncDatabaseAsync(SyncType syncType, CancellationToken ct, IPopup popup);

        protected abstract void AfterSendAndSync(bool wasSuccessful);

        protected virtual bool HasSynced { get; }

        protected virtual bool HasSyncedWithDifferentCompany { get; }

        protected virtual string NeedsAutoSyncMessage { get; }

        protected virtual string SyncedwithDifferentCompanyMessage { get; }

        protected virtual int TotalQuickSyncSteps => 0;

        /// <summary>
        /// Asks the password login manager first and the pin login manager second, so when both are
        /// registered the password manager's company wins; with neither registered, reading this
        /// throws.
        /// </summary>
        protected int? CurrentUserCompanyId
        {
            get
            {
                if (Container.Has<IPasswordLoginManager>())
                {
                    return Container.Get<IPasswordLoginManager>().CompanyId;
                }
                else if (Container.Has<IPinLoginManager>())
                {
                    return Container.Get<IPinLoginManager>().User?.CompanyId;
                }
                else
                {
                    throw new Exception("This application does not have either a login manager (password) or pin login manager. One of those is needed.");
                }
            }
        }

        [Obsolete("This will eventually move private as we encapsulate this behavior in our sync logic class")]
        public virtual bool NeedsToAutoSync()
        {
            // Compares raw ticks; for example, with a 30 minute interval and a last quick sync 31
            // minutes ago, the elapsed ticks exceed the interval and a sync is due.
            var lastSyncTicks = Container.Get<ILocalDataBase>().LastQuickSyncDateUtc.Ticks;
            var autoSyncTimeSpan = TimeSpan.FromMinutes(SyncTimesModel.DocumentSyncIntervalInMinutes);

            // If the user does a full submission with one company, then logs into another company;
            // this ensures that we do a full submission when the user changes companies.
            if (CurrentUserCompanyId == LastFullSyncCompanyId)
            {
                return DateTime.UtcNow.Ticks - lastSyncTicks > autoSyncTimeSpan.Ticks;
            }

            // Reached whenever the two company ids differ, including one being null and the other
            // not; when both are null they compare equal and the time check above applies.
            return true;
        }

        /// <summary>
        /// True while SendAndSyncAsync holds a token source, since its finally nulls cts, or while
        /// the background logic reports its own sync.
        /// </summary>
        public bool CurrentlySendingAndSyncing => cts != null || Container.Get<IBackgroundLogic>().SyncInProgress;

        public async Task AutoSendAndSync(HomePageViewModelBase viewModel)
        {
            var forceBackoff = "HomePageSyncLogicBase.AutoSendAndSync";
            // A matching suppression entry skips exactly one automatic run: the entry is removed,
            // so the next call proceeds normally.
            if (Container.Get<UiSuppressionManager>().SuppressedUi.Contains(forceBackoff))
            {
                Container.Get<UiSuppressionManager>().SuppressedUi.Remove(forceBackoff);
                return;
            }

            var popup = Container.Get<IPopup>();

            // The long timeout of 1,000,000 ms, about 16.7 minutes, keeps the toast up until it is
            // hidden explicitly once the startup actions return.
            var pleaseWaitToast = await popup.ShowToast(Strings.Get("T_PleaseWait_HomePage"), true, toastTimeoutMs);
            RefreshViewModel?.Invoke();

            var messageForUser = await PerformStartupActions(viewModel);
            
            await popup.HideToast(pleaseWaitToast);
            
            // When a startup message exists, the sync is deferred into the callback passed to
            // ShowMessage, so it runs from that callback rather than straight away.
            if (string.IsNullOrEmpty(messageForUser) == false)
            {
                messageForUser += "\nCurrent App Version: " + Container.Get<IDevice>()?.AppVersionNumber;
                await popup.ShowMessage(messageForUser,
                    async () =>
                    {
                        var innerPleaseWaitToast = await popup.ShowToast(Strings.Get("T_PleaseWait_HomePage"), true, toastTimeoutMs);

                        await PerformAutoSendAndSyncIfTime();

                        await popup.HideToast(innerPleaseWaitToast);
                    });
            }
            else
            {
                await PerformAutoSendAndSyncIfTime();
            }
        }

        /// <summary>
        /// After this many seconds the sync toast stops blocking the UI while the sync continues.
        /// </summary>
        const int secondsToBlockUiDuringSync = 15;
        const int toastTimeoutMs = 1_000_000;

        async Task<string> PerformStartupActions(HomePageViewModelBase viewModel)
        {
            // A failed cleanup is only reported as a warning; startup carries on regardless.
            var result = await RemoveOldData();
            if (!result.Succeeded)
            {
                Container.Get<IMetricReporting>().Report(new Exception("Failed to delete old data"), SelveViaSeverity.Warning);
            }

            var startupManager = Container.Get<VersionRelatedStartupManagerBase>();
            // The server is only asked once per startup manager state; any other state skips the
            // request and just waits below.
            if (startupManager.ActionState == StartupActionState.NotChecked)
            {
                startupManager.ObtainStartupActionFromServer();
            }

            // Refreshing before and after the wait lets the view model show the waiting state and
            // then the finished state.
            if (RefreshViewModel != null)
            {
                RefreshViewModel();
            }

            await startupManager.WaitUntilFinished();

            if (RefreshViewModel != null)
            {
                RefreshViewModel();
            }

            // Checks database for new startup commands
            await RefreshValuesFromStartupManager(viewModel);

            // Pop ups messages about startup commands
            string messageForUser = RespondToStartupAction(viewModel);

            return messageForUser;
        }

        public async Task PerformAutoSendAndSyncIfTime()
        {
            // Lets the subclass choose quick or full before the timing and login checks.
            var syncType = DetermineAutomaticSyncType();
            await PerformAutoSendAndSyncIfTime(syncType);
        }

        public async Task PerformAutoSendAndSyncIfTime(SyncType syncType)
        {
            if (NeedsToAutoSync())
            {
                // A sync needs a logged-in user with a non-blank API key; without one, control
                // falls through to AfterOnAppearingWithoutSync.
                if (!string.IsNullOrWhiteSpace(Container.Get<ILoginManager>().User?.ApiKey))
                {
                    var metricReporting = Container.Get<IMetricReporting>();
                    metricReporting.TrackMethod();

                    try
                    {
                        await SendAndSyncAsync(syncType);
                    }
                    catch(NullReferenceException ex)
                    {
                        var customValues = new Dictionary<string, string>
                        {
                            { "Method", "PerformAutoSendAndSyncIfTime" },
                            { "Reason", "Exception when awaiting SendAndSyncAsync" }
                        };

                        if(ex.InnerException != null)
                        {
                            customValues.Add("Stack Trace", ex.StackTrace);
                            metricReporting.Report(ex.InnerException, customValues, SelveViaSeverity.Error);
                        }
                        else
                        {
                            metricReporting.Report(ex, customValues, SelveViaSeverity.Error);
                        }
                    }
                    catch(Exception ex)
                    {
                        var customValues = new Dictionary<string, string>
                        {
                            { "Method", "PerformAutoSendAndSyncIfTime" },
                            { "Reason", "Exception when awaiting SendAndSyncAsync" }
                        };

                        metricReporting.Report(ex, customValues, SelveViaSeverity.Error);
                    }
                    // Once a sync has been attempted, the return skips
                    // AfterOnAppearingWithoutSync, so that hook runs only when no sync was
                    // started.
                    return;
                }
            }

            AfterOnAppearingWithoutSync();
        }

        /// <summary>
        /// These async void handlers ignore clicks while a sync runs. SendAndSyncAsync catches its
        /// own exceptions, so none escape into the event loop from there.
        /// </summary>
        protected internal async void HandleFullSyncButtonClicked(object sender, EventArgs args)
        {
            if (CurrentlySendingAndSyncing == false)
            {
                if (!string.IsNullOrWhiteSpace(Container.Get<ILoginManager>().User?.ApiKey))
                {
                    Container.Get<IMetricReporting>().Track(nameof(HomePageBase), new Dictionary<string, string> { { "SendAndSyncAsync", $"Called from: {nameof(this.HandleFullSyncButtonClicked)}" } });
                    await SendAndSyncAsync(SyncType.Full);
                }
            }
        }

        protected internal async void HandleQuickSyncButtonClicked(object sender, EventArgs args)
        {
            if (CurrentlySendingAndSyncing == false)
            {
                if (!string.IsNullOrWhiteSpace(Container.Get<ILoginManager>().User?.ApiKey))
                {
                    Container.Get<IMetricReporting>().Track(nameof(HomePageBase), new Dictionary<string, string> { { "SendAndSyncAsync", $"Called from: {nameof(this.HandleQuickSyncButtonClicked)}" } });
                    await SendAndSyncAsync(SyncType.Quick);
                }
            }
        }

        public void CancelSendSyncTasks()
        {
            // Only a token source that is still live is cancelled, so a second call does not
            // cancel again or rerun afterCancelingSendAndSync; the pending action set by
            // TryProceedFromHomePage runs here.
            if (cts != null && cts.IsCancellationRequested == false)
            {
                cts.Cancel();
                Container.Get<IPopup>().HideToast();

                afterCancelingSendAndSync?.Invoke();
            }

            // A background sync is stopped independently of cts, so this runs even when no
            // foreground sync exists.
            var backgroundLogic = Container.Get<IBackgroundLogic>();
            if (backgroundLogic.SyncInProgress)
            {
                backgroundLogic.ReactToForeground();
            }
        }

        /// <summary>
        /// Non-null only inside SendAndSyncAsync; it is shared with CancelSendSyncTasks and read by
        /// CurrentlySendingAndSyncing.
        /// </summary>
        CancellationTokenSource cts;
        internal bool showDebugCancelPopup = true;

        private async Task SendAndSyncAsync(SyncType syncType)
        {
            var popup = Container.Get<IPopup>();
            try
            {
                // Two minutes after creation the token cancels itself. Any subclass step that
                // honours the token then throws OperationCanceledException, which the catch below
                // ends as an unsuccessful sync.
                cts = new CancellationTokenSource(2 * 60 * 1000); // Two minutes timeout exception for all syncing after awaits
                var ticketSendResponse = GeneralNetworkResponse.SuccessfulWithoutAttempt;
                var databaseSyncResponse = GeneralNetworkResponse.SuccessfulWithoutAttempt;

                // When no IConnection is registered, the result is null and the null-coalescing
                // check below treats that as not connected, so nothing is sent.
                var connectionResponse = Container.TryGet<IConnection>()?.IsConnected(Strings.Get("T_CheckConnectionSync_HomePage"));

                if (connectionResponse?.Succeeded ?? false)
                {
                    Toast toast = null;
                    if (popup != null)
                    {
                        toast = await popup.ShowToast(Strings.Get("T_PleaseWait_HomePage"), true);
                    }

                    // The timer fires once because the callback returns false; after 15 seconds it
                    // lets the user interact with the UI while the toast stays visible.
                    Xamarin.Forms.Device.StartTimer(TimeSpan.FromSeconds(secondsToBlockUiDuringSync), () =>
                    {
                        if (toast != null)
                        {
                            toast.BlockUi = false;
                        }
                        return false;
                    });

                    var metricReporting = Container.Get<IMetricReporting>();
                    metricReporting?.TrackMethod(nameof(HomePageSyncLogicBase), nameof(SendUnsentTicketsAsync));
                    // Tickets are sent before the database sync, and both share the same token, so
                    // one cancellation or timeout stops whichever step is running.
                    ticketSendResponse = await SendUnsentTicketsAsync(syncType, cts.Token, popup);

                    metricReporting.TrackMethod(nameof(HomePageSyncLogicBase), nameof(SyncDatabaseAsync));
                    databaseSyncResponse = await SyncDatabaseAsync(syncType, cts.Token, popup);
                    
                    if (popup != null)
                    {
                        await popup.HideToast();
                    }
                    
                    // Old data is only removed after a successful database sync; the cleanup
                    // result is handed to SetFrom on databaseSyncResponse, which the checks below
                    // read.
                    if (databaseSyncResponse.Succeeded)
                    {
                        var response = await RemoveOldData();
                        databaseSyncResponse.SetFrom(response);
                    }
                }

                // Only the first matching failure is shown. Ticket-send failures are reported only
                // for quick syncs, so a full sync with failed tickets falls through to the
                // database check or the success path. Each failure path runs
                // AfterSendAndSync(false) from the message callback.
                if (!(connectionResponse?.Succeeded ?? false) && popup != null)
                {
                    await popup.ShowMessage(connectionResponse?.Message, () => AfterSendAndSync(false));
                }
                else if(!ticketSendResponse.Succeeded && (syncType == SyncType.Quick) && popup != null)
                {
                    await popup.ShowMessage(ticketSendResponse?.Message, () => AfterSendAndSync(false));
                }
                else if(!databaseSyncResponse.Succeeded && popup != null)
                {
                    await popup.ShowMessage(databaseSyncResponse?.Message, () => AfterSendAndSync(false));
                }
                else
                {
                    await HandleSyncFinishedInternal(syncType, popup, ticketSendResponse);
                }
            }
            catch (OperationCanceledException)
            {
                AfterSendAndSync(false);
            }
            catch (Exception ex)
            {
                Container.Get<IMetricReporting>().Report(ex, "HomePageBase", "SendAndSyncAsync", SelveViaSeverity.Error);
                AfterSendAndSync(false);
            }
            finally
            {
                // Nulling cts here is what makes CurrentlySendingAndSyncing false again and allows
                // the next sync to start.
                cts?.Dispose();
                cts = null;

                if (popup != null)
                {
                    await popup.HideSpinnersAndToast();
                }
            }
        }

        /// <summary>
        /// A conflict status replaces any server-time message, so the user sees the ticket error
        /// rather than the clock warning. AfterSendAndSync(true) runs either directly or from the
        /// message callback.
        /// </summary>
        private async Task HandleSyncFinishedInternal(SyncType syncType, IPopup popup, GeneralNetworkResponse ticketSendResponse)
        {
            string messageForUser = null;

            if (ticketSendResponse.ServerDateTimeUtc != null)
            {
                messageForUser = TimeOffsetLogic.GetMessageForServerTime(ticketSendResponse.ServerDateTimeUtc.Value);
            }

            if (ticketSendResponse.StatusCode == System.Net.HttpStatusCode.Conflict)
            {
                messageForUser = Strings.Get("T_ErrorSubmittingTicket_HomePage");
            }

            if (messageForUser != null)
            {
                await popup.ShowMessage(messageForUser, () => AfterSendAndSync(true));
            }
            else
            {
                AfterSendAndSync(true);
            }
        }

        /// <summary>
        /// The default reports success without doing anything; subclasses override this to delete
        /// data, and both startup and a successful sync call it.
        /// </summary>
        protected virtual async Task<GeneralResponse> RemoveOldData()
        {
            return GeneralResponse.SuccessfulResponse;
        }

        /// <summary>
        /// Hook for subclasses, run when PerformAutoSendAndSyncIfTime decides no sync is needed or
        /// no API key exists.
        /// </summary>
        protected virtual void AfterOnAppearingWithoutSync() { }

        /// <summary>
        /// The action to run once a foreground sync has been cancelled; it is set by
        /// TryProceedFromHomePage and invoked by CancelSendSyncTasks.
        /// </summary>
        Func<Task> afterCancelingSendAndSync;

        /// <summary>
        /// The checks run in order and only the first match acts. Note that here the pin login
        /// manager is consulted before the password manager.
        /// </summary>
        public async Task TryProceedFromHomePage(Func<Task> action, bool mustBeEnabledUser, bool askAboutSync = true, bool autoCancelOngoingSync = false)
        {
            var userIsLoggedIn = false;

            var popup = Container.Get<IPopup>();

            PinLoginUserBase pinUser = null;
            if (Container.Has<IPinLoginManager>())
            {
                pinUser = Container.Get<IPinLoginManager>().User;
                userIsLoggedIn = pinUser != null;
            }
            else if (Container.Has<IPasswordLoginManager>())
            {
                userIsLoggedIn = Container.Get<IPasswordLoginManager>().IsAnyUserLoggedIn;
            }

            if (userIsLoggedIn == false)
            {
                await popup.ShowMessage(Strings.Get("T_NoUserLogout_HomePage"));
            }
            else if (pinUser?.IsActive == false & mustBeEnabledUser)
            {
                await popup.ShowMessage(Strings.Get("T_AccountDisabled_HomePage"));
            }
            else if (HasSynced == false & askAboutSync)
            {
                await popup.ShowMessage(Strings.Get("T_MustFirstSync_HomePage"));
            }
            else if (HasSyncedWithDifferentCompany & askAboutSync)
            {
                await Container.Get<IPopup>().ShowYesNoMessage(Strings.Get("T_LastSycnDifferentUser_HomePage"),
                    async () =>
                    {
                        await PerformAutoSendAndSyncIfTime(SyncType.Full);
                    }, null);
            }
            else if (CurrentlySendingAndSyncing)
            {
                if (autoCancelOngoingSync)
                {
                    afterCancelingSendAndSync = action;
                    CancelSendSyncTasks();
                }
                else
                {
                    await popup.ShowYesNoMessage(Strings.Get("T_CancelSyncQuestion_HomePage"), () =>
                    {
                        // Cancel all sync tasks
                        afterCancelingSendAndSync = action;
                        CancelSendSyncTasks();
                    }, null);
                }
            }
            else if (NeedsToAutoSync() && !CurrentlySendingAndSyncing && askAboutSync)
            {
                await Container.Get<IPopup>().ShowYesNoMessage(NeedsAutoSyncMessage,
                    async () =>
                    {
                        await PerformAutoSendAndSyncIfTime();
                    }, async() =>
                    {
                        await action.Invoke();
                    });
            }
            else if(action != null)
            {
                await action.Invoke();
            }
        }

        // Checks the startup manager to see if there was a new command from the server. 
        public async Task<string> RefreshValuesFromStartupManager(HomePageViewModelBase viewModel)
        {
            var startupManager = Container.Get<VersionRelatedStartupManagerBase>();

            // The previous action is captured before a default is stored, so on a first run
            // previousAction stays null and any server action counts as a change: a null code
            // never equals an actual code id, which forces a save.
            var previousAction = Container.Get<ILocalDataBase>().RequestedStartupAction;
            if (previousAction == null)
            {
                Container.Get<ILocalDataBase>().RequestedStartupAction = new ServerRequestedStartupAction { RemoteCommandCodeId = (int)StartupActionCode.SpinnerAndAnnatation };
            }

            if (startupManager.ActionState == StartupActionState.Succeeded && startupManager.RequestedStartupAction != null)
            {
                var anyChange = previousAction?.Message != startupManager?.RequestedStartupAction.Message || previousAction?.RemoteCommandCodeId != startupManager?.RequestedStartupAction.RemoteCommandCodeId;

                //Update requeststartupactionobject to the localdatabase
                Container.Get<ILocalDataBase>().RequestedStartupAction = startupManager.RequestedStartupAction;
                if (anyChange)
                {
                    await Container.Get<ILocalDataBase>().SaveSharedUserData(nameof(RefreshValuesFromStartupManager));
                }
            }

            //The hide data buttons variable
            viewModel.ShouldShowCreateDataButtons = (Container.Get<ILocalDataBase>().RequestedStartupAction == null || Container.Get<ILocalDataBase>().RequestedStartupAction.RemoteCommandCodeId == (int)StartupActionCode.SpinnerAndAnnatation || Container.Get<ILocalDataBase>().RequestedStartupAction.RemoteCommandCodeId != (int)StartupActionCode.AppVersionRequiresAction);

            // Let the view model know that maybe a startup action was performed
            AfterShowStartupAction?.Invoke();

            //Check the messages to the users commands pertaining to data longer than 0 characters or whatever and tell the user
            if (!string.IsNullOrWhiteSpace(Container.Get<ILocalDataBase>().RequestedStartupAction?.Message))
            {
                // Whitespace-only messages are treated as absent and yield null.
                return Container.Get<ILocalDataBase>().RequestedStartupAction.Message;
            }

            //Otherwise return empty message
            return null;
        }

        public Action RefreshViewModel;

        protected string RespondToStartupAction(HomePageViewModelBase viewModel)
        {
            string messageForUser = null;

            // The flag is set only when a requested action exists, so the message is returned at
            // most once per instance; later calls return null.
            if (HasShownStartupAction == false)
            {
                var startupManager = Container.Get<VersionRelatedStartupManagerBase>();
                if (startupManager.RequestedStartupAction != null)
                {
                    messageForUser = startupManager.RequestedStartupAction.Message;
                    HasShownStartupAction = true;
                }

                // Register on a per view model basis what to do and how to respond if there were startup actions performed
                AfterShowStartupAction?.Invoke();
            }
            return messageForUser;
        }

        protected bool HasShownStartupAction = false;

        public Action AfterShowStartupAction;

        /// <summary>
        /// This is a re-entrancy guard keyed by runtime type and calling member. A second call made
        /// while the first is still awaiting is dropped, not queued. The key is removed even if
        /// the function throws.
        /// </summary>
        protected async Task DoOnce(Func<Task> function, [System.Runtime.CompilerServices.CallerMemberName] string caller = null)
        {
            caller = GetType().Name + "." + caller;
            if (doOnceSet.Contains(caller) == false)
            {
                doOnceSet.Add(caller);
                try
                {
                    await function.Invoke();
                }
                finally
                {
                    doOnceSet.Remove(caller);
                }
            }
        }

        /// <summary>
        /// Uses the same key scheme as the parameterless overload, so different overloads called
        /// from the same member share one guard entry; for example, both would use a key such as
        /// MyHomeSyncLogic.OnAppearing.
        /// </summary>
        protected async Task DoOnce<T>(Func<T, Task> function, T value, [System.Runtime.CompilerServices.CallerMemberName] string caller = null)
        {
            caller = GetType().Name + "." + caller;
            if (doOnceSet.Contains(caller) == false)
            {
                doOnceSet.Add(caller);
                try
                {
                    await function.Invoke(value);
                }
                finally
                {
                    doOnceSet.Remove(caller);
                }
            }
        }

        /// <summary>
        /// Same re-entrancy guard, forwarding two arguments; a dropped call completes at once
        /// without invoking the function.
        /// </summary>
        protected async Task DoOnce<T, U>(Func<T, U, Task> function, T value1, U value2, [System.Runtime.CompilerServices.CallerMemberName] string caller = null)
        {
            caller = GetType().Name + "." + caller;
            if (doOnceSet.Contains(caller) == false)
            {
                doOnceSet.Add(caller);
                try
                {
                    await function.Invoke(value1, value2);
                }
                finally
                {
                    doOnceSet.Remove(caller);
                }
            }
        }

        /// <summary>
        /// Same guard for functions that take an EventHandler; the handler passed is always null.
        /// </summary>
        protected async Task DoOnce(Func<EventHandler, Task> function, [System.Runtime.CompilerServices.CallerMemberName] string caller = null)
        {
            caller = GetType().Name + "." + caller;
            if (doOnceSet.Contains(caller) == false)
            {
                doOnceSet.Add(caller);
                try
                {
                    await function.Invoke(null);
                }
                finally
                {
                    doOnceSet.Remove(caller);
                }
            }
        }
    }
}
