/*
 * Chainable View helpers: one binds IsVisible to a named binding-context property, the other sets
 * it directly, and each returns the same view.
 */
using SelveVia.Models;
using Xamarin.Forms;

namespace SelveVia.Views
{
    public static class TicketViewExtensions
    {
        public static View AddVisibilityBinding(this View view, string visibilityBinding)
        {
            view.SetBinding(View.IsVisibleProperty, visibilityBinding);
            return view;
        }

        public static View SetVisibility(this View view, bool isVisible)
        {
            view.IsVisible = isVisible;
            return view;
        }
    }
}
