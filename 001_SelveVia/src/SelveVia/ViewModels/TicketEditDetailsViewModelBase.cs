/*
 * Base view model for the ticket edit-details screen. It holds the edit, print and sent state, the
 * sent icon and label, which navigation buttons show, the device location display, ticket and
 * delivery image collections, and the tables of a split load. Most values live in the base Get/Set
 * store, and DependsOn attributes link computed properties to their inputs. The constructor
 * creates the collections and subscribes to TablesInSplit changes, so CurrentTable and
 * IsSplitSelectorVisible are re-notified when tables are added or removed.
 */
using System;
using System.Linq;
using System.ComponentModel;
using SelveVia.Constants;
using SelveVia.Models;
using SelveVia.Interfaces;
using SelveVia.Printing;
using SelveVia.Content;
using SelveVia.Managers;
using System.Collections.ObjectModel;
using SelveVia.Models.Interfaces;
using System.Collections.Specialized;
using SelveVia.Dto.Enums;
using SelveVia.Enums;
using SelveVia.DataAccess;

namespace SelveVia.ViewModels
{
    /// <summary>
    /// Concrete, not abstract; both IUserLatLong and ITicketImagesViewModel are implemented through
    /// the location and image properties below.
    /// </summary>
    public class TicketEditDetailsViewModelBase : ViewModel, IUserLatLong, ITicketImagesViewModel, INotifyPropertyChanged
    {
        public bool ShowNextButton
        {
            get => Get<bool>();
            set => Set(value);
        }

        public bool CanEdit
        {
            get => Get<bool>();
            set => Set(value);
        }

        public bool CanPrint
        {
            get => Get<bool>();
            set => Set(value);
        }

        public bool IsSent
        {
            get => Get<bool>();
            set => Set(value);
        }

        /// <summary>
        /// This base class always reports the activity indicator as hidden.
        /// </summary>
        public bool IsActivityIndicatorVisible => false;

        [DependsOn(nameof(IsSent))]
        public string SentImageName
        {
            get
            {
                if (!IsSent)
                    return "icon_unsent.png";

                return "icon_sent.png";
            }
        }

        public Xamarin.Forms.ImageSource AddImageButtonImage
        {
            get
            {
                // The icon file is picked from the current app theme each time the property is
                // read.
                var fileName = Container.Get<IAppOptionsManager>().CurrentAppTheme == AppTheme.Light ? "camera_add_icon_lightmode.png" : "camera_add_icon_darkmode.png";
                return Container.Get<ContentManager>().LoadGlobal(fileName);
            }
        }

        [DependsOn(nameof(SentImageName))]
        public Xamarin.Forms.ImageSource SentImageSource
        {
            get
            {
                // Loads whichever file SentImageName names, so it follows IsSent through the
                // DependsOn chain.
                return Container.Get<ContentManager>().LoadGlobal(SentImageName);
            }
        }

        [DependsOn(nameof(IsSent))]
        public string SentLabelText
        {
            get
            {
                if (!IsSent)
                    return Strings.Get("T_Unsent_Common");

                return Strings.Get("T_Sent_Common");
            }
        }

        public bool IsObtainingUserLatLon
        {
            get => Get<bool>();
            set => Set(value);
        }

        /// <summary>
        /// This layout and ShowBackNextButton never both show, and neither shows while a location
        /// is being obtained.
        /// </summary>
        [DependsOn(nameof(IsObtainingUserLatLon))]
        [DependsOn(nameof(ShowNextButton))]
        public bool ShowOnlyBackButton => !IsObtainingUserLatLon && !ShowNextButton;

        [DependsOn(nameof(IsObtainingUserLatLon))]
        [DependsOn(nameof(ShowNextButton))]
        public bool ShowBackNextButton => !IsObtainingUserLatLon && ShowNextButton;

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

