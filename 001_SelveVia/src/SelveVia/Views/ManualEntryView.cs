/*
 * Builds a stack with a mode radio group and three panels (search buttons, tank barcode entry,
 * nearby wells), each shown or hidden by a flag of the bound ManualEntryViewModel, and turns taps,
 * scans and list picks into its async events. When the binding context changes it moves its
 * PropertyChanged subscription to the new view model and keeps the search radio's text in step
 * with WellTankMeterRadioText. Whenever the by-location panel becomes visible while
 * HasScannedForWells is false, it reads the phone's location and refills NearbyWells with the
 * nearest matching wells, each row showing its distance in miles.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SelveVia.Forms.Cells;
using SelveVia.Forms.Views;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Math;
using SelveVia.Models;
using SelveVia.Pages;
using SelveVia.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SelveVia.Views
{
    /// <summary>
    /// The three ways to pick where a load comes from: search by well, tank or meter; scan or type
    /// a tank barcode; or pick one of the wells nearest to the phone. Binds to a
    /// ManualEntryViewModel and raises an event for each choice.
    /// </summary>
    public class ManualEntryView : StackLayout
    {
        /// <summary>
        /// How many of the nearest wells are listed.
        /// </summary>
        private const int NearbyWellCount = 10;

        /// <summary>
        /// Automation ids of the controls whose ids are not taken from
        /// WellTankMeterBarcodeSelectionPage.Ids.
        /// </summary>
        public class Ids
        {
            public const string SelectByMeterButton = "SelectByMeterButton";
            public const string BarcodeNextButton = "BarcodeNextButton";
            public const string NearbyWellsList = "NearbyWellsList";
        }

        /// <summary>
        /// The button handlers await these events directly, with no null check, so a handler must
        /// be attached before those buttons are tapped; only NearbyWellSelected is checked for null
        /// before it is raised.
        /// </summary>
        public event Func<Task> SelectByTankClicked;
        public event Func<Task> SelectByWellClicked;
        public event Func<Task> SelectByMeterClicked;
        public event Func<Task> BarcodeNextClicked;
        public event Func<Task> NearbyWellSelected;

        /// <summary>
        /// The view model this view is subscribed to, kept so the handler can be removed from it
        /// once the binding context changes; ViewModel reads whatever the context is now.
        /// </summary>
        private ManualEntryViewModel viewModel;
        /// <summary>
        /// Kept as a field because its text follows WellTankMeterRadioText in code rather than
        /// through a binding.
        /// </summary>
        private StyledRadioButton searchRadioButton;

        private ManualEntryViewModel ViewModel => BindingContext as ManualEntryViewModel;

        /// <summary>
        /// The order of these calls sets the layout from top to bottom; every binding below
        /// resolves against the BindingContext that the children inherit from this view.
        /// </summary>
        public ManualEntryView()
        {
            AddModeRadioButtons();
            AddSearchUi();
            AddBarcodeUi();
            AddNearbyWellsUi();

            BindingContextChanged += HandleBindingContextChanged;
        }

        private void AddModeRadioButtons()
        {
            var radioButtonGroup = new RadioButtonGroupExtended();
            // Two-way, so picking a radio button writes SelectedMode, and a mode set by the view
            // model selects its button.
            radioButtonGroup.SetBinding(Plugin.InputKit.Shared.Controls.RadioButtonGroupView.SelectedItemProperty, nameof(ManualEntryViewModel.SelectedMode), BindingMode.TwoWay);

            searchRadioButton = radioButtonGroup.AddOption(WellTankSelectionMode.SearchWellTank);
            searchRadioButton.AutomationId = WellTankMeterBarcodeSelectionPage.Ids.SearchByWellTankRadio;

            var barcodeRadioButton = radioButtonGroup.AddOption(WellTankSelectionMode.ScanBarcode);
            barcodeRadioButton.AutomationId = WellTankMeterBarcodeSelectionPage.Ids.ScanBarcodeRadio;
            barcodeRadioButton.Text = Strings.Get("T_EnterBarcodeLabel_BarcodeUi");
            // The barcode option is hidden unless CanScanByBarcode is true.
            barcodeRadioButton.SetBinding(IsVisibleProperty, nameof(ManualEntryViewModel.CanScanByBarcode));

            var nearbyRadioButton = radioButtonGroup.AddOption(WellTankSelectionMode.ByLocation);
            nearbyRadioButton.AutomationId = WellTankMeterBarcodeSelectionPage.Ids.FindNearbyWellsRadio;
            nearbyRadioButton.Text = "Nearby wells";
            // The nearby option is hidden unless IsUserAbleToSelectByWell is true.
            nearbyRadioButton.SetBinding(IsVisibleProperty, nameof(ManualEntryViewModel.IsUserAbleToSelectByWell));

            Children.Add(radioButtonGroup);
        }

        private void AddSearchUi()
        {
            var searchStack = new StackLayout();
            searchStack.SetBinding(IsVisibleProperty, nameof(ManualEntryViewModel.ShowSearchUi));

            var wellButton = new StyledButton
            {
                Text = Strings.Get("T_SelectWell_WellSelectionList"),
                AutomationId = WellTankMeterBarcodeSelectionPage.Ids.SelectByWellButton,
            };
            wellButton.ClickedAsync += () => SelectByWellClicked();
            searchStack.Children.Add(wellButton);

            var tankButton = new StyledButton
            {
                Text = Strings.Get("T_SelectTank_TankSelectionList"),
                AutomationId = WellTankMeterBarcodeSelectionPage.Ids.SelectByTankButton,
            };
            // The well button always shows with the search panel; the tank and meter buttons
            // depend on their own flags.
            tankButton.SetBinding(IsVisibleProperty, nameof(ManualEntryViewModel.CanUserSelectTanks));
            tankButton.ClickedAsync += () => SelectByTankClicked();
            searchStack.Children.Add(tankButton);

            var meterButton = new StyledButton
            {
                Text = Strings.Get("T_SelectMeter_MeterSelectionList"),
                AutomationId = Ids.SelectByMeterButton,
            };
            meterButton.SetBinding(IsVisibleProperty, nameof(ManualEntryViewModel.CanUserSelectLeaseMeter));
            meterButton.ClickedAsync += () => SelectByMeterClicked();
            searchStack.Children.Add(meterButton);

            Children.Add(searchStack);
        }

        private void AddBarcodeUi()
        {
            var barcodeStack = new StackLayout();
            barcodeStack.SetBinding(IsVisibleProperty, nameof(ManualEntryViewModel.ShowBarcodeUi));

            barcodeStack.Children.Add(new StyledLabel { Text = Strings.Get("T_EnterBarcodeLabel_BarcodeUi") });

            var barcodeGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                },
            };

            var barcodeEntry = new ExtendedEntry { AutomationId = WellTankMeterBarcodeSelectionPage.Ids.TankBarcodeEntry };
            // Two-way, so typed text reaches TankBarcodeNumber, and a scanned number written there
            // by HandleScanClicked appears in the entry.
            barcodeEntry.SetBinding(Entry.TextProperty, nameof(ManualEntryViewModel.TankBarcodeNumber), BindingMode.TwoWay);
            barcodeGrid.Children.Add(barcodeEntry, 0, 0);

            var scanButton = new StyledButton
            {
                Text = Strings.Get("T_ScanButton_BarcodeUi"),
                AutomationId = WellTankMeterBarcodeSelectionPage.Ids.ScanBarcodeButton,
                HorizontalOptions = LayoutOptions.End,
            };
            scanButton.ClickedAsync += HandleScanClicked;
            barcodeGrid.Children.Add(scanButton, 1, 0);

            barcodeStack.Children.Add(barcodeGrid);

            var nextButton = new StyledButton
            {
                Text = Strings.Get("T_Next"),
                AutomationId = Ids.BarcodeNextButton,
            };
            nextButton.ClickedAsync += () => BarcodeNextClicked();
            barcodeStack.Children.Add(nextButton);

            Children.Add(barcodeStack);
        }

        private void AddNearbyWellsUi()
        {
            var nearbyStack = new StackLayout();
            nearbyStack.SetBinding(IsVisibleProperty, nameof(ManualEntryViewModel.ShowByLocationUi));

            var wellList = new ListView
            {
                ItemTemplate = new DataTemplate(typeof(FourTextCell)),
                AutomationId = Ids.NearbyWellsList,
                HasUnevenRows = true,
            };
            wellList.SetBinding(ListView.ItemsSourceProperty, nameof(ManualEntryViewModel.NearbyWells));
            wellList.ItemSelected += async (sender, args) =>
            {
                // The type check also ignores the null selection raised when the selection is
                // cleared below.
                if (args.SelectedItem is WellListViewModel well && ViewModel != null)
                {
                    ViewModel.SelectedNearbyWell = well;
                    // Clearing the selection lets the same well be tapped again, since
                    // ItemSelected is raised only when the selection changes.
                    wellList.SelectedItem = null;
                    if (NearbyWellSelected != null)
                    {
                        await NearbyWellSelected();
                    }
                }
            };
            nearbyStack.Children.Add(wellList);

            Children.Add(nearbyStack);
        }

        /// <summary>
        /// A scanned barcode goes into the entry and is used at once, like a typed one after Next.
        /// </summary>
        private async Task HandleScanClicked()
        {
            // The scanner is given ValidateBarcode to check what it reads; ViewModel is not
            // checked for null here, so this needs a bound ManualEntryViewModel.
            var result = await Container.Get<IBarcodeScanner>().ShowBarcodeScannerAsync(ViewModel.ValidateBarcode);
            if (result.Succeeded)
            {
                ViewModel.TankBarcodeNumber = result.Data;
                await BarcodeNextClicked();
            }
            else
            {
                // A failed or cancelled scan leaves TankBarcodeNumber unchanged and shows the
                // scanner's message.
                await Container.Get<IPopup>().ShowMessage(result.Message);
            }
        }

        private void HandleBindingContextChanged(object sender, EventArgs e)
        {
            // Unsubscribing first means a view model that is no longer the context cannot change
            // this view's radio text or start a scan.
            if (viewModel != null)
            {
                viewModel.PropertyChanged -= HandleViewModelPropertyChanged;
            }

            viewModel = ViewModel;

            if (viewModel != null)
            {
                // Set now, since PropertyChanged reports only later changes.
                searchRadioButton.Text = viewModel.WellTankMeterRadioText;
                viewModel.PropertyChanged += HandleViewModelPropertyChanged;
            }
        }

        private async void HandleViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ManualEntryViewModel.WellTankMeterRadioText))
            {
                searchRadioButton.Text = viewModel.WellTankMeterRadioText;
            }

            // The scan starts only when the panel is turned on and no scan has been made, so
            // hiding and showing the panel again keeps the earlier list.
            if (e.PropertyName == nameof(ManualEntryViewModel.ShowByLocationUi) && viewModel.ShowByLocationUi && !viewModel.HasScannedForWells)
            {
                await FindNearbyWellsAsync(viewModel);
            }
        }

        /// <summary>
        /// Lists the wells nearest to the phone that this driver may load from: shared with the
        /// trucking company and of the required producer, when those are set.
        /// </summary>
        private async Task FindNearbyWellsAsync(ManualEntryViewModel entryViewModel)
        {
            // Set before the location wait, which can last up to 30 seconds, so another visibility
            // change in the meantime does not start a second scan.
            entryViewModel.HasScannedForWells = true;

            Location location = null;
            try
            {
                // Any exception from the location request is treated the same as no location.
                location = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Best, TimeSpan.FromSeconds(30)), CancellationToken.None);
            }
            catch (Exception)
            {
            }

            if (location == null)
            {
                // Reset so that showing the panel again retries the scan.
                entryViewModel.HasScannedForWells = false;
                await Container.Get<IPopup>().ShowMessage("The location of this phone could not be found.");
                return;
            }

            var finder = Container.Get<IFinder>();
            // Wells without both coordinates are dropped, as no distance can be computed for them.
            var wells = finder.GetAllWells().Where(item => item.Lat != null && item.Lon != null);
            if (entryViewModel.TruckingCompanyId.HasValue)
            {
                // The shared well ids are read once into a list; each remaining well is then kept
                // only if its WellId is in it.
                var sharedWellIds = finder.GetSharedWellFromAnyCompanyToTrucking(entryViewModel.TruckingCompanyId.Value).Select(item => item.WellId).ToList();
                wells = wells.Where(item => sharedWellIds.Contains(item.WellId));
            }

            if (entryViewModel.RequiredProducer.HasValue)
            {
                // Applied after the sharing filter, so a well must pass both when both values are
                // set.
                wells = wells.Where(item => item.CompanyId == entryViewModel.RequiredProducer);
            }

            // Passed to every row so it is built for lease-meter mode when that is the measurement
            // method.
            var isMeterMode = entryViewModel.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.LeaseMeter;
            // Kilometres are converted to miles and sorted nearest first; with 25 wells left after
            // filtering only the 10 nearest are kept, with 4 all 4 are listed.
            var nearest = wells
                .Select(item => new { Well = item, Miles = MathHelper.ToMiles(MathHelper.GetKilomoetersBetweenPlaces((double)item.Lon.Value, (double)item.Lat.Value, location.Longitude, location.Latitude)) })
                .OrderBy(item => item.Miles)
                .Take(NearbyWellCount)
                .ToList();

            WellListViewModel.RefreshDataCache();
            // Cleared first, so a repeated scan replaces the list instead of adding to it.
            entryViewModel.NearbyWells.Clear();
            foreach (var item in nearest)
            {
                var wellViewModel = new WellListViewModel(isMeterMode) { BackingData = item.Well };
                wellViewModel.UpdateToBackingData();
                // Written after UpdateToBackingData, so the distance is the last value set on
                // BottomLeftText; 3.46 miles shows as "3.5 mi".
                wellViewModel.BottomLeftText = item.Miles.ToString("0.0") + " mi";
                entryViewModel.NearbyWells.Add(wellViewModel);
            }
        }
    }
}
