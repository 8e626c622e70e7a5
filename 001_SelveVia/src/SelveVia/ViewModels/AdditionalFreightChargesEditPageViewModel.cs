/*
 * Holds the editable state for one set of additional freight charges and moves it to and from an
 * AdditionalFreightChargesModel. SetFrom fills the properties from a model, the view binds to
 * them, the rules registered in the constructor check them, and ApplyTo writes them back with a
 * capture time and version. Each of the three demurrage periods (loading, en route, unloading) is
 * entered as nullable whole hours plus minutes. A derived total-hours property sums each pair into
 * one decimal, and both validation and ApplyTo read that total. Properties are read and written
 * through the base class Get and Set calls, and DependsOn attributes name the inputs each derived
 * property reads. The device location is shown only when the device, the app options and the
 * lookup state allow it.
 */
using System;
using SelveVia.Content;
using SelveVia.Dto.Enums;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using Xamarin.Essentials;

namespace SelveVia.ViewModels
{
    /// <summary>
    /// Edits the extra freight charges on a ixleria. The three demurrage periods each take whole
    /// hours plus minutes in the view and are stored as one decimal hours value on the model.
    /// </summary>
    public class AdditionalFreightChargesEditPageViewModel : ViewModel, IUserLatLong
    {
        public bool ChainUp
        {
            get => Get<bool>();
            set => Set(value);
        }

        public bool GrindOut
        {
            get => Get<bool>();
            set => Set(value);
        }

        public bool H2S
        {
            get => Get<bool>();
            set => Set(value);
        }

        public bool Split
        {
            get => Get<bool>();
            set => Set(value);
        }

        public bool ShuttleBobTail
        {
            get => Get<bool>();
            set => Set(value);
        }

        public bool MinimumLoadCharge
        {
            get => Get<bool>();
            set => Set(value);
        }

        public bool LeaseLocationIssue
        {
            get => Get<bool>();
            set => Set(value);
        }

        public bool CreateAlert
        {
            get => Get<bool>();
            set => Set(value);
        }

        public bool PumpRequired
        {
            get => Get<bool>();
            set => Set(value);
        }

        public string AuthorizationNumber
        {
            get => Get<string>();
            set => Set(value);
        }

        /// <summary>
        /// When false, the loading hours and comment rules pass without checks, and ApplyTo stores
        /// zero hours and a null comment whatever was typed.
        /// </summary>
        public bool HasLoadingDemurrage
        {
            get => Get<bool>();
            set => Set(value);
        }

        public string LoadingDemurrageComments
        {
            get => Get<string>();
            set => Set(value);
        }

        /// <summary>
        /// Whole-hours part of the loading period. Null means not entered, and the rule reports it
        /// as missing only when the minutes are also null.
        /// </summary>
        public int? LoadingNumberOfHours
        {
            get => Get<int?>();
            set => Set(value);
        }

        public int? LoadingNumberOfMinutes
        {
            get => Get<int?>();
            set => Set(value);
        }

        /// <summary>
        /// Null hours count as zero and minutes are added as a fraction of an hour, e.g. 2 hours
        /// and 30 minutes give 2 + 30/60 = 2.5. Minutes of 60 or more are not limited here, so 1
        /// hour and 90 minutes also give 2.5.
        /// </summary>
        [DependsOn(nameof(LoadingNumberOfHours))]
        [DependsOn(nameof(LoadingNumberOfMinutes))]
        public decimal LoadingTotalNumberOfHours
        {
            get
            {
                // Casting to decimal? before ?? lets a null hours value fall back to 0 instead of
                // failing the conversion.
                var totalNumberOfHours = (decimal?)LoadingNumberOfHours ?? 0;
                if (LoadingNumberOfMinutes != null)
                {
                    totalNumberOfHours += (decimal)LoadingNumberOfMinutes / 60;    // Convert the minutes to decimal hours to be added to the decimal hours
                }

                return totalNumberOfHours;
            }
        }

        public bool HasEnRouteDemurrage
        {
            get => Get<bool>();
            set => Set(value);
        }

        public string EnRouteDemurrageComments
        {
            get => Get<string>();
            set => Set(value);
        }

        public int? EnRouteNumberOfHours
        {
            get => Get<int?>();
            set => Set(value);
        }

        public int? EnRouteNumberOfMinutes
        {
            get => Get<int?>();
            set => Set(value);
        }

