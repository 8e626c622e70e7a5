/*
 * Lets the user pick who did the opening gauge and records the choice in a new
 * OpeningGaugerFlowViewModel. StartFlow must run first, because it stores the completion callback
 * and creates the view model that the handlers write to. It then pushes a list of users from the
 * user's own company or the purchasing company, with the current user first and a manual-entry row
 * last. Picking a user records an id, or no id, and runs the callback. Picking the manual row
 * opens a name page, and the callback then runs after that page validates the name.
 */
using SelveVia.Forms.Cells;
using IxleRia.Forms;
using SelveVia.Interfaces;
using SelveVia.Models;
using SelveVia.Pages;
using SelveVia.Popups;
using SelveVia.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IxleRia.ViewModels;
using IxleRia.Pages;
using SelveVia;
using SelveVia.Flows;
using SelveVia.Managers;

namespace IxleRia.Flows
{
    public class SelectOpeningGaugerFlow : FlowBase
    {
		/// <summary>
		/// Users from this company are listed alongside those of the signed-in user's company.
		/// </summary>
		private int purchasingCompanyToFilterOn;
        private Action AfterFlowFinished;

		public string TopTitleText { get; set; }
        public OpeningGaugerFlowViewModel FlowViewModel { get; private set; }

		public SelectOpeningGaugerFlow(int purchasingCompanyToFilterOn) : base(true)
		{
			this.purchasingCompanyToFilterOn = purchasingCompanyToFilterOn;
		}

        public async Task StartFlow(Action afterFlowFinished)
        {
            AfterFlowFinished = afterFlowFinished;
            FlowViewModel = new OpeningGaugerFlowViewModel();

            await DoOnce(GoToSelectOpeningGaugerPage, "StartFlow");
        }

        private async Task GoToSelectOpeningGaugerPage()
        {
            ListViewPage<BasicTextCell, ToStringToDescriptionViewModel> page = new ListViewPage<BasicTextCell, ToStringToDescriptionViewModel>(false);
            page.Title = TopTitleText;

			page.ViewModel.SubtitleText = Strings.Get("T_SelectOpening_GaugerPage");
            page.ViewModel.MessageShownIfNoItems = Strings.Get("T_NoGaugers_GaugerPage");

			int currentUserCompanyId = Container.Get<ILoginManager>().User.CompanyId;
            List<ToStringToDescriptionViewModel> gaugers = Container.Get<IFinder>().GetAllUsers()
                .Where(g => g.CompanyId == currentUserCompanyId || g.CompanyId == purchasingCompanyToFilterOn)
                .Select(g => new ToStringToDescriptionViewModel(g)).ToList();

			var currentUser = Container.Get<ILoginManager>().User;
			// Put at index 0 so the signed-in user is always the first row.
			gaugers.Insert(0, new ToStringToDescriptionViewModel(currentUser));

            foreach (ToStringToDescriptionViewModel d in gaugers)
            {
                page.ViewModel.Add(d);
            }

			// Backed by a string rather than a user, so selecting it reaches the final else branch
			// of the handler.
			page.ViewModel.Add(new ToStringToDescriptionViewModel(Strings.Get("T_TapToManuallyEnter_GaugerPage")));

			page.ItemSelected += HandleOpeningGaugerSelected;

            await PushPageAsync(page, true);
        }

        private void HandleOpeningGaugerSelected(object sender, EventArgs args)
        {
            ToStringToDescriptionViewModel selected = (sender as ListViewPage<BasicTextCell, ToStringToDescriptionViewModel>).ViewModel.SelectedItem;

            if (selected.BackingData is UserDownload)
            {
                UserDownload gauger = selected.BackingData as UserDownload;

                FlowViewModel.ManuallyEnteredOpeningGauger = false;
                FlowViewModel.ManualOpeningGaugerName = null;
				FlowViewModel.OpeningGaugerId = gauger.UserId;

                AfterFlowFinished();
            } else if (selected.BackingData is UserBase)
			{
				FlowViewModel.ManuallyEnteredOpeningGauger = false;
				FlowViewModel.ManualOpeningGaugerName = null;
                // Selected themself. Don't error.
                FlowViewModel.OpeningGaugerId = null;
				AfterFlowFinished();
			}
            else
            {
                FlowViewModel.ManuallyEnteredOpeningGauger = true;
                // The id is cleared so that only the typed name identifies the gauger. The
                // callback is not run here.
                FlowViewModel.OpeningGaugerId = null;
				DoOnce(GoToManuallyEnterGaugerName, "HandleOpeningGaugerSelected");
            }
        }

        private async Task GoToManuallyEnterGaugerName()
        {
            // The manual page's view model calls this after validation, so the flow ends only once
            // a name has been accepted.
            FlowViewModel.AfterManualOpeningGaugerValidation = AfterFlowFinished;

            FlowViewModel.SubtitleText = Strings.Get("T_ManualOpening_GaugerPage");

            ManualOpeningGaugerPage page = new ManualOpeningGaugerPage();
            page.Title = TopTitleText;
            page.BindingContext = FlowViewModel;

            await PushPageAsync(page, true);
        }
	}
}
