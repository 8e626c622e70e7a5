using System;
using System.Threading.Tasks;
using SelveVia.Forms.Views;
using SelveVia.Managers;
using SelveVia.Pages;
using SelveVia.ViewModels;
using SelveVia.ViewModels.DocumentSubmission;
using Xamarin.Forms;
using ImageButton = SelveVia.Forms.Views.ImageButton;

namespace WaterTicket.Pages
{
    /// <summary>
    /// The sending screen after a water ticket is saved: the documents' send status, view and
    /// print controls, and, once sending is over, adding a delivery ticket or a delivery comment.
    /// Binds to a WaterTicketSubmissionPageViewModel.
    /// </summary>
    public class WaterTicketSubmissionPage : MultipleDocumentSubmissionPage
    {
        public event Func<Task> ViewTicketClicked;
        public event Func<Task> PrintTicketClicked;
        public event Func<Task> AddDeliveryTicketClicked;
        public event Func<Task> AddDeliveryCommentClicked;

        public WaterTicketSubmissionPage()
        {
            Title = Strings.Get("T_WaterTicket_Submission");

            AddToBottom(CreateViewAndPrintUi());
            AddToBottom(CreateAddButton(Ids.AddDeliveryTicketButton, nameof(WaterTicketSubmissionPageViewModel.AddDeliveryTicketButtonText), () => AddDeliveryTicketClicked()));
            AddToBottom(CreateAddButton(Ids.AddDeliveryCommentButton, nameof(WaterTicketSubmissionPageViewModel.AddDeliveryCommentButtonText), () => AddDeliveryCommentClicked()));
            AddToBottom(new BoxView { HeightRequest = 4, Color = Color.Transparent });
        }

        /// <summary>
        /// Keeps the base page's OK button last.
        /// </summary>
        void AddToBottom(View view)
        {
            var index = Math.Max(0, BottomStackLayout.Children.Count - 1);
            BottomStackLayout.Children.Insert(index, view);
        }

        View CreateViewAndPrintUi()
        {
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
                Text = Strings.Get("T_ViewTicket_ViewTickets"),
                AutomationId = Ids.ViewTicketButton,
            };
            ticketButton.ClickedAsync += () => ViewTicketClicked();
            grid.Children.Add(ticketButton, 0, 0);

            var printButton = new ImageButton
            {
                ImageSource = SelveVia.Container.Get<SelveVia.Content.ContentManager>().LoadGlobal("print.png"),
                AutomationId = Ids.PrintButton,
            };
            printButton.ClickedAsync += () => PrintTicketClicked();
            grid.Children.Add(printButton, 1, 0);

            return grid;
        }

        /// <summary>
        /// Shown once sending is over, since what is added refers to the sent ticket.
        /// </summary>
        StyledButton CreateAddButton(string automationId, string textBinding, Func<Task> clicked)
        {
            var button = new StyledButton { AutomationId = automationId };
            button.SetBinding(Button.TextProperty, textBinding);
            button.SetBinding(IsVisibleProperty, nameof(MultipleDocumentSubmissionViewModel.IsOkButtonVisible));
            button.ClickedAsync += clicked;
            return button;
        }

        new public class Ids
        {
            public const string ViewTicketButton = nameof(ViewTicketButton);
            public const string PrintButton = nameof(PrintButton);
            public const string AddDeliveryTicketButton = nameof(AddDeliveryTicketButton);
            public const string AddDeliveryCommentButton = nameof(AddDeliveryCommentButton);
        }
    }
}