        /// <summary>
        /// Same sum as the loading total, e.g. 0 hours and 45 minutes give 0.75.
        /// </summary>
        [DependsOn(nameof(EnRouteNumberOfHours))]
        [DependsOn(nameof(EnRouteNumberOfMinutes))]
        public decimal EnRouteTotalNumberOfHours
        {
            get
            {
                var totalNumberOfHours = (decimal?)EnRouteNumberOfHours ?? 0;
                if (EnRouteNumberOfMinutes != null)
                {
                    totalNumberOfHours += (decimal)EnRouteNumberOfMinutes / 60;    // Convert the minutes to decimal hours to be added to the decimal hours
                }

                return totalNumberOfHours;
            }
        }

        public bool HasUnloadingDemurrage
        {
            get => Get<bool>();
            set => Set(value);
        }

        public string UnloadingDemurrageComments
        {
            get => Get<string>();
            set => Set(value);
        }

        public decimal UnloadingDemurrageHours
        {
            get => Get<decimal>();
            set => Set(value);
        }

        public int? UnloadingNumberOfHours
        {
            get => Get<int?>();
            set => Set(value);
        }

        public int? UnloadingNumberOfMinutes
        {
            get => Get<int?>();
            set => Set(value);
        }

        /// <summary>
        /// Same sum as the loading total, e.g. 3 hours and 6 minutes give 3.1.
        /// </summary>
        [DependsOn(nameof(UnloadingNumberOfHours))]
        [DependsOn(nameof(UnloadingNumberOfMinutes))]
        public decimal UnloadingTotalNumberOfHours
        {
            get
            {
                var totalNumberOfHours = (decimal?)UnloadingNumberOfHours ?? 0;
                if (UnloadingNumberOfMinutes != null)
                {
                    totalNumberOfHours += (decimal)UnloadingNumberOfMinutes / 60;    // Convert the minutes to decimal hours to be added to the decimal hours
                }

                return totalNumberOfHours;
            }
        }

        /// <summary>
        /// While true, ShowUserLatLong is false, so the location line stays hidden during a lookup.
        /// </summary>
        public bool IsObtainingUserLatLon
        {
            get => Get<bool>();
            set => Set(value);
        }

        public decimal? UserLatitude
        {
            get => Get<decimal?>();
            set => Set(value);
        }

        public decimal? UserLongitude
        {
            get => Get<decimal?>();
            set => Set(value);
        }

        /// <summary>
        /// An error flag takes priority over coordinates. With no error and both coordinates
        /// present, it returns them as "latitude° / longitude°". Otherwise it returns null, which
        /// hides the line through ShowUserLatLong.
        /// </summary>
        [DependsOn(nameof(UserLatitude))]
        [DependsOn(nameof(UserLongitude))]
        [DependsOn(nameof(HadErrorGettingLatLong))]
        public string UserLatLongDisplay
        {
            get
            {
                if(HadErrorGettingLatLong)
                {
                    return Strings.Get("T_ErrorGettingLatLong_AFC");
                }

                if(UserLongitude != null && UserLatitude != null)
                {
                    // The custom format #.###### keeps at most six decimals and drops trailing
                    // zeros, and for values between -1 and 1 it also drops the leading zero, e.g.
                    // 0.5 prints as ".5°".
                    return $"{UserLatitude.Value:#.######}°" + " / " + $"{UserLongitude.Value:#.######}°";
                }

                return null;
            }
        }

        public bool HadErrorGettingLatLong
        {
            get => Get<bool>();
            set => Set(value);
        }

        public bool HasSavedLatLong { get; set; }

        /// <summary>
        /// True only when the device supports maps, the app option to use the device location is
        /// on, there is display text (coordinates or the error message), and no lookup is running.
        /// Both services are resolved from the container on every read.
        /// </summary>
        [DependsOn(nameof(UserLatLongDisplay))]
        [DependsOn(nameof(IsObtainingUserLatLon))]
        public bool ShowUserLatLong
        {
            get
            {
                return Container.Get<IDevice>().SupportsMaps
                       && Container.Get<IAppOptionsManager>().UseDeviceLocation
                       && !String.IsNullOrEmpty(UserLatLongDisplay)
                       && !IsObtainingUserLatLon;
            }
        }

        public IxleRiaMeasurementMethod? OwningTicketMeasurementType { get; set; }

