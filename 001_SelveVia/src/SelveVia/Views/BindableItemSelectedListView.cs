using System;
using System.Windows.Input;
using Xamarin.Forms;

using SelveVia.Forms;

namespace SelveVia.Views
{
    public class BindableItemSelectedListView : ListView
    {
        /// <summary>
        /// Defaults to null, so a pick only clears the selection until a command is bound.
        /// </summary>
        public static BindableProperty ItemSelectedCommandProperty =
            BindableProperty.Create(nameof(ItemSelectedCommand), typeof(ICommand), typeof(BindableItemSelectedListView),
            null, BindingMode.OneWay);

        /// <summary>
        /// Bindings go through ItemSelectedCommandProperty, so this wrapper serves only the
        /// handler's own read.
        /// </summary>
        ICommand ItemSelectedCommand
        {
            get
            {
                return (ICommand)GetValue(ItemSelectedCommandProperty);
            }
            set
            {
                SetValue(ItemSelectedCommandProperty, value);
            }
        }

        public BindableItemSelectedListView()
        {
            BackgroundColor = Styling.PageBackgroundColor;
            SeparatorVisibility = SeparatorVisibility.None;
            HasUnevenRows = true;
            ItemSelected += HandleItemSelected;
        }

        /// <summary>
        /// Clearing SelectedItem at the end raises ItemSelected again with a null item, which the
        /// early return below absorbs.
        /// </summary>
        private void HandleItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Don't do anything if the item is null. Some of the properties of the
            // selection EventArgs can be set to null and thus will raise this event.
            if (e.SelectedItem == null) return;

            // Check to see if the command exists and can be executed.
            ICommand tapped = ItemSelectedCommand;
            // The selection is still cleared when no command is bound or CanExecute refuses the
            // item.
            if (tapped != null && tapped.CanExecute(e.SelectedItem))
            {
                // If it can be called, call it and pass the tapped item as the parameter.
                tapped.Execute(e.SelectedItem);
            }

            // Once processing is done, set the selected item to null so that this event
            // is raised again when the same item is selected next since ListViews maintain
            // internally track which item was previously.
            //
            // This step is super crucial if you want to use this ItemSelected command with
            // MVVM because this simulates the same reselection ability as with items tapped
            // like multiple commands can be triggered by tapping the same item.
            ((ListView)sender).SelectedItem = null;
        }
    }
}
