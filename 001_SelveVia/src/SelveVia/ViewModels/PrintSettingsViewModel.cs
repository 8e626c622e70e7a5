/*
 * Holds the printer choices for a print screen and derives from them which controls are shown and
 * the effective printer width, paper width and layout. Stored values go through the base Get/Set
 * store. Computed properties carry DependsOn attributes naming the values they read. Selecting a
 * device can fill in the printer type from the device-to-type map saved in user settings. Validate
 * checks the selection only while the selection UI is shown, then asks IPrinter whether printing
 * is available. DuplicateAccordingToNumberOfCopies repeats a finished print command once per copy.
 */
using SelveVia.ErrorHandling;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.Printing;
using System.Collections.Generic;
using System.Text;

namespace SelveVia.ViewModels
{
    public class PrintSettingsViewModel : ViewModel
    {
        public Dictionary<string, List<int>> CategorizedDocumentsToPrint = new Dictionary<string, List<int>>();

        /// <summary>
        /// This is evaluated on every read by asking the device for its operating system name.
        /// </summary>
        public bool ShowOffsetTextSwitch => Container.Get<IDevice>().OperatingSystem == "Android";

        public bool ShowPrinterSelectionUi
        {
            get { return Get<bool>(nameof(ShowPrinterSelectionUi)); }
            set { Set(value, nameof(ShowPrinterSelectionUi)); }
        }

        public List<object> AvailablePrinterDevices
        {
            get { return Get<List<object>>(nameof(AvailablePrinterDevices)); }
            set { Set(value, nameof(AvailablePrinterDevices)); }
        }

        [DependsOn(nameof(AvailablePrinterDevices))]
        public bool ShowNoBluetoothDevicesMessage => !(AvailablePrinterDevices?.Count > 0);

        public object SelectedPrinterDevice
        {
            get { return Get<object>(nameof(SelectedPrinterDevice)); }
            set
            {
                // The type lookup happens only when Set returns true and the selection UI is
                // shown. A device with no saved entry leaves SelectedPrinterType unchanged.
                if (Set(value, nameof(SelectedPrinterDevice)))
                {
                    if (ShowPrinterSelectionUi)
                    {
                        string printerDevice = value?.ToString();
                        if (!string.IsNullOrEmpty(printerDevice))
                        {
                            if (Container.Has<UserSpecificSettingsModelBase>())
                            {
                                var settings = Container.Get<UserSpecificSettingsModelBase>();
                                if (settings.BluetoothDevicePrinterTypeAssociation.ContainsKey(printerDevice))
                                {
                                    SelectedPrinterType = settings.BluetoothDevicePrinterTypeAssociation[printerDevice];
                                }
                            }
                        }
                    }
                }
            }
        }

        [DependsOn(nameof(SelectedPrinterDevice))]
        public bool ShowPrinterTypePicker => !IsAppleAirPrintService && !IsAndroidPrintService;

        /// <summary>
        /// The as-string cast means only a string device value can match; here the match is exact,
        /// whereas IsAndroidPrintService uses a Contains test.
        /// </summary>
        public bool IsAppleAirPrintService => SelectedPrinterDevice as string == "Apple AirPrint";

        public bool IsAndroidPrintService
        {
            get
            {
                return SelectedPrinterDevice?.ToString()?.Contains("Android Print Service") == true;
            }
        }

        [DependsOn(nameof(SelectedPrinterType))]
        public bool ShowFontSizePicker => IsAndroidPrintService;
        public int FontSize
        {
            get { return Get<int>(nameof(FontSize)); }
            set { Set(value, nameof(FontSize)); }
        }

        // These are used to match the printer device with the printer type.
        public List<object> PrinterTypes
        {
            get { return Get<List<object>>(nameof(PrinterTypes)); }
            set { Set(value, nameof(PrinterTypes)); }
        }

        public object SelectedPrinterType
        {
            get { return Get<object>(nameof(SelectedPrinterType)); }
            set { Set(value, nameof(SelectedPrinterType)); }
        }

