/*
 * Builds CPCL command text for a label printer in two ways. In the first, a list of labeled items
 * is printed as one text line after another. In the second, a Table's processed cells are placed
 * by their inch positions converted to 200-dpi dots. Both append TEXT and LINE commands to a
 * StringBuilder, then insert the "!" header at position 0, since the total height is known only at
 * the end, and finish with PRINT. LineCount is shared state for the list path: it is reset at the
 * start, advanced as lines are written, and used for each y position and the header height.
 * lastCentered tracks alignment from one cell to the next in the table path.
 */
using SelveVia.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SelveVia.Printing
{
    public class CpclPrinterFormatter
    {
        private char[] newLineCharacterInArray = { '\n' };

        /// <summary>
        /// Used both for the two resolution fields of the header and for converting inches to dots.
        /// </summary>
        private const int Dpi = 200; 

        /// <summary>
        /// Width in dots of the separator line in the list path.
        /// </summary>
        private const int PrintWidth = 550;

        /// <summary>
        /// Height in dots of one text line in the list path; a line's y is LineHeight * LineCount.
        /// </summary>
        private const int LineHeight = 25; 

        // CPCL: Every non-graphics line input must be terminated with a CRLF (carriage return and line feed), indicating 
        // the end of a variable length field.
        const string endOfLine = "\r\n";

        /// <summary>
        /// Height of the title area that GetPrintedHeightForCell reserves when a cell has space for
        /// a title.
        /// </summary>
        private const int heightForCellWithNoValue = 32;
        /// <summary>
        /// Distance from the top of the row to the first title line.
        /// </summary>
        private const int TitleTextYOffset = 8;
        /// <summary>
        /// Distance from the top of the row to the value text when the cell includes title space.
        /// </summary>
        private const int valueTextYOffset = 28;

        /// <summary>
        /// Passed to ToWordWrapped as the wrap width for list items.
        /// </summary>
        public int NumberOfCharactersPerLine { get; set; } = 32;

        public int LineCount { get; set; }
        public int LeftTextOffset { get; set; }
        /// <summary>
        /// When set, the list path skips the header and PRINT and writes separators as underscores.
        /// Items are still written with TEXT prefixes.
        /// </summary>
        public bool StripTextCommands { get; set; }

        /// <summary>
        /// Font 0, size 3 at x 0, on the current line: with LineCount 4 this gives "TEXT 0 3 0 100
        /// ".
        /// </summary>
        private string CPCL_TextCmd
        {
            get
            {
                var font = 0;
                var size = 3;
                var x = 0;
                var y = LineHeight * LineCount;
                return GetTextLinePrefix(font, size, x, y);
            }
        }

        private string CPCL_BoldTextCmd
        {
            get
            {
                // Font 5, size 0, at the same y rule as the normal text command.
                return "TEXT 5 0 0 " + (LineHeight * LineCount) + " ";
            }
        }

        private int TotalPrintHeight
        {
            // Adds three lines of margin: 10 lines give (10 + 3) * 25 = 325 dots.
            get { return (LineCount + 3) * LineHeight; }
        }

        private string CPCL_HorizontalLine
        {
            get
            {
                // Draws at the middle of the current line: with LineCount 2, 25 * 2.5 = 62.5,
                // truncated to 62. The line is 2 dots thick.
                var yStart = (int)(LineHeight * (.5 + LineCount));
                return PrintLine(0, yStart, PrintWidth, yStart, 2);
            }
        }

        public string GetFormattedText(IEnumerable<LabeledListItem> items)
        {
            // LineCount must restart at zero because the y positions and the header height are
            // taken from it.
            LineCount = 0;
            StringBuilder sb = new StringBuilder();
            foreach (LabeledListItem item in items)
            {
                AppendItem(NumberOfCharactersPerLine, sb, item);
            }
            if (!this.StripTextCommands)
            {
                sb.Append("PRINT" + endOfLine);
                // The header goes at the front after the body is built, because TotalPrintHeight
                // needs the final LineCount. Its fields are offset, two resolutions, height and a
                // quantity of 1.
                sb.Insert(0,
                          "! " + LeftTextOffset + " " + Dpi + " " + Dpi + " " +
                          TotalPrintHeight + " " + 1 + endOfLine);
            }

            return sb.ToString();
        }

        private void AppendItem(int maxLineWidth, StringBuilder sb, LabeledListItem item)
        {
            // A separator uses one line and never reaches AppendItemValues.
            if (item.Formatting == FormattingOptions.Separator)
            {
                if (StripTextCommands)
                {
                    sb.Append("______________________" + endOfLine);
                }
                else
                {
                    sb.Append(this.CPCL_HorizontalLine);
                }
                LineCount += 1;
                return;
            }

            // This writes the empty string back onto the item itself, so later readers of
            // item.Detail see "" instead of null.
            if (item.Detail == null) { item.Detail = string.Empty; }
            string labelText = item.Label;
            string detailText = item.Detail;
            var formatting = item.Formatting;

            AppendItemValues(maxLineWidth, sb, labelText, detailText, formatting);
        }

        /// <summary>
        /// The first switch builds the wrapped text for the formatting option. It then jumps with
        /// goto to the Separator case, which writes each collected entry with the command that
        /// suits the formatting.
        /// </summary>
        private void AppendItemValues(int maxLineWidth, StringBuilder sb, string labelTextCPCL, string detailTextCPCL, FormattingOptions formatting)
        {
            List<string> linesCPCL = new List<string>();
            switch (formatting)
            {
                case FormattingOptions.Tabbed:
                    {
                        // E.g. label "Fuel" and detail "10" become "   Fuel... 10" before
                        // wrapping.
                        labelTextCPCL = "   " + labelTextCPCL + "... " + detailTextCPCL;
                        labelTextCPCL = labelTextCPCL.ToWordWrapped(maxLineWidth);
                        linesCPCL.Add(labelTextCPCL);
                        goto case FormattingOptions.Separator;
                    }
                case FormattingOptions.Total:
                    {
                        labelTextCPCL = "---- " + labelTextCPCL + "... " + detailTextCPCL;
                        labelTextCPCL = labelTextCPCL.ToWordWrapped(maxLineWidth);
                        linesCPCL.Add(labelTextCPCL);
                        goto case FormattingOptions.Separator;
                    }
                case FormattingOptions.None:
                    {
                        labelTextCPCL = labelTextCPCL + "... " + detailTextCPCL;
                        labelTextCPCL = labelTextCPCL.ToWordWrapped(maxLineWidth);
                        linesCPCL.Add(labelTextCPCL);
                        goto case FormattingOptions.Separator;
                    }
                case FormattingOptions.NewLine:
                    {
                        // Label and detail are separate entries, so each gets its own TEXT command
                        // at its own line.
                        labelTextCPCL = labelTextCPCL.ToWordWrapped(maxLineWidth);
                        linesCPCL.Add(labelTextCPCL);

                        detailTextCPCL = detailTextCPCL.ToWordWrapped(maxLineWidth);
                        linesCPCL.Add(detailTextCPCL);
                        goto case FormattingOptions.Separator;
                    }
                case FormattingOptions.SingleEntry:
                case FormattingOptions.SingleEntryWhenPrinting:
                case FormattingOptions.SingleEntryPrintExclusive:
                    {
                        // These single-entry variants print only the detail; the label is dropped.
                        detailTextCPCL = detailTextCPCL.ToWordWrapped(maxLineWidth);
                        linesCPCL.Add(detailTextCPCL);
                        goto case FormattingOptions.Separator;
                    }
                case FormattingOptions.TabbedSingleEntryWhenPrinting:
                    {
                        detailTextCPCL = "  " + detailTextCPCL;
                        detailTextCPCL = detailTextCPCL.ToWordWrapped(maxLineWidth);
                        linesCPCL.Add(detailTextCPCL);
                        goto case FormattingOptions.Separator;
                    }
                case FormattingOptions.BoldSingleEntryPrintExclusive:
                    {
                        detailTextCPCL = detailTextCPCL.ToWordWrapped(maxLineWidth);
                        linesCPCL.Add(detailTextCPCL);
                        goto case FormattingOptions.Separator;
                    }
                case FormattingOptions.Inline:
                    {
                        detailTextCPCL = detailTextCPCL.ToWordWrapped(maxLineWidth);
                        linesCPCL.Add(detailTextCPCL);
                        goto case FormattingOptions.Separator;
                    }
                case FormattingOptions.Hyperlink:
                    {
                        detailTextCPCL = detailTextCPCL.ToWordWrapped(maxLineWidth);
                        linesCPCL.Add(detailTextCPCL);
                        goto case FormattingOptions.Separator;
                    }
                case FormattingOptions.SpecialFormatWhenPrinting:
                    {
                        labelTextCPCL = labelTextCPCL + "... " + detailTextCPCL;
                        labelTextCPCL = labelTextCPCL.ToWordWrapped(maxLineWidth);
                        goto case FormattingOptions.Separator;
                    }
                case FormattingOptions.Separator:
                    {
                        // Reached only through goto, since AppendItem returns early for Separator
                        // items. The inner switch keeps formatting and picks the text command for
                        // each entry.
                        foreach (string f in linesCPCL)
                        {
                            switch (formatting)
                            {
                                case FormattingOptions.None:
                                case FormattingOptions.Tabbed:
                                case FormattingOptions.NewLine:
                                case FormattingOptions.Total:
                                case FormattingOptions.SingleEntry:
                                case FormattingOptions.SingleEntryWhenPrinting:
                                case FormattingOptions.SingleEntryPrintExclusive:
                                case FormattingOptions.Hyperlink:
                                case FormattingOptions.TabbedSingleEntryWhenPrinting:
                                case FormattingOptions.SpecialFormatWhenPrinting:
                                    // The added newline is turned into CRLF by Append and also
                                    // moves LineCount on by one.
                                    this.Append((CPCL_TextCmd + f + System.Environment.NewLine), sb, formatting);
                                    break;
                                case FormattingOptions.BoldSingleEntryPrintExclusive:
                                    this.Append((CPCL_BoldTextCmd + f + Environment.NewLine), sb, formatting);
                                    break;
                                case FormattingOptions.Inline:
                                    // Inline adds no newline of its own; Append closes a
                                    // multi-line Inline block itself.
                                    this.Append((CPCL_TextCmd + f), sb, formatting);
                                    break;
                                default:
                                    throw new NotSupportedException();
                                case FormattingOptions.Separator:
                                    break;
                            }
                        }
                        return;
                    }
                default:
                    {
                        throw new NotSupportedException();
                    }
            }
        }

        /// <summary>
        /// Writes one text command, turns the platform newlines into CRLF, and moves LineCount on
        /// once per line feed. When the text, without trailing whitespace, still contains a
        /// newline, as wrapped text does, it is wrapped in an ML/ENDML multi-line block with a
        /// 25-dot line height. E.g. text with one inner and one trailing newline opens an ML block
        /// and adds 2 to LineCount.
        /// </summary>
        private void Append(string stringValue, StringBuilder sb, FormattingOptions formattingOption)
        {
            bool hasNewLine = stringValue.TrimEnd().Contains(Environment.NewLine);
            if (hasNewLine) { sb.AppendFormat("ML {0} ", LineHeight); }
            sb.Append(stringValue.Replace(Environment.NewLine, endOfLine));
            // Inline text has no trailing newline, so the last line of a multi-line block is
            // closed here before ENDML.
            if (hasNewLine && formattingOption == FormattingOptions.Inline && !stringValue.EndsWith("\n"))
            {
                sb.Append(endOfLine);
            }

            // CRLF pairs become single line feeds before counting, so each line is counted once.
            var stv = stringValue.Replace(endOfLine, "\n");
            for (int i = 0; i < stv.Length; i++)
            {
                if (stv[i] == '\n') LineCount += 1;
            }

            if (hasNewLine) { sb.Append("ENDML" + endOfLine); }
        }


        /// <summary>
        /// Lays out the table's processed cells in rows. Each cell's x and width come from its inch
        /// values times Dpi. Each row's y is the sum of the heights of the rows above it, and each
        /// row is as tall as its tallest cell.
        /// </summary>
        public string GetFormattedText(Table table, decimal paperWidthInInches, decimal xInchOffset = 0.0M)
        {
            // Takes 0.20 inch off the paper width, e.g. 3.0 inches become 2.8, which gives CENTER
            // 560.
            paperWidthInInches -= .20M;

            //StringBuilder to build our printed document commands.
            StringBuilder documentCommands = new StringBuilder();

            int yStart = 0;

            // GetProcessedCells takes the reduced width, so cell positions and widths are laid out
            // within it.
            var cells = table.GetProcessedCells(paperWidthInInches);

            // Starting at 0 makes the first cell open a row. Later rows add the previous row's
            // height to yStart: heights of 72 then 65 start the second row at y 72. A row that
            // computes to height 0 makes the next cell open a new row as well.
            int currentRowHeight = 0;
            int currentRowStartingY = 0;

            // Each label starts left-justified on the printer.
            lastCentered = false;

            // Go through each cell and build the document.
            foreach (var cell in cells)
            {
                // E.g. 1.4 inches become 280 dots; the x offset is added in inches before
                // conversion.
                var width = (int)(cell.WidthInInches * Dpi);
                var x = (int)((cell.XInInches + xInchOffset) * Dpi);

                // Process the height of the row when we are starting a new row.
                if (cell.NewLine == true || currentRowHeight == 0)
                {
                    // The value of y is where we should start printing this row.
                    currentRowStartingY = currentRowHeight;

                    // Add the row height to the current printed height because this is a new row.
                    yStart += currentRowStartingY;

                    // Figure out this row's height from the tallest cell in the row.
                    currentRowHeight = cell.CellsInRow.Max(item => GetPrintedHeightForCell(item));
                }

                // CENTER and LEFT are written only when the alignment changes. CENTER spans the
                // reduced paper width in dots.
                if (cell.Centered && !lastCentered)
                {
                    var paperWidthDotsVal = (int)(paperWidthInInches * Dpi);
                    documentCommands.AppendLine(string.Format("CENTER {0}", paperWidthDotsVal));
                }
                else if (!cell.Centered && lastCentered)
                {
                    documentCommands.AppendLine("LEFT");
                }
                lastCentered = cell.Centered;

                // Draw border around the cell.
                if (cell.DrawBorder)
                {
                    // The box uses the row height, so every box in a row is as tall as the tallest
                    // cell.
                    this.DrawCellBox(documentCommands, x, yStart, width, currentRowHeight);
                }

                // Calculate our text settings.
                const CpclFontType titleFontType = CpclFontType.Pixellated;
                // The title font type and size are fixed; only the value size comes from the cell.
                const int titleFontSize = 2;

                const CpclFontType valueFontType = CpclFontType.Miramonte;
                var valueFontSize = cell.ValueFontSize;

                // X position to place text.
                int xText = x + 8;
                // Centered text starts at x 0 because CENTER places it. Other text is inset 8 dots
                // from the cell edge.
                if (cell.Centered == true)
                {
                    xText = 0;
                }

                // Track the amount of text we have drawn inside this cell.
                int textPositionSpot = 0;

                // Draw title text.
                textPositionSpot = 0;
                // A multi-line title starts at TitleTextYOffset and moves down 40 dots per line,
                // the Medium height that GetPrintedHeightForCell also allows for. A single-line
                // title sits at TitleTextYOffset.
                if (!(cell.TitleText.IsNullOrEmpty()))
                {
                    // The first title line starts at TitleTextYOffset and each later line moves
                    // down by the Medium line height, matching the row height.
                    if (cell.TitleText?.Contains(Environment.NewLine) == true)
                    {
                        foreach (var titleRow in cell.TitleText.Split('\n'))
                        {
                            documentCommands.Append(GetTextLinePrefix((int)titleFontType, titleFontSize, xText, yStart + TitleTextYOffset + textPositionSpot) + titleRow + endOfLine);

                            textPositionSpot += NewLineHeightFor(FontSize.Medium);
                        }
                    }
                    else
                    {
                        textPositionSpot = TitleTextYOffset;
                        documentCommands.Append(GetTextLinePrefix((int)titleFontType, titleFontSize, xText, yStart + textPositionSpot) + cell.TitleText + endOfLine);
                    }
                }

                // Position the text spot for the value of this cell.
                var valueTextPositionSpot = yStart;
                // The value drops 28 dots plus 40 per title newline: a title with one newline puts
                // the value at yStart + 68.
                if (cell.IncludeSpaceForTitle == true)
                {
                    valueTextPositionSpot += valueTextYOffset + (cell.TitleText?.Count(item => item == '\n') ?? 0) * NewLineHeightFor(FontSize.Medium);
                }

                // Draw value in this cell.
                DrawValueText(documentCommands, xText, valueTextPositionSpot, cell, valueFontType, valueFontSize);
            }

            // The bottom of the last row plus a 50-dot margin.
            var totalHeight = yStart + currentRowHeight + 50;

            documentCommands.Insert(0,
                          "! " + LeftTextOffset + " " + Dpi + " " + Dpi + " " +
                          totalHeight + " " + 1 + endOfLine);

            documentCommands.Append("PRINT" + endOfLine);
            return documentCommands.ToString();
        }

        /// <summary>
        /// Determines how high the given cell will print. 
        /// This also factors in the number of newlines in the cell.
        /// </summary>
        private int GetPrintedHeightForCell(ProcessedCell cell)
        {
            // E.g. title space with no title newlines plus one Medium value line gives 32 + 40 =
            // 72; with a Small value it gives 32 + 25 = 57. A null value still counts as one line.
            int cellHeight = 0;

            if (cell.IncludeSpaceForTitle)
            {
                int numberOfNewLinesInTitle = 0;

                if (cell.TitleText != null)
                {
                    numberOfNewLinesInTitle = cell.TitleText.Count(item => item == '\n');
                }

                cellHeight += heightForCellWithNoValue + (numberOfNewLinesInTitle * NewLineHeightFor(FontSize.Medium));
            }

            if (cell.IncludeSpaceForValue)
            {
                int numberOfLinesInValue = 1;

                if (cell.ValueText != null)
                {
                    numberOfLinesInValue = 1 + cell.ValueText.Count(item => item == '\n');
                }

                cellHeight += numberOfLinesInValue * NewLineHeightFor(cell.ValueFontSize);
            }

            return cellHeight;
        }


        /// <summary>
        /// Multi-line values are split on '\n', and each piece moves down by the font's line
        /// height. A null value writes a TEXT command with no text, since null concatenates as
        /// empty.
        /// </summary>
        private void DrawValueText(StringBuilder stringBuilder, int x, int y, ProcessedCell cell, CpclFontType fontType, FontSize fontSize)
        {
            var stringFromCell = cell.ValueText;

            if (stringFromCell?.Contains(Environment.NewLine) == true)
            {
                foreach (var stringPiece in stringFromCell.Split('\n'))
                {
                    stringBuilder.Append(GetTextLinePrefix((int)fontType, (int)fontSize, x, y) + stringPiece + endOfLine);
                    y += NewLineHeightFor(fontSize);
                }
                return;
            }

            stringBuilder.Append(GetTextLinePrefix((int)fontType, (int)fontSize, x, y) + stringFromCell + endOfLine);
        }

        private const int titleToValueSpace = 36;

        /// <summary>
        /// Gets the needed height for an additional newline. This is used for (a) title text in cells and (b) value text in cells
        /// who have newlines in them. Only really necessary when the font is large.
        /// </summary>
        private int NewLineHeightFor(FontSize fontSize)
        {
            // Small matches the list path's 25-dot line. Sizes that are not listed fall back to
            // 40.
            switch (fontSize)
            {
                case FontSize.Small: return LineHeight; // Pixellated font
                case FontSize.SmallWidthMediumHeight:
                case FontSize.Medium: return 40;
                case FontSize.Title: return 45;
                default: return 40;
            }
        }

        bool lastCentered;
        private const int textToCellEdgePadding = 3;


        /// <summary>
        /// Draws four 1-dot LINE commands. The right and bottom edges lie at x + cellWidth and y +
        /// cellHeight.
        /// </summary>
        private void DrawCellBox(StringBuilder stringBuilder, int x, int y, int cellWidth, int cellHeight)
        {
            // Top edge of box
            stringBuilder.Append(PrintLine(x, y, x + cellWidth, y, 1));

            // Bottom edge of box
            stringBuilder.Append(PrintLine(x, y + cellHeight, x + cellWidth, y + cellHeight, 1));

            // Left edge of box
            stringBuilder.Append(PrintLine(x, y, x, y + cellHeight, 1));

            // Right edge of box
            stringBuilder.Append(PrintLine(x + cellWidth, y, x + cellWidth, y + cellHeight, 1));
        }

        private string PrintLine(int x1, int y1, int x2, int y2, int width)
        {
            // CPCL LINE takes the start point, the end point and the thickness, and ends with
            // CRLF.
            return $"LINE {x1} {y1} {x2} {y2} {width}\r\n";
        }

        private static string GetTextLinePrefix(int font, int size, int x, int y)
        {
            // The trailing space separates the command from the text that the caller appends; the
            // caller also adds the line end.
            return $"TEXT {font} {size} {x} {y} ";
        }

        private int CountNewLines(FormattingOptions format, string label, string detail)
        {
            // The four formats that print the label count newlines in both label and detail.
            // Separator counts none, and every other format counts only the detail.
            // Environment.NewLine holds no regex special characters, so it matches literally.
            switch (format)
            {
                case FormattingOptions.None:
                case FormattingOptions.Tabbed:
                case FormattingOptions.NewLine:
                case FormattingOptions.Total:
                    {
                        return Regex.Matches(label, Environment.NewLine).Count + Regex.Matches(detail, Environment.NewLine).Count;
                    }
            }
            if (format == FormattingOptions.Separator)
            {
                return 0;
            }
            return Regex.Matches(detail, Environment.NewLine).Count;
        }
    }
}
