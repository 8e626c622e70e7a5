/*
 * End-to-end tests that drive the app's screens against a test server. FreshPhone starts that
 * server on a free local port, lets a test change the server's Store, points the app at it through
 * the WATERTICKET_SERVER variable and starts a session. Its State reads the server's data as JSON,
 * Message reads and closes a message box, and Dispose ends the session, clears the variable and
 * stops the server, in that order. Each test registers the device and usually logs in, then works
 * through a flow and checks both the screen and the server's records.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Rg.Plugins.Popup.Services;
using SelveVia;
using SelveVia.Enums;
using SelveVia.Interfaces;
using SelveVia.UITests.Utilities;
using StandIn.Host;
using StandIn.Server;
using WaterTicket.Tests.Helpers;
using WaterTicket.UITests.Navigation;
using Xunit;

namespace WaterTicket.Tests
{
    /// <summary>A clean phone with the app started against a backend stand-in of its own, whose
    /// live data the test can change (what the office does on its side).</summary>
    public sealed class FreshPhone : IDisposable
    {
        /// <summary>
        /// Kept so that Dispose can stop the server after the session.
        /// </summary>
        readonly WebApplication server;

        public FreshPhone(string dataFolder = null, Action<Store> office = null)
        {
            // Popups left open by an earlier test are closed, without animation, and waited on
            // before the new server and session start.
            if (PopupNavigation.Instance.PopupStack.Count > 0)
                PopupNavigation.Instance.PopAllAsync(false).Wait();
            // Port 0 lets the system choose a free port; the real address is read back from
            // server.Urls after the start.
            server = ServerApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
            // Blocks until the server runs, so Urls holds the bound address when it is read below.
            server.StartAsync().GetAwaiter().GetResult();
            Store = server.Services.GetRequiredService<Store>();
            // The office change runs after the server starts but before the app session does, so
            // the app's first data already includes it.
            office?.Invoke(Store);
            // Set before Session.Start, so the session started next talks to this server.
            Environment.SetEnvironmentVariable("WATERTICKET_SERVER", server.Urls.First() + "/");
            // With no folder given the phone starts clean; given one, it reuses that phone's data,
            // as the theme test does.
            Session = Session.Start(dataFolder, clean: dataFolder == null);
        }

        public Session Session { get; }
        public FastApp App => Session.App;
        public Store Store { get; }

        public JsonObject State()
        {
            // Blocks on the request and returns the server's data as one JSON object; the tests
            // read its Devices, Users, Signatures and VersionReports lists.
            using (var http = new HttpClient())
                return JsonNode.Parse(http.GetStringAsync(Session.ServerUrl + "stand-in/state").Result).AsObject();
        }

        /// <summary>The text of the message box shown now; taps its OK.</summary>
        public string Message(string waitFor)
        {
            // The box is read, confirmed and then waited on until it is gone, so the next step
            // never sees the old box.
            App.WaitForElementContaining(waitFor);
            var text = App.GetText("Message");
            App.TapButton("OK");
            App.WaitForNoElementExact("Message");
            return text;
        }

        /// <summary>
        /// Unlike Driver.LogIn, this also waits for the logout button and for the home page's first
        /// sync.
        /// </summary>
        public void LogIn(string user = "Trucker1 Msit1", string pin = "1111")
        {
            Driver.LogIn(App, user, pin);
            App.WaitForElementExact("LogoutButton");
            new HomePageFlowAutomation { App = App }.WaitForSync();
        }

        public void Dispose()
        {
            // The session ends first, then the variable is cleared, then the server stops.
            Session.Dispose();
            Environment.SetEnvironmentVariable("WATERTICKET_SERVER", null);
            server.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }
    }

    public class LoginAndSettingsJobTests
    {
        /// <summary>
        /// Wrong device code 999999, then the right one 120701; then an individual driver with a
        /// wrong and a right authorization code. The server must record the device "cab 7" and Nina
        /// under company 1207 with PIN 4321.
        /// </summary>
        [Fact]
        public void RegistrationRefusesWrongCodesThenRegistersTheDeviceAndAnIndividualDriver()
        {
            using (var phone = new FreshPhone())
            {
                var app = phone.App;
                Driver.RegisterDevice(app, "999999");
                Assert.Equal("Invalid authorization code.", phone.Message("Invalid authorization code."));
                // Only the code is entered again; the device name from the first attempt is still
                // used, as the "cab 7" check below shows.
                app.EnterText("CompanyAuthCode_Entry", "120701");
                app.TapButton("Submit");
                app.WaitForElementExact("LoginOkButton");

                app.TapButton("Register_Button");
                app.WaitForElementContaining("register a new user on this device?");
                app.TapButton("Yes");
                foreach (var text in new[] { "Use of Electronic Signature", "Use of Smart Phone", "License Agreement" })
                {
                    app.WaitForElementExact(text);
                    app.TapButton("Accept");
                }
                app.EnterText("EmailEntry", "nina@driver.example");
                app.EnterText("FirstNameEntry", "Nina");
                app.EnterText("LastNameEntry", "Hauler");
                app.EnterText("PhoneNumberEntry", "5550100111");
                app.EnterText("PinEntry", "4321");
                app.EnterText("ConfirmPinEntry", "4321");
                app.EnterText("AuthCodeEntry", "WRONG-CODE");
                app.TapButton("Submit");
                // The box is found by "not accepted" but must also contain the longer sentence
                // checked here.
                Assert.Contains("The Authorization Code provided is either invalid, expired, or already used.", phone.Message("not accepted"));
                app.EnterText("AuthCodeEntry", "MSIWT1-DRIVER");
                app.TapButton("Submit");
                app.WaitForElementExact("AcceptSignature_Button");

                var state = phone.State();
                Assert.Contains(state["Devices"].AsArray(), d => (string)d["DeviceName"] == "cab 7");
                var nina = state["Users"].AsArray().Single(u => (string)u["Email"] == "nina@driver.example");
                Assert.Equal(1207, (int)nina["CompanyId"]);
                Assert.Equal("4321", (string)nina["Pin"]);
            }
        }
        /// <summary>
        /// PIN 9999 keeps the driver on the login page; 1111 opens HomePageWater with Trucker1's
        /// key in the login manager.
        /// </summary>
        [Fact]
        public void PinLoginRefusesAWrongPinAndLetsTheDriverInWithHisOwn()
        {
            using (var phone = new FreshPhone())
            {
                var app = phone.App;
                Driver.RegisterDevice(app);
                Driver.LogIn(app, "Trucker1 Msit1", "9999");
                Assert.Equal("Incorrect PIN.", phone.Message("Incorrect PIN."));
                Assert.Equal("MultiPinUserLoginPageTrucker", app.GetCurrentPageType());

                app.EnterText("Pin_Entry", "1111");
                app.TapButton("LoginOkButton");
                app.WaitForElementExact("LogoutButton");
                Assert.Equal("HomePageWater", app.GetCurrentPageType());
                // The app runs in the test's process, so its Container can be read directly.
                Assert.Equal("msiwt1-trucker1-key", Container.Get<IPinLoginManager>().UserApiKey);
            }
        }

        /// <summary>
        /// The office changes Trucker1's PIN on the server after registration, so only a forgot-PIN
        /// download lets the new PIN 2468 work. A disabled driver gets the server's refusal. After
        /// logout, reauthorizing as "cab 8" gives the app the access key the server stores for that
        /// device.
        /// </summary>
        [Fact]
        public void ForgotPinDownloadsThePinTheOfficeSetAndReauthorizeRegistersTheDeviceAgain()
        {
            using (var phone = new FreshPhone())
            {
                var app = phone.App;
                Driver.RegisterDevice(app);
                app.WaitForElementExact("LoginOkButton");
                // Waits until the user list has downloaded, so the picker has the users in it.
                app.WaitForNoElementContaining("Getting users");
                // The office gives Trucker1 a new PIN; the phone still knows the old one.
                phone.Store.Data.Users.Single(u => u.AccessKey == "msiwt1-trucker1-key").Pin = "2468";

                // The office has disabled this driver: the server's answer is shown.
                app.TapButton("UserNamePicker");
                // Forgot PIN for a disabled driver shows the server's answer instead of
                // downloading a PIN.
                app.SelectCellTextContains("Disabled Trucker");
                app.TapButton("ForgotPin_Button");
                Assert.Contains("Your account has been disabled.", phone.Message("disabled"));

                app.TapButton("UserNamePicker");
                app.SelectCellTextContains("Trucker1 Msit1");
                app.TapButton("ForgotPin_Button");
                Assert.Equal("Your PIN was downloaded.", phone.Message("Your PIN was downloaded."));
                // The old PIN 1111 is not used; the downloaded PIN 2468 has to work.
                app.EnterText("Pin_Entry", "2468");
                app.TapButton("LoginOkButton");
                app.WaitForElementExact("LogoutButton");
                new HomePageFlowAutomation { App = app }.WaitForSync();

                app.TapButton("LogoutButton");
                app.WaitForElementExact("Reauthorize_Button");
                app.TapButton("Reauthorize_Button");
                app.WaitForElementContaining("reauthorize this device?");
                app.TapButton("OK");
                foreach (var text in new[] { "Use of Electronic Signature", "Use of Smart Phone", "License Agreement" })
                {
                    app.WaitForElementExact(text);
                    app.TapButton("Accept");
                }
                app.EnterText("DeviceName_Entry", "cab 8");
                app.EnterText("CompanyAuthCode_Entry", "120701");
                app.TapButton("Submit");
                app.WaitForElementExact("LoginOkButton");
                var devices = phone.State()["Devices"].AsArray();
                var cab8 = devices.Single(d => (string)d["DeviceName"] == "cab 8");
                // The access key the app now holds must equal the server's key for the new "cab 8"
                // record.
                Assert.Equal((string)cab8["AccessKey"], Container.Get<IPinLoginManager>().DeviceCompany.AccessKey);
            }
        }

        /// <summary>
        /// Trucker2 has no signature on file, so the signature page follows login. An empty pad
        /// gets "Signature Required", ten short strokes get "not clear enough", and seventy strokes
        /// are accepted. The server then holds a PNG for Trucker2 and the app marks the signature
        /// as submitted.
        /// </summary>
        [Fact]
        public void ADriverWithoutSignatureSignsAfterLoginAndTheServerStoresThePng()
        {
            using (var phone = new FreshPhone())
            {
                var app = phone.App;
                Driver.RegisterDevice(app);
                Driver.LogIn(app, "Trucker2 Msit1", "2222");
                app.WaitForElementExact("AcceptSignature_Button");
                Assert.Equal("SignaturePadPage", app.GetCurrentPageType());

                app.TapButton("AcceptSignature_Button");
                Assert.Equal("Signature Required", phone.Message("Signature Required"));
                // Ten strokes, each running from y 40 to 120, with x starting at 20, 30, and so on
                // up to 110.
                for (int i = 0; i < 10; i++)
                    app.EnterSignatureStroke(20 + i * 10, 40, 30 + i * 10, 120);
                app.TapButton("AcceptSignature_Button");
                Assert.Contains("not clear enough", phone.Message("not clear enough"));
                // Seventy strokes stepping 4 pixels across, with their start heights varied by i %
                // 7 and their end heights by i % 5, so the strokes differ from one another.
                for (int i = 0; i < 70; i++)
                    app.EnterSignatureStroke(20 + i * 4, 40 + i % 7 * 10, 24 + i * 4, 120 - i % 5 * 10);
                app.TapButton("AcceptSignature_Button");
                app.WaitForElementExact("LogoutButton");

                var state = phone.State();
                int trucker2 = (int)state["Users"].AsArray().Single(u => (string)u["FirstName"] == "Trucker2")["UserId"];
                var png = Convert.FromBase64String((string)state["Signatures"].AsArray().Single(s => (int)s["UserId"] == trucker2)["Png"]);
                // Every PNG file starts with the byte 0x89 followed by "PNG".
                Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4).ToArray());
                Assert.True(Container.Get<IPinLoginManager>().User.HasSubmittedSignature);
            }
        }

        /// <summary>
        /// Logout returns to the login page. Leaving the app and coming back also asks for the PIN
        /// again.
        /// </summary>
        [Fact]
        public void LogoutReturnsToTheLoginAndResumingAsksForThePinAgain()
        {
            using (var phone = new FreshPhone())
            {
                var app = phone.App;
                Driver.RegisterDevice(app);
                phone.LogIn();
                app.TapButton("LogoutButton");
                app.WaitForElementExact("LoginOkButton");
                Assert.Equal("MultiPinUserLoginPageTrucker", app.GetCurrentPageType());

                phone.LogIn();
                app.TapButton("SettingsButton");
                app.WaitForElementExact("Contact Us");
                // Leaving and returning to the app must bring back the login page.
                phone.Session.Phone.Leave();
                phone.Session.Phone.Return();
                app.WaitForElementExact("LoginOkButton");
                Assert.Equal("MultiPinUserLoginPageTrucker", app.GetCurrentPageType());
                app.EnterText("Pin_Entry", "1111");
                app.TapButton("LoginOkButton");
                app.WaitForNoElementExact("LoginOkButton");
                // The same driver comes back to the page he left.
                Assert.Equal("SettingsPageWater", app.GetCurrentPageType());
            }
        }
        /// <summary>
        /// The theme toggle, the contact, licence and privacy pages, the connection test and the
        /// language toggle are checked. The phone is then restarted on the same data folder to see
        /// that the theme was kept.
        /// </summary>
        [Fact]
        public void SettingsSwitchLanguageAndThemeAndShowContactEulaPrivacyAndConnection()
        {
            // Captured inside the first session so that the second phone can start on the same
            // data.
            string dataFolder;
            using (var phone = new FreshPhone())
            {
                var app = phone.App;
                dataFolder = StandIn.Device.HostDevice.DataFolder;
                Driver.RegisterDevice(app);
                phone.LogIn();
                // The theme button shows the current theme: tapping "Light" switches to dark, and
                // the button then reads "Dark".
                app.TapButton("Light");
                app.WaitForElementExact("Dark");
                Assert.Equal(AppTheme.Dark, Container.Get<IAppOptionsManager>().CurrentAppTheme);

                app.TapButton("SettingsButton");
                app.TapButton("Contact Us");
                app.WaitForElementExact("(555) 010-0100");
                app.NavigateBack();
                app.TapButton("License Agreement");
                app.WaitForElementContaining("END USER LICENSE AGREEMENT");
                // The licence page is left with the phone's back button instead of the app's
                // navigation.
                phone.Session.Phone.PressBack();
                app.TapButton("View Privacy Policy");
                app.WaitForElementContaining("leaves the app");
                app.TapButton("Continue");
                app.WaitForNoElementContaining("leaves the app");
                // SpinUntil polls for up to 5000 ms until the privacy address appears among the
                // addresses Forms has opened.
                Assert.True(System.Threading.SpinWait.SpinUntil(() => Xamarin.Forms.Forms.OpenedUris.Contains(new Uri("https://www.ticketvendor.example/privacy")), 5000));
                app.TapButton("Test Connection");
                Assert.Contains("Connection Status: Connected to Wifi", phone.Message("Connection Status"));

                // The language button shows the current language: tapping "English" switches to
                // Spanish, checked by "Contáctenos" and "Atrás", and "Español" switches back.
                app.TapButton("English");
                app.WaitForElementExact("Contáctenos");
                // With crashIfNotFound false, the wait returns whether the element appeared
                // instead of throwing.
                Assert.True(app.WaitForElementExact("Atrás", crashIfNotFound: false));
                app.TapButton("Español");
                app.WaitForElementExact("Contact Us");
            }
            // The theme is kept in the app options file: the app started again on that phone is dark.
            using (var phone = new FreshPhone(dataFolder))
            {
                // This phone did not start clean, so it is still registered and goes straight to
                // the login page.
                phone.App.WaitForElementExact("LoginOkButton");
                Assert.Equal(AppTheme.Dark, Container.Get<IAppOptionsManager>().CurrentAppTheme);
            }
        }

        /// <summary>
        /// Ten taps on the version label offer the debug page; the password "abcdef" is refused.
        /// The helper's route then opens the page, where the services picker switches the app's
        /// domain and the request list shows the sync call.
        /// </summary>
        [Fact]
        public void TenTapsOnTheVersionOpenTheDebugPageWithTheDailyPassword()
        {
            using (var phone = new FreshPhone())
            {
                var app = phone.App;
                Driver.RegisterDevice(app);
                phone.LogIn();
                for (int i = 0; i < 10; i++)
                    app.TapButton("VersionLabelButton");
                app.WaitForElementContaining("move to the debug screen?");
                app.TapButton("Yes");
                app.WaitForElementExact("DebugPasswordEntry");
                app.EnterText("DebugPasswordEntry", "abcdef");
                app.TapButton("SubmitButton");
                Assert.Equal("Incorrect password.", phone.Message("Incorrect password."));
                app.NavigateBack();
                app.WaitForElementExact("LogoutButton");

                // Reaching ServicesPicker shows that the helper's route got past the password.
                new HomePageFlowAutomation { App = app }.HomePageToDebugPage();
                app.WaitForElementExact("ServicesPicker");
                Assert.Equal("DebugPageWater", app.GetCurrentPageType());

                app.SetPicker("ServicesPicker", "Beta");
                // Each choice in the picker changes the domain registered in the Container at
                // once.
                Assert.Equal(DomainNames.Beta, Container.Get<IWebServiceLocations>().CurrentDomain);
                app.SetPicker("ServicesPicker", "Production");
                Assert.Equal(DomainNames.Production, Container.Get<IWebServiceLocations>().CurrentDomain);

                app.TapButton("View Service Requests");
                // lookInLists makes the wait also search list cells, where a request containing
                // "sync/all_7_0" must appear.
                app.WaitForElementContaining("sync/all_7_0", lookInLists: true);
            }
        }

        /// <summary>
        /// The server's minimum version 9.0 is set before the app starts, so app version 1.0.0 is
        /// restricted. There is a refresh button, no ticket button, and a version report is sent.
        /// Once the office lowers the minimum to 1.0, Refresh Permissions lifts the restriction.
        /// </summary>
        [Fact]
        public void TheStartupActionRestrictsAnOldVersionAndRefreshPermissionsLiftsIt()
        {
            using (var phone = new FreshPhone(office: store => store.Data.MinimumAppVersion = "9.0"))
            {
                var app = phone.App;
                Driver.RegisterDevice(app);
                phone.LogIn();
                app.WaitForElementExact("RefreshPermissionsButton");
                app.WaitForElementContaining("does not have permission to create tickets (version 1.0.0)");
                // A one-second wait that is allowed to fail checks that the ticket button stays
                // absent.
                Assert.False(app.WaitForElementExact("WaterTicketButton", maxTimeToWait: TimeSpan.FromSeconds(1), crashIfNotFound: false));
                var reports = phone.State()["VersionReports"].AsArray();
                // The report is matched by UserId 24765, and its body must mention 1.0.0.
                Assert.Contains(reports, r => (int)r["UserId"] == 24765 && r["Body"].ToJsonString().Contains("1.0.0"));

                // The server is changed while the app is running; only the refresh below makes the
                // app ask again.
                phone.Store.Data.MinimumAppVersion = "1.0";
                app.TapButton("RefreshPermissionsButton");
                app.WaitForElementExact("WaterTicketButton");
                Assert.False(app.WaitForElementExact("RefreshPermissionsButton", maxTimeToWait: TimeSpan.FromSeconds(1), crashIfNotFound: false));
            }
        }
    }
}
