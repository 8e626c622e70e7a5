/*
 * Lets a user edit an oil ticket by tapping cells of a drawn table: each tappable cell's
 * AutomationId is mapped to a handler that raises one of this page's edit events, and whoever
 * subscribes does the editing. The map is built in the constructor, minus any ids the caller asks
 * to disable. When a table is set, mapped cells get a minimum height, mapped cells the view model
 * reports as invalid get a thick outline, and native Xamarin.Forms controls are placed into two
 * specific cells. A failed validation redraws the outlines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelveVia.Models;
using SelveVia.Printing;
using SelveVia.ViewModels;
using SelveVia.Views;
using System.Threading.Tasks;
using Xamarin.Forms;
using SelveVia.Forms;
using SelveVia.Forms.Views;
using SelveVia.Managers;
using Cell = SelveVia.Printing.Cell;

namespace SelveVia.Pages
{
    public class OilTicketEditDetailsPage : TicketEditDetailsPageBase
    {
        /// <summary>
        /// Null whenever BindingContext is not a NewOilTicketDetailsViewModel; RefreshOutlines then
        /// skips outlining entirely.
        /// </summary>
        public NewOilTicketDetailsViewModel ViewModel => BindingContext as NewOilTicketDetailsViewModel;

        /// <summary>
        /// Each event is raised from a tap on one or more table cells through the map in
        /// FillCellClickActions; several cells can share one event, such as Truck # and Trailer #
        /// both raising the truck and trailer event.
        /// </summary>
        public event Func<Task> ClickEditPurchaser;
        public event Func<Task> ClickEditProducer;
        public event Func<Task> ClickEditWell;
        public event Func<Task> ClickEditTank;
        public event Func<Task> ClickEditPrimaryTruckingCompany;
        public event Func<Task> ClickEditCrudeType;
        public event Func<Task> ClickEditTruckAndTrailerNumber;
        public event Func<Task> ClickEditObservedValues;
        public event Func<Task> ClickEditBswPercentage;
        public event Func<Task> ClickEditOpeningGauger;
        public event Func<Task> ClickEditOpenTank;
        public event Func<Task> ClickEditCloseTank;
        public event Func<Task> ClickEditDestination;
        public event Func<Task> ClickEditCargo;
        public event Func<Task> ClickEditHazmatClass;
        public event Func<Task> ClickEditManualBillOfLading;
        public event Func<Task> ClickEditComment;
        public event Func<Task> ClickEditWitness;
        public event Func<Task> ClickEditPaperTicketNumber;
        public event Func<Task> ClickEditSeals;
        public event Func<Task> ClickEditSalesSealTime;
        public event Func<Task> ClickEditMeter;
        public event Func<Task> ClickEditMeterValues;
        /// <summary>
        /// Unlike the others, this one receives the disagreement location string that was tapped,
        /// so one subscriber can serve every disagreement cell.
        /// </summary>
        public event Func<string, Task> ClickEditDisagreementComment;
        public event Func<Task> ClickEditMeterObservedTemperature;
        public event Func<Task> ClickEditMeterObservedGravity;
        public event Func<Task> ClickEditMeterBswPercentage;
        public event Func<Task> ClickEditMeterBswDepth;
        public event Func<Task> DeleteAdditionalFreightChargeClicked;
        /// <summary>
        /// Cell taps invoke this with a null argument.
        /// </summary>
        public event Func<Task, Task> ClickEditAdditionalFreightCharges;

        public OilTicketEditDetailsPage(List<string> cellsToDisable)
        {
            // The map must exist before SetTable runs, since SetTable uses it to pick which cells
            // get a taller height and an outline.
            FillCellClickActions(cellsToDisable);
            // Redraws outlines after a failed validation; the outline colour depends on
            // ViewModel.HasValidated.
            FailedValidation += () =>
            {
                RefreshOutlines();

                return Task.CompletedTask;
            };
        }

        /// <summary>
        /// Replaces the whole map on each call rather than merging, so any earlier actions,
        /// including those set through SetCellClickActions, are dropped.
        /// </summary>
        public void FillCellClickActions(List<string> cellsToDisable)
        {
            cellClickActions = new Dictionary<string, Func<Task>>
            {
                // List Elements
                ["MarketingCompany"] = () => ClickEditPurchaser.SafeInvoke(),
                ["Field Operator"] = () => ClickEditProducer.SafeInvoke(),
                ["Lease/Pad Name"] = () => ClickEditWell.SafeInvoke(),
                ["Tank Number"] = () => ClickEditTank.SafeInvoke(),
                ["Crude Type"] = () => ClickEditCrudeType.SafeInvoke(),

                // Truck and trailer numbers
                ["Truck #"] = () => ClickEditTruckAndTrailerNumber.SafeInvoke(),
                ["Trailer #"] = () => ClickEditTruckAndTrailerNumber.SafeInvoke(),

                // Observed temperature and gravity
                ["Obs Temp."] = () => ClickEditObservedValues.SafeInvoke(),
                ["Obs Grav."] = () => ClickEditObservedValues.SafeInvoke(),
                ["BS&W Depth"] = () => ClickEditObservedValues.SafeInvoke(),

                // BSW Percentage
                ["BS&W %"] = () => ClickEditBswPercentage.SafeInvoke(),

                // Gauger complex Cell
                ["Opening Gauger"] = () => ClickEditOpeningGauger.SafeInvoke(),
                ["OpenFeet"] = () => ClickEditOpenTank.SafeInvoke(),
                ["OpenInches"] = () => ClickEditOpenTank.SafeInvoke(),
                ["OpenFraction"] = () => ClickEditOpenTank.SafeInvoke(),
                ["OpenTemperature"] = () => ClickEditOpenTank.SafeInvoke(),
                ["CloseFeet"] = () => ClickEditCloseTank.SafeInvoke(),
                ["CloseInches"] = () => ClickEditCloseTank.SafeInvoke(),
                ["CloseFraction"] = () => ClickEditCloseTank.SafeInvoke(),
                ["CloseTemperature"] = () => ClickEditCloseTank.SafeInvoke(),

                // Destination complex cell
                ["Destination"] = () => ClickEditDestination.SafeInvoke(),
                ["Facility Operator"] = () => ClickEditDestination.SafeInvoke(),
                ["For the Account of"] = () => ClickEditDestination.SafeInvoke(),

                // Cargo complex cell
                ["Cargo"] = () => ClickEditCargo.SafeInvoke(),
                ["HAZMAT Class"] = () => ClickEditHazmatClass.SafeInvoke(),
                ["Bill of Lading #"] = () => ClickEditManualBillOfLading.SafeInvoke(),

                // Comment complex cell
                ["Lease Comment"] = () => ClickEditComment?.SafeInvoke(),
                ["Witness Comment"] = () => ClickEditWitness?.SafeInvoke(),

                // Paper Ticket #
                ["Paper Ticket #"] = () => ClickEditPaperTicketNumber?.SafeInvoke(),

                // Seals
                ["SalesSealOffTime"] = () => ClickEditSalesSealTime?.SafeInvoke(),
                ["SalesSealOnTime"] = () => ClickEditSalesSealTime?.SafeInvoke(),
                ["Tank Sales ValveClose"] = () => ClickEditSeals?.SafeInvoke(),
                ["Tank Sales ValveOpen"] = () => ClickEditSeals?.SafeInvoke(),
                ["Production Inlet ValveExisting"] = () => ClickEditSeals.SafeInvoke(),
                ["Production Inlet ValveClose"] = () => ClickEditSeals.SafeInvoke(),
                ["Production Inlet ValveOpen"] = () => ClickEditSeals.SafeInvoke(),
                ["Left Eq./ Overflow ValveExisting"] = () => ClickEditSeals.SafeInvoke(),
                ["Left Eq./ Overflow ValveClose"] = () => ClickEditSeals.SafeInvoke(),
                ["Left Eq./ Overflow ValveOpen"] = () => ClickEditSeals.SafeInvoke(),
                ["Right Eq./ Overflow ValveExisting"] = () => ClickEditSeals.SafeInvoke(),
                ["Right Eq./ Overflow ValveClose"] = () => ClickEditSeals.SafeInvoke(),
                ["Right Eq./ Overflow ValveOpen"] = () => ClickEditSeals.SafeInvoke(),
                ["Drain ValveExisting"] = () => ClickEditSeals.SafeInvoke(),
                ["Meter Name"] = () => ClickEditMeter.SafeInvoke(),
                ["Transaction Number"] = () => ClickEditMeterValues.SafeInvoke(),
                ["Specific Grav"] = () => ClickEditMeterValues.SafeInvoke(),
                ["Corrected Grav"] = () => ClickEditMeterValues.SafeInvoke(),
                ["Average Temp"] = () => ClickEditMeterValues.SafeInvoke(),
                ["Open Meter"] = () => ClickEditMeterValues.SafeInvoke(),
                ["Close Meter"] = () => ClickEditMeterValues.SafeInvoke(),
                ["Gross Volume"] = () => ClickEditMeterValues.SafeInvoke(),
                ["Meter Meter Factor"] = () => ClickEditMeterValues.SafeInvoke(),
                ["Net Volume"] = () => ClickEditMeterValues.SafeInvoke(),
                ["Meter Tare Weight"] = () => ClickEditMeterValues.SafeInvoke(),
                ["Meter Gross Weight"] = () => ClickEditMeterValues.SafeInvoke(),
                ["Meter Unloaded Weight"] = () => ClickEditMeterValues.SafeInvoke(),
                ["Meter Net Weight"] = () => ClickEditMeterValues.SafeInvoke(),
                ["Meter Observed Temp"] = () => ClickEditMeterObservedTemperature.SafeInvoke(),
                ["Observed Grav"] = () => ClickEditMeterObservedGravity.SafeInvoke(),
                ["Meter BS&W %"] = () => ClickEditMeterBswPercentage.SafeInvoke(),
                ["Meter BS&W Depth"] = () => ClickEditMeterBswDepth.SafeInvoke()
            };

            // Additional Freight Charges - We always need these cells because we may need to add new cells
            var afcIndex = 0;
            // All AFC keys end in index 0. They are added whether or not a charge exists yet, so
            // the first charge row can be tapped as soon as it is drawn.
            cellClickActions.Add($"AFC_ChargeType{afcIndex}", () => ClickEditAdditionalFreightCharges(null));
            cellClickActions.Add($"AFC_Comments{afcIndex}", () => ClickEditAdditionalFreightCharges(null));
            cellClickActions.Add($"AFC_GrindOut{afcIndex}", () => ClickEditAdditionalFreightCharges(null));
            cellClickActions.Add($"AFC_Split{afcIndex}", () => ClickEditAdditionalFreightCharges(null));
            cellClickActions.Add($"AFC_SuttleBobTail{afcIndex}", () => ClickEditAdditionalFreightCharges(null));
            cellClickActions.Add($"AFC_MinimumLoadCharge{afcIndex}", () => ClickEditAdditionalFreightCharges(null));
            cellClickActions.Add($"AFC_LeaseLocationIssue{afcIndex}", () => ClickEditAdditionalFreightCharges(null));
            cellClickActions.Add($"AFC_CreateAlert{afcIndex}", () => ClickEditAdditionalFreightCharges(null));
            cellClickActions.Add($"AFC_H2S{afcIndex}", () => ClickEditAdditionalFreightCharges(null));
            cellClickActions.Add($"AFC_AuthorizationNumber{afcIndex}", () => ClickEditAdditionalFreightCharges(null));
            cellClickActions.Add($"AFC_TruckType{afcIndex}", () => ClickEditAdditionalFreightCharges(null));

            // The primary trucking company is optional but once it's set it should always be visible to edit, so we manually set this one.
            cellClickActions.Add("Trucking Company", () => ClickEditPrimaryTruckingCompany?.SafeInvoke());

            // Disagreement fields
            foreach (string disagreementLocation in DisagreementLocationsShared.DisagreementLocations)
            {
                // The lambda captures the loop variable; with foreach each iteration gets its own
                // copy, so each cell passes its own location.
                Func<Task> taskCreator = () => ClickEditDisagreementComment(disagreementLocation);

                // Dictionary.Add throws an ArgumentException if a location string equals a key
                // already in the map.
                cellClickActions.Add(disagreementLocation, taskCreator);
            }

            // Removal runs last so it can also disable AFC, trucking company and disagreement
            // cells. An id that is not in the map is ignored, because Remove just returns false.
            foreach (string id in cellsToDisable)
            {
                cellClickActions.Remove(id);
            }
        }

        /// <summary>
        /// Swaps in a caller-built map as is; the cellsToDisable filtering from
        /// FillCellClickActions is not applied to it.
        /// </summary>
        public void SetCellClickActions(Dictionary<string, Func<Task>> clickActions)
        {
            cellClickActions = clickActions;
        }

        /// <summary>
        /// Order matters: heights are raised on the table's cells before the table goes to the base
        /// class, outlines are refreshed after it, and the embedded controls are added last.
        /// </summary>
        public override void SetTable(Table table, HashSet<string> cellsToMarkAsEditable = null)
        { 
            SetMinimumHeightOnClickableCells(table);
            base.SetTable(table);

            RefreshOutlines();

            AddEmbeddedXamarinFormsControls(table);
        }

        private void SetMinimumHeightOnClickableCells(Table table)
        {
            // A null table or a null cell list leaves every height as it was.
            if (table?.Cells != null)
            {
                foreach (var cell in table.Cells)
                {
                    // Only cells whose AutomationId is in the click map are touched. For example,
                    // a mapped cell with MinimumDigitalHeight 100 becomes 160, and one with 200
                    // stays at 200.
                    if (!cell.AutomationId.IsNullOrWhiteSpace() && cellClickActions.ContainsKey(cell.AutomationId))
                    {
                        // Fix "small box" rendering issues
                        cell.MinimumDigitalHeight = System.Math.Max(cell.MinimumDigitalHeight, 160);
                    }
                }
            }
        }

        private void AddEmbeddedXamarinFormsControls(Table table)
        {
            // Prepare the element with the remove additional freight charge button.
            var additionalFreightChargesCell = table?.Cells?.FirstOrDefault(item => item.TitleText == "Additional Freight Charges");

            // Local helper that builds a label and a Yes/No switch side by side in a two-column
            // grid, puts the grid in the cell, and returns the switch so the caller can set its id
            // and binding.
            ExtendedSwitch addCheckboxTo(Cell cell, string labelText)
            {
                // Wrap these views in a grid so that we can control allocation of space
                var xamarinFormsWrapper = new Grid
                {
                    VerticalOptions = LayoutOptions.Start
                };

                var checkboxLabel = new StyledLabel { Text = labelText, VerticalOptions = LayoutOptions.Center };
                xamarinFormsWrapper.AddColumn(GridLength.Auto, checkboxLabel);

                var checkboxControl = new ExtendedSwitch
                {
                    OffText = Strings.Get("T_No"),
                    OnText = Strings.Get("T_Yes"),
                    VerticalOptions = LayoutOptions.Center
                };
                xamarinFormsWrapper.AddColumn(GridLength.Auto, checkboxControl);

                AddViewToCell(xamarinFormsWrapper, cell);

                return checkboxControl;
            }

            if (additionalFreightChargesCell != null)
            {
                var removeButton = new StyledButton
                {
                    Text = "X",
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Start,
                    WidthRequest = 50,
                    BackgroundColor = Styling.RejectButtonColor,
                    TextColor = Styling.AcceptRejectButtonTextColor
                };
                // Bound by property name against the page's BindingContext, so the button shows
                // only while the view model allows a charge to be removed.
                removeButton.SetBinding(IsVisibleProperty, nameof(ViewModel.CanRemoveAdditionalFreightCharges));
                // Raises the event directly rather than through SafeInvoke.
                removeButton.ClickedAsync += () => DeleteAdditionalFreightChargeClicked();

                AddViewToCell(removeButton, additionalFreightChargesCell);
            }

            // Add EnterGrindout switch
            var enterGrindoutCell = table?.Cells?.FirstOrDefault(item => item.AutomationId == "EnterGrindoutCell");
            if (enterGrindoutCell != null)
            {
                var grindoutSwitch = addCheckboxTo(enterGrindoutCell, "Enter Grindout");
                // Gives the switch the id from the nested Ids class.
                grindoutSwitch.AutomationId = Ids.EnterGrindoutSwitch;

                // Two-way sync of the switch with IsEnterGrindoutChecked depends on
                // Switch.IsToggledProperty's default binding mode.
                grindoutSwitch.SetBinding(Switch.IsToggledProperty, nameof(ViewModel.IsEnterGrindoutChecked));
            }
        }

        /// <summary>
        /// Outlines only the mapped, non-blank-id cells that ViewModel.IsValidForUi rejects, with
        /// thickness 6, and leaves other cells as they are. The colour is
        /// ErrorEditableFieldBorderColor once HasValidated is true, otherwise
        /// RequiredEditableFieldBorderColor.
        /// </summary>
        public void RefreshOutlines()
        {
            // Set button border thickness on the postiitioned ProcessedCells
            if (ViewModel != null && ProcessedCells?.Any() == true)
            {
                var outlineColor = ViewModel.HasValidated ? Styling.ErrorEditableFieldBorderColor : Styling.RequiredEditableFieldBorderColor;

                foreach (var processedCell in ProcessedCells)
                {
                    if (!processedCell.AutomationId.IsNullOrWhiteSpace() &&
                        cellClickActions.ContainsKey(processedCell.AutomationId) &&
                        !ViewModel.IsValidForUi(processedCell.AutomationId))
                    {
                        processedCell.BackingData.BorderThickness = 6;
                        processedCell.BackingData.OutlineColor = outlineColor;
                    }
                }
            }

            // Runs even when nothing was outlined, so the surface is always redrawn.
            InvalidateSurface();
        }

        /// <summary>
        /// AutomationId constants for controls this page creates.
        /// </summary>
        public class Ids
        {
            public const string EnterGrindoutSwitch = "EnterGrindoutSwitch";
        }
    }
}
