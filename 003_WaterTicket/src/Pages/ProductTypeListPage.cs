/*
 * Lets the user pick a product type from a filterable list, with a block above it showing the load
 * request's product type. View model flags decide which parts appear: the load-request block, the
 * list and its prompt, the disagree button, and either a single back button or a back/next pair.
 * The first action of the back/next pair raises UseLoadRequestOption, so the page's owner learns
 * of that choice only through the event.
 */
using System;
using System.Threading.Tasks;
using SelveVia.Content;
using Xamarin.Forms;
using SelveVia.Forms;
using SelveVia.Forms.Cells;
using SelveVia.Forms.Views;
using SelveVia.Managers;
using SelveVia.ViewModels;
using SelveVia.Pages;
using WaterTicket.ViewModels;

namespace WaterTicket.Pages
{
    public class ProductTypeListPage : FilterableListViewPage<BasicTextCell>
    {
        /// <summary>
        /// Raised without a null check by the back/next action, so it needs a subscriber before
        /// that button is pressed.
        /// </summary>
        public event Func<Task> UseLoadRequestOption;

        public ProductTypeListViewModel ViewModel
        {
            get { return BindingContext as ProductTypeListViewModel; }
        }

        public ProductTypeListPage() : base(true)
        {
            Title = Strings.Get("T_SelectProductTypeTitle_WaterProductType");

            var defaultProductTypeUi = CreateDefaultProductTypeUi();
            TopStackLayout.Children.Add(defaultProductTypeUi);

            ModifyListView();

            var selectDifferentProductButton = AddSelectDifferentProductButton();
            MainStackLayout.Children.Add(selectDifferentProductButton);

            var backButton = AddBackButton();
            // The single back button and the back/next pair have separate flags, so the view model
            // decides which set is shown.
            backButton.SetBinding(IsVisibleProperty, nameof(ViewModel.ShowSingleBackButton));

            var backNextButtons = AddBackNextButtons(async () => await UseLoadRequestOption(),
                null);
            backNextButtons.SetBinding(IsVisibleProperty, nameof(ViewModel.ShowBackNextButtons));
        }
        
        View CreateDefaultProductTypeUi()
        {
            var stack = new StackLayout();
            // The whole load-request block is shown or hidden by ShowLoadRequestProductTypeUi.
            stack.SetBinding(IsVisibleProperty, nameof(ViewModel.ShowLoadRequestProductTypeUi));

            var label1 = new StyledLabel
            {
                Text = Strings.Get("T_LoadRequestProduct_WaterProductType"),
            };
            stack.Children.Add(label1);

            var label2 = new StyledLabel
            {
                FontSize = Styling.LargeFontSize,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, 5),
            };
            // The name comes from the view model's ProductTypeName and is shown large and centred.
            label2.SetBinding(Label.TextProperty, nameof(ViewModel.ProductTypeName));
            stack.Children.Add(label2);

            var label3 = new StyledLabel
            {
                Text = Strings.Get("T_SelectOptionBelow_WaterProductType"),
            };
            // Shares IsListVisible with the list, so this prompt appears exactly when the list
            // does.
            label3.SetBinding(IsVisibleProperty, nameof(ViewModel.IsListVisible));
            stack.Children.Add(label3);

            return stack;
        }

        View AddSelectDifferentProductButton()
        {
            var button = new StyledButton() { Text = Strings.Get("T_DisagreeWithLoadRequest_WaterProductType") };
            button.SetBinding(IsVisibleProperty, nameof(ViewModel.IsDisagreeButtonVisible));
            // Only sets HasTappedDisagreeButton; any change to what is shown has to come through
            // the bound visibility properties.
            button.Clicked += (not, used) => ViewModel.HasTappedDisagreeButton = true;
            button.AutomationId = Ids.SelectADifferentProductType;
            return button;
        }

        void ModifyListView()
        {
            // listSelectionView comes from the base page; its visibility is tied to IsListVisible.
            listSelectionView.SetBinding(IsVisibleProperty, nameof(ViewModel.IsListVisible));
        }

        async Task HandleUseLoadRequestProductType()
        {
            await UseLoadRequestOption();
        }

        new public class Ids
        {
            public const string SelectADifferentProductType = nameof(SelectADifferentProductType);
        }
    }
}
