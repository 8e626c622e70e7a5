/*
 * Builds a ticket detail screen as a vertical stack of label and value rows, and rebuilds it from
 * scratch whenever the view's binding context becomes a TicketDetailViewModel. CreateLayout picks
 * the metered or the IxleRia builder for the main ticket and for each family ticket. Both builders
 * share one common pass that writes rows through a ReadonlyDisplayAdder, then add pumper reviews,
 * comments and delivery tickets. The adder is kept in a field, and its StackLayout is pointed at
 * nested layouts and restored afterwards, so each helper writes into whichever layout is current.
 * Editable rows put a value label and a button in the same grid cell, with an edit flag deciding
 * which one shows, and a button tap raises one of the ClickEdit events for the host to handle.
 */
using SelveVia.Dto.Enums;

using SelveVia.Forms;
using SelveVia.Forms.ValueConverters;
using SelveVia.Forms.Views;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.ViewModels;
using System;
using System.Linq;
using Xamarin.Forms;

namespace SelveVia.Views
{
    /// <summary>
    /// Holds no ticket data of its own: every row either copies a value from the view model at
    /// build time or binds to a property that resolves against the binding context of the layout
    /// the row sits in.
    /// </summary>
    public class TicketDetailView : StackLayout
    {
        /// <summary>
        /// Created again by AddInfoBoxForEditableLinks on every rebuild; only its visibility is
        /// bound, to CanEdit.
        /// </summary>
        protected StyledLabel tapInstructionLabel;
        /// <summary>
        /// The adder that most helpers write through. BuildTicketViewCommon assigns it, so any
        /// helper that reads this field must run after that call.
        /// </summary>
        private ReadonlyDisplayAdder adder;
        /// <summary>
        /// One converter instance shared by every row whose visibility is bound to a string
        /// property; it is passed both to the adder and to direct SetBinding calls.
        /// </summary>
        StringToVisibleNullConverter stringToVisibilityConverter = new StringToVisibleNullConverter();

        /// <summary>
        /// Raised with this view as sender and null arguments when a matching edit button is
        /// tapped. Several rows can share one event: the truck row and the trailer row both raise
        /// ClickEditTruckAndTrailerNumber.
        /// </summary>
        public event EventHandler ClickEditPurchaser;
        public event EventHandler ClickEditWell;
        public event EventHandler ClickEditTank;
        public event EventHandler ClickEditPrimaryTruckingCompany;
        public event EventHandler ClickEditCrudeType;
        public event EventHandler ClickEditTruckAndTrailerNumber;
        public event EventHandler ClickEditObservedValues;
        public event EventHandler ClickEditBswPercentage;
        public event EventHandler ClickEditOpeningGauger;
        public event EventHandler ClickEditOpenTank;
        public event EventHandler ClickEditCloseTank;
        public event EventHandler ClickEditDestination;
        public event EventHandler ClickEditCargo;
        public event EventHandler ClickEditHazmatClass;
        public event EventHandler ClickEditManualBillOfLading;
        public event EventHandler ClickEditComment;
        public event EventHandler ClickEditWitness;
        public event EventHandler ClickEditPaperTicketNumber;
        public event EventHandler ClickEditStartSeals;
        public event EventHandler ClickEditEndSeals;
        public event EventHandler ClickEditMeter;
        public event EventHandler ClickEditMeterValues;
        /// <summary>
        /// Carries the DisagreementType of the tapped disagreement comment, so one handler can tell
        /// which comment to edit.
        /// </summary>
        public event Action<string> ClickEditDisagreementComment;

        /// <summary>
        /// Null whenever the binding context is anything other than a TicketDetailViewModel; the
        /// constructor's handler uses that to skip building.
        /// </summary>
        public TicketDetailViewModel ViewModel => BindingContext as TicketDetailViewModel;

        public TicketDetailView()
        {
            // The whole layout is rebuilt on every context change. Rows that copy values straight
            // from the view model are therefore refreshed only when a new context is set.
            BindingContextChanged += (c, d) =>
            {
                if (ViewModel != null)
                {
                    CreateLayout();
                }
            };
        }

