/*
 * Supplies the tank valve diagram with one `ValveInfoViewModel` per valve type the user's role
 * allows, labelled with its friendly name. `Highlight` marks the matching entry and decides
 * whether to show a message for valves that have no cell on the diagram grid.
 */
using SelveVia.Forms;
using SelveVia.Managers;
using SelveVia.Dto;
using SelveVia.Models;
using SelveVia.Views;
using System.Collections.Generic;
using System.Linq;

namespace SelveVia.ViewModels
{
    public class TankValvesViewModel : ViewModel, ITankValvesViewModel
    {
        public const string TankImageSource = "tank-wf.png";
        public const string FrontValveImageSource = "frontvalve-wf.png";
        public const string FrontValveHighlightedImageSource = "frontvalve-wfHighlight.png";
        public const string SideValveImageSource = "sidevalve-wf.png";
        public const string SideValveHighlightedImageSource = "sidevalve-wfHighlight.png";
        private bool shouldShowValveNotShownMessage = false;
        public bool ShouldShowValveNotShownMessage
        {
            get { return shouldShowValveNotShownMessage; }
            set { SetProperty(ref shouldShowValveNotShownMessage, value); }
        }

        /// <summary>
        /// The constructor replaces this initial list, and outside code can read and alter it
        /// because it is a public field.
        /// </summary>
        public List<ValveInfoViewModel> TankValveLocations = new List<ValveInfoViewModel>();

        public TankValvesViewModel(UserRole userRole)
        {
            TankValveLocations = new List<ValveInfoViewModel>();

            foreach (var valve in userRole.GetValveTypesForUser().ToList())
            { 
                TankValveLocations.Add(new ValveInfoViewModel()
                {
                    ValveType = valve,
                    LabelText = valve.GetFriendlyName(userRole)
                });
            }
        }

        internal void Highlight(ValveTypes? valveType)
        {
            UpdateNotShownMessage(valveType);
            UpdateValveHighlights(valveType);
        }

        private void UpdateValveHighlights(ValveTypes? valveType)
        {
            foreach (ValveInfoViewModel valveInfo in TankValveLocations)
            {
                // A null valve type matches no entry, so every highlight is cleared.
                valveInfo.IsHighlighted = valveType == valveInfo.ValveType;
            }
        }

        private void UpdateNotShownMessage(ValveTypes? valveType)
        {
            if (!valveType.HasValue)
            {
                // Nothing selected means there is nothing to report as hidden.
                ShouldShowValveNotShownMessage = false;
                return;
            }

            int row;
            int col;
            ValveDiagramCell.GetGridCell(valveType.Value, out row, out col);
            // `GetGridCell` reporting -1 for both row and column means the valve has no place on
            // the diagram, so the message is shown.
            var shouldShow = row == -1 && col == -1;
            ShouldShowValveNotShownMessage = shouldShow;
        }

        protected override void AddValidationRules()
        {
        }
    }
}
