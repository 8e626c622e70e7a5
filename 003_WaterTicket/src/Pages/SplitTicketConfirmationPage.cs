/*
 * Asks a question about splitting a ticket above a list of water ticket cells and reports the
 * answer through YesClicked or NoClicked. Each time the page's binding context changes, the list
 * is rebound to the view model's WaterTicketViewModels.
 */
using System;
using System.Threading.Tasks;
using SelveVia.Forms.Cells;
using SelveVia.Forms.Views;
using SelveVia.Managers;
using SelveVia.Pages;
using WaterTicket.Cells;
using WaterTicket.ViewModels;
using Xamarin.Forms;

namespace WaterTicket.Pages
{
    public class SplitTicketConfirmationPage : FlowPageBase
    {
        ListSelectionCustomView<WaterTicketCell> listView;

        public event Func<Task> YesClicked;
        public event Func<Task> NoClicked;

        SplitTicketConfirmationViewModel ViewModel
        {
            get { return BindingContext as SplitTicketConfirmationViewModel; }
        }

        public SplitTicketConfirmationPage() : base(true, false, true)
        {
            CreateLayout();

            // Subscribed after CreateLayout, so listView already exists when the handler runs.
            BindingContextChanged += HandleBindingContextChanged;
        }

        void CreateLayout()
        {
            var label = new StyledLabel {
                Text = Strings.Get("T_Question_SplitTicketConfirmationPage"),
            };
            MainStackLayout.Children.Add(label);

            listView = new ListSelectionCustomView<WaterTicketCell>();

            MainStackLayout.Children.Add(listView);

            // The third action is null. The yes and no actions invoke their events without a null
            // check, so each needs a subscriber.
            AddAcceptRejectCancelButtons(
                    async () => await YesClicked(),
                    async () => await NoClicked(),
                    null,
                    Strings.Get("T_Yes"),
                    Strings.Get("T_No"),
                    Strings.Get("T_Cancel"));
        }

        void HandleBindingContextChanged(object sender, EventArgs e)
        {
            if (ViewModel != null)
            {
                // A context of another type leaves ViewModel null, and the list keeps its previous
                // binding context.
                listView.BindingContext = ViewModel.WaterTicketViewModels;
            }
        }
    }
}
