/*
 * Turns one ticket model, an optional parent ticket and the current user into read-only display
 * values for a ticket detail screen. SetFrom is the entry point. It resolves keys through the
 * IFinder service (companies, trucks, load requests, cargo tanks, materials, crude types) and
 * fills both plain auto-properties and change-notifying properties, passing the destination fields
 * through SetDestinationValues. When a parent ticket is given, the destination, cargo tank, hazmat
 * and manual bill of lading come from the parent instead of the ticket. The latitude and longitude
 * members implement IUserLatLong and feed UserLatLongDisplay and ShowUserLatLong, whose DependsOn
 * attributes name the inputs they follow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelveVia.Constants;
using SelveVia.Dto.Enums;
using SelveVia.Content;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.Interfaces;
using Xamarin.Essentials;
using KeyDescMaterial = SelveVia.Models.Material;

namespace SelveVia.ViewModels
{
    /// <summary>
    /// Abstract base: subclasses must supply BackingData, and they may override SetFrom to add
    /// their own fields after calling it.
    /// </summary>
    public abstract class TicketDetailViewModel : ViewModel, IUserLatLong
    {
        public abstract TicketBase BackingData { get; }

        private string destinationDescription;

        private string facilityOperator;

        private string forTheAccountOf;

        private string cargoTanksDisplay;

        private string hazmatDisplay;

        private string manualBillOfLading;

        /// <summary>
        /// True only when the user may see witness emails and a witness name is present; the
        /// DependsOn attributes tie this value to changes in either input.
        /// </summary>
        [DependsOn(nameof(CanUserSeeWitnessEmail))]
        [DependsOn(nameof(Witness))]
        public bool ShowWitnessEmail => CanUserSeeWitnessEmail && !String.IsNullOrEmpty(Witness);

        public bool ShowTicketImageButton { get; set; }

        public List<TicketDetailViewModel> FamilyTicketDetailViewModels { get; } = new List<TicketDetailViewModel>();

        public TicketBase ParentTicket { get; set; }

        public string TicketId { get; protected set; }

        public string SelveViaTicketNumber { get; set; }

        public string HasSplitLoad { get; protected set; }

        public bool AddNextButton { get; set; }

        public bool CanEdit { get; set; }

        public bool CanEditTank { get; set; }

        public bool CanEditCrudeType { get; set; }

        public string LoadRequestId { get; protected set; }

        public string LoadRequestOrderNumber { get; set; }

        /// <summary>
        /// The well stays locked for any ticket linked to a load request, because SetFrom fills
        /// LoadRequestId whenever it finds a request or a request id.
        /// </summary>
        public bool CanEditWell => CanEdit && String.IsNullOrEmpty(LoadRequestId);

        public Well Well { get; set; }

        public string WellName { get; set; }

        /// <summary>
        /// Falls back to the localized unknown text both when Well is null and when its
        /// LegalDescription is null.
        /// </summary>
        public string LegalDescription => Well?.LegalDescription ?? Strings.Get("T_Unknown_Common");

        public string FederalTribalNumber => Well?.COC ?? Strings.Get("T_Unknown_Common");

        /// <summary>
        /// Unlike the two properties above, this one has no fallback and yields null when Well is
        /// null.
        /// </summary>
        public string LeaseIdentifier => Well?.LeaseIdentifier;

        public string FieldName { get; protected set; }

        /// <summary>
        /// Stored through the base ViewModel's Get/Set, unlike the plain auto-properties around it,
        /// which have no setter logic of their own.
        /// </summary>
        public string DriverFullName
        {
            get => Get<string>();
            set => Set(value);
        }

        public string DriverPhoneNumber
        {
            get => Get<string>();
            set => Set(value);
        }

        public bool CanPickPrimaryTruckingCompany { get; set; }

        public string PrimaryTruckingCompanyName { get; set; }

        public string HaulingTruckingCompanyName { get; set; }

        public bool HasOriginalDownloadedTicketCreatorName
        {
            get => Get<bool>();
            set => Set(value);
        }

        /// <summary>
        /// These display flags start out true, and SetFrom changes only ShowManualBol, so the rest
        /// keep their defaults unless a subclass or caller sets them.
        /// </summary>
        public bool ShowDestinationInformation { get; set; } = true;

        public bool ShowHazmatClass { get; set; } = true;

        public bool ShowManualBol { get; set; } = true;

        public bool ShowUnknownTruckMeters { get; set; } = true;

        public bool CanUserSeeWitnessEmail { get; set; } = true;

        public bool ShowDriverName { get; set; } = true;

        public bool ShowCargo { get; set; } = true;

        public bool ShowPumperReviewValues { get; set; }

        public bool TicketIsComplete { get; set; } = true;

        public List<DeliveryComment> DeliveryComments { get; protected set; } = new List<DeliveryComment>();

        public List<DeliveryTicketModel> DeliveryTickets { get; protected set; } = new List<DeliveryTicketModel>();

        public System.Collections.ObjectModel.ObservableCollection<PaperTicketNumberModel> PaperTicketNumbers { get; protected set; } = new System.Collections.ObjectModel.ObservableCollection<PaperTicketNumberModel>();

        public PumperAcceptedStatus PumperAcceptedStatus { get; set; }

        public List<AdditionalFreightChargesModel> AdditionalFreightCharges { get; protected set; } = new List<AdditionalFreightChargesModel>();

        public string PumperFullName { get; set; }

        public string PumperReviewComment { get; set; }

        public List<CommentModel> AllComments { get; set; } = new List<CommentModel>();

        public string OriginalDownloadedTicketCreatorFullName { get; protected set; }

        public Comment Comment { get; protected set; }

        public bool ShowPaperTicketNumberSentStatus { get; set; } = true;

        public List<DisagreementCommentModelShared> DisagreementComments { get; protected set; }

        public string MarketingCompanyName
        {
            get => Get<string>();
            protected set => Set(value);
        }

        public string DestinationDescription
        {
            get => destinationDescription;
            set
            {
                SetProperty(ref destinationDescription, value);
            }
        }

        public Destination Destination { get; protected set; }

        public Destination ParentTicketDestination { get; protected set; }

        /// <summary>
        /// Prefers the parent's destination, so for a split ticket with a parent passed to SetFrom,
        /// this yields the parent's destination rather than the ticket's own.
        /// </summary>
        public Destination EffectiveDestination => ParentTicketDestination ?? Destination;

        public string FacilityOperator
        {
            get => facilityOperator;
            set => SetProperty(ref facilityOperator, value);
        }

        public string ForTheAccountOf
        {
            get => forTheAccountOf;
            set => SetProperty(ref forTheAccountOf, value);
        }

        public string CargoTanksDisplay
        {
            get => cargoTanksDisplay;
            set => SetProperty(ref cargoTanksDisplay, value);
        }

        public string HazmatDisplay
        {
            get => hazmatDisplay;
            set => SetProperty(ref hazmatDisplay, value);
        }

        public string Witness { get; protected set; }

        public string WitnessEmail { get; set; }

        public string CommentDisplay => Comment?.Comments;

        /// <summary>
        /// An empty or null email shows the localized "none given" text instead.
        /// </summary>
        public string WitnessEmailDisplay => String.IsNullOrEmpty(WitnessEmail) ? Strings.Get("T_NoneGiven_SharedTicketDetails") : WitnessEmail;

        public string CorrectionComment { get; set; }

        public string ManualEntryComment { get; set; }

        public string DriverComment { get; set; }

        public bool IsValid { get; set; }

        public string TicketStatus { get; protected set; }

        public string TicketSentStatusForDebug { get; protected set; }

        public string LookupDateTimeLocalString { get; protected set; }

        public string SaveDateTimeLocalString { get; protected set; }

        public string TicketSentStatusAsString { get; set; }

        public string TicketSentDateAsString { get; protected set; }

        public string TruckNumber { get; set; }

        public string TrailerNumber { get; private set; }

        public string CrudeTypeDisplay { get; protected set; }

        public string ManualBillOfLading
        {
            get => manualBillOfLading;
            set => SetProperty(ref manualBillOfLading, value);
        }

        public string DisplayName { get; protected set; }

        public IxleRiaMeasurementMethod IxleRiaMeasurementMethod { get; set; }

        public string MeterName { get; set; }

        public string MeterTransactionNumber { get; set; }

        public MeterMeasure MeterMeasure { get; protected set; }

        public Meter Meter { get; protected set; }

        /// <summary>
        /// The location fields below use explicit backing fields with SetProperty rather than the
        /// base Get/Set store.
        /// </summary>
        private bool isObtainingUserLatLon;

        public bool IsObtainingUserLatLon
        {
            get => isObtainingUserLatLon;
            set => SetProperty(ref isObtainingUserLatLon, value);
        }

        private decimal? userLatitude;

        public decimal? UserLatitude
        {
            get => userLatitude;
            set => SetProperty(ref userLatitude, value);
        }

        private decimal? userLongitude;

        public decimal? UserLongitude
        {
            get => userLongitude;
            set => SetProperty(ref userLongitude, value);
        }

        [DependsOn(nameof(UserLatitude))]
        [DependsOn(nameof(UserLongitude))]
        [DependsOn(nameof(HadErrorGettingLatLong))]
        public string UserLatLongDisplay
        {
            get
            {
                // The error text takes priority over any stored coordinates.
                if (HadErrorGettingLatLong)
                {
                    return Strings.Get("T_ErrorGettingLatLong_SharedTicketDetails");
                }

                // Both coordinates must be present; with only one, the result is null. The
                // "#.######" format keeps up to six decimals and drops trailing zeros, so 40.5 and
                // -104.25 give "40.5° / -104.25°".
                if (userLongitude.HasValue && userLatitude.HasValue)
                {
                    return UserLatitude.Value.ToString("#.######") + "° / " + UserLongitude.Value.ToString("#.######") + "°";
                }

                return null;
            }
        }

        private bool hadErrorGettingLatLong;

        public bool HadErrorGettingLatLong
        {
            get => hadErrorGettingLatLong;
            set => SetProperty(ref hadErrorGettingLatLong, value);
        }

        public bool HasSavedLatLong { get; set; }

        /// <summary>
        /// Requires map support on the device and the device-location option. It also requires a
        /// non-empty display string, and the error text counts as one. It stays hidden while a
        /// position is being obtained.
        /// </summary>
        [DependsOn(nameof(UserLatLongDisplay))]
        [DependsOn(nameof(IsObtainingUserLatLon))]
        public bool ShowUserLatLong => Container.Get<IDevice>().SupportsMaps && Container.Get<IAppOptionsManager>().UseDeviceLocation && !string.IsNullOrEmpty(UserLatLongDisplay) && !isObtainingUserLatLon;

        /// <summary>
        /// Requires a non-null ticket whose AllComments and AdditionalFreightCharges can be
        /// enumerated; user and parentTicket may be null.
        /// </summary>
        public virtual void SetFrom(TicketBase ticket, TicketBase parentTicket, ICollection<TicketBase> allTickets, PinLoginUserBase user)
        {
            IFinder finder = Container.Get<IFinder>();

            // A null user yields the localized unknown-driver name; otherwise the first and last
            // names are joined with one space.
            DriverFullName = user == null ? Strings.Get("T_UnknownDriver_SharedTicketDetails") : user.FirstName + " " + user.LastName;

            // A null user gives a null company id, which takes the first branch unless the
            // ticket's id also equals it. In the else branch, HaulingTruckingCompanyName is left
            // at whatever value it already had.
            var userCompanyId = user?.CompanyId;
            if (ticket.PrimaryTruckingCompanyId != userCompanyId)
            {
                PrimaryTruckingCompanyName = finder.GetCompanyByKey(ticket.PrimaryTruckingCompanyId)?.CompanyName;
                HaulingTruckingCompanyName = user?.CompanyName;
            }
            else
            {
                PrimaryTruckingCompanyName = user?.CompanyName;
            }

            // MasterId 0 or below shows the barcode N/A marker instead of a number.
            TicketId = (ticket.MasterId > 0) ? ticket.MasterId.ToString() : BarcodeViewModel.N_A;
            // A ticket with no SelveVia number yet shows the localized "issued after submit" text.
            SelveViaTicketNumber = !string.IsNullOrEmpty(ticket.SelveViaTicketNumber) ? ticket.SelveViaTicketNumber : Strings.Get("T_IssuedAfterSubmit_SharedTicketDetails");
            if (ticket.TruckId != null)
            {
                // An id that matches no truck gives a null TruckNumber; only tickets without a
                // truck id use the manually typed number.
                var truckModel = Container.Get<IFinder>().GetAllTrucks().Where(x => x.TruckId == ticket.TruckId.Value).FirstOrDefault();
                TruckNumber = truckModel?.TruckNumber;
            }
            else
            {
                TruckNumber = ticket.ManualTruckNumber;
            }
            TrailerNumber = ticket.TrailerNumber;

            // A ticket counts as a split load when it stores a parent id other than 0 or when a
            // parent ticket object is passed in.
            bool hasParentTicket = (ticket.ParentId != 0) || (parentTicket != null);
            HasSplitLoad = !hasParentTicket ? Strings.Get("T_No") : Strings.Get("T_Yes");

            // check to see if ticket was created by someone else
            HasOriginalDownloadedTicketCreatorName = !string.IsNullOrEmpty(ticket.DownloadedTicketUserFirstName) && !string.IsNullOrEmpty(ticket.DownloadedTicketUserLastName);

            // ticket creator name (could be the one who's viewing this page)
            OriginalDownloadedTicketCreatorFullName = ticket.DownloadedTicketUserFirstName + " " + ticket.DownloadedTicketUserLastName;

            TicketStatus = ticket.GetStatusString();

            IsValid = (ticket.IsValid == true);

            TicketSentStatusForDebug = ticket.SentStatus.ToString();
            // The DateTime(long) constructor takes ticks, so LocalTimeOffset is added in ticks
            // before the value is marked Local. A SaveTime of 0 or less means no save time and
            // leaves the string null.
            LookupDateTimeLocalString = new DateTime(ticket.LookUpDateTime + ticket.LocalTimeOffset, DateTimeKind.Local).ToString();
            if (ticket.SaveTime > 0)
                SaveDateTimeLocalString = new DateTime(ticket.SaveTime + ticket.LocalTimeOffset, DateTimeKind.Local).ToString();
            else
                SaveDateTimeLocalString = null;

            if (ticket.IsSent)
                TicketSentStatusAsString = Strings.Get("T_Yes");
            else
                TicketSentStatusAsString = Strings.Get("T_No");

            // The year check uses the raw SentTime without the offset. For example, SentTime 0 is
            // year 1, which shows the unknown text; only later dates get the offset applied.
            var date = new DateTime(ticket.SentTime);
            if (date.Year < 2000)
            {
                TicketSentDateAsString = Strings.Get("T_Unknown_Common");
            }
            else
            {
                TicketSentDateAsString = new DateTime(ticket.SentTime + ticket.LocalTimeOffset, DateTimeKind.Local).ToString();
            }

            var loadRequestId = ticket.ParentLoadRequestId;
            var loadRequest = ticket.CachedLoadRequest;
            // A fallback search happens only when the ticket has neither a cached load request nor
            // a load request id. It matches load requests by SelveVia ticket number, so a ticket
            // that has no number yet never gets matched.
            if (loadRequest == null && !loadRequestId.HasValue && !string.IsNullOrEmpty(ticket.SelveViaTicketNumber))
            {
                loadRequest = finder.GetAllLoadRequests().FirstOrDefault(item => item.AssociatedSelveViaTicketNumber == ticket.SelveViaTicketNumber);
                loadRequestId = loadRequest?.ServerKey;
            }

            // The id prefers the found request's server key and otherwise falls back to
            // ParentLoadRequestId. A ticket with an id but no cached request therefore gets an id
            // and a null order number.
            LoadRequestOrderNumber = loadRequest?.OrderNumber;
            LoadRequestId = loadRequest?.ServerKey.ToString() ?? loadRequestId?.ToString();

            ParentTicketDestination = parentTicket?.Destination;

            // The parent, when given, supplies destination, cargo tank, hazmat and bill of lading
            // below, while crude type still comes from the ticket itself.
            TicketBase topmostTicket = parentTicket ?? ticket;

            SetDestinationValues(topmostTicket.Destination);

            // Without a cargo tank id, CargoTanksDisplay is not touched and keeps any earlier
            // value.
            if (topmostTicket.CargoTanksId != null)
            {
                var cargoTank = finder.GetAllCargoTanks().FirstOrDefault(item => item.Id == topmostTicket.CargoTanksId.Value);
                CargoTanksDisplay = cargoTank?.Description;
            }

            KeyDescMaterial hazmat = null;
            if (topmostTicket.MaterialId != null)
            {
                hazmat = finder.GetAllMaterials().FirstOrDefault(item => item.MaterialId == topmostTicket.MaterialId.Value);
            }

            if (ticket.EffectiveCrudeTypeId.HasValue)
            {
                CrudeTypeDisplay = finder.GetCrudeTypeByKey(ticket.EffectiveCrudeTypeId.Value)?.Name;
            }
            else
            {
                CrudeTypeDisplay = Strings.Get("T_Unknown_Common");
            }

            // A free-text material description wins over the looked-up material. With neither
            // present, HazmatDisplay becomes null.
            if (!string.IsNullOrEmpty(topmostTicket.OtherMaterialDescription))
            {
                HazmatDisplay = topmostTicket.OtherMaterialDescription;
            }
            else
            {
                HazmatDisplay = hazmat?.MaterialDesc;
            }

            // The manual bill of lading is hidden for paper tickets.
            ShowManualBol = !ticket.IsPaper;

            ManualBillOfLading = topmostTicket?.ManualBillOfLadingNumber;

            UserLatitude = ticket.TruckerLatitude;
            UserLongitude = ticket.TruckerLongitude;
            // A single stored coordinate is enough to mark the location as saved. This method
            // never sets the flag back to false.
            if (ticket.TruckerLatitude != null || ticket.TruckerLongitude != null)
            {
                HasSavedLatLong = true;
            }

            // Clearing first keeps repeated SetFrom calls from piling up duplicate charges.
            AdditionalFreightCharges.Clear();
            foreach (var item in ticket.AdditionalFreightCharges)
                AdditionalFreightCharges.Add(item);

            PumperAcceptedStatus = ticket.PumperAcceptedStatus;

            // Only the first pumper-type comment is used. If there is none, PumperReviewComment
            // keeps its previous value.
            var pumperComment = ticket.AllComments.FirstOrDefault(item => item.CommentType == ServerCommentType.Pumper);

            if (pumperComment != null)
                PumperReviewComment = pumperComment.Comments;

            // Assigns the ticket's own list reference rather than a new list.
            DisagreementComments = ticket.DisagreementComments;
        }

        /// <summary>
        /// Sets the destination.
        /// </summary>
        /// <param name="ticketDestination">Ticket destination.</param>
        public void SetDestinationValues(Destination ticketDestination)
        {
            // A null destination sets all three fields to null.
            DestinationDescription = ticketDestination?.DestinationDesc;
            FacilityOperator = ticketDestination?.FacilityOperator;
            ForTheAccountOf = ticketDestination?.Account;
        }
    }
}
