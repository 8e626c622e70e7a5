/*
 * Offers two ways to enter time: a title, two buttons and a back button are stacked with gaps.
 * Each button raises its own event with this page as sender and null arguments, so whoever owns
 * the page decides which entry screen follows.
 */
using System;
using SelveVia.Forms.Views;
using SelveVia.Managers;
using Xamarin.Forms;
namespace SelveVia.Pages
{
    public class StartAndEndOrHoursAndMinutesPage : FlowPageBase
    {
        public event EventHandler StartAndEndClicked;
        public event EventHandler HoursAndMinutesClicked;
        public StartAndEndOrHoursAndMinutesPage() : base(true, false, true)
        {
            Title = Strings.Get("T_SelectTimeEntryMode_TimeEntry");
            var howEntertimeTitle = new StyledLabel
            {
                Text = Strings.Get("T_HowEntertime_TimeEntry")
            };
            MainStackLayout.Children.Add(howEntertimeTitle);
            // Gaps of 15, 10 and 15 separate the title, the two option buttons and the back
            // button.
            AddGap(15);
            var startAndEnd = new StyledButton
            {
                AutomationId = "StartEnd_Button",
                Text = Strings.Get("T_StartAndEndOption_TimeEntry")
            };
            // The handler reads StartAndEndClicked at tap time, so subscribers may attach after
            // construction.
            startAndEnd.Clicked += (not, used) => StartAndEndClicked(this, null);
            MainStackLayout.Children.Add(startAndEnd);
            AddGap(10);
            var hoursAndMinutes = new StyledButton
            {
                Text = Strings.Get("T_HoursAndMinutes_TimeEntry"),
                AutomationId = "hoursAndMinutesButton"
            };
            hoursAndMinutes.Clicked += (not, used) => HoursAndMinutesClicked(this, null);
            MainStackLayout.Children.Add(hoursAndMinutes);
            AddGap(15);
            AddBackButton();
        }
    }
}
