using SelveVia.ViewModels;

namespace SelveVia.Interfaces
{
    /// <summary>
    /// A barcode page found on the ticket creation flow for valve and seal numbers
    /// </summary>
    public interface IBarcodePage
    {
        /// <summary>
        /// The view model behind the barcode entry for valve or seal numbers.
        /// </summary>
        BarcodeViewModel ViewModel { get; }
    }
}