        private void CreateLayout()
        {
            // Removes the previous build's rows first; without this, a second context change would
            // append a full duplicate screen.
            Children.Clear();
            // A local adder that shadows the field. BuildTicketViewCommon copies it into the
            // field, so during the build both names refer to the same instance.
            var adder = Container.Get<ReadonlyDisplayAdder>();
            // Pointing the adder at this view first means oldLayout below captures this view,
            // which is the target restored after the main ticket and between families.
            adder.StackLayout = this;
            try
            {
                // Captured once; the type tests, the casts and the family loop below all use this
                // same instance.
                var viewModel = ViewModel;
                // The main ticket gets its own child layout, so its rows stay grouped ahead of the
                // family layouts added later.
                var layout = new StackLayout();
                Children.Add(layout);
                var oldLayout = adder.StackLayout;
                adder.StackLayout = layout;
                // The info box goes only into the main ticket's layout; family layouts never get
                // one.
                AddInfoBoxForEditableLinks(layout);

                // Metered models use the metered builder. Every other model is cast to
                // IxleRiaDetailViewModel, and a model of neither kind throws InvalidCastException,
                // which the catch below turns into a popup.
                if (viewModel is MeteredTicketDetailViewModel)
                {
                    // TicketIsComplete decides whether the SelveVia bill of lading number may
                    // appear for the main ticket, while families always pass true.
                    BuildMeteredViewForms((MeteredTicketDetailViewModel) viewModel, adder, ViewModel.TicketIsComplete);
                }
                else
                {
                    BuildIxleRiaView((IxleRiaDetailViewModel)viewModel, adder, ViewModel.TicketIsComplete);
                }

                // Must follow the builder call, because AddAdditionalFreightChargesGroups writes
                // through the adder field that BuildTicketViewCommon assigns.
                AddAdditionalFreightChargesGroups(viewModel, adder);
                // Restores this view as the target, so the family gaps below are added between the
                // child layouts and not inside the main one.
                adder.StackLayout = oldLayout;

                if (viewModel.FamilyTicketDetailViewModels.Any())
                {
                    // For each family: a gap in this view, then a new child layout whose
                    // BindingContext is the family model, so bound rows inside it read the
                    // family's properties and not the parent's.
                    foreach (var family in viewModel.FamilyTicketDetailViewModels)
                    {
                        adder.AddGap();
                        oldLayout = adder.StackLayout;
                        var viewForFamily = new StackLayout();
                        Children.Add(viewForFamily);
                        viewForFamily.BindingContext = family;
                        adder.StackLayout = viewForFamily;

                        // The type test uses the parent model, so each family is cast to the
                        // parent's kind. A family of the other kind fails the cast and ends the
                        // build through the catch.
                        if (viewModel is MeteredTicketDetailViewModel)
                        {
                            BuildMeteredViewForms((MeteredTicketDetailViewModel) family, adder, true);
                        }
                        else
                        {
                            BuildIxleRiaView((IxleRiaDetailViewModel)family, adder, true);
                        }

                        // Passing family here makes the freight charge sections list the family's
                        // own charges.
                        AddAdditionalFreightChargesGroups(family, adder);
                        // Restores this view so that the next family's gap and layout land at the
                        // top level.
                        adder.StackLayout = oldLayout;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure stops the build, including the NotImplementedException thrown for an
                // unhandled measurement method. Rows added before the failure stay on screen, and
                // the full exception text is shown in a popup.
                Container.Get<IPopup>().ShowMessage("Error in building view for ticket:\n" + ex.ToString());
            }
        }

        private void AddInfoBoxForEditableLinks(StackLayout stackLayout)
        {
            string text = Strings.Get("T_EditableFields_InfoBox_TicketReview");
            string automationId = "EditableLinks_InfoBox";
            tapInstructionLabel = new StyledLabel()
            {
                Text = text,
                AutomationId = automationId,
                BackgroundColor = Styling.EditableFieldLinkBackgroundColor,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                HeightRequest = 30,
                FontSize = 15
            };

            // CanEdit resolves against the inherited binding context, which is the main ticket's
            // view model because the main layout sets none of its own.
            tapInstructionLabel.SetBinding(IsVisibleProperty, "CanEdit");
            stackLayout.Children.Add(tapInstructionLabel);

        }

        private void AddPaperTicketNumbers(TicketDetailViewModel viewModel, ReadonlyDisplayAdder adder)
        {
            // Only the first paper ticket number is shown; a null or empty list adds no row.
            var paperTicketNumber = viewModel.PaperTicketNumbers?.FirstOrDefault();
                if (paperTicketNumber is object)
                {
                    AddPaperTicket(paperTicketNumber, viewModel.ShowPaperTicketNumberSentStatus, adder);
                }
        }

        protected void AddPaperTicket(PaperTicketNumberModel model, bool showSentStatus, ReadonlyDisplayAdder adder)
        {

            var automationIdPrefix = "";

            // The row shows the number as fixed text and raises ClickEditPaperTicketNumber when
            // tapped; the default CanEdit binding chooses between the label and the button.
            AddUnboundEditable(Strings.Get("T_PaperTicketNumber_SharedTicketDetails"),
                               model.Number,
                               () => ClickEditPaperTicketNumber.Invoke(this, null),
                               automationIdPrefix);
            // The sent row is read-only and reflects model.Sent as it was at build time.
            if (showSentStatus)
            {
                adder.AddUnboundLeftRightField(Strings.Get("T_Sent_Common"),
                                               model.Sent ? Strings.Get("T_Yes") : Strings.Get("T_No"),
                                               automationIdPrefix);
            }

        }

        /// <summary>
        /// Builds a row whose value is fixed at build time. The adder's value label and a button
        /// showing the same text share the grid cell at column 1, row 0, and editBinding decides
        /// which of the two is visible.
        /// </summary>
        private Grid AddUnboundEditable(string labelText,
                                          string value,
                                          Action editClicked,
                                          string automationIdPrefix,
                                          string editBinding = "CanEdit")
        {
            // Writes through the adder field and not through a parameter, so this must run after
            // BuildTicketViewCommon has set it.
            var grid = adder.AddUnboundLeftRightField(labelText, value, automationIdPrefix);
            // The grid's second child is hidden while editBinding is true, which leaves the cell
            // to the button added below.
            grid.Children[1].SetBinding(IsVisibleProperty, editBinding, converter: new InverterConverter());
            var leftLabel = grid.Children[0] as StyledLabel;
            leftLabel.VerticalOptions = LayoutOptions.Center;
            leftLabel.VerticalTextAlignment = TextAlignment.Center;
            leftLabel.HorizontalOptions = LayoutOptions.Fill;
            leftLabel.HorizontalTextAlignment = TextAlignment.Center;
            var button = new StyledButton();
            button.SetBinding(IsVisibleProperty, editBinding);
            button.BackgroundColor = Styling.EditableFieldLinkBackgroundColor;
            // The button text is a copy of value, so it does not change if the model changes
            // afterwards.
            button.Text = value;
            // With a null callback the button still appears while editBinding is true, but a tap
            // does nothing.
            if (editClicked != null)
            {
                button.Clicked += (not, used) => editClicked();
            }
            // Placed at column 1, row 0, the same cell as the value label it replaces while
            // editing is allowed.
            grid.Children.Add(button, 1, 0);

            return grid;
        }

        private void AddAdditionalFreightChargesGroups(TicketDetailViewModel viewModel, ReadonlyDisplayAdder builder)
        {
            // Sorting by Type makes the section numbers follow type order rather than list order.
            // A null list adds nothing, and an empty list adds no sections.
            var orderedCharges = viewModel.AdditionalFreightCharges?.OrderBy(x => x.Type);
            if (orderedCharges != null)
            {
                // Pairs each charge with its zero-based position, so three charges produce section
                // titles ending in 1, 2 and 3.
                foreach (var additionalFreightChargeSet in orderedCharges.Select((value, i) => new { i, value }))
                {
                    // Writes through the adder field, which in every shown call is the same
                    // instance as the builder parameter.
                    adder.AddSection($"{Strings.Get("T_AddFrtChargTitle_AFC")} {additionalFreightChargeSet.i + 1}");
                    AddAdditionalFreightCharges(additionalFreightChargeSet.value, adder);
                }
            }
        }

        private void AddAdditionalFreightCharges(AdditionalFreightChargesModel additionalFreightCharges, ReadonlyDisplayAdder adder)
        {
            var automationIdPrefix = "";
            // The type, hours and authorization rows appear for every charge, using values copied
            // now.
            adder.AddUnboundLeftRightField(Strings.Get("T_Type_AFC"), additionalFreightCharges.Type.GetFriendlyString(), automationIdPrefix);
            adder.AddUnboundLeftRightField(Strings.Get("T_NumberOfHours_AFC"), additionalFreightCharges.NumberOfHours.ToString(), automationIdPrefix);
            adder.AddUnboundLeftRightField(Strings.Get("T_AuthorizationNumber_AFC"), additionalFreightCharges.AuthorizationNumber, automationIdPrefix);
            // Only Loading charges list the nine yes/no flags; other types go straight to the
            // comment row.
            if (additionalFreightCharges.Type == AdditionalFreightChargesType.Loading)
            {
                AddUnboundYesNoBoolean(Strings.Get("T_ChainUp_AFC"), additionalFreightCharges.ChainUp, automationIdPrefix);
                AddUnboundYesNoBoolean(Strings.Get("T_GrindOut_AFC"), additionalFreightCharges.GrindOut, automationIdPrefix);
                AddUnboundYesNoBoolean(Strings.Get("T_Split_AFC"), additionalFreightCharges.Split, automationIdPrefix);
                AddUnboundYesNoBoolean(Strings.Get("T_ShuttleBobTail_AFC"), additionalFreightCharges.ShuttleBobTail, automationIdPrefix);
                AddUnboundYesNoBoolean(Strings.Get("T_MinimumLoadCharge_AFC"), additionalFreightCharges.MinimumLoadCharge, automationIdPrefix);
                AddUnboundYesNoBoolean(Strings.Get("T_LeaseLocationIssue_AFC"), additionalFreightCharges.LeaseLocationIssue, automationIdPrefix);
                AddUnboundYesNoBoolean(Strings.Get("T_CreateAlert_AFC"), additionalFreightCharges.CreateAlert, automationIdPrefix);
                AddUnboundYesNoBoolean(Strings.Get("T_PumpRequired_AFC"), additionalFreightCharges.PumpRequired, automationIdPrefix);
                AddUnboundYesNoBoolean(Strings.Get("T_H2S_AFC"), additionalFreightCharges.H2S, automationIdPrefix);
            }
            // The comment row is added for every charge, after the flags when those are present.
            adder.AddUnboundMultiline(Strings.Get("T_Comment_AFC"), additionalFreightCharges.Comments, automationIdPrefix);
        }

        private void AddUnboundYesNoBoolean(string labelText, bool isSelected, string automationId)
        {
            // Turns the flag into the localized Yes or No text; the third parameter is passed on
            // as the automation id prefix.
            adder.AddUnboundLeftRightField(labelText, isSelected ? Strings.Get("T_Yes") : Strings.Get("T_No"), automationId);
        }

        private IFinder Finder => Container.Get<IFinder>();

        /// <summary>
        /// Shared first pass for both ticket kinds. It adds the identity, company, driver, date,
        /// lease, tank, truck and observed-value rows, then the measurement-specific rows,
        /// destination, bill of lading, barrels, seals and previous ticket details, in that order.
        /// </summary>
        private void BuildTicketViewCommon(TicketDetailViewModel viewModel, ReadonlyDisplayAdder displayAdder, bool TicketIsSubmitted)
        {

            // Every later helper that uses the adder field depends on this assignment, so it has
            // to stay first.
            adder = displayAdder;
            string automationIdPrefix = "";
            if (!string.IsNullOrEmpty(viewModel.DisplayName))
            {
                adder.AddSection(viewModel.DisplayName);
            }

            string ticketTitle = null;

            // Only the three listed methods are handled. Any other value throws after the optional
            // display name section and before the ticket number row, which ends the build through
            // CreateLayout's catch.
            switch (viewModel.IxleRiaMeasurementMethod)
            {
                case IxleRiaMeasurementMethod.ManualGauging:
                    ticketTitle = "IxleRia";
                    break;
                case IxleRiaMeasurementMethod.TruckMeter:
                    ticketTitle = "Truck Meter Ticket";
                    break;
                case IxleRiaMeasurementMethod.LeaseMeter:
                    ticketTitle = "Metered Ticket";
                    break;
                default:
                    throw new NotImplementedException();
            }

            // The label is built here; for example, TruckMeter gives "SelveVia Truck Meter Ticket
            // #". The value is bound to SelveViaTicketNumber, so it follows the model.
            adder.AddBoundLeftRightField("SelveVia " + ticketTitle + " #", "SelveViaTicketNumber", null, null, null); 
            AddPaperTicketNumbers(viewModel, displayAdder);
      

            // The null test runs once at build time, and the bound row then shows the current
            // value.
            if (viewModel.LoadRequestId != null)
            {
                adder.AddBoundLeftRightField(Strings.Get("T_SelveViaLoadRequestNumber_SharedTicketDetails"), "LoadRequestId", null, null, null);
            }

            // Because && binds tighter than ||, the row appears when an original creator name
            // exists and differs from the driver's name, or whenever the driver's name is hidden,
            // whether or not a creator name exists.
            if (viewModel.HasOriginalDownloadedTicketCreatorName && viewModel.OriginalDownloadedTicketCreatorFullName != viewModel.DriverFullName || !viewModel.ShowDriverName)
            {
                adder.AddBoundLeftRightField(Strings.Get("T_TicketCreatedBy_SharedTicketDetails"), "OriginalDownloadedTicketCreatorFullName", null, null, null);
            }

            // The hauling company is listed only when it is non-empty and differs from the primary
            // company; the same name in both places gives a single company row.
            bool hasDifferentNameForHauling = !string.IsNullOrEmpty(viewModel.HaulingTruckingCompanyName) && viewModel.HaulingTruckingCompanyName != viewModel.PrimaryTruckingCompanyName;

            // The row is editable and bound when the model allows picking a company; otherwise it
            // shows a fixed copy of the name.
            if (viewModel.CanPickPrimaryTruckingCompany)
            {
                AddEditableLeftRight(Strings.Get("T_TruckingCompanyName_SharedTicketDetails"),
                                     "PrimaryTruckingCompanyName",
                                     () => ClickEditPrimaryTruckingCompany.Invoke(this, null));
            }
            else
            {
                adder.AddUnboundLeftRightField(Strings.Get("T_TruckingCompanyName_SharedTicketDetails"), viewModel.PrimaryTruckingCompanyName, automationIdPrefix);
            }

            if (hasDifferentNameForHauling)
            {
                adder.AddUnboundLeftRightField(Strings.Get("T_HauledBy_SharedTicketDetails"), viewModel.HaulingTruckingCompanyName, automationIdPrefix);
            }

            if (viewModel.ShowDriverName)
            {
                adder.AddUnboundLeftRightField(Strings.Get("T_DriverName_SharedTicketDetails"), viewModel.DriverFullName, automationIdPrefix);
                if (!string.IsNullOrEmpty(viewModel.DriverPhoneNumber))
                {
                    adder.AddUnboundLeftRightField(Strings.Get("T_DriverPhoneNumber_SharedTicketDetails"), viewModel.DriverPhoneNumber, automationIdPrefix);
                }
            }

            AddDateProperties(viewModel, adder);

            // Lease meter tickets show the purchaser read-only. Manual gauging and truck meter
            // tickets get an editable bound row that raises ClickEditPurchaser.
            if (viewModel.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.LeaseMeter)
            {
                adder.AddUnboundLeftRightField(Strings.Get("T_Purchaser_SharedTicketDetails"), viewModel.MarketingCompanyName, automationIdPrefix);
            }
            else
            {
                AddEditableLeftRight(Strings.Get("T_Purchaser_SharedTicketDetails"), "MarketingCompanyName", () => ClickEditPurchaser.Invoke(this, null));
            }

            if (viewModel.LoadRequestOrderNumber != null)
            {
                adder.AddBoundLeftRightField(Strings.Get("T_OrderNumber_SharedTicketDetails"), "LoadRequestOrderNumber", null, null, null);
            }
            adder.AddBoundLeftRightField(Strings.Get("T_Status_SharedTicketDetails"), "TicketStatus", null, null, null);

            if (viewModel is IxleRiaDetailViewModel)
            {
                // The tank id row's visibility is bound straight to ShouldShowTankId, with no
                // converter.
                adder.AddBoundLeftRightField(Strings.Get("T_TankId_SharedTicketDetails"), "TankId", null, "ShouldShowTankId", null);
            }

            if (viewModel is MeteredTicketDetailViewModel)
            {
                // The meter id is copied as fixed text; only metered models reach this cast.
                adder.AddUnboundLeftRightField(Strings.Get("T_MeterId_SharedTicketDetails"), ((MeteredTicketDetailViewModel)viewModel).MeterId, automationIdPrefix);
            }

            // The well row raises ClickEditWell and uses CanEditWell in place of CanEdit to choose
            // between label and button.
            AddUnboundEditable(Strings.Get("T_LeaseIdentifier_SharedTicketDetails"), viewModel.WellName, () => ClickEditWell.Invoke(this, null), automationIdPrefix, "CanEditWell");
            adder.AddUnboundLeftRightField(Strings.Get("T_LegalDescription_SharedTicketDetails"), viewModel.LegalDescription, automationIdPrefix);
            adder.AddUnboundLeftRightField(Strings.Get("T_Field_SharedTicketDetails"), viewModel.FieldName, automationIdPrefix);

            adder.AddUnboundLeftRightField(Strings.Get("T_FederalTribeNumber_SharedTicketDetails"), viewModel.FederalTribalNumber, automationIdPrefix);

            if (!string.IsNullOrEmpty(viewModel.LeaseIdentifier))
            {
                adder.AddUnboundLeftRightField(Strings.Get("T_LeaseIdentifier_SharedTicketDetails"), viewModel.LeaseIdentifier, automationIdPrefix);
            }

            // Coordinates appear only for editable tickets that have a coordinate string.
            AddLatLongControls(viewModel, automationIdPrefix);


            adder.AddUnboundLeftRightField(Strings.Get("T_SplitLoad_SharedTicketDetails"), viewModel.HasSplitLoad, automationIdPrefix);

            if (viewModel is IxleRiaDetailViewModel)
            {
                // Both tank rows raise the same ClickEditTank event and follow CanEditTank; they
                // stay visible even when their values are null.
                AddEditableLeftRight(Strings.Get("T_TankNumber_SharedTicketDetails"), "TankProducerId", () => ClickEditTank.Invoke(this, null), false, "CanEditTank");

                AddEditableLeftRight(Strings.Get("T_TankBarcode_SharedTicketDetails"), "TankBarcode", () => ClickEditTank.Invoke(this, null), false, "CanEditTank");

                adder.AddBoundLeftRightField(Strings.Get("T_TankSize_SharedTicketDetails"), "TankSize", null, null, null);
                
            }                

            // These rows pass hideIfNull, so each row's visibility follows its own bound value
            // through the shared converter.
            AddEditableLeftRight(Strings.Get("T_TruckNumberLabel_TruckAndTrailerNumber"), "TruckNumber", () => ClickEditTruckAndTrailerNumber.Invoke(this, null), true);
            AddEditableLeftRight(Strings.Get("T_TrailerNumber_TruckAndTrailerNumber"), "TrailerNumber", () => ClickEditTruckAndTrailerNumber.Invoke(this, null), true);
            // The crude type row has its own edit flag, CanEditCrudeType, separate from the
            // general CanEdit.
            AddEditableLeftRight(Strings.Get("T_CrudeType_ObsBswView"), "CrudeTypeDisplay", () => ClickEditCrudeType.Invoke(this, null), true, "CanEditCrudeType");

            if (viewModel is IxleRiaDetailViewModel)
            {
                // The gravity, temperature and depth rows share ClickEditObservedValues, while the
                // percentage row raises its own ClickEditBswPercentage.
                AddEditableLeftRight(Strings.Get("T_ObsGravityLabel_ObsBswView"), "ObservedGravity", () => ClickEditObservedValues.Invoke(this, null), true);
                AddEditableLeftRight(Strings.Get("T_ObsTempLabel_ObsBswView"), "ObservedTemperature", () => ClickEditObservedValues.Invoke(this, null), true);
                AddEditableLeftRight(Strings.Get("T_BswPercentLabel_ObsBswView"), "BswPercentage", () => ClickEditBswPercentage.Invoke(this, null), true);
                AddEditableLeftRight(Strings.Get("T_BswDepthLabel_ObsBswView"), "BswDepth", () => ClickEditObservedValues.Invoke(this, null), true);
            }

            // Manual gauging is cast to IxleRiaDetailViewModel, so a manual gauging ticket of
            // another model kind throws here. The row label comes from the model, not from the
            // string table.
            if (viewModel.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.ManualGauging)
            {
                AddEditableLeftRight(((IxleRiaDetailViewModel)viewModel).OpeningGaugerLabel, "OpeningGauger", () => ClickEditOpeningGauger.Invoke(this, null), false, "CanEditOpenGauger");
            }

            // Open and close tank readings appear only when the ixleria is valid. For meter
            // methods, meter values are shown instead, whatever their validity.
            if (viewModel.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.ManualGauging && ((IxleRiaDetailViewModel)viewModel).IxleRia.IsValid == true)
            {
                // The four opening and closing rows are bound and stay visible even when their
                // values are null.
                AddOpenCloseTankMeasures();
            }
            else if (viewModel.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.TruckMeter || viewModel.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.LeaseMeter)
            {
                // Lease meter and truck meter tickets take this branch whatever their validity.
                AddMeterValues(viewModel, automationIdPrefix);
            }


            // Destination rows need both a valid ticket and the model's ShowDestinationInformation
            // flag.
            if (viewModel.IsValid && viewModel.ShowDestinationInformation)
            {
                AddDestination(viewModel, adder, automationIdPrefix);
            }

            // BackingData supplies validity and the SelveVia bill of lading number, and the view
            // model supplies the display flags. TicketIsSubmitted becomes showSelveViaBOLId.
            AddBillOfLadingInfo(viewModel.BackingData, viewModel.ParentTicket, viewModel, adder, TicketIsSubmitted);

            // Barrel totals appear only for valid manual gauging tickets.
            if (viewModel.IsValid && viewModel.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.ManualGauging)
            {
                // Each barrel row binds both its value and its visibility to the same property, so
                // the row hides whenever the shared converter maps that value to hidden.
                adder.AddBoundLeftRightField(Strings.Get("T_StandardGrossBarrels_SharedTicketDetails"), "StandardGrossBarrels", null, "StandardGrossBarrels", stringToVisibilityConverter);
                adder.AddBoundLeftRightField(Strings.Get("T_ActualGrossBarrels_SharedTicketDetails"), "StrappedGrossBarrels", null, "StrappedGrossBarrels", stringToVisibilityConverter);
                AddBoundInvisibleIfNull(Strings.Get("T_NetBarrels_SharedTicketDetails"), "CalculatedNetBarrelsDisplay");
            }

            if (viewModel.IsValid && viewModel is IxleRiaDetailViewModel)
            {
                // Seals are listed only for valid IxleRia tickets.
                AddSeals((IxleRiaDetailViewModel)viewModel);
            }

            if (viewModel is IxleRiaDetailViewModel rt)
            {
                // The previous ticket section is added for IxleRia models whatever their validity,
                // and it adds nothing when there is no previous ticket number.
                AddPreviousTicketInformation(rt);
            }
        }

        /// <summary>
        /// Runs the common pass, then pumper reviews when requested, then comments, then delivery
        /// tickets; later steps write through the adder field that the common pass set.
        /// </summary>
        public void BuildIxleRiaView(IxleRiaDetailViewModel viewModel, ReadonlyDisplayAdder displayAdder, bool TicketIsSubmitted = true)
        {
            string automationIdPrefix = "";
            BuildTicketViewCommon(viewModel, displayAdder, TicketIsSubmitted);

            // The pumper review section follows the common rows only when the model asks for
            // review values.
            if (viewModel.ShowPumperReviewValues)
            {
                AddPumperReviews(viewModel, adder);
            }

            AddAllComments(viewModel, automationIdPrefix);
            // Delivery tickets come last, each in its own numbered section.
            AddDeliveryTickets(viewModel, adder);
        }

        /// <summary>
        /// Adds a collapsible summary of the previous ticket: a switch, and below it an area whose
        /// visibility follows the same property as the switch.
        /// </summary>
        void AddPreviousTicketInformation(IxleRiaDetailViewModel viewModel)
        {
            // A null or empty previous ticket number means no section at all.
            if (!string.IsNullOrEmpty(viewModel.PreviousTicketSelveViaTicketNumber))
            {
                // Remembers the current target, so the rows can be redirected into the collapsible
                // area and the target restored at the end.
                var origLayout = adder.StackLayout;
                var stackLayout = new StackLayout();
                // Zero spacing keeps the switch directly above the collapsible area.
                stackLayout.Spacing = 0;
                origLayout.Children.Add(stackLayout);

                var switchWithLabel = new SwitchWithLabel();
                switchWithLabel.Text = Strings.Get("T_PreviousIxleRia_IxleRiaDetails");
                // The switch and the area below bind to the same property, so toggling the switch
                // shows or hides the previous ticket rows. The property name must be used exactly
                // as spelled here.
                switchWithLabel.SetBinding(SwitchWithLabel.IsToggledProperty, "IsPreivousTicketSectionExpanded");
                stackLayout.Children.Add(switchWithLabel);

                var addon = new StackLayout();
                addon.BackgroundColor = Styling.CollapsibleColor;
                addon.SetBinding(IsVisibleProperty, "IsPreivousTicketSectionExpanded");
                // From here on, the adder writes into the collapsible area.
                adder.StackLayout = addon;

                // A number "1042" with no date gives "RT# 1042"; with a date, the localized
                // connector and the date value are appended.
                string title = $"RT# {viewModel.PreviousTicketSelveViaTicketNumber}";
                if (viewModel.PreviousTicketDateLocalToWell != null)
                {
                    title += $" {Strings.Get("T_On_IxleRiaDetails")} {viewModel.PreviousTicketDateLocalToWell.Value}";
                }

                adder.AddSubsection(title);
                adder.AddUnboundLeftRightField(Strings.Get("T_Status_SharedTicketDetails"), viewModel.PreviousTicketStatus, "Previous_");
                // Missing values display "N/A" instead of an empty cell, and every row's
                // automation id gets the prefix "Previous_".
                adder.AddUnboundLeftRightField(Strings.Get("T_ObsGravityLabel_ObsBswView"), viewModel.PreviousTicketObsGravity?.ToString() ?? "N/A", "Previous_");
                adder.AddUnboundLeftRightField(Strings.Get("T_ObsTempLabel_ObsBswView"), viewModel.PreviousTicketObsTemp?.ToString() ?? "N/A", "Previous_");
                adder.AddUnboundLeftRightField(Strings.Get("T_BswPercentLabel_ObsBswView"), viewModel.PreviousTicketBswPercentage?.ToString() ?? "N/A", "Previous_");
                adder.AddUnboundLeftRightField(Strings.Get("T_CloseTank_SharedTicketDetails"), viewModel.PreviousTicketClosingHeightDisplay ?? "N/A", "Previous_");
                adder.AddUnboundLeftRightField(Strings.Get("T_CloseTankTemp_SharedTicketDetails"), viewModel.PreviousTicketClosingTemperature?.ToString() ?? "N/A", "Previous_");
                // A null seal list makes the lifted comparison false, so seals appear only when
                // the list has at least one entry.
                if (viewModel.PreviousTicketSeals?.Count > 0)
                {
                    AddPreviousSeals(viewModel);
                }
                // The area is added after it is filled, and it sits below the switch.
                stackLayout.Children.Add(addon);
                // Restoring the original target is required; otherwise every later row of the
                // ticket would land inside the collapsed area.
                adder.StackLayout = origLayout;
            }
        }

        private void AddAllComments(TicketDetailViewModel viewModel, string automationIdPrefix)
        {
            // When pumper review values are shown, the ticket's own comment box gets the
            // driver-comments title; otherwise it gets the generic title.
            var commentTitle = viewModel.ShowPumperReviewValues ? Strings.Get("T_DriverComments_SharedTicketDetails") : Strings.Get("T_Comments_SharedTicketDetails");
            // The box is bound to CommentDisplay, so it hides when that value is empty, and a tap
            // raises ClickEditComment.
            AddCommentBox(commentTitle, "CommentDisplay", () => ClickEditComment.Invoke(this, null));
            AddWitnessDetails(viewModel, adder);
            AddDisagreementComments(viewModel, adder);
            AddDeliveryComments(viewModel, adder);

            // Of the server comments, only Correction and ManualEntry types are shown. Each
            // appears as a fixed box titled with its type's friendly name, and the other types are
            // skipped.
            foreach (var comment in viewModel.AllComments)
            {
                if (comment.CommentType == ServerCommentType.Correction || comment.CommentType == ServerCommentType.ManualEntry)
                {
                    // These boxes get no edit callback, so their buttons do nothing when tapped.
                    AddUnboundCommentBox(comment.CommentType.GetFriendlyName(), comment.Comments, automationIdPrefix);
                }
            }
        }

        void AddOpenCloseTankMeasures()
        {
            // All four rows use CanEdit. The opening rows raise ClickEditOpenTank and the closing
            // rows raise ClickEditCloseTank.
            AddEditableLeftRight(Strings.Get("T_OpenTank_SharedTicketDetails"), "OpenTankDisplay", () => ClickEditOpenTank.Invoke(this, null), false, "CanEdit");
            AddEditableLeftRight(Strings.Get("T_OpenTankTemp_SharedTicketDetails"), "OpenTankTemperature", () => ClickEditOpenTank.Invoke(this, null), false, "CanEdit");
            AddEditableLeftRight(Strings.Get("T_CloseTank_SharedTicketDetails"), "CloseTankDisplay", () => ClickEditCloseTank.Invoke(this, null), false, "CanEdit");
            AddEditableLeftRight(Strings.Get("T_CloseTankTemp_SharedTicketDetails"), "CloseTankTemperature", () => ClickEditCloseTank.Invoke(this, null), false, "CanEdit");
        }

        void AddSeals(IxleRiaDetailViewModel viewModel)
        {
            adder.AddSection(Strings.Get("T_Seals_SharedTicketDetails"));
            // The order comes from SortForUser and the user's role, not from the stored list
            // order.
            foreach (var Seal in viewModel.SortForUser(viewModel.Seals, viewModel.UserRoleForSealSorting))
            {
                SealExtensions.GetFriendlyValeSealTypeName(Seal);
                // Every seal raises ClickEditEndSeals whatever its type, and gets the automation
                // prefix "seal".
                AddUnboundEditable(SealExtensions.GetFriendlyValeSealTypeName(Seal), Seal.SealValue, () => ClickEditEndSeals.Invoke(this, null), "seal", "CanEdit");
            }
        }

        void AddPreviousSeals(IxleRiaDetailViewModel viewModel)
        {
            // Previous seals use the same role-based ordering as the current ones.
            foreach (var Seal in viewModel.SortForUser(viewModel.PreviousTicketSeals, viewModel.UserRoleForSealSorting))
            {

                var title = Seal.GetFriendlyValeSealTypeName();
                // The null callback still shows the button while CanEdit is true, but a tap does
                // nothing.
                AddUnboundEditable(title, Seal.SealValue, null, "Previous_", "CanEdit");

            }
        }

        private void AddLatLongControls(TicketDetailViewModel viewModel, string automationIdPrefix)
        {
            // Both the editable flag and a non-empty display string are needed. CanEdit is read
            // once here and is not bound.
            if (viewModel.CanEdit && !string.IsNullOrEmpty(viewModel.UserLatLongDisplay))
            {
                adder.AddUnboundLeftRightField(Strings.Get("T_TruckerLatLong_SharedTicketDetails"), viewModel.UserLatLongDisplay, automationIdPrefix);
            }
        }

        private void AddPumperReviews(TicketDetailViewModel viewModel, ReadonlyDisplayAdder adder)
        {
            adder.AddSection(Strings.Get("T_PumperReviewSection_SharedTicketDetails"));
            string automationIdPrefix = "";
            // The status row always appears inside this section.
            adder.AddUnboundLeftRightField(Strings.Get("T_PumperReviewStatus_SharedTicketDetails"), viewModel.PumperAcceptedStatus.GetFriendlyName(), automationIdPrefix);
            if (!string.IsNullOrEmpty(viewModel.PumperFullName))
            {
                adder.AddUnboundLeftRightField(Strings.Get("T_PumperName_SharedTicketDetails"), viewModel.PumperFullName, automationIdPrefix);
            }
            // The review comment row is added for every status except Accepted.
            if (viewModel.PumperAcceptedStatus != PumperAcceptedStatus.Accepted)
            {
                adder.AddUnboundMultiline(Strings.Get("T_PumperReviewComments_SharedTicketDetails"), viewModel.PumperReviewComment, automationIdPrefix);
            }
        }

        private void AddBoundInvisibleIfNull(string labelName, string valueBinding)
        {
            // Uses the value path as the visibility path, so the row's visibility always tracks
            // the same property it displays.
            adder.AddBoundLeftRightField(labelName, valueBinding, null, valueBinding, stringToVisibilityConverter);

        }

        private void AddUnboundInvisibleIfNull(string labelName, string labelValue, string automationIdPrefix)
        {

            if (!string.IsNullOrWhiteSpace(labelValue))
            {
                adder.AddUnboundLeftRightField(labelName, labelValue, automationIdPrefix);
            }
        }

        private void AddCommentBox(string labelText, string binding, Action editClicked = null)
        {
            // Saves the current target. The multiline row is written into a new stack, and the
            // target is restored before the button is added.
            var origLayout = adder.StackLayout;
            var stackLayout = new StackLayout();
            adder.StackLayout = stackLayout;
            origLayout.Children.Add(stackLayout);
            // The whole box, caption included, hides when the shared converter maps the bound
            // string to hidden.
            stackLayout.SetBinding(IsVisibleProperty, binding, converter: stringToVisibilityConverter);
            // The adder builds the caption and the read-only value label bound to binding. The
            // first out parameter is discarded, and the second is that value label.
            adder.AddMultiline(labelText, binding, out StyledLabel _, out StyledLabel label);
            // The read-only label is hidden while editing is allowed, which leaves the button grid
            // below in its place.
            label.SetBinding(IsVisibleProperty, "CanEdit", converter: new InverterConverter());
            adder.StackLayout = origLayout;
            // The button grid goes after the multiline row in the same stack, and its label is
            // bound to the same property.
            var buttonGrid = CreateMultilineButton(binding, editClicked);
            stackLayout.Children.Add(buttonGrid);
        }

        private void AddUnboundCommentBox(string labelText, string labelValue, string automationIdPrefix, Action editClicked = null)
        {
            var origLayout = adder.StackLayout;
            var stackLayout = new StackLayout();
            adder.StackLayout = stackLayout;
            origLayout.Children.Add(stackLayout);
            // Visibility is decided once: a null or empty value hides the whole box, and it stays
            // hidden until the layout is rebuilt.
            stackLayout.IsVisible = !string.IsNullOrEmpty(labelValue);
            adder.AddUnboundMultiline(labelText, labelValue, automationIdPrefix, out StyledLabel label);
            label.SetBinding(IsVisibleProperty, "CanEdit", converter: new InverterConverter());
            adder.StackLayout = origLayout;
            // The button shows a copy of the value, so it does not change if the model changes
            // afterwards.
            var buttonGrid = CreateUnboundMultilineButton(labelValue, editClicked);
            stackLayout.Children.Add(buttonGrid);
        }

        private Grid CreateUnboundMultilineButton(string text, Action editClicked)
        {
            CreateMultilineControls(editClicked, out var buttonGrid, out var label);
            // The label gets a fixed copy of the text.
            label.Text = text;
            return buttonGrid;
        }

        private Grid CreateMultilineButton(string textBinding, Action editClicked)
        {
            CreateMultilineControls(editClicked, out var buttonGrid, out var label);
            // The label's text is bound, so the button caption follows the model.
            label.SetBinding(Label.TextProperty, textBinding);
            return buttonGrid;
        }

        /// <summary>
        /// Produces a grid 100 units high with a button underneath and a padded, input-transparent
        /// label on top. Long text can wrap over the tappable area while taps still reach the
        /// button.
        /// </summary>
        private void CreateMultilineControls(Action editClicked, out Grid buttonGrid, out StyledLabel label)
        {
            buttonGrid = new Grid();
            buttonGrid.HeightRequest = 100;
            // The whole overlay shows only while CanEdit is true.
            buttonGrid.SetBinding(IsVisibleProperty, "CanEdit");
            label = new StyledLabel();

            var button = new StyledButton();
            button.BackgroundColor = Styling.EditableFieldLinkBackgroundColor;
            // With a null callback the button has no Clicked handler.
            if (editClicked != null)
            {
                button.Clicked += (not, used) => editClicked();
            }

            buttonGrid.Children.Add(button);

            var grid = new Grid();
            grid.Padding = 7;
            // Without InputTransparent on this padding grid and on the label, taps on the text
            // would not reach the button below.
            grid.InputTransparent = true;
            buttonGrid.Children.Add(grid);
            // This label, placed inside the padded grid, is the one returned through the out
            // parameter.
            label = new StyledLabel();
            label.InputTransparent = true;
            grid.Children.Add(label);
        }

        private void AddWitnessDetails(TicketDetailViewModel viewModel, ReadonlyDisplayAdder adder)
        {
            // The witness box is bound to Witness, hides when that value is empty, and a tap
            // raises ClickEditWitness.
            AddCommentBox(Strings.Get("T_Witness_SharedTicketDetails"), "Witness", () => ClickEditWitness.Invoke(this, null));

            // The email row is editable and hides on a null value; its grid's visibility is then
            // bound to ShowWitnessEmail as well.
            AddEditableLeftRight(Strings.Get("T_WitnessEmail_SharedTicketDetails"), "WitnessEmailDisplay", () => ClickEditWitness.Invoke(this, null), true)
                .SetBinding(IsVisibleProperty, "ShowWitnessEmail");
        }

        private void AddUnboundWitnessDetails(TicketDetailViewModel viewModel, ReadonlyDisplayAdder adder, string automationIdPrefix)
        {
            AddUnboundCommentBox(Strings.Get("T_Witness_SharedTicketDetails"), viewModel.Witness, automationIdPrefix);

            var witnessEmail = AddUnboundEditable(Strings.Get("T_WitnessEmail_SharedTicketDetails"), viewModel.WitnessEmailDisplay, () => ClickEditWitness.Invoke(this, null), automationIdPrefix);
            witnessEmail.IsVisible = !string.IsNullOrEmpty(viewModel.Witness);
        }

        private void AddDisagreementComments(TicketDetailViewModel viewModel, ReadonlyDisplayAdder adder)
        {
            string automationIdPrefix = "";

            // A null list adds nothing.
            if (viewModel.DisagreementComments != null)
            {

                for (int i = 0; i < viewModel.DisagreementComments.Count; i++)
                {
                    DisagreementCommentModelShared disagreementComment = viewModel.DisagreementComments[i];

                    // The title comes from a localized format string filled with the friendly name
                    // of the disagreement type.
                    string comment = Strings.Format("T_Disagreement_DisagreementNames", DisagreementLocationsShared.GetFriendlyDisagreementName(disagreementComment.DisagreementType));
                    // The automation id is the empty prefix plus the index, so two comments get
                    // "0" and "1" and the ids stay distinct.
                    adder.AddUnboundMultiline(comment, disagreementComment.Comments, automationIdPrefix + i.ToString(), out StyledLabel label);
                    label.SetBinding(IsVisibleProperty, "CanEdit", converter: new InverterConverter());
                    // disagreementComment is declared inside the loop body, so each button's
                    // lambda captures its own comment and passes that comment's type to
                    // ClickEditDisagreementComment.
                    Action editClicked = () => ClickEditDisagreementComment(disagreementComment.DisagreementType);
                    var buttonGrid = CreateUnboundMultilineButton(disagreementComment.Comments, editClicked);
                    buttonGrid.SetBinding(IsVisibleProperty, "CanEdit");
                    // Added straight to the adder's current layout, directly under its read-only
                    // counterpart.
                    adder.StackLayout.Children.Add(buttonGrid);
                }
            }
        }

        protected void AddDateProperties(TicketDetailViewModel viewModel, ReadonlyDisplayAdder builder)
        {
            string automationIdPrefix = "";
            // The lookup date row is always added; the save date, sent status and sent date rows
            // appear only when their strings are non-empty.
            builder.AddUnboundLeftRightField(Strings.Get("T_LookupDate_SharedTicketDetails"), viewModel.LookupDateTimeLocalString, automationIdPrefix);
            if (!string.IsNullOrEmpty(viewModel.SaveDateTimeLocalString))
            {
                builder.AddUnboundLeftRightField(Strings.Get("T_SaveDate_SharedTicketDetails"), viewModel.SaveDateTimeLocalString, automationIdPrefix);
            }
            if (!string.IsNullOrEmpty(viewModel.TicketSentStatusAsString))
            {
                builder.AddUnboundLeftRightField(Strings.Get("T_HasBeenSent_SharedTicketDetails"), viewModel.TicketSentStatusAsString, automationIdPrefix);
            }
            if (!string.IsNullOrEmpty(viewModel.TicketSentDateAsString))
            {
                builder.AddUnboundLeftRightField(Strings.Get("T_SentDate_SharedTicketDetails"), viewModel.TicketSentDateAsString, automationIdPrefix);
            }
        }

        private string GetTankSize(Tank tank)
        {
            var tankType = Strings.Get("T_NoLongerShared_SharedTicketDetails");
            var associatedTankType = tank == null ? null : Finder.GetAssociatedTankType(tank);
            if (associatedTankType != null)
            {
                tankType = associatedTankType.TankDescription;
            }
            return tankType;
        }

        private string GetTankMeasureString(TankMeasure tankMeasure, Tank tank)
        {
            int denominator = 4;
            if (tank != null && tank.IncrementDenominator != 0)
            {
                denominator = tank.IncrementDenominator;
            }

            if (tankMeasure.TotalInches != null)
            {
                return LoadRequestDetailViewModel.FullInchesToDisplayString(tankMeasure.TotalInches.Value, denominator);
            }
            else
            {
                return "";
            }
        }

        protected void AddDestination(TicketDetailViewModel viewModel, ReadonlyDisplayAdder adder, string automationId)
        {
            // Edit buttons appear only for editable tickets without a parent ticket; every other
            // case gets fixed copies of the three values.
            if (viewModel.CanEdit && viewModel.ParentTicket == null)
            {
                // All three rows open the same destination editor and hide when the shared
                // converter maps their value to hidden.
                AddEditableLeftRight(Strings.Get("T_Destination_SharedTicketDetails"), "DestinationDescription", () => ClickEditDestination.Invoke(this, null), true);
                AddEditableLeftRight(Strings.Get("T_FacilityOperator_SharedTicketDetails"), "FacilityOperator", () => ClickEditDestination.Invoke(this, null), true);
                AddEditableLeftRight(Strings.Get("T_ForTheAccountOf_SharedTicketDetails"), "ForTheAccountOf", () => ClickEditDestination.Invoke(this, null), true);
            }
            else
            {
                adder.AddUnboundLeftRightField(Strings.Get("T_Destination_SharedTicketDetails"), viewModel.DestinationDescription, automationId);
                adder.AddUnboundLeftRightField(Strings.Get("T_FacilityOperator_SharedTicketDetails"), viewModel.FacilityOperator, automationId);
                adder.AddUnboundLeftRightField(Strings.Get("T_ForTheAccountOf_SharedTicketDetails"), viewModel.ForTheAccountOf, automationId);
            }
        }

        protected void AddDeliveryComments(TicketDetailViewModel viewModel, ReadonlyDisplayAdder adder)
        {
            var deliveryComments = viewModel.DeliveryComments;
            string automationIdPrefix = "";
            if (deliveryComments != null)
            {
                // One comment gets the singular section title and several get the plural one; an
                // empty list adds neither a section nor any rows.
                if (deliveryComments.Count() == 1)
                {
                    adder.AddSection(Strings.Get("T_DeliveryCommentTitle_DeliveryCommentSubmission"));
                }
                else if (deliveryComments.Count() > 1)
                {
                    adder.AddSection(Strings.Get("T_Delivery_CommentType"));
                }

                for (int i = 0; i < deliveryComments.Count; i++)
                {
                    // Each comment is a plain value label with automation id "0", "1" and so on.
                    adder.AddUnboundLabelForValue(deliveryComments[i].CommentText, automationIdPrefix + i.ToString());
                }
            }
        }

        protected void AddDeliveryTickets(TicketDetailViewModel viewModel, ReadonlyDisplayAdder adder)
        {
            var deliveryTickets = viewModel.DeliveryTickets;
            if (deliveryTickets != null)
            {
                foreach (var deliveryTicket in deliveryTickets.Select((value, i) => new { i, value }))
                {
                    // Sections are numbered from 1 using the zero-based index, so the second
                    // ticket's title ends in " 2".
                    adder.AddSection(Strings.Get("T_Title_DeliveryTicket") + " " + (deliveryTicket.i + 1).ToString());
                    AddDeliveryTicket(deliveryTicket.value, adder);
                }
            }
        }

        /// <summary>
        /// Static, so it can render a delivery ticket into any adder. When ticketDeliveryData is
        /// given, it replaces the model's own delivery data for every measurement row, while sent
        /// status, key, save date and destination still come from model.
        /// </summary>
        public static void AddDeliveryTicket(DeliveryTicketModel model, ReadonlyDisplayAdder adder, TicketDeliveryDataModel ticketDeliveryData = null)
        {
            TicketDeliveryDataModel tempTicketData = ticketDeliveryData ?? model.TicketDeliveryData;
            string automationId = "";
            // The delivery ticket number row is added unconditionally.
            adder.AddUnboundLeftRightField(Strings.Get("T_DeliveryTicketNumber_SharedTicketDetails"), tempTicketData.DeliveryTicketNumber, automationId);
            // A null SaveDateUtcTicks makes the lifted comparison false, so the row is skipped,
            // just as it is for zero.
            if (model.SaveDateUtcTicks > 0)
            {
                // The ticks build a DateTime of unspecified kind, which ToLocalTime treats as UTC
                // before converting it to the device's local time zone.
                adder.AddUnboundLeftRightField(Strings.Get("T_DeliveryTicketCreated_SharedTicketDetails"), new System.DateTime(model.SaveDateUtcTicks.Value).ToLocalTime().ToString(), automationId);
            }
            adder.AddUnboundLeftRightField(Strings.Get("T_Sent_Common"), model.Sent ? Strings.Get("T_Yes") : Strings.Get("T_No"), automationId);

            if (model.Sent)
            {
                // The remote key is shown only once the delivery ticket has been sent.
                adder.AddUnboundLeftRightField(Strings.Get("T_SelveViaDeliveryTicket_SharedTicketDetails"), model.RemoteKey.ToString(), automationId);
            }

            if (tempTicketData.DeliveryMeterNumber != null)
            {
                adder.AddUnboundLeftRightField(Strings.Get("T_DeliveryMeterNumber_SharedTicketDetails"), tempTicketData.DeliveryMeterNumber, automationId);
            }

            // Net volume takes precedence over net barrels, and both use the NetVolume decimal
            // format, so at most one of the two rows appears.
            if (tempTicketData.NetVolume != null)
            {
                adder.AddUnboundLeftRightField(Strings.Get("T_NetVolume_MeterDetails"), tempTicketData.NetVolume.Value.ToString(MeterMeasureValue.NetVolume.DecimalFormat), automationId);
            }
            else if (tempTicketData.NetBarrels != null)
            {
                adder.AddUnboundLeftRightField(Strings.Get("T_NetBarrels_MeterDetails"), tempTicketData.NetBarrels.Value.ToString(MeterMeasureValue.NetVolume.DecimalFormat), automationId);
            }

            // Gross volume likewise takes precedence over gross barrels, and both use the
            // GrossVolume format.
            if (tempTicketData.GrossVolume != null)
            {
                adder.AddUnboundLeftRightField(Strings.Get("T_GrossVolume_MeterDetails"), tempTicketData.GrossVolume.Value.ToString(MeterMeasureValue.GrossVolume.DecimalFormat), automationId);
            }
            else if (tempTicketData.GrossBarrels != null)
            {
                adder.AddUnboundLeftRightField(Strings.Get("T_GrossBarrels_MeterDetails"), tempTicketData.GrossBarrels.Value.ToString(MeterMeasureValue.GrossVolume.DecimalFormat), automationId);
            }

            if (tempTicketData.ObsTemperature != null)
            {
                adder.AddUnboundLeftRightField(Strings.Get("T_ObsTempLabel_ObsBswView"), tempTicketData.ObsTemperature.Value.ToString(MeterMeasureValue.ObservedTemperature.DecimalFormat), automationId);
            }

            if (tempTicketData.ObsGravity != null)
            {
                adder.AddUnboundLeftRightField(Strings.Get("T_ObsGravityLabel_ObsBswView"), tempTicketData.ObsGravity.Value.ToString(MeterMeasureValue.ObservedGravity.DecimalFormat), automationId);
            }
            if (tempTicketData.ActualGravity != null)
            {
                adder.AddUnboundLeftRightField(Strings.Get("T_CorrectedGravity_MeterDetails"), tempTicketData.ActualGravity.Value.ToString(MeterMeasureValue.CorrectedGravity.DecimalFormat), automationId);
            }
            if (tempTicketData.SpecificGravity != null)
            {
                adder.AddUnboundLeftRightField(Strings.Get("T_SpecificGravity_MeterDetails"), tempTicketData.SpecificGravity.Value.ToString(MeterMeasureValue.SpecificGravity.DecimalFormat), automationId);
            }
            if (tempTicketData.AverageTemp != null)
            {
                adder.AddUnboundLeftRightField(Strings.Get("T_AverageTemp_MeterDetails"), tempTicketData.AverageTemp.Value.ToString(MeterMeasureValue.AverageTemperature.DecimalFormat), automationId);
            }
            if (tempTicketData.MeterFactor != null)
            {
                adder.AddUnboundLeftRightField(Strings.Get("T_MeterFactor_MeterDetails"), tempTicketData.MeterFactor.Value.ToString(MeterMeasureValue.MeterFactor.DecimalFormat), automationId);
            }
            if (tempTicketData.OpenMeter != null)
            {
                adder.AddUnboundLeftRightField(Strings.Get("T_OpenMeter_MeterDetails"), tempTicketData.OpenMeter.Value.ToString(MeterMeasureValue.OpenReading.DecimalFormat), automationId);
            }
            if (tempTicketData.CloseMeter != null)
            {
                adder.AddUnboundLeftRightField(Strings.Get("T_CloseMeter_MeterDetails"), tempTicketData.CloseMeter.Value.ToString(MeterMeasureValue.CloseReading.DecimalFormat), automationId);
            }
            if (tempTicketData.Bsw != null)
            {
                adder.AddUnboundLeftRightField(Strings.Get("T_BSW_MeterDetails"), tempTicketData.Bsw.Value.ToString(MeterMeasureValue.BswPercent.DecimalFormat), automationId);
            }
            if (tempTicketData.Miles != null)
            {
                // Miles, the weights and billable barrels use the default ToString, without a
                // MeterMeasureValue format.
                adder.AddUnboundLeftRightField(Strings.Get("T_Miles_MeterDetails"), tempTicketData.Miles.Value.ToString(), automationId);
            }
            if (tempTicketData.TareWeight != null)
            {
                adder.AddUnboundLeftRightField(Strings.Get("T_TareWeight_MeterDetails"), tempTicketData.TareWeight.Value.ToString(), automationId);
            }
            if (tempTicketData.GrossWeight != null)
            {
                adder.AddUnboundLeftRightField(Strings.Get("T_GrossWeight_MeterDetails"), tempTicketData.GrossWeight.Value.ToString(), automationId);
            }
            if (tempTicketData.UnloadedWeight != null)
            {
                adder.AddUnboundLeftRightField(Strings.Get("T_UnloadedWeight_MeterDetails"), tempTicketData.UnloadedWeight.Value.ToString(), automationId);
            }
            if (tempTicketData.NetWeight != null)
            {
                adder.AddUnboundLeftRightField(Strings.Get("T_NetWeight_MeterDetails"), tempTicketData.NetWeight.Value.ToString(), automationId);
            }
            if (tempTicketData.BillableBarrels != null)
            {
                adder.AddUnboundLeftRightField(Strings.Get("T_BillableBarrels_MeterDetails"), tempTicketData.BillableBarrels.Value.ToString(), automationId);
            }
            if (!String.IsNullOrEmpty(tempTicketData.RailCarNumber))
            {
                adder.AddUnboundLeftRightField(Strings.Get("T_RailCarNumbers_SharedTicketDetails"), tempTicketData.RailCarNumber, automationId);
            }

            var destination = model.Destination;
            // A null destination adds none of the three rows, and each row also needs a non-empty
            // string.
            if (destination != null)
            {
                if (!string.IsNullOrEmpty(destination.Account))
                {
                    adder.AddUnboundLeftRightField(Strings.Get("T_FtacoLabel_SharedTicketDetails"), destination.Account, automationId);
                }

                if (!string.IsNullOrEmpty(destination.DestinationDesc))
                {
                    adder.AddUnboundLeftRightField(Strings.Get("T_Destination_SharedTicketDetails"), destination.DestinationDesc, automationId);
                }

                if (!string.IsNullOrEmpty(destination.FacilityOperator))
                {
                    adder.AddUnboundLeftRightField(Strings.Get("T_FacilityOperator_SharedTicketDetails"), destination.FacilityOperator, automationId);
                }
            }

            // A null Comments gives a null result, and null is false evaluates to false, so the
            // row appears only when the comment text is known to be non-empty.
            if (tempTicketData.Comments?.Comments.IsNullOrEmpty() is false)
            {
                // The automation id gets the suffix "_Comment" to set this row apart from the
                // ticket's other rows.
                adder.AddUnboundMultiline(Strings.Get("T_Comment_SharedTicketDetails"), tempTicketData.Comments.Comments, automationId + "_Comment");
            }

        }

        void AddBillOfLadingInfo(TicketBase ticket, TicketBase parentTicket, TicketDetailViewModel viewModel, ReadonlyDisplayAdder adder, bool showSelveViaBOLId = true)
        {
            var automationIdPrefix = "";
            // The manual bill of lading row needs the model's flag and a ticket whose IsValid
            // equals true.
            if (viewModel.ShowManualBol && ticket.IsValid == true)
            {
                AddEditableLeftRight(Strings.Get("T_ManualBillofLading_SharedTicketDetails"), "ManualBillOfLading", () => ClickEditManualBillOfLading.Invoke(this, null), false, "CanEdit");
            }
            // When showSelveViaBOLId is false, for example for a main ticket whose
            // TicketIsComplete is false, the SelveVia number stays hidden even if the ticket has
            // one.
            if (showSelveViaBOLId && ticket.HasSelveViaBOLNumber)
            {
                adder.AddUnboundLeftRightField(Strings.Get("T_SelveViaBillofLading_SharedTicketDetails"), ticket.SelveViaBillOfLadingNumber, automationIdPrefix);
            }

            // The cargo and hazmat rows are shown only when the model's flags ask for them, and
            // both follow CanEdit.
            if (viewModel.ShowCargo)
            {
                AddEditableLeftRight(Strings.Get("T_Cargo_SharedTicketDetails"), "CargoTanksDisplay", () => ClickEditCargo.Invoke(this, null), false, "CanEdit");
            }
            if (viewModel.ShowHazmatClass)
            {
                AddEditableLeftRight(Strings.Get("T_HAZMATClass_SharedTicketDetails"), "HazmatDisplay", () => ClickEditHazmatClass.Invoke(this, null), false, "CanEdit");
            }


        }

        /// <summary>
        /// Bound counterpart of AddUnboundEditable. It adds a caption, a bound value label and a
        /// button whose text is bound to the same property, so both follow the model, and
        /// editBinding chooses which one shows.
        /// </summary>
        private Grid AddEditableLeftRight(string labelName, string binding, Action editClicked, bool hideIfNull = false, string editBinding = "CanEdit")
        {
            Grid leftRight;
            // With hideIfNull, the value binding also drives the row's visibility through the
            // shared converter.
            if (hideIfNull)
            {
                leftRight = adder.AddBoundLeftRightField(labelName, binding, null, binding, stringToVisibilityConverter);
            }
            else
            {
                leftRight = adder.AddBoundLeftRightField(labelName, binding, null, null, null);
            }

            // The value label is hidden while editing is allowed, leaving the button in its cell.
            leftRight.Children[1].SetBinding(IsVisibleProperty, editBinding, converter: new InverterConverter());

            var button = new StyledButton();
            button.SetBinding(IsVisibleProperty, editBinding);
            button.SetBinding(Button.TextProperty, binding);
            button.BackgroundColor = Styling.EditableFieldLinkBackgroundColor;
            // Bound rows fix the button height at 56, while buttons from AddUnboundEditable set no
            // height.
            button.HeightRequest = 56;
            if (editClicked != null)
            {
                button.Clicked += (not, used) => editClicked();
            }

            // Placed at column 1, row 0, over the value label's cell.
            leftRight.Children.Add(button, 1, 0);

            // Returning the grid lets callers add another binding to it, as AddWitnessDetails
            // does.
            return leftRight;
        }

        /// <summary>
        /// Runs the same sequence as BuildIxleRiaView: the common pass, then optional pumper
        /// reviews, then comments and delivery tickets through the adder field.
        /// </summary>
        public void BuildMeteredViewForms(MeteredTicketDetailViewModel viewModel, ReadonlyDisplayAdder displayAdder, bool TicketIsSubmitted = true)
        {
            BuildTicketViewCommon(viewModel, displayAdder, TicketIsSubmitted);
            if (viewModel.ShowPumperReviewValues)
            {
                AddPumperReviews(viewModel, adder);
            }

            AddAllComments(viewModel, "");
            AddDeliveryTickets(viewModel, adder);
        }

        private void AddMeterValues(TicketDetailViewModel viewModel, string automationIdPrefix)
        {
            // The meter name row is skipped only for truck meters when ShowUnknownTruckMeters is
            // false, and a null name shows the localized unknown text.
            if (viewModel.IxleRiaMeasurementMethod != IxleRiaMeasurementMethod.TruckMeter || viewModel.ShowUnknownTruckMeters)
            {
                AddUnboundEditable(Strings.Get("T_MeterName_MeterDetails"), viewModel.MeterName ?? Strings.Get("T_Unknown_MeterDetails"), () => ClickEditMeter.Invoke(this, null), automationIdPrefix);
            }

            // The transaction number row is always added and raises ClickEditMeterValues.
            AddUnboundEditable(Strings.Get("T_MeterTransaction_MeterDetails"), viewModel.MeterTransactionNumber, () => ClickEditMeterValues.Invoke(this, null), automationIdPrefix);
            // Each measure row appears only when its value is present; the same check is repeated
            // inside AddEditableNullableFieldIfHasValue.
            if (viewModel.MeterMeasure.GrossVolume.HasValue)
            {
                string grossLabel = null;
                // Solid body measures label the gross value in gallons and barrel straps in
                // barrels, and every other type uses the generic volume label. The net label below
                // follows the same choice.
                if (viewModel.MeterMeasure.MeterMeasureTypeId == MeterMeasureTypeEnum.SolidBodyMeasure)
                {
                    grossLabel = Strings.Get("T_GrossGallons_MeterDetails");
                }
                else if (viewModel.MeterMeasure.MeterMeasureTypeId == MeterMeasureTypeEnum.BarrelsStrap)
                {
                    grossLabel = Strings.Get("T_GrossBarrels_MeterDetails");
                }
                else
                {
                    grossLabel = Strings.Get("T_GrossVolume_MeterDetails");
                }
                // The decimal count comes from the matching MeterMeasureValue entry, so each
                // measure keeps its own precision.
                AddEditableNullableFieldIfHasValue(grossLabel, viewModel.MeterMeasure.GrossVolume, () => ClickEditMeterValues.Invoke(this, null), automationIdPrefix, MeterMeasureValue.GrossVolume.NumberOfDecimals);
            }
            if (viewModel.MeterMeasure.NetVolume.HasValue)
            {
                string netLabel = null;
                if (viewModel.MeterMeasure.MeterMeasureTypeId == MeterMeasureTypeEnum.SolidBodyMeasure)
                {
                    netLabel = Strings.Get("T_NetGallons_MeterDetails");
                }
                else if (viewModel.MeterMeasure.MeterMeasureTypeId == MeterMeasureTypeEnum.BarrelsStrap)
                {
                    netLabel = Strings.Get("T_NetBarrels_MeterDetails");
                }
                else
                {
                    netLabel = Strings.Get("T_NetVolume_MeterDetails");
                }
                AddEditableNullableFieldIfHasValue(netLabel, viewModel.MeterMeasure.NetVolume, () => ClickEditMeterValues.Invoke(this, null), automationIdPrefix, MeterMeasureValue.NetVolume.NumberOfDecimals);
            }
            if (viewModel.MeterMeasure.OpenMeter.HasValue)
            {
                AddEditableNullableFieldIfHasValue(Strings.Get("T_OpeningMeterReading_MeterDetails"), viewModel.MeterMeasure.OpenMeter, () => ClickEditMeterValues.Invoke(this, null), automationIdPrefix, MeterMeasureValue.OpenReading.NumberOfDecimals);
            }
            if (viewModel.MeterMeasure.CloseMeter.HasValue)
            {
                AddEditableNullableFieldIfHasValue(Strings.Get("T_Closing Meter Reading_MeterDetails"), viewModel.MeterMeasure.CloseMeter, () => ClickEditMeterValues.Invoke(this, null), automationIdPrefix, MeterMeasureValue.CloseReading.NumberOfDecimals);
            }
            if (viewModel.MeterMeasure.ObsGravity.HasValue)
            {
                AddEditableNullableFieldIfHasValue(Strings.Get("T_ObsGravity_MeterDetails"), viewModel.MeterMeasure.ObsGravity, () => ClickEditMeterValues.Invoke(this, null), automationIdPrefix, MeterMeasureValue.ObservedGravity.NumberOfDecimals);
            }
            if (viewModel.MeterMeasure.ActualGravity.HasValue)
            {
                AddEditableNullableFieldIfHasValue(Strings.Get("T_CorrectedGravity_MeterDetails"), viewModel.MeterMeasure.ActualGravity, () => ClickEditMeterValues.Invoke(this, null), automationIdPrefix, MeterMeasureValue.CorrectedGravity.NumberOfDecimals);
            }
            if (viewModel.MeterMeasure.SpecificGravity.HasValue)
            {
                AddEditableNullableFieldIfHasValue(Strings.Get("T_SpecificGravity_MeterDetails"), viewModel.MeterMeasure.SpecificGravity, () => ClickEditMeterValues.Invoke(this, null), automationIdPrefix, MeterMeasureValue.SpecificGravity.NumberOfDecimals);
            }
            if (viewModel.MeterMeasure.ObsTemperature.HasValue)
            {
                AddEditableNullableFieldIfHasValue(Strings.Get("T_ObsTemp_MeterDetails"), viewModel.MeterMeasure.ObsTemperature, () => ClickEditMeterValues.Invoke(this, null), automationIdPrefix, MeterMeasureValue.ObservedTemperature.NumberOfDecimals);
            }
            if (viewModel.MeterMeasure.AverageTemp.HasValue)
            {
                AddEditableNullableFieldIfHasValue(Strings.Get("T_AverageTemp_MeterDetails"), viewModel.MeterMeasure.AverageTemp, () => ClickEditMeterValues.Invoke(this, null), automationIdPrefix, MeterMeasureValue.AverageTemperature.NumberOfDecimals);
            }
            if (viewModel.MeterMeasure.Bsw.HasValue)
            {
                AddEditableNullableFieldIfHasValue(Strings.Get("T_BSW_MeterDetails"), viewModel.MeterMeasure.Bsw, () => ClickEditMeterValues.Invoke(this, null), automationIdPrefix, MeterMeasureValue.BswPercent.NumberOfDecimals);
            }
            if (viewModel.MeterMeasure.MeterFactor.HasValue)
            {
                AddEditableNullableFieldIfHasValue(Strings.Get("T_MeterFactor_MeterDetails"), viewModel.MeterMeasure.MeterFactor, () => ClickEditMeterValues.Invoke(this, null), automationIdPrefix, MeterMeasureValue.MeterFactor.NumberOfDecimals);
            }
        }

        /// <summary>
        /// Adds a fixed-text editable row for a nullable decimal, formatted to the given number of
        /// decimals; a null value adds nothing.
        /// </summary>
        private void AddEditableNullableFieldIfHasValue(string fieldName, decimal? fieldValue, Action action, string automationId, int? numberOfDecimals = null)
        {
            if (fieldValue != null)
            {
                string text;
                // Without a decimal count the value keeps its own scale, so 12.50 prints as
                // "12.50".
                if (numberOfDecimals == null)
                {
                    var value = fieldValue.Value;
                    text = value.ToString();
                }
                else
                {
                    // Math.Round on a decimal uses banker's rounding: with 2 decimals, 2.345
                    // becomes 2.34 and 1234.5678 becomes 1234.57, which "n2" then prints as
                    // "1,234.57" in an en-US culture.
                    decimal value = System.Math.Round(fieldValue.Value, numberOfDecimals.Value);
                    text = value.ToString("n" + numberOfDecimals.Value.ToString());
                }

                // The text is fixed at build time, and a tap runs the given action.
                AddUnboundEditable(fieldName, text, action, automationId);
            }
        }
    }
}
