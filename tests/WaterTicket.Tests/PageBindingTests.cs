/*
 * Checks that the filterable list page keeps its no-items label in step with a view model that was
 * bound before the message, items or clearing arrive. The label, found by its message text, starts
 * visible, hides after one item is added and shows again after Clear.
 */
using System.Linq;
using System.Threading.Tasks;
using SelveVia;
using SelveVia.Forms.Cells;
using SelveVia.Forms.ContainerModels.Droid;
using SelveVia.Interfaces;
using SelveVia.Pages;
using SelveVia.ViewModels;
using WaterTicket.Tests.Helpers;
using Xamarin.Forms;
using Xunit;

namespace WaterTicket.Tests
{
    /// <summary>The shared pages: what their bindings follow.</summary>
    public class PageBindingTests
    {
        [Fact]
        public async Task TheNoItemsMessageFollowsItemsAddedOrClearedAfterBinding()
        {
            await TestApp.Start();
            Container.Set<IDevice>(new AndroidDevice());
            var viewModel = new FilterableListSelectionViewModel<ToStringToDescriptionViewModel>();
            var page = new FilterableListViewPage<BasicTextCell>(true) { BindingContext = viewModel };
            viewModel.MessageShownIfNoItems = "No tanks found";
            var message = Assert.Single(page.Descendants().OfType<Label>().Where(label => label.Text == "No tanks found"));
            Assert.True(message.IsVisible);

            viewModel.Add(new ToStringToDescriptionViewModel("Tank 1"));
            // The visibility change is polled for with TestApp.WaitFor rather than asserted at
            // once.
            await TestApp.WaitFor(() => !message.IsVisible);

            viewModel.Clear();
            await TestApp.WaitFor(() => message.IsVisible);
        }
    }
}
