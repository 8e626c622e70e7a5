/*
 * Print settings page: the base layout, then printer/device, print layout, paper size and print
 * button sections, in that order.
 */
using SelveVia.Pages;

namespace WaterTicket.Pages
{
    class PrintSettingsPageWater : PrintSettingsPageBase
    {
        protected override void CreateLayout()
        {
            base.CreateLayout();
            AddPrinterSelectionAndDeviceUi();
            AddPrintLayoutUi();
            AddPrinterPaperSizeUi();
            AddPrintButton();
        }
    }
}
