using System;
using System.Threading.Tasks;
using SelveVia.Forms.Views;
using SelveVia.Managers;
using SelveVia.ViewModels;
using SelveVia.ViewModels.DocumentSubmission;
using Xamarin.Forms;

namespace WaterTicket.Pages
{
    /// <summary>
    /// The sending screen after a water ticket is saved: the delivery ticket's sending screen (the
    /// documents' send status, view and print controls) and, once sending is over, adding a
    /// delivery ticket or a delivery comment. Binds to a WaterTicketSubmissionPageViewModel.
    /// </summary>
    public class WaterTicketSubmissionPage : WaterDeliveryTicketSubmissionPage
    {
        public event Func<Task> AddDeliveryTicketClicked;
        public event Func<Task> AddDeliveryCommentClicked;

        public WaterTicketSubmissionPage()
        {
            Title = Strings.Get("T_WaterTicket_Submission");

            AddToBottom(CreateAddButton(Ids.AddDeliveryTicketButton, nameof(WaterTicketSubmissionPageViewModel.AddDeliveryTicketButtonText), () => AddDeliveryTicketClicked()));
            AddToBottom(CreateAddButton(Ids.AddDeliveryCommentButton, nameof(WaterTicketSubmissionPageViewModel.AddDeliveryCommentButtonText), () => AddDeliveryCommentClicked()));
        }

        /// <summary>
        /// Keeps the base page's OK button last.
        /// </summary>
        void AddToBottom(View view)
        {
            BottomStackLayout.Children.Insert(Math.Max(0, BottomStackLayout.Children.Count - 1), view);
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

        new public class Ids : WaterDeliveryTicketSubmissionPage.Ids
        {
            public const string AddDeliveryTicketButton = nameof(AddDeliveryTicketButton);
            public const string AddDeliveryCommentButton = nameof(AddDeliveryCommentButton);
        }
    }
}
