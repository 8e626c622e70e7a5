// Stand-in for what the WaterTicket backend service holds: companies with their registration codes
// and contact details, devices, drivers, the reference data it syncs (wells, tanks, destinations,
// ticket configurations, ...), and every ticket, image, charge, comment and event the app sends.
// The reference data is kept as the JSON objects of the app's DTOs (names as Newtonsoft writes them).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace StandIn.Server
{
    public class Company
    {
        public int CompanyId { get; set; }
        public string CompanyName { get; set; }
        /// <summary>"Producer", "Marketer" or "Trucking"; only trucking companies register drivers and devices.</summary>
        public string CompanyType { get; set; }
        public string DeviceAuthCode { get; set; }
        public string DriverAuthCode { get; set; }
        public string CompanyAddress { get; set; }
        public string CompanyPhoneNumber { get; set; }
        public string EmergencyNumber { get; set; }
        public List<JsonObject> Trucks { get; set; } = new();
    }

    public class Device
    {
        public int CompanyDeviceId { get; set; }
        public int CompanyId { get; set; }
        public string DeviceName { get; set; }
        public string AccessKey { get; set; }
    }

    public class User
    {
        public int UserId { get; set; }
        public int CompanyId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public string Pin { get; set; }
        public string AccessKey { get; set; }
        public bool IsActive { get; set; } = true;
        public bool HasSignature { get; set; }
    }

    /// <summary>The content of seed.json, and afterwards the service's live data.</summary>
    public class Seed
    {
        public string ApplicationKey { get; set; }
        /// <summary>Older app versions are told to restrict submission (startup-action code 2).</summary>
        public string MinimumAppVersion { get; set; }
        public string StartupMessage { get; set; }
        public int FirstEntityId { get; set; } = 1;
        public string TicketNumberPrefix { get; set; } = "W";
        public List<Company> Companies { get; set; } = new();
        public List<Device> Devices { get; set; } = new();
        public List<User> Users { get; set; } = new();
        public List<JsonObject> States { get; set; } = new();
        public List<JsonObject> Counties { get; set; } = new();
        public List<JsonObject> Fields { get; set; } = new();
        public List<JsonObject> TankTypes { get; set; } = new();
        public List<JsonObject> Wells { get; set; } = new();
        public List<JsonObject> Tanks { get; set; } = new();
        public List<JsonObject> Meters { get; set; } = new();
        public List<JsonObject> CompanyWellData { get; set; } = new();
        public List<JsonObject> CompanyTankData { get; set; } = new();
        public List<JsonObject> WellAccessData { get; set; } = new();
        public List<JsonObject> Materials { get; set; } = new();
        public List<JsonObject> CrudeTypes { get; set; } = new();
        public List<JsonObject> ProductTypes { get; set; } = new();
        public List<JsonObject> ExpenseTicketConfigurations { get; set; } = new();
        public List<JsonObject> PredefinedFacilities { get; set; } = new();
        public List<JsonObject> DeliveryLocations { get; set; } = new();
    }

    public class Received
    {
        public int UserId { get; set; }
        public DateTime ReceivedUtc { get; set; }
        public JsonNode Body { get; set; }
    }

    public class StoredTicket : Received
    {
        public int EntityId { get; set; }
        public string TicketNumber { get; set; }
        [System.Text.Json.Serialization.JsonIgnore] public string Key { get; set; }
    }

    public class StoredDeliveryTicket : Received
    {
        public string OwningTicketNumber { get; set; }
        public string DeliveryTicketNumber { get; set; }
        [System.Text.Json.Serialization.JsonIgnore] public string Key { get; set; }
    }

    public class StoredImage : Received
    {
        public string TicketNumber { get; set; }
        public int TicketImageNumber { get; set; }
    }

    public class StoredCharge : Received
    {
        public string TicketNumber { get; set; }
        /// <summary>"additionalFreightCharges" or "demurrage", as in the path.</summary>
        public string Kind { get; set; }
    }

    public class StoredComment : Received
    {
        public int EntityId { get; set; }
        public string ClientReferenceId { get; set; }
    }

    public class StoredEvent : Received
    {
        public string TicketNumber { get; set; }
    }

    public class StoredSignature
    {
        public int UserId { get; set; }
        public DateTime ReceivedUtc { get; set; }
        public byte[] Png { get; set; }
    }

    /// <summary>An asset taken away; sent to clients that synced before it went (ResourcesToRemove).</summary>
    public class Removal
    {
        public DateTime RemovedUtc { get; set; }
        public string Kind { get; set; }
        public string ResourceNumber { get; set; }
    }

    public class Store
    {
        public static readonly JsonSerializerOptions Json = new()
        {
            PropertyNamingPolicy = null,
            PropertyNameCaseInsensitive = true,
            Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        };

        /// <summary>Every read and change of the state holds this lock.</summary>
        public readonly object Gate = new();

        /// <summary>How far the server's clock is off (POST /stand-in/clock {"OffsetSeconds": n}).</summary>
        public TimeSpan ClockOffset { get; set; }

        public DateTime Now => DateTime.UtcNow + ClockOffset;
        public Seed Data { get; }
        public List<StoredTicket> Tickets { get; } = new();
        public List<StoredDeliveryTicket> DeliveryTickets { get; } = new();
        public List<StoredImage> Images { get; } = new();
        public List<StoredCharge> FreightCharges { get; } = new();
        public List<StoredComment> Comments { get; } = new();
        public List<StoredEvent> ShopArrivals { get; } = new();
        public List<Received> VersionReports { get; } = new();

        /// <summary>The sync requests (sync/all_7_0) with the user who made them.</summary>
        public List<Received> Syncs { get; } = new();
        public List<StoredSignature> Signatures { get; } = new();
        public List<Removal> Removals { get; } = new();
        int nextEntityId;

        public Store(Seed data)
        {
            Data = data;
            nextEntityId = data.FirstEntityId;
        }

        public static Store Load(string seedPath) =>
            new Store(JsonSerializer.Deserialize<Seed>(File.ReadAllText(seedPath), Json));

        // ---- registration and users ----

        public object RegisterDevice(JsonObject body)
        {
            var company = TruckingCompanyFor(Str(body, "AuthCode"), c => c.DeviceAuthCode);
            var name = Str(body, "DeviceName");
            if (string.IsNullOrWhiteSpace(name))
                throw new ServiceError(ServiceError.ValidationFailed, "A device name is required", "DeviceName is empty");
            var device = new Device
            {
                CompanyDeviceId = Data.Devices.Select(d => d.CompanyDeviceId).DefaultIfEmpty(0).Max() + 1,
                CompanyId = company.CompanyId,
                DeviceName = name,
                AccessKey = Guid.NewGuid().ToString("N"),
            };
            Data.Devices.Add(device);
            return new { device.CompanyDeviceId, company.CompanyId, company.CompanyName, device.AccessKey };
        }

        public object RegisterUser(JsonObject body)
        {
            var company = TruckingCompanyFor(Str(body, "AuthCode"), c => c.DriverAuthCode);
            var email = Str(body, "Email")?.Trim();
            var pin = Str(body, "Pin");
            var faults = new List<string>();
            if (string.IsNullOrEmpty(email)) faults.Add("Email is empty");
            if (pin == null || pin.Length != 4 || !pin.All(char.IsDigit) || pin == "0000") faults.Add("Pin must be 4 digits, not 0000");
            if (faults.Count > 0)
                throw new ServiceError(ServiceError.ValidationFailed, string.Join("; ", faults), faults.ToArray());

            var user = Data.Users.FirstOrDefault(u => u.CompanyId == company.CompanyId
                && string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));
            bool isReRegistering = user != null;
            if (user == null)
            {
                user = new User
                {
                    UserId = Data.Users.Select(u => u.UserId).DefaultIfEmpty(0).Max() + 1,
                    CompanyId = company.CompanyId,
                    Email = email,
                    AccessKey = Guid.NewGuid().ToString("N"),
                };
                Data.Users.Add(user);
            }
            user.FirstName = Str(body, "FirstName");
            user.LastName = Str(body, "LastName");
            user.PhoneNumber = Str(body, "PhoneNumber");
            user.Pin = pin;
            user.IsActive = true;
            return new
            {
                user.UserId,
                ApiKey = user.AccessKey,
                company.CompanyId,
                company.CompanyName,
                IsReRegistering = isReRegistering,
                user.HasSignature,
            };
        }

        Company TruckingCompanyFor(string authCode, Func<Company, string> codeOf)
        {
            var company = string.IsNullOrWhiteSpace(authCode) ? null
                : Data.Companies.FirstOrDefault(c => string.Equals(codeOf(c), authCode.Trim(), StringComparison.OrdinalIgnoreCase));
            if (company == null)
                throw new ServiceError(ServiceError.InvalidAuthCode, "No company has the registration code '" + authCode + "'");
            if (company.CompanyType != "Trucking")
                throw new ServiceError(ServiceError.CompanyDoesNotSupportWaterTicketMobileRegistrations, company.CompanyName + " is not a trucking company");
            return company;
        }

        public Device DeviceByKey(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
                throw new ServiceError(ServiceError.MissingAuthenticationHeader, "The Device header is missing");
            return Data.Devices.FirstOrDefault(d => d.AccessKey == key)
                ?? throw new ServiceError(ServiceError.InvalidDeviceHeader, "No device has this access key");
        }

        public User UserByKey(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
                throw new ServiceError(ServiceError.MissingAuthenticationHeader, "The User header is missing");
            var user = Data.Users.FirstOrDefault(u => u.AccessKey == key)
                ?? throw new ServiceError(ServiceError.Unauthorized, "No user has this key");
            if (!user.IsActive)
                throw new ServiceError(ServiceError.Disabled, "User " + user.UserId + " is disabled");
            return user;
        }

        public object UsersOf(Device device) =>
            Data.Users.Where(u => u.CompanyId == device.CompanyId).Select(u => new
            {
                u.UserId, u.FirstName, u.LastName, u.Email, u.AccessKey, u.Pin, u.IsActive, u.HasSignature,
            }).ToArray();

        public object CurrentUser(User user) =>
            new { user.Pin, user.AccessKey, ApiKey = user.AccessKey, user.HasSignature };

        public object ContactDetails(User user)
        {
            var company = Data.Companies.First(c => c.CompanyId == user.CompanyId);
            return new { company.CompanyAddress, company.CompanyName, company.CompanyPhoneNumber, company.EmergencyNumber };
        }

        public void SaveSignature(User user, byte[] png, DateTime now)
        {
            byte[] magic = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            if (png.Length <= magic.Length || !png.Take(magic.Length).SequenceEqual(magic))
                throw new ServiceError(ServiceError.ValidationFailed, "The signature is not a PNG image", "Signature is not a PNG");
            Signatures.RemoveAll(s => s.UserId == user.UserId);
            Signatures.Add(new StoredSignature { UserId = user.UserId, ReceivedUtc = now, Png = png });
            user.HasSignature = true;
        }

        // ---- start-up and version ----

        public object StartupAction(JsonObject body, DateTime now)
        {
            var reported = Str(body, "Version");
            bool tooOld = Version.TryParse(Data.MinimumAppVersion ?? "", out var minimum)
                && Version.TryParse(reported ?? "", out var version) && version < minimum;
            return new
            {
                // The app's CommandCode: 1 NoAction, 2 RestrictSubmission.
                RemoteCommandCodeId = tooOld ? 2 : 1,
                Message = tooOld
                    ? "App version " + reported + " is no longer supported; please update to " + Data.MinimumAppVersion + " or later."
                    : Data.StartupMessage,
                ServerDateTimeUtcIso8601 = now.ToString("o"),
            };
        }

        public void SaveVersion(User user, JsonObject body, DateTime now) =>
            VersionReports.Add(new Received { UserId = user.UserId, ReceivedUtc = now, Body = body });

        // ---- sync ----

        /// <summary>
        /// The data the user's trucking company may see: the wells shared to it (WellAccessData
        /// naming it as primary trucker or hauler), their tanks and meters, the producers owning
        /// them, their destinations and ticket configurations, and the lookup lists. The full set is
        /// sent every time under filters that stay the same for the company; assets taken away
        /// since the client's last asset sync are listed in ResourcesToRemove.
        /// </summary>
        public string SyncJson(User user, JsonObject request, DateTime now)
        {
            Syncs.Add(new Received { UserId = user.UserId, ReceivedUtc = now, Body = request });
            int c = user.CompanyId;
            var access = AccessOf(c).ToList();
            var wellIds = SharedWellIds(c);
            var wells = Data.Wells.Where(w => wellIds.Contains(Int(w, "WellId") ?? 0)).ToList();
            var tanks = Data.Tanks.Where(t => wellIds.Contains(Int(t, "WellId") ?? 0)).ToList();
            var tankIds = tanks.Select(t => Int(t, "TankId")).ToHashSet();
            var producers = wells.Select(w => Int(w, "CompanyId") ?? 0).ToHashSet();
            var deliveryLocations = Data.DeliveryLocations.Where(d => Int(d, "PrimaryTruckingCompanyId") == c).ToList();
            var deliveryLocationIds = deliveryLocations.Select(d => Int(d, "DeliveryLocationId")).ToHashSet();
            var facilities = Data.PredefinedFacilities.Where(f => Int(f, "OwnerCompanyId") is int o && (o == c || producers.Contains(o))).ToList();
            var configurations = Data.ExpenseTicketConfigurations.Where(x =>
                (Int(x, "TruckingCompanyId") ?? c) == c && (Int(x, "ProducerId") is not int p || producers.Contains(p))).ToList();

            var companyIds = new HashSet<int> { c };
            companyIds.UnionWith(producers);
            foreach (var a in access)
                foreach (var name in new[] { "FirstPurchasingMarketerCompanyId", "PrimaryTruckingCompanyId", "HaulingCompanyId" })
                    if (Int(a, name) is int id) companyIds.Add(id);
            companyIds.UnionWith(facilities.Select(f => Int(f, "OwnerCompanyId") ?? 0));
            companyIds.UnionWith(deliveryLocations.Select(d => Int(d, "MarketerCompanyId") ?? 0));

            DateTime? since = DateTime.TryParse(Str(request, "LastAssetSyncUtc"), null, System.Globalization.DateTimeStyles.RoundtripKind, out var s)
                ? s.ToUniversalTime() : null;
            var removed = since == null ? new List<Removal>() : Removals.Where(r => r.RemovedUtc > since).ToList();
            string[] RemovedOf(string kind) => removed.Where(r => r.Kind == kind).Select(r => r.ResourceNumber).ToArray();

            var sync = new JsonObject
            {
                ["Companies"] = Array(Data.Companies.Where(co => companyIds.Contains(co.CompanyId))
                    .Select(co => new JsonObject { ["CompanyId"] = co.CompanyId, ["CompanyName"] = co.CompanyName, ["CompanyType"] = co.CompanyType })),
                ["Counties"] = Array(Data.Counties),
                ["Fields"] = Array(Data.Fields),
                ["Tanks"] = Array(tanks),
                ["Meters"] = Array(Data.Meters.Where(m => Int(m, "WellId") is int w && wellIds.Contains(w))),
                ["Wells"] = Array(wells),
                ["CompanyWellData"] = Array(Data.CompanyWellData.Where(d => Int(d, "CompanyId") == c && wellIds.Contains(Int(d, "WellId") ?? 0))),
                ["CompanyTankData"] = Array(Data.CompanyTankData.Where(d => Int(d, "CompanyId") == c && tankIds.Contains(Int(d, "TankId")))),
                ["TankTypes"] = Array(Data.TankTypes),
                ["States"] = Array(Data.States),
                ["WellAccessData"] = Array(access),
                ["Materials"] = Array(Data.Materials),
                ["CrudeTypes"] = Array(Data.CrudeTypes),
                ["ProductTypes"] = Array(Data.ProductTypes),
                ["Trucks"] = Array(Data.Companies.First(co => co.CompanyId == c).Trucks),
                ["GaugerTickets"] = new JsonArray(),
                ["LoadRequests"] = new JsonArray(),
                ["SharedGaugerUsers"] = new JsonArray(),
                ["ExpenseTicketConfigurations"] = Array(configurations),
                ["ResourcesToRemove"] = new JsonObject
                {
                    ["WellNumbersToRemove"] = Array(RemovedOf("Well")),
                    ["TankNumbersToRemove"] = Array(RemovedOf("Tank")),
                    ["MeterNumbersToRemove"] = Array(RemovedOf("Meter")),
                },
                ["DeliveryLocationSync"] = new JsonObject
                {
                    ["DeliveryLocationMeters"] = Array(Data.Meters.Where(m => Int(m, "DeliveryLocationId") is int d && deliveryLocationIds.Contains(d))),
                    ["DeliveryLocations"] = Array(deliveryLocations),
                },
                ["PredefinedFacilities"] = Array(facilities),
                ["ReservedTicketNumbers"] = new JsonArray(),
                ["IxleRias"] = new JsonArray(),
                ["MeteredTickets"] = new JsonArray(),
                ["LastSync"] = new JsonObject
                {
                    ["LastSyncFilters"] = "TruckingCompanyId=" + c,
                    ["LastAssetSyncTimeUtc"] = now.ToString("o"),
                    ["LastDocumentSyncTimeUtc"] = now.ToString("o"),
                },
            };
            return sync.ToJsonString();
        }

        // ---- documents ----

        /// <summary>
        /// Numbers and stores a water ticket. A ticket its company sends again (same client
        /// reference, or the same body when it has none) gets the number it got the first time and
        /// is not stored twice.
        /// </summary>
        public object SaveTicket(User user, JsonObject body, DateTime now)
        {
            var key = user.CompanyId + KeyOf(body);
            var known = Tickets.FirstOrDefault(t => t.Key == key);
            if (known == null)
            {
                var wellId = Int(body, "Well") ?? 0;
                if (!SharedWellIds(user.CompanyId).Contains(wellId))
                    throw new ServiceError(ServiceError.AssetNotShared, "Well " + wellId + " is not shared to company " + user.CompanyId);
                var tankId = Int(body, "SourceTankId") ?? 0;
                if (tankId > 0 && !Data.Tanks.Any(t => Int(t, "TankId") == tankId && Int(t, "WellId") == wellId))
                    throw new ServiceError(ServiceError.ValidationFailed, "Tank " + tankId + " is not a tank of well " + wellId, "SourceTankId is not a tank of the well");
                if (Int(body, "ParentTicketKey") is int parent && !Tickets.Any(t => t.EntityId == parent))
                    throw new ServiceError(ServiceError.TicketNotFound, "No ticket has the id " + parent);
                if ((Str(body, "TrailerNumber") ?? "").Length > 25)
                    throw new ServiceError(ServiceError.TrailerNumberTooLong, "The trailer number is longer than 25 characters");
                int id = nextEntityId++;
                known = new StoredTicket
                {
                    EntityId = id, TicketNumber = Data.TicketNumberPrefix + id, Key = key,
                    UserId = user.UserId, ReceivedUtc = now, Body = body,
                };
                Tickets.Add(known);
            }
            return new { known.EntityId, known.TicketNumber };
        }

        public object SaveDeliveryTicket(User user, JsonObject body, DateTime now)
        {
            var key = user.CompanyId + KeyOf(body);
            var known = DeliveryTickets.FirstOrDefault(t => t.Key == key);
            if (known == null)
            {
                var ticket = TicketByNumber(Str(body, "OwningSelveViaTicketNumber"));
                known = new StoredDeliveryTicket
                {
                    OwningTicketNumber = ticket.TicketNumber,
                    DeliveryTicketNumber = ticket.TicketNumber + "-D" + (DeliveryTickets.Count(d => d.OwningTicketNumber == ticket.TicketNumber) + 1),
                    Key = key, UserId = user.UserId, ReceivedUtc = now, Body = body,
                };
                DeliveryTickets.Add(known);
            }
            return new { SelveViaDeliveryTicketNumber = known.DeliveryTicketNumber };
        }

        /// <summary>An image is kept per ticket and image number; sending it again replaces it.</summary>
        public void SaveImage(User user, JsonObject body, DateTime now)
        {
            var ticket = TicketByNumber(Str(body, "AssociatedTicketNumber"));
            if (string.IsNullOrEmpty(Str(body, "ImageAsCompressedString")))
                throw new ServiceError(ServiceError.ValidationFailed, "The image is empty", "ImageAsCompressedString is empty");
            int number = Int(body, "TicketImageNumber") ?? 0;
            Images.RemoveAll(i => i.TicketNumber == ticket.TicketNumber && i.TicketImageNumber == number);
            Images.Add(new StoredImage { TicketNumber = ticket.TicketNumber, TicketImageNumber = number, UserId = user.UserId, ReceivedUtc = now, Body = body });
        }

        /// <summary>
        /// Freight charges for a sent ticket. The old form ("demurrage") carries one demurrage with
        /// its hours; the new form must name at least one charge, and each demurrage it flags needs
        /// hours. The same charge sent again is stored once.
        /// </summary>
        public void SaveCharge(User user, string ticketNumber, string kind, JsonObject body, DateTime now)
        {
            var ticket = TicketByNumber(ticketNumber);
            if (kind == "demurrage")
            {
                if (!(Dec(body, "NumberOfHours") > 0))
                    throw new ServiceError(ServiceError.DemurrageEventMustHaveHours, "NumberOfHours must be positive");
            }
            else
            {
                var flags = new[] { "ChainUp", "GrindOut", "Split", "H2S", "ShuttleBobTail", "MinimumLoadCharge", "LeaseLocationIssue", "CreateAlert", "PumpRequired" };
                var demurrages = new[] { "Loading", "EnRoute", "Unloading" };
                if (!flags.Any(f => Bool(body, f)) && !demurrages.Any(d => Bool(body, "Has" + d + "Demurrage")))
                    throw new ServiceError(ServiceError.MissingFreightChargeEvent, "No freight charge is set");
                foreach (var d in demurrages)
                    if (Bool(body, "Has" + d + "Demurrage") && !(Dec(body, d + "DemurrageHours") > 0))
                        throw new ServiceError(ServiceError.DemurrageEventMustHaveHours, d + "DemurrageHours must be positive");
            }
            if (!FreightCharges.Any(f => f.TicketNumber == ticket.TicketNumber && f.Kind == kind && JsonNode.DeepEquals(f.Body, body)))
                FreightCharges.Add(new StoredCharge { TicketNumber = ticket.TicketNumber, Kind = kind, UserId = user.UserId, ReceivedUtc = now, Body = body });
        }

        public void SaveShopArrival(User user, JsonObject body, DateTime now)
        {
            var ticket = TicketByNumber(Str(body, "TicketNumber"));
            if (!ShopArrivals.Any(e => e.TicketNumber == ticket.TicketNumber && JsonNode.DeepEquals(e.Body, body)))
                ShopArrivals.Add(new StoredEvent { TicketNumber = ticket.TicketNumber, UserId = user.UserId, ReceivedUtc = now, Body = body });
        }

        /// <summary>A comment is kept per ticket and client reference; sending it again replaces it.</summary>
        public void SaveComment(User user, JsonObject body, DateTime now)
        {
            int entityId = Int(body, "EntityId") ?? 0;
            if (!Tickets.Any(t => t.EntityId == entityId))
                throw new ServiceError(ServiceError.TicketNotFound, "No ticket has the id " + entityId);
            if (string.IsNullOrWhiteSpace(Str(body, "Comment")))
                throw new ServiceError(ServiceError.ValidationFailed, "The comment is empty", "Comment is empty");
            var reference = Str(body, "ClientReferenceId");
            Comments.RemoveAll(x => x.EntityId == entityId && x.ClientReferenceId == reference);
            Comments.Add(new StoredComment { EntityId = entityId, ClientReferenceId = reference, UserId = user.UserId, ReceivedUtc = now, Body = body });
        }

        StoredTicket TicketByNumber(string number) =>
            Tickets.FirstOrDefault(t => t.TicketNumber == number)
            ?? throw new ServiceError(ServiceError.TicketNotFound, "No ticket has the number '" + number + "'");

        IEnumerable<JsonObject> AccessOf(int truckingCompanyId) =>
            Data.WellAccessData.Where(a => Int(a, "PrimaryTruckingCompanyId") == truckingCompanyId || Int(a, "HaulingCompanyId") == truckingCompanyId);

        HashSet<int> SharedWellIds(int truckingCompanyId) =>
            AccessOf(truckingCompanyId).SelectMany(a => a["WellIds"]?.AsArray().Select(n => (int)n) ?? Enumerable.Empty<int>()).ToHashSet();

        static string KeyOf(JsonObject body) =>
            Str(body, "ClientReferenceId") is string reference && reference.Length > 0 ? "ref:" + reference : "body:" + body.ToJsonString();

        // ---- changes to the seed at run time ----

        /// <summary>
        /// Adds or replaces a well with its tanks and shares it to a trucking company:
        /// {"Well": {WellDTO}, "Tanks": [TankDTO...], "TruckingCompanyId": n}.
        /// </summary>
        public JsonObject PutWell(JsonObject body)
        {
            var well = body["Well"] as JsonObject ?? throw new ServiceError(ServiceError.ValidationFailed, "Well is missing", "Well is missing");
            int wellId = Int(well, "WellId") ?? throw new ServiceError(ServiceError.ValidationFailed, "WellId is missing", "WellId is missing");
            var tanks = (body["Tanks"] as JsonArray)?.OfType<JsonObject>().ToList() ?? new List<JsonObject>();
            Data.Wells.RemoveAll(w => Int(w, "WellId") == wellId);
            Data.Wells.Add((JsonObject)well.DeepClone());
            var tankIds = tanks.Select(t => Int(t, "TankId")).ToHashSet();
            Data.Tanks.RemoveAll(t => tankIds.Contains(Int(t, "TankId")));
            foreach (var tank in tanks)
            {
                var copy = (JsonObject)tank.DeepClone();
                copy["WellId"] = wellId;
                Data.Tanks.Add(copy);
            }
            var numbers = tanks.Select(t => Str(t, "ResourceNumber")).Append(Str(well, "ResourceNumber")).ToHashSet();
            Removals.RemoveAll(r => numbers.Contains(r.ResourceNumber));
            if (Int(body, "TruckingCompanyId") is int trucker && !SharedWellIds(trucker).Contains(wellId))
            {
                var access = Data.WellAccessData.FirstOrDefault(a => Int(a, "PrimaryTruckingCompanyId") == trucker);
                if (access == null)
                    Data.WellAccessData.Add(access = new JsonObject { ["PrimaryTruckingCompanyId"] = trucker, ["WellIds"] = new JsonArray() });
                access["WellIds"].AsArray().Add(wellId);
            }
            return well;
        }

        /// <summary>Takes a well, its tanks and meters away; false when there is no such well.</summary>
        public bool DeleteWell(int wellId, DateTime now)
        {
            var well = Data.Wells.FirstOrDefault(w => Int(w, "WellId") == wellId);
            if (well == null)
                return false;
            Data.Wells.Remove(well);
            Remember("Well", well, now);
            foreach (var tank in Data.Tanks.Where(t => Int(t, "WellId") == wellId).ToList())
            {
                Data.Tanks.Remove(tank);
                Remember("Tank", tank, now);
            }
            foreach (var meter in Data.Meters.Where(m => Int(m, "WellId") == wellId).ToList())
            {
                Data.Meters.Remove(meter);
                Remember("Meter", meter, now);
            }
            foreach (var access in Data.WellAccessData)
            {
                var ids = access["WellIds"]?.AsArray();
                var left = ids?.Where(n => (int)n != wellId).Select(n => (JsonNode)(int)n).ToArray();
                if (left != null && left.Length != ids.Count)
                    access["WellIds"] = new JsonArray(left);
            }
            return true;
        }

        void Remember(string kind, JsonObject asset, DateTime now)
        {
            if (Str(asset, "ResourceNumber") is string number)
                Removals.Add(new Removal { Kind = kind, ResourceNumber = number, RemovedUtc = now });
        }

        public object State() => new
        {
            Data.Companies, Data.Devices, Data.Users, Data.Wells, Data.Tanks, Data.WellAccessData,
            Tickets, DeliveryTickets, Images, FreightCharges, Comments, ShopArrivals, VersionReports, Syncs, Signatures, Removals,
        };

        // ---- JSON helpers ----

        static JsonArray Array(IEnumerable<JsonObject> items) => new(items.Select(i => i.DeepClone()).ToArray());
        static JsonArray Array(IEnumerable<string> items) => new(items.Select(i => (JsonNode)i).ToArray());

        public static string Str(JsonObject o, string name) =>
            o?[name] is JsonValue v && v.GetValueKind() == JsonValueKind.String ? v.GetValue<string>() : null;

        public static int? Int(JsonObject o, string name) =>
            o?[name] is JsonValue v && v.GetValueKind() == JsonValueKind.Number && v.TryGetValue<int>(out var i) ? i : null;

        static decimal? Dec(JsonObject o, string name) =>
            o?[name] is JsonValue v && v.GetValueKind() == JsonValueKind.Number && v.TryGetValue<decimal>(out var d) ? d : null;

        static bool Bool(JsonObject o, string name) =>
            o?[name] is JsonValue v && v.GetValueKind() == JsonValueKind.True;
    }
}
