/*
 * Builds a read-only details screen for a load request out of Xamarin.Forms views whose bindings
 * name properties of LoadRequestDetailViewModel and are resolved against whatever BindingContext
 * the view gets later. The constructor points a ReadonlyDisplayAdder at this layout and runs the
 * static AddCommonLoadRequestDetails, which stacks a proving-load banner, a date warning block and
 * a long run of label/value rows. The comment rows depend on flags and lists in the view model, so
 * they are appended only when the binding context changes to a LoadRequestDetailViewModel. The
 * nested Ids class groups string constants under one name.
 */
using System;

using Xamarin.Forms;

using SelveVia.ViewModels;
using SelveVia.Forms;
using SelveVia.Forms.ValueConverters;
using SelveVia.Managers;
using SelveVia.Forms.Views;

namespace SelveVia.Views
{
	/// <summary>
	/// Inherits StackLayout so every row the adder creates is appended as a vertical child, in the
	/// order the add calls run.
	/// </summary>
	public class LoadRequestDetailsView : StackLayout
	{
        /// <summary>
        /// Uses an "as" cast, so this is null both when there is no binding context and when the
        /// context is some other type.
        /// </summary>
        private LoadRequestDetailViewModel ViewModel => BindingContext as LoadRequestDetailViewModel;

        /// <summary>
        /// Field initializers for converter and adder run before this body, so adder already exists
        /// when its StackLayout is assigned.
        /// </summary>
        public LoadRequestDetailsView()
		{
            // Subscribed before any rows are added so the comment section is built as soon as a
            // context arrives; the static rows need no context to be created.
            BindingContextChanged += HandleBindingContextChanged;
            // Must come before AddCommonLoadRequestDetails, which adds the banner and warning
            // straight to adder.StackLayout.
            adder.StackLayout = this;

            AddCommonLoadRequestDetails(adder);
		}

