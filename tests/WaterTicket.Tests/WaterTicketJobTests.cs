using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using SelveVia.UITests.Utilities;
using SelveVia.Interfaces;
using SelveVia.Models;
using SelveVia.ViewModels;
using SelveVia.ViewModels.DocumentSubmission;
using StandIn.Device;
using StandIn.Host;
using WaterTicket.Tests.Helpers;
using WaterTicket.UITests.Navigation;
using WaterTicket.UITests.TestObjects;
using Xamarin.Forms;
using Xunit;

namespace WaterTicket.Tests
{
    /// <summary>Trucker1 logged in on a clean phone standing beside well 30886.</summary>
    public sealed class WaterTicketJobApp : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so these keep the host's position
        /// from before it is overwritten below, and Dispose puts it back.
        /// </summary>
        readonly double? latitude = HostDevice.Latitude, longitude = HostDevice.Longitude;

        public WaterTicketJobApp()
        {
            // These coordinates are what makes the nearby-well search list well 30886 at "0.0 mi",
            // which ChooseNearbyWellAfterStart asserts.
            HostDevice.Latitude = 35.8600;
            HostDevice.Longitude = -97.9310;
            // The position is set before the session starts, so the app sees it from its first
            // screen; the fixture owns the session and disposes it.
            Session = Driver.StartLoggedIn();
        }

        public Session Session { get; }