        /// <summary>
        /// The pump option is offered only for lease-meter or truck-meter tickets. A null
        /// measurement type hides it.
        /// </summary>
        [DependsOn(nameof(OwningTicketMeasurementType))]
        public bool ShowPumpRequiredOption
        {
            get
            {
                return OwningTicketMeasurementType == IxleRiaMeasurementMethod.LeaseMeter ||
                       OwningTicketMeasurementType == IxleRiaMeasurementMethod.TruckMeter;
            }
        }

        /// <summary>
        /// Registers the validation rules. Each rule is keyed by a property name and returns an
        /// error text, or null when the value is acceptable.
        /// </summary>
        public AdditionalFreightChargesEditPageViewModel()
        {
            AddValidationRules();
        }

        protected override void AddValidationRules()
        {
            // Checked only when loading demurrage is on. At least one of hours or minutes must be
            // given, and their total must be above 0 and at most 100. So 0 hours and 0 minutes
            // fails as too small, and 100 hours and 1 minute (100.0167) fails as too large.
            AddRule(nameof(LoadingNumberOfHours), () =>
            {
                if (HasLoadingDemurrage)
                {
                    if (LoadingNumberOfHours == null && LoadingNumberOfMinutes == null)
                    {
	                    return Strings.Get("T_EnterNumberOfLoadingHours_AFC");
                    }

                    if (LoadingTotalNumberOfHours <= 0)
                    {
                        return Strings.Format("T_LoadingHoursTooSmall_AFC", 0);
                    }

                    if (LoadingTotalNumberOfHours > 100)
                    {
                        return Strings.Format("T_LoadingHoursTooLarge_AFC", 100);
                    }
                }

                return null;
            });

            // When loading demurrage is on, a comment is required and may be at most 500
            // characters. A whitespace-only comment passes the empty check.
            AddRule(nameof(LoadingDemurrageComments), () =>
            {
                if (HasLoadingDemurrage)
                {
                    if (String.IsNullOrEmpty(LoadingDemurrageComments))
                    {
                        return Strings.Get("T_LoadingCommentCantBeEmpty_AFC");
                    }

                    if (LoadingDemurrageComments.Length < 0)
                    {
                        return Strings.Format("T_LoadingCommentTooShort_AFC", 0);
                    }

                    if (LoadingDemurrageComments.Length > 500)
                    {
                        return Strings.Format("T_LoadingCommentTooLong_AFC", 500);
                    }
                }

                return null;
            });

            // Same checks as the loading rule: some hours or minutes must be entered, and the
            // total must be above 0 and at most 100 hours.
            AddRule(nameof(EnRouteNumberOfHours), () =>
            {
                if (HasEnRouteDemurrage)
                {
                    if (EnRouteNumberOfHours == null && EnRouteNumberOfMinutes == null)
                    {
						return Strings.Get("T_EnterNumberOfEnRouteHours_AFC");
                    }

                    if (EnRouteTotalNumberOfHours <= 0)
                    {
                        return Strings.Format("T_EnRouteHoursTooSmall_AFC", 0);
                    }

                    if (EnRouteTotalNumberOfHours > 100)
                    {
                        return Strings.Format("T_EnRouteHoursTooLarge_AFC", 100);
                    }
                }

                return null;
            });

            // When en route demurrage is on, a comment is required and may be at most 500
            // characters.
            AddRule(nameof(EnRouteDemurrageComments), () =>
            {
                if (HasEnRouteDemurrage)
                {
                    if (String.IsNullOrEmpty(EnRouteDemurrageComments))
                    {
                        return Strings.Get("T_EnRouteCommentCantBeEmpty_AFC");
                    }

                    if (EnRouteDemurrageComments.Length < 0)
                    {
                        return Strings.Format("T_EnRouteCommentTooShort_AFC", 0);
                    }

                    if (EnRouteDemurrageComments.Length > 500)
                    {
                        return Strings.Format("T_EnRouteCommentTooLong_AFC", 500);
                    }
                }

                return null;
            });

            // Same checks as the loading rule, applied to the unloading hours and minutes.
            AddRule(nameof(UnloadingNumberOfHours), () =>
            {
                if (HasUnloadingDemurrage)
                {
                    if (UnloadingNumberOfHours == null && UnloadingNumberOfMinutes == null)
                    {
						return Strings.Get("T_EnterNumberOfUnloadingHours_AFC");
                    }

                    if (UnloadingTotalNumberOfHours <= 0)
                    {
                        return Strings.Format("T_UnloadingHoursTooSmall_AFC", 0);
                    }

                    if (UnloadingTotalNumberOfHours > 100)
                    {
                        return Strings.Format("T_UnloadingHoursTooLarge_AFC", 100);
                    }
                }

                return null;
            });

            // When unloading demurrage is on, a comment is required and may be at most 500
            // characters.
            AddRule(nameof(UnloadingDemurrageComments), () =>
            {
                if (HasUnloadingDemurrage)
                {
                    if (String.IsNullOrEmpty(UnloadingDemurrageComments))
                    {
                        return Strings.Get("T_UnloadingCommentCantBeEmpty_AFC");
                    }

                    if (UnloadingDemurrageComments.Length < 0)
                    {
                        return Strings.Format("T_UnloadingCommentTooShort_AFC", 0);
                    }

                    if (UnloadingDemurrageComments.Length > 500)
                    {
                        return Strings.Format("T_UnloadingCommentTooLong_AFC", 500);
                    }
                }

                return null;
            });

            // The authorization number is optional. A non-blank value longer than 9 characters is
            // rejected, while a whitespace-only value passes at any length.
            AddRule(nameof(AuthorizationNumber), () =>
            {
                if (!String.IsNullOrWhiteSpace(AuthorizationNumber) && AuthorizationNumber.Length > 9)
                {
                    return Strings.Format("T_AuthorizationNumberTooLong_AFC", 9);
                }

                return null;
            });

            // Keyed to HasLoadingDemurrage but checks the whole form. It fails only when every
            // demurrage flag and every other charge flag is off and the authorization number is
            // null, empty or blank, so a non-blank authorization number alone is enough to pass.
            AddRule(nameof(HasLoadingDemurrage), () =>
            {
                if (!HasLoadingDemurrage && !HasEnRouteDemurrage && !HasUnloadingDemurrage &&
                    !ChainUp && !GrindOut && !H2S && !Split && !ShuttleBobTail && !MinimumLoadCharge &&
                    !LeaseLocationIssue && !CreateAlert && !PumpRequired && String.IsNullOrWhiteSpace(AuthorizationNumber?.Trim()))
                {
					return Strings.Get("T_AtLeastOneRequired_AFC");
                }

                return null;
            });
        }

