/*
 * Fills a read-only summary of a water pickup ticket and, optionally, its delivery ticket. SetFrom
 * resolves the tank, the product type, the destination and the delivery data through the
 * container's IFinder and writes display strings into notifying properties. Derived Show flags
 * depend on those strings, so a section is hidden whenever SetFrom leaves its string null or
 * empty. The sent state drives both the label and the icon through the same dependency chain.
 */
using System;
using Xamarin.Forms;

using SelveVia.Content;
using SelveVia.Enums;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Math;
using SelveVia.Models;

namespace SelveVia.ViewModels
{
    public class WaterTicketSummeryViewModel : ViewModel
    {
        public bool IsSent
        {
            get => Get<bool>();
            set => Set(value);
        }

        [DependsOn(nameof(IsSent))]
        public string SentLabelText => IsSent ? Strings.Get("T_Sent_Common") : Strings.Get("T_Unsent_Common");

        [DependsOn(nameof(IsSent))]
        public string SentImageName => IsSent ? "icon_sent.png" : "icon_unsent.png";

        [DependsOn(nameof(SentImageName))]
        public ImageSource SentImageSource => Container.Get<ContentManager>().LoadGlobal(SentImageName);

        public string TicketNumber
        {
            get => Get<string>();
            set => Set(value);
        }

        public string TankDisplay
        {
            get => Get<string>();
            set => Set(value);
        }

        public string GrossBarrelsDisplay
        {
            get => Get<string>();
            set => Set(value);
        }

        public string ProductTypeDisplay
        {
            get => Get<string>();
            set => Set(value);
        }

        public string DestinationDisplay
        {
            get => Get<string>();
            set => Set(value);
        }

        /// <summary>
        /// Each destination case in SetFrom fills only the strings it owns. The other rows keep
        /// null on a fresh instance, and these flags hide them.
        /// </summary>
        [DependsOn(nameof(DestinationDisplay))]
        public bool ShowDestination => !string.IsNullOrEmpty(DestinationDisplay);

        public string FacilityOperatorDisplay
        {
            get => Get<string>();
            set => Set(value);
        }

        [DependsOn(nameof(FacilityOperatorDisplay))]
        public bool ShowFacilityOperator => !string.IsNullOrEmpty(FacilityOperatorDisplay);

        public string DestintionWellDisplay
        {
            get => Get<string>();
            set => Set(value);
        }

        [DependsOn(nameof(DestintionWellDisplay))]
        public bool ShowDestinationWell => !string.IsNullOrEmpty(DestintionWellDisplay);

        public string DestinationTankDisplay
        {
            get => Get<string>();
            set => Set(value);
        }

        [DependsOn(nameof(DestinationTankDisplay))]
        public bool ShowDestinationTank => !string.IsNullOrEmpty(DestinationTankDisplay);

        /// <summary>
        /// Only SetFrom sets DeliveryTicketNumber, and only when a delivery ticket is passed; a
        /// null number falls back to the placeholder text. The section is therefore shown exactly
        /// when a delivery ticket was given.
        /// </summary>
        [DependsOn(nameof(DeliveryTicketNumber))]
        public bool ShowDeliverySection => !string.IsNullOrEmpty(DeliveryTicketNumber);

        public string DeliveryTicketNumber
        {
            get => Get<string>();
            set => Set(value);
        }

        public string StartUnloadingDisplay
        {
            get => Get<string>();
            set => Set(value);
        }

        public string StopUnloadingDisplay
        {
            get => Get<string>();
            set => Set(value);
        }

        /// <summary>
        /// SetFrom assigns both times together, so this flag is true only when the delivery ticket
        /// had both a start time and a stop time.
        /// </summary>
        [DependsOn(nameof(StartUnloadingDisplay))]
        [DependsOn(nameof(StopUnloadingDisplay))]
        public bool ShowStartEndDeliveryTimes => StartUnloadingDisplay != null && StopUnloadingDisplay != null;

        public string DeliveryBarrelsDisplay
        {
            get => Get<string>();
            set => Set(value);
        }

        [DependsOn(nameof(DeliveryBarrelsDisplay))]
        public bool ShowDeliveryBarrels => DeliveryBarrelsDisplay != null;

        protected override void AddValidationRules()
        {
        }