        /// <summary>
        /// Disposes the session first, then resets every host device value the tests set: position,
        /// the network (switched off in the sending-failure test), the next scanned barcode and the
        /// camera's picture path.
        /// </summary>
        public void Dispose()
        {
            Session.Dispose();
            HostDevice.Latitude = latitude;
            HostDevice.Longitude = longitude;
            HostDevice.NetworkAvailable = true;
            HostDevice.NextBarcode = null;
            HostDevice.CameraPicturePath = null;
        }
    }

    /// <summary>The steps of a new water ticket through the app's screens, and what the server and app hold.</summary>
    public abstract class WaterTicketJob
    {
        /// <summary>
        /// Both come from the fixture, so every step helper and test in one class drives the same
        /// running app.
        /// </summary>
        protected readonly Session session;
        protected readonly FastApp app;

        protected WaterTicketJob(WaterTicketJobApp started)
        {
            session = started.Session;
            app = session.App;
        }

        /// <summary>A small picture for the phone's camera.</summary>
        static string Picture()
        {
            // The same temp path is written on each call and overwritten, so only one picture file
            // ever exists at a time.
            var path = Path.Combine(Path.GetTempPath(), "waterticket-photo.png");
            using (var bitmap = new SkiaSharp.SKBitmap(64, 48))
            using (var canvas = new SkiaSharp.SKCanvas(bitmap))
            {
                // A 64 by 48 bitmap filled with one color, encoded as PNG; its content only has to
                // be a readable image.
                canvas.Clear(SkiaSharp.SKColors.SteelBlue);
                using (var data = bitmap.Encode(SkiaSharp.SKEncodedImageFormat.Png, 100))
                    File.WriteAllBytes(path, data.ToArray());
            }
            return path;
        }

        protected JObject ServerState()
        {
            using (var http = new HttpClient())
            {
                return JObject.Parse(http.GetStringAsync(session.ServerUrl + "stand-in/state").Result);
            }
        }

        /// <summary>The document statuses the submission page shows, top to bottom.</summary>
        protected DocumentSubmissionStatus[] SubmissionStatuses() => session.Phone.OnMain(() =>
            ((MultipleDocumentSubmissionViewModel)Application.Current.MainPage.Navigation.NavigationStack.Last().BindingContext)
            .Documents.Select(document => document.Status).ToArray());

        /// <summary>
        /// Like SubmissionStatuses, this casts the top page's BindingContext, so it throws
        /// InvalidCastException unless the submission page is on top, and First throws if the page
        /// lists no documents.
        /// </summary>
        protected DocumentSubmissionViewModel FirstDocument() => session.Phone.OnMain(() =>
            ((MultipleDocumentSubmissionViewModel)Application.Current.MainPage.Navigation.NavigationStack.Last().BindingContext).Documents.First());

        /// <summary>
        /// Reads the tickets the app has stored through its own IFinder; ToArray runs inside OnMain
        /// so the query finishes on the main thread.
        /// </summary>
        protected WaterTicketModel[] AppTickets() => session.Phone.OnMain(() => SelveVia.Container.Get<IFinder>().GetAllWaterTickets().ToArray());

        /// <summary>Waits until the submission page has sent everything it could and shows OK.</summary>
        protected DocumentSubmissionStatus[] WaitForSending()
        {
            // The OK button appears only once sending has ended, so the statuses are read after
            // that; 30 seconds allows for the network round trips.
            app.WaitForElementExact("OK_Button", maxTimeToWait: TimeSpan.FromSeconds(30));
            return SubmissionStatuses();
        }

        protected void ChooseNearbyWell(string well, string tank)
        {
            // For callers on the home page; ChooseNearbyWellAfterStart is for flows where the
            // Water Ticket has already been started, such as a split load.
            new HomePageFlowAutomation { App = app }.StartWaterTicketFromHomePage();
            ChooseNearbyWellAfterStart(well, tank);
        }

        protected void ChooseNearbyWellAfterStart(string well, string tank)
        {
            app.TapCustomUi("FindNearbyWellsRadio", true);
            // The phone stands at well 30886.
            Assert.True(app.WaitForElementContaining("0.0 mi", true));
            // A tank's cell reads "tank (well)", so the tank is picked by that combined label
            // after its well.
            app.SelectCellTextContains(well);
            app.SelectCellTextContains(tank + " (" + well + ")");
            // Waits for the lease page so the map assertion below does not run against the tank
            // list.
            app.WaitForElementExact("Lease/Pad Name");
            // The lease page with its map.
            Assert.True(app.WaitForElementExact("Satellite"));
            app.TapButton("Next_Button");
        }

        /// <summary>Heights (opening 10 ft, closing 2 ft) and seals, the reopen seal scanned.</summary>
        protected void GaugeAndSeal(bool withMistakes = false)
        {
            app.TapCustomUi("Open Volumes", true);
            // Heights are in inches: 120 is the 10 ft opening height, and the next value, 6,
            // becomes OpeningColorCutHeightInches on the server.
            app.SetHeight("HeightSelector", 120);
            app.TapButton("Next_Button");
            app.SetHeight("HeightSelector", 6);
            app.TapButton("Next_Button");
            app.TapCustomUi("Close Volumes", true);
            if (withMistakes)
            {
                // A closing height equal to the opening one is refused.
                app.SetHeight("HeightSelector", 120);
                app.TapButton("Next_Button");
                Assert.True(app.WaitForElementExact("Closing height cannot equal opening height."));
                app.TapButton("OK");
            }
            // 24 inches is the 2 ft closing height, and the 3 that follows becomes
            // ClosingColorCutHeightInches.
            app.SetHeight("HeightSelector", 24);
            app.TapButton("Next_Button");
            app.SetHeight("HeightSelector", 3);
            app.TapButton("Next_Button");
            // 96 inches of a 16 ft, 400 bbl tank.
            Assert.True(app.WaitForElementExact("200.00"));
            app.TapCustomUi("ProductionDisplay", true);
            if (withMistakes)
            {
                // So is a seal number with a dash.
                app.EnterText(FieldNamesAndIds.SealOff, "S-100");
                app.TapButton("Next_Button");
                Assert.True(app.WaitForElementExact("Off Seal can contain only letters and numbers."));
                app.TapButton("OK");
            }
            // Off and off-on seals for the production display; with mistakes entered first, this
            // value replaces the refused "S-100".
            app.EnterText(FieldNamesAndIds.SealOff, "S100");
            app.EnterText(FieldNamesAndIds.SealOffOn, "S101");
            // The barcode has to be set before the scan button is tapped, so the app's scanner
            // reads S102 into the reopen seal.
            HostDevice.NextBarcode = "S102";
            app.TapButton("Reopen Seal_ScanButton");
            app.TapButton("Next_Button");
            // A second pair of seals on the sales display; the server must then hold all five
            // seals, S100 to S201.
            app.TapCustomUi("SalesDisplay", true);
            app.EnterText(FieldNamesAndIds.SealOff, "S200");
            app.EnterText(FieldNamesAndIds.SealOffOn, "S201");
            app.TapButton("Next_Button");
            app.TapButton("Next_Button");
        }

        protected void SetStartAndEndTimes()
        {
            // Local time with seconds dropped. At 14:07:42 the start is 13:37 and the end 14:07,
            // so the server gets TotalHaulMinutes 30.
            var now = DateTime.Now.TimeOfDay;
            app.TapButton("StartTimeButton");
            app.SetTimePicker("StartTimePicker", new TimeSpan(now.Hours, now.Minutes, 0) - TimeSpan.FromMinutes(30));
            app.TapButton("EndTimeButton");
            app.SetTimePicker("EndTimePicker", new TimeSpan(now.Hours, now.Minutes, 0));
            app.TapButton("Next_Button");
        }

        /// <summary>The review, a photo from the phone's camera, the PIN.</summary>
        protected void ReviewPhotographAndSign()
        {
            app.WaitForElementExact("Ticket Images");
            // The camera path is set before the unlabeled button is tapped, so the phone's camera
            // returns the file Picture just wrote.
            HostDevice.CameraPicturePath = Picture();
            app.TapButton("");
            // Waits for "X" before tapping Next, so the page has reacted to the camera tap first.
            app.WaitForElementExact("X");
            app.TapButton("Next_Button");
            // Every signing step in these tests uses the PIN 1111.
            app.EnterText("EnteredPin_Entry", "1111");
            app.TapButton("Accept_Button");
        }

        /// <summary>Within 72 hours of a ticket the home page asks for its delivery ticket; with it given, the
        /// next Water Ticket asks whether the load is a split.</summary>
        protected void AddDeliveryTicketThenAskForANewTicket()
        {
            // Called right after a ticket was sent, so the home page asks for that ticket's
            // delivery ticket first.
            app.TapButton("WaterTicketButton");
            app.TapButton("Add Delivery");
            app.TapButton("IAgreeButton");
            app.TapButton("Next_Button");
            app.EnterText("EnteredPin_Entry", "1111");
            app.TapButton("Accept_Button");
            // Waits up to 30 seconds for the delivery ticket to be sent before closing its
            // submission page.
            app.WaitForElementExact("OK_Button", maxTimeToWait: TimeSpan.FromSeconds(30));
            app.TapButton("OK_Button");
            app.TapButton("WaterTicketButton");
            // The split question is left open; callers answer No for a separate ticket or Yes for
            // a split load.
            app.WaitForElementExact("Is this a split load?");
        }

        /// <summary>A ticket at well 30886 on the all-mandatory configuration, every step entered, up to the submission page.</summary>
        protected void TicketAtWellForWaterTickets(bool withMistakes = false)
        {
            ChooseNearbyWell("WellForWaterTickets", "TankForWaterTicket");
            // This configuration shows up on the server as ExpenseTicketConfigurationId 102.
            app.SelectCellTextContains("AllMandatMsip");
            app.WaitForElementExact("AFE/LOE Number");
            app.TapButton("Next_Button");
            // Production Water is stored as ProductType 1.
            app.SelectCellTextContains("Production Water");
            app.TapButton("TruckNumberPicker");
            app.SelectCellTextContains("WT-101");
            app.EnterText("Trailer # TextBox", "TR9");
            app.TapButton("Next_Button");
            app.TapButton("Yes");

            // Mistakes, when asked for, are only made in the gauge and seal pages.
            GaugeAndSeal(withMistakes);

            // The predefined destination reaches the server as facility number 1000046.
            app.TapCustomUi("PreDefinedDestinationRadio", true);
            app.TapButton("PreDefinedDestinationPicker");
            app.SelectCellTextContains("MSIWT1 Disposal Well");
            app.TapButton("Next_Button");
            app.EnterText("Comment_TextBox", "Hauled after the rain");
            app.TapButton("Next_Button");
            app.TapButton("Yes");
            // On this page Comment_TextBox holds the witness's comment, sent as WitnessComments,
            // unlike the ticket comment entered earlier.
            app.EnterText("Comment_TextBox", "Pumper Joe");
            app.EnterText("WitnessEmail", "joe@producer.example");
            app.TapButton("Next_Button");
            app.TapButton("Yes");
            // The paper ticket number, stored as PaperTicketNumber.
            app.EnterText("Barcode_Entry", "P4711");
            app.TapButton("Next_Button");
            SetStartAndEndTimes();
            ReviewPhotographAndSign();
        }
    }

    public class WaterTicketJobTests : WaterTicketJob, IClassFixture<WaterTicketJobApp>
    {
        public WaterTicketJobTests(WaterTicketJobApp started) : base(started)
        {
        }

        [Fact]
        public void NewWaterTicketFromTheNearbyWellGoesToTheServer()
        {
            // With mistakes, so the refused closing height and seal are checked on the way
            // through.
            TicketAtWellForWaterTickets(true);
            // The submission page lists two documents for this ticket, and both must have been
            // sent.
            Assert.Equal(new[] { DocumentSubmissionStatus.Succeeded, DocumentSubmissionStatus.Succeeded }, WaitForSending());
            // Single also proves the refused entries did not produce a second ticket.
            var stored = (JObject)ServerState()["Tickets"].Single();
            var body = stored["Body"];
            Assert.Equal(30886, (int)body["Well"]);
            Assert.Equal(19111, (int)body["SourceTankId"]);
            Assert.Equal(102, (int)body["ExpenseTicketConfigurationId"]);
            Assert.Equal(1, (int)body["ProductType"]);
            Assert.Equal("WT-101", (string)body["TruckNumber"]);
            Assert.Equal("TR9", (string)body["TrailerNumber"]);
            Assert.Equal("AfeLoe", (string)body["AfeLoe"]);
            // Heights arrive in inches as entered, not as feet.
            Assert.Equal(120m, (decimal)body["OpeningTankHeightInches"]);
            Assert.Equal(24m, (decimal)body["ClosingTankHeightInches"]);
            // Recomputes the page's 200.00 from the stored heights: (120 - 24) = 96 inches, times
            // 400 bbl, divided by 16 ft x 12 = 192 inches, gives 200.
            Assert.Equal(200m, ((decimal)body["OpeningTankHeightInches"] - (decimal)body["ClosingTankHeightInches"]) * 400 / (16 * 12));
            Assert.Equal(6m, (decimal)body["OpeningColorCutHeightInches"]);
            Assert.Equal(3m, (decimal)body["ClosingColorCutHeightInches"]);
            // The scanned S102 must be among the five seals; values are sorted because the order
            // the server keeps them in is not relied on.
            Assert.Equal(new[] { "S100", "S101", "S102", "S200", "S201" }, body["Seals"].Select(seal => (string)seal["SealValue"]).OrderBy(v => v));
            Assert.Equal("1000046", (string)body["DestinationPredefinedFacilityNumber"]);
            Assert.Equal("Hauled after the rain", (string)body["Comments"]);
            Assert.Equal("Pumper Joe", (string)body["WitnessComments"]);
            Assert.Equal("joe@producer.example", (string)body["SendToWitnessEmail"]);
            Assert.Equal("P4711", (string)body["PaperTicketNumber"]);
            // The 30 minutes between the times SetStartAndEndTimes picked.
            Assert.Equal(30, (int)body["TotalHaulMinutes"]);
            var number = (string)stored["TicketNumber"];
            // The one stored image carries the ticket's number, which links the photo to this
            // ticket.
            Assert.Equal(number, (string)ServerState()["Images"].Single()["TicketNumber"]);

            // The app keeps the ticket as sent, with the server's number, and its 200 barrels.
            var kept = AppTickets().Single();
            Assert.True(kept.IsSent);
            Assert.Equal(number, kept.SelveViaTicketNumber);

            // A delivery comment on the sent ticket, from the submission page; an empty one is refused.
            app.TapButton("AddDeliveryCommentButton");
            app.WaitForElementExact("CommentEditor");
            // Next with an empty editor must bring up the required-comment message.
            app.TapButton("Next_Button");
            app.WaitForElementExact("A comment is required.");
            app.TapButton("OK");
            app.EnterText("CommentEditor", "valve dripping at the pit");
            app.TapButton("Next_Button");
            app.EnterText("EnteredPin_Entry", "1111");
            app.TapButton("Accept_Button");
            app.WaitForElementExact("The delivery comment was sent.");
            Assert.Equal("valve dripping at the pit", (string)ServerState()["Comments"].Single()["Body"]["Comment"]);
            app.TapButton("Next_Button");
            app.TapButton("OK_Button");
            // Closes the pages until the home page's Water Ticket button shows again.
            app.WaitForElementExact("WaterTicketButton");
        }
        }

    public class TwoWaterTicketsInARowTests : WaterTicketJob, IClassFixture<WaterTicketJobApp>
    {
        public TwoWaterTicketsInARowTests(WaterTicketJobApp started) : base(started)
        {
        }

        [Fact]
        public void TheSecondTicketFromAnotherWellIsStoredBesideTheFirst()
        {
            // The first ticket is entered without mistakes; OK closes its submission page so the
            // home page can ask for its delivery ticket.
            TicketAtWellForWaterTickets();
            WaitForSending();
            app.TapButton("OK_Button");

            AddDeliveryTicketThenAskForANewTicket();
            // No: the second ticket is not a split load.
            app.TapButton("No");

            // A well chosen first and left with Back gives way to the well of the tank scanned next.
            app.TapCustomUi("FindNearbyWellsRadio", true);
            app.SelectCellTextContains("WellForWaterTickets");
            // Choosing the well lists its tanks, which shows the well really was taken before Back
            // leaves it.
            Assert.True(app.WaitForElementContaining("TankForWaterTicket2 (WellForWaterTickets)", true));
            app.TapButton("Back");

            // The second: the tank of well 30890 scanned beside it, condensate with its grind-out, rejected with a broken seal and a volume.
            HostDevice.Latitude = 35.8502;
            HostDevice.Longitude = -97.9201;
            app.TapCustomUi("ScanBarcodeRadio", true);
            // The scanned code leads straight to a tank, WaterWell2Tank1, stored as SourceTankId
            // 34171.
            HostDevice.NextBarcode = "2473200005";
            app.TapButton("ScanBarcodeButton");
            app.WaitForElementExact("WaterWell2Tank1");
            app.TapButton("Next_Button");
            // This configuration is stored as ExpenseTicketConfigurationId 101.
            app.SelectCellTextContains("AllAvailNoMandaMsip");
            app.TapButton("Next_Button");
            // Condensate is stored as ProductType 3; the hazmat cell must show its UN number and
            // class.
            app.SelectCellTextContains("Oil Condensate");
            Assert.True(app.SelectHazmatCellTextContains("UN1203 (Condensate) Gasoline", "3,PG III"));
            app.TapButton("Next_Button");
            // Gravity and temperature end up under the body's ValidTank.
            app.EnterText("OBSGravity_Entry", "40.5");
            app.EnterText("ObsTemp_Entry", "70");
            app.TapButton("Next_Button");
            app.TapButton("No");
            app.TapButton("Yes");
            app.WaitForElementExact("Has the tank seal been broken?");
            app.TapButton("Yes");
            // A volume is entered in place of heights, so the server gets TruckMeterVolume 150.5
            // and no opening height.
            app.TapButton(FieldNamesAndIds.EnterVolume);
            app.EnterText(FieldNamesAndIds.VolumeEntry, "150.5");
            app.TapCustomUi("DrainDisplay", true);
            app.EnterText(FieldNamesAndIds.SealOff, "D300");
            app.EnterText(FieldNamesAndIds.SealOffOn, "D301");
            app.TapButton("Next_Button");
            app.TapButton("Next_Button");
            // A rejected load needs a comment.
            app.TapButton("Next_Button");
            // Next with an empty comment on this rejected load must bring up the required-comment
            // message.
            Assert.True(app.WaitForElementExact("A comment is required."));
            app.TapButton("OK");
            app.EnterText("Comment_TextBox", "Oil on top");
            app.TapButton("Next_Button");
            app.TapButton("No");
            app.TapButton("No");
            // Hours and minutes in place of start and end times: 1 h 15 min becomes
            // TotalHaulMinutes 75.
            app.TapButton(FieldNamesAndIds.HoursandMinutes);
            app.EnterText("HourEntry", "1");
            app.EnterText("MinuteEntry", "15");
            app.TapButton("Next_Button");
            app.WaitForElementExact("Ticket Images");
            // No photo, so only the ticket itself is listed on the submission page.
            app.TapButton("Next_Button");
            app.EnterText("EnteredPin_Entry", "1111");
            app.TapButton("Accept_Button");
            Assert.Equal(new[] { DocumentSubmissionStatus.Succeeded }, WaitForSending());

            var tickets = ServerState()["Tickets"];
            Assert.Equal(2, tickets.Count());
            // Each ticket carries its own ClientReferenceId, so the second was not taken for a
            // resend of the first.
            Assert.Equal(2, tickets.Select(ticket => (string)ticket["Body"]["ClientReferenceId"]).Distinct().Count());
            // The delivery ticket added between the two tickets.
            Assert.Single(ServerState()["DeliveryTickets"]);
            // The new ticket is picked by its well, since its position among the stored tickets is
            // not relied on.
            var body = tickets.Single(ticket => (int)ticket["Body"]["Well"] == 30890)["Body"];
            Assert.Equal(34171, (int)body["SourceTankId"]);
            Assert.Equal(101, (int)body["ExpenseTicketConfigurationId"]);
            Assert.Equal(3, (int)body["ProductType"]);
            Assert.True((bool)body["IsRejected"]);
            Assert.Equal(40.5m, (decimal)body["ValidTank"]["ObsGravity"]);
            Assert.Equal(70m, (decimal)body["ValidTank"]["ObsTemp"]);
            Assert.Equal(150.5m, (decimal)body["TruckMeterVolume"]);
            Assert.Null((decimal?)body["OpeningTankHeightInches"]);
            Assert.Equal(new[] { "D300", "D301" }, body["Seals"].Select(seal => (string)seal["SealValue"]).OrderBy(v => v));
            Assert.Equal("Oil on top", (string)body["Comments"]);
            Assert.Equal(75, (int)body["TotalHaulMinutes"]);
            // No predefined destination was chosen in this flow.
            Assert.Null((string)body["DestinationPredefinedFacilityNumber"]);

            var kept = AppTickets();
            Assert.Equal(2, kept.Length);
            Assert.All(kept, ticket => Assert.True(ticket.IsSent));
            // Server and app hold the same set of ticket numbers; both lists are sorted before
            // comparing.
            Assert.Equal(tickets.Select(ticket => (string)ticket["TicketNumber"]).OrderBy(n => n), kept.Select(ticket => ticket.SelveViaTicketNumber).OrderBy(n => n));
        }
    }

    public class WaterTicketSendingFailsTests : WaterTicketJob, IClassFixture<WaterTicketJobApp>
    {
        public WaterTicketSendingFailsTests(WaterTicketJobApp started) : base(started)
        {
        }

        [Fact]
        public void ATicketThatCouldNotBeSentIsKeptUnsentAndSentLater()
        {
            // TankForWaterTicket2 is stored as SourceTankId 34170.
            ChooseNearbyWell("WellForWaterTickets", "TankForWaterTicket2");
            app.SelectCellTextContains("AllAvailNoMandaMsip");
            app.TapButton("Next_Button");
            // Fresh Water is stored as ProductType 5.
            app.SelectCellTextContains("Fresh Water");
            app.TapButton("Next_Button");
            app.TapButton("Yes");
            app.TapButton(FieldNamesAndIds.EnterVolume);
            app.EnterText(FieldNamesAndIds.VolumeEntry, "80");
            app.TapButton("Next_Button");
            // A typed destination and operator are sent under Destination as manual values.
            app.EnterText(FieldNamesAndIds.Destination, "Frac pond 7");
            app.EnterText(FieldNamesAndIds.FacilityOperator, "Acme Water");
            app.TapButton("Next_Button");
            app.WaitForElementExact("Enter your comments");
            // An empty comment is accepted here, unlike on the rejected load.
            app.TapButton("Next_Button");
            app.TapButton("No");
            app.TapButton("No");
            app.TapButton(FieldNamesAndIds.HoursandMinutes);
            app.EnterText("HourEntry", "0");
            app.EnterText("MinuteEntry", "45");
            app.TapButton("Next_Button");
            app.WaitForElementExact("Ticket Images");
            app.TapButton("Next_Button");

            // Signed with the network off: the ticket is saved unsent and the page offers to try again.
            HostDevice.NetworkAvailable = false;
            try
            {
                app.EnterText("EnteredPin_Entry", "1111");
                app.TapButton("Accept_Button");
                // One failed document: the ticket is saved, and the page offers to send it again.
                Assert.Equal(new[] { DocumentSubmissionStatus.Failed }, WaitForSending());
                Assert.True(FirstDocument().IsSendAgainButtonVisible);
                Assert.Equal("No internet connection. A connection is needed to send the ticket.", FirstDocument().ErrorMessage);
                Assert.False(AppTickets().Single().IsSent);
                Assert.Empty(ServerState()["Tickets"]);
                // A delivery comment waits for its ticket to be sent.
                app.TapButton("AddDeliveryCommentButton");
                app.EnterText("CommentEditor", "gate was locked");
                app.TapButton("Next_Button");
                app.EnterText("EnteredPin_Entry", "1111");
                app.TapButton("Accept_Button");
                // Here the comment is refused even though a PIN was entered, because its ticket
                // has no server number yet.
                Assert.True(app.WaitForElementExact("The original ticket has not been submitted yet. Send it first."));
                app.TapButton("Next_Button");
                app.TapButton("OK_Button");
                // The home page counts the ticket as unsent.
                Assert.True(app.WaitForElementExact("1 unsent ticket"));
            }
            finally
            {
                // The finally turns the network back on even when an assertion above fails, so the
                // sync below can run.
                HostDevice.NetworkAvailable = true;
            }

            // Back on the network, the home page's sync sends it.
            app.TapButton("FullSyncButton");
            // The sync has finished once "View Tickets" shows; it gets up to 30 seconds.
            Assert.True(app.WaitForElementExact("View Tickets", maxTimeToWait: TimeSpan.FromSeconds(30)));
            var stored = ServerState()["Tickets"].Single();
            var body = stored["Body"];
            Assert.Equal(34170, (int)body["SourceTankId"]);
            Assert.Equal(5, (int)body["ProductType"]);
            Assert.Equal(80m, (decimal)body["TruckMeterVolume"]);
            Assert.Equal("Frac pond 7", (string)body["Destination"]["ManualDestinationDescription"]);
            Assert.Equal("Acme Water", (string)body["Destination"]["ManualFacilityOperator"]);
            Assert.Equal(45, (int)body["TotalHaulMinutes"]);
            var kept = AppTickets().Single();
            Assert.True(kept.IsSent);
            // After the sync the app holds the server's number on the same ticket, now marked
            // sent.
            Assert.Equal((string)stored["TicketNumber"], kept.SelveViaTicketNumber);
        }
    }

    public class SplitWaterTicketTests : WaterTicketJob, IClassFixture<WaterTicketJobApp>
    {
        public SplitWaterTicketTests(WaterTicketJobApp started) : base(started)
        {
        }

        [Fact]
        public void TheSplitLoadGoesToTheServerWithItsParent()
        {
            // A sent parent ticket and its delivery ticket come first, so the next Water Ticket
            // asks about a split.
            TicketAtWellForWaterTickets();
            WaitForSending();
            app.TapButton("OK_Button");
            AddDeliveryTicketThenAskForANewTicket();
            app.TapButton("Yes");
            app.WaitForElementExact("Is this the first load of the split?");
            // Not the first load: the app then shows the parent, whose 200.00 gross bbl are the
            // barrels GaugeAndSeal produced.
            app.TapButton("No");
            Assert.True(app.WaitForElementContaining("200.00 gross bbl", true));
            app.TapButton("Accept_Button");
            // The Water Ticket flow is already running, so the well is chosen without starting
            // from the home page.
            ChooseNearbyWellAfterStart("WellForWaterTickets", "TankForWaterTicket2");
            app.TapButton("Accept_Button");
            app.WaitForElementExact("AFE/LOE Number");
            app.TapButton("Next_Button");
            app.SelectCellTextContains("Production Water");
            // The truck and trailer come from the parent.
            Assert.True(app.WaitForElementExact("WT-101"));
            app.TapButton("Next_Button");
            app.TapButton("Yes");
            // The same heights as the parent, checked on the child below as 120 and 24.
            GaugeAndSeal();
            // The destination comes from the parent: the comments follow the seals.
            app.WaitForElementExact("Enter your comments");
            app.TapButton("Next_Button");
            app.TapButton("No");
            app.TapButton("No");
            SetStartAndEndTimes();
            app.WaitForElementExact("Ticket Images");
            app.TapButton("Next_Button");
            app.EnterText("EnteredPin_Entry", "1111");
            app.TapButton("Accept_Button");
            // The parent shows as sent before, the new ticket as sent now.
            var statuses = WaitForSending();
            Assert.Equal(DocumentSubmissionStatus.Completed, statuses.First());
            Assert.Equal(DocumentSubmissionStatus.Succeeded, statuses.Last());

            var tickets = ServerState()["Tickets"];
            Assert.Equal(2, tickets.Count());
            // The parent is the one ticket with no ParentTicketKey.
            var parent = tickets.Single(ticket => ticket["Body"]["ParentTicketKey"].Type == JTokenType.Null);
            var child = tickets.Single(ticket => ticket != parent);
            // The child points at the parent by the parent's EntityId, not by its ticket number.
            Assert.Equal((int)parent["EntityId"], (int)child["Body"]["ParentTicketKey"]);
            Assert.Equal(34170, (int)child["Body"]["SourceTankId"]);
            Assert.Equal("TankForWaterAfeLoe", (string)child["Body"]["AfeLoe"]);
            Assert.Equal("WT-101", (string)child["Body"]["TruckNumber"]);
            // The destination the child took from its parent.
            Assert.Equal("1000046", (string)child["Body"]["DestinationPredefinedFacilityNumber"]);
            Assert.Equal(120m, (decimal)child["Body"]["OpeningTankHeightInches"]);
            Assert.Equal(24m, (decimal)child["Body"]["ClosingTankHeightInches"]);
            Assert.Single(ServerState()["Images"]);

            // The app keeps the new ticket under its parent, sent, with the server's number.
            var kept = AppTickets().Single().Children.Single();
            Assert.True(kept.IsSent);
            Assert.Equal((string)child["TicketNumber"], kept.SelveViaTicketNumber);
        }
    }
}
