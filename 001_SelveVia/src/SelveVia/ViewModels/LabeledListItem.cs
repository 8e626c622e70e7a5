/*
 * Holds one list row: label, detail text, formatting options and a format index.
 */
using SelveVia.Converters;
namespace SelveVia.ViewModels
{
    public class LabeledListItem
    {
        public string Label { get; set; }
        public string Detail { get; set; }
        public FormattingOptions Formatting { get; set; }
        public int SpecialFormatIndex { get; set; }
    }
}
