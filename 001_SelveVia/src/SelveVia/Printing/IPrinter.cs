/*
 * Declares a printer abstraction that prints either labeled list items or a table with shared
 * print settings. It also reports whether printing is available and lists the available printers
 * as untyped objects. Both print calls are asynchronous, while the availability check and the
 * printer list are synchronous.
 */
using SelveVia.ViewModels;
using System.Collections.Generic;
using System.Threading.Tasks;
using SelveVia.ErrorHandling;
using IxleRia.ErrorHandling;

namespace SelveVia.Printing
{
    public interface IPrinter
    {
        bool RequiresUserToPickDeviceType { get; }
        Task<GeneralResponse> PrintListItems(IEnumerable<LabeledListItem> listItems, PrintSettingsViewModel viewModel);
        Task<GeneralResponse> PrintTable(Table table, PrintSettingsViewModel viewModel);
        PrinterConnectionResponse IsPrintingAvailable();
        IReadOnlyCollection<object> GetAvailablePrinters();
    }

    /// <summary>
    /// Fixed display names for three print routes.
    /// </summary>
    public static class PrinterConsts
    {
        public const string BluetoothPrinterName = "Bluetooth Printer";
        public const string AirPrintName = "Apple AirPrint";
        public const string AndroidPrintService = "Android Print Service";
    }

}
