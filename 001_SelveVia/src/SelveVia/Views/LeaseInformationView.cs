/*
 * Shows a lease's details read-only, bound to a LeaseViewViewModel supplied as BindingContext.
 * Below the details come a barcode verification panel, a turn-by-turn directions toggle and a
 * LatLongRefreshableDisplay. Fields are added through ReadonlyDisplayAdder in the order they
 * appear, some with a visibility flag from the view model. The barcode panel's scan click is
 * re-raised as VerifyTankBarcodeScanClicked for the owner. RefreshLatLong lets the owner start the
 * location lookup.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;

using SelveVia.Content;
using SelveVia.Forms.Views;
using SelveVia.Managers;
using SelveVia.ViewModels;

using Xamarin.Essentials;
using SelveVia.Interfaces;
using static SelveVia.Views.LeaseInformationView;

namespace SelveVia.Views
{
    public class LeaseInformationView : StackLayout
    {
        /// <summary>
        /// String constants used as the AutomationId values of the directions button and the
        /// directions text, so both can be found by those ids.
        /// </summary>
        public class Ids
        {
            public const String DirectionAndNotesButton = "DirectionAndNotesButton";
            public const String DirectionAndNotesText = "DirectionAndNotesText";
        }

        private LatLongRefreshableDisplay latLongDisplay;

        /// <summary>
        /// Raised with this view as sender and null arguments whenever the embedded panel's
        /// ScanClicked fires.
        /// </summary>
        public event EventHandler VerifyTankBarcodeScanClicked;

        public LeaseInformationView()
        {
            ReadonlyDisplayAdder readonlyDisplayAdder = new ReadonlyDisplayAdder { StackLayout = this };
            readonlyDisplayAdder.AddBoundTopBottomField(Strings.Get("T_LeasePadName_LeaseInfoPage"), nameof(LeaseViewViewModel.WellName));
            // Tank number and tank capacity share ShowTankValues, while the meter row uses
            // ShowMeterValues.
            readonlyDisplayAdder.AddBoundLeftRightField(Strings.Get("T_TankNumber_LeaseInfoPage"), nameof(LeaseViewViewModel.TankName), showBindingField: nameof(LeaseViewViewModel.ShowTankValues));
            readonlyDisplayAdder.AddBoundLeftRightField(Strings.Get("T_TankCapacity_LeaseInfoPage"), nameof(LeaseViewViewModel.TankCapacity), showBindingField: nameof(LeaseViewViewModel.ShowTankValues));
            readonlyDisplayAdder.AddBoundLeftRightField(Strings.Get("T_Meter_LeaseInfoPage"), nameof(LeaseViewViewModel.MeterName), showBindingField: nameof(LeaseViewViewModel.ShowMeterValues));

            readonlyDisplayAdder.AddBoundLeftRightField(Strings.Get("T_FederalTribalNumber_LeaseInfoPage"), nameof(LeaseViewViewModel.FederalTribalName));
            readonlyDisplayAdder.AddBoundLeftRightField(Strings.Get("T_StateIdentifierNumber_LeaseInfoPage"), nameof(LeaseViewViewModel.StateIdentifier));
            readonlyDisplayAdder.AddBoundLeftRightField(Strings.Get("T_LegalDescription_LeaseInfoPage"), nameof(LeaseViewViewModel.LegalDescription));
            readonlyDisplayAdder.AddBoundLeftRightField(Strings.Get("T_FieldName_LeaseInfoPage"), nameof(LeaseViewViewModel.FieldName));
            readonlyDisplayAdder.AddBoundTopBottomField(Strings.Get("T_FieldOperator_LeaseInfoPage"), nameof(LeaseViewViewModel.FieldOperator));
            readonlyDisplayAdder.AddBoundLeftRightField(Strings.Get("T_County_LeaseInfoPage"), nameof(LeaseViewViewModel.County));
            readonlyDisplayAdder.AddBoundLeftRightField(Strings.Get("T_State_LeaseInfoPage"), nameof(LeaseViewViewModel.State));

            readonlyDisplayAdder.AddBoundLeftRightField(Strings.Get("T_WellLatLong_LeaseInfoPage"), nameof(LeaseViewViewModel.WellLatAndLon), showBindingField: nameof(LeaseViewViewModel.ShowWellLatLong));

            VerifyByScanningBarcodeView verifyByScanningBarcodeView = new VerifyByScanningBarcodeView();
            verifyByScanningBarcodeView.SetBinding(IsVisibleProperty, nameof(LeaseViewViewModel.ShowVerifyByScanningBarcode));
            verifyByScanningBarcodeView.ScanClicked += (sender, e) => VerifyTankBarcodeScanClicked.Invoke(this, null); ;
            Children.Add(verifyByScanningBarcodeView);

            StyledButton turnByTurnButton = new StyledButton();
            turnByTurnButton.SetBinding(IsVisibleProperty, nameof(LeaseViewViewModel.ShowTurnByTurnDirections));
            turnByTurnButton.SetBinding(Button.TextProperty, nameof(LeaseViewViewModel.TurnByTurnButtonText));
            turnByTurnButton.AutomationId = Ids.DirectionAndNotesButton;
            // Flips ShowTurnByTurnText, which the label below binds to for its visibility. This
            // assumes BindingContext is a LeaseViewViewModel.
            turnByTurnButton.Clicked += (sender, e) =>
            {
                LeaseViewViewModel viewModel = BindingContext as LeaseViewViewModel;
                viewModel.ShowTurnByTurnText = !viewModel.ShowTurnByTurnText;
            };
            Children.Add(turnByTurnButton);

            var turnByTurnLabel = new StyledLabel();
            turnByTurnLabel.SetBinding(Label.TextProperty, nameof(LeaseViewViewModel.TurnByTurnDirections));
            turnByTurnLabel.SetBinding(IsVisibleProperty, nameof(LeaseViewViewModel.ShowTurnByTurnText));
            turnByTurnLabel.AutomationId = Ids.DirectionAndNotesText;
            Children.Add(turnByTurnLabel);

            // Kept in a field for RefreshLatLong. It inherits this view's BindingContext, so its
            // Refresh requires that context to be null or to implement IUserLatLong.
            latLongDisplay = new LatLongRefreshableDisplay();
            Children.Add(latLongDisplay);
        }

        /// <summary>
        /// Delegates to the display's Refresh, which returns at once when there is no context or a
        /// lat/long is already saved.
        /// </summary>
        public async Task RefreshLatLong()
        {
            await latLongDisplay.Refresh();
        }
    }
}
