/*
 * Holds a list of well rows and tracks the selected well. PopulateFrom replaces the rows with
 * default-constructed WellListViewModels, which count tanks.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using SelveVia.Interfaces;
using SelveVia.Models;

namespace SelveVia.ViewModels
{
    public class WellsViewModel : ViewModel
    {
        public Well SelectedWell { get; set; }

        private WellListViewModel selectedItem;
        public WellListViewModel SelectedItem
        {
            get => selectedItem;
            set
            {
                // SelectedWell follows the row only when the selection changes; a null selection
                // clears it.
                if (SetProperty(ref selectedItem, value))
                {
                    SelectedWell = selectedItem?.BackingData;
                }
            }
        }

        public ObservableCollection<WellListViewModel> Items { get; private set; } = new ObservableCollection<WellListViewModel>();

        public WellsViewModel()
        {
        }

        public void PopulateFrom(IEnumerable<Well> wells)
        {
            Items.Clear();
            foreach (var well in wells)
            {
                var viewModel = new WellListViewModel();
                viewModel.BackingData = well;
                Items.Add(viewModel);
            }
        }

        protected override void AddValidationRules()
        {
        }
    }
}
