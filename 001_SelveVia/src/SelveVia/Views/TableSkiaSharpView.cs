/*
 * Draws a laid-out table of cells onto a SkiaSharp canvas and turns taps on it into cell
 * callbacks. SetTable builds the processed cells for a three-inch width, sums their row heights
 * into an aspect ratio, and asks for a repaint. RefreshHeightRequest then sizes the view from that
 * ratio whenever the width changes. HandlePaintSurface scales a fixed-width layout to the canvas,
 * paints each cell's fill, border, title and value, and records each cell's rectangle in
 * LastDrawLocations. HandleTouch maps the touch point back into those layout units and looks it up
 * in LastDrawLocations, so a tap can only find a cell after at least one paint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using SelveVia.Content;
using SelveVia.Forms;
using SelveVia.Printing;
using Xamarin.Essentials;

namespace SelveVia.Views
{
	public class TableSkiaSharpView : SKCanvasView
	{
        /// <summary>
        /// Returns a new paint on each call, and callers dispose it with using after drawing a
        /// single border.
        /// </summary>
        SkiaSharp.SKPaint GetCellBorderPaint(float strokeWidth) => new SkiaSharp.SKPaint
        {
            Style = SkiaSharp.SKPaintStyle.Stroke,
            Color = Styling.LabelTextColor.ToSKColor(),
            StrokeWidth = strokeWidth,
            IsAntialias = true
        };

        SkiaSharp.SKPaint GetBorderPaint(SkiaSharp.SKColor color, float strokeWidth) => new SkiaSharp.SKPaint
        {
            Style = SkiaSharp.SKPaintStyle.Stroke,
            Color = color,
            StrokeWidth = strokeWidth,
            IsAntialias = true
        };

        /// <summary>
        /// The text and fill paints below are created once per view and reused on every paint;
        /// titles use size 29 and values use size 35.
        /// </summary>
        SkiaSharp.SKPaint titlePaint = new SkiaSharp.SKPaint
        {
            Style = SkiaSharp.SKPaintStyle.Stroke,
            Color = Styling.LabelTextColor.ToSKColor(),
            TextSize = 29,
            IsStroke = false,
            IsAntialias = true
        };

        /// <summary>
        /// DrawText draws every value line with this paint, which gets the font loaded in the
        /// constructor; the font size passed to DrawText only changes the line spacing.
        /// </summary>
        SkiaSharp.SKPaint valueTextPaint = new SkiaSharp.SKPaint
        {
            Style = SkiaSharp.SKPaintStyle.Stroke,
            Color = Styling.LabelTextColor.ToSKColor(),
            TextSize = 35,
            IsStroke = false,
            IsAntialias = true
        };

        SkiaSharp.SKPaint largeValueTextPaint = new SkiaSharp.SKPaint
        {
            Style = SkiaSharp.SKPaintStyle.Stroke,
            Color = Styling.LabelTextColor.ToSKColor(),
            TextSize = 45,
            IsStroke = false,
            IsAntialias = true
        };

        /// <summary>
        /// Cells whose background equals Yellow or LightGray are filled with these fixed styling
        /// colors instead of their own color.
        /// </summary>
        SkiaSharp.SKPaint highlightPaint = new SkiaSharp.SKPaint
        {
            Color = Styling.HighlightColor.ToSKColor(),
            Style = SkiaSharp.SKPaintStyle.Fill,
        };

        SkiaSharp.SKPaint grayColor = new SkiaSharp.SKPaint
        {
            Color = Styling.CollapsibleColor.ToSKColor(),
            Style = SkiaSharp.SKPaintStyle.Fill,
        };

        /// <summary>
        /// Holds the rectangle of each cell from the last paint, in layout units and keyed by cell.
        /// Each paint clears and rebuilds it, and it is read for hit-testing and for placing
        /// attached Forms views.
        /// </summary>
        public Dictionary<ProcessedCell, SkiaSharp.SKRect> LastDrawLocations { get; private set; } = new Dictionary<ProcessedCell, SkiaSharp.SKRect>();


        /// <summary>
        /// Layout width divided by total row height, set by SetTable. It stays zero until a table
        /// with positive height is set, which keeps RefreshHeightRequest from acting.
        /// </summary>
        float desiredAspectRatio;
        /// <summary>
        /// The padding and offsets below are in unscaled layout units, where the full width is
        /// sizeFor1Scale.
        /// </summary>
        const int textToCellEdgePadding = 12;
        const int TitleTextYOffset = 32;
        const int titleToValueSpace = 36;
        const int valueTextYOffset = 50;
        const int valueNoTitleTextYOffset = 32;


        /// <summary>
        /// Invoked with the tapped cell when a press is released without first moving vertically
        /// past the threshold.
        /// </summary>
        public Action<ProcessedCell> CellPushed;

        public Table Table { get; private set; }

        public ProcessedCell[] ProcessedCells { get; private set; }
        /// <summary>
        /// Passed to every GetRowHeight call, so SetTable and the paint handler compute the same
        /// row heights.
        /// </summary>
        public float? MinimumBorderedCellHeight { get; set; }
        /// <summary>
        /// The layout is 3 inches wide at 324 dots per inch, giving 3 × 324 = 972 units, which is
        /// the canvas width that maps to a scale of 1.
        /// </summary>
        const double inchWidth = 3;
        const float sizeFor1Scale = 972;
        public const float Dpi = 324;
        /// <summary>
        /// Hooks painting, resizing and touch; EnableTouchEvents must be set for Touch to fire at
        /// all.
        /// </summary>
        public TableSkiaSharpView()
        {
            valueTextPaint.Typeface = Container.Get<ContentManager>().LoadSkiaFontGlobal("Fonts.consola.ttf");
            this.PaintSurface += HandlePaintSurface;
            this.SizeChanged += HandleSizeChanged;
            this.EnableTouchEvents = true;
            this.Touch += HandleTouch;
        }
        /// <summary>
        /// Y of the initial press, compared against later moves to tell a tap from a drag.
        /// </summary>
        float yPushed = 0;
        /// <summary>
        /// Cleared once the finger moves vertically beyond the threshold, so a drag never counts as
        /// a tap.
        /// </summary>
        bool isWithinThreshold;
        void HandleTouch(object sender, SKTouchEventArgs args)
        {
            // Canvas units per layout unit; dividing the touch point by it puts the point in the
            // same space as LastDrawLocations.
            float scale = CanvasSize.Width / sizeFor1Scale;
            // One tenth of the main display height. For example, on a 2000-pixel-tall display, a
            // vertical move of more than 200 cancels the tap.
            float moveThreshold = (float)DeviceDisplay.MainDisplayInfo.Height / 10f;
            switch (args.ActionType)
            {
                case SkiaSharp.Views.Forms.SKTouchAction.Pressed:
                    yPushed = args.Location.Y;
                    // Claiming the press keeps the following Moved and Released events coming to
                    // this view.
                    args.Handled = true;
                    isWithinThreshold = true;
                    break;
                case SkiaSharp.Views.Forms.SKTouchAction.Moved:
                    if (isWithinThreshold && System.Math.Abs(args.Location.Y - yPushed) > moveThreshold)
                    {
                        isWithinThreshold = false;
                    }
                    // Once the threshold is passed the event is left unhandled, so the gesture is
                    // released to other handlers.
                    args.Handled = isWithinThreshold;
                    break;
                // Released only hit-tests when the gesture stayed within the threshold.
                case SkiaSharp.Views.Forms.SKTouchAction.Released:
                    ProcessedCell processedCell = GetProcessedCellAt(args.Location.X / scale, args.Location.Y / scale);
                    if (processedCell != null && isWithinThreshold)
                    {
                        CellPushed?.Invoke(processedCell);
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns the first recorded cell whose rectangle contains the point, edges included. When
        /// none match, FirstOrDefault yields a default pair whose Key is null.
        /// </summary>
        ProcessedCell GetProcessedCellAt(float x, float y)
        {
            var found = LastDrawLocations.FirstOrDefault(item =>
            {
                var value = item.Value;
                return (value.Left <= x && value.Right >= x && value.Top <= y && value.Bottom >= y);
            });
            return found.Key;
        }

        public double CanvasUnitToFormsUnitRatio { get; private set; }
        void HandlePaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            // Nothing is drawn until SetTable has supplied cells and the view has a positive
            // width.
            if (ProcessedCells == null || !ProcessedCells.Any() || e?.Surface?.Canvas == null || this.Width <= 0) return;

            SkiaSharp.SKCanvas canvas = e.Surface.Canvas;
            // Clearing the canvas and the location map together keeps hit-testing in step with
            // what is on screen.
            canvas.Clear();
            LastDrawLocations.Clear();
            float y = 0;

            // All drawing below uses layout units, and the matrix stretches 972 units to the
            // canvas width; for example, a 1944-pixel canvas gives a scale of 2.
            float scale = CanvasSize.Width / sizeFor1Scale;
            SkiaSharp.SKMatrix matrix = SkiaSharp.SKMatrix.MakeScale(scale, scale);

            canvas.SetMatrix(matrix);

            if (this.Width != 0)
            {
                // Equals 972 divided by the view width when the info width matches the canvas
                // width, so it gives layout units per Forms unit. For example, a width of 360
                // gives 2.7, and a cell top at 270 becomes a margin of 100.
                CanvasUnitToFormsUnitRatio = (double)e.Info.Size.Width / (((double)this.Width) * scale);
            }

            // heightOfLineSoFar is the height of the current row, and every cell in that row is
            // drawn that tall. When a new row starts, y advances by the previous row's height.
            float heightOfLineSoFar = 0;
            float lastRowHeight = 0;
            foreach (var cell in ProcessedCells)
            {
                // Inches are converted at Dpi; for example, a cell at 1.5 inches starts at x 486.
                float width = (float)cell.WidthInInches * Dpi;
                float x = (float)cell.XInInches * Dpi;

                // The first cell always starts a row, because the running height is still zero at
                // that point.
                if (cell.NewLine || heightOfLineSoFar == 0)
                {
                    lastRowHeight = heightOfLineSoFar;
                    y += lastRowHeight;
                    heightOfLineSoFar = cell.GetRowHeight(MinimumBorderedCellHeight);
                }
                if (Equals(cell.BackingData.BackgroundColor, Color.Yellow))
                {
                    canvas.DrawRect(x, y, width, heightOfLineSoFar, highlightPaint);
                }
                else if (Equals(cell.BackingData.BackgroundColor, Color.LightGray))
                {
                    canvas.DrawRect(x, y, width, heightOfLineSoFar, grayColor);
                }
                else if (cell.BackingData.BackgroundColor != null)
                {
                    using (var paint = new SkiaSharp.SKPaint() { Color = cell.BackingData.BackgroundColor.Value.ToSKColor(), Style = SkiaSharp.SKPaintStyle.Fill })
                    {
                        canvas.DrawRect(x, y, width, heightOfLineSoFar, paint);
                    }
                }
                if (cell.DrawBorder)
                {
                    // The stroke is centered on the rectangle edge, so the rectangle is inset by
                    // half the thickness and shrunk by the full thickness to keep the border
                    // inside the cell. For example, thickness 4 on a 324-wide cell draws from x +
                    // 2 with width 320.
                    float thickness = cell.BackingData.BorderThickness;
                    float x2 =  thickness / 2;
                    if (cell.BackingData.OutlineColor == null)
                    {
                        using (var paint = GetCellBorderPaint(thickness))
                        {
                            canvas.DrawRect(x + x2, y + x2, width - thickness, heightOfLineSoFar - thickness, paint);
                        }
                    }
                    else
                    {
                        using (var paint = GetBorderPaint(cell.BackingData.OutlineColor.Value.ToSKColor(), thickness))
                        {
                            canvas.DrawRect(x + x2, y + x2, width - thickness, heightOfLineSoFar - thickness, paint);
                        }
                    }
                }
                // Recorded before the text is drawn, because the Forms view margins at the end of
                // the loop read it back.
                LastDrawLocations.Add(cell, new SkiaSharp.SKRect(x, y, x + width, y + heightOfLineSoFar));

                // default to miramonte until we know what to do in XSPS. Not a fan of still passing this. CPCL will need it absolutely, but I prefer XSPS that it not have to have any trace of notion..
                var fontType = CpclFontType.Miramonte;
                var fontSize = cell.ValueFontSize;
               
                var textX = x + textToCellEdgePadding;

                // always has to start somewhere
                int titleHeightPlus = 0;

                // titleHeightPlus ends as the baseline of the last title line. For a multi-line
                // title it is one title line height per line; for a single line it is
                // TitleTextYOffset.
                if (!cell.TitleText.IsNullOrEmpty())
                {
                    if (cell.TitleText?.Contains(Environment.NewLine) == true)
                    {
                        var titleLines = cell.TitleText.Split('\n');
                        foreach (var titleLine in titleLines)
                        {
                            titleHeightPlus += ProcessedCell.NewLineHeightFor(FontSize.Title);
                            canvas.DrawText(titleLine, textX, y + titleHeightPlus, titlePaint);
                        }
                    }
                    else
                    {
                        // reset
                        titleHeightPlus = TitleTextYOffset;
                        canvas.DrawText(cell.TitleText, textX, y + titleHeightPlus, titlePaint);
                    }
                }

                var valueY = y;

                // The value baseline sits below the taller of the single-line title offset and the
                // drawn title block, plus a fixed gap. For example, a two-line title with line
                // height h gives max(32, 2h) + 36; without title space the offset is 32.
                if (cell.IncludeSpaceForTitle)
                {
                    valueY += System.Math.Max(TitleTextYOffset, titleHeightPlus) + titleToValueSpace;
                }
                else
                {
                    valueY += valueNoTitleTextYOffset;
                }


                DrawText(canvas, textX, valueY, cell.ValueText, fontType, fontSize);
                
                // Attached Forms views are pushed down to the cell's top by converting its layout
                // y into Forms units. This is skipped while the ratio is still zero.
                if(cell.BackingData.XamarinFormsViews.Count > 0 && CanvasUnitToFormsUnitRatio > 0)
                {
                    var xyVisualsRect = LastDrawLocations[cell];
                    var top = xyVisualsRect.Top;
                    foreach (Xamarin.Forms.View view in cell.BackingData.XamarinFormsViews)
                    {
                        view.Margin = new Thickness(0, top / CanvasUnitToFormsUnitRatio, 0, 0);
                    }
                }
            }
        }

        /// <summary>
        /// CRLF is listed first, so a Windows line ending splits as one break instead of leaving a
        /// carriage return on the line.
        /// </summary>
        string[] newlineInArray = new string[] { "\r\n", "\n" };
        /// <summary>
        /// The first baseline is at valueY, and each further line is one value line height lower;
        /// null or empty text draws nothing.
        /// </summary>
        void DrawText(SkiaSharp.SKCanvas canvas, float textX, float valueY, string text, CpclFontType valueFont, FontSize valueFontSize)
        {
            if (text.IsNullOrEmpty()) return;

            if (text?.Contains("\r\n") == true || text?.Contains("\n") == true)
            {
                var values = text.Split(newlineInArray, StringSplitOptions.None);
                foreach (var value in values)
                {
                    canvas.DrawText(value, textX, valueY, valueTextPaint);
                    valueY += ProcessedCell.NewLineHeightFor(valueFontSize);
                }
            }
            else
            {
                canvas.DrawText(text, textX, valueY, valueTextPaint);
            }
        }

        /// <summary>
        /// Replaces the table and marks each cell editable exactly when its AutomationId is in
        /// cellActions. It then recomputes the aspect ratio. A null table leaves an empty cell
        /// array so painting stops, while desiredAspectRatio keeps its previous value.
        /// </summary>
        public void SetTable(Table table, HashSet<string> cellActions = null)
        {
            Table = table;
            if (Table == null)
            {
                ProcessedCells = new ProcessedCell[0];
                return;
            }
            ProcessedCells = table.GetProcessedCells((decimal)inchWidth);

            float height = 0;

            foreach (var cell in ProcessedCells)
            {
                if (cellActions != null && cellActions.Contains(cell.AutomationId))
                {
                    cell.IsEditable = true;
                }
                else
                {
                    cell.IsEditable = false;
                }
                // Row heights are summed the same way the paint handler stacks rows, so the total
                // matches the painted height. For example, rows of 100, 150 and 100 give 350 and a
                // ratio of 972 / 350 ≈ 2.78.
                if (height == 0 || cell.NewLine)
                {
                    height += cell.GetRowHeight(MinimumBorderedCellHeight);
                }
            }
            if (height > 0)
            {
                desiredAspectRatio = sizeFor1Scale / height;
            }


            // The height request is updated before the repaint and re-measure so that layout picks
            // up the new height.
            RefreshHeightRequest();

            this.InvalidateSurface();
            this.InvalidateMeasure();
        }

        void HandleSizeChanged(object sender, EventArgs e)
        {
            RefreshHeightRequest();
        }

        /// <summary>
        /// The height is the width divided by the ratio, truncated, plus one. For example, a width
        /// of 360 with a ratio of 2.777 gives 129 + 1 = 130. The request is changed, and measure
        /// invalidated, only when that integer differs, so repeated size changes with the same
        /// result do not trigger re-layout.
        /// </summary>
        public void RefreshHeightRequest()
        {
            if (Width > 0 && desiredAspectRatio > 0 && desiredAspectRatio < float.PositiveInfinity)
            {
                var height = (int)(Width / desiredAspectRatio) + 1;
                if (height != (int)HeightRequest)
                {
                    HeightRequest = height;
                    InvalidateMeasure();
                }
            }
        }

        /// <summary>
        /// Writes each cell's AutomationId, title and value, with newlines removed, followed by a
        /// blank line. ProcessedCells must already be set by SetTable, or the loop throws on null.
        /// </summary>
        public void FillWithAutomationIdInfo(System.Text.StringBuilder stringBuilder)
        {
            foreach (var cell in ProcessedCells)
            {
                stringBuilder.AppendLine($"({cell.AutomationId}) ({cell.TitleText}) ({cell.ValueText?.Replace("\n","")})");
                stringBuilder.AppendLine();
            }
        }
    }
}
