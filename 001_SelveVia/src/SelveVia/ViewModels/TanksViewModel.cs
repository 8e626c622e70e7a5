/*
 * Provides the tank list: each `TankListViewModel` row wraps a `Tank` and shows its producer id,
 * plus the well name when one was given, with a detail line. `TanksViewModel` mirrors the selected
 * row's tank into `SelectedTank`.
 */
using SelveVia.Dto;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.ViewModels;

namespace SelveVia.ViewModels
{
    public class TankListViewModel : ViewModel,
        Forms.Cells.ITwoTextViewModel
    {
        public Tank BackingData { get; set; }

        private readonly string wellName;

        public string Title
        {
            get
            {
                // `BackingData` must be set before `Title` is read; the well name is appended in
                // parentheses only when non-empty.
                if (!string.IsNullOrEmpty(wellName))
                {
                    return BackingData.ProducerId + " (" + wellName + ")";
                }
                return BackingData.ProducerId;
            }
        }

        public string Detail { get; private set; }

        public TankListViewModel(string nameOfWell, string tankDescription)
        {
            this.wellName = nameOfWell;
            this.Detail = tankDescription;
        }

        /// <summary>
        /// Leaves the well name and detail unset, so `Title` is just the producer id.
        /// </summary>
        public TankListViewModel()
        {
        }

        protected override void AddValidationRules()
        {

        }
    }

    public class TanksViewModel : ViewModel
    {
        public Tank SelectedTank { get; set; }

        TankListViewModel selectedItem;
        public TankListViewModel SelectedItem
        {
            get
            {
                return selectedItem;
            }
            set
            {
                // `SelectedTank` follows only when `SetProperty` reports a change; clearing the
                // selection sets it to null.
                if (SetProperty(ref selectedItem, value))
                {
                    SelectedTank = selectedItem?.BackingData;
                }
            }
        }


        public TanksViewModel()
        {

        }

        protected override void AddValidationRules()
        {

        }
    }
}
