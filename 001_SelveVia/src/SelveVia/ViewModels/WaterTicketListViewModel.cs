/*
 * Turns one WaterTicketModel into a list row with four texts and a sent/unsent icon. SetFrom fills
 * every backing property in one pass, using the container's IFinder to resolve the tank, the well
 * and the volume. The text getters only read those properties. Names from the asset snapshot take
 * priority, so Well and Tank can stay null when the snapshot already names both.
 */
using System;
using System.Linq;
using Xamarin.Forms;

using SelveVia.Content;
using SelveVia.Forms.Cells;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;

namespace SelveVia.ViewModels
{
    public class WaterTicketListViewModel : IFourTextImageViewModel, IFourTextViewModel
    {
        /// <summary>
        /// Names from the snapshot are used only when both are present. If neither entity was
        /// resolved, a localized unknown label is shown. Otherwise the resolved entities are used,
        /// and a missing side becomes an empty string beside the " : " separator.
        /// </summary>
        public string TopLeftText
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(WellName) && !string.IsNullOrWhiteSpace(TankName))
                {
                    return WellName + " : " + TankName;
                }
                else if (Well == null && Tank == null)
                {
                    return Strings.Get("T_UnknownWellTank_ViewTickets", null);
                }
                else
                {
                    return Well?.Name + " : " + Tank?.ProducerId;
                }
            }
        }
        /// <summary>
        /// SaveDate is null when the ticket has no save ticks or the conversion in SetFrom failed;
        /// a localized unknown-date label is shown then.
        /// </summary>
        public string TopRightText => SaveDate?.ToString("g") ?? Strings.Get("T_UnknownDate_ViewTickets", null);
        public string BottomRightText => Strings.Format("T_GrossBarrelsWithValue_ViewTickets", Volume.ToString("0.00"));
        public string BottomLeftText => SelveViaTicketNumber;
        public GridLength ImageColumnWidth => GridLength.Auto;
        public GridLength FirstTextColumnWidth => new GridLength(0.45, GridUnitType.Star);
        public GridLength SecondTextColumnWidth => new GridLength(0.4, GridUnitType.Star);
        public virtual string ImageName => Sent ? "icon_sent.png" : "icon_unsent.png";

        [DependsOn(nameof(ImageName))]
        public virtual ImageSource Image => Container.Get<ContentManager>().LoadGlobal(ImageName);

        public string SelveViaTicketNumber { get; set; }

        public bool GapAbove { get; set; }
        public bool GapBelow { get; set; }

        public bool Sent { get; set; }
        public Well Well { get; set; }
        public string WellName { get; private set; }

        public Tank Tank { get; set; }
        public string TankName { get; private set; }

        public decimal Volume { get; set; }
        public System.DateTime? SaveDate { get; set; }

        public string AutomationId => "";

        public TicketReference TicketReference { get; set; }

        public virtual void SetFrom(WaterTicketModel waterTicket)
        {
            var finder = Container.Get<IFinder>();

            WellName = waterTicket.AssetSnapShot?.SourceLeasePadName;
            TankName = waterTicket.AssetSnapShot?.SourceTankProducerTankNumber;

            // Reset first, so a ticket whose volume cannot be worked out shows 0 and not a value
            // left from an earlier call.
            Volume = 0.0m;

            if (waterTicket.VolumeOrHeightEntered == EnterVolumeOrGaugeHeight.EnterVolume)
            {
                Volume = waterTicket.TruckMeterVolume ?? 0.0m;
            }
            else
            {
                // In gauge mode the tank is needed here because the height conversion depends on
                // its tank type. Later steps reuse it.
                Tank = finder.GetAllTanks().FirstOrDefault(item => item.TankId == waterTicket.SourceTankId);
                var tankType = finder.GetAssociatedTankType(Tank);

                // A tank type that is missing or has a zero height would break the division, so
                // both cases leave Volume at 0.
                if (tankType != null && tankType.HeightInFeet > 0.00m)
                {
                    // Example: a 400-barrel, 20-foot tank gives 20 barrels per foot. Opening 120
                    // in and closing 60 in give 60 / 12 = 5 feet, so Volume is 100. A null height
                    // makes the product null, which becomes 0.
                    var volumeConversionFactor = tankType.VolumeInBarrels / tankType.HeightInFeet;
                    var heightDifference = (waterTicket.OpeningTankHeightInches - waterTicket.ClosingTankHeightInches) / 12m;
                    Volume = (heightDifference * volumeConversionFactor) ?? 0m;
                }
            }

            if (string.IsNullOrWhiteSpace(TankName))
            {
                // Reuses the tank found in gauge mode; in volume mode Tank is still null here, so
                // it is searched for now.
                Tank = Tank ?? finder.GetAllTanks().FirstOrDefault(item => item.TankId == waterTicket.SourceTankId);
                TankName = Tank?.ProducerId;
            }

            if (string.IsNullOrWhiteSpace(WellName))
            {
                var wellId = waterTicket.SourceWellId ?? 0;
                // A missing or non-positive well id falls back to the well of the resolved tank,
                // so the tank step must run first.
                if (wellId <= 0 && Tank != null)
                {
                    wellId = Tank.WellId;
                }
                Well = finder.GetWellByKey(wellId);
                WellName = Well?.Name;
            }

            if (waterTicket.TicketSaveTimeUtcTicks > 0)
            {
                try
                {
                    // Ticks are shifted by the ticket's time-zone offset and marked local. Any
                    // exception here, such as ticks out of range, is swallowed and leaves SaveDate
                    // unchanged.
                    SaveDate = new DateTime(waterTicket.TicketSaveTimeUtcTicks + waterTicket.TimeZoneModel.Offset, DateTimeKind.Local);
                }
                catch (System.Exception)
                {
                }
            }

            Sent = waterTicket.IsSent;
            TicketReference = new TicketReference();
            TicketReference.SetFrom(waterTicket);
            SelveViaTicketNumber = waterTicket.SelveViaTicketNumber;
        }
    }
}
