/*
 * Display state for one ticket row in the pumper review list, built from either a PumperAppIxleRia
 * or a PumperAppMeteredTicket. Each SetFrom overload sets its own source property and nulls the
 * other, then calls SetFromBase. SetFromBase fills the text common to both kinds, calls
 * SetVolumeText, which branches on whichever source property is set, and sets the status and
 * review fields. The overload then adds the well and tank or meter name and the server-submission
 * flags. Image names are computed from those private fields, and Matches searches the displayed
 * texts.
 */
using System;
using System.Linq;

using PumperMobile.Models;
using SelveVia;
using SelveVia.Forms;
using SelveVia.Interfaces;
using SelveVia.ViewModels;
using PumperMobile.Data;

using SelveVia.Models;
using SelveVia.Content;
using SelveVia.Enums;

namespace PumperMobile.ViewModels
{
    // Pumper version of the class
    public class ReviewIxleRiaListViewModel : ViewModel
    {
        /// <summary>
        /// Only one of IxleRia and MeteredTicket is set at a time; SetFrom clears the other, and
        /// SetVolumeText relies on that.
        /// </summary>
        public PumperAppIxleRia IxleRia { get; set; }

        public PumperAppMeteredTicket MeteredTicket { get; set; }

        public DateTime SaveDateLocal { get; set; }

        public string SelveViaTicketNumber { get; set; }
        private bool hasBeenReviewedByPumper = false;

        public string AutomationId
        {
            get
            {
                // Any status other than NoAction counts as reviewed. An example ID is
                // "North\nTank: T1_Bought_NotReviewed", which includes the newline from
                // WellTankMeterName.
                string reviewStatus = pumperAcceptedStatus == PumperAcceptedStatus.NoAction ? "NotReviewed" : "Reviewed";
                return WellTankMeterName + "_" + ticketStatus.ToString() + "_" + reviewStatus;
            }
        }

        public string VolumeText { get; set; }

        private string WellTankMeterName { get; set; }

        public string AssetAndVolumeText
        {
            get
            {
                // Computed on each read. Before SetFrom it is just "\n", so it is never null.
                return WellTankMeterName + "\n" + VolumeText;
            }
        }

        public string TicketTypeAndNumberText
        {
            get
            {
                return Get<string>();
            }
            set
            {
                Set(value);
            }
        }

        public string DateAndTimeDisplay
        {
            get
            {
                // Uses a fixed month/day/year and 12-hour pattern. The "/" and "tt" parts still
                // take the current culture's date separator and AM/PM designators.
                return SaveDateLocal.ToString("MM/dd/yyyy h:mm tt");
            }
        }

        private PumperTicketStatus ticketStatus;

        public string TicketStatusImageName
        {
            get
            {
                // SetTicketStatusValue stores a single status, so the order of these checks does
                // not change the result. Bought, the default status, falls through to the
                // needs-action image.
                if (ticketStatus == PumperTicketStatus.Corrected)
                {
                    return "correction.png";
                }

                if (ticketStatus == PumperTicketStatus.Voided)
                {
                    return "voided.png";
                }

                if (ticketStatus == PumperTicketStatus.Rejected)
                {
                    return "rejected.png";
                }

                if (ticketStatus == PumperTicketStatus.Paper)
                {
                    return "manual.png";
                }

                return "TicketNeedsAction.png";
            }
        }

        public Xamarin.Forms.ImageSource TicketStatusImage
        {
            get
            {
                return Container.Get<ContentManager>().LoadGlobal(TicketStatusImageName);
            }
        }

        /// <summary>
        /// Starts true, so an item that has not been filled does not show the unsent icon.
        /// </summary>
        private bool hasTicketBeenSubmittedToServer = true;

        private PumperAcceptedStatus pumperAcceptedStatus;
        private bool hasReviewBeenSubmittedToServer = false;

        /// <summary>
        /// An unsent ticket shows the unsent icon before anything else. An unreviewed ticket shows
        /// a theme image (Light, otherwise Dark). A review not yet sent shows unsent again, and
        /// otherwise Accepted shows success and any other reviewed status shows reject. For
        /// example, a sent ticket that was accepted but whose review has not been sent shows
        /// icon_unsent.png.
        /// </summary>
        public string PumperStatusImageName
        {
            get
            {
                if (!hasTicketBeenSubmittedToServer)
                {
                    return "icon_unsent.png";
                }

                if (pumperAcceptedStatus == PumperAcceptedStatus.NoAction)
                {
                    if (Styling.CurrentAppTheme == AppTheme.Light)
                    {
                        return "Unreviewed_Light.png";
                    }
                    else
                    {
                        return "Unreviewed_Dark.png";
                    }
                }

                if (!hasReviewBeenSubmittedToServer)
                {
                    return "icon_unsent.png";
                }

                if (pumperAcceptedStatus == PumperAcceptedStatus.Accepted)
                {
                    return "icon_success.png";
                }
                else
                {
                    return "icon_reject.png";
                }
            }
        }

        public Xamarin.Forms.ImageSource PumperStatusImage
        {
            get
            {
                return Container.Get<ContentManager>().LoadGlobal(PumperStatusImageName);
            }
        }

