/*
 * Prints a water ticket and its family of related tickets. It pushes a water-specific print
 * settings page and adds per-category document pickers when the family holds more than one
 * document. On print it turns the picks back into ticket lists. The family is the root ticket
 * followed by its children, plus the root's delivery tickets, and the selected indices point into
 * those lists. Printing builds either one table or a list of receipt items, depending on the
 * layout setting, then reports the result and pops the page.
 */
using SelveVia;
using SelveVia.Flows;
using SelveVia.Pages;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.Printing;
using SelveVia.Popups;
using SelveVia.ViewModels;
using SelveVia.DataAccess;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WaterTicket.Pages;
using WaterTicket.Printing;
using WaterTicket.ViewModels;
using SelveVia.ErrorHandling;

namespace WaterTicket.Flows
{
    class PrintWaterTicketFlow : PrintingFlowBase
    {
        /// <summary>
        /// The ticket the flow was started for, and the only ticket shown on the preview screen.
        /// </summary>
        private WaterTicketModel waterTicket;
        /// <summary>
        /// May be null, in which case waterTicket is treated as the family root; every family
        /// lookup uses waterTicketParent ?? waterTicket.
        /// </summary>
        private WaterTicketModel waterTicketParent;

        public PrintWaterTicketFlow(WaterTicketModel waterTicket, WaterTicketModel parentWaterTicket)
        {
            this.waterTicket = waterTicket;
            this.waterTicketParent = parentWaterTicket;
        }

        public async Task StartFlow()
        {
            await DecideOnPrintSettingsScreen();
        }

        /// <summary>
        /// Always routes to the water settings page and view model pair.
        /// </summary>
        private async Task DecideOnPrintSettingsScreen()
        {
            await GoToPrintSettingsScreen<PrintSettingsPageWater, PrintSettingsViewModelWater>();
        }

        /// <summary>
        /// The document pickers are added before the page is pushed, so they are already in place
        /// when it first appears.
        /// </summary>
        protected override async Task GoToPrintSettingsScreen<ScreenType, ViewModelType>()
        {
            var viewModel = CreatePrintSettingsViewModel<ViewModelType>();
            var printSettings = CreatePrintSettingsScreen<ScreenType, ViewModelType>(viewModel);
            CreateDocumentSelectionUi(printSettings as PrintSettingsPageWater);

            await PushPageAsync(printSettings, true);
        }

        /// <summary>
        /// The order is fixed: the root at index 0, then its children in Children order. Selection
        /// indices are read against this order, so for a root with children A and B the list is
        /// [root, A, B] and index 2 means B.
        /// </summary>
        private List<WaterTicketModel> GetAllWaterTicketsInFamily()
        {
            var parent = waterTicketParent ?? waterTicket;

            var toReturn = new List<WaterTicketModel> { parent };
            toReturn.AddRange(parent.Children);

            return toReturn;
        }

        /// <summary>
        /// Delivery tickets are read only from the root, never from the children.
        /// </summary>
        private List<WaterDeliveryTicket> GetAllDeliveryTicketsInFamily()
        {
            var parent = waterTicketParent ?? waterTicket;
            return parent.DeliveryTickets;
        }

        /// <summary>
        /// Adds pickers only when the family has more than one document. For example, a root with
        /// no children and one delivery ticket gives 1 + 1 = 2, so the info label and both pickers
        /// (each with count 1) are added. The water count is never below 1 because the root is
        /// always in the list. The category labels must match the keys read back in
        /// GetDocumentsToPrint.
        /// </summary>
        private void CreateDocumentSelectionUi(PrintSettingsPageWater printSettingsPageWater)
        {
            var numWaterTickets = GetAllWaterTicketsInFamily().Count;
            var numDeliveryTickets = GetAllDeliveryTicketsInFamily().Count;

            var totalDocs = numWaterTickets + numDeliveryTickets;

            if (totalDocs > 1)
            {
                var hasWaterTickets = numWaterTickets > 0;
                var hasDeliveryTickets = numDeliveryTickets > 0;

                printSettingsPageWater.AddDocumentSelectionInfoLabel();

                if (hasWaterTickets)
                    printSettingsPageWater.AddDocumentSelectionUi("Water Tickets", numWaterTickets);

                if (hasDeliveryTickets)
                    printSettingsPageWater.AddDocumentSelectionUi("Delivery Tickets", numDeliveryTickets);
            }
        }

		protected override void CreateNewUserSpecificSettings()
		{
			Container.Get<LocalDataTrucker>().CreateNewUserSpecificSettings();
		}
		
		/// <summary>
		/// Previews only the flow's own ticket against the family root, with no delivery tickets,
		/// whatever was selected on the settings page.
		/// </summary>
		protected override async void GoToPreviewScreen(PrintSettingsViewModel viewModel)
        {
            var items = WaterTicketReceiptPrintBuilder.GetWaterTicketPrintItems(waterTicketParent ?? waterTicket, new List<WaterTicketModel> { waterTicket }, new List<WaterDeliveryTicket>());

            var page = new WaterTicketPrintPreviewPage(items);
            page.Title = "[DEBUG]Print Preview";
            await PushPageAsync(page, true);
        }

