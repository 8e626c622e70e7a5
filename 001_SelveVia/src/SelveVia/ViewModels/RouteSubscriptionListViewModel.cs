/*
 * Fills a two-line row for a route with a subscribed or unsubscribed well count. Each setter
 * overwrites BackingData, Title and Detail, so the last call decides what shows.
 */
using SelveVia.Forms.Cells;
using SelveVia.Models;

namespace SelveVia.ViewModels
{
    public class RouteSubscriptionListViewModel: ITwoTextViewModel
    {
        public Route BackingData { get; private set; }
        public string Detail { get; set; }
        public string Title { get; set; }

        public void SetUnsubscribedFrom(Route route, int unsubscribedWellCount)
        {
            BackingData = route;
            Title = route.Description;
            
            // Only exactly 1 takes the singular: 0 gives "0 unsubscribed wells" and 5 gives "5
            // unsubscribed wells".
            if (unsubscribedWellCount == 1)
                Detail = "1 unsubscribed well";
            else
                Detail = $"{unsubscribedWellCount} unsubscribed wells";
        }

        public void SetSubscribedFrom(Route route, int subscribedWellCount)
        {
            BackingData = route;
            Title = route.Description;

            if (subscribedWellCount == 1)
                Detail = "1 subscribed well";
            else
                Detail = $"{subscribedWellCount} subscribed wells";
        }
    }
}
