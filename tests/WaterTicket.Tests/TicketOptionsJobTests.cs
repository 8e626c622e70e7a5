/*
 * Drives the running app through jobs on saved water tickets: viewing, printing, additional
 * freight charges, delivery tickets, arrived-at-shop and analytics reporting. xUnit builds one
 * TicketOptionsApp per test class, and every test shares its logged-in session, so tickets saved
 * by earlier tests stay in the phone's data. Each test writes its tickets straight into
 * LocalDataWater on the UI thread and optionally sends them. It then works the screens through
 * FastApp and checks the result against the host server's state JSON, the printer output file or
 * the AppCenter trackers. Each test must end on the home page, because the next test's constructor
 * only presses back up to ten times to get there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using SelveVia;
using SelveVia.Interfaces;
using SelveVia.Models;
using SelveVia.Printing;
using StandIn.Host;
using WaterTicket.DataAccess;
using WaterTicket.Flows;
using WaterTicket.Remote;
using WaterTicket.Tests.Helpers;
using WaterTicket.UITests.TestObjects;
using Xunit;
using System.IO;
using System.Text.Json.Nodes;
using SelveVia.Managers;
using SelveVia.UITests.Utilities;
using StandIn.Device;
using WaterTicket.Pages;
using Xamarin.Forms;

namespace WaterTicket.Tests
{
    /// <summary>The app started, registered and Trucker1 logged in, for the ticket option jobs.</summary>
    public sealed class TicketOptionsApp : IDisposable
    {
        /// <summary>
        /// Starts the app already registered and logged in. Every test in the class reuses this one
        /// session until Dispose.
        /// </summary>
        public TicketOptionsApp()
        {
            Session = Driver.StartLoggedIn();
        }

        public Session Session { get; }

        /// <summary>Saves a water ticket the way the new ticket flow does (LocalDataWater), and sends
        /// it with the app's own sender when asked.</summary>
        public WaterTicketModel SaveTicket(string truck, bool send, decimal openingInches, decimal closingInches)
        {
            // OnMain runs the lambda on the UI thread and hands back its result. The ticket is
            // built and added there because LocalDataWater belongs to the app's main thread.
            var ticket = Session.Phone.OnMain(() =>
            {
                var user = Container.Get<IPinLoginManager>().User;
                // One timestamp is used for all fields. The lookup time and the TicketStart event
                // sit 30 minutes before the save time and SaveTime event, so the ticket carries a
                // plausible 30-minute haul.
                var now = DateTime.UtcNow;
                var made = new WaterTicketModel
                {
                    CreatorUserId = user.UserServerId.ToString(),
                    CreatorCompanyId = user.CompanyId,
                    PrimaryTruckingCompanyId = user.CompanyId,
                    TicketLookupTimeUtcTicks = now.AddMinutes(-30).Ticks,
                    TicketSaveTimeUtcTicks = now.Ticks,
                    SourceWellId = 30886,
                    SourceTankId = 19111,
                    ExpenseTicketConfigurationId = 101,
                    ProductTypeId = 1,
                    TruckNumber = truck,
                    TrailerNumber = "TR-3",
                    OpeningTankHeightInches = openingInches,
                    ClosingTankHeightInches = closingInches,
                    Comments = "hauled",
                };
                // The ticket's time zone comes from the device's current local zone, not from the
                // well.
                made.TimeZoneModel.SetFrom(Container.Get<IDateAndTime>().LocalTimeZone);
                made.RecordedTimedEvents.Add(new RecordedTimedEvent { EventType = TimedEventType.TicketStart, EventTimeUtc = now.AddMinutes(-30), WhenRecordedUtc = now.AddMinutes(-30) });
                made.RecordedTimedEvents.Add(new RecordedTimedEvent { EventType = TimedEventType.SaveTime, EventTimeUtc = now, WhenRecordedUtc = now });
                // Adding only changes the in-memory list. The following SaveUserCreatedData call
                // persists it, and its task is waited for synchronously.
                Container.Get<LocalDataWater>().AddWaterTicket(made);
                return made;
            });
            Session.Phone.OnMain(() => Container.Get<LocalDataWater>().SaveUserCreatedData()).GetAwaiter().GetResult();
            if (send)
            {
                // Uses the app's own sender, so the ticket gets the same number and sent state as
                // a real send. A failed send stops the test with the sender's message.
                var response = Session.Phone.OnMain(() => Container.Get<TicketSenderWater>().SendTicketAsync(ticket, null, CancellationToken.None)).GetAwaiter().GetResult();
                Assert.True(response.Succeeded, response.Message);
                // Saved again so the sent state written by the sender is persisted too.
                Session.Phone.OnMain(() => Container.Get<LocalDataWater>().SaveUserCreatedData()).GetAwaiter().GetResult();
            }
            return ticket;
        }

        /// <summary>Takes a ticket out of the driver's saved data again.</summary>
        public void Forget(WaterTicketModel ticket)
        {
            // Removes the ticket by reference from the saved list and persists the list. It must
            // be the same object SaveTicket returned.
            Session.Phone.OnMain(() =>
            {
                Container.Get<LocalDataWater>().UserCreatedData.WaterTickets.Remove(ticket);
                return Container.Get<LocalDataWater>().SaveUserCreatedData();
            }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Fetches the host server's recorded state as JSON and blocks on the result. Tests look up
        /// their entries in it by ticket number.
        /// </summary>
        public JsonNode ServerState()
        {
            using (var http = new HttpClient())
                return JsonNode.Parse(http.GetStringAsync(Session.ServerUrl + "stand-in/state").Result);
        }

        /// <summary>Back to the home page with the phone's back key (popups first).</summary>
        public void Home()
        {
            // Presses back at most ten times, settling one second before each press, and stops as
            // soon as the home page is current. Popups are dismissed by the same presses. The
            // final assert fails the test if ten presses were not enough.
            Session.Settle(1);
            for (int i = 0; i < 10 && Session.App.GetCurrentPageType() != "HomePageWater"; i++)
            {
                Session.Settle(1);
                Session.Phone.PressBack();
            }
            Session.Settle(2);
            Assert.Equal("HomePageWater", Session.App.GetCurrentPageType());
        }

        /// <summary>A touch on the first button after a label in its layout, for a control FastApp cannot
        /// name: the printer type picker shows no text and has no AutomationId before a type was
        /// chosen, and the three demurrage switches share the Chain Up switch's AutomationId.</summary>
        public void TapButtonNextTo(string labelText)
        {
            // Works on the top page of the navigation stack. First throws if no label has exactly
            // this text or no button follows it. The cast throws if the label's parent is not a
            // Layout<View>.
            Session.Phone.OnMain(() =>
            {
                var page = Application.Current.MainPage.Navigation.NavigationStack.Last();
                var label = Descendants(page).OfType<Label>().First(l => l.Text == labelText);
                var siblings = ((Layout<View>)label.Parent).Children;
                // Looks at the siblings after the label in order, each sibling before its own
                // descendants, and takes the first Button found. SendClicked raises the click
                // without a screen touch.
                var button = siblings.Skip(siblings.IndexOf(label) + 1).SelectMany(view => Descendants(view).Prepend(view)).OfType<Button>().First();
                ((IButtonController)button).SendClicked();
            });
        }

        /// <summary>
        /// Walks logical children recursively in pre-order: each child comes before its own
        /// descendants.
        /// </summary>
        static IEnumerable<Xamarin.Forms.Element> Descendants(Xamarin.Forms.Element element) =>
            ((Xamarin.Forms.IElementController)element).LogicalChildren.SelectMany(child => Descendants(child).Prepend(child));

        public void Dispose() => Session.Dispose();
    }

    /// <summary>Jobs on tickets saved in the app: view, print, freight charges, arrived at
    /// shop, delivery ticket, metrics. Each test starts and ends on the home page.</summary>
    public class TicketOptionsJobTests : IClassFixture<TicketOptionsApp>
    {
        readonly TicketOptionsApp started;

        /// <summary>
        /// xUnit passes the shared fixture into every test instance. Returning home here gives each
        /// test the same starting page even if the previous one stopped midway.
        /// </summary>
        public TicketOptionsJobTests(TicketOptionsApp started)
        {
            this.started = started;
            started.Home();
        }

        FastApp App => started.Session.App;

        [Fact]
        public void ViewTicketsListsEachTicketWithNumberAndStateAndShowsItsDetails()
        {
            // The two tickets drop 60 and 24 inches. The list expects 125.00 and 50.00 gross bbl,
            // the same volume per inch for both.
            var sent = started.SaveTicket("VT-1", true, 120, 60);
            started.SaveTicket("VT-2", false, 120, 96);
            App.TapButton("ViewTicketsButton");
            App.WaitForElementExact("SendUnsent");

            // Reads the list's view model directly and flattens each cell to "number|image|bottom
            // text". The unsent ticket's expected cell starts with "|" because it has no ticket
            // number yet.
            var cells = started.Session.Phone.OnMain(() => ((TicketListPage)Application.Current.MainPage.Navigation.NavigationStack.Last()).ViewModel
                .AllItems.Select(item => item.SelveViaTicketNumber + "|" + item.ImageName + "|" + item.BottomRightText).ToList());
            Assert.Contains("|icon_unsent.png|50.00 gross bbl", cells);
            Assert.Contains(sent.SelveViaTicketNumber + "|icon_sent.png|125.00 gross bbl", cells);

            App.SelectCellTextContains(sent.SelveViaTicketNumber);
            App.TapButton("View Ticket");
            App.WaitForElementExact("IsSentLabel");
            Assert.Equal("Sent", App.GetText("IsSentLabel"));
            // Each entry reads as "(id) (label) (value)". The ticket number's label part is empty.
            var values = App.GetSkiaViewAutomationInfo();
            Assert.Contains("(SelveViaTicketNumber) () (" + sent.SelveViaTicketNumber + ")", values);
            Assert.Contains("(Truck #) (Truck #) (VT-1)", values);
            Assert.Contains("(Lease/Pad Name) (Lease/Pad Name) (WellForWaterTickets)", values);
            Assert.Contains("(Volume Removed) (Volume Removed) (125.00)", values);
            started.Home();
        }

        [Fact]
        public void PrintingATicketSendsItsReceiptToThePairedBluetoothPrinter()
        {
            // The ticket is sent first so it has a number to pick from the list.
            var ticket = started.SaveTicket("PR-1", true, 120, 60);
            OpenOptions(ticket.SelveViaTicketNumber);
            App.TapButton("Print Ticket");
            App.WaitForElementExact("Print_Button");
            // Harmless mistake: print before choosing the printer's device type.
            App.TapButton("Print_Button");
            App.WaitForElementExact("Select a printer type.");
            App.TapButton("OK");
            // The device type picker has no text or AutomationId yet, so it is reached through its
            // label.
            started.TapButtonNextTo("Select Device Type");
            App.SelectCellTextContains("Zebra");
            App.TapButton("Print_Button");
            App.WaitForElementExact("Printing succeeded.");
            App.TapButton("OK");

            // Line endings are normalised to "\n" so the multi-line expectations below match on
            // any host. The first and last assertions check the command lines that frame the
            // printed output.
            var printed = File.ReadAllText(HostDevice.PrinterOutputPath).Replace("\r\n", "\n");
            Assert.StartsWith("! 0 200 200", printed);
            Assert.Contains("SelveVia Ticket #... " + ticket.SelveViaTicketNumber, printed);
            Assert.Contains("Truck #... PR-1", printed);
            Assert.Contains("Lease/Pad Name...\nWellForWaterTickets", printed);
            // The volume removed goes through the source tank's tank type, as on the ticket's view.
            Assert.Contains("Volume Removed... 125.00", printed);
            Assert.EndsWith("PRINT\n", printed);
            // Each short line of the receipt the app builds for the ticket is on the paper.
            var items = started.Session.Phone.OnMain(() => WaterTicketReceiptPrintBuilder.GetWaterTicketPrintItems(ticket, new List<WaterTicketModel> { ticket }, new List<WaterDeliveryTicket>()));
            // Only items with both a label and a detail, fewer than 25 characters together and not
            // NewLine formatting are compared. Requiring more than five means at least six lines
            // are really checked.
            var lines = items.Where(item => !string.IsNullOrEmpty(item.Label) && !string.IsNullOrEmpty(item.Detail) && (item.Label + item.Detail).Length < 25 && item.Formatting.ToString() != "NewLine").ToList();
            Assert.True(lines.Count > 5);
            Assert.All(lines, item => Assert.Contains(item.Label + "... " + item.Detail, printed));
            started.Home();

            // No printer paired: only the phone's print service is offered, and nothing reaches the
            // Bluetooth printer.
            var paired = HostDevice.PairedPrinterName;
            HostDevice.PairedPrinterName = null;
            try
            {
                OpenOptions(ticket.SelveViaTicketNumber);
                App.TapButton("Print Ticket");
                App.WaitForElementExact("Android Print Service");
                // With crashIfNotFound false the wait returns a bool instead of failing, after at
                // most one second.
                Assert.False(App.WaitForElementContaining("Printer (host)", maxTimeToWait: TimeSpan.FromSeconds(1), crashIfNotFound: false));
                App.TapButton("Print_Button");
                App.WaitForElementExact("Printing succeeded.");
                App.TapButton("OK");
                // The printer file still equals the first print, which shows this print went
                // through the phone's service and not the Bluetooth printer.
                Assert.Equal(printed, File.ReadAllText(HostDevice.PrinterOutputPath).Replace("\r\n", "\n"));
            }
            finally
            {
                HostDevice.PairedPrinterName = paired;
            }
            started.Home();
        }

        [Fact]
        public void AdditionalFreightChargesAreConfirmedWithThePinAndStoredByTheServer()
        {
            // Chain Up and H2S are tapped by their AutomationIds. Loading demurrage shares the
            // Chain Up switch's id, so it is reached through its label.
            var ticket = started.SaveTicket("FC-1", true, 120, 60);
            OpenOptions(ticket.SelveViaTicketNumber);
            App.TapButton("Add Additional Freight Charges");
            App.WaitForElementExact("Next_Button");
            // Harmless mistake: Next with no charge chosen.
            App.TapButton("Next_Button");
            App.WaitForElementExact("Select at least one charge.");
            App.TapButton("OK");
            App.TapCustomUi("ChainUpSwitch");
            App.TapCustomUi("H2SSwitch");
            started.TapButtonNextTo("Loading");
            App.EnterText("HoursEntry", "2");
            App.EnterText("CommentEditor", "waited for the pumper");
            App.TapButton("Next_Button");
            // 1111 is the logged-in driver's PIN; the arrived-at-shop job shows that 2222 is
            // rejected.
            App.EnterText("EnteredPin_Entry", "1111");
            App.TapButton("Accept_Button");
            App.WaitForElementExact("The charges were saved and sent.");

            // Single fails if the server holds zero or several charges for this ticket number.
            // Split and en-route demurrage stay false because their switches were not touched.
            var charge = started.ServerState()["FreightCharges"].AsArray().Single(c => (string)c["TicketNumber"] == ticket.SelveViaTicketNumber);
            Assert.Equal("additionalFreightCharges", (string)charge["Kind"]);
            Assert.True((bool)charge["Body"]["ChainUp"]);
            Assert.True((bool)charge["Body"]["H2S"]);
            Assert.False((bool)charge["Body"]["Split"]);
            Assert.True((bool)charge["Body"]["HasLoadingDemurrage"]);
            Assert.Equal(2m, (decimal)charge["Body"]["LoadingDemurrageHours"]);
            Assert.Equal("waited for the pumper", (string)charge["Body"]["LoadingDemurrageComments"]);
            Assert.False((bool)charge["Body"]["HasEnRouteDemurrage"]);
            // Leaves the confirmation page before returning home.
            App.TapButton("Next_Button");
            started.Home();
        }

        [Fact]
        public void ADeliveryTicketIsAddedFromTheTicketOptionsAndFromTheReminder()
        {
            var ticket = started.SaveTicket("DT-1", true, 120, 60);
            OpenOptions(ticket.SelveViaTicketNumber);
            App.TapButton("Add Delivery Ticket");
            // The delivered volume and the Sales/Load seals go in on the heights and seals page; a
            // seal comes back as a field that opens the page again.
            App.TapCustomUi("DeliveryTruckVolume");
            // The delivered volume goes in on the heights and seals page. The Sales display takes
            // the off and on seals.
            App.EnterText(FieldNamesAndIds.VolumeEntry, "118");
            App.TapCustomUi("SalesDisplay", true);
            App.EnterText(FieldNamesAndIds.SealOff, "8101");
            App.EnterText(FieldNamesAndIds.SealOffOn, "8102");
            App.TapButton("Next_Button");
            // The on seal shows as "On: 8102" once back on the previous page.
            App.WaitForElementExact("On: 8102");
            App.TapButton("Next_Button");
            // Opening the destination's Sales/Load field must bring the volume entry page back.
            App.TapCustomUi("DestinationSales/LoadOpen");
            App.WaitForElementExact(FieldNamesAndIds.VolumeEntry);
            App.TapButton("Next_Button");
            AddDeliveryTicket("left at the pit");
            var delivered = started.ServerState()["DeliveryTickets"].AsArray().Single(d => (string)d["OwningTicketNumber"] == ticket.SelveViaTicketNumber);
            Assert.Equal("left at the pit", (string)delivered["Body"]["Comments"]);
            Assert.Equal(118m, (decimal)delivered["Body"]["TruckMeterVolume"]);
            // The seals are sorted before comparing because the test does not rely on the order
            // the server stores them in.
            Assert.Equal(new[] { "8101", "8102" }, delivered["Body"]["Seals"].AsArray().Select(s => (string)s["SealValue"]).OrderBy(v => v));
            started.Home();

            // The reminder: the newest ticket (unsent) has no delivery ticket yet; both go out.
            var unsent = started.SaveTicket("DT-2", false, 120, 72);
            App.TapButton("WaterTicketButton");
            App.WaitForElementContaining("Ticket #: ");
            // The button text comes from the app's string table, so it matches whatever text the
            // app shows.
            App.TapButton(Strings.Get("T_DeliveryTicketReminder_AddDelivery_ButtonText"));
            AddDeliveryTicket("second pit");
            var state = started.ServerState();
            // The ticket number is only set once the ticket has been sent, so a non-null number
            // shows the reminder sent the ticket too.
            Assert.NotNull(unsent.SelveViaTicketNumber);
            Assert.Contains(state["Tickets"].AsArray(), t => (string)t["TicketNumber"] == unsent.SelveViaTicketNumber);
            Assert.Contains(state["DeliveryTickets"].AsArray(), d => (string)d["OwningTicketNumber"] == unsent.SelveViaTicketNumber
                && (string)d["Body"]["Comments"] == "second pit");
            started.Home();
        }

        [Fact]
        public void ArrivedAtShopIsSentOnceForTheNewestTicket()
        {
            // A sent ticket: the event alone goes to arrived-at-shop.
            var sent = started.SaveTicket("AS-1", true, 120, 60);
            // The home page has to show the just-saved ticket before the arrived-at-shop button
            // can act on it.
            RefreshHome();
            ArriveAtShop(wrongPinFirst: true);
            App.WaitForElementExact("Arrived at shop time successfully submitted.");
            // Single fails unless exactly one arrival was recorded for this ticket, which covers
            // "sent once".
            var arrival = started.ServerState()["ShopArrivals"].AsArray().Single(e => (string)e["TicketNumber"] == sent.SelveViaTicketNumber);
            Assert.Equal((int)TimedEventType.ArrivedAtShop, (int)arrival["Body"]["RecordedTimedEvent"]["EventType"]);
            App.TapButton("Continue_Button");
            started.Home();
            // The newest ticket has its arrival now, so the button is gone.
            RefreshHome();
            // A one-second check that returns false while the button is absent.
            Assert.False(App.WaitForElementExact("ArrivedAtShopButton", maxTimeToWait: TimeSpan.FromSeconds(1), crashIfNotFound: false));

            // An unsent ticket: it goes out with the event inside.
            var unsent = started.SaveTicket("AS-2", false, 120, 72);
            RefreshHome();
            ArriveAtShop(wrongPinFirst: false);
            App.WaitForElementExact("Unsent Ticket and Arrived At Shop successfully sent.");
            App.TapButton("OK");
            App.TapButton("Continue_Button");
            // The unsent ticket reaches the server with the arrival inside its RecordedTimedEvents
            // rather than as a separate shop arrival.
            var ticket = started.ServerState()["Tickets"].AsArray().Single(t => (string)t["TicketNumber"] == unsent.SelveViaTicketNumber);
            Assert.Contains(ticket["Body"]["RecordedTimedEvents"].AsArray(), e => (int)e["EventType"] == (int)TimedEventType.ArrivedAtShop);
            started.Home();
        }

        [Fact]
        public void WhatTheAppReportsReachesAppCenter()
        {
            // Both analytics and crash reporting must have been started by the app.
            Assert.Contains(typeof(Microsoft.AppCenter.Analytics.Analytics), Microsoft.AppCenter.AppCenter.StartedServices);
            Assert.Contains(typeof(Microsoft.AppCenter.Crashes.Crashes), Microsoft.AppCenter.AppCenter.StartedServices);
            // Only events tracked after this count are checked, because earlier tests also produce
            // events.
            var eventsBefore = Microsoft.AppCenter.Analytics.Analytics.TrackedEvents.Count;
            App.TapButton("ViewTicketsButton");
            App.WaitForElementExact("SendUnsent");
            var events = Microsoft.AppCenter.Analytics.Analytics.TrackedEvents.Skip(eventsBefore).ToList();
            Assert.Contains(events, e => e.Name == "ViewTicketsFlowWater" && e.Properties["method"] == "StartFlow"
                && e.Properties["user"].Contains("Trucker1 Msit1"));
            started.Home();

            // An unsent ticket of a well the phone no longer knows makes sending throw; the ticket
            // list reports the error.
            var orphan = started.SaveTicket("MR-1", false, 120, 60);
            // This changes the same object that the saved data holds, on the UI thread, so the
            // next send sees a well the phone does not know.
            started.Session.Phone.OnMain(() => orphan.SourceWellId = 99999);
            var errorsBefore = Microsoft.AppCenter.Crashes.Crashes.TrackedErrors.Count;
            try
            {
                App.TapButton("ViewTicketsButton");
                App.TapButton("SendUnsent");
                App.WaitForElementExact("Sending failed.");
                App.TapButton("OK");
                // Other errors of the app (an earlier phone's background work) may come in meanwhile.
                Assert.Contains(Microsoft.AppCenter.Crashes.Crashes.TrackedErrors.Skip(errorsBefore), error => error.Properties != null
                    && error.Properties.TryGetValue("TicketListPage", out var where) && where == "HandleSendButtonClicked"
                    && error.Properties["Severity"] == "Warning");
            }
            finally
            {
                // Removed even when the asserts fail, so later sends do not fail on this ticket.
                started.Forget(orphan);
            }
            started.Home();
        }

        /// <summary>
        /// Steps through the two Next pages and the confirmation popup. When asked, it first enters
        /// a wrong PIN and dismisses the error before entering the right one.
        /// </summary>
        void ArriveAtShop(bool wrongPinFirst)
        {
            App.TapButton("ArrivedAtShopButton");
            App.WaitForElementExact("Next_Button");
            App.TapButton("Next_Button");
            App.WaitForElementContaining("Arrived At Shop");
            App.TapButton("Next_Button");
            App.WaitForElementContaining("Add Arrived At Shop time");
            App.TapButton("OK");
            if (wrongPinFirst)
            {
                // Harmless mistake: a wrong PIN.
                App.EnterText("EnteredPin_Entry", "2222");
                App.TapButton("Accept_Button");
                App.WaitForElementExact("Incorrect PIN.");
                App.TapButton("OK");
            }
            App.EnterText("EnteredPin_Entry", "1111");
            App.TapButton("Accept_Button");
        }

        /// <summary>The home page shows what is saved when it appears again (it skips its refresh when
        /// it appeared less than two seconds before).</summary>
        void RefreshHome()
        {
            // The wait on the ticket list exceeds the home page's two-second window, so the page
            // refreshes when Back brings it up again.
            App.TapButton("ViewTicketsButton");
            App.WaitForElementExact("SendUnsent");
            Thread.Sleep(2500);
            App.TapButton("Back_Button");
            App.WaitForElementExact("ViewTicketsButton");
        }

        /// <summary>
        /// Agrees, enters the comment, accepts with the PIN and closes the result page.
        /// </summary>
        void AddDeliveryTicket(string comment)
        {
            App.WaitForElementExact("IAgreeButton");
            App.TapButton("IAgreeButton");
            App.TapCustomUi("DeliveryTicket Comment");
            App.EnterText("Comment_TextBox", comment);
            App.TapButton("Next_Button");
            // The disagree page may or may not show, so the wait does not fail. Next is pressed
            // either way.
            App.WaitForElementExact("IDisagreeButton", crashIfNotFound: false);
            App.TapButton("Next_Button");
            App.EnterText("EnteredPin_Entry", "1111");
            App.TapButton("Accept_Button");
            App.WaitForElementExact("ViewTicketButton");
            // Waits five seconds before closing, giving the sending time to finish before the
            // tests read the server state.
            started.Session.Settle(5);
            App.TapButton("OK_Button");
        }

        /// <summary>
        /// Opens the ticket list, selects the row containing the number and waits for the options
        /// to appear.
        /// </summary>
        void OpenOptions(string ticketNumber)
        {
            App.TapButton("ViewTicketsButton");
            App.SelectCellTextContains(ticketNumber);
            App.WaitForElementExact("Ticket Options");
        }
    }
}