        public void SetFrom(WaterTicketModel ticket, WaterDeliveryTicket deliveryTicket = null)
        {
            var finder = Container.Get<IFinder>();

            IsSent = ticket.HasBeenSent;
            // Until a number exists, the literal placeholder text is shown.
            TicketNumber = ticket.SelveViaTicketNumber ?? "Issued On Submission";

            var tank = finder.GetTankByKey(ticket.SourceTankId);
            TankDisplay = tank?.ProducerId ?? "Unknown";

            // Uses the same gauge conversion as the list row: barrels per foot of the source tank
            // type times the drop in feet, which is opening minus closing inches over 12. A
            // missing or zero-height tank type, or a null height, leaves 0.
            var volume = 0.0m;
            if (ticket.VolumeOrHeightEntered == EnterVolumeOrGaugeHeight.EnterVolume)
            {
                volume = ticket.TruckMeterVolume ?? 0.0m;
            }
            else
            {
                var tankType = finder.GetAssociatedTankType(tank);
                if (tankType != null && tankType.HeightInFeet > 0.00m)
                {
                    var volumeConversionFactor = tankType.VolumeInBarrels / tankType.HeightInFeet;
                    var heightDifference = (ticket.OpeningTankHeightInches - ticket.ClosingTankHeightInches) / 12m;
                    volume = (heightDifference * volumeConversionFactor) ?? 0m;
                }
            }

            // No fixed number of decimals is forced here, unlike the list row. The decimal's own
            // scale is printed, so 100m shows "100" and 100.00m shows "100.00".
            GrossBarrelsDisplay = volume.ToString();

            var productType = finder.GetProductTypeById(ticket.ProductTypeId);
            if (productType == null)
            {
                ProductTypeDisplay = "";
            }
            else
            {
                // The product type carries a string id, which is looked up for the localized name.
                ProductTypeDisplay = Strings.Get(productType.StringId);
            }

            // Enum values that are not listed assign nothing, so every destination row stays
            // hidden for them.
            switch (ticket.DestinationLocationType)
            {
                case ExpenseTicketLocationType.Unspecified:
                case ExpenseTicketLocationType.ManuallyEnteredFacility:
                    DestinationDisplay = ticket.Destination?.DestinationDesc;
                    FacilityOperatorDisplay = ticket.Destination?.FacilityOperator;
                    break;
                case ExpenseTicketLocationType.PredefinedFacility:
                    // The delivery location is consulted, when found, whenever a snapshot name or
                    // operator is blank.
                    var waterTicketDeliveryLocation = finder.GetWaterTicketDeliveryLocation(ticket.DeliveryLocationNumber);
                    var destinationFacilityName = ticket.AssetSnapShot?.DestinationFacilityName ?? "";
                    if (destinationFacilityName.IsNullOrWhiteSpace())
                    {
                        destinationFacilityName = waterTicketDeliveryLocation?.FacilityName;
                    }
                    DestinationDisplay = destinationFacilityName;
                    var destinationFacilityOperator = ticket.AssetSnapShot?.DestinationFacilityOperator ?? "";
                    if (destinationFacilityOperator.IsNullOrWhiteSpace())
                    {
                        destinationFacilityOperator = waterTicketDeliveryLocation?.FacilityOperator;
                    }
                    FacilityOperatorDisplay = destinationFacilityOperator;
                    break;
                // A tank destination fills only the well and tank rows. Either stays null when the
                // tank, or the well associated with it, cannot be found.
                case ExpenseTicketLocationType.Tank:
                    var destinationTank = finder.GetTankByKey(ticket.DestinationTankId);
                    DestintionWellDisplay = finder.GetAssociatedWell(destinationTank)?.Name;
                    DestinationTankDisplay = destinationTank?.ProducerId;
                    break;
                case ExpenseTicketLocationType.NoDestination:
                    DestinationDisplay = "No Destination Entered";
                    FacilityOperatorDisplay = "No Destination Entered";
                    break;
            }

            if (deliveryTicket != null)
            {
                DeliveryTicketNumber = deliveryTicket.SelveViaTicketNumber ?? "Issued On Submission";
                // Both times are required. Each is shifted by the pickup ticket's time-zone offset
                // in ticks and formatted as month/day/year with a 12-hour clock.
                if (deliveryTicket.StartUnloadingTimeUtc != null && deliveryTicket.StopUnloadingTimeUtc != null)
                {
                    var startTime = (DateTime)deliveryTicket.StartUnloadingTimeUtc;
                    startTime = new DateTime(startTime.Ticks + ticket.TimeZoneModel.Offset, DateTimeKind.Local);
                    StartUnloadingDisplay = startTime.ToString("MM/dd/yyyy hh:mm tt");

                    var stopTime = (DateTime)deliveryTicket.StopUnloadingTimeUtc;
                    stopTime = new DateTime(stopTime.Ticks + ticket.TimeZoneModel.Offset, DateTimeKind.Local);
                    StopUnloadingDisplay = stopTime.ToString("MM/dd/yyyy hh:mm tt");
                }

                var destinationTank = finder.GetTankByKey(deliveryTicket.DestinationTankId);
                var destinationTankType = finder.GetTankTypeByKey(destinationTank?.TankTypeId);
                // The truck meter reading, when present, takes priority over any gauge heights.
                var deliveryVolume = deliveryTicket.TruckMeterVolume;

                if (deliveryVolume == null
                    && deliveryTicket.OpeningTankHeightInches != null
                    && deliveryTicket.ClosingTankHeightInches != null)
                {
                    // Here the rise is closing minus opening, the reverse of the pickup
                    // calculation, so a destination tank that fills gives a positive height
                    // change.
                    var heightDifference = deliveryTicket.ClosingTankHeightInches - deliveryTicket.OpeningTankHeightInches;
                    if (heightDifference != null && destinationTankType != null)
                    {
                        deliveryVolume = SelveVia.Math.MathHelper.InchesToBarrels((decimal)heightDifference, destinationTankType);
                    }
                }

                // When no volume can be found, DeliveryBarrelsDisplay stays null and
                // ShowDeliveryBarrels hides the row.
                if (deliveryVolume != null)
                {
                    var barrels = (decimal)deliveryVolume;
                    DeliveryBarrelsDisplay = barrels.ToString("0.00");
                }
            }
        }
    }
}
