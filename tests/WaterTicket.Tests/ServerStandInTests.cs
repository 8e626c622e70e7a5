using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SelveVia.Dto;
using SelveVia.Remote;
using StandIn.Server;
using Xunit;

namespace WaterTicket.Tests
{
    /// <summary>
    /// What the app's jobs rest on, through plain HTTP against the backend stand-in, with the
    /// app's own DTOs and CompressedJsonWrapper reading the replies.
    /// </summary>
    public class ServerStandInTests : IAsyncLifetime
    {
        WebApplication server;
        HttpClient http;

        public async Task InitializeAsync()
        {
            server = ServerApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
            await server.StartAsync();
            http = new HttpClient { BaseAddress = new System.Uri(server.Urls.First() + ServerApp.ServicePath) };
            http.DefaultRequestHeaders.Add("Application", "YOUR_WATER_APPLICATION_ID");
        }

        public async Task DisposeAsync()
        {
            http.Dispose();
            await server.DisposeAsync();
        }

        Task<HttpResponseMessage> Post(string path, object dto, string userKey = null)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, path)
            {
                Content = new StringContent(JsonConvert.SerializeObject(dto), Encoding.UTF8, "application/json"),
            };
            if (userKey != null)
                request.Headers.Add("User", userKey);
            return http.SendAsync(request);
        }

        static async Task<int> ResponseCodeOf(HttpResponseMessage reply) =>
            JObject.Parse(await reply.Content.ReadAsStringAsync())["ResponseCode"].Value<int>();

        [Fact]
        public async Task ADeviceRegistersWithItsCompanysCodeAndIsRefusedWithAWrongOne()
        {
            var good = await Post("register/device", new RegisterMultiDTO { AuthCode = "MSIWT1-DEVICE", DeviceName = "cab 7" });
            var registered = new ResponseMultiDTO();
            JsonConvert.PopulateObject(await good.Content.ReadAsStringAsync(), registered);
            Assert.Equal(HttpStatusCode.OK, good.StatusCode);
            Assert.Equal(1207, registered.CompanyId);
            Assert.NotEmpty(registered.AccessKey);
            Assert.True(good.Headers.Contains("current-service-time"));

            var users = new HttpRequestMessage(HttpMethod.Get, "Users");
            users.Headers.Add("Device", registered.AccessKey);
            var drivers = JArray.Parse(await (await http.SendAsync(users)).Content.ReadAsStringAsync());
            Assert.Contains(drivers, d => d["Pin"].Value<string>() == "1111" && d["HasSignature"].Value<bool>());
            Assert.Contains(drivers, d => !d["HasSignature"].Value<bool>());

            var wrong = await Post("register/device", new RegisterMultiDTO { AuthCode = "NOT-A-CODE", DeviceName = "cab 7" });
            Assert.Equal(HttpStatusCode.BadRequest, wrong.StatusCode);
            Assert.Equal((int)ServiceExceptionResponseCode.InvalidAuthCode, await ResponseCodeOf(wrong));
        }

        [Fact]
        public async Task AWaterTicketGetsANumberAndIsStoredOnceWhenSentTwiceButNotUnderAWrongKey()
        {
            var ticket = new { ClientReferenceId = "c0ffee", ProducerCompanyId = 1202, Well = 30886, SourceTankId = 19111, ProductType = 1, TruckNumber = "WT-101" };
            var first = JObject.Parse(await (await Post("water-ticket", ticket, "msiwt1-trucker1-key")).Content.ReadAsStringAsync());
            var again = JObject.Parse(await (await Post("water-ticket", ticket, "msiwt1-trucker1-key")).Content.ReadAsStringAsync());
            Assert.True(first["EntityId"].Value<int>() > 0);
            Assert.False(string.IsNullOrEmpty(first["TicketNumber"].Value<string>()));
            Assert.Equal(first.ToString(), again.ToString());

            var refused = await Post("water-ticket", new { ClientReferenceId = "other", Well = 30886 }, "no-such-key");
            Assert.Equal(HttpStatusCode.Unauthorized, refused.StatusCode);
            Assert.Equal((int)ServiceExceptionResponseCode.Unauthorized, await ResponseCodeOf(refused));

            var state = JObject.Parse(await http.GetStringAsync("/stand-in/state"));
            var stored = Assert.Single(state["Tickets"]);
            Assert.Equal(first["TicketNumber"], stored["TicketNumber"]);
            Assert.Equal("c0ffee", stored["Body"]["ClientReferenceId"].Value<string>());
        }

        [Fact]
        public async Task ASyncDecodesToTheWellsSharedToTheDriversCompanyAndLaterListsARemovedOne()
        {
            async Task<JObject> Sync(string lastAssetSyncUtc)
            {
                var reply = await Post("sync/all_7_0", new SyncRequestDtoWater { LastAssetSyncUtc = lastAssetSyncUtc }, "msiwt1-trucker1-key");
                var wrapper = JsonConvert.DeserializeObject<CompressedJsonWrapper>(await reply.Content.ReadAsStringAsync());
                return JsonConvert.DeserializeObject<JObject>(wrapper.GetDecompressed(),
                    new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
            }

            var full = await Sync(null);
            var wells = full["Wells"].ToObject<List<WellDTO>>();
            Assert.Equal(new[] { 30886, 30890 }, wells.Select(w => w.WellId).OrderBy(id => id));
            Assert.Contains(full["Tanks"].ToObject<List<TankDTO>>(), t => t.WellId == 30886 && t.IsWater && t.TankTypeId == 1);
            Assert.Contains(full["TankTypes"].ToObject<List<TankTypeDTO>>(), t => t.TankTypeId == 1 && t.Increment > 0 && t.HeightInFeet > 0);
            var lastSync = full["LastSync"]["LastAssetSyncTimeUtc"].Value<string>();

            Assert.Equal(HttpStatusCode.NoContent, (await http.DeleteAsync("/stand-in/wells/30890")).StatusCode);
            var later = await Sync(lastSync);
            Assert.DoesNotContain(later["Wells"], w => w["WellId"].Value<int>() == 30890);
            Assert.Equal(new[] { "1000102" }, later["ResourcesToRemove"]["WellNumbersToRemove"].ToObject<string[]>());
            Assert.Equal(full["LastSync"]["LastSyncFilters"], later["LastSync"]["LastSyncFilters"]);
        }
    }
}
