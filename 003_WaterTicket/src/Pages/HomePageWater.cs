/*
 * Builds the home screen: three image buttons stacked in the middle area, each bound to text,
 * colours and an image on HomePageViewModelWater. The create-ticket and arrived-at-shop buttons
 * also have their visibility bound to the view model. A click does not raise the matching public
 * event directly; it hands that event to the sync logic's TryProceedFromHomePage. The constructor
 * sets the view model and sync logic before building the layout, and CreatePageObjectsIfNecessary
 * recreates either one when it is null. GetNavigateAwayAction supplies the signature flow only
 * when the logged-in user has not yet submitted a signature.
 */
using System;
using System.Threading.Tasks;
using SelveVia.Forms.Cells;
using SelveVia.Forms.Views;
using SelveVia.ViewModels;
using SelveVia.Pages;
using WaterTicket.Cells;
using WaterTicket.Syncing;
using WaterTicket.ViewModels;
using Xamarin.Forms;
using ImageButton = SelveVia.Forms.Views.ImageButton;

namespace WaterTicket.Pages
{
    public class HomePageWater : HomePageBase
    {
        /// <summary>
        /// Shared HeightRequest for all three middle buttons.
        /// </summary>
        const int middleButtonHeightRequest = 60;

        /// <summary>
        /// Hides the base ViewModel with the water type; the as-cast gives null for a binding
        /// context of any other type. The nameof uses below are resolved at compile time, so they
        /// work even while the context is null.
        /// </summary>
        new HomePageViewModelWater ViewModel
        {
            get { return BindingContext as HomePageViewModelWater; }
        }

        public event Func<Task> CreateTicketClicked;
        public event Func<Task> ViewTicketsClicked;
        public event Func<Task> ArrivedAtShopClicked;

        public HomePageWater()
        {
            // The view model and sync logic are both created before the layout is built;
            // CreatePageObjectsIfNecessary rebuilds them if either is later found null.
            BindingContext = new HomePageViewModelWater();

            CreateSyncLogic<HomePageSyncLogicWater>();

            CreateLayout();
        }

        /// <summary>
        /// The order of the AddAndPositionViewInMiddle calls sets the on-screen order: create
        /// ticket, view tickets, arrived at shop, then the startup-action UI.
        /// </summary>
        protected override void AddMiddleUi()
        {
            var waterTicketButton = CreateWaterTicketButton();
            AddAndPositionViewInMiddle(waterTicketButton);

            var viewTicketsButton = CreateViewTicketsButton();
            AddAndPositionViewInMiddle(viewTicketsButton);

            var arrivedAtShopButton = CreateArrivedAtShopButton();
            AddAndPositionViewInMiddle(arrivedAtShopButton);

            CreateStartupActionUi();
        }

        View CreateArrivedAtShopButton()
        {
            var button = new ImageButton { HeightRequest = middleButtonHeightRequest };
            button.SetBinding(ImageButton.TextProperty, nameof(ViewModel.ArrivedAtShopButtonText));
            button.SetBinding(SelveVia.Forms.Views.ImageButton.BackgroundColorProperty, nameof(ViewModel.ButtonBackgroundColor));
            button.SetBinding(SelveVia.Forms.Views.ImageButton.TextColorProperty, nameof(ViewModel.ButtonAndLabelTextColor));
            button.SetBinding(SelveVia.Forms.Views.ImageButton.ImageSourceProperty, nameof(ViewModel.ArrivedAtShopButtonImage));
            // Visibility follows ShouldShowArrivedAtShopButton, not the create-data flag that the
            // ticket button uses.
            button.SetBinding(SelveVia.Forms.Views.ImageButton.IsVisibleProperty, nameof(ViewModel.ShouldShowArrivedAtShopButton));
            button.AutomationId = Ids.ArrivedAtShopButton;
            button.ImageHeight = 50;
            button.ImageWidth = 50;
            button.ImageHorizontalOptions = LayoutOptions.Start;
            button.ClickedAsync += HandleArrivedAtShopClick;

            return button;
        }

