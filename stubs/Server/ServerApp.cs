// Stand-in for the WaterTicket backend service (WaterTicket/Service/WaterTicketV1.svc/): every
// call the app's WebServicesWater and WebServicesBase make, answered from the Store, on
// 127.0.0.1. Plus /stand-in/ routes for tests and runs: read what was stored, change the wells,
// set the server's clock off by some seconds.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace StandIn.Server
{
    public static class ServerApp
    {
        public const string ServicePath = "/WaterTicket/Service/WaterTicketV1.svc/";
        public const string DefaultUrl = "http://127.0.0.1:5080";

        /// <summary>
        /// Builds the service. Arguments: a bare port number or --urls (default
        /// http://127.0.0.1:5080), and --seed (default seed.json beside the program).
        /// </summary>
        public static WebApplication Create(string[] args)
        {
            string port = args.FirstOrDefault(a => int.TryParse(a, out _));
            var builder = WebApplication.CreateBuilder(args.Where(a => a != port).ToArray());
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseUrls(port != null ? "http://127.0.0.1:" + port : builder.Configuration["urls"] ?? DefaultUrl);
            var store = Store.Load(builder.Configuration["seed"] ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));
            builder.Services.AddSingleton(store);

            var app = builder.Build();
            app.Use(async (context, next) =>
            {
                context.Response.Headers["current-service-time"] = store.Now.ToString("o");
                try
                {
                    if (context.Request.Path.StartsWithSegments(ServicePath.TrimEnd('/'), StringComparison.OrdinalIgnoreCase)
                        && context.Request.Headers["Application"] != store.Data.ApplicationKey)
                        throw new ServiceError(ServiceError.ApplicationHeaderRequired, "The Application header is missing or unknown");
                    await next();
                }
                catch (ServiceError e)
                {
                    context.Response.StatusCode = e.Status;
                    await context.Response.WriteAsJsonAsync(e.Body, Store.Json);
                }
            });

            var svc = app.MapGroup(ServicePath.TrimEnd('/'));

            svc.MapPost("register/device", async (HttpRequest r) => Locked(store, await Body(r), b => store.RegisterDevice(b)));
            svc.MapPost("Register", async (HttpRequest r) => Locked(store, await Body(r), b => store.RegisterUser(b)));
            svc.MapGet("Users", (HttpRequest r) => Locked(store, null, _ => store.UsersOf(store.DeviceByKey(r.Headers["Device"]))));
            svc.MapGet("current-user", (HttpRequest r) => Locked(store, null, _ => store.CurrentUser(store.UserByKey(r.Headers["User"]))));
            svc.MapGet("company-contact-details", (HttpRequest r) => Locked(store, null, _ => store.ContactDetails(store.UserByKey(r.Headers["User"]))));
            svc.MapPost("startup-action", async (HttpRequest r) => Locked(store, await Body(r), b => store.StartupAction(b, store.Now)));
            svc.MapPost("version", async (HttpRequest r) => Locked(store, await Body(r), b => store.SaveVersion(store.UserByKey(r.Headers["User"]), b, store.Now)));
            svc.MapPost("Signature", async (HttpRequest r) =>
            {
                var png = new MemoryStream();
                await r.Body.CopyToAsync(png);
                return Locked(store, null, _ => store.SaveSignature(store.UserByKey(r.Headers["User"]), png.ToArray(), store.Now));
            });
            svc.MapPost("sync/all_7_0", async (HttpRequest r) => Locked(store, await Body(r), b =>
                new { GzippedJson = Gzip(store.SyncJson(store.UserByKey(r.Headers["User"]), b, store.Now)) }));
            svc.MapPost("water-ticket", async (HttpRequest r) => Locked(store, await Body(r), b => store.SaveTicket(store.UserByKey(r.Headers["User"]), b, store.Now)));
            svc.MapPost("water-delivery-ticket", async (HttpRequest r) => Locked(store, await Body(r), b => store.SaveDeliveryTicket(store.UserByKey(r.Headers["User"]), b, store.Now)));
            svc.MapPost("SubmitTicketImage", async (HttpRequest r) => Locked(store, await Body(r), b => store.SaveImage(store.UserByKey(r.Headers["User"]), b, store.Now)));
            foreach (var kind in new[] { "additionalFreightCharges", "demurrage" })
                svc.MapPost("ticket/{number}/" + kind, async (HttpRequest r, string number) =>
                    Locked(store, await Body(r), b => store.SaveCharge(store.UserByKey(r.Headers["User"]), number, kind, b, store.Now)));
            svc.MapPost("arrived-at-shop", async (HttpRequest r) => Locked(store, await Body(r), b => store.SaveShopArrival(store.UserByKey(r.Headers["User"]), b, store.Now)));
            svc.MapPost("SubmitDeliveryComment", async (HttpRequest r) => Locked(store, await Body(r), b => store.SaveComment(store.UserByKey(r.Headers["User"]), b, store.Now)));
            svc.MapFallback(() => Task.FromException(new ServiceError(ServiceError.ResourceNotFound, "No such service call")));

            app.MapGet("/stand-in/state", () => Locked(store, null, _ => store.State()));
            app.MapPost("/stand-in/wells", async (HttpRequest r) => Locked(store, await Body(r), b => store.PutWell(b)));
            app.MapPost("/stand-in/clock", async (HttpRequest r) => Locked(store, await Body(r), b => { store.ClockOffset = TimeSpan.FromSeconds(Store.Int(b, "OffsetSeconds") ?? 0); }));
            app.MapDelete("/stand-in/wells/{wellId:int}", (int wellId) =>
            {
                lock (store.Gate)
                    return store.DeleteWell(wellId, store.Now) ? Results.NoContent() : Results.NotFound();
            });
            return app;
        }

        static IResult Locked(Store store, JsonObject body, Func<JsonObject, object> action)
        {
            lock (store.Gate)
                return Results.Json(action(body), Store.Json);
        }

        static IResult Locked(Store store, JsonObject body, Action<JsonObject> action)
        {
            lock (store.Gate)
                action(body);
            return Results.Ok();
        }

        static async Task<JsonObject> Body(HttpRequest request)
        {
            try
            {
                var node = await JsonNode.ParseAsync(request.Body, new JsonNodeOptions { PropertyNameCaseInsensitive = true });
                return node as JsonObject ?? throw new ServiceError(ServiceError.ValidationFailed, "The body is not a JSON object", "Body is not a JSON object");
            }
            catch (JsonException e)
            {
                throw new ServiceError(ServiceError.ValidationFailed, "The body is not JSON: " + e.Message, "Body is not JSON");
            }
        }

        /// <summary>UTF-8, then gzip, then base64: what the app's CompressedJsonWrapper decompresses.</summary>
        public static string Gzip(string json)
        {
            var bytes = Encoding.UTF8.GetBytes(json);
            using var ms = new MemoryStream();
            using (var zip = new GZipStream(ms, CompressionMode.Compress))
                zip.Write(bytes, 0, bytes.Length);
            return Convert.ToBase64String(ms.ToArray());
        }
    }
}
