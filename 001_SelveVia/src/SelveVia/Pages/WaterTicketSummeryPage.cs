/*
 * Builds a read-only water ticket summary whose fields are bound by property name to the binding
 * context, which is expected to be a WaterTicketSummeryViewModel. The constructor points the
 * ReadonlyDisplayAdder at MainStackLayout before building anything. As a result, rows from the
 * adder and labels added directly land in one stack in call order: the header grid, the ticket
 * section, the delivery section, then the Back/Next buttons. Optional rows and the delivery
 * section are built once and then shown or hidden through boolean properties on the view model.
 */
using System;
using System.Threading.Tasks;
using SelveVia.Forms;
using SelveVia.Forms.Views;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.Views;
using SelveVia.ViewModels;
using Xamarin.Forms;

namespace SelveVia.Pages
{
    public class WaterTicketSummeryPage : FlowPageBase
    {
        public WaterTicketSummeryPage() : base(true, true, true)
        {
            // This must run before CreateLayout, because every adder row goes into
            // adder.StackLayout. The field initializer has already created the adder by this
            // point.
            adder.StackLayout = MainStackLayout;
            CreateLayout();
        }

        public WaterTicketSummeryViewModel ViewModel
        {
            // Returns null when the binding context is some other type. The string bindings below
            // do not depend on this property.
            get { return BindingContext as WaterTicketSummeryViewModel; }
        }

        public event Func<Task> NextClicked;

        ReadonlyDisplayAdder adder = new ReadonlyDisplayAdder();

        private void CreateLayout()
        {
            CreateTopUi();
            CreateMiddleUi();
            CreateDeliveryUi();
            CreateBottomUi();
        }

        private void CreateTopUi()
        {
            Grid grid = new Grid();

            // The inner grid puts the sent check mark in row 0 and its label below it in row 1 of
            // a single column.
            Grid innerGrid = new Grid();
            innerGrid.AddColumn(GridLength.Auto);
            innerGrid.AddRow(GridLength.Auto);

            Image checkMarkImage = new Image();
            checkMarkImage.SetBinding(Image.SourceProperty, "SentImageSource");
            checkMarkImage.HeightRequest = 30;
            checkMarkImage.WidthRequest = 30;
            innerGrid.Children.Add(checkMarkImage);

            StyledLabel isSentLabel = new StyledLabel();
            isSentLabel.SetBinding(Label.TextProperty, "SentLabelText");
            isSentLabel.AutomationId = "IsSentLabel";

            innerGrid.Children.Add(isSentLabel, 0, 1);

            innerGrid.HorizontalOptions = LayoutOptions.Start;

            grid.Children.Add(innerGrid);

            StyledLabel summeryLabel = new StyledLabel();
            summeryLabel.Text = "Ticket Summery";

            summeryLabel.FontSize = Styling.LargeFontSize;


            // Column 1, row 0 places the summary title to the right of the sent indicator.
            grid.Children.Add(summeryLabel, 1, 0);

            MainStackLayout.Children.Add(grid);
        }

        private void CreateMiddleUi()
        {
            // adder.StackLayout is MainStackLayout, so this sets the spacing for the whole page,
            // including the header grid already added.
            adder.StackLayout.Spacing = 10;

            StyledLabel ticketLabel = new StyledLabel()
            {
                Text = "Ticket",
                FontSize = Styling.LargeFontSize,
                HorizontalOptions = LayoutOptions.Center
            };

            MainStackLayout.Children.Add(ticketLabel);

            // The title comes from a localized string lookup, while the value is bound to
            // TicketNumber.
            adder.AddBoundLeftRightField(
                title: Strings.Get("T_WaterTicketSelveviaNum_WaterDetails"), 
                property: "TicketNumber");
            adder.AddBoundLeftRightField(title: "Tank", property: "TankDisplay");
            adder.AddBoundLeftRightField(title: "Gross Barrels", property: "GrossBarrelsDisplay");
            adder.AddBoundLeftRightField(title: "Product Type", property: "ProductTypeDisplay");
            // Rows with showBindingField stay in the layout and are shown or hidden by the named
            // boolean on the view model.
            adder.AddBoundLeftRightField(title: "Destination", property: "DestinationDisplay", showBindingField: "ShowDestination");
            adder.AddBoundLeftRightField(title: "Facility Operator", property: "FacilityOperatorDisplay", showBindingField: "ShowFacilityOperator");
            adder.AddBoundLeftRightField(title: "Destination Well", property: "DestintionWellDisplay", showBindingField: "ShowDestinationWell");
            adder.AddBoundLeftRightField(title: "Destination Tank", property: "DestinationTankDisplay", showBindingField: "ShowDestinationTank");
        }

        private void CreateDeliveryUi()
        {
            StyledLabel deliveryLabel = new StyledLabel()
            {
                Text = "Delivery Ticket",
                FontSize = Styling.LargeFontSize,
                HorizontalOptions = LayoutOptions.Center
            };
            
            // The heading shares ShowDeliverySection with the delivery number row, so the two hide
            // together. The timing and barrel rows each have their own flags.
            deliveryLabel.SetBinding(IsVisibleProperty, "ShowDeliverySection");

            MainStackLayout.Children.Add(deliveryLabel);

            adder.AddBoundLeftRightField(
                title: Strings.Get("T_Title_DeliveryTicket"), 
                property: "DeliveryTicketNumber",
                showBindingField: "ShowDeliverySection");
            adder.AddBoundLeftRightField(title: "Start Unloading", property: "StartUnloadingDisplay", showBindingField: "ShowStartEndDeliveryTimes");
            adder.AddBoundLeftRightField(title: "Stop Unloading", property: "StopUnloadingDisplay", showBindingField: "ShowStartEndDeliveryTimes");
            adder.AddBoundLeftRightField(title: "Barrels", property: "DeliveryBarrelsDisplay", showBindingField: "ShowDeliveryBarrels");
        }

        private void CreateBottomUi()
        {
            // NextClicked has no null check, so a tap with no subscriber throws
            // NullReferenceException.
            AddBackNextButtons(() => NextClicked());
        }
    }
}