        protected override async Task PerformPrint(PrintSettingsViewModel viewModel)
		{
			var popup = Container.Get<IPopup>();

			// Settings are saved only when the printer selection UI was shown and a user API key
			// is present; the key is also what the save is stored under.
			if (viewModel.ShowPrinterSelectionUi && !string.IsNullOrEmpty(Container.Get<IPinLoginManager>().UserApiKey))
			{
				ApplyViewModelToSettings(viewModel, Container.Get<UserSpecificSettingsModelBase>());
				await Container.Get<LocalDataTrucker>().SaveUserSpecificSettings(Container.Get<IPinLoginManager>().UserApiKey);
			}

			var spinner = await popup.ShowSpinner(Strings.Get("T_Printing_Printing"));

            GetDocumentsToPrint(viewModel, out var waterTicketsToPrint, out var deliveryTicketsToPrint);

            await Print(viewModel, waterTicketParent ?? waterTicket, waterTicketsToPrint, deliveryTicketsToPrint);

            await popup.HideSpinner(spinner);
		}

		/// <summary>
		/// Builds the lists from index selections that the view model keeps per category key.
		/// </summary>
		private void GetDocumentsToPrint(PrintSettingsViewModel viewModel, out List<WaterTicketModel> waterTicketsToPrint, out List<WaterDeliveryTicket> waterDeliveryTicketsToPrint)
		{
			waterTicketsToPrint = new List<WaterTicketModel>();
			waterDeliveryTicketsToPrint = new List<WaterDeliveryTicket>();

			var parent = waterTicketParent ?? waterTicket;
			var numWaterTickets = parent.Children.Count;
			var numDeliveryTickets = parent.DeliveryTickets.Count;

			var allWaterTickets = GetAllWaterTicketsInFamily();
			var allDeliveryTickets = GetAllDeliveryTicketsInFamily();

            // A one-document family gets no pickers, so its single ticket is chosen here. In any
            // other family, a category with no entry in CategorizedDocumentsToPrint stays empty.
            if (allWaterTickets.Count == 1 && allDeliveryTickets.Count == 0)
                waterTicketsToPrint.Add(allWaterTickets[0]);

            if (viewModel.CategorizedDocumentsToPrint.ContainsKey("Water Tickets"))
            {
                var selectedWaterTicketIndices = viewModel.CategorizedDocumentsToPrint["Water Tickets"];
                // A selection replaces the default list rather than adding to it.
                waterTicketsToPrint = selectedWaterTicketIndices.Select(index => allWaterTickets[index]).ToList();
            }

            if (viewModel.CategorizedDocumentsToPrint.ContainsKey("Delivery Tickets"))
            {
                var selectedDeliveryTicketIndices = viewModel.CategorizedDocumentsToPrint["Delivery Tickets"];
                waterDeliveryTicketsToPrint = selectedDeliveryTicketIndices.Select(index => allDeliveryTickets[index]).ToList();
            }
		}

		/// <summary>
		/// Passes the family root separately from the selected lists so that delivery tickets can
		/// be laid out against it.
		/// </summary>
		private async Task Print(PrintSettingsViewModel viewModel, WaterTicketModel mainWaterTicket, List<WaterTicketModel> waterTickets, List<WaterDeliveryTicket> deliveryTickets)
		{
			if (viewModel.EffectivePrintUsingTicketLayout)
			{
                var parameters = new WaterTicketTablePrintBuilder.GetTableParameters
                {
                    IncludeAdditionalCommentsBlock = true,
                    IncludeCopyInfoAtTop = true
                };

				// One table collects every ticket, water tickets first and then delivery tickets,
				// with a gap after each one, and is sent to the printer in a single call.
				var table = new Table();

                foreach (var waterTicket in waterTickets)
                {
                    WaterTicketTablePrintBuilder.AddWaterTicketToTable(parameters, waterTicket, null, table);
                    table.AddGap(false);
                }

                foreach (var deliveryTicket in deliveryTickets)
                {
                    // Delivery tickets are given the main ticket passed in, which is the family
                    // parent.
                    WaterTicketTablePrintBuilder.AddDeliveryTicket(parameters, deliveryTicket, mainWaterTicket, table);
                    table.AddGap(false);
                }

				var response = await Container.Get<IPrinter>().PrintTable(table, viewModel);

				HandlePrintComplete(response);
			}
			else
			{
                // In receipt mode the builder gets the root and both lists in one call and returns
                // the items to print.
                var items = WaterTicketReceiptPrintBuilder.GetWaterTicketPrintItems(mainWaterTicket, waterTickets, deliveryTickets);

				var response = await Container.Get<IPrinter>().PrintListItems(items, viewModel);

				HandlePrintComplete(response);
			}
		}

		/// <summary>
		/// Clears spinners and toasts, then shows either the success text or the response message.
		/// A NoConnection failure gets no message here. The page is popped whatever the outcome.
		/// </summary>
		private async void HandlePrintComplete(GeneralResponse response)
		{
			var popup = Container.Get<IPopup>();
			popup.HideSpinnersAndToast();

			if (response.Succeeded)
				popup.ShowMessage(Strings.Get("T_PrintSucceeded_Printing"));
			else if (response.Identifier != GeneralResponse.ErrorType.NoConnection)
				popup.ShowMessage(response.Message);

			await PopAsync();
		}
	}
}
