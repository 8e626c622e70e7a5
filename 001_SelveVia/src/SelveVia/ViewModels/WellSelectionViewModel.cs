/*
 * A filterable well list with a state picker. RefreshPickerValues builds the picker from the
 * states of all loaded wells. Changing the picker index reruns FilterList, which applies the base
 * filter and then keeps only the wells in the chosen state. Picker index 0 means all states, and
 * index i maps to states[i - 1].
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;

namespace SelveVia.ViewModels
{
    public class WellSelectionViewModel<TViewModel> : FilterableListSelectionViewModel<TViewModel>
        where TViewModel : WellListViewModel, new()
    {
        public string PickerTitle
        {
            get => Get<string>();
            set => Set(value);
        }

        private int selectedPickerIndex;
        public int SelectedPickerIndex
        {
            get
            {
                return selectedPickerIndex;
            }
            set
            {
                // FilterList runs only when SetProperty reports a changed index.
                if (SetProperty(ref selectedPickerIndex, value))
                {
                    FilterList();
                }
            }
        }

        public int SelectedStateId
        {
            get
            {
                // Example: with three sorted states, picker index 2 maps to states[1]. Index 0,
                // the "all" entry, returns -1.
                if (selectedPickerIndex > 0)
                {
                    var pickerAdjustedIndex = selectedPickerIndex - 1; // first item in the picker is "All States"
                    return states[pickerAdjustedIndex].StateId;
                }
                else
                {
                    return -1;
                }
            }
            set
            {
                // An id that is not in the list, -1 included, resets the picker to the "all"
                // entry.
                var state = states.FirstOrDefault(item => item.StateId == value);
                if (state == null)
                {
                    SelectedPickerIndex = 0;
                }
                else
                {
                    SelectedPickerIndex = states.IndexOf(state) + 1;
                }
            }
        }

        public List<string> PickerItems
        {
            get => pickerItems;
            set => SetProperty(ref pickerItems, value);
        }

        private List<State> states = new List<State>();

        private List<string> pickerItems = new List<string>();

        public WellSelectionViewModel() { }

        public void RefreshPickerValues()
        {
            var finder = Container.Get<IFinder>();

            // Built from AllItems and not from the filtered list, so the offered states do not
            // shrink as the filter narrows. States without an abbreviation are dropped, and the
            // rest are sorted by abbreviation.
            var filteredListCountyIds = AllItems.Select(item => item.BackingData.CountyId).Distinct();
            var counties = filteredListCountyIds.Select(item => finder.GetCountyByKey(item)).Where(county => county != null);
            var stateIds = counties.Select(county => county.StateId).Distinct();
            states = stateIds.Select(stateId => finder.GetStateByKey(stateId)).Where(state => state != null && !string.IsNullOrEmpty(state.StateAbbreviation)).OrderBy(state => state.StateAbbreviation).ToList();
            var pickerStrings = states.Select(state => state.StateAbbreviation).ToList();
            pickerStrings.Insert(0, Strings.Get("T_AllState_WellSelectionList"));
            PickerItems = pickerStrings;
        }

        private State GetStateFromCountyId(int countyId)
        {
            State result = null;

            var finder = Container.Get<IFinder>();
            var county = finder.GetCountyByKey(countyId);
            if (county != null)
            {
                result = finder.GetStateByKey(county.StateId);
            }

            return result;
        }

        public override async Task FilterList()
        {
            // An index of -1 skips filtering entirely, including the base filter.
            if (SelectedPickerIndex == -1)
                return;

            await base.FilterList();
            if (SelectedPickerIndex > 0)
            {
                // Runs on a worker task. Each item's state is resolved through IFinder, and wells
                // whose county or state cannot be found are dropped once a state is chosen.
                ReplaceFilteredList(await Task.Run(() =>
                {
                    return FilteredListItems.AsEnumerable().Where(item =>
                    {
                        var itemState = GetStateFromCountyId(item.BackingData.CountyId);
                        if(itemState == null)
                        {
                            return false;
                        }
                        return itemState.StateId == SelectedStateId;
                    }).ToList();
                }));
            }
        }
    }
}
