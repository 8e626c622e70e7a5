/*
 * Maps stored ticket models to the DTOs sent to the server: water tickets, delivery tickets,
 * comments, freight charges, images, seals and timed events. The two ticket kinds share FillBase
 * for the tank, seal and destination fields. Nested items of a water ticket, such as its seals,
 * timed events and disagreement comments, are turned into DTOs as the ticket is built. Dates leave
 * as ISO 8601 strings through ToIso8601, local haul times as sortable strings, and several missing
 * ids as 0. The water ticket path also looks up the creator's API key through the container and
 * adds SaveTime and LeaseLookUp events from stored ticks when the ticket holds none of that type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelveVia.Dto;
using SelveVia.DTOs;
using SelveVia.Interfaces;
using SelveVia.Models;
using SelveVia.Models.Enums;

namespace SelveVia.Converters
{
    /// <summary>
    /// Turns the models the app stores into the DTOs it sends. Times go out as ISO 8601 UTC.
    /// </summary>
    public class ModelToDtoConverter
    {
        /// <summary>
        /// The comment goes to the parent ticket's server entity; the client reference is the
        /// parent's reference and the comment time, so a resent comment is known again.
        /// </summary>
        public DeliveryCommentDTO ToDto(DeliveryComment deliveryComment, WaterTicketModel parentTicket)
        {
            // With no parent the interpolation gives an empty prefix, so the reference is just "-"
            // and the ticks. With parent reference "ABC" the result is "ABC-" followed by the
            // comment time's ticks. EntityId falls back to the comment's own WaterTicketId when
            // the parent is null or has no ServerKey.
            return new DeliveryCommentDTO
            {
                ClientReferenceId = $"{parentTicket?.ClientReferenceId}-{deliveryComment.CommentTimeUtc.Ticks}",
                Comment = deliveryComment.CommentText,
                EntityId = parentTicket?.ServerKey ?? deliveryComment.WaterTicketId,
                CommentDateTimeUtc = deliveryComment.CommentTimeUtc.ToIso8601(),
                TicketType = (int)TicketType.WaterTicket,
            };
        }

        /// <summary>
        /// Copies the model field for field for version 1 and later. Type, NumberOfHours and
        /// Comments are not sent here; only ToOldDto carries them.
        /// </summary>
        public AdditionalFreightChargesDto ToDto(AdditionalFreightChargesModel model)
        {
            return new AdditionalFreightChargesDto
            {
                Version = model.Version,
                CapturedDateTimeUtc = model.CapturedDateTimeUtc.ToIso8601(),
                CapturedDateTimeLocal = model.CapturedDateTimeLocal.ToIso8601(),
                ChainUp = model.ChainUp,
                GrindOut = model.GrindOut,
                Split = model.Split,
                H2S = model.H2S,
                ShuttleBobTail = model.ShuttleBobTail,
                MinimumLoadCharge = model.MinimumLoadCharge,
                LeaseLocationIssue = model.LeaseLocationIssue,
                CreateAlert = model.CreateAlert,
                PumpRequired = model.PumpRequired,
                AuthorizationNumber = model.AuthorizationNumber,
                Latitude = model.Latitude,
                Longitude = model.Longitude,
                HasLoadingDemurrage = model.HasLoadingDemurrage,
                LoadingDemurrageComments = model.LoadingDemurrageComments,
                LoadingDemurrageHours = model.LoadingDemurrageHours,
                HasEnRouteDemurrage = model.HasEnRouteDemurrage,
                EnRouteDemurrageComments = model.EnRouteDemurrageComments,
                EnRouteDemurrageHours = model.EnRouteDemurrageHours,
                HasUnloadingDemurrage = model.HasUnloadingDemurrage,
                UnloadingDemurrageComments = model.UnloadingDemurrageComments,
                UnloadingDemurrageHours = model.UnloadingDemurrageHours,
            };
        }

        /// <summary>
        /// The first-version form of a charge: its type, hours and comment.
        /// </summary>
        public AdditionalFreightChargesDtoOld ToOldDto(AdditionalFreightChargesModel model)
        {
            // Drops Version, the charge flags, the authorization number and all demurrage fields;
            // only the type, hours, comment, capture times and position go out.
            return new AdditionalFreightChargesDtoOld
            {
                Type = model.Type,
                NumberOfHours = model.NumberOfHours,
                Comments = model.Comments,
                CapturedDateTimeUtc = model.CapturedDateTimeUtc.ToIso8601(),
                CapturedDateTimeLocal = model.CapturedDateTimeLocal.ToIso8601(),
                Latitude = model.Latitude,
                Longitude = model.Longitude,
            };
        }

        public WaterTicketShopArrivalEventDto ToDto(WaterTicketShopArrivalEvent arrivalEvent)
        {
            // A null RecordedTimedEvent is not an error: the overload below returns null, so the
            // DTO's event is null too.
            return new WaterTicketShopArrivalEventDto
            {
                TicketNumber = arrivalEvent.TicketNumber,
                RecordedTimedEvent = ToDto(arrivalEvent.RecordedTimedEvent),
            };
        }

        public RecordedTimedEventDto ToDto(RecordedTimedEvent recordedTimedEvent)
        {
            // Returning null lets callers pass an optional event without checking it first.
            if (recordedTimedEvent == null)
            {
                return null;
            }

            return new RecordedTimedEventDto
            {
                EventType = recordedTimedEvent.EventType,
                EventTimeUtc = recordedTimedEvent.EventTimeUtc.ToIso8601(),
                WhenRecordedUtc = recordedTimedEvent.WhenRecordedUtc.ToIso8601(),
                RecordMode = recordedTimedEvent.RecordMode,
            };
        }

        /// <summary>
        /// A water ticket for the server. The company is the producer that owns the source well;
        /// the parent, when given, is the ticket this one corrects or splits. The save and lookup
        /// times travel as SaveTime and LeaseLookUp events unless the ticket holds such events.
        /// </summary>
        public WaterTicketDto ToDto(WaterTicketModel ticket, WaterTicketModel parentTicket, Company company)
        {
            // FillBase sets only the shared fields; PrimaryTruckingCompanyId and
            // RecordedTimedEvents are set below, so a delivery ticket leaves them at their
            // defaults.
            var dto = new WaterTicketDto();
            FillBase(ticket, dto);

            dto.SelveViaLoadRequestNumber = ticket.SelveViaLoadRequestNumber;
            // A missing company, well, source tank or product type is sent as 0, not null;
            // ParentTicketKey stays null when there is no parent.
            dto.ProducerCompanyId = company?.CompanyId ?? 0;
            dto.Well = ticket.SourceWellId ?? 0;
            dto.SourceTankId = ticket.SourceTankId ?? 0;
            dto.TruckNumber = ticket.TruckNumber;
            dto.TruckId = ticket.TruckId;
            dto.TrailerNumber = ticket.TrailerNumber;
            dto.AfeLoe = ticket.AfeLoe;
            dto.ProductType = ticket.ProductTypeId ?? 0;
            dto.MaterialId = ticket.MaterialId;
            dto.ParentTicketKey = parentTicket?.ServerKey;
            dto.PrimaryTruckingCompanyId = ticket.PrimaryTruckingCompanyId;

            // Date plus time of day; when either part is null the sum is null, and so is the
            // string sent.
            var start = ticket.StartDateLocal + ticket.StartTimeLocal;
            var end = ticket.EndDateLocal + ticket.EndTimeLocal;
            // The "s" format gives yyyy-MM-ddTHH:mm:ss with no offset, so these stay local
            // wall-clock times.
            dto.HaulStartDateTimeLocalToWell = start?.ToString("s");
            dto.HaulEndDateTimeLocalToWell = end?.ToString("s");
            // Minutes the user entered win over the computed span. The int cast truncates: a start
            // of 08:00 and an end of 09:30:45 give 90.75 minutes, which is sent as 90. Null when
            // either end is missing.
            dto.TotalHaulMinutes = ticket.EnteredMinutes ?? (int?)(end - start)?.TotalMinutes;

            dto.IsRejected = ticket.IsRejected;
            // The nested tank DTO is built only when the ticket has a valid tank; otherwise null
            // is sent.
            dto.ValidTank = ticket.ValidTank == null ? null : new ValidTankDTO
            {
                ValidTankId = ticket.ValidTank.ValidTankId,
                ObsGravity = ticket.ValidTank.ObsGravity,
                ObsTemp = ticket.ValidTank.ObsTemp,
                BswPercentage = ticket.ValidTank.BswPercentage,
                BswDepthInInches = ticket.ValidTank.BswDepthInInches,
            };
            dto.DisagreementComments = ticket.DisagreementComments.Select(item => new DisagreementCommentDTO
            {
                Comment = item.Comments,
                DisagreementType = item.DisagreementType,
                CommentDateTimeUtc = item.CommentTimeUtc.ToIso8601(),
            }).ToList();
            dto.WitnessComments = ticket.WitnessComment;
            dto.SendToWitnessEmail = ticket.SendToWitnessEmail;
            dto.ExpenseTicketConfigurationId = ticket.ExpenseTicketConfigurationId;
            // Null unless a registered pin login manager knows the creator.
            dto.CreatorUserKey = GetCreatorApiKey(ticket);
            dto.CompanyId = ticket.CreatorCompanyId;
            dto.ManualBillOfLadingNumber = ticket.ManualBillOfLadingNumber;
            // Only the first paper ticket number is sent; with none, null.
            dto.PaperTicketNumber = ticket.PaperTicketNumbers.FirstOrDefault()?.Number;
            // Always built, even with no time zone model: then the names are null and Offset is 0.
            dto.LocalTimeOffset = new LocalTimeOffsetDTO
            {
                Abbreviation = ticket.TimeZoneModel?.Abbreviation,
                Description = ticket.TimeZoneModel?.Description,
                Offset = ticket.TimeZoneModel?.Offset ?? 0,
            };

            // The stored events are mapped first, so any SaveTime or LeaseLookUp already on the
            // ticket wins over the fallbacks added next.
            dto.RecordedTimedEvents = ticket.RecordedTimedEvents.Select(ToDto).ToList();
            AddEventIfMissing(dto.RecordedTimedEvents, TimedEventType.SaveTime, ticket.TicketSaveTimeUtcTicks);
            AddEventIfMissing(dto.RecordedTimedEvents, TimedEventType.LeaseLookUp, ticket.TicketLookupTimeUtcTicks);
            return dto;
        }

        /// <summary>
        /// Bytes go out as Base64, the capture time as its tick count in decimal text, and the
        /// ticket type as the enum's name.
        /// </summary>
        public TicketImageDTO ToDto(TicketImageModel image)
        {
            return new TicketImageDTO
            {
                ImageAsCompressedString = image.ImageAsByteArray == null ? null : Convert.ToBase64String(image.ImageAsByteArray),
                TimeTakenUtcTicks = image.TimeTakenUtc.Ticks.ToString(),
                TicketImageNumber = image.TicketImageNumber,
                AssociatedTicketType = image.AssociatedTicketType.ToString(),
            };
        }

        public WaterDeliveryTicketDto ToDto(WaterDeliveryTicket deliveryTicket, string owningSelveViaTicketNumber)
        {
            var dto = new WaterDeliveryTicketDto();
            FillBase(deliveryTicket, dto);
            // The caller supplies the owning water ticket's server number; this method does not
            // look it up.
            dto.OwningSelveViaTicketNumber = owningSelveViaTicketNumber;
            dto.StartUnloadingDateTimeUtc = deliveryTicket.StartUnloadingTimeUtc.ToIso8601();
            dto.StopUnloadingDateTimeUtc = deliveryTicket.StopUnloadingTimeUtc.ToIso8601();
            dto.SaveDateTimeUtc = deliveryTicket.SaveTimeUtc.ToIso8601();
            return dto;
        }

        public SealDTO ToDto(Seal seal)
        {
            return new SealDTO
            {
                SealValue = seal.SealValue,
                IsHandWritten = seal.IsHandWritten,
                ValveTypeId = seal.ValveTypeId,
                SealTypeId = seal.SealTypeId,
                RecordedDateTimeUtc = seal.RecordedDateTimeUtc.ToIso8601(),
            };
        }

        /// <summary>
        /// Fills what water and delivery tickets share. DeliveryLocationNumber goes out as
        /// DestinationPredefinedFacilityNumber, and the manual destination's description, operator
        /// and account are renamed into the nested DTO, which is null when there is no destination.
        /// </summary>
        private void FillBase(WaterTicketModelBase model, WaterTicketDtoBase dto)
        {
            dto.ClientReferenceId = model.ClientReferenceId;
            dto.OpeningTankHeightInches = model.OpeningTankHeightInches;
            dto.ClosingTankHeightInches = model.ClosingTankHeightInches;
            dto.OpeningColorCutHeightInches = model.OpeningColorCutHeightInches;
            dto.ClosingColorCutHeightInches = model.ClosingColorCutHeightInches;
            dto.VolumeOrHeightEntered = model.VolumeOrHeightEntered;
            dto.TruckMeterVolume = model.TruckMeterVolume;
            // Each seal passes through ToDto(Seal), so its recorded time is sent as ISO 8601.
            dto.Seals = model.Seals.Select(ToDto).ToList();
            dto.DestinationLocationType = model.DestinationLocationType;
            dto.DestinationTankId = model.DestinationTankId;
            dto.DestinationPredefinedFacilityNumber = model.DeliveryLocationNumber;
            dto.Destination = model.Destination == null ? null : new DestinationDTONew
            {
                ManualDestinationDescription = model.Destination.DestinationDesc,
                ManualFacilityOperator = model.Destination.FacilityOperator,
                ManualForAccountOf = model.Destination.Account,
                DeliveryLocationAccountOfId = model.Destination.DeliveryLocationAccountOfId,
            };
            dto.Comments = model.Comments;
        }

        private void AddEventIfMissing(List<RecordedTimedEventDto> events, TimedEventType eventType, long utcTicks)
        {
            // Ticks of 0 mean the time was never stored, so nothing is added. An event of the same
            // type already in the list also blocks the addition, so the list never gets a second
            // one. Example: nonzero save ticks and a list holding only LeaseLookUp adds one
            // SaveTime.
            if (utcTicks != 0 && events.All(item => item.EventType != eventType))
            {
                // The stored ticks are read as UTC. The event and recorded times are the same, and
                // the mode is Automatic. The event goes through ToDto so it is formatted like the
                // mapped events.
                var time = new DateTime(utcTicks, DateTimeKind.Utc);
                events.Add(ToDto(new RecordedTimedEvent { EventType = eventType, EventTimeUtc = time, WhenRecordedUtc = time, RecordMode = RecordMode.Automatic }));
            }
        }

        /// <summary>
        /// The API key of the device user who created the ticket; null when no such user is here.
        /// </summary>
        private static string GetCreatorApiKey(WaterTicketModel ticket)
        {
            // Without a registered pin login manager there is no local user list, so no key is
            // sent.
            if (!Container.Has<IPinLoginManager>())
            {
                return null;
            }

            // Matches the user's server id to the ticket's numeric creator id; a null user list or
            // no match gives null.
            return Container.Get<IPinLoginManager>().GetAllUsers()?
                .FirstOrDefault(user => user.UserServerId == ticket.CreatorUserIdNumeric)?.ApiKey;
        }
    }
}
