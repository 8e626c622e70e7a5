/*
 * Drives the whole app through a session against a server whose state the tests read and change
 * over HTTP. The tests cover foreground sync, sending unsent tickets, the background alarm and a
 * restart on saved data. Two fixtures prepare the app: one only registers the device, the other
 * also logs in and syncs. xUnit builds one fixture per test class, so every test in a class shares
 * one session and must end on the home page with the network on. State reads the server's JSON,
 * Server posts or deletes server data, and WaitFor polls until a condition holds.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Rg.Plugins.Popup.Services;
using SelveVia;
using SelveVia.Enums;
using SelveVia.Interfaces;
using SelveVia.Models;
using StandIn.Device;
using StandIn.Host;
using WaterTicket.DataAccess;
using WaterTicket.Tests.Helpers;
using Xunit;

namespace WaterTicket.Tests
{
    /// <summary>The app started on a clean phone, the device registered and Trucker1 logged in and synced.</summary>
    public sealed class LoggedInApp : IDisposable
    {
        public LoggedInApp()
        {
            // Popups left open by an earlier session are closed without animation, blocking until
            // done, so the new session starts with none.
            if (PopupNavigation.Instance.PopupStack.Count > 0)
                PopupNavigation.Instance.PopAllAsync(false).Wait();
            // The network is switched on before the start so that login and the first sync can
            // reach the server.
            HostDevice.NetworkAvailable = true;
            Session = Driver.StartLoggedIn();
        }

        public Session Session { get; }

        public void Dispose() => Session.Dispose();
    }

    /// <summary>The app started on a clean phone and the device registered; nobody logged in yet.</summary>
    public sealed class RegisteredApp : IDisposable
    {
        public RegisteredApp()
        {
            if (PopupNavigation.Instance.PopupStack.Count > 0)
                PopupNavigation.Instance.PopAllAsync(false).Wait();
            HostDevice.NetworkAvailable = true;
            Session = Session.Start(clean: true);
            // Only the device is registered here; logging in is left to the tests.
            Driver.RegisterDevice(Session.App);
        }

        public Session Session { get; }

        public void Dispose() => Session.Dispose();
    }

    /// <summary>The background full sync, on a phone whose first sync could not run.</summary>
    public class BackgroundSyncJobTests : IClassFixture<RegisteredApp>
    {
        readonly Session session;

        public BackgroundSyncJobTests(RegisteredApp app)
        {
            session = app.Session;
        }

        [Fact]
        public void WithNothingToSendTheAlarmRunsTheFullSyncThatTheHomePageCouldNotRun()
        {
            var app = session.App;
            // With the network off during login, the home page's sync cannot run and shows the
            // connection message, which is then dismissed.
            HostDevice.NetworkAvailable = false;
            try
            {
                Driver.LogIn(app);
                app.WaitForElementContaining("A connection is needed to sync");
                app.TapButton("OK");
            }
            finally
            {
                // Restored in finally so a failed login step does not leave the shared session
                // offline.
                HostDevice.NetworkAvailable = true;
            }
            // The server's sync count is taken now, so the alarm's sync shows up as exactly one
            // more.
            var syncs = SyncJobTests.State(session)["Syncs"].AsArray().Count;

            // Leave and Return bracket the background part; Return runs in finally so the app
            // comes back even when a wait times out.
            session.Phone.Leave();
            try
            {
                session.Phone.FireAlarms();
                var power = (PowerManager)Android.App.Application.Context.GetSystemService(Context.PowerService);
                // The wake lock keeps the phone awake for as long as the sync runs.
                Assert.True(session.Phone.OnMain(() => !Container.Get<IBackgroundLogic>().SyncInProgress || power.HeldWakeLocks == 1));
                // Then, in this order: the server must get one new sync, the logic must report
                // that the sync has finished, and every wake lock must be released.
                SyncJobTests.WaitFor(() => SyncJobTests.State(session)["Syncs"].AsArray().Count == syncs + 1);
                SyncJobTests.WaitFor(() => !session.Phone.OnMain(() => Container.Get<IBackgroundLogic>().SyncInProgress));
                SyncJobTests.WaitFor(() => power.HeldWakeLocks == 0);
            }
            finally
            {
                session.Phone.Return();
            }
            // Logging in again and finding the server's well in the new ticket flow shows that the
            // background sync stored its data.
            Driver.LogIn(app);
            app.TapButton("WaterTicketButton");
            app.TapButton("SelectByWellButton");
            Assert.True(app.WaitForElementContaining("WellForWaterTickets", lookInLists: true));
        }
    }

    /// <summary>The app started again by the phone on the data it saved.</summary>
    public class RestartJobTests
    {
        [Fact]
        public void RestartedOffTheNetworkOnItsSavedDataTheAppShowsItsLastSyncAndStartsAWaterTicket()
        {
            // This test starts a session of its own and later replaces it with a restart, so it
            // uses no class fixture.
            using (var first = Driver.StartLoggedIn())
            {
                var lastSync = first.App.GetText("LastSyncLabel");
                first.Phone.Leave();
                HostDevice.NetworkAvailable = false;
                try
                {
                    // The restart reads the first session's data folder with the network off, so
                    // everything it shows must come from saved data. This inner session is
                    // disposed before the first one.
                    using (var restarted = Session.Start(HostDevice.DataFolder))
                    {
                        var app = restarted.App;
                        Driver.LogIn(app);
                        SyncJobTests.WaitFor(() => app.GetText("LastSyncLabel") == lastSync);
                        app.TapButton("WaterTicketButton");
                        app.TapButton("SelectByWellButton");
                        Assert.True(app.WaitForElementContaining("WellForWaterTickets", lookInLists: true));
                    }
                }
                finally
                {
                    HostDevice.NetworkAvailable = true;
                }
            }
        }
    }

    /// <summary>Syncing and sending, in the foreground and in the background.</summary>
    public class SyncJobTests : IClassFixture<LoggedInApp>
    {
        /// <summary>
        /// One HttpClient serves every request of these tests, including the static State that the
        /// other classes use.
        /// </summary>
        static readonly HttpClient http = new HttpClient();
        readonly Session session;

        public SyncJobTests(LoggedInApp app)
        {
            session = app.Session;
        }

        [Fact]
        public void TheHomePageSyncOffersTheServersWellsAndAServerChangeShowsAfterTheNextSync()
        {
            Assert.Contains(WellsOffered(), w => w.Contains("WellForWaterTickets"));
            Assert.Contains(WellsOffered(), w => w.Contains("WaterWell2"));
            Assert.DoesNotContain(WellsOffered(), w => w.Contains("WellForIxleRias"));

            // Adds a well with one water tank on the server; it must appear in the list only after
            // Sync.
            Server("POST", "stand-in/wells", "{\"Well\":{\"WellId\":40001,\"Name\":\"NewWaterWell\",\"CompanyId\":1202,\"FieldId\":1,"
                + "\"CountyId\":1,\"Section\":\"14\",\"Township\":\"16N\",\"Range\":\"7W\",\"Quadrants\":\"NW\",\"ResourceNumber\":\"1000199\"},"
                + "\"Tanks\":[{\"TankId\":40101,\"TankTypeId\":1,\"IsWater\":true,\"IncrementDenominator\":4,\"ResourceNumber\":\"2000199\"}],\"TruckingCompanyId\":1207}");
            Sync();
            Assert.Contains(WellsOffered(), w => w.Contains("NewWaterWell"));

            Server("DELETE", "stand-in/wells/40001");
            Sync();
            Assert.DoesNotContain(WellsOffered(), w => w.Contains("NewWaterWell"));
            Assert.Contains(WellsOffered(), w => w.Contains("WellForWaterTickets"));
        }

        [Fact]
        public void ManualSyncSendsFirstAndWithTheNetworkOffSaysSoAndKeepsTheLocalData()
        {
            var app = session.App;
            var before = Tickets().Count;
            // The unsent ticket goes straight into local data, so Sync must send it before the
            // data sync.
            SaveUnsentTicket(30886, 19111);
            Sync();
            var state = State();
            Assert.Equal(before + 1, state["Tickets"].AsArray().Count);
            // The unsent ticket went first, then the data sync.
            Assert.True((DateTime)state["Tickets"].AsArray().Last()["ReceivedUtc"] <= (DateTime)state["Syncs"].AsArray().Last()["ReceivedUtc"]);
            Assert.Equal("HomePageWater", app.GetCurrentPageType());

            // With the network off, the full sync button only shows the connection message, and
            // the well list checked afterwards shows that the local data is kept.
            HostDevice.NetworkAvailable = false;
            try
            {
                app.TapButton("FullSyncButton");
                app.WaitForElementContaining("A connection is needed to sync");
                app.TapButton("OK");
            }
            finally
            {
                HostDevice.NetworkAvailable = true;
            }
            Assert.Contains(WellsOffered(), w => w.Contains("WellForWaterTickets"));
        }

        [Fact]
        public void UnsentTicketsGoFromTheTicketListAndTheLoginPageAndAFailedOneGoesNextTime()
        {
            var app = session.App;
            var before = Tickets().Count;
            var state = State();
            // Well 30890 and its tanks are copied as JSON before the well is deleted, so the same
            // well can be posted back later.
            var well2 = state["Wells"].AsArray().First(w => (int)w["WellId"] == 30890).ToJsonString();
            var tanks2 = new JsonArray(state["Tanks"].AsArray().Where(t => (int)t["WellId"] == 30890).Select(t => t.DeepClone()).ToArray()).ToJsonString();
            SaveUnsentTicket(30886, 19111);
            SaveUnsentTicket(30890, 34171);

            // The server takes well 30890 away before the send: that ticket fails and stays unsent.
            Server("DELETE", "stand-in/wells/30890");
            app.TapButton("ViewTicketsButton");
            // The button text carries the unsent count. After this send one ticket stays unsent
            // while the other reaches the server, and the dialog still reads as a success.
            app.TapButton("Send Unsent (2)");
            app.WaitForElementExact("Sent successfully.");
            app.TapButton("OK");
            app.WaitForElementExact("Send Unsent (1)");
            Assert.Equal(before + 1, Tickets().Count);

            // Posting the well back lets the failed ticket go on the next send.
            Server("POST", "stand-in/wells", "{\"Well\":" + well2 + ",\"Tanks\":" + tanks2 + ",\"TruckingCompanyId\":1207}");
            app.TapButton("Send Unsent (1)");
            app.WaitForElementExact("Sent successfully.");
            app.TapButton("OK");
            app.WaitForElementExact("Send Unsent (0)");
            Assert.Equal(before + 2, Tickets().Count);
            app.TapButton("Back");

            // One more, sent from the login page after logging out.
            SaveUnsentTicket(30886, 34170);
            app.TapButton("LogoutButton");
            app.TapButton("SendAllUnsentButton");
            app.WaitForElementExact("All items sent");
            var tickets = Tickets();
            Assert.Equal(before + 3, tickets.Count);
            // Distinct EntityIds among all the server's tickets show that no ticket was sent twice
            // across the three sends.
            Assert.Equal(tickets.Count, tickets.Select(t => (int)t["EntityId"]).Distinct().Count());
            // Logging in again leaves the shared session on the home page for the next test.
            Driver.LogIn(app);
            app.WaitForElementExact("ViewTicketsButton");
        }

        [Fact]
        public void TheAlarmSendsTheFirstUnsentTicketInTheBackgroundWithANotificationAndABootBroadcastDoesNothing()
        {
            var app = session.App;
            var before = Tickets().Count;
            var notifications = (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);
            SaveUnsentTicket(30886, 19111);
            // Two unsent tickets are saved, but one alarm must send only the first.
            SaveUnsentTicket(30886, 34170);
            session.Phone.Leave();
            try
            {
                Assert.Equal(1, session.Phone.FireAlarms());
                WaitFor(() => Tickets().Count == before + 1);
                WaitFor(() => notifications.ActiveNotifications.Values.Any(n => n.Extras.GetString(Notification.ExtraTitle) == "Ticket Sent"));

                // The boot broadcast reaches only ServiceReceiverWater, and the unchanged count
                // after a second of waiting shows it sent nothing.
                Assert.Equal(new[] { "ServiceReceiverWater" }, session.Phone.Broadcast("android.intent.action.BOOT_COMPLETED").Select(t => t.Name));
                Thread.Sleep(1000);
                Assert.Equal(before + 1, Tickets().Count);

                // The next alarm is fired only after the earlier background sync has finished;
                // that alarm sends the second ticket.
                WaitFor(() => !session.Phone.OnMain(() => Container.Get<IBackgroundLogic>().SyncInProgress));
                session.Phone.FireAlarms();
                WaitFor(() => Tickets().Count == before + 2);
            }
            finally
            {
                session.Phone.Return();
            }
            Driver.LogIn(app);
            app.WaitForElementExact("ViewTicketsButton");
        }

        [Fact]
        public void AServerClockMoreThanFifteenMinutesOffIsShownAfterASend()
        {
            var app = session.App;
            SaveUnsentTicket(30886, 19111);
            // The server clock is set an hour ahead, so the send within the full sync must warn
            // about the device time.
            Server("POST", "stand-in/clock", "{\"OffsetSeconds\":3600}");
            try
            {
                app.TapButton("FullSyncButton");
                app.WaitForElementContaining("does not match the server's time");
                app.TapButton("OK");

                // Within the code's 900 seconds nothing is said.
                SaveUnsentTicket(30886, 19111);
                Server("POST", "stand-in/clock", "{\"OffsetSeconds\":600}");
                app.TapButton("ViewTicketsButton");
                app.TapButton("Send Unsent (1)");
                app.WaitForElementExact("Sent successfully.");
                // Waits only one second, and returns false instead of failing when the warning is
                // absent.
                Assert.False(app.WaitForElementContaining("does not match", maxTimeToWait: TimeSpan.FromSeconds(1), crashIfNotFound: false));
                app.TapButton("OK");
                app.TapButton("Back");
            }
            finally
            {
                // The offset goes back to zero in finally so later tests see no clock warning.
                Server("POST", "stand-in/clock", "{\"OffsetSeconds\":0}");
            }
        }

        /// <summary>Saves a finished, unsent ticket of the logged-in driver as the new ticket flow does.</summary>
        void SaveUnsentTicket(int wellId, int tankId)
        {
            // Runs on the main thread through OnMain and blocks until the returned save task
            // finishes, so the ticket is saved before the test goes on.
            session.Phone.OnMain(() =>
            {
                var user = Container.Get<IPinLoginManager>().User;
                var ticket = new WaterTicketModel
                {
                    CreatorUserId = user.UserServerId.ToString(),
                    CreatorCompanyId = user.CompanyId,
                    PrimaryTruckingCompanyId = user.CompanyId,
                    TicketLookupTimeUtcTicks = DateTime.UtcNow.Ticks,
                    SourceWellId = wellId,
                    SourceTankId = tankId,
                    TruckNumber = "T7",
                    // Hauled to another well of the lease: the home page asks for no delivery ticket.
                    DestinationLocationType = ExpenseTicketLocationType.Reallocate,
                    TicketSaveTimeUtcTicks = DateTime.UtcNow.Ticks,
                };
                ticket.TimeZoneModel.SetFrom(Container.Get<IDateAndTime>().LocalTimeZone);
                var localData = Container.Get<LocalDataWater>();
                localData.AddWaterTicket(ticket);
                return localData.SaveUserCreatedData();
            }).GetAwaiter().GetResult();
        }

        /// <summary>The wells the new ticket flow offers, read from its well list.</summary>
        string[] WellsOffered()
        {
            var app = session.App;
            app.TapButton("WaterTicketButton");
            // With a ticket saved in the last day the app first asks whether this load is split from it.
            if (app.WaitForElementExact("Is this a split load?", maxTimeToWait: TimeSpan.FromSeconds(2), crashIfNotFound: false))
                app.TapButton("No");
            app.TapButton("SelectByWellButton");
            app.WaitForElementExact("StatePicker");
            // The screen text from Settle is kept; each of its lines that holds "[cell" is read as
            // one row of the well list.
            var screen = session.Settle(3);
            // Two Back taps and the wait for ViewTicketsButton return to the home page, so the
            // next call starts from there.
            app.TapButton("Back");
            app.TapButton("Back");
            app.WaitForElementExact("ViewTicketsButton");
            return screen.Split('\n').Where(line => line.Contains("[cell")).ToArray();
        }

        void Sync()
        {
            var label = session.App.GetText("LastSyncLabel");
            // The loop below sees the sync end only through a change in LastSyncLabel, so the
            // pause of over a second keeps a quick sync from writing the same text the label
            // already had.
            Thread.Sleep(1100);
            session.App.TapButton("FullSyncButton");
            WaitFor(() => session.App.GetText("LastSyncLabel") != label);
            session.Settle(2);
        }

        JsonObject State() => State(session);

        /// <summary>
        /// Reads the server's whole state synchronously and parses it as a JSON object; Tickets,
        /// Syncs, Wells and Tanks are the arrays these tests use from it.
        /// </summary>
        internal static JsonObject State(Session session) => JsonNode.Parse(http.GetStringAsync(session.ServerUrl + "stand-in/state").Result).AsObject();

        JsonArray Tickets() => State()["Tickets"].AsArray();

        void Server(string method, string path, string json = null)
        {
            var request = new HttpRequestMessage(new HttpMethod(method), session.ServerUrl + path);
            if (json != null)
                request.Content = new StringContent(json, Encoding.UTF8, "application/json");
            // EnsureSuccessStatusCode throws on any non-success status, so the test fails at the
            // server step.
            http.Send(request).EnsureSuccessStatusCode();
        }

        internal static void WaitFor(Func<bool> condition, int seconds = 20)
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            // Polls every 200 ms until the condition holds or the time is up; with the default 20
            // seconds that is about 100 checks.
            while (!condition() && DateTime.UtcNow < until)
                Thread.Sleep(200);
            // The condition is checked once more after the loop, so one that turns true at the
            // deadline still passes.
            Assert.True(condition(), "timed out");
        }
    }
}
