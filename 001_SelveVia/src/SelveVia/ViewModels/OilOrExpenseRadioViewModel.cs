/*
 * Holds the user's choice between oil and expense, with no validation rules.
 */
using SelveVia.Models;

namespace SelveVia.ViewModels
{
    public class OilOrExpenseRadioViewModel : ViewModel
    {
        public OilOrExpense SelectedOption { get; set; }

        protected override void AddValidationRules()
        {
        }
    }
}
