/*
 * Builds a read-only details panel for a gauger ticket by appending labelled rows to this
 * StackLayout. Each row is bound by a property-name string to whatever view model arrives as the
 * BindingContext. The constructor gives the layout to one ReadonlyDisplayAdder and adds rows in a
 * fixed order: plain left-right fields, then seal rows, then comment boxes with the witness email
 * among them. Seal and comment rows bind their visibility to the same property they display,
 * through one shared StringToVisibleNullConverter, so that converter's result decides whether each
 * row appears. On-screen order is call order.
 */
using System;
using SelveVia.ViewModels;
using Xamarin.Forms;

namespace SelveVia.Views
{
    public class GaugerTicketDetailsView : StackLayout
    {
        /// <summary>
        /// Cast with as, so this is null when the binding context is unset or holds another type.
        /// </summary>
        private GaugerTicketDetailsViewModel ViewModel => BindingContext as GaugerTicketDetailsViewModel;

        /// <summary>
        /// Each constant has the same text as a label literal passed in the constructor or
        /// AddSeals. Those calls use the literals, not these constants, so changing a label's text
        /// means editing both places.
        /// </summary>
        public class Ids
        {
            public const string GaugerSelveviaNumber = "Gauger SelveVia #";
            public const string LoadRequestNumber = "Load Request SelveVia #";
            public const string OrderNumber = "Load Request Order #";
            public const string Marketer = "Marketer";
            public const string AcceptedRejected = "Accepted/Rejected";
            public const string LeaseName = "Lease Name";
            public const string Field = "Field";
            public const string TankNumber = "Tank Number";
            public const string CrudeType = "Crude Type";
            public const string TankSize = "Tank Size";
            public const string LookupDate = "Lookup Date";
            public const string SaveDate = "Save Date";
            public const string ObsGravity = "Obs. Gravity";
            public const string ObsTemp = "Obs. Temp";
            public const string BSWPercentage = "BSW %";
            public const string BSWDepth = "BS&W Depth";
            public const string OpenTank = "Open Tank";
            public const string OpenTankTemp = "Open Tank Temp";
            public const string Comments = "Comments";
            public const string Witness = "Witness";
            public const string WitnessEmail = "Witness Email";
            public const string TankDisagreement = "Tank Disagreement";

            public const string OpenSalesSeal = "Open Sale Seal";
            public const string CloseProductionSeal = "Close Production Seal";
            public const string ExistingProductionSeal = "Existing Production Seal";
            public const string CloseSalesSeal = "Close Sale Seal";
            public const string OpenProductionEndingSeal = "Open Production Ending Seal";
            public const string ExistingLeftEqualizingOverflow = "Existing Left Equalizing/Overflow";
            public const string CloseLeftEqualizingOverflow = "Close Left Equalizing/Overflow";
            public const string ExistingRightEqualizingOverflow = "Existing Right Equalizing/Overflow";
            public const string CloseRightEqualizingOverflow = "Close Right Equalizing/Overflow";
            public const string ExistingDrainSeal = "Existing Drain Seal";
            public const string ExistingRecycleSeal = "Existing Recycle Seal";
            public const string OpenLeftEqualizingOverflow = "Open Left Equalizing/Overflow";
            public const string OpenRightEqualizingOverflow = "Open Right Equalizing/Overflow";
        }

        /// <summary>
        /// The adder appends every row to the layout assigned to it. The converter instance is
        /// shared by every seal and comment-box visibility binding in this view.
        /// </summary>
        private ReadonlyDisplayAdder adder = new ReadonlyDisplayAdder();
        private Forms.ValueConverters.StringToVisibleNullConverter converter = new Forms.ValueConverters.StringToVisibleNullConverter();


