using SelveVia.UITests.Utilities;
using StandIn.Host;
using WaterTicket.UITests.Navigation;

namespace WaterTicket.Tests.Helpers
{
    /// <summary>What a new driver does first, through the app's screens: register the device with
    /// the seed company's code, then log in with a PIN and wait for the home page's first sync.</summary>
    public static class Driver
    {
        public static void RegisterDevice(FastApp app, string code = "120701")
        {
            app.WaitForElementContaining("Register for WaterTicket Mobile");
            app.TapCustomUi("Multi-User Device");
            foreach (var text in new[] { "Use of Electronic Signature", "Use of Smart Phone", "License Agreement" })
            {
                app.WaitForElementExact(text);
                app.TapButton("Accept");
            }
            app.EnterText("DeviceName_Entry", "cab 7");
            app.EnterText("CompanyAuthCode_Entry", code);
            app.TapButton("Submit");
        }

        public static void LogIn(FastApp app, string user = "Trucker1 Msit1", string pin = "1111")
        {
            app.WaitForElementExact("LoginOkButton");
            app.WaitForNoElementContaining("Getting users");
            app.TapButton("UserNamePicker");
            app.SelectCellTextContains(user);
            app.EnterText("Pin_Entry", pin);
            app.TapButton("LoginOkButton");
        }

        /// <summary>A clean phone with the app started, registered and Trucker1 logged in, synced.</summary>
        public static Session StartLoggedIn()
        {
            var session = Session.Start(clean: true);
            RegisterDevice(session.App);
            LogIn(session.App);
            new HomePageFlowAutomation { App = session.App }.WaitForSync();
            return session;
        }
    }
}