        /// <summary>
        /// Public and static so any caller can fill its own layout, given an adder whose
        /// StackLayout is already set. Every binding is only a property name, so nothing here reads
        /// the view model; values appear once a BindingContext is present on the layout.
        /// </summary>
        public static void AddCommonLoadRequestDetails(ReadonlyDisplayAdder adder)
        {
            // One converter instance of each kind is shared by every row below that passes it in.
            StringToVisibleNullConverter nullConverter = new StringToVisibleNullConverter();
            BoolToYesNoConverter boolConverter = new BoolToYesNoConverter();

            // The banner is added first so it sits at the top of the layout, above the date
            // warning and all field rows.
            AddProvingLoadNotification(adder.StackLayout);

            // The helper builds the view but does not add it, so it is added here to keep its
            // place right after the banner.
            View dateInformation = AddDateRelatedInformationAndIcon();
            adder.StackLayout.Children.Add(dateInformation);

            // Rows that pass showBindingField have their visibility tied to a separate Show* flag
            // on the view model rather than to the value itself.
            adder.AddBoundLeftRightField(
                Strings.Get("T_NumberOfLoads_LoadRequestDetails"),
                nameof(LoadRequestDetailViewModel.NumberOfLoadsToCreate),
                showBindingField: nameof(LoadRequestDetailViewModel.ShowNumberOfLoadsToCreate));

            adder.AddBoundLeftRightField(
                Strings.Get("T_OrderNumber_SharedTicketDetails"),
                nameof(LoadRequestDetailViewModel.OrderNumber));

            adder.AddBoundLeftRightField(
                Strings.Get("T_LoadRequestNumber_LoadRequestDetails"),
                nameof(LoadRequestDetailViewModel.LoadRequestNumberOrId));

            // A bool property is shown through BoolToYesNoConverter rather than as the raw value.
            adder.AddBoundLeftRightField(
                Strings.Get("T_PriorityLoad_LoadRequestDetails"),
                nameof(LoadRequestDetailViewModel.IsPriorityLoad),
                boolConverter);

            adder.AddBoundLeftRightField(
                Strings.Get("T_OilOrWater_LoadRequestDetails"),
                nameof(LoadRequestDetailViewModel.OilOrWater));

            adder.AddBoundLeftRightField(
                Strings.Get("T_Producer_LoadRequestDetails"),
                nameof(LoadRequestDetailViewModel.Producer),
                showBindingField: nameof(LoadRequestDetailViewModel.ShowProducer));

            adder.AddBoundLeftRightField(
                Strings.Get("T_WellLabel_LoadRequestDetails"),
                nameof(LoadRequestDetailViewModel.Well));

            // This five-argument form passes the same property name twice, the second time with
            // nullConverter, instead of a separate Show* flag; many of the rows below follow the
            // same pattern.
            adder.AddBoundLeftRightField(
                Strings.Get("T_AfeLoe_LoadRequestDetails"),
                nameof(LoadRequestDetailViewModel.AfeLoe),
                null,
                nameof(LoadRequestDetailViewModel.AfeLoe),
                nullConverter);

            adder.AddBoundLeftRightField(
                Strings.Get("T_Tank_SharedTicketDetails"),
                nameof(LoadRequestDetailViewModel.TankName),
                showBindingField: nameof(LoadRequestDetailViewModel.ShowTankName));

            adder.AddBoundLeftRightField(
                Strings.Get("T_SelveViaTankID_LoadRequestDetails"),
                nameof(LoadRequestDetailViewModel.TankId),
                showBindingField: nameof(LoadRequestDetailViewModel.ShowTankId));

            adder.AddBoundLeftRightField(
                Strings.Get("T_Meter_SharedTicketDetails"),
                nameof(LoadRequestDetailViewModel.MeterName),
                showBindingField: nameof(LoadRequestDetailViewModel.ShowMeterName));

            adder.AddBoundLeftRightField(
                Strings.Get("T_SelveViaMeterID_LoadRequestDetails"),
                nameof(LoadRequestDetailViewModel.MeterId),
                showBindingField: nameof(LoadRequestDetailViewModel.ShowMeterId));

            adder.AddBoundLeftRightField(
                Strings.Get("T_WaterTicketConfiguration_LoadRequestDetails"),
                nameof(LoadRequestDetailViewModel.TicketConfigurationName),
                showBindingField: nameof(LoadRequestDetailViewModel.ShowTicketConfiguration));

            adder.AddBoundLeftRightField(
                Strings.Get("T_CreatedBy_LoadRequestDetails"),
                nameof(LoadRequestDetailViewModel.CreatedByName),
                null,
                nameof(LoadRequestDetailViewModel.CreatedByName),
                nullConverter);

            // Like OrderNumber and LoadRequestNumberOrId, this row passes no Show* flag or
            // converter.
            adder.AddBoundLeftRightField(
                Strings.Get("T_CreatedByPhone_LoadRequestDetails"),
                nameof(LoadRequestDetailViewModel.CreatedByNumber));

            adder.AddBoundLeftRightField(
                Strings.Get("T_AvailableDate_LoadRequestDetails"),
                nameof(LoadRequestDetailViewModel.AvailableDateDisplay),
                null,
                nameof(LoadRequestDetailViewModel.AvailableDateDisplay),
                nullConverter);

            adder.AddBoundLeftRightField(
                Strings.Get("T_PullDate_LoadRequestDetails"),
                nameof(LoadRequestDetailViewModel.PullDateDisplay),
                null,
                nameof(LoadRequestDetailViewModel.PullDateDisplay),
                nullConverter);

            adder.AddBoundLeftRightField(
                Strings.Get("T_CrudeType_LoadRequestDetails"),
                nameof(LoadRequestDetailViewModel.CrudeType),
                null,
                nameof(LoadRequestDetailViewModel.CrudeType),
                nullConverter);

            adder.AddBoundLeftRightField(
                Strings.Get("T_ProductType_LoadRequestDetails"),
                nameof(LoadRequestDetailViewModel.ProductType),
                null,
                nameof(LoadRequestDetailViewModel.ProductType),
                nullConverter);

            adder.AddBoundLeftRightField(
                Strings.Get("T_EstimatedBarrels_LoadRequestDetails"),
                nameof(LoadRequestDetailViewModel.Barrels),
                null,
                nameof(LoadRequestDetailViewModel.Barrels),
                nullConverter);

            adder.AddBoundLeftRightField(
                Strings.Get("T_InchesPerDay_LoadRequestDetails"),
                nameof(LoadRequestDetailViewModel.InchesPerDayDisplay),
                null,
                nameof(LoadRequestDetailViewModel.InchesPerDayDisplay),
                nullConverter);

            adder.AddBoundLeftRightField(
                Strings.Get("T_BarrelsPerDay_LoadRequestDetails"),
                nameof(LoadRequestDetailViewModel.BarrelsPerDayDisplay),
                null,
                nameof(LoadRequestDetailViewModel.BarrelsPerDayDisplay),
                nullConverter);

            adder.AddBoundLeftRightField(
                Strings.Get("T_StrapOnCallDate_LoadRequestDetails"),
                nameof(LoadRequestDetailViewModel.StrapOnCallDate),
                null,
                nameof(LoadRequestDetailViewModel.StrapOnCallDate),
                nullConverter);

            adder.AddBoundLeftRightField(
                Strings.Get("T_TruckType_LoadRequestDetails"),
                nameof(LoadRequestDetailViewModel.TruckType),
                null,
                nameof(LoadRequestDetailViewModel.TruckType),
                nullConverter);

            adder.AddBoundLeftRightField(
                Strings.Get("T_Temperature_LoadRequestDetails"),
                nameof(LoadRequestDetailViewModel.Temperature),
                null,
                nameof(LoadRequestDetailViewModel.Temperature),
                nullConverter);

            adder.AddBoundLeftRightField(
                Strings.Get("T_Gauger_LoadRequestDetails"),
                nameof(LoadRequestDetailViewModel.GaugerRequiredDisplay),
                showBindingField: nameof(LoadRequestDetailViewModel.ShowGauger));

            adder.AddBoundLeftRightField(
                Strings.Get("T_Marketer_LoadRequestDetails"),
                nameof(LoadRequestDetailViewModel.MarketingCompanyName),
                null,
                nameof(LoadRequestDetailViewModel.MarketingCompanyName),
                nullConverter);

            adder.AddBoundLeftRightField(
                Strings.Get("T_TruckingCompanyName_SharedTicketDetails"),
                nameof(LoadRequestDetailViewModel.PrimaryTruckingCompanyName),
                null,
                nameof(LoadRequestDetailViewModel.PrimaryTruckingCompanyName),
                nullConverter);

            adder.AddBoundLeftRightField(
                Strings.Get("T_HauledBy_SharedTicketDetails"),
                nameof(LoadRequestDetailViewModel.ThirdPartyHaulingCompanyName),
                null,
                nameof(LoadRequestDetailViewModel.ThirdPartyHaulingCompanyName),
                nullConverter);

            adder.AddBoundLeftRightField(
                Strings.Get("T_DriverName_LoadRequestDetails"),
                nameof(LoadRequestDetailViewModel.TruckingDriverFullName),
                null,
                nameof(LoadRequestDetailViewModel.TruckingDriverFullName),
                nullConverter);

            adder.AddBoundLeftRightField(
                Strings.Get("T_DriverPhoneNumber_LoadRequestDetails"),
                nameof(LoadRequestDetailViewModel.TruckingDriverPhoneNumber),
                null,
                nameof(LoadRequestDetailViewModel.TruckingDriverPhoneNumber),
                nullConverter);

            adder.AddBoundLeftRightField(
                Strings.Get("T_TruckNumber_SharedTicketDetails"), 
                nameof(LoadRequestDetailViewModel.Truck),
                null,
                nameof(LoadRequestDetailViewModel.Truck),
                nullConverter);

            adder.AddBoundLeftRightField(
                Strings.Get("T_TrailerNumber_SharedTicketDetails"),
                nameof(LoadRequestDetailViewModel.TrailerNumber),
                null,
                nameof(LoadRequestDetailViewModel.TrailerNumber),
                nullConverter);

            adder.AddBoundLeftRightField(
                Strings.Get("T_DispatchDate_LoadRequestDetails"),
                nameof(LoadRequestDetailViewModel.DispatchDate));

            // Unlike the priority row this creates its own BoolToYesNoConverter and passes it by
            // name as textConverter.
            adder.AddBoundLeftRightField(
                Strings.Get("T_WitnessedLoad_LoadRequestDetails"),
                nameof(LoadRequestDetailViewModel.IsWitnessed),
                textConverter: new BoolToYesNoConverter());

            // ShowDestinationName controls both this row and the facility operator row further
            // down.
            adder.AddBoundLeftRightField(
                Strings.Get("T_Destination_SharedTicketDetails"),
                nameof(LoadRequestDetailViewModel.Destination),
                showBindingField: nameof(LoadRequestDetailViewModel.ShowDestinationName));

            adder.AddBoundLeftRightField(
                Strings.Get("T_FtacoLabel_SharedTicketDetails"),
                nameof(LoadRequestDetailViewModel.ForTheAccountOf),
                showBindingField: nameof(LoadRequestDetailViewModel.ShowDestinationForTheAccountOfName));

            adder.AddBoundLeftRightField(
                Strings.Get("T_FacilityOperator_SharedTicketDetails"),
                nameof(LoadRequestDetailViewModel.FacilityOperator),
                showBindingField: nameof(LoadRequestDetailViewModel.ShowDestinationName));

            // The destination well and destination tank rows share the ShowDestinationTank flag,
            // so they appear or hide together.
            adder.AddBoundLeftRightField(
                Strings.Get("T_DestinationWell_LoadRequestDetails"),
                nameof(LoadRequestDetailViewModel.DestinationWellName),
                showBindingField: nameof(LoadRequestDetailViewModel.ShowDestinationTank));

            adder.AddBoundLeftRightField(
                Strings.Get("T_DestinationTank_LoadRequestDetails"),
                nameof(LoadRequestDetailViewModel.DestinationTankName),
                showBindingField: nameof(LoadRequestDetailViewModel.ShowDestinationTank));
        }

