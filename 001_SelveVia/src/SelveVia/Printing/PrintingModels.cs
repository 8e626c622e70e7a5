/*
 * Models a printable grid. Table collects cells in insertion order, carrying a pending new-row
 * flag and tags that mark split points. GetProcessedCells turns each cell's width ratio into inch
 * positions for a given paper width: it wraps rows, stretches each row's last cell to the edge,
 * then gives every ProcessedCell the list of cells in its row. ProcessedCell derives word-wrapped
 * value text and per-cell heights from its Cell, and GetRowHeight takes the tallest cell in the
 * row. Split cuts a table into several tables at tagged cells.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelveVia.Printing
{
	public class Table
	{
		public List<Cell> Cells { get; set; } = new List<Cell>();
        public List<Tag> Tags { get; set; } = new List<Tag>();
        /// <summary>
        /// Set by LineBreak and consumed by the next Add, so a break affects exactly one following
        /// cell.
        /// </summary>
        private bool isNextNewLine;

		/// <summary>
		/// Blocks is the fraction of paper width the cell takes: 0.25 fits four per row and 0.5
		/// fits two.
		/// </summary>
		public Cell Add(string labelText, string valueText, decimal blocks = 0.3333333m, string instructionalText = "")
		{
            // A non-positive width is reported as a warning and then treated as one third, so the
            // cell is still added.
            if(blocks <= 0)
            {
                Container.Get<SelveVia.Interfaces.IMetricReporting>().Report(new ArgumentException($"Label:{labelText}, Value:{valueText}, Blocks:{blocks}, which should be greater than 0"), MetricReporting.SelveViaSeverity.Warning);
                blocks = 1.0m / 3;
            }
			// RatioWidth is reduced by 0.0001. Four 0.25 cells therefore total 0.9996 of the width
			// and all stay in one row when laid out.
			var cell = new Cell()
            {
				TitleText = labelText,
                AutomationId = labelText,
				ValueText = valueText,
				InteractiveInstructionText = instructionalText,
				RatioWidth = blocks - (1.0m / 10000),
                NewLine = isNextNewLine,
            };

            isNextNewLine = false;

            Cells.Add(cell);

            return cell;
		}

        /// <summary>
        /// "Unknown" remains only if the delegate throws. A null delegate or a null result gives
        /// null ValueText.
        /// </summary>
        public Cell Add(string labelText, Func<string> valueText, decimal blocks = 0.3333333m, string instructionalText = "")
        {
            string valueDisplayString = "Unknown";
            try
            {
                valueDisplayString = valueText?.Invoke();
            }
            catch
            { }

            return Add(labelText, valueDisplayString, blocks, instructionalText);
        }

        /// <summary>
        /// Without preventConsecutiveGaps, a gap is always added. With it, nothing is added and
        /// null is returned when the last cell is already a gap.
        /// </summary>
        public Cell AddGap(bool preventConsecutiveGaps = false)
        {
            if (!preventConsecutiveGaps || !isLastCellGap())
            {
                LineBreak();

                var cell = Add("", "", 0.3333333m, "");
                cell.IncludeSpaceForValue = false;
                cell.BorderThickness = 0;
                cell.AutomationId = "AddGapCell";

                LineBreak();

                return cell;
            }

            return null; 
        }

        /// <summary>
        /// Recognises a gap only by the id that AddGap assigns, so renaming a gap cell's
        /// AutomationId defeats the check.
        /// </summary>
        private bool isLastCellGap()
        {
            if (Cells.Count == 0)
            {
                return false;
            }

            return Cells.Last().AutomationId == "AddGapCell";
        }

        /// <summary>
        /// Records the current last cell, or null in an empty table. The split point is therefore
        /// after that cell, i.e. before whatever is added next.
        /// </summary>
        public void AddTag(string tagId)
        {
            var tag = new Tag();
            tag.ID = tagId;
            tag.PreviousCell = this.Cells.LastOrDefault();
            Tags.Add(tag);
        }

        public void LineBreak()
        {
            isNextNewLine = true;
        }

		/// <summary>
		/// Runs a single left-to-right pass that keeps an x cursor in inches.
		/// </summary>
		public ProcessedCell[] GetProcessedCells(decimal paperWidthInInches)
		{
			var currentXInInches = 0.0m;

			var retVal = new ProcessedCell[Cells.Count];
			for (var i = 0; i < Cells.Count; ++i)
			{
				var cell = Cells[i];
                // A new row starts when the cell is flagged or would pass the paper edge. For
                // example, on 4 in paper the cursor at 3.9992 plus a 0.9996 cell exceeds 4, so
                // that cell wraps.
                bool newLine = cell.NewLine || currentXInInches + cell.RatioWidth * paperWidthInInches > paperWidthInInches;

                if (newLine)
                {
                    currentXInInches = 0.0m;

                    ProcessedCell lastCell = null;

                    if (i > 0)
                    {
                        lastCell = retVal[i - 1];
                    }

                    // When a row ends, its last cell is widened to the paper edge. In the example
                    // above, the previous cell at x 1.9996 grows to 2.0004.
                    if (lastCell != null)
                    {
                        lastCell.WidthInInches = paperWidthInInches - lastCell.XInInches;
                    }
                }

                var processedCell = new ProcessedCell()
				{
					BackingData = cell,
					XInInches = currentXInInches,
					WidthInInches = cell.RatioWidth * paperWidthInInches,
				};

				// The final cell always fills the rest of its row.
				if (i == Cells.Count - 1)
				{
					processedCell.WidthInInches = paperWidthInInches - processedCell.XInInches;
				}

                processedCell.NewLine = newLine;

				currentXInInches += processedCell.WidthInInches;

				retVal[i] = processedCell;
            }

            // Each cell gets the full list of cells in its row, including itself. GetRowHeight
            // relies on this list.
            var rows = GetRows(retVal);
            foreach(var row in rows)
            {
                foreach (var cell in row)
                {
                    cell.CellsInRow.AddRange(row);
                }
            }
            

			return retVal;
		}

        /// <summary>
        /// A row starts at the first cell even if it is not flagged, and at every cell marked
        /// NewLine.
        /// </summary>
        private List<List<ProcessedCell>> GetRows(ProcessedCell[] cells)
        {
            var retVal = new List<List<ProcessedCell>>();

            List<ProcessedCell> currentRow = null;

            for (var i = 0; i < cells.Length; ++i)
            {
                if (i == 0 || cells[i].NewLine)
                {
                    currentRow = new List<ProcessedCell>();
                    retVal.Add(currentRow);
                }

                currentRow.Add(cells[i]);
            }

            return retVal;
        }


        public List<Table> Split(string tagId)
        {
            var tags = this.Tags.Where(item => item.ID == tagId);
            return SplitOnTags(tags);
        }

        /// <summary>
        /// Each tag's previous cell closes one piece, and the remaining cells form a final piece. N
        /// tags therefore give N + 1 tables. The new tables carry cells but no tags.
        /// </summary>
        public List<Table> SplitOnTags(IEnumerable<Tag> tags)
        {
            var lastIndex = 0;
            int currentIndex;
            var retVal = new List<Table>();

            if (tags.Any())
            {
                foreach (var tag in tags)
                {
                    // A tag made on an empty table has a null PreviousCell. IndexOf then returns
                    // -1, so the index becomes 0 and that piece is empty.
                    currentIndex = this.Cells.IndexOf(tag.PreviousCell) + 1; //we want the index to include the tagged item
                    var newTable = new Table();
                    newTable.Cells = this.Cells.Skip(lastIndex).Take(currentIndex - lastIndex).ToList();
                    lastIndex = currentIndex;
                    retVal.Add(newTable);
                }

                currentIndex = this.Cells.Count;
                var last = new Table();
                last.Cells = this.Cells.Skip(lastIndex).Take(currentIndex - lastIndex).ToList();
                retVal.Add(last);
            }
            else
            {
                // With no matching tags, the same instance is returned rather than a copy.
                retVal.Add(this);
            }

            return retVal;
        }
    }

    public class Tag
    {
        public Cell PreviousCell { get; set; }
        public string ID { get; set; }
    }

    /// <summary>
    /// A Cell placed on paper: position and width in inches, plus row membership filled in by
    /// Table.GetProcessedCells.
    /// </summary>
    public class ProcessedCell
	{
        private const int heightForCellWithNoValue = 40;

        public Cell BackingData { get; set; }
		public bool IsEditable { get; set; }
		public decimal XInInches { get; set; }
		public string TitleText { get { return BackingData.TitleText; } }
        public FontSize ValueFontSize { get { return BackingData.ValueFontSize; } }
        public decimal WidthInInches { get; set; }
        public string AutomationId { get { return BackingData.AutomationId; } }
   
		/// <summary>
		/// An editable cell with a blank value shows its instruction text instead, when that text
		/// exists.
		/// </summary>
		public string ValueText 
		{
			get 
			{
				var stringTextValue = string.Empty;
                if (IsEditable && string.IsNullOrWhiteSpace(BackingData.ValueText) && !string.IsNullOrWhiteSpace(BackingData.InteractiveInstructionText))
                {
					stringTextValue = BackingData.InteractiveInstructionText;
				}
				else 
				{
					stringTextValue = BackingData.ValueText;
				}

                decimal averageCharactersPerInch = 15.5m;
                // Wraps at width × 15.5 characters, truncated. A 1 in cell wraps at 15 characters
                // and a 2 in cell at 31.
                int characterLimit = (int)(WidthInInches * averageCharactersPerInch);
				return stringTextValue.ToWordWrapped(characterLimit);
            }
		}

        private int CharacterCount(string value, Char character)
        {
            var retVal = 0;

            for (var i = 0; i < value.Length; ++i)
            {
                if (value[i] == character)
                {
                    ++retVal;
                }
            }

            return retVal;
        }

        public bool NewLine { get; set; }

		/// <summary>
		/// Counts the lines of the wrapped text, i.e. newlines + 1; returns 0 only when the text is
		/// null.
		/// </summary>
		public int GetLineCountFromValueText()
		{
			if (this.ValueText == null)
				return 0;

            return CharacterCount(ValueText, '\n') + 1;
		}

		public bool DrawBorder { get { return BackingData.BorderThickness > 0.0f; } }
		public bool Centered { get { return BackingData.Centered; } }
		public bool IncludeSpaceForTitle { get { return BackingData.IncludeSpaceForTitle; } }
		public bool IncludeSpaceForValue { get { return BackingData.IncludeSpaceForValue; } }

        public override string ToString()
        {
            return TitleText + " " + ValueText + " " + AutomationId;
        }

        /// <summary>
        /// Uses the tallest cell in the row. A larger minimum is applied only when some cell in the
        /// row has a border; a null minimum leaves the height unchanged.
        /// </summary>
        public float GetRowHeight(float? minimumBorderedCellHeight)
        {
            var rowHeight = (float)this.CellsInRow.Max(item => GetPrintedHeightForCell(item));

            if(minimumBorderedCellHeight > rowHeight)
            {
                if(this.CellsInRow.Any(item => item.DrawBorder) == true)
                {
                    rowHeight = (float)minimumBorderedCellHeight;
                }
            }

            return rowHeight;
        }

        /// <summary>
        /// The title adds 40 plus 50 for each title newline, and the value adds one font line
        /// height per line. For example, a title with one newline plus a two-line Small value gives
        /// 40 + 50 + 2 × 42 = 174.
        /// </summary>
        private static int GetPrintedHeightForCell(ProcessedCell cell)
        {
            var heightInTenthsInInches = 0;

            if (cell.IncludeSpaceForTitle)
            {
                int newLineCountInTitleValue = 0;
                
                if(cell.TitleText != null)
                {
                    newLineCountInTitleValue = cell.TitleText.Count(item => item == '\n');
                }

                heightInTenthsInInches += heightForCellWithNoValue +
                                          newLineCountInTitleValue * ProcessedCell.NewLineHeightFor(FontSize.Medium);
            }

            if (cell.IncludeSpaceForValue)
			{
                var lineCount = 1;

                if (cell.ValueText != null)
                {
                    lineCount = 1 + cell.ValueText.Count(item => item == '\n');
                }

                heightInTenthsInInches += lineCount * ProcessedCell.NewLineHeightFor(cell.ValueFontSize);
            }

            // MinimumDigitalHeight acts as a floor, so a cell whose title and value space are both
            // off still gets that height.
            if (heightInTenthsInInches < cell.BackingData.MinimumDigitalHeight)
                heightInTenthsInInches = cell.BackingData.MinimumDigitalHeight;

            return heightInTenthsInInches;
        }

		/// <summary>
		/// Sizes without a case fall back to the same 40 used for a title with no value.
		/// </summary>
		public static int NewLineHeightFor(FontSize fontSize)
		{
			switch (fontSize)
			{
				case FontSize.Small: 
					return 42;
				case FontSize.SmallWidthMediumHeight:
				case FontSize.Medium: 
                    return 50;
                case FontSize.Title: 
					return 37;
            }
            return heightForCellWithNoValue;
        }

        public List<ProcessedCell> CellsInRow { get; private set; } = new List<ProcessedCell>();
    }
}