        [DependsOn(nameof(ShowPrinterTypePicker))]
        [DependsOn(nameof(SelectedPrinterType))]
        public bool ShowPrinterPaperWidthUi
        {
            get
            {
                // This requires both a visible type picker and one of five named types. For
                // example, "Star" or an AirPrint device gives false.
                if (ShowPrinterTypePicker)
                {
                    if (SelectedPrinterType?.ToString() == "Zebra" ||
                        SelectedPrinterType?.ToString() == "Brother" ||
                        SelectedPrinterType?.ToString() == "Datamax" ||
                        SelectedPrinterType?.ToString() == "TSC" ||
                        SelectedPrinterType?.ToString() == "General CPCL Printer")
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public PrinterInches PrinterWidth
        {
            get { return Get<PrinterInches>(nameof(PrinterWidth)); }
            set { Set(value, nameof(PrinterWidth)); }
        }

        [DependsOn(nameof(PrinterWidth))]
        [DependsOn(nameof(ShowPrinterPaperWidthUi))]
        public PrinterInches EffectivePrinterWidth
        {
            get
            {
                // When the width UI is hidden, the width falls back to three inches whatever
                // PrinterWidth holds. For example, an Android Print Service device always gives
                // Three.
                if (ShowPrinterPaperWidthUi)
                {
                    return PrinterWidth;
                }
                return PrinterInches.Three;
            }
        }

        [DependsOn(nameof(EffectivePrinterWidth))]
        public decimal EffectivePrinterWidthInInches => EffectivePrinterWidth == PrinterInches.Three ? 3 : 4;

        [DependsOn(nameof(PrinterWidth))]
        [DependsOn(nameof(SelectedPrinterDevice))]
        public bool ShowPaperWidthUi => PrinterWidth == PrinterInches.Four &&
                                        !IsAndroidPrintService && !IsAppleAirPrintService;

        public decimal PaperWidthInInches
        {
            get { return Get<decimal>(nameof(PaperWidthInInches)); }
            set { Set(value, nameof(PaperWidthInInches)); }
        }

        [DependsOn(nameof(PaperWidthInInches))]
        public string PaperWidthInchesDisplay => $"{PaperWidthInInches}\"";

        [DependsOn(nameof(FontSize))]
        public string FontSizeDisplay => $"{FontSize}px";

        [DependsOn(nameof(EffectivePrinterWidth))]
        [DependsOn(nameof(PaperWidthInInches))]
        public decimal EffectivePaperWidthInInches => EffectivePrinterWidth == PrinterInches.Four ? PaperWidthInInches : 3;

        [DependsOn(nameof(SelectedPrinterDevice))]
        [DependsOn(nameof(SelectedPrinterType))]
        public bool ShowTicketLayoutPrintUi =>
            (SelectedPrinterType?.ToString() == "Zebra" ||
             SelectedPrinterType?.ToString() == "Brother" ||
             SelectedPrinterType?.ToString() == "TSC" ||
             SelectedPrinterType?.ToString() == "General CPCL Printer") &&
            SelectedPrinterDevice?.ToString() != "Apple AirPrint" &&
            SelectedPrinterDevice?.ToString() != "Android Print Service";

        public TicketPrintLayout TicketPrintLayout
        {
            get { return Get<TicketPrintLayout>(nameof(TicketPrintLayout)); }
            set { Set(value, nameof(TicketPrintLayout)); }
        }

        [DependsOn(nameof(ShowTicketLayoutPrintUi))]
        [DependsOn(nameof(TicketPrintLayout))]
        public bool EffectivePrintUsingTicketLayout => TicketPrintLayout == TicketPrintLayout.Ticket && ShowTicketLayoutPrintUi;

        [DependsOn(nameof(SelectedPrinterDevice))]
        public bool ShowNumberOfCopiesUi =>
            SelectedPrinterDevice?.ToString() != "Apple AirPrint" &&
            SelectedPrinterDevice?.ToString() != "Android Print Service";

        public int NumberOfCopies
        {
            get { return Get<int>(nameof(NumberOfCopies)); }
            set { Set(value, nameof(NumberOfCopies)); }
        }

        public PrintSettingsViewModel()
        {
            // The defaults are three-inch paper, 16px font and one copy.
            PaperWidthInInches = 3;
            FontSize = 16;
            NumberOfCopies = 1;

            // The list order is the order the picker shows. Non-Android devices get only the first
            // three types.
            PrinterTypes = new List<object>();
            PrinterTypes.Add("Zebra");
            PrinterTypes.Add("Brother");
            PrinterTypes.Add("TSC");
            if (Container.Get<IDevice>().OperatingSystem == "Android")
            {
                PrinterTypes.Add("Datamax");
                PrinterTypes.Add("Citizen");
                PrinterTypes.Add("Star");
                PrinterTypes.Add("General CPCL Printer");
            }
        }

        protected override void AddValidationRules()
        {
        }

        public override GeneralResponse Validate()
        {
            // The checks run in order, and the first failing one sets the message.
            var response = GeneralResponse.SuccessfulResponse;
            if (ShowPrinterSelectionUi)
            {
                if (ShowNoBluetoothDevicesMessage)
                {
                    response.Succeeded = false;
                    response.Message = Strings.Get(Strings.KEYS.T_NoPrinterDetected_Printing);
                }
                else if (SelectedPrinterDevice == null)
                {
                    response.Succeeded = false;
                    response.Message = Strings.Get(Strings.KEYS.T_SelectPrinterDevice_Printing);
                }
                else if (SelectedPrinterType == null && ShowPrinterTypePicker)
                {
                    response.Succeeded = false;
                    response.Message = Strings.Get(Strings.KEYS.T_SelectPrinterType_Printing);
                }
            }
            // The availability check runs when the selection checks pass or the selection UI is
            // hidden. Its response replaces the current one, and a failure gets the localized
            // prefix before its own message.
            if (response.Succeeded)
            {
                response = Container.Get<IPrinter>().IsPrintingAvailable();
                if (!response.Succeeded)
                {
                    response.Message = Strings.Get(Strings.KEYS.T_UnableToPrint_Printing) + " " + response.Message;
                }
            }
            return response;
        }

        public string DuplicateAccordingToNumberOfCopies(string printCommand)
        {
            // A count of 1, 0 or a negative number returns the command unchanged. A count above 1
            // reads printCommand.Length, so the command must then be non-null.
            if (NumberOfCopies > 1)
            {
                // Capacity is set to length times copies, so "ABC" with 3 copies reserves 9
                // characters and yields "ABCABCABC".
                var printCommandBuilder = new StringBuilder(printCommand.Length * NumberOfCopies);
                printCommandBuilder.Append(printCommand);
                for (int i = 1; i < NumberOfCopies; i++)
                {
                    printCommandBuilder.Append(printCommand);
                }
                printCommand = printCommandBuilder.ToString();
            }
            return printCommand;
        }
    }
}
