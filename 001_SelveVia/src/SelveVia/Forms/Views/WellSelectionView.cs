/*
 * Extends the filterable list selection view with a picker filter. The picker's title, items and
 * selected index bind to the PickerTitle, PickerItems and SelectedPickerIndex properties of the
 * binding context. The picker is added after the base layout is built.
 */
using SelveVia.Forms.Pages;
using SelveVia.Forms.Views;
using SelveVia.ViewModels;
using Xamarin.Forms;

namespace SelveVia.Forms.Views
{
    public class WellSelectionView<T> : FilterableListSelectionView<T> where T:Cell, new()
    {
        protected FilterableListSelectionView<T> filterableListSelectionView;

        public WellSelectionView()
        {
        }

        protected override void CreateLayout()
        { 
            base.CreateLayout();

            var searchPicker = new ExtendedPicker
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                AutomationId = "StatePicker",
            };

            // nameof only supplies the property names. The bindings resolve against whatever
            // object the binding context holds at runtime.
            searchPicker.SetBinding(Picker.TitleProperty, nameof(WellSelectionViewModel<>.PickerTitle));
            searchPicker.SetBinding(Picker.ItemsSourceProperty, nameof(WellSelectionViewModel<>.PickerItems));
            searchPicker.SetBinding(Picker.SelectedIndexProperty, nameof(WellSelectionViewModel<>.SelectedPickerIndex));

            VerticalOptions = LayoutOptions.FillAndExpand;
            AddExtendedPickerFilter(searchPicker);
        }
    }
}