        public GaugerTicketDetailsView()
        {
            // This must come before any Add call, because the adder appends rows to this layout.
            adder.StackLayout = this;

            adder.AddBoundLeftRightField("Gauger SelveVia #", "SelveViaTicketNumber");
            adder.AddBoundLeftRightField("Load Request SelveVia #", "LoadRequestNumber");
			adder.AddBoundLeftRightField("Load Request Order #", "LoadRequestOrderNumber", null, "LoadRequestOrderNumber", new Forms.ValueConverters.StringToVisibleNullConverter());
            adder.AddBoundLeftRightField("Marketer", "MarketingCompanyName");
            adder.AddBoundLeftRightField("Accepted/Rejected", "AcceptedOrRejected");
            adder.AddBoundLeftRightField("Lease Name", "LeaseName");
            adder.AddBoundLeftRightField("Field", "Field");
            adder.AddBoundLeftRightField("Tank Number", "TankNumber");
            adder.AddBoundLeftRightField("Crude Type", "CrudeType");
            adder.AddBoundLeftRightField("Tank Size", "TankSize");
            adder.AddBoundLeftRightField("Lookup Date", "LookupDate");
            adder.AddBoundLeftRightField("Save Date", "SaveDate", null, "HasSaveDate");
            adder.AddBoundLeftRightField("Obs. Gravity", "ObsGravity");
            adder.AddBoundLeftRightField("Obs. Temp", "ObsTemperature");
            adder.AddBoundLeftRightField("BSW %", "BswPercentage");
            adder.AddBoundLeftRightField("BS&W Depth", "BswDepth");
            adder.AddBoundLeftRightField("Open Tank", "OpenTankHeight");
            adder.AddBoundLeftRightField("Open Tank Temp", "OpenTankTemperature");

            AddSeals();

            AddCommentBox("Comments", "Comments");
            AddCommentBox("Witness", "Witness");
            // The cast gives the null a type, so the compiler picks the overload whose fourth
            // parameter is an IValueConverter. WitnessEmailExists goes in the slot that other
            // calls use for a second path.
            adder.AddBoundTopBottomField("Witness Email", "SendToWitnessEmail", "WitnessEmailExists", (IValueConverter)null);
            AddCommentBox("Tank Disagreement", "TankDisagreementComments");
        }

        /// <summary>
        /// Display order follows call order. The Open Sale Seal row is first, the existing and
        /// close seals come next, and the two Open Equalizing/Overflow rows are last.
        /// </summary>
        private void AddSeals()
        {

            AddSeal("Open Sale Seal", "OpenSalesSeal");
            AddSeal("Existing Production Seal", "ExistingProductionSeal");
            AddSeal("Close Production Seal", "CloseProductionSeal");

            AddSeal("Existing Left Equalizing/Overflow", "ExistingEqualizingOverflowLeftSeal");
            AddSeal("Close Left Equalizing/Overflow", "CloseEqualizingOverflowLeftSeal");
            AddSeal("Existing Right Equalizing/Overflow", "ExistingEqualizingOverflowRightSeal");
            AddSeal("Close Right Equalizing/Overflow", "CloseEqualizingOverflowRightSeal");
            AddSeal("Existing Drain Seal", "ExistingDrainSeal");
            AddSeal("Existing Recycle Seal", "ExistingRecycleSeal");


            AddSeal("Close Sale Seal", "CloseSalesSeal");
            AddSeal("Open Production Ending Seal", "OpenProductionEndingSeal");

            AddSeal("Open Left Equalizing/Overflow", "OpenEqualizingOverflowEndingLeftSeal");
            AddSeal("Open Right Equalizing/Overflow", "OpenEqualizingOverflowEndingRightSeal");
        }

        /// <summary>
        /// The binding string is used both for the displayed value and for the visibility of the
        /// row and its value label. A single property therefore controls whether the seal shows at
        /// all.
        /// </summary>
        private void AddSeal(string labelText, string binding)
        {
            adder.AddBoundTopBottomField(labelText, binding, out var valueLabel, out var labelHolder);
            labelHolder.SetBinding(IsVisibleProperty, binding, converter: converter); // Binding only the inner label does not hide the holder, so both are bound
            valueLabel.SetBinding(IsVisibleProperty, binding, converter: converter);
        }

        /// <summary>
        /// The header and the multiline value are bound through the same converter to the same
        /// path, so the label and its text always show or hide together.
        /// </summary>
        private void AddCommentBox(string labelText, string binding)
        {
            adder.AddMultiline(labelText, binding, out var header, out var value);
            header.SetBinding(IsVisibleProperty, binding, converter: converter);
            value.SetBinding(IsVisibleProperty, binding, converter: converter);
        }
    }
}
