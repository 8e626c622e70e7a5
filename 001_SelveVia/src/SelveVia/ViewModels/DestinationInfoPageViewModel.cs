/*
 * Supplies a destination detail screen with text copied from a destination and a delivery
 * facility, plus a map that can show the facility pin and the user's position. SetFrom fills the
 * display fields and, when the facility has coordinates, PinLat and PinLon. The user coordinates
 * and the lookup flags are set from outside, and they drive the coordinate label and whether the
 * label and map are shown. MapCenter prefers the facility pin over the user's position.
 */
using SelveVia.Content;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace SelveVia.ViewModels
{
	public class DestinationInfoPageViewModel : ViewModel, IUserLatLong, IMapViewModel
	{
		public string DestinationDescription { get; set; }
		public string FacilityOperator { get; set; }
		public string Account { get; set; }
		public string PurchasingCompany { get; set; }
		public string FacilityOperatorCounty { get; set; }
		public string FacilityOperatorIsMetered { get; set; }
		public int? PrimaryTruckingCompanyId { get; set; }

		public bool IsObtainingUserLatLon
		{
			get { return Get<bool>(); }
			set { Set(value); }
		}
		public Decimal? UserLatitude
		{
			get { return Get<Decimal?>(); }
			set { Set(value); }
		}
		public Decimal? UserLongitude
		{
			get { return Get<Decimal?>(); }
			set { Set(value); }
		}
		public Decimal? PinLat
		{
			get { return Get<Decimal?>(); }
			set { Set(value); }
		}
		public Decimal? PinLon
		{
			get { return Get<Decimal?>(); }
			set { Set(value); }
		}
		[DependsOn(nameof(UserLatitude))]
		[DependsOn(nameof(UserLongitude))]
		[DependsOn(nameof(HadErrorGettingLatLong))]
		public string UserLatLongDisplay
		{
			get
			{
				if (HadErrorGettingLatLong)
					return "Error getting latitude/longitude";

				// Each coordinate is formatted with at most six decimal places, so 35.1234567
				// shows as 35.123457.
				if (UserLongitude != null && UserLatitude != null)
					return UserLatitude.Value.ToString("#.######") + "° / " + UserLongitude.Value.ToString("#.######") + "°";
				return null;
			}
		}
		/// <summary>
		/// Built from DestinationDescription at read time, so it reflects the value set by SetFrom.
		/// </summary>
		public String CannotNavigateMessage =>
			Strings.Format("T_CannotNavigateNoLatLong_DestinationUi", DestinationDescription);

		private bool hadErrorGettingLatLong = false;

		public bool HadErrorGettingLatLong
		{
			get { return hadErrorGettingLatLong; }
			set { SetProperty(ref hadErrorGettingLatLong, value); }
		}
		public bool HasSavedLatLong { get; set; }

		[DependsOn(nameof(UserLatLongDisplay))]
		[DependsOn(nameof(IsObtainingUserLatLon))]
		public bool ShowUserLatLong => Container.Get<IDevice>().SupportsMaps
			&& Container.Get<IAppOptionsManager>().UseDeviceLocation
			&& !string.IsNullOrEmpty(UserLatLongDisplay)
			&& !IsObtainingUserLatLon;

		[DependsOn(nameof(UserLatitude))]
		[DependsOn(nameof(UserLongitude))]
		[DependsOn(nameof(PinLat))]
		[DependsOn(nameof(PinLon))]
		public Xamarin.Forms.Maps.Position MapCenter
		{
			get
			{
				// With neither pin nor user coordinates, the center stays at latitude 0, longitude
				// 0.
				var center = new Xamarin.Forms.Maps.Position();

				// first priority - destination lat/lon
				if (PinLat != null && PinLon != null)
				{
					center = new Xamarin.Forms.Maps.Position((double)PinLat, (double)PinLon);
				}
				else if (UserLatitude != null && UserLongitude != null)
				{
					center = new Xamarin.Forms.Maps.Position((double)UserLatitude, (double)UserLongitude);
				}

				return center;
			}
		}

		double mapDisplayRadius = 0.300;
		public double MapDisplayRadius
		{
			get => mapDisplayRadius;
			set => SetProperty(ref mapDisplayRadius, value);
		}

		[DependsOn(nameof(HadErrorGettingLatLong))]
		[DependsOn(nameof(UserLatLongDisplay))]
		[DependsOn(nameof(IsObtainingUserLatLon))]
		public bool ShowMap => !HadErrorGettingLatLong && !string.IsNullOrEmpty(UserLatLongDisplay) && !IsObtainingUserLatLon;
		public bool ShowUser => CrossGeolocator.IsSupported && CrossGeolocator.Current.IsGeolocationAvailable;

		MapType currentMapType = MapType.Satellite;
		public MapType CurrentMapType
		{
			get => currentMapType;
			set => SetProperty(ref currentMapType, value);
		}
		[DependsOn(nameof(CurrentMapType))]
		public bool IsSatelliteButtonEnabled => !(CurrentMapType == MapType.Satellite);
		[DependsOn(nameof(CurrentMapType))]
		public bool IsStreetButtonEnabled => !(CurrentMapType == MapType.Street);

		public void SetFrom(
			Destination destination,
			DeliveryFacilityModel deliveryFacility,
			int? selectedPurchaserId,
			int? primaryTruckingCompanyId)
		{
			DestinationDescription = destination.DestinationDesc;
			FacilityOperator = destination.FacilityOperator;
			// A null facility leaves the county, the metered text and the pin untouched, so values
			// from an earlier call are kept.
			if (deliveryFacility != null)
			{
				FacilityOperatorCounty = deliveryFacility.CountyName;
				FacilityOperatorIsMetered = deliveryFacility.IsMetered
					? "Yes"
					: "No";
				// A zero latitude or longitude is treated as missing. A facility at 0 on either
				// axis gets no pin, and the map then centres on the user's position if it is
				// known.
				if ((deliveryFacility.Latitude != 0) &&
					(deliveryFacility.Longitude != 0))
				{
					PinLat = deliveryFacility.Latitude;
					PinLon = deliveryFacility.Longitude;
				}
			}
			Account = destination.Account;
			// The purchaser name is null when no company matches selectedPurchaserId.
			PurchasingCompany = Container.Get<IFinder>().GetAllCompanies()
				.FirstOrDefault((x) => x.CompanyId == selectedPurchaserId)?.CompanyName;
			PrimaryTruckingCompanyId = primaryTruckingCompanyId;
		}

		protected override void AddValidationRules()
		{ }
	}
}
