/*
 * Home-page steps for UI tests, run through the FastApp in App, which must be set before any
 * method is called. Sync and WaitForSync wait until a sync is done. ToggleErrorOnSync reaches the
 * debug page through HomePageToDebugPage, flips a switch and steps back.
 */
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
            // Waits a fixed five seconds before WaitForSync looks for the "Please wait" text.
            Thread.Sleep(5000);
            WaitForSync();
        }

        public void WaitForSync()
        {
            App.WaitForNoElementContaining("Please wait");
            // Checks for only half a second. If the forced-failure dialog is present it is
            // dismissed, so the failure does not block later steps.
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
            for (int i = 0; i < 10; i++)
                App.TapButton("VersionLabelButton");
            App.TapButton("Yes");
            var today = DateTime.UtcNow;
            // The password is the first six characters of the SHA-1 of the UTC year, month and day
            // joined with no zero padding, so March 5 ends in "35".
            App.EnterText("DebugPasswordEntry", SelveVia.Container.Get<SelveVia.Interfaces.IEncrypter>().EncryptStringToSha1("" + today.Year + today.Month + today.Day).Substring(0, 6));
            App.TapButton("SubmitButton");
        }

        public void StartWaterTicketFromHomePage()
        {
            App.TapButton("WaterTicketButton");
        }
    }
}
