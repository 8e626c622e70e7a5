/*
 * Asks the user, through up to two yes/no prompts and an optional confirmation page, whether a new
 * ticket is a split ticket belonging to a given potential parent. Every path ends through
 * FinishFlow, which returns to the root page and then raises either SelectedSplitTicket with the
 * parent or SelectedNoSplitTicket. Callers must subscribe to these events before calling
 * StartFlow.
 */
using System;
using SelveVia;
using SelveVia.Popups;
using SelveVia.Pages;
using SelveVia.Flows;
using SelveVia.ViewModels;
using System.Threading.Tasks;
using Xamarin.Forms;
using SelveVia.Interfaces;
using SelveVia.Printing;
using SelveVia.Managers;
using SelveVia.DataAccess;
using SelveVia.Models;
using WaterTicket.Managers;
using WaterTicket.Pages;
using WaterTicket.ViewModels;

namespace WaterTicket.Flows
{
    public class SplitTicketFlow : FlowBase
    {
        public event Func<Task> SelectedNoSplitTicket;
        public event Func<WaterTicketModel, Task> SelectedSplitTicket;

        /// <summary>
        /// The ticket that is offered as parent and passed to SelectedSplitTicket when the user
        /// confirms.
        /// </summary>
        private WaterTicketModel PotentialParent { get; set; }

        public SplitTicketFlow(WaterTicketModel potentialParent) : base(true)
        {
            this.PotentialParent = potentialParent;
        }

        public async Task StartFlow()
        {
            await AskAboutSplit();
        }

        private async Task AskAboutSplit()
        {
            var message = Strings.Get("T_IsThisSplitTicket_Popup");

            // The first callback goes on to the second prompt; the second callback ends the flow
            // as not a split ticket.
            await Container.Get<IPopup>().ShowYesNoMessage(message, AskIfFirstInSplit, () => FinishFlow(() =>
            {
                SelectedNoSplitTicket?.Invoke();
            }));
        }

        private async Task AskIfFirstInSplit()
        {
            var message = Strings.Get("T_FirstLoadSplitTicket_Popup");

            // The callbacks are in reverse order here: the first callback ends the flow as not
            // split, and the second opens the confirmation page.
            await Container.Get<IPopup>().ShowYesNoMessage(message, () => FinishFlow(() =>
            {
                SelectedNoSplitTicket?.Invoke();
            }), GoToSplitTicketConfirmationPage);
        }

        private async Task GoToSplitTicketConfirmationPage()
        {
            var page = new SplitTicketConfirmationPage();
            page.Title = Strings.Get("T_Title_SplitTicketConfirmationPage");

            var viewModel = new SplitTicketConfirmationViewModel();
            // The view model is filled from the potential parent so that the page can show that
            // ticket for confirmation.
            viewModel.SetFrom(PotentialParent);

            page.BindingContext = viewModel;

            page.YesClicked += () => FinishFlow(() =>
            {
                SelectedSplitTicket?.Invoke(PotentialParent);
            });

            page.NoClicked += () => FinishFlow(() =>
            {
                SelectedNoSplitTicket?.Invoke();
            });

            await Container.Get<INavigation>().PushAsync(page, true);
        }

        /// <summary>
        /// Pops to the root before running the follow-up action, so event subscribers start from
        /// the root page.
        /// </summary>
        private async Task FinishFlow(Action taskAfterFinish)
        {
            await PopToRootAsync();
            taskAfterFinish?.Invoke();
        }
    }
}
