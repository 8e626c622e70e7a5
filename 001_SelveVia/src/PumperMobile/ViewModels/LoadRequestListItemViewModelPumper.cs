/*
 * Builds the display state for one load request row in a list. SetFrom reads a LoadRequestModel,
 * looks up its well, tank, meter, companies and any linked ticket through the IFinder from
 * Container, and fills the text and flag properties. The status and oil/water image names are
 * computed from those flags and marked with DependsOn on them, and the images are loaded from
 * those names through ContentManager. Matches then searches the four display texts that SetFrom
 * produced.
 */
using System;
using System.Linq;
using SelveVia;
using SelveVia.Interfaces;
using SelveVia.Models;
using SelveVia.ViewModels;
using SelveVia.Content;


namespace PumperMobile.ViewModels
{
    public class LoadRequestListItemViewModelPumper : ViewModel
    {
        // It is assumed that the LoadRequest will not be edited once it has been sent.
        // This value is used so the app can display the server ID of a sent load request.
        private string RemoteID { get; set; }

        public string OrderNumber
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

        /// <summary>
        /// WellName, TankName and MeterName are plain auto-properties, not stored through Get/Set
        /// like OrderNumber, and within this code only SetFrom writes them.
        /// </summary>
        public string WellName { get; internal set; }

        public string TankName { get; internal set; }

        public string MeterName { get; internal set; }

        public bool IsOil
        {
            get
            {
                return Get<bool>();
            }
            set
            {
                Set(value);
            }
        }

        public bool IsSent
        {
            get
            {
                return Get<bool>();
            }
            set
            {
                Set(value);
            }
        }

        public string SavedDate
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

        public bool IsCancelled
        {
            get
            {
                return Get<bool>();
            }
            set
            {
                Set(value);
            }
        }

        public bool IsHauled
        {
            get
            {
                return Get<bool>();
            }
            set
            {
                Set(value);
            }
        }

        public bool IsAssociatedWithRejectedTicket
        {
            get
            {
                return Get<bool>();
            }
            set
            {
                Set(value);
            }
        }

        public string TicketPrefixAndNumber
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

        public int NumberOfLoadsToCreate
        {
            get
            {
                return Get<int>();
            }
            set
            {
                Set(value);
            }
        }

        /// <summary>
        /// Holds the model passed to SetFrom; it is assigned only after all lookups and texts for
        /// that model are done.
        /// </summary>
        public LoadRequestModel BackingData { get; set; }

        /// <summary>
        /// Checks run in priority order, so cancelled beats rejected, rejected beats hauled, and
        /// hauled beats sent. For example, a sent, hauled request whose ticket was rejected shows
        /// the rejected-ticket image. With no flag set, including before SetFrom, it shows the
        /// unsent image.
        /// </summary>
        [DependsOn(nameof(IsSent))]
        [DependsOn(nameof(IsCancelled))]
        [DependsOn(nameof(IsHauled))]
        [DependsOn(nameof(IsAssociatedWithRejectedTicket))]
        public string LoadRequestStatusImageName
        {
            get
            {
                if (IsCancelled)
                {
                    return "CancelledLoadRequest.png";
                }

                if (IsAssociatedWithRejectedTicket)
                {
                    return "LoadRequestWithRejectedTicket.png";
                }

                if (IsHauled)
                {
                    return "LoadRequestWithBoughtTicket.png";
                }

                if (IsSent)
                {
                    return "SentLoadRequest.png";
                }

                return "UnsentLoadRequest.png";
            }
        }

        [DependsOn(nameof(LoadRequestStatusImageName))]
        public Xamarin.Forms.ImageSource LoadRequestStatusImage
        {
            get
            {
                // The image is loaded again through ContentManager.LoadGlobal each time this
                // getter is read.
                return Container.Get<ContentManager>().LoadGlobal(LoadRequestStatusImageName);
            }
        }

        [DependsOn(nameof(IsOil))]
        public string OilWaterImageName
        {
            get
            {
                // IsOil defaults to false, so an item that has not been filled shows the water
                // drop.
                if (!IsOil)
                {
                    return "WaterDrop.png";
                }
                else
                {
                    return "OilBarrel.png";
                }
            }
        }

        [DependsOn(nameof(OilWaterImageName))]
        public Xamarin.Forms.ImageSource OilWaterImage
        {
            get
            {
                return Container.Get<ContentManager>().LoadGlobal(OilWaterImageName);
            }
        }

        public string TopLeftText
        {
            get
            {
                // Joins well and tank with " > ", for example "North > T1". A request with no tank
                // gives "North > " because TankName stays empty.
                return $"{WellName} > {TankName}";
            }
        }