        /// <summary>
        /// Creates a full-width, centered banner with yellow text on black.
        /// </summary>
        private static void AddProvingLoadNotification(StackLayout stackLayout)
        {
            var notification = new StyledLabel
            {
                TextColor = Color.Yellow,
                BackgroundColor = Color.Black,
                Text = Strings.Get("T_ThisIsAProvingLoad_LoadRequestDetails"),
                HorizontalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Center
            };

            // The banner's visibility follows IsMeterProvingLoad through the inherited binding
            // context.
            notification.SetBinding(VisualElement.IsVisibleProperty, nameof(LoadRequestDetailViewModel.IsMeterProvingLoad));

            stackLayout.Children.Add(notification);
        }

        /// <summary>
        /// Returns a StyledWarning that holds an icon and a caption, both filled from view-model
        /// bindings.
        /// </summary>
        private static View AddDateRelatedInformationAndIcon()
        {
            var outer = new StyledWarning();
            // The outer warning is shown only while ShowDateRelatedWarning is true.
            outer.SetBinding(VisualElement.IsVisibleProperty, nameof(LoadRequestDetailViewModel.ShowDateRelatedWarning));

            // No row or column is set on either child, so the icon and label share the grid's
            // single cell; the icon is pinned to the start while the label is centered over the
            // same area.
            var grid = new Grid();
            var icon = new Image();
            icon.SetBinding(Image.SourceProperty, nameof(LoadRequestDetailViewModel.IconFile));
            icon.HorizontalOptions = LayoutOptions.Start;
            grid.Children.Add(icon);

            var label = new StyledLabel();
            label.SetBinding(Label.TextProperty, nameof(LoadRequestDetailViewModel.IconLabelText));
            label.VerticalOptions = LayoutOptions.Center;
            label.HorizontalOptions = LayoutOptions.Center;
            label.HorizontalTextAlignment = TextAlignment.Center;
            label.TextColor = Styling.WarningLabelTextColor;
            grid.Children.Add(label);

            // The grid has its own visibility flag, so the warning container can be visible while
            // the icon and caption inside it are hidden by ShowInfoIcon.
            grid.SetBinding(VisualElement.IsVisibleProperty, nameof(LoadRequestDetailViewModel.ShowInfoIcon));

            outer.Content = grid;

            return outer;
        }

