using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SelveVia;
using SelveVia.Dto;
using SelveVia.DTOs;
using SelveVia.ErrorHandling;
using SelveVia.Models;
using WaterTicket.Interfaces;
using WaterTicket.Tests.Helpers;
using Xunit;

namespace WaterTicket.Tests
{
    /// <summary>The started app's own WebServicesWater against the backend stand-in it is pointed at.</summary>
    public class WebServicesWaterTests
    {
        [Fact]
        public void AWaterTicketGetsANumberIsStoredOnceWhenSentTwiceAndIsRefusedUnderAWrongKey()
        {
            using (var session = Driver.StartLoggedIn())
            {
                var ticket = new WaterTicketDto { ClientReferenceId = "c0ffee", ProducerCompanyId = 1202, Well = 30886, SourceTankId = 19111, ProductType = 1, TruckNumber = "WT-101" };
                // Calls the service on the phone's main thread and blocks until it returns.
                GeneralNetworkResponse Send(string key) => session.Phone.OnMain(() => Container.Get<IWaterTicketWebServices>().SendTicketAsync(ticket, key)).GetAwaiter().GetResult();

                var first = Send(null);
                var again = Send(null);
                Assert.True(first.Succeeded, first.Message);
                var number = JsonConvert.DeserializeObject<WaterTicketSubmissionResponseDTO>(first.Message);
                Assert.True(number.EntityId > 0);
                // The repeat gets the same number and is not stored a second time.
                Assert.Equal(first.Message, again.Message);

                // A new ClientReferenceId, so the refusal cannot be the duplicate check.
                ticket.ClientReferenceId = "other";
                var refused = Send("no-such-key");
                Assert.False(refused.Succeeded);
                Assert.Equal(HttpStatusCode.Unauthorized, refused.StatusCode);
                Assert.Equal(ServiceExceptionResponseCode.Unauthorized, refused.ServerExceptionResponse.ResponseCode);

                var state = JObject.Parse(new System.Net.Http.HttpClient().GetStringAsync(session.ServerUrl + "stand-in/state").GetAwaiter().GetResult());
                // Single shows that neither the repeat nor the refused send was stored.
                var stored = Assert.Single(state["Tickets"]);
                Assert.Equal(number.TicketNumber, stored["TicketNumber"].Value<string>());
                Assert.Equal("c0ffee", stored["Body"]["ClientReferenceId"].Value<string>());
            }
        }
    }
}
