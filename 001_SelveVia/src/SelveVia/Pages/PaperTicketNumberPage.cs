/*
 * Reuses the barcode-scanning page for paper ticket numbers, changing only its title, which comes
 * from a localized string.
 */
using SelveVia.Managers;
using SelveVia.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelveVia.Pages
{
    public class PaperTicketNumberPage : ScanBarcodePage
    {
        public PaperTicketNumberPage()
        {
            Title = Strings.Get("T_PaperTicketNumberPageTitle_PaperTicketNumberUi");
        }

        public class Ids : ScanBarcodePage.Ids
        {
            /// <summary>
            /// Reuses the barcode page's entry id for the ticket number.
            /// </summary>
            public const string PaperTicketNumberEntry = "Barcode_Entry";
        }
    }
}
