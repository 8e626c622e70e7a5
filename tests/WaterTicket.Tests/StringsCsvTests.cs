/*
 * Checks that the strings manager reads an embedded CSV resource and returns each text under its
 * key and column index (0 and 1). Quoted fields may hold commas, doubled quotes and CRLF line
 * breaks, and a key starting with a backslash is not loaded.
 */
using SelveVia;
using SelveVia.Interfaces;
using SelveVia.IO;
using SelveVia.Managers;
using Xunit;

namespace WaterTicket.Tests
{
    public class StringsCsvTests
    {
        [Fact]
        public void QuotedFieldsWithCommasQuotesAndLineBreaksLoadUnderTheirKeys()
        {
            // The container gets its file-operations service before the manager is created and
            // loads the resource.
            Container.Set<IFileOperations>(new FileOperations());
            var manager = new StringsManagerBase();

            // The resource name is passed together with this test type.
            manager.AddStringsFromCsv("WaterTicket.Tests.QuotedStrings.csv", typeof(StringsCsvTests));

            Assert.Equal("Atrás", manager.GetString("T_Plain", 1));
            Assert.Equal("Tank 1, top", manager.GetString("T_Comma", 0));
            Assert.Equal("Tanque 1, arriba", manager.GetString("T_Comma", 1));
            Assert.Equal("Di \"sí\"", manager.GetString("T_Quote", 1));
            Assert.Equal("Line one\r\nLine two", manager.GetString("T_Break", 0));
            Assert.Equal("Line one\r\nLine two", manager.GetString("T_Break", 1));
            // A key that was not loaded yields "Unknown Key: " followed by the key. Here that key
            // is the backslash row.
            Assert.Equal("Unknown Key: \\comment", manager.GetString("\\comment"));
        }
    }
}
