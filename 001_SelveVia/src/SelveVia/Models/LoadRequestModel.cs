/*
 * Holds a load request's data: the well, tank or meter ids, pull and available dates, quantities,
 * assigned companies and users, destination, cancellation state, and comments. LocalTimeZoneId
 * picks a zone id by looking up the well through the IFinder from Container, trying WellId first
 * and then the tank's well. SetFrom copies another request into this instance in place. It raises
 * NumberOfLoadsToCreate to at least one and clones each comment through IXmlManager, so the two
 * requests share no comment objects. Obsolete aliases forward to the current properties, so old
 * and new names share storage.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using SelveVia.Enums;
using SelveVia.Interfaces;

namespace SelveVia.Models
{
    /// <summary>
    /// The debugger shows the same text as ToString: the request number, then the server key.
    /// </summary>
    [DebuggerDisplay("{SelveViaLoadRequestNumber} {ServerKey}")]
    public class LoadRequestModel
    {
        public int ServerKey { get; set; }

        public string SelveViaLoadRequestNumber { get; set; }

        public string OrderNumber { get; set; }

        public OilOrExpense OilOrExpense { get; set; }

        public bool IsMetered { get; set; }

        public int? MeterId { get; set; }

        public int? TankId { get; set; }

        public int? WellId { get; set; }

        public int? CrudeTypeId { get; set; }

        public int? ProductTypeId { get; set; }

        /// <summary>
        /// PullDate is a nullable tick count, while DateAvailable is a nullable DateTime. The two
        /// dates use different representations.
        /// </summary>
        public long? PullDate { get; set; }

        public long? PullDateUtc { get; set; }

        public bool? IncludePullTime { get; set; }

        public bool IsPriorityLoad { get; set; }

        public DateTime? DateAvailable { get; set; }

        public DateTime? DateAvailableUtc { get; set; }

        public bool? IncludeAvailableTime { get; set; }

        public decimal? EstimatedValue { get; set; }

        public decimal? StrapOnCallInches { get; set; }

        public decimal? InchesDay { get; set; }

        /// <summary>
        /// Obsolete as an error, so any use fails to compile. Values live in BarrelsPerDay.
        /// </summary>
        [Obsolete("User BarrelsPerDay", true)]
        public decimal? BarrelsDay
        {
            get => BarrelsPerDay;
            set => BarrelsPerDay = value;
        }

        public decimal? BarrelsPerDay { get; set; }

        public decimal? Temperature { get; set; }

        public int? TruckTypeId { get; set; }

        public bool IsWitnessed { get; set; }

        /// <summary>
        /// Obsolete as an error. It aliases Comments, which is itself obsolete only as a warning.
        /// </summary>
        [Obsolete("Use Comments", true)]
        public string Comment
        {
            get => Comments;
            set => Comments = value;
        }

        /// <summary>
        /// SetFrom copies this property with warning CS0618 turned off, so it still carries over
        /// between requests.
        /// </summary>
        [Obsolete("This is for old/legacy apps, please switch to using LoadRequestComments")]
        public string Comments { get; set; }

        /// <summary>
        /// Starts as an empty list, not null. SetFrom loops over the source's list, so a source
        /// whose list was set to null throws.
        /// </summary>
        public List<LoadRequestCommentModel> LoadRequestComments { get; set; } = new List<LoadRequestCommentModel>();

        public bool Sent { get; set; }

        public DateTime DateSent { get; set; }

        public DateTime EntryStartDate { get; set; }

        /// <summary>
        /// Exposes EntryEndDate as ticks. Setting a value builds a DateTime with unspecified Kind,
        /// so any UTC or local marking is lost. Setting 0 gives DateTime.MinValue.
        /// </summary>
        [Obsolete("Use EntryEndDate")]
        public long CreatedDateTime
        {
            get { return EntryEndDate.Ticks; }
            set { EntryEndDate = new DateTime(value); }
        }

        public DateTime EntryEndDate { get; set; }

        public int MaterialTypeId { get; set; }

        public int MeasurementTypeId { get; set; }

        public LocalTimeZoneModel LocalTime { get; set; }

        /// <summary>
        /// Computed on each read with no caching. With a null WellId, the check WellId &gt; 0 is
        /// false, so the code falls through to TankId. Example: WellId null and TankId 12 gives the
        /// zone of tank 12's well. If the tank, the well or its zone is missing, the default is
        /// returned.
        /// </summary>
        public int LocalTimeZoneId
        {
            get
            {
                var lTimeZoneId = TimeZoneData.DefaultTimeZoneId;
                var lWell = default(Well);
                if (WellId > 0)
                {
                    lWell = Container.Get<IFinder>().GetWellByKey(WellId);
                }
                else if (TankId > 0)
                {
                    var lTank = Container.Get<IFinder>().GetTankByKey(TankId);
                    if (lTank != null)
                    {
                        lWell = Container.Get<IFinder>().GetWellByKey(lTank.WellId);
                    }
                }

                if (lWell != null && lWell.TimeZoneId.HasValue)
                {
                    lTimeZoneId = lWell.TimeZoneId.Value;
                }
                return lTimeZoneId;
            }
        }

        /// <summary>
        /// Defaults to 1, and SetFrom never copies a smaller value.
        /// </summary>
        public int NumberOfLoadsToCreate { get; set; } = 1;

        public int? MarketingCompanyId { get; set; }

        public int? TruckingCompanyId { get; set; }

        public int? HaulingCompanyId { get; set; }

        public int? GaugingCompanyId { get; set; }

        public long? AssignedMarketerDate { get; set; }

        public long? AssignedTruckingDate { get; set; }

        public string CreatedByUserDisplayName { get; set; }

        public string CreatedByUserPhoneNumber { get; set; }

        public int? AssignedGaugerUserId { get; set; }

        public int? AssignedDriverUserId { get; set; }

        public int CreatedByUserId { get; set; }

        /// <summary>
        /// A warning-level alias: reading or writing it touches OilDeliveryLocationAccountOfId
        /// directly.
        /// </summary>
        [Obsolete("Use OilDeliveryLocationAccountOfId to distinguish it from a water ticket facility number")]
        public int? DeliveryLocationAccountOfId
        {
            get => OilDeliveryLocationAccountOfId;
            set => OilDeliveryLocationAccountOfId = value;
        }

        public int? OilDeliveryLocationAccountOfId { get; set; }

        public string DestinationDescription { get; set; }

        public string AccountOf { get; set; }

        public string FacilityOperator { get; set; }

        /// <summary>
        /// Chooses which destination fields matter: description and operator, facility number, or
        /// tank id. GetDestinationSummaryText switches on this value.
        /// </summary>
        public SelveVia.Enums.ExpenseTicketLocationType DestinationLocationType { get; set; }

        public string DestinationPredefinedFacilityNumber { get; set; }

        public int? DestinationTankId { get; set; }

        public long? AssignedPumperDate { get; set; }

        public long? CancelledDate { get; set; }

        public int? CancelledByUserId { get; set; }

        public string CancellationComments { get; set; }

        public int? CreatedFromLoadRequestId { get; set; }

        public string AssociatedSelveViaTicketNumber { get; set; }

        public bool IsCancelled { get; set; }

        /// <summary>
        /// A warning-level alias for HaveDefaultsFromConfigurationBeenApplied, so both names always
        /// agree.
        /// </summary>
        [Obsolete("Use HaveDefaultsFromConfigurationBeenApplied. This was made obsolete in Pumper 9.0, and should be made to create a compile error in Pumepr 10.0, then probably removed altogether in pumper 11 or 12")]
        public bool HasBeenInitialized
        {
            get => HaveDefaultsFromConfigurationBeenApplied;
            set => HaveDefaultsFromConfigurationBeenApplied = value;
        }

        public bool HaveDefaultsFromConfigurationBeenApplied { get; set; }

        public bool IsMeterProvingLoad { get; set; }

        public string EditLockToken { get; set; }

        public int? TruckId { get; set; }

        public string TrailerNumber { get; set; }

        public bool GaugerRequired { get; set; }

        public bool GaugedByTruckingCompany { get; set; }

        public string TruckingCompanyName { get; set; }

        public string TruckingDriverFullName { get; set; }

        public string TruckingDriverPhoneNumber { get; set; }

        public int? TicketConfigurationId { get; set; }

        public string AfeLoe { get; set; }

        /// <summary>
        /// Barrels shipped from and received at the destination; null until known.
        /// </summary>
        public decimal? OilShipped { get; set; }

        public decimal? OilReceived { get; set; }

        /// <summary>
        /// Overwrites this instance in place, so existing references to it see the new values. A
        /// null model throws on the first property read. When model is this same object, the method
        /// does nothing. Without that check, the comment list would be replaced by a new empty list
        /// before the loop reads it, and all comments would be lost.
        /// </summary>
        public void SetFrom(LoadRequestModel model)
        {
            if (model != this)
            {
                ServerKey = model.ServerKey;
                SelveViaLoadRequestNumber = model.SelveViaLoadRequestNumber;
                OrderNumber = model.OrderNumber;
                OilOrExpense = model.OilOrExpense;
                IsMetered = model.IsMetered;
                MeterId = model.MeterId;
                TankId = model.TankId;
                WellId = model.WellId;
                CrudeTypeId = model.CrudeTypeId;
                ProductTypeId = model.ProductTypeId;
                PullDate = model.PullDate;
                IncludePullTime = model.IncludePullTime;
                IsPriorityLoad = model.IsPriorityLoad;
                DateAvailable = model.DateAvailable;
                IncludeAvailableTime = model.IncludeAvailableTime;
                EstimatedValue = model.EstimatedValue;
                StrapOnCallInches = model.StrapOnCallInches;
                InchesDay = model.InchesDay;
                BarrelsPerDay = model.BarrelsPerDay;
                Temperature = model.Temperature;
                TruckTypeId = model.TruckTypeId;
                IsWitnessed = model.IsWitnessed;
                Sent = model.Sent;
                DateSent = model.DateSent;
                EntryStartDate = model.EntryStartDate;
                EntryEndDate = model.EntryEndDate;
                MaterialTypeId = model.MaterialTypeId;
                MeasurementTypeId = model.MeasurementTypeId;
                // LocalTimeZoneModel is a class and is not cloned, so after this line both
                // requests share one LocalTime object.
                LocalTime = model.LocalTime;
                MarketingCompanyId = model.MarketingCompanyId;
                TruckingCompanyId = model.TruckingCompanyId;
                HaulingCompanyId = model.HaulingCompanyId;
                GaugingCompanyId = model.GaugingCompanyId;
                AssignedMarketerDate = model.AssignedMarketerDate;
                AssignedTruckingDate = model.AssignedTruckingDate;
                CreatedByUserDisplayName = model.CreatedByUserDisplayName;
                CreatedByUserPhoneNumber = model.CreatedByUserPhoneNumber;
                AssignedGaugerUserId = model.AssignedGaugerUserId;
                AssignedDriverUserId = model.AssignedDriverUserId;
                CreatedByUserId = model.CreatedByUserId;
                OilDeliveryLocationAccountOfId = model.OilDeliveryLocationAccountOfId;
                DestinationDescription = model.DestinationDescription;
                AccountOf = model.AccountOf;
                FacilityOperator = model.FacilityOperator;
                DestinationLocationType = model.DestinationLocationType;
                DestinationPredefinedFacilityNumber = model.DestinationPredefinedFacilityNumber;
                DestinationTankId = model.DestinationTankId;
                AssignedPumperDate = model.AssignedPumperDate;
                CancelledDate = model.CancelledDate;
                CancelledByUserId = model.CancelledByUserId;
                CancellationComments = model.CancellationComments;
                CreatedFromLoadRequestId = model.CreatedFromLoadRequestId;
                AssociatedSelveViaTicketNumber = model.AssociatedSelveViaTicketNumber;
                IsCancelled = model.IsCancelled;
                HaveDefaultsFromConfigurationBeenApplied = model.HaveDefaultsFromConfigurationBeenApplied;
                IsMeterProvingLoad = model.IsMeterProvingLoad;
                EditLockToken = model.EditLockToken;
                TruckId = model.TruckId;
                TrailerNumber = model.TrailerNumber;
                GaugerRequired = model.GaugerRequired;
                GaugedByTruckingCompany = model.GaugedByTruckingCompany;
                TruckingCompanyName = model.TruckingCompanyName;
                TruckingDriverFullName = model.TruckingDriverFullName;
                TruckingDriverPhoneNumber = model.TruckingDriverPhoneNumber;
                // Clamps to at least 1: a source value of 0 or -3 becomes 1, and 5 stays 5.
                NumberOfLoadsToCreate = System.Math.Max(1, model.NumberOfLoadsToCreate);
                TicketConfigurationId = model.TicketConfigurationId;
                AfeLoe = model.AfeLoe;
#pragma warning disable CS0618
                Comments = model.Comments;
#pragma warning restore CS0618

                // Explicitly clone the load request comments instead of just using AddRange so that we get a new copy of the LoadRequestComment instead of retaining the old reference
                LoadRequestComments = new List<LoadRequestCommentModel>();
                foreach (var loadRequestComment in model.LoadRequestComments)
                {
                    // Clone is done through IXmlManager, the copy route that the obsolete
                    // LoadRequestCommentModel.SetFrom names as its replacement.
                    var clonedLoadRequestComment = Container.Get<IXmlManager>().Clone(loadRequestComment);
                    LoadRequestComments.Add(clonedLoadRequestComment);
                }
            }
        }

        /// <summary>
        /// Example: number "LR-100" and key 42 give "LR-100 42". A null number gives " 42".
        /// </summary>
        public override string ToString()
        {
            return $"{SelveViaLoadRequestNumber} {ServerKey}";
        }
    }
}
