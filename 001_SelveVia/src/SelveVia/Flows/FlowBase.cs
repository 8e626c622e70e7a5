/*
 * Provides the shared base for flows that drive Xamarin.Forms navigation through pages resolved
 * from Container. The constructor records the navigation stack depth, and ExitFlow later uses it
 * to remove exactly the pages the flow added. DoOnce drops repeated calls from the same handler
 * while one is still running. When a TimerViewModel is set, pushed pages get a timer frame whose
 * events open a time-entry popup. That popup checks the edited time against ordering rules before
 * saving it.
 */
using Plugin.Media;
using SelveVia.Enums;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.Pages;
using SelveVia.Popups;
using SelveVia.ViewModels;
using SelveVia.Views.TimeRecording;
using IxleRia.Pages;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;
using SelveVia.Views;

namespace SelveVia.Flows
{
    public abstract class FlowBase : IFlow
    {
        /// <summary>
        /// Resolved from the container on every access instead of being cached.
        /// </summary>
        protected IPopup Popup
        {
            get { return Container.Get<IPopup>(); }
        }

        public TimerViewModel TimerViewModel { get; set; }

        /// <summary>
        /// Registers this flow as the current IFlow before each push. The timer frame is added
        /// after the push, and the page refreshes the timer each time it appears.
        /// </summary>
        protected async Task PushPageAsync(Page page, bool animated = true)
        {
            var device = Container.Get<IDevice>();
            var appOptions = Container.Get<IAppOptionsManager>();
            if (device.OperatingSystem == "UWP" && appOptions.CurrentAppTheme == AppTheme.Dark)
                animated = false;

            Container.Set<IFlow>(this);
            var navigation = Container.Get<INavigation>();
            await navigation.PushAsync(page, animated);
            if (TimerViewModel != null)
            {
                AddTimerFrameToPage(page);
                page.Appearing += (not, used) => TimerViewModel.RefreshEverything();
            }
        }

        /// <summary>
        /// Marks the page as modal and pushes it modally onto the current navigation.
        /// </summary>
        protected async Task PushPageModalAsync(SelveViaPageBase page, bool animated = true)
        {
            page.IsModal = true;
            await PushPageModalAsync(page as Page, animated);
        }
        /// <summary>
        /// Pushes the page modally onto the current navigation.
        /// </summary>
        protected async Task PushPageModalAsync(Page page, bool animated = true)
        {
            await Container.Get<INavigation>().PushModalAsync(page, animated);
        }

        protected async Task PushPopupPageAsync(SelveViaPopupPageBase page)
        {
            await PopupNavigation.Instance.PushAsync(page as PopupPage);
        }

        /// <summary>
        /// Matches by exact type, so subclasses of T are not found. Takes the lowest match, removes
        /// the pages above it except the top, then pops the top without animation. Example: stack
        /// [A, T, B, C] gives index 1, removes B, pops C, leaving [A, T].
        /// </summary>
        protected async Task<T> PopBackToFirst<T>() where T : Page
        {
            var navigation = Container.Get<INavigation>();
            var stack = navigation.NavigationStack;
            int foundIndex = -1;

            for (int i = 0; i < stack.Count; i++)
            {
                if (stack[i].GetType() == typeof(T))
                {
                    foundIndex = i;
                    break;
                }
            }
            if (foundIndex == -1)
                throw new InvalidOperationException($"Could not find a screen of type {typeof(T)}.");

            if (foundIndex < stack.Count - 1)
            {
                for (int i = stack.Count - 2; i > foundIndex; i--)
                {
                    navigation.RemovePage(stack[i]);
                }
                await navigation.PopAsync(false);
            }

            return stack.Last() as T;
        }

        protected async Task PopAsync()
        {
            await Container.Get<INavigation>().PopAsync(false);
        }

        protected async Task PopModalAsync()
        {
            await Container.Get<INavigation>().PopModalAsync(false);
        }

        protected async Task PopToRootAsync()
        {
            await Container.Get<INavigation>().PopToRootAsync(false);
        }

        /// <summary>
        /// Searches from the top down, so the nearest T wins. If that T is already on top, nothing
        /// changes. Example: [T, B, T, C] finds index 2 and leaves [T, B, T].
        /// </summary>
        protected async Task PopBackToLast<T>() where T : Page
        {
            var navigation = Container.Get<INavigation>();
            var stack = navigation.NavigationStack;

            int foundIndex = -1;
            for (int i = stack.Count - 1; i > -1; i--)
            {
                if (stack[i].GetType() == typeof(T))
                {
                    foundIndex = i;
                    break;
                }
            }

            if (foundIndex == stack.Count - 1) // found, but it's the last
                return;
            else if (foundIndex == -1) // not found
                throw new InvalidOperationException($"Could not find a screen of type {typeof(T)}.");
            else
            {
                for (int i = stack.Count - 2; i > foundIndex; i--)
                {
                    navigation.RemovePage(stack[i]);
                }
                await navigation.PopAsync(false);
            }
        }