        /// <summary>
        /// Writes the edited values into the model. It stamps the capture time in both UTC and
        /// local time and marks the model with the version that stores each demurrage period
        /// separately, which SetFrom reads back through its non-initial branch.
        /// </summary>
        public void ApplyTo(AdditionalFreightChargesModel model)
        {
            model.CapturedDateTimeUtc = DateTime.UtcNow;
            model.CapturedDateTimeLocal = DateTime.Now;
            model.Version = AdditionalFreightChargesModel.AdditionalFreightChargesVersion.DemurrageAsIndividualCharges;

            // A period that is switched off is stored as zero hours and a null comment, so hours
            // or text entered before the flag was cleared are dropped.
            model.HasLoadingDemurrage = HasLoadingDemurrage;
            if (HasLoadingDemurrage)
            {
                // Stores the combined total, e.g. 1 hour and 15 minutes become 1.25.
                model.LoadingDemurrageHours = LoadingTotalNumberOfHours;
                model.LoadingDemurrageComments = LoadingDemurrageComments;
            }
            else
            {
                model.LoadingDemurrageHours = 0;
                model.LoadingDemurrageComments = null;
            }

            model.HasEnRouteDemurrage = HasEnRouteDemurrage;
            if (HasEnRouteDemurrage)
            {
                model.EnRouteDemurrageHours = EnRouteTotalNumberOfHours;
                model.EnRouteDemurrageComments = EnRouteDemurrageComments;
            }
            else
            {
                model.EnRouteDemurrageHours = 0;
                model.EnRouteDemurrageComments = null;
            }

            model.HasUnloadingDemurrage = HasUnloadingDemurrage;
            if (HasUnloadingDemurrage)
            {
                model.UnloadingDemurrageHours = UnloadingTotalNumberOfHours;
                model.UnloadingDemurrageComments = UnloadingDemurrageComments;
            }
            else
            {
                model.UnloadingDemurrageHours = 0;
                model.UnloadingDemurrageComments = null;
            }

            // The other charge flags and the authorization number are copied as they stand,
            // without regard to any demurrage flag.
            model.ChainUp = ChainUp;
            model.GrindOut = GrindOut;
            model.Split = Split;
            model.H2S = H2S;
            model.ShuttleBobTail = ShuttleBobTail;
            model.MinimumLoadCharge = MinimumLoadCharge;
            model.LeaseLocationIssue = LeaseLocationIssue;
            model.CreateAlert = CreateAlert;
            model.PumpRequired = PumpRequired;
            model.AuthorizationNumber = AuthorizationNumber;

            // Coordinates are copied whether or not ShowUserLatLong is true, and may be null.
            model.Latitude = UserLatitude;
            model.Longitude = UserLongitude;
        }

