using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Rg.Plugins.Popup.Services;
using SelveVia;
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
        readonly WebApplication server;

        public FreshPhone(string dataFolder = null)
        {
            if (PopupNavigation.Instance.PopupStack.Count > 0)
                PopupNavigation.Instance.PopAllAsync(false).Wait();
            server = ServerApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
            server.StartAsync().GetAwaiter().GetResult();
            Store = server.Services.GetRequiredService<Store>();
            Environment.SetEnvironmentVariable("WATERTICKET_SERVER", server.Urls.First() + "/");
            Session = Session.Start(dataFolder, clean: dataFolder == null);
        }

        public Session Session { get; }
        public FastApp App => Session.App;
        public Store Store { get; }

        public JsonObject State()
        {
            using (var http = new HttpClient())
                return JsonNode.Parse(http.GetStringAsync(Session.ServerUrl + "stand-in/state").Result).AsObject();
        }

        /// <summary>The text of the message box shown now; taps its OK.</summary>
        public string Message(string waitFor)
        {
            App.WaitForElementContaining(waitFor);
            var text = App.GetText("Message");
            App.TapButton("OK");
            App.WaitForNoElementExact("Message");
            return text;
        }

        public void LogIn(string user = "Trucker1 Msit1", string pin = "1111")
        {
            Driver.LogIn(App, user, pin);
            App.WaitForElementExact("LogoutButton");
            new HomePageFlowAutomation { App = App }.WaitForSync();
        }

        public void Dispose()
        {
            Session.Dispose();
            Environment.SetEnvironmentVariable("WATERTICKET_SERVER", null);
            server.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }
    }

    public class LoginAndSettingsJobTests
    {
        [Fact]
        public void RegistrationRefusesWrongCodesThenRegistersTheDeviceAndAnIndividualDriver()
        {
            using (var phone = new FreshPhone())
            {
                var app = phone.App;
                Driver.RegisterDevice(app, "999999");
                Assert.Equal("Invalid authorization code.", phone.Message("Invalid authorization code."));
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
    }
}