        /// <summary>
        /// Built by SetFromBase through appending, starting from null, with newlines placed only
        /// between parts.
        /// </summary>
        public string DocumentMarketerText { get; set; }

        public Xamarin.Forms.GridLength ImageColumnWidth
        {
            get
            {
                return Xamarin.Forms.GridLength.Auto;
            }
        }

        public ReviewIxleRiaListViewModel()
        {

        }

        /// <summary>
        /// Sets IxleRia before SetFromBase, because SetVolumeText reads it to choose the run
        /// ticket branch.
        /// </summary>
        public void SetFrom(PumperAppIxleRia ixleRia)
        {
            MeteredTicket = null;
            IxleRia = ixleRia;

            SetFromBase(ixleRia);

            var finder = Container.Get<IFinder>();

            // The well is found only through the tank, so a missing tank leaves both names blank
            // and the text reads "\nTank: ".
            Tank tank = finder.GetTankByKey(ixleRia.TankId);
            Well well = null;

            if (tank != null)
            {
                well = finder.GetWellByKey(tank.WellId);
            }

            WellTankMeterName = $"{well?.Name}\nTank: {tank?.ProducerId}";

            hasTicketBeenSubmittedToServer = ixleRia.IsSent;

            if (ixleRia != null)
            {
                hasReviewBeenSubmittedToServer = ixleRia.HasReviewBeenSent;
            }           
        }

        /// <summary>
        /// Clears IxleRia first, because SetVolumeText checks IxleRia before MeteredTicket.
        /// </summary>
        public void SetFrom(PumperAppMeteredTicket meteredTicket)
        {
            IxleRia = null;
            MeteredTicket = meteredTicket;

            SetFromBase(meteredTicket);

            var finder = Container.Get<IFinder>();
            var allMeters = finder.GetAllMeters();
            // Meter and well are found by scanning the full lists on MeterId and WellId, rather
            // than by the key lookups used for IxleRia tickets.
            Meter meter = allMeters.FirstOrDefault(item => item.MeterId == MeteredTicket.MeterId);
            Well well = null;

            if (meter != null)
            {
                well = finder.GetAllWells().FirstOrDefault(item => item.WellId == meter.WellId);
            }

            WellTankMeterName = $"{well?.Name}\nMeter: {meter?.MeterName}";

            hasTicketBeenSubmittedToServer = meteredTicket.IsSent;
                        
            if (meteredTicket != null)
            {
                hasReviewBeenSubmittedToServer = meteredTicket.HasReviewBeenSent;
            }
        }

        private void SetFromBase(TicketBase ticket)
        {
            // Reads DocumentMarketerText at call time, so the first part added gets no leading
            // newline and each later part gets one. For example, paper number P1, no order and
            // company M give "Paper Tk# P1\nM".
            string prefixIfNecessary()
            {
                if (DocumentMarketerText.IsNullOrWhiteSpace())
                {
                    return "";
                }
                else
                {
                    return "\n";
                }
            }

            // ManualGauging maps to "IxleRia" and LeaseMeter to "Metered Ticket". Every other
            // method, including TruckMeter, maps to "Truck Meter Ticket".
            string ticketPrefix = ticket.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.ManualGauging ? "IxleRia" :
                (ticket.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.LeaseMeter ? "Metered Ticket" : "Truck Meter Ticket");

            TicketTypeAndNumberText = ticketPrefix + " #" + ticket.SelveViaTicketNumber;

            // A null PaperTicketNumber makes the negated result null, which ?? turns into false; a
            // blank number also gives false.
            bool hasPaperTicket = !ticket.PaperTicketNumber?.Number.IsNullOrWhiteSpace() ?? false;

            if (hasPaperTicket)
            {
                DocumentMarketerText += prefixIfNecessary() + "Paper Tk# " + ticket.PaperTicketNumber?.Number;
            }

            if (ticket.ParentLoadRequestId.HasValue)
            {
                var loadRequest = Container.Get<IFinder>().GetLoadRequestByServerKey(ticket.ParentLoadRequestId);

                if (!string.IsNullOrEmpty(loadRequest?.OrderNumber))
                {
                    DocumentMarketerText += prefixIfNecessary() + "Order #" + loadRequest.OrderNumber;
                }
            }

            var marketingCompany = Container.Get<IFinder>().GetCompanyByKey(ticket.MarketingCompanyId);

            if (marketingCompany != null)
            {
                DocumentMarketerText += prefixIfNecessary() + marketingCompany.CompanyName;
            }

            // Must run after the overload has assigned IxleRia or MeteredTicket, since that choice
            // picks the volume branch.
            SetVolumeText();

            SetTicketStatusValue(ticket);

            SelveViaTicketNumber = ticket.SelveViaTicketNumber;

            hasBeenReviewedByPumper = ticket.PumperAcceptedStatus != PumperAcceptedStatus.NoAction;
            pumperAcceptedStatus = ticket.PumperAcceptedStatus;

            // SaveTime plus LocalTimeOffset is taken as ticks of local wall-clock time and marked
            // Local, so it is not converted again.
            SaveDateLocal = new DateTime(ticket.SaveTime + ticket.LocalTimeOffset, DateTimeKind.Local);
        }

