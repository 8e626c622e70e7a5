using System;
using System.Threading;
using SelveVia.UITests.Utilities;
using WaterTicket.UITests.TestObjects;

namespace WaterTicket.UITests.Navigation
{
    public class HomePageFlowAutomation
    {
        public FastApp App { get; set; }

        public void Sync()
        {
            App.TapButton("Sync");
            Thread.Sleep(5000);
            WaitForSync();
        }

        public void WaitForSync()
        {
            App.WaitForNoElementContaining("/5)");
            if (App.WaitForElementContaining("DEBUG: Forced send failure due to debug setting.", false, TimeSpan.FromSeconds(0.5), false))
            {
                App.TapButton("OK");
            }
        }

        public void ToggleErrorOnSync()
        {
            HomePageToDebugPage();
            App.TapCustomUi("SyncingTakesLongerSwitch");
            App.NavigateBack(2);
        }

        public void HomePageToDebugPage()
        {
            App.TapButton("SettingsButton");
            App.TapButton("DebugPageButton");
        }

        public void StartWaterTicketFromHomePage()
        {
            App.TapButton("WaterTicketButton");
        }
    }
}
