/*
 * Starts the app once for the test class, on a clean device against the local server. It records
 * the first screen's text and the page stacks before any test runs, because the login test moves
 * the shared session past registration. StartedApp is an xUnit class fixture: its constructor runs
 * before the first test in StartTests, and Dispose ends the session after the last one.
 */
using System;
using System.Linq;
using System.Net.Http;
using Rg.Plugins.Popup.Services;
using SelveVia;
using StandIn.Host;
using WaterTicket.Tests.Helpers;
using WaterTicket.UITests.Navigation;
using Xamarin.Forms;
using Xunit;

namespace WaterTicket.Tests
{
    /// <summary>The app started on the host from MainActivityWater, on a new device, with the backend stand-in.</summary>
    public sealed class StartedApp : IDisposable
    {
        public StartedApp()
        {
            // PopupNavigation is one instance for the whole test process, so popups left by other
            // tests are popped, without animation, before the app starts. Wait blocks here because
            // a constructor cannot await.
            if (PopupNavigation.Instance.PopupStack.Count > 0)
                PopupNavigation.Instance.PopAllAsync(false).Wait();
            Session = Session.Start(clean: true);
            FirstScreen = Session.Settle(20);
            // The stacks are read through Phone.OnMain, on the app's main thread, and each modal
            // entry is named by the page that Screen.TopPage returns for it.
            FirstPages = Session.Phone.OnMain(() => Application.Current.MainPage.Navigation.NavigationStack
                .Select(page => page.GetType().Name).Append("modal:").Concat(Application.Current.MainPage.Navigation.ModalStack
                .Select(page => Screen.TopPage(page).GetType().Name)).ToArray());
        }

        public Session Session { get; }

        public string FirstScreen { get; }

        /// <summary>The pages on the navigation stack and then, after "modal:", on the modal stack, at start.</summary>
        public string[] FirstPages { get; }

        public void Dispose() => Session.Dispose();
    }

    public class StartTests : IClassFixture<StartedApp>
    {
        readonly StartedApp started;

        public StartTests(StartedApp started)
        {
            this.started = started;
        }

        [Fact]
        public void TheLoginFlowShowsItsRegistrationOverTheHomePageOnANewDevice()
        {
            Assert.StartsWith("== page RegisterChoicePageBase \"Register for WaterTicket Mobile\"", started.FirstScreen);
            Assert.Contains("#Multi-User Device", started.FirstScreen);
            // Nothing follows "modal:", which means the registration page sits on the navigation
            // stack above HomePageWater and not on the modal stack.
            Assert.Equal(new[] { "HomePageWater", "RegisterChoicePageBase", "modal:" }, started.FirstPages);
        }

        [Fact]
        public void ADriverRegistersTheDeviceWithTheCompanyCodeAndLogsInWithHisPin()
        {
            var app = started.Session.App;
            // The Multi-User Device choice first shows the electronic signature notice. The test
            // checks it and leaves it with Back, and only then do the Driver helpers register the
            // device and log in.
            app.TapCustomUi("Multi-User Device");
            app.WaitForElementExact("Use of Electronic Signature");
            Assert.Contains("your electronic signature is the legal equivalent", app.GetGeneralTextPageMessage());
            started.Session.Phone.PressBack();
            Driver.RegisterDevice(app);
            Driver.LogIn(app);
            new HomePageFlowAutomation { App = app }.WaitForSync();

            Assert.True(app.WaitForElementExact("ViewTicketsButton", crashIfNotFound: false));
            Assert.Equal("HomePageWater", app.GetCurrentPageType());
            using (var http = new HttpClient())
            {
                // The server's state text must contain "cab 7" after the UI flow, which shows that
                // the registration reached the server.
                var state = http.GetStringAsync(started.Session.ServerUrl + "stand-in/state").Result;
                Assert.Contains("cab 7", state);
            }
        }
    }
}
