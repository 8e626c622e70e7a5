/*
 * Builds the print settings screen for concrete printing flows and saves the user's choices back
 * to their settings. CreatePrintSettingsViewModel copies the user-specific settings from the
 * container into a new view model, but only when the printer requires the user to pick a device
 * type. CreatePrintSettingsScreen binds that view model to a new page and routes its print,
 * preview and Bluetooth refresh clicks to the subclass hooks or to a fresh device list.
 * GoToPrintSettingsScreen runs these two steps in order and pushes the page.
 * ApplyViewModelToSettings copies the choices back onto a settings object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelveVia.Printing;
using SelveVia.Interfaces;
using SelveVia.Models;
using SelveVia.Pages;
using SelveVia.Popups;
using SelveVia.Remote;
using SelveVia.Utilities;
using SelveVia.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SelveVia.Flows
{
    public abstract class PrintingFlowBase : FlowBase
    {
        protected PrintingFlowBase() : base(true)
        {
        }

        protected abstract void CreateNewUserSpecificSettings();
        protected abstract Task PerformPrint(PrintSettingsViewModel viewModel);
        protected abstract void GoToPreviewScreen(PrintSettingsViewModel viewModel);

        protected ViewModelT CreatePrintSettingsViewModel<ViewModelT>() where ViewModelT : PrintSettingsViewModel, new()
        {
            var viewModel = new ViewModelT();

            // Printer device related
            var printer = Container.Get<IPrinter>();
            if (printer.RequiresUserToPickDeviceType)
            {
                // The settings are read from the container a few lines below, so the subclass is
                // asked to create them first when none are registered.
                if (!Container.Has<UserSpecificSettingsModelBase>())
                {
                    CreateNewUserSpecificSettings();
                }

                viewModel.ShowPrinterSelectionUi = true;
                viewModel.AvailablePrinterDevices = new List<object>(printer.GetAvailablePrinters());

                var settingsModel = Container.Get<UserSpecificSettingsModelBase>();
                string defaultFromSettings = settingsModel.DefaultBluetoothAddress;
                // Devices are matched to the saved default by their string form, the same form
                // ApplyViewModelToSettings stores. If the saved address is not in the list, the
                // first device is chosen instead, or null if the list is empty.
                var matchingPrinter = viewModel.AvailablePrinterDevices.FirstOrDefault(item => item.ToString() == defaultFromSettings);
                if (matchingPrinter != null)
                {
                    viewModel.SelectedPrinterDevice = matchingPrinter;
                }
                else
                {
                    viewModel.SelectedPrinterDevice = viewModel.AvailablePrinterDevices.FirstOrDefault();
                }


                viewModel.TicketPrintLayout = settingsModel.PrintUsingTicketLayout ?
                    TicketPrintLayout.Ticket :
                    TicketPrintLayout.Receipt;

                // 4 inch printer?
                if (settingsModel.IsPrintingOn4InchPrinter)
                {
                    // The width is Four only when the saved flag is set; any other case falls to
                    // Three.
                    viewModel.PrinterWidth = PrinterInches.Four;
                }
                else
                {
                    viewModel.PrinterWidth = PrinterInches.Three;
                }

                viewModel.PaperWidthInInches = settingsModel.PaperSize;
                viewModel.FontSize = settingsModel.PrintFontSize;
            }

            // When the printer does not require a device choice, the view model comes back with
            // its defaults and the printer selection UI stays off.
            return viewModel;
        }

        protected void ApplyViewModelToSettings(PrintSettingsViewModel viewModel, UserSpecificSettingsModelBase settings)
        {
            // Stores null when no device is selected.
            settings.DefaultBluetoothAddress = viewModel.SelectedPrinterDevice?.ToString();
            // Records which printer type goes with the selected device. If no device is selected,
            // no association is recorded.
            if (viewModel.SelectedPrinterDevice != null)
            {
                // Indexer assignment overwrites any earlier entry for the same device; the type is
                // stored as null when it is not a string.
                settings.BluetoothDevicePrinterTypeAssociation[viewModel.SelectedPrinterDevice.ToString()] = viewModel.SelectedPrinterType as string;
            }
            settings.PrintUsingTicketLayout = viewModel.EffectivePrintUsingTicketLayout;
            // Only an effective width of Four saves true; every other width saves false.
            settings.IsPrintingOn4InchPrinter = viewModel.EffectivePrinterWidth == PrinterInches.Four;
            settings.PaperSize = viewModel.PaperWidthInInches;
            settings.PrintFontSize = viewModel.FontSize;
        }

        protected virtual async Task GoToPrintSettingsScreen<ScreenType, ViewModelType>()
            where ScreenType : PrintSettingsPageBase, new()
            where ViewModelType : PrintSettingsViewModel, new()
        {
            ViewModelType printSettingsViewModel = CreatePrintSettingsViewModel<ViewModelType>();
            var printSettingsScreen = CreatePrintSettingsScreen<ScreenType, ViewModelType>(printSettingsViewModel);

            // Push the screen
            await PushPageAsync(printSettingsScreen, animated: true);
        }

        protected ScreenType CreatePrintSettingsScreen<ScreenType, ViewModelType>(ViewModelType viewModel)
            where ScreenType : PrintSettingsPageBase, new()
            where ViewModelType : PrintSettingsViewModel, new()
        {
            var printSettingsScreen = new ScreenType();
            printSettingsScreen.BindingContext = viewModel;

            // Each handler captures the same view model instance that is bound to the screen, so
            // clicks act on the user's current choices.
            printSettingsScreen.PrintClicked += () => PerformPrint(viewModel);
            printSettingsScreen.PrintPreviewClicked += (not, used) => GoToPreviewScreen(viewModel);
            // Refreshing replaces only the device list; SelectedPrinterDevice keeps its earlier
            // value.
            printSettingsScreen.RefreshBluetoothButtonClicked += (not, used) => {
                List<object> printerDevices = new List<object>(Container.Get<IPrinter>().GetAvailablePrinters());
                viewModel.AvailablePrinterDevices = printerDevices;
            };
            return printSettingsScreen;
        }
    }
}
