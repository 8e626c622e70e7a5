/*
 * Builds one list row for a ticket. The constructor computes an icon name, a well-name title, a
 * localized date string and a detail line, each once, from BackingData. Lookups go through
 * services pulled from Container: IFinder resolves tanks, meters and wells, ContentManager loads
 * the icon, IMetricReporting records wells without a time zone, and IDevice supplies a fallback
 * zone. Only ixleria and metered tickets are handled fully, and the title lookup throws for any
 * other ticket type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelveVia;
using SelveVia.Content;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Math;
using SelveVia.Models;
using SelveVia.Models.Enums;
using SelveVia.ViewModels;

namespace IxleRia.ViewModels
{
    public class SplitTicketViewModel : ViewModel
    {
        /// <summary>
        /// GetRightImage only yields Accepted or Rejected. The other values still have icons in
        /// GetImageNameFromImageType.
        /// </summary>
        public enum ViewTicketImageTypes { Accepted, Rejected, Sent, Unsent, Comment }

        public TicketBase BackingData { get; private set; }
        public string RightImage { set { Set(value, "RightImage"); } get { return Get<string>("RightImage"); } }

        [DependsOn("RightImage")]
        public Xamarin.Forms.ImageSource RightImageSource { get { return Container.Get<ContentManager>().LoadGlobal(RightImage); } }

        public string Title { get; private set; }
        public string Date { get; private set; }
        public string Detail { get; private set; }

        /// <summary>
        /// BackingData must be assigned before the helper calls, because each helper reads it.
        /// Construction fails with NotImplementedException for ticket types other than ixleria and
        /// metered, because of GetTicketNameTitleString.
        /// </summary>
        public SplitTicketViewModel(TicketBase backingData)
        {
            if (backingData == null)
            {
                throw new ArgumentNullException($"{nameof(backingData)} is null");
            }

            BackingData = backingData;

            var imageType = GetRightImage();
            RightImage = GetImageNameFromImageType(imageType);
            Title = GetTicketNameTitleString();
            Date = GetTicketDateString();
            Detail = GetTicketGrossDetailString();
        }

        private ViewTicketImageTypes GetRightImage()
        {
            // Only IsValid exactly true gives Accepted; false or an unset value both give
            // Rejected.
            if (BackingData.IsValid != true)
            {
                return ViewTicketImageTypes.Rejected;
            }
            else
            {
                return ViewTicketImageTypes.Accepted;
            }
        }

        private string GetImageNameFromImageType(ViewTicketImageTypes imageType)
        {
            switch (imageType)
            {
                case ViewTicketImageTypes.Accepted:
                    return "icon_success.png";
                case ViewTicketImageTypes.Rejected:
                    return "icon_reject.png";
                case ViewTicketImageTypes.Sent:
                    return "icon_sent.png";
                case ViewTicketImageTypes.Unsent:
                    return "icon_unsent.png";
                case ViewTicketImageTypes.Comment:
                    return "icon_deliverycomments.png";
                default:
                    // Reached only for a value outside the declared members, such as an integer
                    // cast to the enum.
                    throw new NotSupportedException();
            }
        }

        private bool AreAnyUnsentDeliveryCommentsForTicket()
        {
            // True when at least one comment has Sent false; an empty comment list gives false.
            return BackingData.DeliveryComments.Any(c => !c.Sent);
        }

        public string GetTicketNameTitleString()
        {
            // Resolves ticket to tank or meter to well. Any missing link leaves well null, which
            // falls back to the localized unknown-well text.
            Well well = null;
            if (BackingData.TicketType == TicketType.IxleRia)
            {
                // The cast assumes every ixleria-typed ticket is an IxleRiaModel, otherwise it
                // throws InvalidCastException.
                var tank = Container.Get<IFinder>().GetTankByKey(((IxleRiaModel)BackingData).TankId);
                if (tank != null)
                {
                    well = Container.Get<IFinder>().GetWellByKey(tank.WellId);
                }
            }
            else if (BackingData.TicketType == TicketType.MeteredTicket)
            {
                var meter = Container.Get<IFinder>().GetMeterByKey(((MeteredTicket)BackingData).MeterId);
                // A meter without a WellId is treated like a missing meter rather than looked up.
                if (meter != null && meter.WellId != null)
                {
                    well = Container.Get<IFinder>().GetWellByKey(meter.WellId.Value);
                }
            }
            else
            {
                throw new NotImplementedException();
            }

            return well?.Name ?? Strings.Get("T_UnknownWell_SharedTicketDetails");
        }

        public string GetTicketDateString()
        {
            var backingData = BackingData;
            // SaveTime is taken as UTC ticks. An unset value of 0 ticks becomes year 1, which is
            // below 2000 and triggers the fallback to LookUpDateTime.
            var ticketTime = new DateTime(backingData.SaveTime, DateTimeKind.Utc);
            if (ticketTime.Year < 2000)
            {
                if (backingData.TicketType == TicketType.IxleRia)
                {
                    // Pattern matching here means a type mismatch keeps the SaveTime value instead
                    // of throwing.
                    if (backingData is IxleRiaModel rtm)
                    {
                        ticketTime = new DateTime(rtm.LookUpDateTime, DateTimeKind.Utc);
                    }
                }
                else if (backingData.TicketType == TicketType.MeteredTicket)
                {
                    if (backingData is MeteredTicket mt)
                    {
                        ticketTime = new DateTime(mt.LookUpDateTime, DateTimeKind.Utc);
                    }
                }
            }

            var finder = Container.Get<IFinder>();
            Well well = null;
            // Uses the base TankId and MeterId rather than the type. A positive tank id wins, and
            // when both are zero or less the well stays null.
            if (backingData.TankId > 0)
            {
                var tank = finder.GetTankByKey(backingData.TankId);
                well = finder.GetWellByKey(tank?.WellId);
            }
            else if (backingData.MeterId > 0)
            {
                var meter = finder.GetMeterByKey(backingData.MeterId);
                well = finder.GetWellByKey(meter?.WellId);
            }

            var timeZoneId = well?.TimeZoneId;
            // A found well with no time zone is reported as a warning. A missing well falls back
            // silently. Either way the device time zone is used.
            if (!timeZoneId.HasValue)
            {
                if (well != null)
                {
                    Container.Get<IMetricReporting>().Report(new MissingFieldException("Well for a Ticket is missing TimeZoneId"), new Dictionary<string, string>()
                    {
                        {"ClassName", nameof(SplitTicketViewModel)},
                        {"MethodName", nameof(GetTicketDateString) },
                        {"ProducerCompanyId", well.CompanyId.ToString() },
                        {"WellId", well.WellId.ToString() },
                        {"WellName", well.Name }
                    }, SelveVia.MetricReporting.SelveViaSeverity.Warning);
                }
                timeZoneId = Container.Get<IDevice>().DeviceSelveViaTimeZoneId;
            }

            // Compares the ticket's date in the chosen zone with the device clock's current local
            // date; the result picks the display format.
            var isToday = ticketTime.UtcToLocal(timeZoneId.Value).Date == DateTime.Now.Date;
            return ticketTime.UtcToLocalDisplayString(timeZoneId.Value, isToday);
        }

        /// <summary>
        /// Builds the detail line. A valid ixleria shows its estimated gross barrels. An invalid
        /// one shows BS&amp;W and depth, where depth is split into feet, inches and quarter parts.
        /// A metered ticket shows net volume if present, else gross. Other ticket types return
        /// null.
        /// </summary>
        public string GetTicketGrossDetailString()
        {
            // 12 inches per foot. quarterToInches serves both as the 4-inch threshold for showing
            // inches and as the multiplier turning a fractional inch into quarters.
            var feetToInches = 12;
            var quarterToInches = 4;
            string detail = null;
            if (BackingData.TicketType == TicketType.IxleRia)
            {
                var ixleRia = (IxleRiaModel)BackingData;
                if (ixleRia.IsValid == true)
                {
                    // "#.####" shows up to four decimals with no forced leading zero, so 0.5
                    // renders as ".5". A null estimate leaves just the label and colon.
                    detail = Strings.Get("T_GrossBarrels_MeterDetails") + ": " + MathHelper.GetEstimatedBarrelsByTicket(ixleRia)?.ToString("#.####");
                }
                else
                {
                    var tank = ixleRia.ValidTank;
                    var feetString = "";
                    if (tank != null)
                    {
                        // Trace for 27.5 inches: 27.5 / 12 truncates to 2ft, 27.5 % 12 = 3.5 gives
                        // 3in, and 0.5 × 4 gives two quarters. At 24 inches only the feet part
                        // appears. At 2.5 inches the inch part is skipped because of the 4-inch
                        // test, leaving only quarters.
                        var depth = tank.BswDepthInInches;
                   		if (depth >= feetToInches)
                        {
                            feetString += (int) (depth / feetToInches);  
                            feetString += "ft";
                        }
                        if (depth >= quarterToInches && depth % feetToInches != 0)
                        {
                            if (feetString != "")
                            {
                                feetString += ", ";
                            }
                            feetString += (int) (depth % feetToInches) + "in ";
                        }
                        if (depth % 1 != 0)
                        {
                            if (feetString != "")
                            {
                                feetString += ", ";
                            }
                            feetString += (depth % 1 * quarterToInches) + "/4 qtr";
                        }
                        detail = "BS&W: " + tank.Bsw + " " + Strings.Get("T_Depth_ViewTickets") + ": " + feetString;
                    }
                    else
                    {
                        detail = Strings.Get("T_CouldNotFindTankMeasure_ViewTickets");
                    }
                }
            }
            else if (BackingData.TicketType == TicketType.MeteredTicket)
            {
                var meteredTicket = (MeteredTicket)BackingData;
                // Net volume takes precedence over gross. A missing meter gives the unknown text
                // even when a measure exists.
                var meter = Container.Get<IFinder>().GetMeterByKey(meteredTicket.MeterId);
                var meterMeasure = meteredTicket.MeterMeasure;
                if (meter == null)
                {
                    detail = Strings.Get("T_NetGrossUnkown_ViewTickets");
                }
                else
                {
                    if (meterMeasure?.NetVolume != null)
                    {
                        // When both flags are set, the gallons check runs second and wins. When
                        // neither is set, detail stays null even though a volume exists.
                        if (meter.HasBarrels)
                        {
                            detail = Strings.Get("T_NetBarrels_MeterDetails") + ": " + meterMeasure.NetVolume?.ToString(MeterMeasureValue.NetVolume.DecimalFormat);
                        }
                        if (meter.HasGallons)
                        {
                            detail = Strings.Get("T_NetGallons_MeterDetails") + ": " + meterMeasure.NetVolume?.ToString(MeterMeasureValue.NetVolume.DecimalFormat);
                        }
                    }
                    else if (meterMeasure?.GrossVolume != null)
                    {
                        if (meter.HasBarrels)
                        {
                            detail = Strings.Get("T_GrossBarrels_MeterDetails") + ": " + meterMeasure.GrossVolume?.ToString(MeterMeasureValue.GrossVolume.DecimalFormat);
                        }
                        if (meter.HasGallons)
                        {
                            detail = Strings.Get("T_GrossGallons_MeterDetails") + ": " + meterMeasure.GrossVolume?.ToString(MeterMeasureValue.GrossVolume.DecimalFormat);
                        }
                    }
                    else
                    {
                        detail = Strings.Get("T_CouldNotFindMeterMeasure_ViewTickets");
                    }
                }
            }
            return detail;
        }

        protected override void AddValidationRules()
        {

        }
    }
}
