/*
 * Holds the text, colours, font size, layout flags and sizing hints for one printable cell. Its
 * only behaviour is ToString, which joins the title, value and automation id with spaces.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace SelveVia.Printing
{
    public class Cell
    {
        public string TitleText { get; set; }
        public string ValueText { get; set; }
        public string InteractiveInstructionText { get; set; }

        public Color? BackgroundColor { get; set; }
        public Color? OutlineColor { get; set; }
        public FontSize ValueFontSize { get; set; }
        public bool Centered { get; set; }
        public bool NewLine { get; set; }
        public string AutomationId { get; set; }
        public float BorderThickness { get; set; } = 1;

        /// <summary>
        /// The default is one third, written as a decimal literal carried to as many digits as
        /// decimal keeps.
        /// </summary>
        public decimal RatioWidth { get; set; } = 0.3333333333333333333333333333M;
        public bool IncludeSpaceForTitle { get; set; } = true;
        public bool IncludeSpaceForValue { get; set; } = true;
        public int MinimumDigitalHeight { get; set; }

        public List<View> XamarinFormsViews { get; set; } = new List<View>();

        public override string ToString()
        {
            // Null parts concatenate as empty strings, so a cell with no texts yields just two
            // spaces.
            return TitleText + " " + ValueText + " " + AutomationId;
        }
    }
}
