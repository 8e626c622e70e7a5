/*
 * Configures a list for LabeledListItem rows, each a ViewCell wrapping a LabeledListViewCell.
 * Whenever a cell's binding context changes, the inner view's requested height is copied to the
 * cell, and selection is cleared at once so rows never stay shown as selected.
 */
using System;
using Xamarin.Forms;

//ListViews are used to display LabeledListItem objects.
namespace SelveVia.Forms
{
    public class LabeledListView : ListView
    {
        public LabeledListView()
        {
            BackgroundColor = Styling.PageBackgroundColor;
            IsPullToRefreshEnabled = false;
            SeparatorVisibility = SeparatorVisibility.None;
            HasUnevenRows = true;
            ItemTemplate = new DataTemplate(() =>
            {
                var cell = new ViewCell() { View = new LabeledListViewCell() };
                cell.BindingContextChanged += HandleBindingContextChanged;
                return cell;
            });
            ItemSelected += (sender, e) =>
            {
                //Don't highlight selected item.
                if (e == null) return;
                ((ListView)sender).SelectedItem = null;
            };
        }
        
        public void HandleBindingContextChanged(object sender, EventArgs args)
        {
            var cell = sender as ViewCell;
            if (cell != null)
            {
                // With HasUnevenRows on, the row takes the view's HeightRequest, which
                // LabeledListViewCell derives from the label's line count.
                cell.Height = cell.View.HeightRequest;
            }
        }
    }
}
