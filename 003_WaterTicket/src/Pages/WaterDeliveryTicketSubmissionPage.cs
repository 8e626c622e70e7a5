/*
 * Extends the multiple-document submission page with a row holding a view-ticket button and a
 * print image button near the bottom. Taps are only forwarded to ViewTicketClicked and
 * PrintTicketClicked; the page does no viewing or printing itself.
 */
using System;
using System.Threading.Tasks;
using SelveVia.Forms.Views;
using SelveVia.Managers;
using SelveVia.Pages;
using Xamarin.Forms;
using ImageButton = SelveVia.Forms.Views.ImageButton;

namespace WaterTicket.Pages
{
    public class WaterDeliveryTicketSubmissionPage : MultipleDocumentSubmissionPage
    {
        public event Func<Task> ViewTicketClicked;
        public event Func<Task> PrintTicketClicked;

        public WaterDeliveryTicketSubmissionPage()
        {
            Title = Strings.Get("T_WaterDeliveryTicket_WaterDeliveryTicketSubmission");

            var viewAndPrintUi = CreateViewAndPrintUi();
            AddToBottom(viewAndPrintUi);
            // Both insertions land before BottomStackLayout's last child. Example: [A, Last]
            // becomes [A, grid, Last], then [A, grid, gap, Last].
            AddBottomGap(4);
        }

        BoxView AddBottomGap(double size)
        {
            var gap = new BoxView { HeightRequest = size, Color = Color.Transparent };
            AddToBottom(gap);
            return gap;
        }

        void AddToBottom(View view)
        {
            // Inserting before the last child keeps that child last. Math.Max holds the index at 0
            // for an empty layout, where the view is simply added.
            var index = Math.Max(0, BottomStackLayout.Children.Count - 1);
            BottomStackLayout.Children.Insert(index, view);
        }

        View CreateViewAndPrintUi()
        {
            // The star column stretches the view button; the auto column sizes itself to the print
            // icon.
            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                },
                RowSpacing = 0,
            };

            var ticketButton = new StyledButton
            {
                Text = Strings.Get("T_ViewTicket_WaterDeliveryTicketSubmission"),
                AutomationId = Ids.ViewTicketButton,
            };
            // Returns the event's task. The event is invoked without a null check, so each button
            // needs a subscriber before it is tapped.
            ticketButton.ClickedAsync += () => ViewTicketClicked();
            grid.Children.Add(ticketButton, 0, 0);

            // The icon is loaded once, when the page is built, from global content through the
            // container's ContentManager.
            var printButton = new ImageButton {
                ImageSource = SelveVia.Container.Get<SelveVia.Content.ContentManager>().LoadGlobal("print.png"),
                AutomationId = Ids.PrintButton,
            };
            printButton.ClickedAsync += () => PrintTicketClicked();
            grid.Children.Add(printButton, 1, 0);

            return grid;
        }

        new public class Ids
        {
            public const string ViewTicketButton = nameof(ViewTicketButton);
            public const string PrintButton = nameof(PrintButton);
        }
    }
}
