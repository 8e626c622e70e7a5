/*
 * Shows the saved water tickets in a list and, when one is picked, opens a popup of actions for
 * it: view details, print, and, when eligible, add freight charges or create a delivery ticket.
 * The picked ticket is kept only as a TicketReference in a field, and each helper resolves it
 * again against the local user-created data when it runs. A child ticket is always handled
 * together with its top-level parent, which supplies the split tables, delivery tickets and print
 * context. Every option helper reads that field, so a ticket must be selected before any of them
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelveVia;
using SelveVia.DataAccess;
using SelveVia.Flows;
using SelveVia.Interfaces;
using SelveVia.Models;
using SelveVia.Models.Enums;
using SelveVia.MetricReporting;
using WaterTicket.Pages;
using WaterTicket.DataAccess;
using WaterTicket.ViewModels;
using SelveVia.ViewModels;
using Xamarin.Forms;
using WaterTicket.Remote;
using WaterTicket.Printing;
using IxleRia.Printing;
using SelveVia.Managers;

namespace WaterTicket.Flows
{
    /// <summary>
    /// The flow for viewing a saved ticket
    /// </summary>
    public class ViewTicketsFlowWater : FlowBase
    {
        public ViewTicketsFlowWater() : base(true)
        {
        }

        /// <summary>
        /// Creates a state object with all of the relevant data
        /// </summary>
        public object GetStateInformation()
        {
            // Holds only the selected reference, which is null until a ticket has been picked in
            // the list.
            return new TicketAddonsFlowStateInformation()
            {
                CurrentTicket = selectedTicket
            };
        }

        /// <summary>
        /// Restores the state based on the input information
        /// </summary>
        public void RebuildFromStateInformation(object stateInformation, List<Page> navStack)
        {
            // No state gets retained
        }

        public async Task StartFlow()
        {
            TrackMethod();

            // The flow starts at the list; every later step hangs off the list's selection
            // handler.
            await GoToTicketListPage();
        }

        private async Task GoToTicketListPage()
        {
            TicketListPageViewModel vm = new TicketListPageViewModel();
            vm.RefreshViewModels();

            TicketListPage ticketListPage = new TicketListPage
            {
                BindingContext = vm,
                Title = Strings.Get("T_SelectTicketTitle_ViewTickets")
            };

            // The event arguments are ignored and the selection is read from the page's view model
            // instead; every selection opens the options popup again.
            ticketListPage.ItemSelected += async (not, used) =>
            {
                await HandleSelectedTicket(ticketListPage);
            };

            await PushPageAsync(ticketListPage, true);
        }

        private async Task HandleSelectedTicket(TicketListPage ticketListPage)
        {
            var selectedTicketVM = ticketListPage.ViewModel.SelectedItem;
            // The reference is stored in a field because the popup callbacks run later and read it
            // from there rather than capturing it.
            selectedTicket = selectedTicketVM.TicketReference;


            var mob = new SelveVia.Popups.MultiOptionBox();
            mob.Title = TitleText;

            // View and print are always offered; the freight and delivery options below are added
            // only when their checks pass.
            mob.AddOption(Strings.Get("T_ViewTicket_ViewTickets"), GoToTicketDetailsPage);
            mob.AddOption(Strings.Get("T_PrintTicket_ViewTickets"), async () =>
            {

                // Ticket and parent are resolved when the option is tapped, not when the popup is
                // built.
                WaterTicketModel ticket = GetTicketFromReference(selectedTicket);
                WaterTicketModel parentTicket = GetParentTicketOf(ticket);

                await HandlePrintClicked(ticket, parentTicket);
            });


            // Cancelling clears the list selection; the handler does no async work, so it returns
            // an already completed task.
            mob.CancelClicked += () =>
            {
                ticketListPage.Deselect();
                return Task.CompletedTask;
            };


            // If the ticket cannot be found, this shows an error message and returns false, so the
            // freight option is left out.
            if (DetermineFreightChargesEligibility())
            {
                mob.AddOption(GetDisplayNameForAddFrtCharges(), GoToAddFreightCharges);
            }


            if (CanCreateDeliveryTicket())
            {
                mob.AddOption(GetDisplayForDeliveryTickets(), GoToDeliveryTicketFlow);
            }


            // The popup is shown only after all of its options have been added.
            await Container.Get<IPopup>().PushAndReplaceExistingOfType(mob);

        }

        /// <summary>
        /// Picks the "more" label when the ticket already has freight charges and the "first" label
        /// otherwise; it returns null and shows an error when the ticket is missing.
        /// </summary>
        private string GetDisplayNameForAddFrtCharges()
        {
            string displayName = null;

            var ticket = GetTicketFromReference(selectedTicket);

            if (ticket != null)
            {
                if (ticket.AdditionalFreightCharges.Any())
                {
                    displayName = Strings.Get("T_MoreAddFrtCharges_ViewTickets");
                }
                else
                {
                    displayName = Strings.Get("T_FirstAddFrtCharges_ViewTickets");
                }
            }
            else
            {
                Container.Get<IPopup>().ShowMessage(Strings.Get("T_ErrorFindingTicket_ViewTickets"));
            }

            return displayName;
        }

        private string GetDisplayForDeliveryTickets()
        {
            var waterTicket = GetTicketFromReference(selectedTicket);

            // For a child ticket the parent's delivery tickets decide the label; for a top-level
            // ticket the parent lookup yields null and its own list is checked. A child whose
            // parent has two delivery tickets gets the "more" label even if the child has none.
            if (GetParentTicketOf(waterTicket)?.DeliveryTickets.Any() ?? waterTicket.DeliveryTickets.Any())
            {
                return Strings.Get("T_MoreAddDeliveryTicket_ViewTickets");
            }
            else
            {
                return Strings.Get("T_FirstAddDeliveryTicket_ViewTickets");
            }
        }

        private async Task GoToTicketDetailsPage()
        {
            CreateViewModel(out WaterTicketDetailsPageViewModel viewModel, out WaterTicketModel effectiveParent);

            var detailsPage = new WaterTicketDetailsPage(new List<string>())
            {
                BindingContext = viewModel
            };

            detailsPage.PrintClicked += async () =>
            {
                // Table index 0 is the effective parent; index n maps to Children[n - 1]. For
                // example, index 2 prints the second child, with the parent passed as its context.
                if (viewModel.CurrentTableIndex == 0)
                {
                    await HandlePrintClicked(effectiveParent, effectiveParent);
                }
                else
                {
                    await HandlePrintClicked(effectiveParent.Children[viewModel.CurrentTableIndex - 1], effectiveParent);
                }
            };

            detailsPage.Title = Strings.Get("T_TicketDetailsTitle_ViewTickets");

            await PushPageAsync(detailsPage, true);
        }

        /// <summary>
        /// Builds one table for the parent followed by one for each child in order, and each table
        /// gets the parent's delivery tickets appended. A parent with three children gives four
        /// tables; picking its second child sets CurrentTableIndex to 2.
        /// </summary>
        private void CreateViewModel(out WaterTicketDetailsPageViewModel viewModel, out WaterTicketModel effectiveParent)
        {
            viewModel = new WaterTicketDetailsPageViewModel();

            WaterTicketModel relevantWaterTicket = GetTicketFromReference(selectedTicket);

            var parentTicket = GetParentTicketOf(relevantWaterTicket);

            // The effective parent is the real parent when the selected ticket is a child,
            // otherwise the selected ticket itself.
            effectiveParent = parentTicket ?? relevantWaterTicket;

            // The sent flag, images and delivery-ticket images come from the selected ticket, not
            // from the effective parent.
            viewModel.IsSent = relevantWaterTicket.IsSent;

            viewModel.TablesInSplit.Add(GetTableForTicket(effectiveParent, effectiveParent.DeliveryTickets));

            foreach (WaterTicketModel child in effectiveParent.Children)
            {
                viewModel.TablesInSplit.Add(GetTableForTicket(child, effectiveParent.DeliveryTickets));
            }

            if (effectiveParent == relevantWaterTicket)
            {
                viewModel.CurrentTableIndex = 0;
            }
            else
            {
                // Adds 1 because slot 0 holds the parent's table.
                viewModel.CurrentTableIndex = effectiveParent.Children.IndexOf(relevantWaterTicket) + 1;
            }

            viewModel.CanPrint = true;
            viewModel.CanViewLoadingTicketImages = true;

            foreach (var image in relevantWaterTicket.AssociatedImages)
            {
                viewModel.TicketImages.Add(image);
            }

            // This check and the list added below use the selected ticket's own delivery tickets,
            // while the tables above use the parent's.
            if (relevantWaterTicket.DeliveryTickets.Any(item => item.AssociatedImages.Count > 0))
            {
                // Flipping this flag adds the UI and enables the flipping on of the container
                viewModel.ShowDeliveryTicketImageUi = true;

                // Add the delivery tickets to the UI, so that the first one can default as selected versus the container
                viewModel.DeliveryTickets.AddRange(relevantWaterTicket.DeliveryTickets);
            }
        }


        /// <summary>
        /// Builds a display table without the comments block or copy info, with delivery tickets
        /// shown inline and each one preceded by a gap.
        /// </summary>
        private SelveVia.Printing.Table GetTableForTicket(WaterTicketModel waterTicket, List<WaterDeliveryTicket> deliveryTickets)
        {
            WaterTicketTablePrintBuilder.GetTableParameters parameters = new WaterTicketTablePrintBuilder.GetTableParameters()
            {
                IncludeAdditionalCommentsBlock = false,
                IncludeCopyInfoAtTop = false,
                VoidedTicket = null,
                DeliveryTicketDisplayMode = IxleRia.Printing.DisplayMode.Inline
            };

            var table = WaterTicketTablePrintBuilder.GetWaterTicketTable(parameters, waterTicket, null);

            foreach (var deliveryTicket in deliveryTickets)
            {
                table.AddGap(false);
                WaterTicketTablePrintBuilder.AddDeliveryTicket(parameters, deliveryTicket, waterTicket, table);
            }

            return table;
        }


        /// <summary>
        /// For a top-level ticket the same model is passed as both the ticket and its parent.
        /// </summary>
        private async Task HandlePrintClicked(WaterTicketModel waterTicket, WaterTicketModel parentWaterTicket)
        {
            var flow = new PrintWaterTicketFlow(waterTicket, parentWaterTicket);
            await flow.StartFlow();
        }

        private async Task GoToAddFreightCharges()
        {
            // The freight and delivery-ticket flows receive the stored reference, not a resolved
            // model.
            var flow = new AdditionalFreightChargesFlowWater(selectedTicket);
            await flow.StartFlow();
        }


        private bool DetermineFreightChargesEligibility()
        {
            bool result = false;

            var ticket = GetTicketFromReference(selectedTicket);

            if (ticket != null)
            {
                // Eligibility for freight charges is decided by TicketSenderWater.
                result = Container.Get<TicketSenderWater>().DetermineEligibilityForAddFrtChargesAddons(ticket);
            }
            else
            {
                Container.Get<IPopup>().ShowMessage(Strings.Get("T_ErrorFindingTicket_ViewTickets"));
            }

            return result;
        }

        private async Task GoToDeliveryTicketFlow()
        {
            WaterDeliveryTicketFlow flow = new WaterDeliveryTicketFlow(selectedTicket);
            await flow.StartFlow();
        }

        private bool CanCreateDeliveryTicket()
        {
            var waterTicket = GetTicketFromReference(selectedTicket);

            // Allowed only for tickets that are not rejected and were saved less than 72 hours
            // ago, with the saved ticks read as UTC. Saved 71 hours ago gives true; saved 73 hours
            // ago gives false.
            return !waterTicket.IsRejected && DateTime.UtcNow - (new DateTime(waterTicket.TicketSaveTimeUtcTicks, DateTimeKind.Utc)) < TimeSpan.FromHours(72);
        }


        /// <summary>
        /// Collects the keys whose eligibility function is set and returns true; entries without a
        /// function are never listed, and the order follows the dictionary's enumeration.
        /// </summary>
        private string[] GetDisplayActionSheetButtons()
        {
            List<string> displayActionSheetButtons = new List<string>();

            foreach (var option in displayActionSheetItems)
            {
                var determineEligibiltyFunction = option.Value.DetermineEligiblityForDisplay;

                if (determineEligibiltyFunction != null && determineEligibiltyFunction.Invoke())
                {
                    displayActionSheetButtons.Add(option.Key);
                }
            }

            return displayActionSheetButtons.ToArray();
        }

        /// <summary>
        /// The cancel text does nothing. A known key whose action is null also does nothing. An
        /// unknown key is reported to metrics as a handled exception instead of being thrown.
        /// </summary>
        private async Task PerformActionForSelectedButton(string selectedButton)
        {
            if (selectedButton != CancelText)
            {
                if (displayActionSheetItems.ContainsKey(selectedButton))
                {
                    if (displayActionSheetItems[selectedButton].ActionToPerform != null)
                    {
                        await displayActionSheetItems[selectedButton].ActionToPerform();
                    }
                }
                else
                {
                    InvalidOperationException exception = new InvalidOperationException("Could not find option " + selectedButton + " in the options displayActionSheetItems");
                    Container.Get<IMetricReporting>().Report(exception, SelveViaSeverity.Handled);
                }
            }
        }

        private WaterTicketModel GetTicketFromReference(TicketReference reference)
        {
            // Searches every ticket, children included, and returns the first match or null.
            return Container.Get<LocalDataWater>().UserCreatedData.GetAllWaterTicketsRecursively().FirstOrDefault(item => reference.Matches(item));
        }

        private WaterTicketModel GetParentTicketOf(WaterTicketModel ticket)
        {
            // Only top-level tickets are scanned, so a top-level ticket has no parent here and
            // this returns null.
            return Container.Get<LocalDataWater>().UserCreatedData.WaterTickets.FirstOrDefault(item => item.Children.Contains(ticket));
        }

        /// <summary>
        /// These localized strings are resolved once, when the flow is constructed.
        /// </summary>
        string CancelText = Strings.Get("T_Cancel");
        string TitleText = Strings.Get("T_TicketOptions_ViewTickets");

        Dictionary<string, DisplayActionSheetItem> displayActionSheetItems = new Dictionary<string, DisplayActionSheetItem>();
        private TicketReference selectedTicket;
    }
}
