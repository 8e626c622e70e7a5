/*
 * Holds the bindable state of a ticket review table, with stored flags read and written through
 * the base class Get and Set. Read-only properties built from those flags carry DependsOn
 * attributes naming the stored properties they read. The constructor seeds the tank list and both
 * image collections, since getters that enumerate them would otherwise throw. Review images can
 * never be edited here and can always be viewed, so their section appears only once a ticket is
 * reviewed and holds at least one image.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using SelveVia.Content;
using SelveVia.Enums;
using SelveVia.Interfaces;
using SelveVia.Models;
using SelveVia.Models.Interfaces;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelveVia.ViewModels
{
    public class ReviewTicketTableViewModel : ViewModel, ITicketImagesViewModel, ITicketReviewImagesViewModel
    {
        #region ReviewTicket

        public bool TicketHasBeenReviewed
        {
            get => Get<bool>();
            set => Set(value);
        }

        #endregion   

        #region Edit Ticket Images
        
        public bool CanEditCurrentTicketImages
        {
            get => Get<bool>();
            set => Set(value);
        }
        public bool ShowCorrectTicketButton
        {
            get => Get<bool>();
            set => Set(value);
        }
        
        public bool OriginalTicketHasBeenSent
        {
            get => Get<bool>();
            set => Set(value);
        }

        public bool IsActivityIndicatorVisible
        {
            get => Get<bool>();
            set => Set(value);
        }

        /// <summary>
        /// The text switches to "Review Again" as soon as TicketHasBeenReviewed is true, and the
        /// attribute names that flag as its source.
        /// </summary>
        [DependsOn(nameof(TicketHasBeenReviewed))]
        public string ReviewButtonText => TicketHasBeenReviewed ? "Review Again" : "Review";

        public bool ShowComparisonSwitch
        {
            get => Get<bool>();
            set => Set(value);
        }

        public bool IsComparisonShowing
        {
            get => Get<bool>();
            set => Set(value);
        }

        public bool ShowPreviousTicketSwitch
        {
            get => Get<bool>();
            set => Set(value);
        }

        public bool IsPreviousTicketExpanded
        {
            get => Get<bool>();
            set => Set(value);
        }

        public bool ShowSealRecord
        {
            get => Get<bool>();
            set => Set(value);
        }

        public bool IsSealRecordExpanded
        {
            get => Get<bool>();
            set => Set(value);
        }

        public Tank TankCurrentlySelectedForSealRecord
        {
            get => Get<Tank>();
            set => Set(value);
        }

        public List<Tank> TanksOnCurrentWell
        {
            get => Get<List<Tank>>();
            set => Set(value);
        }

        /// <summary>
        /// Names are ProducerId strings in list order, so name i always matches tank i, which lets
        /// TanksOnCurrentWellSelectedIndex map a picker position back to a tank.
        /// </summary>
        [DependsOn(nameof(TanksOnCurrentWell))]
        public List<string> TankNamesOnCurrentWell
        {
            get
            {
                var tankNames = new List<string>();
                // The foreach throws if the list is null, which is why the constructor assigns an
                // empty list.
                foreach (var tank in TanksOnCurrentWell)
                    tankNames.Add(tank.ProducerId.ToString());
                return tankNames;
            }
        }

        public int TanksOnCurrentWellSelectedIndex
        {
            // FindIndex returns -1 when the selected tank is not in the list, including when no
            // tank is selected yet. For tanks [A, B, C] with C selected, it returns 2.
            get => TanksOnCurrentWell.FindIndex(x => x == TankCurrentlySelectedForSealRecord);
            set
            {                
                // A value of -1 is ignored, so clearing the picker keeps the current tank. An
                // index past the end throws from the list indexer.
                if (value != -1)
                {
                    TankCurrentlySelectedForSealRecord = TanksOnCurrentWell?[value];
                }
            }
        }

        /// <summary>
        /// The picker is shown only when there are two or more tanks and the section is expanded.
        /// With one tank there is nothing to choose, and a null list compares as false.
        /// </summary>
        [DependsOn(nameof(TanksOnCurrentWell))]
        [DependsOn(nameof(IsSealRecordExpanded))]
        public bool ShowSealsRecordTankPicker => TanksOnCurrentWell?.Count > 1 && IsSealRecordExpanded;

        /// <summary>
        /// DeliveryTickets returns this same instance, so items added to it are what the view binds
        /// to.
        /// </summary>
        private ObservableCollection<IImageContainingTicket> deliveryTicketImages = new ObservableCollection<IImageContainingTicket>();

        public ObservableCollection<TicketImageModel> TicketImages
        {
            get => Get<ObservableCollection<TicketImageModel>>();
            private set => Set(value);
        }

        [DependsOn(nameof(CanEditCurrentTicketImages))]
        public bool ShowMainTicketImageUi => CanEditCurrentTicketImages;

        public bool ShowDeliveryTicketImageUi => false;

        public ImageSource AddImageButtonImage
        {
            get
            {                
                // The theme is read again on every get. Light uses the light-mode icon, and any
                // other theme falls to the dark-mode one.
                var whichButton = Container.Get<IAppOptionsManager>().CurrentAppTheme == AppTheme.Light ?
                                  "camera_add_icon_lightmode.png" :
                                  "camera_add_icon_darkmode.png";
                return Container.Get<ContentManager>().LoadGlobal(whichButton);
            }
        }

        public ObservableCollection<IImageContainingTicket> DeliveryTickets => deliveryTicketImages;        

        #endregion

        #region Edit Ticket Review Images

        public bool CanEditTicketReviewImages => false;

        public bool CanViewTicketReviewImages => true;

        /// <summary>
        /// Because editing is always false and viewing always true, this reduces to reviewed and at
        /// least one image. A reviewed ticket with zero images gives false.
        /// </summary>
        [DependsOn(nameof(TicketReviewImages))]
        [DependsOn(nameof(TicketHasBeenReviewed))]
        [DependsOn(nameof(CanEditTicketReviewImages))]
        [DependsOn(nameof(CanViewTicketReviewImages))]
        public bool ShowMainReviewTicketImageUi => CanEditTicketReviewImages ||
                                                   (CanViewTicketReviewImages && 
                                                    TicketHasBeenReviewed &&
                                                    TicketReviewImages.Any());
        public ImageSource AddReviewImageButtonImage => null;
                        
        public ObservableCollection<TicketImageModel> TicketReviewImages 
        { 
            get => Get<ObservableCollection<TicketImageModel>>(); 
            private set => Set(value); 
        }


        #endregion

        public ReviewTicketTableViewModel()
        {
            TanksOnCurrentWell = new List<Tank>();
            TicketImages = new ObservableCollection<TicketImageModel>();
            TicketReviewImages = new ObservableCollection<TicketImageModel>();
        }

        /// <summary>
        /// The empty body registers no validation rules for this view model.
        /// </summary>
        protected override void AddValidationRules() {}
    }
}
