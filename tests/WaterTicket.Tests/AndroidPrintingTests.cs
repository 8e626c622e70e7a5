/*
 * Checks that a water ticket's receipt reaches the printer output file through PrinterAndroid.
 * StartPrinter points the host's printer output at a temp file, registers an Android device and a
 * finder loaded with fixed server data, and returns the printer. SettingsFor picks the paired
 * Bluetooth printer from that printer's own list, and Receipt builds the print items for one
 * ticket. Each test calls TestApp.Start before StartPrinter, and both fill the shared Container.
 * Zebra output is compared byte for byte with the CPCL formatter's text, and Star output is
 * checked as plain text repeated once per copy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using SelveVia;
using SelveVia.Forms.BackgroundService.Droid;
using SelveVia.Forms.ContainerModels.Droid;
using SelveVia.Interfaces;
using SelveVia.Models;
using SelveVia.Printing;
using SelveVia.ViewModels;
using StandIn.Device;
using WaterTicket.DataAccess;
using WaterTicket.Models;
using WaterTicket.Tests.Helpers;
using Xunit;

namespace WaterTicket.Tests
{
    public class AndroidPrintingTests
    {
        private static PrinterAndroid StartPrinter(string outputPath)
        {
            // Each test passes a new temp file here, so one test's printed bytes never mix with
            // another's.
            HostDevice.PrinterOutputPath = outputPath;
            AndroidApplicationStatus.ApplicationContext = Android.App.Application.Context;
            Container.Set<IDevice>(new AndroidDevice());
            // The well name "Johnson 1-22" and the facility "SWD 7" set here are the texts the
            // tests later find in what was printed.
            FinderWater.SetServerData(new WaterTicketServerDataCache
            {
                Version = 5,
                TruckInfo = new TruckInfoModel { CompanyName = "Dry Creek Hauling", CompanyAddress = "1 Main St", EmergencyNumber = "555-0100" },
                Companies = { new Company { CompanyId = 5, CompanyName = "Dry Creek Hauling" }, new Company { CompanyId = 6, CompanyName = "Badlands Water" } },
                Fields = { new Field { FieldId = 2, FieldName = "Bakken" } },
                Wells = { new Well { WellId = 11, Name = "Johnson 1-22", FieldId = 2 } },
                TankTypes = { new TankType { TankTypeId = 4, TankDescription = "400 bbl" } },
                Tanks = { new Tank { TankId = 21, WellId = 11, TankTypeId = 4, ProducerId = "WT-3" } },
                ProductTypes = ProductType.GetStandardProductTypes().ToList(),
                WaterTicketDeliveryLocations = { new WaterTicketDeliveryLocation { ResourceNumber = "FAC-1", FacilityName = "SWD 7", FacilityOperator = "Prairie Disposal" } },
            });
            Container.Set<IFinder>(new FinderWater());
            return new PrinterAndroid();
        }

        private static PrintSettingsViewModel SettingsFor(PrinterAndroid printer, string printerType)
        {
            // Single throws unless exactly one Bluetooth entry carries the host's paired printer
            // name, so a missing or doubled printer fails before anything is printed.
            return new PrintSettingsViewModel
            {
                SelectedPrinterDevice = printer.GetAvailablePrinters().OfType<BluetoothPrinterToStringWrapper>().Single(item => item.BackingObject?.Name == HostDevice.PairedPrinterName),
                SelectedPrinterType = printerType,
            };
        }

        private static ICollection<LabeledListItem> Receipt(WaterTicketModel ticket)
        {
            // The ticket is passed both as the ticket and as the only member of the ticket list,
            // together with its own delivery tickets.
            return WaterTicketReceiptPrintBuilder.GetWaterTicketPrintItems(ticket, new List<WaterTicketModel> { ticket }, ticket.DeliveryTickets);
        }

        [Fact]
        public async Task AWaterTicketPrintedOnTheBluetoothPrinterArrivesAsTheReceiptBuildersCpcl()
        {
            await TestApp.Start();
            var output = Path.Combine(Path.GetTempPath(), "printer-" + Guid.NewGuid() + ".out");
            var printer = StartPrinter(output);
            var ticket = WaterTicketConversionTests.SampleTicket();

            var response = await printer.PrintListItems(Receipt(ticket), SettingsFor(printer, PrinterTypes.Zebra));

            Assert.True(response.Succeeded, response.Message);
            // The expected text is rebuilt from a fresh Receipt call and the CPCL formatter,
            // independently of the printer, so the Zebra path is tied to exactly that formatter's
            // output.
            var expected = new CpclPrinterFormatter().GetFormattedText(Receipt(ticket));
            Assert.StartsWith("! 0 200 200 ", expected);
            Assert.Contains("Johnson 1-22", expected);
            Assert.Contains("SWD 7", expected);
            // Latin-1 turns each character into one byte, so the file must hold exactly those
            // bytes, with nothing added or dropped by the Bluetooth path.
            Assert.Equal(Encoding.Latin1.GetBytes(expected), File.ReadAllBytes(output));
            File.Delete(output);
        }

        [Fact]
        public async Task ALinePrinterGetsPlainTextOnceForEveryCopy()
        {
            await TestApp.Start();
            var output = Path.Combine(Path.GetTempPath(), "printer-" + Guid.NewGuid() + ".out");
            var printer = StartPrinter(output);
            var ticket = WaterTicketConversionTests.SampleTicket();
            var settings = SettingsFor(printer, PrinterTypes.Star);
            // Two copies make the output exactly twice one copy, which the half-and-half check
            // below depends on.
            settings.NumberOfCopies = 2;

            var response = await printer.PrintListItems(Receipt(ticket), settings);

            Assert.True(response.Succeeded, response.Message);
            var printed = Encoding.Latin1.GetString(File.ReadAllBytes(output));
            // Plain-text output opens with the receipt heading and a notice line, each ended by CR
            // LF.
            Assert.StartsWith("SelveVia Water Ticket\r\nThis is not a complete ticket.\r\n", printed);
            // "TEXT " and "ENDML" are words of the CPCL format, so their absence shows no CPCL was
            // sent to the Star printer.
            Assert.DoesNotContain("TEXT ", printed);
            Assert.DoesNotContain("ENDML", printed);
            // Two copies: the same lines twice.
            Assert.Equal(printed.Substring(0, printed.Length / 2), printed.Substring(printed.Length / 2));
            // The well name from the server data appears on its labelled line in the plain text.
            Assert.Contains("Lease/Pad Name... Johnson 1-22", printed);
            File.Delete(output);
        }
    }
}
