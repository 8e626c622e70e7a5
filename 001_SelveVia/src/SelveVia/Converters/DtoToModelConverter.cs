/*
 * Maps server DTOs onto the app's models, copying fields one to one and renaming or deriving a
 * few. The generic ToModel builds a whole server data cache from a sync reply. It hands wells,
 * tanks, meters, expense configurations, delivery locations, load requests and gauger tickets to
 * the per-type overloads. ConvertAll turns every list the server leaves null into an empty list,
 * so the cache never holds null lists. Company well and tank references are grouped by id before
 * the wells and tanks are built, so each model gets its own references. Gauger seals are routed to
 * model properties by a valve and seal type switch, and the class keeps no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelveVia.Dto;
using SelveVia.DTOs;
using SelveVia.Models;

namespace SelveVia.Converters
{
    /// <summary>
    /// Turns what the server sends into the models the app stores. Lists the server leaves out
    /// become empty lists.
    /// </summary>
    public class DtoToModelConverter
    {
        public DetailedInformationModel ToModel(DetailedInformationDTO dto)
        {
            // The response code is cast straight from the DTO's number. A missing validation
            // result stays null, while a present one with no faults gets an empty fault list.
            return new DetailedInformationModel
            {
                DetailedInformation = dto.DetailedInformation,
                ResponseCode = (ServiceExceptionResponseCode)dto.ResponseCode,
                ResponseCodeDescription = dto.ResponseCodeDescription,
                ResponseCodeDetail = dto.ResponseCodeDetail,
                ValidationResult = dto.ValidationResult == null ? null : new ValidationResultModel
                {
                    Faults = dto.ValidationResult.Faults?.ToList() ?? new List<ValidationFaultDto>(),
                },
            };
        }

        /// <summary>
        /// The company data of a sync reply as a server data cache, with the companies' well and tank
        /// references also by well and tank id (for wells and tanks the reply leaves out).
        /// </summary>
        public (T cache, Dictionary<int, List<CompanyWellData>> wells, Dictionary<int, List<CompanyTankData>> tanks) ToModel<T>(AllDataDTO dto)
            where T : TruckerServerDataCache, new()
        {
            // Grouping by well id gives unique keys, so ToDictionary cannot hit a duplicate. For
            // example, rows (well 5, company 1), (well 5, company 2) and (well 9, company 1) give
            // {5: two entries, 9: one}. Each ReferenceValue becomes the purchaser lease number,
            // and a null list gives an empty dictionary.
            var wellData = (dto.CompanyWellData ?? new List<CompanyWellDataDto>())
                .GroupBy(item => item.WellId)
                .ToDictionary(group => group.Key, group => group.Select(item => new CompanyWellData { CompanyId = item.CompanyId, PurchaserLeaseNumber = item.ReferenceValue }).ToList());
            // Same grouping as for wells, keyed by tank id, with each ReferenceValue becoming the
            // purchaser tank number.
            var tankData = (dto.CompanyTankData ?? new List<CompanyTankDataDto>())
                .GroupBy(item => item.TankId)
                .ToDictionary(group => group.Key, group => group.Select(item => new CompanyTankData { CompanyId = item.CompanyId, PurchaserTankNumber = item.ReferenceValue }).ToList());

            // The new() constraint lets any cache type with a parameterless constructor be filled.
            // Every list below goes through ConvertAll, so it is empty rather than null when the
            // reply omits it.
            var cache = new T
            {
                Companies = ConvertAll(dto.Companies, item => new Company { CompanyId = item.CompanyId, CompanyName = item.CompanyName, CompanyType = item.CompanyType }),
                Counties = ConvertAll(dto.Counties, item => new County { CountyId = item.CountyId, CountyName = item.CountyName, StateId = item.StateId }),
                Fields = ConvertAll(dto.Fields, item => new Field { FieldId = item.FieldId, FieldName = item.FieldName }),
                States = ConvertAll(dto.States, item => new State { StateId = item.StateId, StateDesc = item.StateDesc, StateAbbreviation = item.StateAbbreviation }),
                Wells = ConvertAll(dto.Wells, item => ToModel(item, wellData)),
                Tanks = ConvertAll(dto.Tanks, item => ToModel(item, tankData)),
                Meters = ConvertAll(dto.Meters, ToModel),
                TankTypes = ConvertAll(dto.TankTypes, item => new TankType
                {
                    TankTypeId = item.TankTypeId,
                    TankDescription = item.TankDescription,
                    Increment = item.Increment,
                    HeightInFeet = item.HeightInFeet ?? 0,
                    VolumeInBarrels = item.Barrels ?? 0,
                }),
                WellAccessList = ConvertAll(dto.WellAccessData, item => new WellAccess
                {
                    FirstPurchasingMarketerCompanyId = item.FirstPurchasingMarketerCompanyId,
                    PrimaryTruckingCompanyId = item.PrimaryTruckingCompanyId,
                    HaulingCompanyId = item.HaulingCompanyId,
                    WellIds = item.WellIds ?? new int[0],
                }),
                Materials = ConvertAll(dto.Materials, item => new Material
                {
                    MaterialId = item.MaterialId,
                    MaterialDesc = item.MaterialDesc,
                    UnNumber = item.UnNumber,
                    IsLiquidPetroleumGas = item.IsLiquidPetroleumGas,
                    CanBeHauledOnExpenseTicket = item.CanBeHauledOnExpenseTicket,
                    DataBaseOrdering = item.Ordering,
                    IsActive = item.IsActive,
                }),
                CrudeTypes = ConvertAll(dto.CrudeTypes, item => new CrudeTypeModel { ServerKey = item.CrudeTypeId, Name = item.Name, Ordering = item.Ordering, IsActive = item.IsActive }),
                ProductTypes = ConvertAll(dto.ProductTypes, item => new ProductType
                {
                    ProductTypeId = item.ProductTypeId,
                    Description = item.Description,
                    StringId = item.StringId,
                    ColorCutRequirement = item.ColorCutRequirement,
                    IsSelectableOnTicketCreation = item.IsSelectableOnTicketCreation,
                    RequiresMaterialSelection = item.RequiresMaterialSelection,
                }),
                Trucks = ConvertAll(dto.Trucks, item => new TruckModel { TruckId = item.TruckId, TruckNumber = item.TruckNumber, MeterId = item.MeterId }),
                GaugerUserSyncs = ConvertAll(dto.SharedGaugerUsers, item => new UserDownload { UserId = item.UserId, FirstName = item.FirstName, LastName = item.LastName, CompanyId = item.CompanyId }),
                ExpenseTicketConfigurations = ConvertAll(dto.ExpenseTicketConfigurations, ToModel),
                DeliveryLocations = ConvertAll(dto.DeliveryLocationSync?.DeliveryLocations, ToModel),
                WaterTicketDeliveryLocations = ConvertAll(dto.PredefinedFacilities, item => new WaterTicketDeliveryLocation
                {
                    OwnerCompanyId = item.OwnerCompanyId,
                    FacilityName = item.FacilityName,
                    ResourceNumber = item.ResourceNumber,
                    FacilityOperator = item.FacilityOperator,
                }),
                LoadRequests = ConvertAll(dto.LoadRequests, ToModel),
                GaugerTickets = ConvertAll(dto.GaugerTickets, ToModel),
                TruckInfo = dto.TruckInfo == null ? null : new TruckInfoModel
                {
                    CompanyAddress = dto.TruckInfo.CompanyAddress,
                    CompanyName = dto.TruckInfo.CompanyName,
                    CompanyPhoneNumber = dto.TruckInfo.CompanyPhoneNumber,
                    EmergencyNumber = dto.TruckInfo.EmergencyNumber,
                },
                LastSyncRecord = dto.LastSync == null ? null : new SyncRecord
                {
                    FullSyncDate = dto.LastSync.LastAssetSyncTimeUtc.FromIso8601Nullable(),
                    QuickSyncDate = dto.LastSync.LastDocumentSyncTimeUtc.FromIso8601Nullable() ?? default(DateTime),
                    FullSyncFilters = dto.LastSync.LastSyncFilters,
                },
            };

            // Meters at delivery locations come in their own list; they are meters all the same.
            cache.Meters.AddRange(ConvertAll(dto.DeliveryLocationSync?.DeliveryLocationMeters, ToModel));

            // The returned dictionaries hold the same list objects attached to the wells and
            // tanks, so a change to one of those lists is seen through both.
            return (cache, wellData, tankData);
        }

        /// <summary>
        /// The well-specific overload. A well without company references gets its own new empty
        /// list rather than null.
        /// </summary>
        public Well ToModel(WellDTO dto, Dictionary<int, List<CompanyWellData>> companyWellData)
        {
            return new Well
            {
                WellId = dto.WellId,
                API = dto.API,
                Name = dto.Name,
                FieldId = dto.FieldId,
                LeaseIdentifier = dto.LeaseIdentifier,
                Section = dto.Section,
                Township = dto.Township,
                Range = dto.Range,
                RouteId = dto.RouteId,
                CountyId = dto.CountyId,
                FMP = dto.FMP,
                CompanyId = dto.CompanyId,
                Area = dto.Area,
                Quadrants = dto.Quadrants,
                COC = dto.COC,
                Lat = dto.Lat,
                Lon = dto.Lon,
                IsMetered = dto.IsMetered,
                CrudeTypeId = dto.CrudeTypeId,
                TurnByTurnDirections = dto.TurnByTurnDirections,
                ResourceNumber = dto.ResourceNumber,
                TimeZoneId = dto.TimeZoneId,
                CompanyWellData = companyWellData.TryGetValue(dto.WellId, out var data) ? data : new List<CompanyWellData>(),
            };
        }

        /// <summary>
        /// The tank's TankValue is stored as its Barcode. A tank without company references gets
        /// its own new empty list.
        /// </summary>
        public Tank ToModel(TankDTO dto, Dictionary<int, List<CompanyTankData>> companyTankData)
        {
            return new Tank
            {
                TankId = dto.TankId,
                Barcode = dto.TankValue,
                WellId = dto.WellId,
                TankTypeId = dto.TankTypeId,
                ProducerId = dto.ProducerId,
                IncrementDenominator = dto.IncrementDenominator,
                AfeLoe = dto.AfeLoe,
                IsWater = dto.IsWater,
                ResourceNumber = dto.ResourceNumber,
                CompanyTankData = companyTankData.TryGetValue(dto.TankId, out var data) ? data : new List<CompanyTankData>(),
            };
        }

        public Meter ToModel(MeterDTO dto)
        {
            // A field-for-field copy of the meter flags and identifiers. It is used for both well
            // meters and delivery location meters.
            return new Meter
            {
                MeterId = dto.MeterId,
                WellId = dto.WellId,
                DeliveryLocationId = dto.DeliveryLocationId,
                MeterName = dto.MeterName,
                HasGrossVolume = dto.HasGrossVolume,
                HasNetVolume = dto.HasNetVolume,
                HasOpenMeter = dto.HasOpenMeter,
                HasCloseMeter = dto.HasCloseMeter,
                HasBSW = dto.HasBSW,
                HasMeterFactor = dto.HasMeterFactor,
                HasCompressionFactor = dto.HasCompressionFactor,
                HasCorrectionFactor = dto.HasCorrectionFactor,
                HasObsGravity = dto.HasObsGravity,
                HasActualGravity = dto.HasActualGravity,
                HasSpecificGravity = dto.HasSpecificGravity,
                HasObsTemp = dto.HasObsTemp,
                HasAverageTemp = dto.HasAverageTemp,
                HasBarrels = dto.HasBarrels,
                HasGallons = dto.HasGallons,
                GrindoutRequired = dto.GrindoutRequired,
                CalculationPlanId = dto.CalculationPlanId,
                IsDisabled = dto.IsDisabled,
                ProvedMeterFactor = dto.ProvedMeterFactor,
                HasMiles = dto.HasMiles,
                HasTareWeight = dto.HasTareWeight,
                HasGrossWeight = dto.HasGrossWeight,
                HasUnloadedWeight = dto.HasUnloadedWeight,
                HasNetWeight = dto.HasNetWeight,
                HasBillableBarrels = dto.HasBillableBarrels,
                ResourceNumber = dto.ResourceNumber,
                SerialNumber = dto.SerialNumber,
            };
        }

        public ExpenseTicketConfiguration ToModel(ExpenseTicketConfigurationDto dto)
        {
            // A field-for-field copy, except that the server's ProductTypeDefaultId lands in
            // ProductTypeIdDefault.
            return new ExpenseTicketConfiguration
            {
                ExpenseTicketConfigurationId = dto.ExpenseTicketConfigurationId,
                ProducerId = dto.ProducerId,
                TruckingCompanyId = dto.TruckingCompanyId,
                Name = dto.Name,
                TruckNumberFlags = dto.TruckNumberFlags,
                TruckNumberDefault = dto.TruckNumberDefault,
                TrailerNumberFlags = dto.TrailerNumberFlags,
                TrailerNumberDefault = dto.TrailerNumberDefault,
                AfeLoeNumberFlags = dto.AfeLoeNumberFlags,
                SealsFlags = dto.SealsFlags,
                VolumeMeasurementFlags = dto.VolumeMeasurementFlags,
                VolumeMeasurementMode = dto.VolumeMeasurementMode,
                ClosingColorCutFlags = dto.ClosingColorCutFlags,
                TimeMeasurementFlags = dto.TimeMeasurementFlags,
                TimeMeasurementMode = dto.TimeMeasurementMode,
                ProductTypeFlags = dto.ProductTypeFlags,
                ProductTypeIdDefault = dto.ProductTypeDefaultId,
            };
        }

        public DeliveryConfigurationModel ToModel(DeliveryLocationDTO dto)
        {
            // The server's RailCarNumberRequired becomes RecordRailCarNumber, and ReferenceValue
            // becomes the purchaser destination number.
            return new DeliveryConfigurationModel
            {
                DeliveryLocationId = dto.DeliveryLocationId,
                TimeZoneId = dto.TimeZoneId,
                MarketerCompanyId = dto.MarketerCompanyId,
                PrimaryTruckingCompanyId = dto.PrimaryTruckingCompanyId,
                DeliveryLocationAccountOfId = dto.DeliveryLocationAccountOfId,
                OffloadInstructions = dto.OffloadInstructions,
                RecordRailCarNumber = dto.RailCarNumberRequired,
                Latitude = dto.Latitude,
                Longitude = dto.Longitude,
                DestinationName = dto.DestinationName,
                FacilityOperator = dto.FacilityOperator,
                ShareFullTicketDetails = dto.ShareFullTicketDetails,
                CountyName = dto.CountyName,
                StateId = dto.StateId,
                AccountOfCompanyName = dto.AccountOfCompanyName,
                PurchaserDestinationNumber = dto.ReferenceValue,
            };
        }

        /// <summary>
        /// Ticks are kept as they come; the creation time is read as ISO 8601.
        /// </summary>
        public LoadRequestModel ToModel(LoadRequestDto dto)
        {
            // IsMetered follows from a meter id being present, and IsCancelled from a cancelled
            // date being present. The available-date ticks keep their kind, unspecified for the
            // local value and UTC for the UTC one. Comment times prefer the ISO 8601 string and
            // fall back to the ticks. A missing creation time leaves EntryEndDate at
            // default(DateTime). A few fields are renamed: EstimatedBarrels to EstimatedValue,
            // HaulingTruckingCompanyId to HaulingCompanyId and IsProvingLoad to
            // IsMeterProvingLoad.
            return new LoadRequestModel
            {
                ServerKey = dto.LoadRequestId,
                SelveViaLoadRequestNumber = dto.SelveViaLoadRequestNumber,
                OrderNumber = dto.OrderNumber,
                OilOrExpense = dto.OilOrExpense,
                IsMetered = dto.MeterId.HasValue,
                MeterId = dto.MeterId,
                TankId = dto.TankId,
                WellId = dto.WellId,
                CrudeTypeId = dto.CrudeTypeId,
                ProductTypeId = dto.ExpenseProductType,
                PullDate = dto.PullDate,
                PullDateUtc = dto.PullDateUtc,
                IncludePullTime = dto.IncludePullTime,
                IsPriorityLoad = dto.IsPriorityLoad,
                DateAvailable = dto.AvailableDateTicks.HasValue ? new DateTime(dto.AvailableDateTicks.Value) : (DateTime?)null,
                DateAvailableUtc = dto.AvailableDateUtcTicks.HasValue ? new DateTime(dto.AvailableDateUtcTicks.Value, DateTimeKind.Utc) : (DateTime?)null,
                IncludeAvailableTime = dto.IncludeAvailableTime,
                EstimatedValue = dto.EstimatedBarrels,
                StrapOnCallInches = dto.StrapOnCallInches,
                InchesDay = dto.InchesDay,
                BarrelsPerDay = dto.BarrelsPerDay,
                Temperature = dto.Temperature,
                TruckTypeId = dto.TruckTypeId,
                IsWitnessed = dto.IsWitnessed,
                LoadRequestComments = ConvertAll(dto.LoadRequestComments, item => new LoadRequestCommentModel
                {
                    LoadRequestCommentId = item.LoadRequestCommentId,
                    Comment = item.Comment,
                    LoadRequestId = item.LoadRequestId,
                    CommentUserId = item.CommentUserId,
                    CommentDateTimeLocal = item.CommentDateTimeLocal.FromIso8601Nullable() ?? new DateTime(item.CommentDateTimeLocalTicks),
                    CommentDateTimeLocalTicks = item.CommentDateTimeLocalTicks,
                    CommentDateTimeUtc = item.CommentDateTimeUtc.FromIso8601Nullable() ?? new DateTime(item.CommentDateTimeUtcTicks, DateTimeKind.Utc),
                    CommentDateTimeUtcTicks = item.CommentDateTimeUtcTicks,
                }),
                EntryEndDate = dto.CreatedDateTimeUtc.FromIso8601Nullable() ?? default(DateTime),
                MarketingCompanyId = dto.MarketingCompanyId,
                TruckingCompanyId = dto.TruckingCompanyId,
                HaulingCompanyId = dto.HaulingTruckingCompanyId,
                GaugingCompanyId = dto.GaugerCompanyId,
                AssignedMarketerDate = dto.AssignedMarketerDate,
                AssignedTruckingDate = dto.AssignedTruckingDate,
                CreatedByUserDisplayName = dto.CreatedByUserDisplayName,
                CreatedByUserPhoneNumber = dto.CreatedbyUserPhoneNumber,
                AssignedGaugerUserId = dto.AssignedGaugerUserId,
                AssignedDriverUserId = dto.AssignedDriverUserId,
                CreatedByUserId = dto.CreatedByUserId,
                OilDeliveryLocationAccountOfId = dto.DeliveryLocationAccountOfId,
                DestinationDescription = dto.DestinationDescription,
                AccountOf = dto.AccountOf,
                FacilityOperator = dto.FacilityOperator,
                DestinationLocationType = dto.DestinationLocationType,
                DestinationPredefinedFacilityNumber = dto.DestinationPredefinedFacilityNumber,
                DestinationTankId = dto.DestinationTankId,
                CancelledDate = dto.CancelledDate,
                CancelledByUserId = dto.CancelledByUserId,
                CancellationComments = dto.CancellationComments,
                CreatedFromLoadRequestId = dto.CreatedFromLoadRequestId,
                AssociatedSelveViaTicketNumber = dto.AssociatedSelveViaTicketNumber,
                IsCancelled = dto.CancelledDate.HasValue,
                IsMeterProvingLoad = dto.IsProvingLoad,
                EditLockToken = dto.EditLockToken,
                TruckId = dto.TruckId,
                TrailerNumber = dto.TrailerNumber,
                GaugerRequired = dto.GaugerRequired,
                GaugedByTruckingCompany = dto.GaugedByTruckingCompany,
                TruckingCompanyName = dto.TruckingCompanyName,
                TruckingDriverFullName = dto.TruckingDriverFullName,
                TicketConfigurationId = dto.TicketConfigurationId,
                AfeLoe = dto.AfeLoe,
            };
        }

        /// <summary>
        /// A gauger's opening gauge: its grind-out values, opening height and seals (each seal goes
        /// to the property of its valve and seal type).
        /// </summary>
        public GaugerTicketModelBase ToModel(GaugerTicketDTO dto)
        {
            // Marked as sent because it came from the server. The first purchasing marketer wins
            // over the marketer when both are set. A missing grind-out or measure leaves those
            // values null, and the lookup and save times are kept as ticks.
            var model = new GaugerTicketModelBase
            {
                HasBeenSent = true,
                ServerKey = dto.GaugedDataId,
                ParentLoadRequest = dto.LoadRequestId,
                PurchasingCompany = dto.FirstPurchasingMarketerCompanyId ?? dto.MarketerCompanyId,
                Well = dto.WellId,
                Tank = dto.TankId,
                ObservedGravity = dto.GrindOut?.ObsGravity,
                ObservedTemperature = dto.GrindOut?.ObsTemp,
                BswPercentage = dto.GrindOut?.BswPercentage,
                BswDepthInInches = dto.GrindOut?.BswDepthInInches,
                OpeningTankInches = dto.Measure?.TotalInches,
                OpeningTankTemperature = dto.Measure?.Temperature,
                Comments = dto.EmbeddedComment,
                Witness = dto.WitnessComment,
                SendToWitnessEmail = dto.SendToWitnessEmail,
                TicketStartTimeUtcTicks = dto.LookUpDateTime,
                TicketSaveTimeUtcTicks = dto.SaveTime,
                CrudeType = dto.CrudeTypeId,
                IsValid = dto.IsValid,
                GaugerFirstName = dto.GaugerFirstName,
                GaugerLastName = dto.GaugerLastName,
            };

            // A missing seal list leaves every seal property unset.
            foreach (var seal in dto.Seals ?? new List<SealDTO>())
            {
                SetSeal(model, seal.ValveType, seal.SealType, seal.SealValue);
            }

            return model;
        }

        private static void SetSeal(GaugerTicketModelBase model, ValveTypes valveType, SealTypes sealType, string value)
        {
            // Matches on the valve and seal type together. For example, (Production, Open) sets
            // ProductionValveOpenSeal. Pairs with no case, such as a sales valve existing seal,
            // are ignored, and a later seal with the same pair overwrites an earlier one.
            switch ((valveType, sealType))
            {
                case (ValveTypes.Sales, SealTypes.Open): model.SalesValveOpenSeal = value; break;
                case (ValveTypes.Sales, SealTypes.Close): model.SalesValveCloseSeal = value; break;
                case (ValveTypes.Production, SealTypes.Existing): model.ProductionValveExistingSeal = value; break;
                case (ValveTypes.Production, SealTypes.Close): model.ProductionValveCloseSeal = value; break;
                case (ValveTypes.Production, SealTypes.Open): model.ProductionValveOpenSeal = value; break;
                case (ValveTypes.EqualizationOverflowLeft, SealTypes.Existing): model.EqualizingOverflowLeftValveExistingSeal = value; break;
                case (ValveTypes.EqualizationOverflowLeft, SealTypes.Close): model.EqualizingOverflowLeftValveClosingSeal = value; break;
                case (ValveTypes.EqualizationOverflowLeft, SealTypes.Open): model.EqualizingOverflowLeftValveOpeningSeal = value; break;
                case (ValveTypes.EqualizationOverflowRight, SealTypes.Existing): model.EqualizingOverflowRightValveExistingSeal = value; break;
                case (ValveTypes.EqualizationOverflowRight, SealTypes.Close): model.EqualizingOverflowRightValveClosingSeal = value; break;
                case (ValveTypes.EqualizationOverflowRight, SealTypes.Open): model.EqualizingOverflowRightValveOpeningSeal = value; break;
                case (ValveTypes.Recycle, SealTypes.Existing): model.RecycleValveExistingSeal = value; break;
                case (ValveTypes.Recycle, SealTypes.Close): model.RecycleValveClosingSeal = value; break;
                case (ValveTypes.Recycle, SealTypes.Open): model.RecycleValveOpeningSeal = value; break;
                case (ValveTypes.Drain, SealTypes.Existing): model.DrainValveExistingSeal = value; break;
            }
        }

        private static List<TModel> ConvertAll<TDto, TModel>(IEnumerable<TDto> dtos, Func<TDto, TModel> convert)
        {
            // A null source gives a new empty list. Otherwise each item is converted in order into
            // a new list.
            return dtos?.Select(convert).ToList() ?? new List<TModel>();
        }
    }
}
