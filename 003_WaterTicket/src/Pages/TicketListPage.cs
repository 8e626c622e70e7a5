/*
 * Ticket list with a send button above the list content, bound to TicketListPageViewModel's text
 * and command. After the first appearance, every later appearance asks the view model to refresh
 * its items.
 */
using Container = SelveVia.Container;
using Xamarin.Forms;
using SelveVia.Forms.Cells;
using SelveVia.Forms.Views;
using SelveVia.Pages;
using SelveVia.ViewModels;
using WaterTicket.ViewModels;
using SelveVia.Forms;
using WaterTicket.Cells;

namespace WaterTicket.Pages
{
    public class TicketListPage : ListViewPage<WaterTicketCell, WaterTicketListViewModel>
    {
        /// <summary>
        /// The first OnAppearing only clears this flag; each later one refreshes. A binding context
        /// that is not a TicketListPageViewModel makes the refresh do nothing.
        /// </summary>
        bool isFirstTimeShown = true;

        public TicketListPage() : base(false)
        {
            AddTopGap();
            // Order matters: the gap takes index 0 first, so the button inserted at index 1 lands
            // right under it and above the base page's content.
            CreateSendButton();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (isFirstTimeShown)
            {
                isFirstTimeShown = false;
                return;
            }

            (BindingContext as TicketListPageViewModel)?.RefreshViewModels();
        }

        protected void AddTopGap()
        {
            var boxView = new BoxView { HeightRequest = Styling.TopMargin, Color = Color.Transparent };
            MainStackLayout.Children.Insert(0, boxView);
        }

        void CreateSendButton()
        {
            var sendButton = new StyledButton();
            sendButton.SetBinding(Button.TextProperty, nameof(TicketListPageViewModel.SendButtonText));
            sendButton.SetBinding(Button.CommandProperty, nameof(TicketListPageViewModel.SendButtonCommand));
            sendButton.HorizontalOptions = LayoutOptions.End;
            // Fixed width with end alignment keeps the button at the right edge instead of
            // stretching.
            sendButton.WidthRequest = 130;
            sendButton.AutomationId = Ids.SendUnsent;
            MainStackLayout.Children.Insert(1, sendButton);
        }

        new public class Ids
        {
            public const string SendUnsent = nameof(SendUnsent);
        }
    }
}