        public string AutomationId
        {
            get
            {
                // Reuses TopLeftText, so two rows for the same well and tank get the same
                // automation ID.
                return TopLeftText;
            }
        }

        public Xamarin.Forms.GridLength ImageColumnWidth
        {
            get
            {
                return Xamarin.Forms.GridLength.Auto;
            }
        }

        public Xamarin.Forms.GridLength FirstTextColumnWidth
        {
            get
            {
                // The star sizes 0.65 and 0.35 split the width left after the Auto image column in
                // a 65:35 ratio.
                return new Xamarin.Forms.GridLength(0.65, Xamarin.Forms.GridUnitType.Star);
            }
        }

        public Xamarin.Forms.GridLength SecondTextColumnWidth
        {
            get
            {
                return new Xamarin.Forms.GridLength(0.35, Xamarin.Forms.GridUnitType.Star);
            }
        }

        public string TopRowMainText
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

        public string CalledInText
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

        public string DispatchText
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

        public string AssetAndVolumeText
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

        /// <summary>
        /// Leaves every display property at its default; SetFrom must be called before the texts or
        /// Matches are useful.
        /// </summary>
        public LoadRequestListItemViewModelPumper()
        {

        }

        /// <summary>
        /// Lookups and ticket resolution run first because the later text blocks read WellName,
        /// TankName, MeterName and TicketPrefixAndNumber set earlier in this same call.
        /// </summary>
        public void SetFrom(LoadRequestModel lr)
        {
            // Names start empty so a missing ID leaves the name blank, which the Tank and Meter
            // checks further down treat as absent.
            string well = "";
            string tank = "";
            string meter = "";
            string displayedDate;

            var finder = Container.Get<IFinder>();

            // Tank and meter lookups sit inside the well check, so a request without a WellId
            // shows no tank or meter even when their IDs are set.
            if (lr.WellId != null)
            {
                Well w = finder.GetWellByKey(lr.WellId);

                if (w == null)
                {
                    // A failed lookup puts an error text in place of the name, so it appears in
                    // TopLeftText and AssetAndVolumeText instead of a blank.
                    well = "Error finding well " + lr.WellId;
                }
                else
                {
                    well = w.Name;
                }

                if (lr.TankId != null)
                {
                    Tank t = finder.GetTankByKey(lr.TankId);

                    if (t == null)
                    {
                        tank = "Error finding tank " + lr.TankId;
                    }
                    else
                    {
                        // The tank is shown by its ProducerId, not by a name field.
                        tank = t.ProducerId;
                    }

                }

                if (lr.MeterId != null)
                {
                    Meter m = finder.GetMeterByKey(lr.MeterId);

                    if (m == null)
                    {
                        meter = "Error finding meter " + lr.MeterId;
                    }
                    else
                    {
                        meter = m.MeterName;
                    }
                }
            }

            // Compares the local calendar day of EntryEndDate with today. A request entered today
            // shows only the culture's short time ("t"), and one from any other day shows the
            // culture's short date ("d").
            if (lr.EntryEndDate.ToLocalTime().Date.Equals(DateTime.Now.Date))
            {
                displayedDate = lr.EntryEndDate.ToLocalTime().ToString("t");
            }
            else
            {
                displayedDate = lr.EntryEndDate.ToLocalTime().ToString("d");
            }

            // SelveViaLoadRequestNumber takes priority; the server key is used only when it is
            // null.
            RemoteID = lr.SelveViaLoadRequestNumber ?? lr.ServerKey.ToString();
            OrderNumber = lr.OrderNumber;
            WellName = well;
            TankName = tank;
            MeterName = meter;
            SavedDate = displayedDate;
            NumberOfLoadsToCreate = lr.NumberOfLoadsToCreate;

            // Resolves the linked ticket by number. IxleRia tickets are checked first and win over
            // a metered ticket with the same number, and water tickets are searched only when
            // neither is found. If nothing matches, TicketPrefixAndNumber and
            // IsAssociatedWithRejectedTicket are left unset.
            if (!string.IsNullOrEmpty(lr.AssociatedSelveViaTicketNumber))
            {
                IxleRiaModel assoicatedIxleRia = finder.GetAllIxleRias().FirstOrDefault(item => item.SelveViaTicketNumber == lr.AssociatedSelveViaTicketNumber);
                MeteredTicket associatedMeteredTicket = finder.GetAllMeteredTickets().FirstOrDefault(item => item.SelveViaTicketNumber == lr.AssociatedSelveViaTicketNumber);

                // The cast gives the ?? expression the common TicketBase type so either kind of
                // ticket can be handled below.
                TicketBase associatedTicket = assoicatedIxleRia ?? (TicketBase)associatedMeteredTicket;

                if (associatedTicket != null)
                {
                    // The prefix comes from the measurement method: TruckMeter gives "TMT#",
                    // ManualGauging gives "RT#", LeaseMeter gives "MT#", and any other method
                    // keeps "TK#". An example result is "RT# 1001".
                    string ticketPrefix = "TK#";

                    if (associatedTicket.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.TruckMeter)
                    {
                        ticketPrefix = "TMT#";
                    }
                    else if (associatedTicket.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.ManualGauging)
                    {
                        ticketPrefix = "RT#";
                    }
                    else if (associatedTicket.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.LeaseMeter)
                    {
                        ticketPrefix = "MT#";
                    }

                    TicketPrefixAndNumber = ticketPrefix + " " + lr.AssociatedSelveViaTicketNumber;
                    IsAssociatedWithRejectedTicket = associatedTicket.IsValid == false;
                }
                else
                {
                    WaterTicketModel associatedWaterTicket = finder.GetAllWaterTickets().FirstOrDefault(item => item.SelveViaTicketNumber == lr.AssociatedSelveViaTicketNumber);
                    if (associatedWaterTicket != null)
                    {
                        TicketPrefixAndNumber = "WT# " + lr.AssociatedSelveViaTicketNumber;
                        IsAssociatedWithRejectedTicket = associatedWaterTicket.IsRejected;
                    }
                }
            }
            else
            {
                // With no associated ticket number, only the rejected flag is derived, from the
                // gauger ticket returned for this request; no ticket text is shown.
                GaugerTicketModelBase gaugerTicket = finder.GetAssociatedGaugerTicket(lr);
                if (gaugerTicket != null)
                {
                    IsAssociatedWithRejectedTicket = !gaugerTicket.IsValid;
                }
            }

            BackingData = lr;
            IsSent = lr.Sent;
            IsCancelled = lr.IsCancelled;
            IsOil = lr.OilOrExpense == OilOrExpense.Oil;
            // Hauled depends only on the presence of an associated ticket number, even when no
            // matching ticket was found locally.
            IsHauled = !lr.AssociatedSelveViaTicketNumber.IsNullOrEmpty();

            // If the load request has been sent, show its remote ID from the server as the ID.
            // Otherwise, the load request hasn't been sent yet so it doesn't have
            // a remote ID from the server. 
            if (lr.Sent)
            {
                // For example, RemoteID 5120 with order 77 gives "LR# 5120 Order# 77". An unsent
                // request with NumberOfLoadsToCreate 3 shows "Unsent (3 Load Requests)", and one
                // with 1 or 0 shows "Unsent Load Request".
                string idAndOrderText = $"LR# {RemoteID}";
                if (!OrderNumber.IsNullOrEmpty())
                {
                    idAndOrderText += $" Order# {OrderNumber}";
                }
                TopRowMainText = idAndOrderText;
            }
            else if (NumberOfLoadsToCreate > 1)
            {
                TopRowMainText = string.Format("Unsent ({0} Load Requests)", NumberOfLoadsToCreate);
            }
            else
            {
                TopRowMainText = "Unsent Load Request";
            }

            CalledInText = $"Called in {SavedDate}";


            //
            // Set the Dispatch text
            //
            string dispatchText = "";



            if (lr.PullDate.HasValue)
            {
                // PullDate holds ticks; the DateTime is built from them without the local-time
                // conversion used for EntryEndDate.
                var asDate = new DateTime(lr.PullDate.Value);
                // This needs to be localized, so we'll leave the date formatting up to the user's locale
                dispatchText = "Pull Date " + asDate.ToString("d");
            }

            // Company text is only added for oil requests. Having both companies gives "Marketer
            // to Trucker", and having only the marketing company gives its name. Having only the
            // trucking company adds nothing here.
            if (lr.OilOrExpense == OilOrExpense.Oil)
            {
                Company marketingCompany = finder.GetCompanyByKey(lr.MarketingCompanyId);
                Company truckingCompany = finder.GetCompanyByKey(lr.TruckingCompanyId);

                if (marketingCompany != null && truckingCompany != null)
                {
                    if (!dispatchText.IsNullOrWhiteSpace())
                    {
                        dispatchText += "\n";
                    }
                    dispatchText += marketingCompany.CompanyName + " to " + truckingCompany.CompanyName;
                }
                else if (marketingCompany != null)
                {
                    if (!dispatchText.IsNullOrWhiteSpace())
                    {
                        dispatchText += "\n";
                    }
                    dispatchText += marketingCompany.CompanyName;
                }
            }
            
            if (!lr.TruckingDriverFullName.IsNullOrWhiteSpace())
            {
                if (!dispatchText.IsNullOrWhiteSpace())
                {
                    dispatchText += "\n";
                }
                dispatchText += "Driver: " + lr.TruckingDriverFullName;
            }

            // TicketPrefixAndNumber was set by the ticket lookup earlier in this call, so that
            // lookup has to stay above this block.
            if (!TicketPrefixAndNumber.IsNullOrWhiteSpace())
            {
                if (!dispatchText.IsNullOrWhiteSpace())
                {
                    dispatchText += "\n";
                }
                dispatchText += TicketPrefixAndNumber;
            }

            DispatchText = dispatchText;



            //
            // Set the asset & volume text
            //
            AssetAndVolumeText = $"Well: {WellName}";

            if (!TankName.IsNullOrWhiteSpace())
            {
                AssetAndVolumeText += $"\nTank: {TankName}";
            }
            else if (!MeterName.IsNullOrWhiteSpace())
            {
                AssetAndVolumeText += $"\nMeter: {MeterName}";
            }

            if (lr.EstimatedValue.HasValue)
            {
                AssetAndVolumeText += $"\nEstimated Volume: {lr.EstimatedValue.Value.ToString("n2")}";

                if (lr.MeasurementTypeId == 1)
                {
                    AssetAndVolumeText += " Brls";
                }
                else if (lr.MeasurementTypeId == 2)
                {
                    AssetAndVolumeText += " Gal";
                }

                if (lr.MaterialTypeId == 1)
                {
                    AssetAndVolumeText += " Wtr";
                }
                else if (lr.MaterialTypeId == 2)
                {
                    AssetAndVolumeText += " Oil";
                }
            }
        }

