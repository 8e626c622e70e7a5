/*
 * Wraps one Route as a list row whose title is the route description and whose detail shows the
 * number of wells whose RouteId matches.
 */
using System.Linq;
using SelveVia.Forms.Cells;
using SelveVia.Interfaces;
using SelveVia.Models;
using Xamarin.Forms;

namespace SelveVia.ViewModels
{
    public class RouteSubscriptionListItemViewModel : MultiSelectViewModel, ITwoTextViewModel, IListItemViewModel
    {
        public int ID { get; set; }
        public string Title { get => Get<string>(); private set => Set(value); }
        public bool OriginalSubscriptionValue { get => Get<bool>(); set => Set(value); }
        public Route BackingData { get; private set; }
        public string Detail { get; private set; }        

        public RouteSubscriptionListItemViewModel(Route route)
        {
            BackingData = route;
            Title = route.Description;

            // Every well from the finder is scanned once, at construction, so three matches give
            // "Wells: 3", and the text does not change if wells change later.
            var wellCount = Container.Get<IFinder>().GetAllWells().Count(item => item.RouteId == route.RouteId);
            Detail = $"Wells: {wellCount}";
        }        
    }
}
