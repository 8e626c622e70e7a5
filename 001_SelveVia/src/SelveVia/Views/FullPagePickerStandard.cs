using System;
using System.Collections;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using SelveVia.Forms.Cells;
using SelveVia.Forms.Views;
using SelveVia.Pages;
using SelveVia.ViewModels;
using Xamarin.Forms;

namespace SelveVia.Views
{
    /// <summary>
    /// A button showing the selected item's text. Tapped, it shows the items as a searchable
    /// list, on a page of its own or in a popup (FullPageOrPopup); the item chosen there becomes
    /// SelectedItem and the list closes.
    /// </summary>
    public class FullPagePickerStandard : StyledButton
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(FullPagePickerStandard), null);

        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(FullPagePickerStandard), null, BindingMode.TwoWay, propertyChanged: HandleSelectedItemChanged);

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public FullPageOrPopup FullPageOrPopup { get; set; }

        public FullPagePickerStandard()
        {
            ClickedAsync += ShowItemsAsync;
        }

        /// <summary>
        /// Lists every item by its ToString().
        /// </summary>
        protected virtual Task ShowItemsAsync()
        {
            var viewModel = new FilterableListSelectionViewModel<ToStringToDescriptionViewModel>();
            viewModel.FilterPredicate = item => item.Description?.ToLowerInvariant().Contains(viewModel.FilterText.ToLowerInvariant()) == true;
            viewModel.AddRange((ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>())
                .Where(item => item != null)
                .Select(item => new ToStringToDescriptionViewModel(item)));

            return ShowListAsync<BasicTextCell>(viewModel, chosen => (chosen as ToStringToDescriptionViewModel)?.BackingData);
        }

        /// <summary>
        /// Shows the list bound to viewModel; choosing a row sets SelectedItem to itemOfRow of it.
        /// A full page goes on the modal stack while a modal page is showing, so it comes on top.
        /// </summary>
        protected async Task ShowListAsync<TCell>(ListViewCustomViewModel viewModel, Func<object, object> itemOfRow) where TCell : Cell, new()
        {
            if (FullPageOrPopup == FullPageOrPopup.Popup)
            {
                var popup = new FilterableListViewPopup<TCell> { BindingContext = viewModel };
                popup.ItemSelected += () =>
                {
                    SelectedItem = itemOfRow(popup.SelectedItem);
                    return Task.CompletedTask;
                };
                await PopupNavigation.Instance.PushAsync(popup);
                return;
            }

            var navigation = Container.Get<INavigation>();
            var page = new FilterableListViewPage<TCell> { BindingContext = viewModel, Title = Text };
            page.IsModal = navigation.ModalStack.Count > 0;
            page.AddBackButton();
            page.ItemSelected += async (sender, args) =>
            {
                SelectedItem = itemOfRow(page.SelectedItem);
                if (page.IsModal)
                {
                    await navigation.PopModalAsync();
                }
                else
                {
                    await navigation.PopAsync();
                }
            };

            if (page.IsModal)
            {
                await navigation.PushModalAsync(page);
            }
            else
            {
                await navigation.PushAsync(page);
            }
        }

        /// <summary>
        /// The text a row of the list shows for an item.
        /// </summary>
        protected static string GetItemText(object item)
        {
            return (item as IBasicTextViewModel)?.Description ?? (item as IThreeTextViewModel)?.TopLeftText ?? item?.ToString();
        }

        protected virtual void UpdateText()
        {
            if (SelectedItem != null)
            {
                Text = GetItemText(SelectedItem);
            }
        }

        private static void HandleSelectedItemChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((FullPagePickerStandard)bindable).UpdateText();
        }
    }
}
