/*
 * Turns one LoadRequestModel into display-ready text and visibility flags for a load request
 * detail screen. SetFrom is the entry point and must run before the computed Show and Display
 * properties mean anything. It stores the model, then resolves well, tank, meter, company, truck,
 * crude type and product type names through the IFinder taken from Container. Where an associated
 * gauger ticket exists, its well, tank and crude type take precedence over the request's own.
 * Lookups are wrapped in GetStringSafe, so a thrown exception becomes a fallback string rather
 * than failing the load. Static helpers format inch counts as feet, inches and a fraction.
 */
using SelveVia.Enums;
using SelveVia.ErrorHandling;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Math;
using SelveVia.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace SelveVia.ViewModels
{
    public class LoadRequestDetailViewModel : ViewModel
    {
        public LoadRequestModel BackingData
        {
            get;
            private set;
        }

        public int LoadRequestId
        {
            get;
            set;
        }

        public string SelveViaLoadRequestNumber
        {
            get;
            set;
        }

        /// <summary>
        /// Falls back in order: the SelveVia number if it has text, then the server id if positive,
        /// then a localized placeholder. For example, no number and id 0 gives the placeholder; no
        /// number and id 57 gives "57".
        /// </summary>
        public string LoadRequestNumberOrId
        {
            get
            {
                if (!SelveViaLoadRequestNumber.IsNullOrWhiteSpace())
                {
                    return SelveViaLoadRequestNumber;
                }
                else if (LoadRequestId > 0)
                {
                    return LoadRequestId.ToString();
                }
                else
                {
                    return Strings.Get("T_IssuedAfterSubmit_SharedTicketDetails");
                }
            }
        }

        public int NumberOfLoadsToCreate
        {
            get;
            set;
        }

        public bool IsPriorityLoad
        {
            get;
            set;
        }

        /// <summary>
        /// True only for more than one load, so a single-load request hides the count; DependsOn
        /// ties this to NumberOfLoadsToCreate.
        /// </summary>
        [DependsOn(nameof(NumberOfLoadsToCreate))]
        public bool ShowNumberOfLoadsToCreate
        {
            get
            {
                return NumberOfLoadsToCreate > 1;
            }
        }

        public string OrderNumber
        {
            get;
            set;
        }

        public string OilOrWater
        {
            get;
            set;
        }

        public string Producer
        {
            get;
            set;
        }

        public string Well
        {
            get;
            set;
        }

        public string TankName
        {
            get;
            set;
        }

        public string MeterName
        {
            get;
            set;
        }

        public int TankId
        {
            get;
            set;
        }

        public int MeterId
        {
            get;
            set;
        }

        public string AfeLoe
        {
            get;
            set;
        }

        public DateTime? PullDateValue
        {
            get;
            set;
        }

        public bool? ShowPullTime
        {
            get;
            set;
        }

        /// <summary>
        /// Empty string when no pull date; the time is appended only when ShowPullTime is true, and
        /// a null ShowPullTime counts as date only.
        /// </summary>
        public string PullDateDisplay
        {
            get
            {
                return GetDateDisplayFor(PullDateValue, ShowPullTime);
            }
        }

        public DateTime? AvailableDateValue
        {
            get;
            set;
        }

        public bool? ShowAvailableTime
        {
            get;
            set;
        }

        public string AvailableDateDisplay
        {
            get
            {
                return GetDateDisplayFor(AvailableDateValue, ShowAvailableTime);
            }
        }

        public string DispatchDate
        {
            get;
            set;
        }

        public string TruckType
        {
            get;
            set;
        }

        public string Barrels
        {
            get;
            set;
        }

        public string StrapOnCallDate
        {
            get;
            set;
        }

        public string Temperature
        {
            get;
            set;
        }

        public decimal? InchesPerDay
        {
            get;
            set;
        }

        /// <summary>
        /// Returns null, not an empty string, when there is no value, unlike the date display
        /// properties.
        /// </summary>
        public string InchesPerDayDisplay
        {
            get
            {
                if (InchesPerDay == null)
                {
                    return null;
                }

                return InchesPerDay.GetValueOrDefault().ToString();
            }
        }

        public decimal? BarrelsPerDay
        {
            get;
            set;
        }

        public string BarrelsPerDayDisplay
        {
            get
            {
                if (BarrelsPerDay == null)
                {
                    return null;
                }

                return BarrelsPerDay.GetValueOrDefault().ToString();
            }
        }

        public string CreatedByName
        {
            get;
            set;
        }

        public string CreatedByNumber
        {
            get;
            set;
        }

        public string MarketingCompanyName
        {
            get;
            set;
        }

        public bool IsWitnessed
        {
            get;
            set;
        }

        public bool ShowOldPumperCommentView
        {
            get;
            set;
        }

        [Obsolete("Use Comments")]
        public string PumperComment
        {
            get;
            set;
        }

        public bool HasBeenCancelled
        {
            get;
            set;
        }

        public string AssociatedTicketNumber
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
        /// C# concatenation treats a null ticket number as empty, so without a ticket this yields
        /// the label followed by a space.
        /// </summary>
        [DependsOn(nameof(AssociatedTicketNumber))]
        public string TicketNumberText
        {
            get
            {
                string ticketString = Strings.Get("T_ViewTicket_Options");
                return ticketString + " " + AssociatedTicketNumber;
            }
        }

        public string CancellationComment
        {
            get;
            set;
        }

        public string CancellationTimeLocal
        {
            get;
            set;
        }

        public string AssociatedGaugerTicketComments
        {
            get;
            set;
        }

        public string CrudeType
        {
            get;
            set;
        }

        public string ProductType
        {
            get;
            set;
        }

        public bool GaugerTicketIsValid
        {
            get;
            set;
        }

        public string Destination
        {
            get;
            set;
        }

        public string ForTheAccountOf
        {
            get;
            set;
        }

        public string FacilityOperator
        {
            get;
            set;
        }

        public bool IsMeterProvingLoad
        {
            get;
            set;
        }

        public bool IsMetered
        {
            get;
            set;
        }

        /// <summary>
        /// Hidden for metered loads even when a tank name was resolved.
        /// </summary>
        public bool ShowTankName
        {
            get
            {
                return !IsMetered && !string.IsNullOrEmpty(TankName);
            }
        }

        /// <summary>
        /// Cannot be true together with ShowTankName, since one needs an empty name and the other a
        /// non-empty one; IsMetered is not checked here.
        /// </summary>
        public bool ShowTankId
        {
            get
            {
                return TankId > 0 && string.IsNullOrEmpty(TankName);
            }
        }

        /// <summary>
        /// ShowMeterName and ShowMeterId split on whether a name was found, so for a positive
        /// MeterId exactly one of them is true.
        /// </summary>
        public bool ShowMeterName
        {
            get
            {
                return MeterId > 0 && !string.IsNullOrEmpty(MeterName);
            }
        }

        public bool ShowMeterId
        {
            get
            {
                return MeterId > 0 && string.IsNullOrEmpty(MeterName);
            }
        }

        public string Truck
        {
            get;
            set;
        }

        public string TrailerNumber
        {
            get;
            set;
        }

        public string IconFile
        {
            get;
            set;
        }

        public string IconLabelText
        {
            get;
            set;
        }

        /// <summary>
        /// True for any icon text, which includes the priority-load line, not only pull-date
        /// warnings.
        /// </summary>
        public bool ShowDateRelatedWarning
        {
            get
            {
                return !IconLabelText.IsNullOrWhiteSpace();
            }
        }

        public bool ShowInfoIcon
        {
            get;
            set;
        }

        public string GaugerRequiredDisplay
        {
            get;
            private set;
        }

        public string PrimaryTruckingCompanyName
        {
            get;
            set;
        }

        public string ThirdPartyHaulingCompanyName
        {
            get;
            set;
        }

        public string TruckingDriverFullName
        {
            get;
            set;
        }

        public string TruckingDriverPhoneNumber
        {
            get;
            set;
        }

        public bool ShowProducer
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public bool ShowGauger
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public bool ShowBackNextButtons
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public bool ShowDestinationName
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public bool ShowDestinationForTheAccountOfName
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public bool ShowDestinationTank
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public bool ShowTicketConfiguration
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public string DestinationWellName
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public string DestinationTankName
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public string TicketConfigurationName
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public List<LoadRequestCommentViewModel> Comments
        {
            get;
            set;
        } = new List<LoadRequestCommentViewModel>();

        /// <summary>
        /// Both flags default to true here and SetFrom does not change them.
        /// </summary>
        public LoadRequestDetailViewModel()
        {
            ShowProducer = true;
            ShowGauger = true;
        }

        /// <summary>
        /// Every display property is derived from the model. userRole only decides whether
        /// destination fields are filled. Some fields are assigned only inside conditional
        /// branches. Those include TruckType, Barrels, StrapOnCallDate, MarketingCompanyName,
        /// ProductType and the cancellation fields. Calling this again on the same instance can
        /// therefore leave values from the earlier model.
        /// </summary>
        public virtual void SetFrom(LoadRequestModel model, UserRole userRole)
        {
            IFinder finder = Container.Get<IFinder>();

            BackingData = model;

            LoadRequestId = model.ServerKey;
            SelveViaLoadRequestNumber = model.SelveViaLoadRequestNumber;
            NumberOfLoadsToCreate = model.NumberOfLoadsToCreate;

            OrderNumber = model.OrderNumber;
            OilOrWater = model.OilOrExpense == OilOrExpense.Oil ? Strings.Get("T_Oil_Common") : Strings.Get("T_Water_Common");
            IsPriorityLoad = model.IsPriorityLoad;
            AfeLoe = model.AfeLoe;

            // Missing ids become 0. The finder lookups below receive these zero keys, and TankId
            // and MeterId store 0, which the Show properties treat as absent.
            int wellId = model.WellId.GetValueOrDefault();
            int tankId = model.TankId.GetValueOrDefault();
            int meterId = model.MeterId.GetValueOrDefault();

            GaugerTicketModelBase gaugerTicket = finder.GetAssociatedGaugerTicket(model);
            // The gauger ticket overrides well and tank only when it has both. A ticket with just
            // one of them leaves the request's own ids in place.
            if (gaugerTicket != null && gaugerTicket.Well != null && gaugerTicket.Tank != null)
            {
                wellId = gaugerTicket.Well.Value;
                tankId = gaugerTicket.Tank.Value;
            }

            // Uses the model's own IsMetered flag, not the broader IsMetered property computed
            // further down, which also counts a MeterId.
            if (!model.IsMetered && gaugerTicket != null)
            {
                AssociatedGaugerTicketComments = gaugerTicket.Comments;
            }

            Well wellModel = finder.GetWellByKey(wellId);
            Tank tankModel = finder.GetTankByKey(tankId);
            Meter meterModel = finder.GetMeterByKey(meterId);

            // The lookup reads wellModel.CompanyId inside the predicate. If no well was found and
            // at least one company exists, that throws and GetStringSafe returns "Error getting
            // value". With no companies at all, the result is null.
            Producer = GetStringSafe(() => finder.GetAllCompanies().FirstOrDefault(company => company.CompanyId == wellModel.CompanyId)?.CompanyName);
            Well = GetStringSafe(() => wellModel?.Name);
            // The tank's display name is its ProducerId.
            TankName = GetStringSafe(() => tankModel?.ProducerId);
            MeterName = GetStringSafe(() => meterModel?.MeterName);
            TankId = tankId;
            MeterId = meterId;

            // PullDate is held as ticks and rebuilt as a DateTime, while DateAvailable is used
            // directly as a nullable DateTime.
            if (model.PullDate.HasValue)
            {
                PullDateValue = new DateTime(model.PullDate.Value);
            }
            AvailableDateValue = model.DateAvailable;
            ShowPullTime = model.IncludePullTime;
            ShowAvailableTime = model.IncludeAvailableTime;

            DispatchDate = GetDateSafe(model.EntryEndDate);
            if (model.TruckTypeId != null)
            {
                TruckType = Container.Get<IFinder>().GetTruckTypeByKey(model.TruckTypeId.Value)?.TruckTypeDesc;
            }
            if (model.EstimatedValue != null)
            {
                Barrels = GetStringSafe(() =>
                {
                    decimal? estimatedValue = model.EstimatedValue;

                    estimatedValue = MathHelper.RemoveTrailingZeroesFrom(estimatedValue.Value);

                    return (estimatedValue).ToString();
                });
            }

            InchesPerDay = MathHelper.RemoveTrailingZeroesFrom(model.InchesDay);
            BarrelsPerDay = MathHelper.RemoveTrailingZeroesFrom(model.BarrelsPerDay);

            CreatedByName = GetStringSafe(() => model.CreatedByUserDisplayName);
            CreatedByNumber = GetStringSafe(() => model.CreatedByUserPhoneNumber);

            AssociatedTicketNumber = model.AssociatedSelveViaTicketNumber;

            IsWitnessed = model.IsWitnessed;

            // The strap reading is shown in the tank's increment fraction. When no tank was found
            // or the tank reports 0, quarters (4) are used.
            if (model.StrapOnCallInches != null)
            {
                const int DenominatorWhenNoTank = 4;
                int denominator = DenominatorWhenNoTank;
                if (tankModel != null && tankModel.IncrementDenominator != 0)
                {
                    denominator = tankModel.IncrementDenominator;
                }

                StrapOnCallDate = FullInchesToDisplayString(model.StrapOnCallInches.Value, denominator);
            }

            IsMeterProvingLoad = model.IsMeterProvingLoad;

            // Treated as metered whenever a meter id is present, even if the model's flag is
            // false.
            IsMetered = model.IsMetered || model.MeterId != null;

            if (model.TruckingCompanyId != null)
            {
                PrimaryTruckingCompanyName = finder.GetCompanyByKey(model.TruckingCompanyId)?.CompanyName;
            }

            // A free-text trucking company name is used only when the id lookup produced nothing.
            if (PrimaryTruckingCompanyName.IsNullOrWhiteSpace() && !model.TruckingCompanyName.IsNullOrWhiteSpace())
            {
                PrimaryTruckingCompanyName = model.TruckingCompanyName;
            }

            // A hauler is listed as third party only when its id differs from the trucking
            // company's. Equal ids leave the name null.
            if (model.HaulingCompanyId != null && model.HaulingCompanyId != model.TruckingCompanyId)
            {
                ThirdPartyHaulingCompanyName = finder.GetCompanyByKey(model.HaulingCompanyId)?.CompanyName;
            }

            TruckingDriverFullName = model.TruckingDriverFullName;
            TruckingDriverPhoneNumber = model.TruckingDriverPhoneNumber;

            // Pumpers viewing oil loads get no destination. Every other role and load type
            // combination fills the destination fields.
            bool doShowDestination = true;
            if (userRole == UserRole.Pumper && model.OilOrExpense == OilOrExpense.Oil)
            {
                doShowDestination = false;
            }

            if (doShowDestination)
            {
                SetDestinationValues(model);
            }

            // The flag follows the id alone, so it stays true with a null name when no
            // configuration matches.
            ShowTicketConfiguration = model.TicketConfigurationId != null;
            if (model.TicketConfigurationId != null)
            {
                ExpenseTicketConfiguration theConfig = finder.GetAllExpenseTicketConfigurations().FirstOrDefault(item => item.ExpenseTicketConfigurationId == model.TicketConfigurationId);
                TicketConfigurationName = theConfig?.Name;
            }

            // The list is cleared and refilled, then replaced by a new list sorted newest first by
            // local comment ticks. A reference held to the old list will not see the sorted
            // result.
            Comments.Clear();
            if (model.LoadRequestComments != null)
            {
                foreach (LoadRequestCommentModel server in model.LoadRequestComments)
                {
                    LoadRequestCommentViewModel singleComment = new LoadRequestCommentViewModel();

                    singleComment.SetFrom(server);

                    Comments.Add(singleComment);
                }
            }

            Comments = Comments.OrderByDescending(comment => comment.CommentDateTimeLocalTicks).ToList();

            if (model.MarketingCompanyId != null)
            {
                IFinder instance = Container.Get<IFinder>();
                Company theMarketer = instance.GetCompanyByKey(model.MarketingCompanyId.Value);
                MarketingCompanyName = theMarketer?.CompanyName;
            }

            // Crude type precedence: the gauger ticket's type first, otherwise the request's
            // CrudeTypeId. A failing lookup yields "" rather than an error text, so that step
            // counts as empty and the well fallback below can still apply.
            CrudeType = null;
            if (gaugerTicket != null && gaugerTicket.CrudeType != null)
            {
                CrudeType = GetStringSafe(() => finder.GetCrudeTypeByKey(gaugerTicket.CrudeType.Value).Name, "");
            }
            else if (model.CrudeTypeId != null)
            {
                CrudeType = GetStringSafe(() => finder.GetCrudeTypeByKey(model.CrudeTypeId.Value).Name, "");
            }

            // The well's crude type is used only for oil loads, and only when the earlier steps
            // left CrudeType null or empty.
            if (String.IsNullOrEmpty(CrudeType) && wellModel != null && wellModel.CrudeTypeId != null && model.OilOrExpense == OilOrExpense.Oil)
            {
                CrudeType = GetStringSafe(() => finder.GetCrudeTypeByKey(wellModel.CrudeTypeId.Value).Name, "");
            }

            // ProductType is set only for expense loads whose product type has a non-blank
            // StringId. A missing product type makes the condition false through the "?? false".
            if (model.OilOrExpense == OilOrExpense.Expense)
            {
                var productTypeModel = finder.GetProductTypeById(model.ProductTypeId);
                if (!productTypeModel?.StringId.IsNullOrWhiteSpace() ?? false)
                {
                    ProductType = Strings.Get(productTypeModel.StringId);
                }
            }

            UpdateCriticalOrHighPriorityLabel(model);

            HasBeenCancelled = model.IsCancelled;
            // A cancelled model is expected to carry CancelledDate, since .Value is read
            // unconditionally. The ticks build a DateTime of unspecified kind. ToLocalTime treats
            // that as UTC and converts it, and "g" formats it as a short date and time.
            if (model.IsCancelled)
            {
                CancellationComment = model.CancellationComments;
                DateTime local = new DateTime(model.CancelledDate.Value);
                local = local.ToLocalTime();
                CancellationTimeLocal = local.ToString("g");
            }

            if (model.Temperature != null)
            {
                Temperature = MathHelper.RemoveTrailingZeroesFrom(model.Temperature).ToString();
            }

            // The gauger ticket's gauger name wins. Without a ticket, GaugerRequired chooses
            // between the marketer/trucking-company text and the buy-and-haul text.
            if (gaugerTicket != null)
            {
                GaugerRequiredDisplay = gaugerTicket.GaugerFirstName + " " + gaugerTicket.GaugerLastName;
            }
            else if (model.GaugerRequired)
            {
                GaugerRequiredDisplay = Strings.Get("T_GaugedByMarketerTruckingCompany_LoadRequestDetails");
            }
            else
            {
                GaugerRequiredDisplay = Strings.Get("T_BuyAndHaul_LoadRequestDetails");
            }

            // No matching truck leaves Truck null; otherwise the text comes from the truck model's
            // ToString.
            TruckModel theTruck = Container.Get<IFinder>().GetAllTrucks().Where(x => x.TruckId == model.TruckId).FirstOrDefault();
            Truck = theTruck != null ? theTruck.ToString() : null;

            TrailerNumber = model.TrailerNumber;
        }

        /// <summary>
        /// Compares the pull date's calendar day with today's local date. Today or earlier shows
        /// the icon with a matching message, and a priority load always shows it and appends its
        /// own line. For example, a priority load due yesterday gets the "passed" text, a newline,
        /// then the priority text. A future non-priority load gets no text and no icon. IconFile is
        /// never cleared here, so it keeps any earlier value.
        /// </summary>
        private void UpdateCriticalOrHighPriorityLabel(LoadRequestModel model)
        {
            bool showInfoIcon = false;
            IconLabelText = null;

            if (model.PullDate != null)
            {
                DateTime pullDate = new DateTime(model.PullDate.Value).Date;
                DateTime today = DateTime.Now.Date;

                if (pullDate == today)
                {
                    IconLabelText = Strings.Get("T_PullDateIsToday_LoadRequestDetails");
                }
                else if (pullDate < today)
                {
                    IconLabelText = Strings.Get("T_PullDateHasPassed_LoadRequestDetails");
                }
                showInfoIcon = pullDate <= today;
            }

            if (model.IsPriorityLoad)
            {
                showInfoIcon = true;
                if (!this.IconLabelText.IsNullOrWhiteSpace())
                {
                    IconLabelText += "\n";
                }
                IconLabelText += Strings.Get("T_PriorityLoad_LoadRequestDetails");
            }

            ShowInfoIcon = showInfoIcon;

            if (showInfoIcon)
            {
                IconFile = "redexclamation.png";
            }
        }

        /// <summary>
        /// The model's free-text destination, account-of and operator are the starting values. A
        /// predefined facility number that resolves to a delivery location replaces the name and
        /// operator and clears account-of. An unresolved number keeps the free-text values. The
        /// visibility flags depend only on the load type and location type.
        /// </summary>
        private void SetDestinationValues(LoadRequestModel model)
        {
            IFinder finder = Container.Get<IFinder>();
            Destination = model.DestinationDescription;
            ForTheAccountOf = model.AccountOf;
            FacilityOperator = model.FacilityOperator;

            if (!model.DestinationPredefinedFacilityNumber.IsNullOrWhiteSpace())
            {
                WaterTicketDeliveryLocation where = finder.GetWaterTicketDeliveryLocationBy(model.DestinationPredefinedFacilityNumber);
                if (where != null)
                {
                    Destination = where.FacilityName;
                    FacilityOperator = where.FacilityOperator;
                    ForTheAccountOf = null;
                }
            }

            ShowDestinationName = model.OilOrExpense == OilOrExpense.Oil || model.DestinationLocationType == ExpenseTicketLocationType.ManuallyEnteredFacility || model.DestinationLocationType == ExpenseTicketLocationType.PredefinedFacility;
            ShowDestinationForTheAccountOfName = model.OilOrExpense == OilOrExpense.Oil;
            ShowDestinationTank = model.DestinationLocationType == ExpenseTicketLocationType.Tank;

            // Only for tank destinations: the tank's well is looked up through the tank, and the
            // tank is shown by its ProducerId.
            if (ShowDestinationTank)
            {
                Tank whereTank = finder.GetTankByKey(model.DestinationTankId);
                Well whereWell = finder.GetWellByKey(whereTank?.WellId);
                DestinationWellName = whereWell?.Name;
                DestinationTankName = whereTank?.ProducerId;
            }
        }

        /// <summary>
        /// Converts a count of eighths to fractional inches, then formats with denominator 8. For
        /// example, 20 eighths gives 2.5 inches.
        /// </summary>
        public static string EighthInchesToDisplayString(int eigthInches)
        {
            return FullInchesToDisplayString(eigthInches / 8m, 8);
        }

        /// <summary>
        /// For example, 10 quarters becomes 2.5 inches, formatted in quarters.
        /// </summary>
        public static string QuarterInchesToDisplayString(int quarterInches)
        {
            return FullInchesToDisplayString(quarterInches / 4m, 4);
        }

        public static string QuarterInchesToPrintedString(int quarterInches)
        {
            return FullInchesToPrintedString(quarterInches / 4m, 4);
        }

        /// <summary>
        /// Whole inches are formatted with a quarter-inch denominator.
        /// </summary>
        public static string FullInchesToDisplayString(int fullInches)
        {
            return FullInchesToDisplayString(fullInches, 4);
        }

        /// <summary>
        /// Measurement splits the value into feet, inches and a fraction, and the result reads
        /// "Xft, Yin, N/Din". The fraction is always included, even when its numerator is zero.
        /// </summary>
        public static string FullInchesToDisplayString(decimal fullInches, int denominator)
        {
            Measurement measurement = new Measurement(fullInches, denominator);

            return measurement.Feet.ToString() + "ft, " + measurement.Inches.ToString() + "in, " + measurement.FractionNumerator.ToString() + "/" + measurement.FractionDenominator.ToString() + "in";
        }

        /// <summary>
        /// Same split as the display form, but with foot and inch marks, as X' Y" N/D".
        /// </summary>
        public static string FullInchesToPrintedString(decimal fullInches, int denominator)
        {
            Measurement measurement = new Measurement(fullInches, denominator);

            return measurement.Feet.ToString() + "' " + measurement.Inches.ToString() + "\" " + measurement.FractionNumerator.ToString() + "/" + measurement.FractionDenominator.ToString() + "\"";
        }

        /// <summary>
        /// Shared by the pull and available date displays. No date gives "", time is included only
        /// for an explicit true, and a null flag gives date only.
        /// </summary>
        private string GetDateDisplayFor(DateTime? date, bool? includeTime)
        {
            if (date == null)
            {
                return "";
            }
            if (includeTime != null && includeTime.Value)
            {
                return GetDateAndTimeSafe(date.Value.Ticks);
            }
            return GetDateSafe(date.Value.Ticks);
        }

        /// <summary>
        /// Null ticks give "". Otherwise the result is the culture's short date and short time.
        /// Ticks outside DateTime's range throw inside the lambda, so they come back as "Error
        /// getting value".
        /// </summary>
        protected string GetDateAndTimeSafe(long? possibleTicks)
        {
            return GetStringSafe(() =>
            {
                if (possibleTicks == null)
                {
                    return "";
                }

                DateTime local = new DateTime(possibleTicks.Value);
                return local.ToString("d") + " " + local.ToString("t");
            });
        }

        protected string GetDateSafe(long? possibleTicks)
        {
            return GetStringSafe(() =>
            {
                if (possibleTicks == null)
                {
                    return "";
                }

                DateTime local = new DateTime(possibleTicks.Value);
                return local.ToString("d");
            });
        }

        /// <summary>
        /// Formats with the culture's short date pattern, or "" when there is no date.
        /// </summary>
        protected string GetDateSafe(DateTime? date)
        {
            return GetStringSafe(() =>
            {
                if (date == null)
                {
                    return "";
                }

                return date.Value.ToString("d");
            });
        }

        /// <summary>
        /// Swallows every exception the delegate throws and returns errorMessage instead. The
        /// default message is a fixed English string, not localized. Callers pass "" when a failure
        /// should read as empty, as the crude type lookups do.
        /// </summary>
        protected string GetStringSafe(Func<string> stringFunction, string errorMessage = "Error getting value")
        {
            try
            {
                return stringFunction.Invoke();
            }
            catch
            {
                return errorMessage;
            }
        }

        /// <summary>
        /// No validation rules; the view is read-only.
        /// </summary>
        protected override void AddValidationRules()
        {

        }
    }
}
