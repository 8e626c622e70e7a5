/*
 * Checks string and decimal extension methods: whole-number parsing, word wrapping, trailing-zero
 * removal and email checking, each with its edge cases.
 */
using System;
using System.Threading.Tasks;
using Xunit;

namespace WaterTicket.Tests
{
    public class ExtensionRulesTests
    {
        [Theory]
        [InlineData("42", 42)]
        [InlineData("-7", -7)]
        [InlineData("4.2", null)]
        [InlineData("abc", null)]
        [InlineData(null, null)]
        public void ToNullableIntGivesNullForTextThatIsNoWholeNumber(string text, int? expected)
        {
            // The null case calls the extension on a null receiver, which the language allows, so
            // ToNullableInt itself has to return null for it.
            Assert.Equal(expected, text.ToNullableInt());
        }

        [Fact]
        public async Task WordWrapBreaksAtTheLastSpaceWithinTheWidthAndKeepsParagraphs()
        {
            string nl = Environment.NewLine;
            // Width 10: "Tank one is full" breaks at the last space within 10 characters, giving
            // "Tank one" (8 characters) and "is full"; the blank line between the paragraphs is
            // kept.
            string wrapped = ("Tank one is full" + nl + nl + "ok").ToWordWrapped(10);

            Assert.Equal("Tank one" + nl + "is full" + nl + nl + "ok", wrapped);
            // A width of 0 leaves the text unwrapped.
            Assert.Equal("abc", "abc".ToWordWrapped(0));
            // A part that starts at a slash and has no break within the width is cut at the width.
            var slashed = Task.Run(() => "ab/cdefghijk".ToWordWrapped(7));
            // The wrap runs on its own task and must finish within ten seconds; otherwise WhenAny
            // returns the delay, Assert.Same fails, and a wrap that never ends cannot hang the
            // run.
            Assert.Same(slashed, await Task.WhenAny(slashed, Task.Delay(TimeSpan.FromSeconds(10))));
            // Traced: "ab" breaks before the slash, "/cdefgh" is cut at the width of 7, and "ijk"
            // remains.
            Assert.Equal("ab" + nl + "/cdefgh" + nl + "ijk", await slashed);
        }

        [Fact]
        public void RemoveTrailing0sKeepsTheValueAndDropsTheScale()
        {
            // 2.500m has a scale of 3; once it is dropped, the invariant culture prints "2.5".
            Assert.Equal("2.5", 2.500m.RemoveTrailing0s().ToString(System.Globalization.CultureInfo.InvariantCulture));
            Assert.Null(((decimal?)null).RemoveTrailing0sNullable());
        }

        [Theory]
        [InlineData("driver@example.com", true)]
        [InlineData("not an address", false)]
        [InlineData("", false)]
        public void IsValidEmailAcceptsOnlyAddresses(string text, bool expected)
        {
            // The empty string is not accepted as an address.
            Assert.Equal(expected, text.IsValidEmail());
        }
    }
}
