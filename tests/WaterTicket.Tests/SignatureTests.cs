/*
 * Builds a SignaturePadPage directly and finds its pad and accept button in the visual tree. It
 * then feeds the pad generated strokes: 149 points in total bring up a MessageBox with the
 * not-distinct text and no SignatureConfirmed event, while 150 points raise the event.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using SelveVia.Managers;
using SelveVia.Pages;
using SelveVia.Popups;
using SignaturePad.Forms;
using WaterTicket.Tests.Helpers;
using Xamarin.Forms;
using Xunit;

namespace WaterTicket.Tests
{
    public class SignatureTests
    {
        /// <summary>
        /// Builds a stroke of the given number of points, whose x runs 0, 1, 2, … and whose y
        /// repeats every 7 points.
        /// </summary>
        static List<Point> Stroke(int points) => Enumerable.Range(0, points).Select(i => new Point(i, i % 7)).ToList();

        [Fact]
        public async Task ASignatureOfFewerThan150PointsIsRefusedAndOneOf150IsAccepted()
        {
            await TestApp.Start();
            var page = new SignaturePadPage();
            bool confirmed = false;
            page.SignatureConfirmed += (sender, e) => confirmed = true;
            var pad = page.Descendants().OfType<SignaturePadView>().Single();
            var accept = page.Descendants().OfType<Button>().Single(button => button.AutomationId == "AcceptSignature_Button");

            // Stroke(80) plus Stroke(69) is 149 points, one below the 150 used in the second
            // attempt.
            pad.Strokes = new[] { Stroke(80), Stroke(69) };
            accept.SendClicked();
            await TestApp.WaitFor(() => PopupNavigation.Instance.PopupStack.Count == 1);
            var message = Assert.IsType<MessageBox>(PopupNavigation.Instance.PopupStack[0]);
            Assert.Equal(Strings.Get("T_SignatureNotDistinct_RegistrationFlow"), message.Text);
            Assert.False(confirmed);

            pad.Strokes = new[] { Stroke(80), Stroke(70) };
            accept.SendClicked();
            // There is no wait here, so the event must already have fired by the time SendClicked
            // returns.
            Assert.True(confirmed);
        }
    }
}
