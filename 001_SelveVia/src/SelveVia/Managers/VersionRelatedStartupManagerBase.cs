/*
 * Asks the server on a background task which action the app should take at startup, storing the
 * answer in RequestedStartupAction and the progress in ActionState. Callers start the check with
 * ObtainStartupActionFromServer and then await WaitUntilFinished. That wait blocks on a shared
 * ManualResetEvent, which the task sets when it ends. Subclasses supply the server calls, and
 * SubmitVersion separately reports version and operating system details.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using SelveVia.Debugging;
using SelveVia.Dto;
using SelveVia.Interfaces;
using SelveVia.Models;

namespace SelveVia.Managers
{
    public abstract class VersionRelatedStartupManagerBase
    {
        public StartupActionState ActionState { get; private set; }
        public ServerRequestedStartupAction RequestedStartupAction { get; private set; }

        /// <summary>
        /// Unsignaled while a check runs and signaled when it ends, so waiters are released in
        /// every outcome.
        /// </summary>
        private ManualResetEvent manualResetEvent = new ManualResetEvent(false);

        protected abstract ServerRequestedStartupAction CallGetStartupAction(AppUpdateStatus appUpdateStatus);
        protected abstract Task SendAppUpdateStatus(AppUpdateStatus appUpdateStatus);

        public void ObtainStartupActionFromServer()
        {
            Logger.WriteLine($"{nameof(ObtainStartupActionFromServer)} called with action state of {ActionState}");

            // Only one check may run at a time; a second call during Checking throws.
            if (ActionState == StartupActionState.Checking)
            {
                throw new Exception("Can't start checking again, already checking");
            }

            // Setting then resetting releases any thread still waiting on an earlier round and
            // leaves the event unsignaled for this one.
            manualResetEvent.Set();
            manualResetEvent.Reset();
            ActionState = StartupActionState.Checking;

            Logger.WriteLine(
                $"{nameof(ObtainStartupActionFromServer)} starting task with action state of {ActionState}");

            Task.Run(() =>
            {
                try
                {
                    // See if we have this check in memory, we don't need to call API again
                    if (RequestedStartupAction?.IsRecent == true)
                    {
                        if (RequestedStartupAction?.RemoteCommandCodeId != (int)StartupActionCode.AppVersionRequiresAction)
                        {
                            Logger.WriteLine(
                                $"{nameof(ObtainStartupActionFromServer)} used existing {ActionState} dated: {RequestedStartupAction.ServerDateTimeUtcIso8601}");
                            ActionState = StartupActionState.Succeeded;
                            return;
                        }
                    }

                    if (Container.Get<IConnection>().IsConnected())
                    {
                        var appUpdateStatus = new AppUpdateStatus
                        {
                            Version = Container.Get<IDevice>().AppVersionNumber,
                            LastSyncUtc = Container.Get<ILocalDataBase>().LastFullSyncDateUtc?.Ticks ?? 0
                        };
                        
                        RequestedStartupAction = CallGetStartupAction(appUpdateStatus);
                        ActionState = StartupActionState.Succeeded;
                    }
                    else
                    {
                        // When offline, and on any exception, the result is replaced by a
                        // SpinnerAndAnnatation action and the state is set to Failed, so callers
                        // still have an action to act on.
                        RequestedStartupAction = new ServerRequestedStartupAction();
                        RequestedStartupAction.RemoteCommandCodeId = (int) StartupActionCode.SpinnerAndAnnatation;
                        ActionState = StartupActionState.Failed;
                    }
                }
                catch (Exception)
                {
                    RequestedStartupAction = new ServerRequestedStartupAction();
                    RequestedStartupAction.RemoteCommandCodeId = (int) StartupActionCode.SpinnerAndAnnatation;
                    ActionState = StartupActionState.Failed;
                }
                finally
                {
                    Logger.WriteLine($"{nameof(ObtainStartupActionFromServer)} obtained state {ActionState}");
                    manualResetEvent.Set();
                }
            });
        }

        public async Task WaitUntilFinished()
        {
            await Task.Run(() =>
            {
                // Waits at most 10 seconds; the WaitOne result is discarded, so after a timeout
                // ActionState may still read Checking.
                return manualResetEvent.WaitOne(System.TimeSpan.FromSeconds(10));
            });
        }

        /// <summary>
        /// Being async void, this call cannot be awaited and returns to its caller once
        /// SendAppUpdateStatus first yields.
        /// </summary>
        public async void SubmitVersion()
        {
            var appUpdateStatus = new AppUpdateStatus
            {
                Version = Container.Get<IDevice>().AppVersionNumber,
                OperatingSystemName = Container.Get<IDevice>().OperatingSystem,
                OperatingSystemVersion = Container.Get<IDevice>().OperatingSystemVersion.ToString(),
                LastSyncUtc = Container.Get<ILocalDataBase>().LastFullSyncDateUtc?.Ticks ?? 0
            };
            await SendAppUpdateStatus(appUpdateStatus);
        }
    }
}
