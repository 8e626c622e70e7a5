/*
 * Backs a screen where a tank is chosen by scanning a barcode, by searching, or by nearby
 * location, and checks a typed or scanned barcode against the tank lookup. SelectedMode and
 * IxleRiaMeasurementMethod decide the computed visibility and permission flags, which declare them
 * through DependsOn. The constructor sets defaults and then registers ValidateBarcode as the rule
 * for TankBarcodeNumber. When the caller sets TruckingCompanyId or RequiredProducer, fewer tanks
 * are accepted.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;
using Plugin.Geolocator.Abstractions;
using SelveVia.Models;
using SelveVia.ErrorHandling;
using SelveVia.Managers;
using SelveVia.Interfaces;

namespace SelveVia.ViewModels
{
    public class ManualEntryViewModel : ViewModel
    {
        public bool IsManual { get; set; } = true;

        public string TankBarcodeNumber
        {
            get
            {
                return Get<string>("TankBarcodeNumber");
            }
            set
            {
                Set(value, "TankBarcodeNumber");
            }
        }
        public int? TruckingCompanyId { get; set; }
        /// <summary>
        /// This is true only when a trucking company was given, and it gates the shared-well check
        /// in ValidateBarcode.
        /// </summary>
        private bool truckingCompanyIdSpecified => TruckingCompanyId.HasValue;
        public int? RequiredProducer { get; set; }

        public WellTankSelectionMode SelectedMode
        {
            get
            {
                return Get<WellTankSelectionMode>("SelectedMode");
            }
            set
            {
                Set(value, "SelectedMode");
            }
        }
        public bool HasScannedForWells
        {
            get
            {
                return Get<bool>("HasScannedForWells");
            }
            set
            {
                Set(value, "HasScannedForWells");
            }
        }
        [DependsOn("SelectedMode")]
        public bool ShowSearchUi
        {
            get
            {
                return SelectedMode == WellTankSelectionMode.SearchWellTank;
            }
        }
        [DependsOn("SelectedMode")]
        public bool ShowBarcodeUi
        {
            get
            {
                return SelectedMode == WellTankSelectionMode.ScanBarcode;
            }
        }
        [DependsOn("SelectedMode")]
        [DependsOn("IsUserAbleToSelectByWell")]
        public bool ShowByLocationUi
        {
            get
            {
                // Selecting by location needs both the ByLocation mode and the permission flag, so
                // clearing IsUserAbleToSelectByWell hides this UI even while the mode is
                // ByLocation.
                return SelectedMode == WellTankSelectionMode.ByLocation && IsUserAbleToSelectByWell;
            }
        }
        public bool IsUserAbleToSelectByWell
        {
            get
            {
                return Get<bool>("IsUserAbleToSelectByWell");
            }
            set
            {
                Set(value, "IsUserAbleToSelectByWell");
            }
        }

        public ObservableCollection<WellListViewModel> NearbyWells
        {
            get
            {
                return Get<ObservableCollection<WellListViewModel>>("NearbyWells");
            }
            private set
            {
                Set(value, "NearbyWells");
            }
        }
        public WellListViewModel SelectedNearbyWell
        {
            get
            {
                return Get<WellListViewModel>("SelectedNearbyWell");
            }
            set
            {
                Set(value, "SelectedNearbyWell");
            }
        }
        /// <summary>
        /// The constructor defaults the by-well permission to true and starts NearbyWells as an
        /// empty collection, since its setter is private and only this class can assign it.
        /// </summary>
        public ManualEntryViewModel() : base()
        {
            IsUserAbleToSelectByWell = true;
            NearbyWells = new ObservableCollection<WellListViewModel>();
            AddValidationRules();
        }
        public IxleRiaMeasurementMethod IxleRiaMeasurementMethod
        {
            get { return Get<IxleRiaMeasurementMethod>("IxleRiaMeasurementMethod"); }
            set
            {
                Set(value, "IxleRiaMeasurementMethod");
            }
        }
        [DependsOn("IxleRiaMeasurementMethod")]
        public bool CanUserSelectTanks
        {
            // Under the LeaseMeter measurement method, tank selection and barcode scanning are
            // turned off and the radio label switches to the meter wording. Every other method
            // allows tanks.
            get { return IxleRiaMeasurementMethod != IxleRiaMeasurementMethod.LeaseMeter; }
        }
        [DependsOn("IxleRiaMeasurementMethod")]
        public bool CanUserSelectLeaseMeter
        {
            get { return IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.LeaseMeter; }
        }
        [DependsOn("IxleRiaMeasurementMethod")]
        public string WellTankMeterRadioText
        {
            get { return IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.LeaseMeter ? Strings.Get("T_SearchByWellMeter_WellTankPage") : Strings.Get("T_SearchByWellTank_WellTankPage"); }
        }

        [DependsOn("IxleRiaMeasurementMethod")]
        public bool CanScanByBarcode
        {
            get
            {
                return IxleRiaMeasurementMethod != IxleRiaMeasurementMethod.LeaseMeter;
            }
        }

        protected override void AddValidationRules()
        {
            AddRule("TankBarcodeNumber",() => ValidateBarcode(TankBarcodeNumber));   
        }

        /// <summary>
        /// Returns a message string, not a response. The checks stop at the first failure: the
        /// format check, then the tank must exist, then, if TruckingCompanyId is set, the tank's
        /// well must be shared to that trucking company, then, if RequiredProducer is set, the
        /// well's CompanyId must equal it. On success it returns whatever Message the format
        /// validator left.
        /// </summary>
        public string ValidateBarcode(string barcode)
        {
            var response = GeneralResponseValidator.ValidateNonBlankAlphaNumericString(barcode, Strings.Get("T_BarcodeWord_BarcodeUi"));
            if (response.Succeeded)
            {
                var tank = Container.Get<IFinder>().GetTankByBarcode(barcode);
                if(tank == null)
                {
                    response.Succeeded = false;
                    response.Message = Strings.Get("T_TankNotFound_WellTankPage");
                }

                if (response.Succeeded && truckingCompanyIdSpecified)
                {
                    var sharedWells = Container.Get<IFinder>().GetSharedWellFromAnyCompanyToTrucking(TruckingCompanyId.Value);
                    // Wells are matched by WellId alone. For example, if wells 7 and 9 are shared
                    // and the tank sits on well 8, the barcode fails with the not-shared message.
                    if (!sharedWells.Select(item => item.WellId).Contains(tank.WellId))
                    {
                        response.Succeeded = false;
                        response.Message = Strings.Get("T_TankForWellNotShared_WellTankPage");
                    }
                }

                if (response.Succeeded && RequiredProducer.HasValue)
                {
                    // If the well is not found, the lookup yields null. Null never equals a set
                    // RequiredProducer, so the tank is rejected.
                    var wellsProducerForScannedTank = Container.Get<IFinder>().GetWellByKey(tank.WellId)?.CompanyId;

                    if(wellsProducerForScannedTank != RequiredProducer)
                    {
                        response.Succeeded = false;
                        response.Message = Strings.Get("T_ScannedTankDifferentProducer_WellTankPage");
                    }
                }
            }                

            return response.Message;
        }

        
    }
}
