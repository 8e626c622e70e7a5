/*
 * Shows a start-and-end time view above back/next buttons. Next awaits the page's NextClicked
 * event, so its owner can act on the entered times.
 */
using SelveVia.Forms.ValueConverters;
using SelveVia.Forms.Views;
using SelveVia.ViewModels;
using SelveVia.Views;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SelveVia.Pages
{
    public class EnterStartEndTimesPage : FlowPageBase
    {
        /// <summary>
        /// Automation ids for the date, time and time zone controls, extending the base page's ids.
        /// </summary>
        public class Ids : FlowPageBase.Ids
        {
            public const string StartDatePicker = "StartDatePicker";
            public const string StartTimePicker = "StartTimePicker";
            public const string EndDatePicker = "EndDatePicker";
            public const string EndTimePicker = "EndTimePicker";
            public const string TimeZoneLabel = "TimeZoneLabel";
        }

        public event Func<Task> NextClicked;

        public EnterStartEndTimesPage() : base(true, false, true)
        {
            CreateLayout();
        }

        private void CreateLayout()
        {
            // All date and time inputs live inside StartAndEndTimeView; this page adds only the
            // navigation buttons.
            var startAndEndView = new StartAndEndTimeView();
            MainStackLayout.Children.Add(startAndEndView);
            
            AddBackNextButtons(async () => { await NextClicked.Invoke(); });
        }
    }
}
