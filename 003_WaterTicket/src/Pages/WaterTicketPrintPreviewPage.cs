using System.Collections.Generic;
using SelveVia.Forms;
using SelveVia.Pages;
using SelveVia.ViewModels;

namespace WaterTicket.Pages
{
    /// <summary>
    /// Shows the lines of a water ticket receipt the way they are sent to the printer.
    /// </summary>
    public class WaterTicketPrintPreviewPage : FlowGridPageBase
    {
        public WaterTicketPrintPreviewPage(ICollection<LabeledListItem> items) : base(false)
        {
            BindingContext = items;

            var listView = new LabeledListView { ItemsSource = items };
            MainStackLayout.Children.Add(listView);

            AddBackButton();
        }
    }
}