        /// <summary>
        /// Per-instance converter used only for the visibility bindings of the comment boxes.
        /// </summary>
        StringToVisibleNullConverter converter = new StringToVisibleNullConverter();
        /// <summary>
        /// Shared by the constructor and the comment builders; its StackLayout is set to this view
        /// in the constructor, so later rows land below the static ones.
        /// </summary>
        ReadonlyDisplayAdder adder = new ReadonlyDisplayAdder();

        /// <summary>
        /// AddMultiline hands back both the caption label and the value label through out
        /// parameters so their visibility can be bound afterwards.
        /// </summary>
        private void AddOptionallyVisibleCommentBox(string labelText, string binding)
        {
            adder.AddMultiline(labelText, binding, out StyledLabel valueLabel, out StyledLabel label);
            // Caption and value are bound to the same property through the same converter, so they
            // show or hide as a pair.
            label.SetBinding(VisualElement.IsVisibleProperty, binding, converter: converter);
            valueLabel.SetBinding(VisualElement.IsVisibleProperty, binding, converter: converter);
        }

        /// <summary>
        /// Runs on every BindingContext change; the comment section is appended below the rows
        /// added in the constructor.
        /// </summary>
        private void HandleBindingContextChanged(object sender, EventArgs e)
        {
            // The null check on BindingContext is covered by ViewModel as well, since the cast
            // yields null for a null context; together they skip any context that is not a
            // LoadRequestDetailViewModel.
            if(BindingContext != null && ViewModel != null)
            {
                // ShowOldPumperCommentView picks between one bound pumper comment box and a list
                // of comments built from ViewModel.Comments; only one of the two is added.
                if (ViewModel.ShowOldPumperCommentView)
                {
                    AddOptionallyVisibleCommentBox(Strings.Get("T_PumperComment_LoadRequestDetails"), nameof(LoadRequestDetailViewModel.PumperComment));
                }
                else
                {
                    // With an empty Comments list neither the heading nor any comment label is
                    // added.
                    if(ViewModel.Comments.Count > 0)
                    {
                        // The prefix uses the runtime type's full name with every "ViewModel"
                        // removed. For example, SelveVia.ViewModels.LoadRequestDetailViewModel
                        // becomes SelveVia.s.LoadRequestDetail, because the "ViewModel" inside
                        // "ViewModels" is also replaced, giving
                        // ID_SelveVia.s.LoadRequestDetail_Comment.
                        string prefix = $"ID_{ViewModel.GetType().ToString().Replace("ViewModel", "")}_Comment";
                        adder.AddUnboundLabel(Strings.Get("T_LoadRequestComments_LoadRequestDetails"), LayoutOptions.Center, LayoutOptions.Center);

                        // Each comment label gets the prefix plus its zero-based index, so the
                        // first two end in _Comment0 and _Comment1. The text is passed directly
                        // rather than as a binding path.
                        for(int i = 0; i < ViewModel.Comments.Count; i++)
                        {
                            adder.AddUnboundLabelForValue(
                                ViewModel.Comments[i].Comment,
                                prefix + i.ToString());
                        }
                    }
                }

                // Added outside the if/else, so the gauger comment box comes last whichever
                // comment branch ran.
                AddOptionallyVisibleCommentBox(Strings.Get("T_GaugerComment_LoadRequestDetails"), nameof(LoadRequestDetailViewModel.AssociatedGaugerTicketComments));
            }
        }

