/*
 * Wraps any object for a single-text cell, keeping the object in BackingData and a snapshot of its
 * ToString() as Description, which this view model's own ToString returns as well.
 */
using SelveVia.Forms.Cells;
using Xamarin.Forms;

namespace SelveVia.ViewModels
{
    public class ToStringToDescriptionViewModel : ViewModel, IBasicTextViewModel
    {
        /// <summary>
        /// Description stays null until SetFrom runs, so ToString returns null.
        /// </summary>
        public ToStringToDescriptionViewModel()
        {

        }

        public object BackingData { get; private set; }

        public ToStringToDescriptionViewModel(object item)
        {
            SetFrom(item);
        }

        public void SetFrom(object item)
        {
            BackingData = item;
            // The text is taken once, so later changes to the object show only after another
            // SetFrom, and a null item throws here.
            Description = item.ToString();
        }

        protected override void AddValidationRules()
        {
        }

        public string Description { get; set; }

        public override string ToString()
        {
            return Description;
        }
    }
}
