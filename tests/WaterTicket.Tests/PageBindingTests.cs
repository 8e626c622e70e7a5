using System.Collections.Generic;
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
        static IEnumerable<Element> Tree(Element element)
        {
            yield return element;
            var children = element is ContentPage page ? new[] { page.Content }
                : element is Layout<View> layout ? layout.Children.ToArray() : new View[0];
            foreach (var child in children.Where(child => child != null))
                foreach (var descendant in Tree(child))
                    yield return descendant;
        }

        [Fact]
        public async Task TheNoItemsMessageFollowsItemsAddedOrClearedAfterBinding()
        {
            await TestApp.Start();
            Container.Set<IDevice>(new AndroidDevice());
            var viewModel = new FilterableListSelectionViewModel<ToStringToDescriptionViewModel>();
            var page = new FilterableListViewPage<BasicTextCell>(true) { BindingContext = viewModel };
            viewModel.MessageShownIfNoItems = "No tanks found";
            var message = Assert.Single(Tree(page).OfType<Label>().Where(label => label.Text == "No tanks found"));
            Assert.True(message.IsVisible);

            viewModel.Add(new ToStringToDescriptionViewModel("Tank 1"));
            await TestApp.WaitFor(() => !message.IsVisible);

            viewModel.Clear();
            await TestApp.WaitFor(() => message.IsVisible);
        }
    }
}
