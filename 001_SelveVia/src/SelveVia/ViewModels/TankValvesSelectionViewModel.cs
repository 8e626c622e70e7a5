/*
 * Lets the user pick one valve type from the list allowed for their `UserRole`. Changing
 * `SelectedIndex` raises `PropertyChanged`, and the handler passes the chosen valve, or null for
 * -1, to the diagram model's `Highlight`. `Validate` only checks that something is selected.
 */
using SelveVia.Dto;
using SelveVia.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelveVia.ViewModels
{
    public class TankValvesSelectionViewModel : ViewModel
    {
        /// <summary>
        /// Rebuilt from `UserRole` on each read; `SelectedIndex` and `AvailableValveNames` both
        /// rely on this list keeping the same order.
        /// </summary>
        public List<ValveTypes> AvailableValves => UserRole.GetValveTypesForUser().ToList();
        public List<ValveTypes> AlreadySetValveTypes { get; private set; } = new List<ValveTypes>();

        public TankValvesViewModel ValvesDiagramViewModel { get; set; }
        public UserRole UserRole { get; set; }

        /// <summary>
        /// -1 means nothing is selected.
        /// </summary>
        private int selectedIndex = -1;

        public IEnumerable<string> AvailableValveNames => AvailableValves.Select(item => item.GetFriendlyName(UserRole));

        [DependsOn(nameof(SelectedIndex))]
        public bool ShowAlreadySetMessage => selectedIndex != -1 && AlreadySetValveTypes.Contains(SelectedValveType);

        public int SelectedIndex
        {
            get
            {
                return selectedIndex;
            } 

            set
            {
                SetProperty(ref selectedIndex, value);
            }
        }

        /// <summary>
        /// Indexes the list directly, so reading it while the index is -1 throws
        /// `ArgumentOutOfRangeException`.
        /// </summary>
        public ValveTypes SelectedValveType => AvailableValves[SelectedIndex];

        public TankValvesSelectionViewModel(UserRole userRole)
        {
            UserRole = userRole;
            // The diagram model must exist before the handler is attached, since the handler calls
            // into it on the first index change.
            CreateDiagramViewModel();

            PropertyChanged += HandlePropertyChanged;
        }

        private void CreateDiagramViewModel()
        {
            ValvesDiagramViewModel = new TankValvesViewModel(UserRole);
        }

        private void HandlePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SelectedIndex))
            {
                ValveTypes? selectedValve = null;
                if (SelectedIndex != -1)
                {
                    selectedValve = AvailableValves[SelectedIndex];
                }
                ValvesDiagramViewModel.Highlight(selectedValve);
            }
        }

        protected override void AddValidationRules()
        {
        }

        public override ErrorHandling.GeneralResponse Validate()
        {
            string message = null;
            // Reads the field directly; the rule-based validation is empty, so this check is the
            // only gate.
            if (selectedIndex == -1)
            {
                message = "Select a valve then click Next";
            }

            return new ErrorHandling.GeneralResponse()
            {
                Succeeded = string.IsNullOrEmpty(message),
                Message = message
            };
        }
    }
}
