/*
 * Hosts a ManualEntryView that offers selection by well, tank, meter, barcode or nearby well. Each
 * of the view's events is re-raised as this page's own Func<Task> event for the surrounding flow
 * to handle. The layout is built once in the constructor. OnAppearing clears the view model's
 * chosen nearby well so that an earlier choice does not carry over.
 */
using System;
using System.Threading.Tasks;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.ViewModels;
using SelveVia.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SelveVia.Pages
{
    public class WellTankMeterBarcodeSelectionPage : FlowPageBase
    {
        public ManualEntryViewModel ViewModel
        {
            get { return BindingContext as ManualEntryViewModel; }
        }

        public new class Ids : FlowPageBase.Ids
        {
            public const string SelectByWellButton = "SelectByWellButton";
            public const string SelectByTankButton = "SelectByTankButton";
            public const string ScanBarcodeButton = "ScanBarcodeButton";
            public const string TankBarcodeEntry = "TankBarcodeEntry";

            public const string SearchByWellTankRadio = "SearchByWellTankRadio";
            public const string ScanBarcodeRadio = "ScanBarcodeRadio";
            public const string FindNearbyWellsRadio = "FindNearbyWellsRadio";
        }

        public WellTankMeterBarcodeSelectionPage() : base(true, false, true)
        {
            CreateLayout();
        }

        public event Func<Task> SelectByWellClicked;
        public event Func<Task> SelectByTankClicked;
        public event Func<Task> SelectByMeterClicked;
        public event Func<Task> BarcodeNextClicked;
        public event Func<Task> NearbyWellSelected;

        private ManualEntryView manualEntryView;

        private void CreateLayout()
        {
            manualEntryView = new ManualEntryView();

            // These forwarders call the page events with no null check, so each one needs a
            // subscriber before the user taps. A tap with no subscriber throws
            // NullReferenceException.
            manualEntryView.SelectByTankClicked += () => SelectByTankClicked();
            manualEntryView.SelectByWellClicked += () => SelectByWellClicked();
            manualEntryView.SelectByMeterClicked += () => SelectByMeterClicked();
            manualEntryView.BarcodeNextClicked += () => BarcodeNextClicked();
            // Only the nearby-well forwarder checks for a subscriber, and it awaits the handler's
            // Task rather than just returning it.
            manualEntryView.NearbyWellSelected += async () =>
            {
                if(NearbyWellSelected != null)
                    await NearbyWellSelected();
            };

            MainStackLayout.Children.Add(manualEntryView);

            
            AddGap();
            AddBackButton();
        }

        /// <summary>
        /// Runs each time the page is shown. If the binding context is not a ManualEntryViewModel,
        /// it does nothing.
        /// </summary>
        protected override void OnAppearing()
        {
            if(ViewModel != null)
                ViewModel.SelectedNearbyWell = null;
        }
    }
}