        View CreateWaterTicketButton()
        {
            var button = new ImageButton { HeightRequest = middleButtonHeightRequest };
            button.SetBinding(SelveVia.Forms.Views.ImageButton.TextProperty, nameof(ViewModel.WaterTicketButtonText));
            button.SetBinding(SelveVia.Forms.Views.ImageButton.BackgroundColorProperty, nameof(ViewModel.ButtonBackgroundColor));
            button.SetBinding(SelveVia.Forms.Views.ImageButton.TextColorProperty, nameof(ViewModel.ButtonAndLabelTextColor));
            button.SetBinding(SelveVia.Forms.Views.ImageButton.ImageSourceProperty, nameof(ViewModel.WaterTicketButtonImage));
            // Hidden whenever ShouldShowCreateDataButtons is false.
            button.SetBinding(SelveVia.Forms.Views.ImageButton.IsVisibleProperty, nameof(ViewModel.ShouldShowCreateDataButtons));
            button.AutomationId = Ids.WaterTicketButton;
            button.ImageHeight = 50;
            button.ImageWidth = 50;
            button.ImageHorizontalOptions = LayoutOptions.Start;
            button.ClickedAsync += HandleWaterTicketClick;

            return button;
        }

        /// <summary>
        /// Unlike the other two middle buttons, this one has no IsVisible binding, so the view
        /// model's show flags do not hide it.
        /// </summary>
        View CreateViewTicketsButton()
        {
            var button = new ImageButton() { HeightRequest = middleButtonHeightRequest };
            button.SetBinding(SelveVia.Forms.Views.ImageButton.TextProperty, nameof(ViewModel.ViewTicketsText));
            button.SetBinding(SelveVia.Forms.Views.ImageButton.ImageSourceProperty, nameof(ViewModel.ViewTicketsImage));
            button.SetBinding(SelveVia.Forms.Views.ImageButton.BackgroundColorProperty, nameof(ViewModel.ButtonBackgroundColor));
            button.SetBinding(SelveVia.Forms.Views.ImageButton.TextColorProperty, nameof(ViewModel.ButtonAndLabelTextColor));
            button.AutomationId = Ids.ViewTicketsButton;
            button.ClickedAsync += HandleViewTicketClick;
            button.ImageHeight = 50;
            button.ImageWidth = 50;
            button.ImageHorizontalOptions = LayoutOptions.Start;

            return button;
        }

        /// <summary>
        /// Recreates only what is missing, so an existing view model or sync logic is kept. A fresh
        /// sync logic is given RefreshViewModel as its refresh callback; the constructor goes
        /// through CreateSyncLogic instead.
        /// </summary>
        protected override void CreatePageObjectsIfNecessary()
        {
            if (BindingContext == null)
            {
                BindingContext = new HomePageViewModelWater();
            }

            if (SyncLogic == null)
            {
                SyncLogic = new HomePageSyncLogicWater {
                    RefreshViewModel = RefreshViewModel,
                };
            }
        }

        protected override Action GetNavigateAwayAction()
        {
            Action navigateAwayAction;

            var pinLoginManager = SelveVia.Container.Get<SelveVia.Interfaces.IPinLoginManager>();
            // Compares with false explicitly. A null user makes the left side null, which is not
            // equal to false, so the result is a null action. Example: no user gives null;
            // HasSubmittedSignature true gives null; false gives an action that starts a new
            // SignatureFlow.
            if (pinLoginManager.User?.HasSubmittedSignature == false)
            {
                navigateAwayAction = () => new SelveVia.Flows.SignatureFlow().StartFlow();
            }
            else
            {
                navigateAwayAction = null;
            }

            return navigateAwayAction;
        }

        protected override HomePageViewModelBase CreateViewModel()
        {
            return new HomePageViewModelWater();
        }

        /// <summary>
        /// All three click handlers pass the same three flags and differ only in which public event
        /// they hand over.
        /// </summary>
        async Task HandleWaterTicketClick()
        {
            await SyncLogic.TryProceedFromHomePage(CreateTicketClicked, true, true, false);
        }

        async Task HandleArrivedAtShopClick()
        {
            await SyncLogic.TryProceedFromHomePage(ArrivedAtShopClicked, true, true, false);
        }

        async Task HandleViewTicketClick()
        {
            await SyncLogic.TryProceedFromHomePage(ViewTicketsClicked, true, true, false);
        }

        /// <summary>
        /// Derives from the base Ids, so the base identifiers stay reachable through
        /// HomePageWater.Ids alongside these three button ids.
        /// </summary>
        new public class Ids : HomePageBase.Ids
        {
            public const string WaterTicketButton = nameof(WaterTicketButton);
            public const string ArrivedAtShopButton = nameof(ArrivedAtShopButton);
            public const string ViewTicketsButton = nameof(ViewTicketsButton);
        }
    }
}