        /// <summary>
        /// Nested and public, so outside code can refer to these strings as
        /// LoadRequestDetailsView.Ids members.
        /// </summary>
        public class Ids
        {
            /// <summary>
            /// Most constants here are readable phrases; this one uses an underscore-joined form
            /// instead.
            /// </summary>
            public const string NextButton = "Next_Button";
            public const string LoadRequestNumber = "Load Request #";
            public const string OrderNumber = "Order #";
            public const string Producer = "Producer";
            public const string Well = "Well";
            public const string Tank = "Tank";
            public const string SelveViaTankId = "SelveVia Tank ID";
            public const string Truck = "Truck";
            public const string TrailerNumber = "Trailer Number";
            public const string CreatedBy = "Created By";
            public const string CreatedByPhone = "Created By Phone";
            public const string AvailableDate = "Available Date";
            public const string PullDate = "Pull Date";
            public const string CrudeType = "Crude Type";
            public const string EstimatedBarrels = "Estimated Barrels";
            public const string InchesPerDay = "Inches per Day";
            public const string BarrelsPerDay = "Barrels per Day";
            public const string StrapOnCallDate = "Strap on Call Date";
            public const string TruckType = "Truck Type";
            public const string Temperature = "Temperature";
            public const string Gauger = "Gauger";
            public const string DispatchDate = "Dispatch Date";
            public const string WitnessedLoad = "Witnessed Load?";
            public const string Destination = "Destination";
            public const string ForTheAccountOf = "For the Account of";
            public const string FacilityOperator = "Facility Operator";
            public const string PumperComment = "Pumper Comment";
            public const string LoadRequestComments = "Load Request Comments";
            public const string GaugerComment = "Gauger Comment";
        }
	}
}