        /// <summary>
        /// Fills the editor from a model and splits each decimal hours value into whole hours and
        /// minutes. An initial-version model holds one period chosen by its Type, while any other
        /// version holds all three periods side by side.
        /// </summary>
        public void SetFrom(AdditionalFreightChargesModel model)
        {
            const int minutesPerHour = 60;

            // In this branch only the period named by Type is set. The other two periods keep
            // whatever values the view model already held.
            if (model.Version == AdditionalFreightChargesModel.AdditionalFreightChargesVersion.InitialVersion)
            {
                switch (model.Type)
                {
                    case AdditionalFreightChargesType.Loading:
                        HasLoadingDemurrage = true;
                        // The cast truncates to whole hours, and the remainder is turned into
                        // minutes that are also truncated. For example, 2.75 gives 2 hours and 45
                        // minutes, and 1.33 gives 1 hour and 19 minutes, because 0.33 × 60 = 19.8.
                        LoadingNumberOfHours = (int)model.NumberOfHours;
                        LoadingNumberOfMinutes = (int)((model.NumberOfHours - LoadingNumberOfHours) * minutesPerHour).Value;
                        LoadingDemurrageComments = model.Comments;
                        break;

                    case AdditionalFreightChargesType.EnRoute:
                        HasEnRouteDemurrage = true;
                        EnRouteNumberOfHours = (int)model.NumberOfHours;
                        EnRouteNumberOfMinutes = (int)((model.NumberOfHours - EnRouteNumberOfHours) * minutesPerHour).Value;
                        EnRouteDemurrageComments = model.Comments;
                        break;

                    case AdditionalFreightChargesType.Unloading:
                        HasUnloadingDemurrage = true;
                        UnloadingNumberOfHours = (int)model.NumberOfHours;
                        UnloadingNumberOfMinutes = (int)((model.NumberOfHours - UnloadingNumberOfHours) * minutesPerHour).Value;
                        UnloadingDemurrageComments = model.Comments;
                        break;
                }
            }
            else
            {
                HasLoadingDemurrage = model.HasLoadingDemurrage;
                LoadingNumberOfHours = (int)model.LoadingDemurrageHours;
                // Here the minutes are rounded to the nearest whole minute, e.g. 1.3333 gives 1
                // hour and 20 minutes from 19.998. Math.Round on a decimal rounds an exact half to
                // the even number. A value just under a whole hour, such as 1.9999, gives 1 hour
                // and 60 minutes, which the total still reads as 2.
                LoadingNumberOfMinutes = (int)System.Math.Round(((model.LoadingDemurrageHours - LoadingNumberOfHours) * minutesPerHour).Value);
                LoadingDemurrageComments = model.LoadingDemurrageComments;

                HasEnRouteDemurrage = model.HasEnRouteDemurrage;
                EnRouteNumberOfHours = (int)model.EnRouteDemurrageHours;
                EnRouteNumberOfMinutes = (int)System.Math.Round(((model.EnRouteDemurrageHours - EnRouteNumberOfHours) * minutesPerHour).Value);
                EnRouteDemurrageComments = model.EnRouteDemurrageComments;

                HasUnloadingDemurrage = model.HasUnloadingDemurrage;
                UnloadingNumberOfHours = (int)model.UnloadingDemurrageHours;
                UnloadingNumberOfMinutes = (int)System.Math.Round(((model.UnloadingDemurrageHours - UnloadingNumberOfHours) * minutesPerHour).Value);
                UnloadingDemurrageComments = model.UnloadingDemurrageComments;
            }

            // The remaining flags, the authorization number and the coordinates are copied for
            // every model version.
            ChainUp = model.ChainUp;
            GrindOut = model.GrindOut;
            Split = model.Split;
            H2S = model.H2S;
            ShuttleBobTail = model.ShuttleBobTail;
            MinimumLoadCharge = model.MinimumLoadCharge;
            LeaseLocationIssue = model.LeaseLocationIssue;
            CreateAlert = model.CreateAlert;
            PumpRequired = model.PumpRequired;
            AuthorizationNumber = model.AuthorizationNumber;

            UserLatitude = model.Latitude;
            UserLongitude = model.Longitude;
        }
    }
}
