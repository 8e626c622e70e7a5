/*
 * Provides a list view that recycles cells, creates each row as a new T and pushes the selected
 * item to the view model's SelectedItem. Its items bind two-way to AllItems unless a caller
 * rebinds them. ForceUpdateCells reaches the list's TemplatedItems collection by reflection and
 * caches it. It then makes every cell that has a binding context recompute its size.
 */
using SelveVia.Forms.Cells;
using System;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;

namespace SelveVia.Forms.Views
{
    public class ListSelectionCustomView<T> : ListView where T : Cell, new()
    {
        /// <summary>
        /// Stays null until reflection finds TemplatedItems, and each ForceUpdateCells call retries
        /// the lookup while it is null.
        /// </summary>
        private ITemplatedItemsList<Cell> cellsFromReflection;

        public event EventHandler OnItemSelected;

        public bool ShouldRefreshOnItemAppearing { get; set; }

        public ListSelectionCustomView() : base(ListViewCachingStrategy.RecycleElement)
        {
            BackgroundColor = Styling.PageBackgroundColor;
            IsPullToRefreshEnabled = false;
            SeparatorVisibility = SeparatorVisibility.Default;
            SeparatorColor = Color.Transparent;
            VerticalOptions = LayoutOptions.FillAndExpand;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            HasUnevenRows = true;
            ItemTemplate = new DataTemplate(() => new T());
            // One-way-to-source means the view model receives the selection, but a value from the
            // view model never selects a row.
            SetBinding(ListView.SelectedItemProperty, new Binding("SelectedItem", BindingMode.OneWayToSource));
            SetBinding(ItemsSourceProperty, new Binding("AllItems", BindingMode.TwoWay));
            ItemSelected += HandleItemSelected;
            ItemAppearing += HandleItemAppearing;
        }

        private void HandleItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
        }

        protected void HandleItemSelected(object sender, EventArgs args)
        {
            if (SelectedItem != null)
            {
                OnItemSelected?.Invoke(this, EventArgs.Empty);
            }
        }

        public void ForceUpdateCells()
        {
            if (cellsFromReflection == null)
            {
                CacheCellsFromReflection();
            }
            if (cellsFromReflection != null)
            {
                // The loop walks over a copied array, and the foreach cast requires every
                // templated cell to be a ViewCell.
                foreach (ViewCell cell in cellsFromReflection.ToArray())
                {
                    // Cells without a binding context hold no item yet and are skipped.
                    if ((cell as BindableObject).BindingContext != null)
                    {
                        // A FourTextImageCell first reapplies its inner view size so that
                        // ForceUpdateSize measures the updated layout.
                        if (cell is FourTextImageCell)
                        {
                            (cell as FourTextImageCell).ApplyInnerViewToSize();
                        }
                        cell.ForceUpdateSize();
                    }
                }
            }
        }

        private void CacheCellsFromReflection()
        {
            // The property is found by name among the runtime properties. If none matches, the
            // cache stays empty and ForceUpdateCells does nothing.
            PropertyInfo element = GetType().GetRuntimeProperties().FirstOrDefault(info => info.Name == "TemplatedItems");
            if (element != null)
            {
                object result = element.GetValue(this);
                cellsFromReflection = result as ITemplatedItemsList<Cell>;
            }
        }
    }
}
