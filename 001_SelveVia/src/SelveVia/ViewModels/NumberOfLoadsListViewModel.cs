/*
 * Turns a load count into a list item that pairs the raw number with a singular or plural label;
 * the parameterless constructor leaves the count at 0 and the label null.
 */
using SelveVia.Enums;
using SelveVia.Forms.Cells;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.ViewModels;

namespace SelveVia.ViewModels
{
    public class NumberOfLoadsListViewModel : ViewModel, IBasicTextViewModel
	{
        public int BackingData { get; private set; }
        public string Description { get; private set; }

		public NumberOfLoadsListViewModel()
		{}

        public NumberOfLoadsListViewModel(int numberOfLoads)
		{
            BackingData = numberOfLoads;
            // Only exactly 1 takes the singular, so 1 gives "1 Load" while 0 and 3 give "0 Loads"
            // and "3 Loads".
            Description = numberOfLoads == 1 ? $"{numberOfLoads} Load" : $"{numberOfLoads} Loads";
        }

        protected override void AddValidationRules()
        {
        }
    }
}