        protected async Task PopPopupAsync()
        {
            await PopupNavigation.Instance.PopAsync();
        }

        /// <summary>
        /// Holds the type-and-caller keys of DoOnce calls still in progress. A key is removed when
        /// the call finishes, whether it completes normally or throws.
        /// </summary>
        HashSet<string> doOnceSet = new HashSet<string>();

        /// <summary>
        /// The key is the runtime type name plus the calling member. A second call with the same
        /// key while the first is awaiting returns at once without queuing, while calls from other
        /// members run alongside. The overloads differ only in the arguments they forward.
        /// </summary>
        [Obsolete("Use ClickAsync and other async-supporting events instead of this")]
        protected async Task DoOnce(Func<Task> function, [CallerMemberName] string caller = null)
        {
            caller = GetType().Name + "." + caller;
            if (doOnceSet.Contains(caller))
                return;

            doOnceSet.Add(caller);
            try
            {
                await function();
            }
            finally
            {
                doOnceSet.Remove(caller);
            }
        }
        [Obsolete("Use ClickAsync and other async-supporting events instead of this")]
        protected async Task DoOnce<T>(Func<T, Task> function, T value, [CallerMemberName] string caller = null)
        {
            caller = GetType().Name + "." + caller;
            if (doOnceSet.Contains(caller))
                return;

            doOnceSet.Add(caller);
            try
            {
                await function(value);
            }
            finally
            {
                doOnceSet.Remove(caller);
            }
        }

        [Obsolete("Use ClickAsync and other async-supporting events instead of this")]
        protected async Task DoOnce<T, U>(Func<T, U, Task> function, T value1, U value2, [CallerMemberName] string caller = null)
        {
            caller = GetType().Name + "." + caller;
            if (doOnceSet.Contains(caller))
                return;

            doOnceSet.Add(caller);
            try
            {
                await function(value1, value2);
            }
            finally
            {
                doOnceSet.Remove(caller);
            }
        }

        /// <summary>
        /// The function receives null as its EventHandler argument.
        /// </summary>
        [Obsolete("Use ClickAsync and other async-supporting events instead of this")]
        protected async Task DoOnce(Func<EventHandler, Task> function, [CallerMemberName] string caller = null)
        {
            caller = GetType().Name + "." + caller;
            if (doOnceSet.Contains(caller))
                return;

            doOnceSet.Add(caller);
            try
            {
                await function(null);
            }
            finally
            {
                doOnceSet.Remove(caller);
            }
        }





        object IFlow.MainDocument
        {
            get { return null; }
        }

        /// <summary>
        /// With trackFlow false the starting count stays 0, which makes ExitFlow treat every page
        /// on the stack as pushed by this flow.
        /// </summary>
        protected FlowBase(bool trackFlow = true)
        {
            if (trackFlow)
            {
                var nav = Container.TryGet<INavigation>();
                IReadOnlyList<Page> stack = null;
                stack = nav.NavigationStack;
                
                navStackStartingCount = stack.Count;
            }
        }

        readonly int navStackStartingCount;