        private void SetVolumeText()
        {
            // Rejection is checked first. Then net barrels are preferred, then actual gross, then
            // gross standard. For example, a null net with an actual gross of 150.5 gives "Gross
            // Barrels : 150.50". If none is set, the text is "Unknown Volume".
            if (IxleRia != null)
            {
                if (IxleRia.IsValid == false)
                {
                    VolumeText = "Rejected";
                    return;
                }

                decimal? volumeToUse = null;
                string volumeMeasurementString = null;

                if (IxleRia.CalculatedNetBarrels != null)
                {
                    volumeMeasurementString = "Net";
                    volumeToUse = IxleRia.CalculatedNetBarrels;
                }

                if (!volumeToUse.HasValue)
                {
                    if (IxleRia.CalculatedActualGrossBarrels != null)
                    {
                        volumeMeasurementString = "Gross";
                        volumeToUse = IxleRia.CalculatedActualGrossBarrels;
                    }
                }

                if (!volumeToUse.HasValue)
                {
                    if (IxleRia.CalculatedGrossStandardBarrels != null)
                    {
                        volumeMeasurementString = "Gross";
                        volumeToUse = IxleRia.CalculatedGrossStandardBarrels;
                    }
                }

                if (volumeToUse != null)
                {
                    VolumeText = $"{volumeMeasurementString} Barrels : {volumeToUse.Value.ToString("n2")}";
                    return;
                }

                VolumeText = "Unknown Volume";
            }
            else if (MeteredTicket != null)
            {
                var theMeter = Container.Get<IFinder>().GetAllMeters().FirstOrDefault(item => item.MeterId == MeteredTicket.MeterId);

                // The checks run in order: rejected, then no volume, then unknown meter, then no
                // unit. Each writes its own message and stops.
                if (MeteredTicket.IsValid == false)
                {
                    VolumeText = "Rejected";
                    return;
                }

                if (MeteredTicket.MeterMeasure?.GrossVolume == null &&
                    MeteredTicket.MeterMeasure?.NetVolume == null)
                {
                    VolumeText = "Unknown volume";
                    return;
                }

                if (theMeter == null)
                {
                    VolumeText = "Unknown meter";
                    return;
                }

                string volumeMeasurementTypeString = null;

                if (theMeter.HasBarrels)
                {
                    volumeMeasurementTypeString = "Barrels";
                }
                // Checked after barrels, so a meter that has both units reports Gallons.
                if (theMeter.HasGallons)
                {
                    volumeMeasurementTypeString = "Gallons";
                }

                if (string.IsNullOrEmpty(volumeMeasurementTypeString))
                {
                    VolumeText = "Meter not configured for barrels or gallons";
                    return;
                }

                // Net volume is preferred, and gross is used only when net is null.
                if (MeteredTicket.MeterMeasure?.NetVolume != null)
                {
                    VolumeText = "Net " + volumeMeasurementTypeString + " : " + MeteredTicket.MeterMeasure.NetVolume.Value.ToString("n2");
                    return;
                }

                if (MeteredTicket.MeterMeasure?.GrossVolume != null)
                {
                    VolumeText = "Gross " + volumeMeasurementTypeString + " : " + MeteredTicket.MeterMeasure.GrossVolume.Value.ToString("n2");
                }
            }
        }

        /// <summary>
        /// Precedence is void, then rejected, then correction, then paper, and otherwise Bought.
        /// For example, a voided correction ticket is shown as Voided.
        /// </summary>
        private void SetTicketStatusValue(TicketBase ticket)
        {
            if (ticket.IsVoid)
            {
                ticketStatus = PumperTicketStatus.Voided;
                return;
            }

            if (ticket.IsValid == false)
            {
                ticketStatus = PumperTicketStatus.Rejected;
                return;
            }

            if (ticket.IsCorrection)
            {
                ticketStatus = PumperTicketStatus.Corrected;
                return;
            }

            if (ticket.IsPaper)
            {
                ticketStatus = PumperTicketStatus.Paper;
                return;
            }

            ticketStatus = PumperTicketStatus.Bought;
        }

        /// <summary>
        /// Registers no validation rules for this item.
        /// </summary>
        protected override void AddValidationRules()
        {
            
        }

        /// <summary>
        /// Like the load request version, a null search text is searched as an empty text.
        /// </summary>
        public bool Matches(string text)
        {
            // AssetAndVolumeText and DateAndTimeDisplay are never null, so an empty search matches
            // every item, even one that has not been filled.
            text = text?.ToLowerInvariant() ?? string.Empty;
            return TicketTypeAndNumberText?.ToLowerInvariant().Contains(text) == true
                || AssetAndVolumeText?.ToLowerInvariant().Contains(text) == true
                || DocumentMarketerText?.ToLowerInvariant().Contains(text) == true
                || DateAndTimeDisplay?.ToLowerInvariant().Contains(text) == true;
        }
    }
}
