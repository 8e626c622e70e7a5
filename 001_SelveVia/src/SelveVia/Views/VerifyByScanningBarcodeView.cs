/*
 * Lays out a bound scan message and a scan button in a 70/30 two-column grid. A tap is passed on
 * as the ScanClicked event, and the subscribers do the actual scanning. The label reads
 * ScanMessage from the BindingContext this view inherits.
 */
using System;
using SelveVia.Forms.Views;
using SelveVia.Managers;
using Xamarin.Forms;

namespace SelveVia.Views
{
    public class VerifyByScanningBarcodeView : Grid
    {        
        Grid grid { get => this; }        
        public event EventHandler ScanClicked;

        public VerifyByScanningBarcodeView()
        {
            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition{ Width = new GridLength(.7, GridUnitType.Star) },
                new ColumnDefinition{ Width = new GridLength(.3, GridUnitType.Star) },
            };

            var scanMessageLabel = new StyledLabel
            {
                // NOTE: Also needed for Xamarin.UITest
                AutomationId = "",
            };
            // Resolved against the inherited BindingContext, so the hosting page's context must
            // expose ScanMessage.
            scanMessageLabel.SetBinding(Label.TextProperty, "ScanMessage");
            grid.Children.Add(scanMessageLabel);

            // Add Scan Button
            var scanButton = new StyledButton
            {
                // NOTE: Also needed for Xamarin.UITest
                AutomationId = "",
                Text = Strings.Get("T_Scan_LeaseInfoPage"),
                VerticalOptions = LayoutOptions.Center
            };
            scanButton.Clicked += HandleScanButtonClicked;
            grid.Children.Add(scanButton, column: 1, row: 0);
        }

        void HandleScanButtonClicked(object not, EventArgs used)
        {
               // Raises ScanClicked with this view as sender and null event arguments.
               ScanClicked(this, null);
        }
    }
}