        /// <summary>
        /// Registers no validation rules for this item.
        /// </summary>
        protected override void AddValidationRules()
        {
            
        }

        /// <summary>
        /// Builds a one-line summary instead of the multi-line texts. It prefers the pull date over
        /// DateAvailable, puts ", " after the date, and separates the remaining parts with single
        /// spaces. For non-oil requests it shows the trucking company alone.
        /// </summary>
        private static string GetDescriptionText(LoadRequestModel lr)
        {
            string textString = "";

            if (lr.PullDate.HasValue)
            {
                var asDate = new DateTime(lr.PullDate.Value);
                textString = "Pull Date " + asDate.ToString("d") + ", ";
            }
            else if (lr.DateAvailable.HasValue)
            {
                textString = "Available " + lr.DateAvailable.Value.ToString("d") + ", ";
            }

            if (lr.EstimatedValue.HasValue)
            {
                textString += lr.EstimatedValue.Value.ToString("n2");

                if (lr.MeasurementTypeId == 1)
                {
                    textString += " Brls";
                }
                else if (lr.MeasurementTypeId == 2)
                {
                    textString += " Gal";
                }

                if (lr.MaterialTypeId == 1)
                {
                    textString += " Wtr";
                }
                else if (lr.MaterialTypeId == 2)
                {
                    textString += " Oil";
                }
            }

            var finder = Container.Get<IFinder>();

            if (lr.OilOrExpense == OilOrExpense.Oil)
            {
                Company marketingCompany = finder.GetCompanyByKey(lr.MarketingCompanyId);
                Company truckingCompany = finder.GetCompanyByKey(lr.TruckingCompanyId);

                if (marketingCompany != null && truckingCompany != null)
                {
                    if (!textString.IsNullOrEmpty())
                    {
                        textString += " ";
                    }
                    textString += marketingCompany.CompanyName + " to " + truckingCompany.CompanyName;
                }
                else if (marketingCompany != null)
                {
                    if (!textString.IsNullOrEmpty())
                    {
                        textString += " ";
                    }
                    textString += marketingCompany.CompanyName;                    
                }                
            }
            else
            {
                Company truckingCompany = finder.GetCompanyByKey(lr.TruckingCompanyId);

                if (truckingCompany != null)
                {
                    if (!textString.IsNullOrEmpty())
                    {
                        textString += " ";
                    }
                    textString += truckingCompany.CompanyName;
                }
            }

            return textString;
        }

        /// <summary>
        /// A null search text becomes empty, and the comparison is a lower-invariant substring
        /// test. An item that has not been filled has null texts and matches nothing, even an empty
        /// search.
        /// </summary>
        public bool Matches(string text)
        {
            text = text?.ToLowerInvariant() ?? string.Empty;
            return TopRowMainText?.ToLowerInvariant().Contains(text) == true
                || CalledInText?.ToLowerInvariant().Contains(text) == true
                || DispatchText?.ToLowerInvariant().Contains(text) == true
                || AssetAndVolumeText?.ToLowerInvariant().Contains(text) == true;
        }
    }
}