        /// <summary>
        /// Reports managed memory in KB, then forces a full collection. The "0,000" format pads and
        /// groups digits, so 1,536,000 bytes gives "1,500" and 5 KB gives "0,005".
        /// </summary>
        public void ReportAndCollect([CallerMemberName] string caller = null)
        {
            string k = "Memory Usage (KB):";
            string v = (GC.GetTotalMemory(false) / 1024).ToString("0,000");
            Container.Get<IMetricReporting>().Track(caller, k, v);
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
        public void TrackMethod([CallerMemberName] string caller = null, Dictionary<string, string> additionalProperties = null)
        {
            Container.Get<IMetricReporting>().TrackMethod(GetType().Name, caller, additionalProperties);
        }

        /// <summary>
        /// A later type match replaces newFrame from an earlier one. The click handler is attached
        /// only when some page type returned a frame.
        /// </summary>
        private void AddTimerFrameToPage(Page page)
        {
            TimeCollapsibleFrame newFrame = null;

            if (page is OilTicketEditDetailsPage oilTicketEditDetailsPage)
                newFrame = oilTicketEditDetailsPage.AddTimer(TimerViewModel);

            if (page is FlowPageBase flowPageBase)
                newFrame = flowPageBase.AddTimer(TimerViewModel);
            else if (page is FlowGridPageBase flowGridPageBase)
                newFrame = flowGridPageBase.AddTimer(TimerViewModel);

            if (newFrame != null)
                newFrame.EventClicked += HandleTimerEventClicked;
        }

        private async void HandleTimerEventClicked(RecordedTimedEvent recordedTime)
        {
            await ShowTimeEntryForEvent(recordedTime);
        }

        /// <summary>
        /// Builds a popup holding an edit view whose view model is copied from the recorded event.
        /// OK validates and saves, and Cancel closes the popup. The optional callbacks run after
        /// each button's own work.
        /// </summary>
        protected async Task ShowTimeEntryForEvent(RecordedTimedEvent recordedTime, Func<Task> okClicked = null, Func<Task> cancelClicked = null)
        {
            var popup = new SelveViaPopupPageBase();
            var popupStackLayout = popup.CreateLayoutWithStack(false);
            var editView = new EditTimeEntryView();
            var viewModel = new RecordedTimeEditViewModel();
            viewModel.SetFrom(recordedTime, TimerViewModel);

            editView.BindingContext = viewModel;
            editView.OkClicked += async () =>
            {
                // Seconds and milliseconds are dropped, so 10:42:37.500 becomes 10:42:00. The
                // neighbouring events below are truncated the same way, so comparisons happen at
                // minute resolution.
                var time = viewModel.SelectedDateTimeLocal.ToUniversalTime();

                time = time.AddSeconds(-time.Second).AddMilliseconds(-time.Millisecond);

                string toastMessage = null;

                if (ValidationConstants.TimedEventValidations.ContainsKey(recordedTime.EventType))
                {
                    var validation = ValidationConstants.TimedEventValidations[recordedTime.EventType];

                    foreach (var notBefore in validation.NotBefore)
                    {
                        // Only the first recorded time of that event type is checked. An equal
                        // minute counts as a violation, the same as an earlier one.
                        var notBeforeItem = TimerViewModel.RecordedTimes.FirstOrDefault(item => item.EventType == notBefore)?.EventTimeUtc;
                        if (notBeforeItem != null)
                            notBeforeItem = notBeforeItem.Value.AddSeconds(-notBeforeItem.Value.Second).AddMilliseconds(-notBeforeItem.Value.Millisecond);

                        if (notBeforeItem != null && (time < notBeforeItem.Value || time == notBeforeItem.Value))
                            toastMessage += recordedTime.EventType.ToFriendlyName() + " must be after " + notBefore.ToFriendlyName() + " (" + notBeforeItem.Value.ToLocalTime().ToShortTimeString() + ")\n";
                    }

                    foreach (var notAfter in validation.NotAfter)
                    {
                        var notAfterItem = TimerViewModel.RecordedTimes.FirstOrDefault(item => item.EventType == notAfter)?.EventTimeUtc;
                        if (notAfterItem != null)
                            notAfterItem = notAfterItem.Value.AddSeconds(-notAfterItem.Value.Second).AddMilliseconds(-notAfterItem.Value.Millisecond);

                        if (notAfterItem != null && (time > notAfterItem.Value || time == notAfterItem.Value))
                            toastMessage += recordedTime.EventType.ToFriendlyName() + " must be before " + notAfter.ToFriendlyName() + " (" + notAfterItem.Value.ToLocalTime().ToShortTimeString() + ")\n";
                    }

                    // Every failed rule appends its own line, so the message lists all problems at
                    // once.
                    if (validation.MustBeInPast && time > DateTime.UtcNow)
                        toastMessage += recordedTime.EventType.ToFriendlyName() + " can't be in the future.";
                }

                // On a validation failure the popup stays open for correction. okClicked still
                // runs in both branches.
                if (!string.IsNullOrEmpty(toastMessage))
                    await Popup.ShowMessage(toastMessage);
                else
                {
                    TimerViewModel.AddOrUpdate(recordedTime.EventType, time, false);
                    await PopupNavigation.Instance.PopAsync(true);
                }

                if (okClicked != null)
                    await okClicked();
            };
            editView.CancelClicked += async () =>
            {
                await PopupNavigation.Instance.PopAsync(true);
                if (cancelClicked != null)
                    await cancelClicked();
            };

            popupStackLayout.Children.Add(editView);
            await PushPopupPageAsync(popup);
        }

        /// <summary>
        /// Default behavior: Pops all popups, then removes the pages pushed since the flow started,
        /// popping only the last one.<para/><para/>
        /// Override this method in children for additional behaviors (e.g. save data before ending or
        /// show an "Are you sure?" dialog).
        /// </summary>
        protected virtual async Task ExitFlow()
        {
            // Closes all popups first, then removes the pages added since construction. Each page
            // just below the top is removed without animation until one extra remains, and that
            // last one is popped with animation. Example: started at 2 and now at 5 gives three
            // steps ending at 2, and a difference of zero or less does nothing.
            var navigation = Container.Get<INavigation>();
            var navStackCurrentCount = navigation.NavigationStack.Count;
            var popupNavigation = PopupNavigation.Instance as IPopupNavigation;
            while (popupNavigation.PopupStack.Count > 0)
                await PopupNavigation.Instance.PopAsync();

            int pagesToPop = navStackCurrentCount - navStackStartingCount;
            while (pagesToPop > 0)
            {
                if (pagesToPop == 1)
                {
                    await navigation.PopAsync(true);
                }
                else
                {
                    var lastIndex = navigation.NavigationStack.Count;
                    Page prevPage = navigation.NavigationStack[lastIndex - 2];
                    navigation.RemovePage(prevPage);
                }
                pagesToPop--;
            }
        }
    }
}
