/*
 * Builds the read-only lease information screen for a tank or meter: the SetFrom overloads load
 * the tank or meter, look up its well, and fill the well, field, operator, county and state text
 * through an IFinder. Lookups that fail are turned into placeholder text by GetStringSafe, which
 * also clears IsValid. User location, map centre, map type and the too-far-away warning are
 * derived from the well pin and the user's coordinates, with DependsOn attributes tying each
 * derived flag to the values it reads. A scanned tank barcode can be compared with the expected
 * one.
 */
using Plugin.Geolocator;
using SelveVia.Forms;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Math;
using SelveVia.Models;
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace SelveVia.ViewModels
{
    public class LeaseViewViewModel : ViewModel, IUserLatLong, IMapViewModel
    {
        /// <summary>
        /// Distance in feet beyond which the user is flagged as too far from the well.
        /// </summary>
        private const float MaxDistanceInFeet = 100.0f;

        /// <summary>
        /// Set true after a tank or meter is loaded and turned false when the well is missing or
        /// any value lookup throws.
        /// </summary>
        public bool IsValid { get; private set; }

        public TankOrMeter TankOrMeter { get; private set; }

        public string WellName { get; private set; }
        public string TankName { get; set; }
        public string MeterName { get; set; }
        public string FieldName { get; set; }
        public string FieldOperator { get; set; }
        public string FederalTribalName { get; set; }
        public string StateIdentifier { get; set; }
        public string LegalDescription { get; set; }
        public string County { get; set; }
        public string State { get; set; }
        public string TankCapacity { get; set; }

        public decimal? PinLat { get; set; }
        public decimal? PinLon { get; set; }

        public string WellLatAndLon
        {
            get
            {
                var latLong = string.Empty;

                // Both pin coordinates must be present; each is printed with at most six decimal
                // places, so 35.1234567 shows as 35.123457. An empty result hides the well
                // coordinates through ShowWellLatLong.
                if (PinLat != null)
                    if (PinLon != null)
                        latLong = $"{PinLat.Value.ToString("#.######")}° / {PinLon.Value.ToString("#.######")}°";

                return latLong;
            }
        }

        public bool ShowWellLatLong => !string.IsNullOrEmpty(WellLatAndLon);

        public bool IsObtainingUserLatLon { get => Get<bool>(); set => Set<bool>(value); }

        public decimal? UserLatitude { get => Get<decimal?>(); set => Set<decimal?>(value); }

        public decimal? UserLongitude { get => Get<decimal?>(); set => Set<decimal?>(value); }

        [DependsOn(nameof(UserLatitude))]
        [DependsOn(nameof(UserLongitude))]
        [DependsOn(nameof(HadErrorGettingLatLong))]
        public string UserLatLongDisplay
        {
            get
            {
                // The checks run in order: disabled device location wins over a location error,
                // which wins over coordinates. Null means no location yet, which also hides the
                // map and the user coordinates.
                if (!Container.Get<IAppOptionsManager>().UseDeviceLocation)
                    return Strings.Get("T_UseLocationDisabled_LeaseInfoPage");

                if (HadErrorGettingLatLong)
                    return Strings.Get("T_ErrorGettingLatLong_LeaseInfoPage");

                if (UserLongitude != null)
                    if (UserLatitude != null)
                        return $"{UserLatitude.Value.ToString("#.######")}° / {UserLongitude.Value.ToString("#.######")}°";

                return null;
            }
        }

        public bool HadErrorGettingLatLong { get => Get<bool>(); set => Set<bool>(value); }
        public bool HasSavedLatLong { get; set; }

        [DependsOn(nameof(UserLatLongDisplay))]
        [DependsOn(nameof(IsObtainingUserLatLon))]
        public bool ShowUserLatLong => Container.Get<IDevice>().SupportsMaps
                && Container.Get<IAppOptionsManager>().UseDeviceLocation
                && !string.IsNullOrEmpty(UserLatLongDisplay)
                && !IsObtainingUserLatLon;

        public WellOrUser MapCenterObject { get => Get<WellOrUser>(); set => Set<WellOrUser>(value); }

        [DependsOn(nameof(UserLatitude))]
        [DependsOn(nameof(UserLongitude))]
        [DependsOn(nameof(PinLat))]
        [DependsOn(nameof(PinLon))]
        [DependsOn(nameof(MapCenterObject))]
        public Position MapCenter
        {
            get
            {
                var coords = new Position();

                var mapHasWell = PinLat != null && PinLon != null;
                // Centres on the well when it is chosen and both pin coordinates exist; if the
                // well has no pin, or the user is chosen, centres on the user. With no usable
                // coordinates the default Position is returned.
                if (MapCenterObject == WellOrUser.Well && mapHasWell)
                {//Map Center is Centered on Well
                    coords = new Position((double)PinLat.Value, (double)PinLon.Value);
                }
                else if (!mapHasWell || MapCenterObject == WellOrUser.User)
                {//Map Center is centered on user.
                    if (UserLatitude != null && UserLongitude != null)
                        coords = new Position((double)UserLatitude.Value, (double)UserLongitude.Value);
                }
                return coords;
            }
        }

        /// <summary>
        /// Shown only when every coordinate is known, the location lookup has finished, maps and
        /// device location are on, and the distance exceeds MaxDistanceInFeet.
        /// </summary>
        [DependsOn(nameof(UserLatitude))]
        [DependsOn(nameof(UserLongitude))]
        [DependsOn(nameof(PinLat))]
        [DependsOn(nameof(PinLon))]
        [DependsOn(nameof(IsObtainingUserLatLon))]
        public bool ShowTooFarAwayLabel
            => PinLat != null
                && PinLon != null
                && UserLatitude != null
                && UserLongitude != null
                && !IsObtainingUserLatLon
                && Container.Get<IDevice>().SupportsMaps
                && Container.Get<IAppOptionsManager>().UseDeviceLocation
                && GetDistanceToWellInFeet() > MaxDistanceInFeet;

        public string TooFarText => Strings.Get("T_TooFarAway_LeaseInfoPage");

        public double MapDisplayRadius
        {
            get => Get<double>();
            set => Set<double>(value);
        }

        [DependsOn(nameof(HadErrorGettingLatLong))]
        [DependsOn(nameof(UserLatLongDisplay))]
        [DependsOn(nameof(IsObtainingUserLatLon))]
        public bool ShowMap => !HadErrorGettingLatLong && !string.IsNullOrEmpty(UserLatLongDisplay) && !IsObtainingUserLatLon;

        public bool ShowUser
        {
            get
            {
                // Reads the geolocator plugin; the user marker appears only where geolocation is
                // both supported and currently available.
                var isSupported = CrossGeolocator.IsSupported;
                var isAvailable = CrossGeolocator.Current.IsGeolocationAvailable;
                return isSupported && isAvailable;
            }
        }

        private MapType currentMapType = MapType.Satellite;
        public MapType CurrentMapType
        {
            get => currentMapType;
            set => SetProperty(ref currentMapType, value);
        }

        [DependsOn(nameof(CurrentMapType))]
        public bool IsSatelliteButtonEnabled => currentMapType != MapType.Satellite;

        [DependsOn(nameof(CurrentMapType))]
        public bool IsStreetButtonEnabled => currentMapType != MapType.Street;

        public string CannotNavigateMessage
        {
            get => Strings.Format("T_CannotNavigateNoLatLong_LeaseInfoPage", WellName, FieldOperator);
        }

        public bool ShowTankValues => TankOrMeter == TankOrMeter.Tank;

        public bool ShowMeterValues => TankOrMeter == TankOrMeter.Meter;

        public bool ShowVerifyByScanningBarcode { get => Get<bool>(); set => Set<bool>(value); }

        public string ScannedTankBarcode { get => Get<string>(); set => Set<string>(value); }

        public string ExpectedBarcode { get => Get<string>(); set => Set<string>(value); }

        [DependsOn(nameof(ScannedTankBarcode))]
        [DependsOn(nameof(ExpectedBarcode))]
        public string ScanMessage
        {
            get
            {
                // An empty scan prompts for scanning; otherwise the scan must equal
                // ExpectedBarcode exactly, which is filled from the tank's barcode.
                if (string.IsNullOrEmpty(ScannedTankBarcode))
                    return Strings.Get("T_ScanToVerify_LeaseInfoPage");
                else if (ScannedTankBarcode == ExpectedBarcode)
                    return Strings.Get("T_ScannedTankMatchesLoadRequest_LeaseInfoPage");
                else
                    return Strings.Get("T_ScannedMismatch_LeaseInfoPage");
            }
        }

        public bool ShowTurnByTurnDirections => !string.IsNullOrEmpty(TurnByTurnDirections);

        private bool showTurnByTurnText = true;

        public bool ShowTurnByTurnText
        {
            // The user's toggle is ignored when there are no directions, so the text stays hidden
            // and the button shows the show label.
            get => showTurnByTurnText && ShowTurnByTurnDirections;
            set => SetProperty(ref showTurnByTurnText, value);
        }

        [DependsOn(nameof(ShowTurnByTurnText))]
        public string TurnByTurnButtonText
        {
            get => ShowTurnByTurnText ? Strings.Get("T_HideTurnByTurn_LeaseInfoPage") : Strings.Get("T_ShowTurnByTurn_LeaseInfoPage");
        }

        public string TurnByTurnDirections { get; set; }

        public string NextButtonText { get => Get<string>(); set => Set<string>(value); }

        public LeaseViewViewModel()
        {
            // Defaults: centre on the well, a map radius of 0.3, and the start text on the next
            // button.
            MapCenterObject = WellOrUser.Well;
            NextButtonText = Strings.Get("T_NextStart_LeaseInfoPage");
            MapDisplayRadius = 0.3;
        }

        public void SetFrom(Meter meter)
        {
            // The meter name is assigned before the well check, and a meter with no WellId throws
            // rather than showing placeholders.
            if (meter == null)
                throw new ArgumentNullException(nameof(meter), $"Cannot set the {nameof(LeaseViewViewModel)} from a null {nameof(meter)}");

            AssignMeterValues(meter);

            IsValid = true;

            if (!meter.WellId.HasValue)
                throw new InvalidOperationException("This page does not support meters that are not on a well");

            TankOrMeter = TankOrMeter.Meter;

            var well = Container.Get<IFinder>().GetWellByKey(meter.WellId);

            AssignWellValues(well);
        }

        public void SetFrom(Tank tank)
        {
            // Tank values are read first; a null well from GetAssociatedWell leads
            // AssignWellValues to fill placeholders and clear IsValid.
            AssignTankValues(tank);

            IsValid = true;

            var well = Container.Get<IFinder>().GetAssociatedWell(tank);

            TankOrMeter = TankOrMeter.Tank;

            AssignWellValues(well);
        }

        public void SetFrom(Well well, TankOrMeter tankOrMeter)
        {
            // Unlike the other overloads, this one leaves IsValid and the tank and meter fields as
            // they are.
            TankOrMeter = tankOrMeter;
            AssignWellValues(well);
        }

        private void AssignWellValues(Well well)
        {
            var finder = Container.Get<IFinder>();

            // A missing well fills every text field with the invalid-data message and returns
            // early, leaving the pin coordinates and directions unchanged.
            if (well == null)
            {
                IsValid = false;
                var message = Strings.Get("T_InvalidData_LeaseInfoPage");
                WellName = message;
                FieldName = message;
                FieldOperator = message;
                FederalTribalName = message;
                StateIdentifier = message;
                LegalDescription = message;
                County = message;
                State = message;
                return;
            }
            else
            {
                // Related records are looked up without null checks; a null result makes the
                // matching lambda below throw, which GetStringSafe turns into error text. The
                // state is looked up only when a county was found.
                var field = finder.GetFieldByKey(well.FieldId);
                var company = finder.GetCompanyByKey(well.CompanyId);
                var county = finder.GetCountyByKey(well.CountyId);

                State state = null;
                if (county != null)
                    state = finder.GetStateByKey(county.StateId);

                WellName = GetStringSafe(() => well.Name);
                FieldName = GetStringSafe(() => field.FieldName);
                FieldOperator = GetStringSafe(() => company.CompanyName);
                FederalTribalName = GetStringSafe(() => well.COC);
                StateIdentifier = GetStringSafe(() => well.LeaseIdentifier);
                LegalDescription = GetStringSafe(() => WellSubscriptionListItemViewModel.GetLegalDescription(well));
                County = GetStringSafe(() => county.CountyName);
                State = GetStringSafe(() => state.StateAbbreviation);

                TurnByTurnDirections = GetStringSafe(() => well.TurnByTurnDirections);
            }

            PinLat = well.Lat;
            PinLon = well.Lon;
        }

        private void AssignTankValues(Tank tank)
        {
            var finder = Container.Get<IFinder>();
            var tankType = finder.GetAssociatedTankType(tank);

            // A missing tank type yields the unknown-tank-type text instead of the generic error.
            TankCapacity = GetStringSafe(() => tankType?.TankDescription, Strings.Get("T_UnknownTankType_LeaseInfoPage"));
            TankName = GetStringSafe(() => tank.ProducerId);
            ExpectedBarcode = GetStringSafe(() => tank.Barcode);
        }

        private void AssignMeterValues(Meter meter)
        {
            MeterName = GetStringSafe(() => meter.MeterName);
        }

        /// <summary>
        /// Compute the distance between the user location and the well location based off Latitude/Longitude.
        /// </summary>
        /// <returns>The distance between the user's location and the well location.</returns>
        private double GetDistanceToWellInFeet()
        {
            // Returns 0 when any coordinate is missing, which keeps the too-far label off.
            // Otherwise the kilometre result is converted with ToMiles and multiplied by 5280; a
            // result of 0.025 miles gives 132 feet, over the 100-foot limit.
            if (PinLat != null && PinLon != null && UserLatitude != null && UserLongitude != null)
                return MathHelper.GetKilomoetersBetweenPlaces(PinLat.Value, PinLon.Value, UserLatitude.Value, UserLongitude.Value).ToMiles() * 5280;

            return 0d;
        }

        /// <summary>
        /// Runs the accessor and catches any exception, for example a NullReferenceException from a
        /// missing related record, returning the message instead and clearing IsValid. Without an
        /// explicit message the generic error string is used.
        /// </summary>
        private string GetStringSafe(Func<string> stringFunction, string errorMessage = null)
        {
            if (errorMessage == null)
                errorMessage = Strings.Get("T_ErrorGettingValue_LeaseInfoPage");

            try
            {
                return stringFunction();
            }
            catch
            {
                IsValid = false;
                return errorMessage;
            }
        }

        protected override void AddValidationRules()
        {
            //There are none in this view model, it is display only.
        }
    }
}
