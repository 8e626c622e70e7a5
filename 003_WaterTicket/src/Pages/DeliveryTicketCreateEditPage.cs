/*
 * Edit page for a water delivery ticket that maps table cell keys to events. Tapping a
 * destination, height, colour cut, time, seal, truck volume or comment cell raises the matching
 * event, and a subscriber does the actual editing. Keys listed in cellsToDisable are removed so
 * those rows get no action, and SetTable passes the remaining keys as the clickable set when the
 * view model allows editing. An agree and disagree grid below the table forwards to the
 * destination agreement events.
 */
using System;
using SelveVia.Forms.Cells;
using SelveVia.Forms.Views;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Pages;
using SelveVia.Printing;
using SelveVia.ViewModels;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using SelveVia.Shared;

namespace WaterTicket.Pages
{
	public class DeliveryTicketCreateEditPage : TicketEditDetailsPageBase
    {
        /// <summary>
        /// Null when BindingContext is another type; SetTable treats that as not editable.
        /// </summary>
        WaterTicketDetailsPageViewModel ViewModel => BindingContext as WaterTicketDetailsPageViewModel;

        public event Func<Task> DestinationClicked;
        public event Func<Task> HeightsClicked;
        public event Func<Task> VolumeClicked;
        public event Func<Task> StartTimeClicked;
        public event Func<Task> EndTimeClicked;
        public event Func<Task> SealsClicked;
        public event Func<Task> CommentsClicked;
        public event Func<Task> AgreeWithDestinationClicked;
        public event Func<Task> DisagreeWithDestinationClicked;

        /// <summary>
        /// cellsToDisable must not be null, because FillCellActions iterates it with foreach.
        /// </summary>
        public DeliveryTicketCreateEditPage(List<string> cellsToDisable)
        {
            Title = Strings.Get("T_WaterDeliveryTicketTitle_WaterDeliveryTicket");
            FillCellActions(cellsToDisable);
        }

        protected override void CreateLayout()
        {
            base.CreateLayout();

            // The base helper receives the view-model property name IsAgreeDisagreeVisible as a
            // string, and the grid is given a fixed 80-unit height.
            var agreeDisagreeGrid = CreateAgreeDisagreeGrid(HandleAgreeClicked, HandleDisagreeClicked, "IsAgreeDisagreeVisible");
            agreeDisagreeGrid.HeightRequest = 80;
            MainStackLayout.Children.Add(agreeDisagreeGrid);
        }

        async Task HandleAgreeClicked()
        {
            await AgreeWithDestinationClicked();
        }

        async Task HandleDisagreeClicked()
        {
            await DisagreeWithDestinationClicked();
        }

        void FillCellActions(List<string> cellsToDisable)
        {
            // Several keys share one event: the four destination keys all raise
            // DestinationClicked, the twelve height and colour cut keys raise HeightsClicked, and
            // the nine seal keys raise SealsClicked. The lambdas read each event when tapped, not
            // when built, so subscribers added after construction are still reached.
            cellClickActions = new Dictionary<string, Func<Task>>
            {
                {"DeliveryTicket Destination", () => DestinationClicked()},
                {"DeliveryTicket Facility Operator", () => DestinationClicked()},
                {"DeliveryTicket Destination Well", () => DestinationClicked()},
                {"DeliveryTicket Destination Tank", () => DestinationClicked()},

                {"DeliveryOpenHeightFeet", () => HeightsClicked()},
                {"DeliveryOpenHeightInches", () => HeightsClicked()},
                {"DeliveryOpenHeightFraction", () => HeightsClicked()},

                {"DeliveryCloseHeightFeet", () => HeightsClicked()},
                {"DeliveryCloseHeightInches", () => HeightsClicked()},
                {"DeliveryCloseHeightFraction", () => HeightsClicked()},

				{"DeliveryOpenColorCutFeet", () => HeightsClicked()},
				{"DeliveryOpenColorCutInches", () => HeightsClicked()},
				{"DeliveryOpenColorCutFraction", () => HeightsClicked()},

				{"DeliveryCloseColorCutFeet", () => HeightsClicked()},
				{"DeliveryCloseColorCutInches", () => HeightsClicked()},
				{"DeliveryCloseColorCutFraction", () => HeightsClicked()},

                {"DeliveryTicketStartTime", () => StartTimeClicked()},
                {"DeliveryTicketEndTime", () => EndTimeClicked()},

                {"DestinationSales/LoadOpen", () => SealsClicked()},
                {"DestinationSales/LoadClose", () => SealsClicked()},
                {"DestinationDrain Front or LeftOpen", () => SealsClicked()},
                {"DestinationDrain Front or LeftClose", () => SealsClicked()},
                {"DestinationDrain Back or RightOpen", () => SealsClicked()},
                {"DestinationDrain Back or RightClose", () => SealsClicked()},
                {"DestinationProductionExisting", () => SealsClicked()},
                {"DestinationProductionOpen", () => SealsClicked()},
                {"DestinationProductionClose", () => SealsClicked()},

				{"DeliveryTruckVolume", () => VolumeClicked()},
				{"DeliveryTicket Comment", () => CommentsClicked()}

			};

            // Remove rows never to be editable
            foreach (var key in cellsToDisable)
            {
                // Dictionary.Remove returns false for a key that is not present, so unknown names
                // in cellsToDisable are ignored.
                cellClickActions.Remove(key);
            }

        }

        public override void SetTable(Table table, HashSet<string> cellActions = null)
        {
            // A set supplied by the caller is used as is. Otherwise the keys are derived only when
            // CanEdit is true; for a read-only ticket, null is passed through to the base.
            if ((ViewModel?.CanEdit ?? false) && cellActions == null)
            {
                // Yields null if cellClickActions is null; otherwise it is the set of keys left
                // after the disabled ones were removed.
                cellActions = cellClickActions?.Select(item => item.Key).ToHashSet();
            }

            base.SetTable(table, cellActions);
        }

    }
}
