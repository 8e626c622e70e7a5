/*
 * Builds a debug page with a services domain selector and a button that lists the stored service
 * request logs, newest first, where tapping an entry shows its raw JSON full page. Buttons added
 * through AddButton are hidden unless the view model's ShowDebugControls is true, except those
 * marked WhenToShow.Always. Other handlers show the debug log, throw an exception or overwrite the
 * shared user file with fixed text. AddLabelAndSwitch builds bound toggle rows whose automation
 * ids line up with the Ids constants.
 */
using System;
using SelveVia;
using SelveVia.Debugging;
using SelveVia.ErrorHandling;
using SelveVia.Forms.Cells;
using SelveVia.Forms.Views;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Pages;
using SelveVia.Remote;
using SelveVia.ViewModels;
using SelveVia.Views;
using Xamarin.Forms;
using WaterTicket.DataAccess;
using WaterTicket.ViewModels;
using System.Linq;

namespace WaterTicket.Pages
{
    public class DebugPageWater : FlowScrollingPageBase
    {
        DebugViewModelWater ViewModel => BindingContext as DebugViewModelWater;

        public DebugPageWater() : base(true)
        {
            // The selector gets its own new view model instead of sharing the page's
            // BindingContext.
            var servicesSelector = new ServicesDomainSelector();
            servicesSelector.BindingContext = new ServicesDomainSelectorViewModel();
            MainStackLayout.Children.Add(servicesSelector);

            // Marked Always, so this button stays visible even when ShowDebugControls is false.
            AddButton(Strings.Get("T_ViewServiceRequest_DebugPage"), HandleViewServiceRequestsClicked, WhenToShow.Always);
            AddBackButton();
        }

        void HandleViewDebugLog(object sender, EventArgs e)
        {
            // Shows the whole accumulated debug log text in a single popup message.
            Container.Get<IPopup>().ShowMessage(SelveVia.Debugging.Logger.Log);
        }

        async void HandleViewServiceRequestsClicked(object sender, EventArgs e)
        {
            var vm = new ViewRequestLogsViewModel();
            // Sorting happens after projection, on RequestLogListVm.Date; logs dated day 1, day 3
            // and day 2 appear as day 3, day 2, day 1.
            vm.RequestLogVMs = Container.Get<LocalDataWater>().GetAllRequestLogs()
                .Select(x => new RequestLogListVm(x))
                .OrderByDescending(item => item.Date)
                .ToList();

            var page = new ListViewPage<FourTextCell, RequestLogListVm>();
            // The list is copied into the page's own view model; the local vm only holds it on the
            // way.
            page.ViewModel.AddRange(vm.RequestLogVMs);
            // The handler reads the page view model's SelectedItem instead of the event arguments,
            // which it names not and used and ignores.
            page.ItemSelected += (not, used) =>
            {
                var selected = page.ViewModel.SelectedItem;

                Container.Get<IFullPageMessages>().ShowFullpage(selected.BackingData.Json);
            };

            await Container.Get<INavigation>().PushAsync(page);
        }

        void HandleForcedException(object sender, EventArgs e)
        {
            // Nothing here catches this exception, so it leaves the click handler.
            throw new Exception("DEBUG:  Forced Exception");
        }

        void HandleSaveUserXml(object sender, EventArgs e)
        {

        }

        async void HandleSetSyncToOneYearAgo(object sender, EventArgs args)
        {
        }

        async void HandleInvalidDecryption(object sender, EventArgs args)
        {
            // Intentionally create invlaid data
            var filePath = Container.Get<IPathManager>().LocalSharedUserPath;
            var invalidData = "===This is invalid data used for DEBUG===";
            // Replaces whatever is stored at the local shared user path with the fixed text above,
            // and the previous content is not restored.
            var x = await Container.Get<IFileOperations>().SaveTextAsync(filePath, invalidData);
        }

        /// <summary>
        /// Adds a horizontal row with a label and a toggle bound to propertyName. The whole row is
        /// visible only while ShowDebugControls is true.
        /// </summary>
        void AddLabelAndSwitch(string text, string propertyName)
        {
            var stack = new StackLayout
            {
                BackgroundColor = SelveVia.Forms.Styling.CollapsibleColor,
                Orientation = StackOrientation.Horizontal
            };

            stack.SetBinding(IsVisibleProperty, "ShowDebugControls");
            MainStackLayout.Children.Add(stack);

            stack.Children.Add(new StyledLabel
            {
                Text = text
            });

            var toggle = new ExtendedToggleSwitch();
            toggle.SetBinding(ExtendedToggleSwitch.IsToggledProperty, propertyName);
            // For example, propertyName "PreventAutoSync" gives "PreventAutoSyncSwitch", which
            // matches the Ids constant.
            toggle.AutomationId = propertyName + "Switch";
            stack.Children.Add(toggle);
            AddGap(4);
        }

        /// <summary>
        /// The visibility binding is set only for DebugAndAdhocOnly, so Always buttons keep their
        /// default visibility. Each button is followed by a 4-unit gap.
        /// </summary>
        void AddButton(string buttonText, EventHandler eventHandler, WhenToShow whenToShow = WhenToShow.DebugAndAdhocOnly)
        {
            var button = new StyledButton
            {
                Text = buttonText
            };
            button.Clicked += eventHandler;

            if (whenToShow == WhenToShow.DebugAndAdhocOnly)
            {
                button.SetBinding(IsVisibleProperty, "ShowDebugControls");
            }

            MainStackLayout.Children.Add(button);
            AddGap(4);
        }


        enum WhenToShow
        {
            DebugAndAdhocOnly,
            Always
        }

        /// <summary>
        /// Declared with new to hide the base Ids class, while still inheriting its constants.
        /// </summary>
        public new class Ids : FlowPageBase.Ids
        {
            public const string SubmissionFailurePicker = "SubmissionFailurePicker";

            public const string ForceSendFailureSwitch = "ForceSendFailureSwitch";
            public const string PreventAutoSyncSwitch = "PreventAutoSyncSwitch";
            public const string SubmissionTakesLongerSwitch = "SubmissionTakesLongerSwitch";
            public const string SyncingTakesLongerSwitch = "SyncingTakesLongerSwitch";
            public const string FasterBackgroundSyncingSwitch = "FasterBackgroundSyncingSwitch";


        }
    }
}
