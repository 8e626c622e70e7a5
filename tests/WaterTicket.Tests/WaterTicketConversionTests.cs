/*
 * Tests both converter directions. SampleTicket builds a water ticket where every collection holds
 * at least one entry, and the first test checks how ModelToDtoConverter maps it and its delivery
 * ticket, comment, charges and image to DTOs. The second test deserializes a sync reply into
 * SyncAllDto and copies it into an AllDataDTO. It then checks how DtoToModelConverter turns that
 * into a WaterTicketServerDataCache plus per-well and per-tank company data lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SelveVia.Converters;
using SelveVia.Dto;
using SelveVia.Dto.Enums;
using SelveVia.Enums;
using SelveVia.Models;
using WaterTicket.Models;
using Xunit;

namespace WaterTicket.Tests
{
    public class WaterTicketConversionTests
    {
        /// <summary>
        /// Every time is derived from one fixed UTC save moment, so the expected strings in the
        /// tests follow from it. For example, the delivery stop is saved plus 2.5 hours.
        /// </summary>
        internal static WaterTicketModel SampleTicket()
        {
            var saved = new DateTime(2026, 3, 2, 15, 30, 0, DateTimeKind.Utc);
            var ticket = new WaterTicketModel
            {
                ClientReferenceId = "ref-1",
                SourceWellId = 11,
                SourceTankId = 21,
                CreatorCompanyId = 5,
                CreatorUserId = "77",
                PrimaryTruckingCompanyId = 6,
                ExpenseTicketConfigurationId = 3,
                ProductTypeId = 1,
                TruckId = 9,
                TruckNumber = "T-9",
                TrailerNumber = "TR-1",
                AfeLoe = "AFE1",
                TicketSaveTimeUtcTicks = saved.Ticks,
                TicketLookupTimeUtcTicks = saved.AddMinutes(-40).Ticks,
                TimeZoneModel = new TimeZoneModel { Abbreviation = "MT", Description = "", Offset = TimeSpan.FromHours(-7).Ticks },
                TimeEntryMode = TimeEntryMode.StartAndEndTimes,
                StartDateLocal = new DateTime(2026, 3, 2),
                StartTimeLocal = new TimeSpan(7, 15, 0),
                EndDateLocal = new DateTime(2026, 3, 2),
                EndTimeLocal = new TimeSpan(8, 30, 0),
                VolumeOrHeightEntered = EnterVolumeOrGaugeHeight.GaugeHeight,
                OpeningTankHeightInches = 120.5m,
                ClosingTankHeightInches = 60m,
                OpeningColorCutHeightInches = 2m,
                DestinationLocationType = ExpenseTicketLocationType.PredefinedFacility,
                DeliveryLocationNumber = "FAC-1",
                Comments = "slow pump",
                WitnessComment = "seen",
                PaperTicketNumbers = { new PaperTicketNumberModel { Number = "P-100" } },
                StartingValveSeals = { new Seal { SealValue = "S1", ValveType = SelveVia.Dto.ValveTypes.Sales, SealType = SelveVia.Dto.SealTypes.Open } },
                EndingValveSeals = { new Seal { SealValue = "S2", ValveType = SelveVia.Dto.ValveTypes.Sales, SealType = SelveVia.Dto.SealTypes.Close } },
                DisagreementComments = { new DisagreementCommentModelShared { Comments = "other tank", DisagreementType = "DeliveryLocation", CommentTimeUtc = saved } },
                RecordedTimedEvents = { new RecordedTimedEvent { EventType = TimedEventType.ArrivedAtShop, EventTimeUtc = saved.AddHours(3), WhenRecordedUtc = saved.AddHours(3), RecordMode = RecordMode.Manual } },
                DeliveryComments = { new DeliveryComment { CommentText = "left at gate", CommentTimeUtc = saved.AddHours(1) } },
                AdditionalFreightCharges =
                {
                    new AdditionalFreightChargesModel { Version = 1, ChainUp = true, HasLoadingDemurrage = true, LoadingDemurrageHours = 1.5m, LoadingDemurrageComments = "waited", CapturedDateTimeUtc = saved },
                    new AdditionalFreightChargesModel { Version = 0, Type = AdditionalFreightChargesType.Unloading, NumberOfHours = 2m, Comments = "line", CapturedDateTimeUtc = saved },
                },
                AssociatedImages = { new TicketImageModel { ImageAsByteArray = new byte[] { 1, 2, 3 }, TimeTakenUtc = saved, TicketImageNumber = 1 } },
            };
            // The delivery ticket is added after the initializer and is converted separately, with
            // an owning ticket number passed in.
            ticket.DeliveryTickets.Add(new WaterDeliveryTicket
            {
                ClientReferenceId = "ref-1-d1",
                DestinationLocationType = ExpenseTicketLocationType.Tank,
                DestinationTankId = 31,
                VolumeOrHeightEntered = EnterVolumeOrGaugeHeight.EnterVolume,
                TruckMeterVolume = 95.25m,
                StartUnloadingTimeUtc = saved.AddHours(2),
                StopUnloadingTimeUtc = saved.AddHours(2.5),
                SaveTimeUtc = saved.AddHours(2.5),
                Comments = "tank 31",
            });
            return ticket;
        }

        [Fact]
        public void AWaterTicketGoesToItsDtoWithDeliveryTicketsCommentsChargesAndImages()
        {
            var converter = new ModelToDtoConverter();
            // The sample is a child of a parent with ServerKey 400, which the DTO must report as
            // ParentTicketKey.
            var parent = new WaterTicketModel { ServerKey = 400 };
            var ticket = SampleTicket();
            parent.Children.Add(ticket);

            // The company passed here supplies ProducerCompanyId 42. The ticket's own
            // CreatorCompanyId 5 becomes CompanyId.
            var dto = converter.ToDto(ticket, parent, new Company { CompanyId = 42 });

            Assert.Equal("ref-1", dto.ClientReferenceId);
            Assert.Equal(42, dto.ProducerCompanyId);
            Assert.Equal(11, dto.Well);
            Assert.Equal(21, dto.SourceTankId);
            Assert.Equal(400, dto.ParentTicketKey);
            Assert.Equal(5, dto.CompanyId);
            Assert.Equal(6, dto.PrimaryTruckingCompanyId);
            Assert.Equal(3, dto.ExpenseTicketConfigurationId);
            Assert.Equal("2026-03-02T07:15:00", dto.HaulStartDateTimeLocalToWell);
            Assert.Equal(75, dto.TotalHaulMinutes);
            Assert.Equal(120.5m, dto.OpeningTankHeightInches);
            Assert.Equal("FAC-1", dto.DestinationPredefinedFacilityNumber);
            Assert.Equal("P-100", dto.PaperTicketNumber);
            Assert.Equal("seen", dto.WitnessComments);
            Assert.Equal(TimeSpan.FromHours(-7).Ticks, dto.LocalTimeOffset.Offset);
            // Starting seals come before ending seals in the DTO's single seal list.
            Assert.Equal(new[] { "S1", "S2" }, dto.Seals.Select(item => item.SealValue));
            Assert.Equal("other tank", dto.DisagreementComments.Single().Comment);
            // The save and lookup times ride along as timed events next to the arrival.
            Assert.Equal(new[] { TimedEventType.ArrivedAtShop, TimedEventType.SaveTime, TimedEventType.LeaseLookUp }, dto.RecordedTimedEvents.Select(item => item.EventType));
            // Index 1 is the SaveTime event, formatted as a round-trip UTC string of the 15:30
            // save moment.
            Assert.Equal("2026-03-02T15:30:00.0000000Z", dto.RecordedTimedEvents[1].EventTimeUtc);

            var delivery = converter.ToDto(ticket.DeliveryTickets[0], "WT-400");
            Assert.Equal("WT-400", delivery.OwningSelveViaTicketNumber);
            Assert.Equal(31, delivery.DestinationTankId);
            Assert.Equal(95.25m, delivery.TruckMeterVolume);
            // The stop time is saved plus 2.5 hours, so 15:30 becomes 18:00 UTC.
            Assert.Equal("2026-03-02T18:00:00.0000000Z", delivery.StopUnloadingDateTimeUtc);

            // The server key is set before converting the comment because the comment's EntityId
            // is taken from the owning ticket.
            ticket.ServerKey = 401;
            var comment = converter.ToDto(ticket.DeliveryComments[0], ticket);
            Assert.Equal(401, comment.EntityId);
            Assert.Equal("left at gate", comment.Comment);
            Assert.Equal((int)SelveVia.Models.Enums.TicketType.WaterTicket, comment.TicketType);
            // Converting the same comment twice gives the same ClientReferenceId, so it does not
            // change between conversions.
            Assert.Equal(comment.ClientReferenceId, converter.ToDto(ticket.DeliveryComments[0], ticket).ClientReferenceId);

            var charge = converter.ToDto(ticket.AdditionalFreightCharges[0]);
            Assert.True(charge.ChainUp && charge.HasLoadingDemurrage);
            Assert.Equal(1.5m, charge.LoadingDemurrageHours);
            var oldCharge = converter.ToOldDto(ticket.AdditionalFreightCharges[1]);
            Assert.Equal(AdditionalFreightChargesType.Unloading, oldCharge.Type);
            Assert.Equal(2m, oldCharge.NumberOfHours);

            var image = converter.ToDto(ticket.AssociatedImages[0]);
            // The image string decodes as base64 back to the original three bytes.
            Assert.Equal(new byte[] { 1, 2, 3 }, Convert.FromBase64String(image.ImageAsCompressedString));
            Assert.Equal(ticket.AssociatedImages[0].TimeTakenUtc.Ticks.ToString(), image.TimeTakenUtcTicks);
        }

        [Fact]
        public void ASyncReplyBecomesTheServerDataCacheWithTheCompanyWellAndTankData()
        {
            // The reply holds company data for well 99, which is absent from Wells, and a
            // delivery-location meter next to the well meter. This exercises how the converter
            // treats data that points outside the lists.
            const string reply = @"{
                ""Companies"": [ { ""CompanyId"": 42, ""CompanyName"": ""Producer A"", ""CompanyType"": ""Producer"" } ],
                ""Wells"": [ { ""WellId"": 11, ""Name"": ""Pad 11"", ""CompanyId"": 42, ""TimeZoneId"": 3, ""ResourceNumber"": ""W11"" } ],
                ""Tanks"": [ { ""TankId"": 21, ""WellId"": 11, ""TankValue"": ""BC21"", ""ProducerId"": ""T-1"", ""IsWater"": true } ],
                ""CompanyWellData"": [ { ""CompanyId"": 6, ""WellId"": 11, ""ReferenceValue"": ""L-11"" }, { ""CompanyId"": 6, ""WellId"": 99, ""ReferenceValue"": ""L-99"" } ],
                ""CompanyTankData"": [ { ""CompanyId"": 6, ""TankId"": 21, ""ReferenceValue"": ""PT-21"" } ],
                ""WellAccessData"": [ { ""PrimaryTruckingCompanyId"": 6, ""WellIds"": [ 11 ] } ],
                ""ProductTypes"": [ { ""ProductTypeId"": 12, ""StringId"": ""T_NoProductType_WaterProductType"" } ],
                ""CrudeTypes"": [ { ""CrudeTypeId"": 2, ""Name"": ""YEL"", ""Ordering"": 2, ""IsActive"": true } ],
                ""Meters"": [ { ""MeterId"": 1, ""WellId"": 11 } ],
                ""DeliveryLocationSync"": { ""DeliveryLocationMeters"": [ { ""MeterId"": 2, ""DeliveryLocationId"": 8 } ], ""DeliveryLocations"": [ { ""DeliveryLocationId"": 8, ""DestinationName"": ""Terminal"", ""ReferenceValue"": ""D-8"" } ] },
                ""PredefinedFacilities"": [ { ""OwnerCompanyId"": 42, ""FacilityName"": ""SWD 1"", ""ResourceNumber"": ""FAC-1"", ""FacilityOperator"": ""Ops"" } ],
                ""ExpenseTicketConfigurations"": [ { ""ExpenseTicketConfigurationId"": 3, ""ProducerId"": 42, ""TruckingCompanyNumber"": ""6"", ""ProductTypeDefaultId"": 1 } ],
                ""LoadRequests"": [ { ""LoadRequestId"": 70, ""WellId"": 11, ""AssignedDriverUserId"": 77, ""CreatedDateTimeUtc"": ""2026-03-01T10:00:00Z"" } ],
                ""LastSync"": { ""LastSyncFilters"": ""company:6"", ""LastAssetSyncTimeUtc"": ""2026-03-02T16:00:00Z"", ""LastDocumentSyncTimeUtc"": ""2026-03-02T16:00:01Z"" }
            }";
            // TruckInfo is set before AssignValuesFrom, and the cache must still carry its
            // emergency number afterwards.
            var allData = new AllDataDTO { TruckInfo = new TruckInfoDTO { CompanyName = "Hauler", EmergencyNumber = "911" } };
            allData.AssignValuesFrom(JsonConvert.DeserializeObject<SyncAllDto>(reply));

            // The converter returns the cache together with two lookups of company data keyed by
            // well id and by tank id.
            var (cache, wells, tanks) = new DtoToModelConverter().ToModel<WaterTicketServerDataCache>(allData);

            var well = cache.Wells.Single();
            Assert.Equal(42, well.CompanyId);
            Assert.Equal("L-11", well.CompanyWellData.Single().PurchaserLeaseNumber);
            // Company data for well 99 is kept in the lookup even though the cache has no well 99.
            Assert.Equal("L-99", wells[99].Single().PurchaserLeaseNumber);
            Assert.Equal("BC21", cache.Tanks.Single().Barcode);
            Assert.Equal("PT-21", tanks[21].Single().PurchaserTankNumber);
            // The tank's CompanyTankData is the same list instance as the lookup entry, not a
            // copy.
            Assert.Same(tanks[21], cache.Tanks.Single().CompanyTankData);
            Assert.True(cache.WellAccessList.Single().ContainsWell(11));
            Assert.Equal(CompanyType.Producer, cache.Companies.Single().CompanyTypeAsEnum);
            Assert.Equal(2, cache.CrudeTypes.Single().ServerKey);
            // Meter 1 from Meters and meter 2 from the delivery-location meters end up in one
            // list, in that order.
            Assert.Equal(new[] { 1, 2 }, cache.Meters.Select(item => item.MeterId));
            Assert.Equal("D-8", cache.DeliveryLocations.Single().PurchaserDestinationNumber);
            Assert.Equal("Ops", cache.WaterTicketDeliveryLocations.Single().FacilityOperator);
            // The string trucking company number "6" becomes the integer 6, and
            // ProductTypeDefaultId maps to ProductTypeIdDefault.
            Assert.Equal(6, cache.ExpenseTicketConfigurations.Single().TruckingCompanyId);
            Assert.Equal(1, cache.ExpenseTicketConfigurations.Single().ProductTypeIdDefault);
            Assert.Equal(77, cache.LoadRequests.Single().AssignedDriverUserId);
            Assert.Equal("911", cache.TruckInfo.EmergencyNumber);
            Assert.Equal("company:6", cache.LastSyncRecord.FullSyncFilters);
            // The full sync date is the asset sync time at 16:00:00, not the document sync time
            // one second later.
            Assert.Equal(new DateTime(2026, 3, 2, 16, 0, 0, DateTimeKind.Utc), cache.LastSyncRecord.FullSyncDate);
            // Lists the reply leaves out are empty, not null.
            Assert.Empty(cache.States);
            Assert.Empty(cache.Trucks);
        }
    }
}
