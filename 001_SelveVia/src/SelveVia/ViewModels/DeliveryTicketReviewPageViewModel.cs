/*
 * Backs a read-only review screen for a delivery ticket. SetFrom copies display text from the
 * destination, facility, company list and ticket into get-only properties. User latitude and
 * longitude are set from outside and drive a coordinate label and a map centred on the user.
 * Derived properties carry DependsOn attributes so that a change to a source property also signals
 * them. The Directions members return null, so there is no destination position, and the
 * ticket-image collection is created empty in the constructor.
 */
using SelveVia.Content;
using SelveVia.Enums;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using SelveVia.Models.Interfaces;

namespace SelveVia.ViewModels
{
	public class DeliveryTicketReviewPageViewModel : ViewModel, IUserLatLong, IMapViewModel, ITicketImagesViewModel
	{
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
		[DependsOn(nameof(UserLatitude))]
		[DependsOn(nameof(UserLongitude))]
		[DependsOn(nameof(HadErrorGettingLatLong))]
		public string UserLatLongDisplay
		{
			get
			{
				// An error takes precedence over any stored coordinates. With no error and either
				// coordinate missing, the result is null, which makes both ShowUserLatLong and
				// ShowMap false.
				if (HadErrorGettingLatLong)
					return "Error getting latitude/longitude";

				if (UserLongitude != null && UserLatitude != null)
					return $"{UserLatitude}° / {UserLongitude}°";
				return null;
			}
		}
		public bool HadErrorGettingLatLong
		{
			get { return Get<bool>(); }
			set { Set(value); }
		}
		public bool HasSavedLatLong { get; set; }

		/// <summary>
		/// True only when the device supports maps, the app option to use device location is on, a
		/// display string exists and no lookup is in progress. Both service lookups run on every
		/// read.
		/// </summary>
		[DependsOn(nameof(UserLatLongDisplay))]
		[DependsOn(nameof(IsObtainingUserLatLon))]
		public bool ShowUserLatLong => Container.Get<IDevice>().SupportsMaps
			&& Container.Get<IAppOptionsManager>().UseDeviceLocation
			&& !string.IsNullOrEmpty(UserLatLongDisplay) && !IsObtainingUserLatLon;

		[DependsOn(nameof(UserLatitude))]
		[DependsOn(nameof(UserLongitude))]
		public Xamarin.Forms.Maps.Position MapCenter
		{
			get
			{
				// Without both coordinates, the default Position is returned, which is latitude 0
				// and longitude 0.
				var center = new Xamarin.Forms.Maps.Position();

				if (UserLatitude != null && UserLongitude != null)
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
		/// <summary>
		/// Each button is enabled only when its map type is not the current one. With the default
		/// Satellite type, only the street button is enabled.
		/// </summary>
		[DependsOn(nameof(CurrentMapType))]
		public bool IsSatelliteButtonEnabled => !(CurrentMapType == MapType.Satellite);
		[DependsOn(nameof(CurrentMapType))]
		public bool IsStreetButtonEnabled => !(CurrentMapType == MapType.Street);

		#region Directions

		public decimal? PinLat => null;
		public decimal? PinLon => null;
		public string CannotNavigateMessage => null;

		#endregion

		public string PurchasingCompany
		{
			get;
			private set;
		}
		public string DestinationDescription
		{
			get;
			private set;
		}
		public string FacilityOperator
		{
			get;
			private set;
		}
		public string Account
		{
			get;
			private set;
		}
		public DeliveryTicketModel DeliveryTicket
		{
			get;
			private set;
		}
		public TicketDeliveryDataModel DeliveryTicketData
		{
			get;
			private set;
		}
		public string DeliverTicketNumber
		{
			get;
			private set;
		}
		public string DeliveryMeterNumber
		{
			get;
			private set;
		}
		public string FacilityOperatorCounty
		{
			get;
			private set;
		}

		public bool IsActivityIndicatorVisible => false;

		#region TicketImageView
		public ObservableCollection<TicketImageModel> TicketImages
		{
			get { return Get<ObservableCollection<TicketImageModel>>(); }
			private set { Set(value); }
		}
		public bool CanEditCurrentTicketImages
		{
			get { return Get<bool>(); }
			set { Set(value); }
		}
		public ImageSource AddImageButtonImage
		{
			get
			{
				// The icon is chosen from the current app theme on each read, so nothing is cached
				// across theme changes.
				var useLightMode = Container.Get<IAppOptionsManager>().CurrentAppTheme == AppTheme.Light;
				var path = useLightMode
					? "camera_add_icon_lightmode.png"
					: "camera_add_icon_darkmode.png";
				return Container.Get<ContentManager>().LoadGlobal(path);
			}
		}
		public bool ShowMainTicketImageUi
		{
			get { return Get<bool>(); }
			set { Set(value); }
		}
		public bool ShowDeliveryTicketImageUi
		{
			get { return Get<bool>(); }
			set { Set(value); }
		}
		public ObservableCollection<IImageContainingTicket> DeliveryTickets
		{
			get { return Get<ObservableCollection<IImageContainingTicket>>(); }
			private set { Set(value); }
		}
		#endregion

		public DeliveryTicketReviewPageViewModel()
		{
			TicketImages = new ObservableCollection<TicketImageModel>();
		}

		public void SetFrom(
			DeliveryTicketModel deliveryTicket,
			Destination destination,
			TicketBase associatedTicket,
			DeliveryFacilityModel deliveryFacility,
			TicketDeliveryDataModel ticketDeliveryDataModel)
		{
			// associatedTicket and destination are dereferenced without checks, so they must be
			// non-null. deliveryFacility may be null, and then the county is null. The purchasing
			// company name is null when no company has the ticket's marketing company id.
			PurchasingCompany = Container.Get<IFinder>().GetAllCompanies()
				.FirstOrDefault((x) => x.CompanyId == associatedTicket.MarketingCompanyId)?.CompanyName;
			DestinationDescription = destination.DestinationDesc;
			FacilityOperator = destination.FacilityOperator;
			FacilityOperatorCounty = deliveryFacility?.CountyName;
			Account = destination.Account;
			DeliveryTicket = deliveryTicket;
			DeliveryTicketData = ticketDeliveryDataModel;
		}

		protected override void AddValidationRules()
		{ }
	}
}