        [DependsOn(nameof(UserLatitude))]
        [DependsOn(nameof(UserLongitude))]
        [DependsOn(nameof(HadErrorGettingLatLong))]
        public string UserLatLongDisplay
        {
            get
            {
                // Error text wins; otherwise both coordinates are needed, formatted to at most six
                // decimals, as in "40.5° / -104.25°".
                if (HadErrorGettingLatLong)
                {
                    return Strings.Get("T_ErrorGettingLatLong_SharedTicketDetails");
                }

                if (UserLongitude != null)
                {
                    if (UserLatitude != null)
                    {
                        return UserLatitude.Value.ToString("#.######") + "° / " + UserLongitude.Value.ToString("#.######") + "°";
                    }
                }

                return null;
            }
        }

        [DependsOn(nameof(UserLatLongDisplay))]
        [DependsOn(nameof(IsObtainingUserLatLon))]
        public bool ShowUserLatLong => Container.Get<IDevice>().SupportsMaps && Container.Get<IAppOptionsManager>().UseDeviceLocation && !string.IsNullOrEmpty(UserLatLongDisplay) && !IsObtainingUserLatLon;

        public bool HadErrorGettingLatLong
        {
            get => Get<bool>();
            set => Set(value);
        }

        public bool HasSavedLatLong { get; set; }

        public bool ShowSentStatus
        {
            get => Get<bool>();
            set => Set(value);
        }

        public bool CanViewLoadingTicketImages
        {
            get => Get<bool>();
            set => Set(value);
        }

        public bool CanEditCurrentTicketImages
        {
            get => Get<bool>();
            set => Set(value);
        }

        public ObservableCollection<Table> TablesInSplit { get; private set; }

        [DependsOn(nameof(CurrentTableIndex))]
        public Table CurrentTable
        {
            // Any out-of-range index yields null. For example, index 2 with two tables gives null,
            // and so does the default index 0 on an empty list.
            get
            {
                if (CurrentTableIndex > -1 && CurrentTableIndex < TablesInSplit.Count)
                {
                    return TablesInSplit[CurrentTableIndex];
                }

                return null;
            }
        }

        public int CurrentTableIndex
        {
            get => Get<int>();
            set => Set(value);
        }

        /// <summary>
        /// The null-conditional means a null collection compares as false rather than throwing; at
        /// least two tables are needed to show the selector.
        /// </summary>
        public bool IsSplitSelectorVisible => TablesInSplit?.Count > 1;

        public bool ShowDeliveryTicketImageUi
        {
            get => Get<bool>();
            set => Set(value);
        }

        [DependsOn(nameof(CanEditCurrentTicketImages))]
        [DependsOn(nameof(CanViewLoadingTicketImages))]
        public bool ShowMainTicketImageUi => CanEditCurrentTicketImages || CanViewLoadingTicketImages;

        public ObservableCollection<TicketImageModel> TicketImages
        {
            get => Get<ObservableCollection<TicketImageModel>>();
            private set => Set(value);
        }

        public ObservableCollection<IImageContainingTicket> DeliveryTickets
        {
            get => Get<ObservableCollection<IImageContainingTicket>>();
            private set => Set(value);
        }

        public bool CanRemoveAdditionalFreightCharges
        {
            get => Get<bool>();
            set => Set(value);
        }

        public bool IsEnterGrindoutChecked
        {
            get => Get<bool>();
            set => Set(value);
        }

        public TicketEditDetailsViewModelBase() : base()
        {
            TicketImages = new ObservableCollection<TicketImageModel>();
            DeliveryTickets = new ObservableCollection<IImageContainingTicket>();

            // AddValidationRules runs before TablesInSplit is created, so an override must not use
            // TablesInSplit.
            AddValidationRules();

            TablesInSplit = new ObservableCollection<Table>();
            // CurrentTable and IsSplitSelectorVisible depend on the collection's contents, which
            // no property setter reports, so this handler raises their notifications.
            TablesInSplit.CollectionChanged += HandleCollectionChanged;

            ShowSentStatus = true;
        }

        private void HandleCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged(nameof(CurrentTable));
            NotifyPropertyChanged(nameof(IsSplitSelectorVisible));
        }

        /// <summary>
        /// This base adds no validation rules.
        /// </summary>
        protected override void AddValidationRules()
        {
        }
    }
}
