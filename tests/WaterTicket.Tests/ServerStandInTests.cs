/*
 * Starts the backend server in-process before each test and talks to it over a plain HttpClient,
 * posting the app's DTOs as JSON and reading replies with the same types. One test covers device
 * registration and the user list that the returned access key opens. The other decodes a
 * compressed full sync into the model cache, deletes a well through the server's own route, and
 * then runs an incremental sync from the first sync's timestamp to see the removal. xUnit builds a
 * new instance for each test, so each test gets its own server.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SelveVia.Converters;
using SelveVia.Dto;
using SelveVia.DTOs;
using SelveVia.Remote;
using StandIn.Server;
using WaterTicket.Models;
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
            // Port 0 lets the OS pick a free port, and server.Urls gives the bound address once
            // StartAsync has run.
            server = ServerApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
            await server.StartAsync();
            // Relative paths such as "Users" resolve under the service path, but the delete call's
            // leading slash resolves to the host root.
            http = new HttpClient { BaseAddress = new System.Uri(server.Urls.First() + ServerApp.ServicePath) };
            http.DefaultRequestHeaders.Add("Application", "YOUR_WATER_APPLICATION_ID");
        }

        public async Task DisposeAsync()
        {
            http.Dispose();
            await server.DisposeAsync();
        }

        /// <summary>
        /// The User header is added only when a key is given. The sync calls pass the driver's key
        /// here, and registration passes none.
        /// </summary>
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

        static async Task<T> Read<T>(HttpResponseMessage reply) =>
            JsonConvert.DeserializeObject<T>(await reply.Content.ReadAsStringAsync());

        [Fact]
        public async Task ADeviceRegistersWithItsCompanysCodeAndIsRefusedWithAWrongOne()
        {
            var good = await Post("register/device", new RegisterMultiDTO { AuthCode = "120701", DeviceName = "cab 7" });
            var registered = new ResponseMultiDTO();
            JsonConvert.PopulateObject(await good.Content.ReadAsStringAsync(), registered);
            Assert.Equal(HttpStatusCode.OK, good.StatusCode);
            Assert.Equal(1207, registered.CompanyId);
            Assert.NotEmpty(registered.AccessKey);
            Assert.True(good.Headers.Contains("current-service-time"));

            // The user list is requested with the access key from registration in the Device
            // header, so this step depends on registration having succeeded.
            var users = new HttpRequestMessage(HttpMethod.Get, "Users");
            users.Headers.Add("Device", registered.AccessKey);
            var drivers = await Read<List<TruckingUserDTO>>(await http.SendAsync(users));
            Assert.Contains(drivers, d => d.Pin == "1111" && d.HasSignature && d.AccessKey == "msiwt1-trucker1-key");
            Assert.Contains(drivers, d => d.IsActive && !d.HasSignature);

            var wrong = await Post("register/device", new RegisterMultiDTO { AuthCode = "NOT-A-CODE", DeviceName = "cab 7" });
            Assert.Equal(HttpStatusCode.BadRequest, wrong.StatusCode);
            // A wrong code gives 400 Bad Request, and the body is a DetailedInformationDTO whose
            // ResponseCode is the numeric value of InvalidAuthCode.
            Assert.Equal((int)ServiceExceptionResponseCode.InvalidAuthCode, (await Read<DetailedInformationDTO>(wrong)).ResponseCode);
        }

        [Fact]
        public async Task ASyncDecodesToTheWellsSharedToTheDriversCompanyAndLaterListsARemovedOne()
        {
            // As WebServicesWater reads it: CompressedJsonWrapper, SyncAllDto, AllDataDTO, DtoToModelConverter.
            async Task<AllDataDTO> Sync(string lastAssetSyncUtc)
            {
                var reply = await Post("sync/all_7_0", new SyncRequestDtoWater { LastAssetSyncUtc = lastAssetSyncUtc }, "msiwt1-trucker1-key");
                // The reply is a CompressedJsonWrapper. Its decompressed text is a SyncAllDto,
                // which AssignValuesFrom copies into the AllDataDTO that the converter takes.
                var wrapper = JsonConvert.DeserializeObject<CompressedJsonWrapper>(await reply.Content.ReadAsStringAsync());
                var allData = new AllDataDTO();
                allData.AssignValuesFrom(JsonConvert.DeserializeObject<SyncAllDto>(wrapper.GetDecompressed()));
                return allData;
            }

            var full = await Sync(null);
            var cache = new DtoToModelConverter().ToModel<WaterTicketServerDataCache>(full).cache;
            // The ids are sorted so that the check does not depend on the order of the reply.
            Assert.Equal(new[] { 30886, 30890 }, cache.Wells.Select(w => w.WellId).OrderBy(id => id));
            Assert.Contains(cache.Tanks, t => t.WellId == 30886 && t.IsWater && t.IncrementDenominator == 4);
            Assert.Contains(cache.TankTypes, t => t.TankTypeId == 1 && t.Increment > 0 && t.HeightInFeet == 16 && t.VolumeInBarrels == 400);
            Assert.Contains(cache.WaterTicketDeliveryLocations, f => f.OwnerCompanyId == 1202);
            Assert.NotEmpty(cache.ExpenseTicketConfigurations);

            Assert.Equal(HttpStatusCode.NoContent, (await http.DeleteAsync("/stand-in/wells/30890")).StatusCode);
            // Passing the first sync's LastAssetSyncTimeUtc makes this an incremental sync. The
            // deleted well is now absent from Wells and is listed in ResourcesToRemove by a well
            // number string, not by its id, and the sync filters must carry over unchanged.
            var later = await Sync(full.LastSync.LastAssetSyncTimeUtc);
            Assert.DoesNotContain(later.Wells, w => w.WellId == 30890);
            Assert.Equal(new[] { "1000102" }, later.ResourcesToRemove.WellNumbersToRemove);
            Assert.Equal(full.LastSync.LastSyncFilters, later.LastSync.LastSyncFilters);
        }
    }
}
