using System.Collections.Generic;
using SelveVia.Dto;
using SelveVia.Models;

namespace SelveVia.ViewModels
{
    /// <summary>
    /// One valve's seal entry of the diagram seals flow: the seal found on the valve and, when the
    /// valve is being closed or replaced, the new seal.
    /// </summary>
    public class DiagramSealEntryViewModel : ViewModel
    {
        public BarcodeViewModel PreviousSealViewModel { get; } = new BarcodeViewModel();
        public BarcodeViewModel NewSealViewModel { get; } = new BarcodeViewModel();

        public List<Seal> ExistingStartingValues { get; } = new List<Seal>();
        public List<Seal> ExistingEndingValues { get; } = new List<Seal>();

        public UserRole UserRole { get; set; }

        public ValveTypes ValveType
        {
            get { return Get<ValveTypes>(); }
            set { Set(value); }
        }

        public StartOrEnd StartOrEnd
        {
            get { return Get<StartOrEnd>(); }
            set { Set(value); }
        }

        public bool IsReplacingSwitchOn
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        /// <summary>
        /// The seal found on the valve is taken only when starting.
        /// </summary>
        [DependsOn(nameof(StartOrEnd))]
        public bool ShowPreviousSealUi => StartOrEnd == StartOrEnd.Start;

        /// <summary>
        /// A tank sensor's closing seal is asked for only once the switch says it is being closed;
        /// at the end the replacing seal is always asked for.
        /// </summary>
        [DependsOn(nameof(StartOrEnd))]
        [DependsOn(nameof(IsReplacingSwitchOn))]
        [DependsOn(nameof(ValveType))]
        public bool ShowReplacingSealUi => StartOrEnd == StartOrEnd.End || (IsReplacingSwitchOn && ValveType.GetValveCategory(UserRole) == ValveCategory.TankSensor);

        [DependsOn(nameof(StartOrEnd))]
        [DependsOn(nameof(ValveType))]
        public bool ShowIAmClosingSwitch => StartOrEnd == StartOrEnd.Start && ValveType.GetValveCategory(UserRole) == ValveCategory.TankSensor;

        protected override void AddValidationRules()
        {
        }
    }
}
