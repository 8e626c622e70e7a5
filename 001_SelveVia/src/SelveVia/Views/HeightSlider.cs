/*
 * A tank-height picker made of three text entries (feet, whole inches and the numerator of a
 * fraction of an inch) above two SkiaSharp canvases. The narrow left canvas is a scale covering
 * zero to MaxHeightInInches, and the wider right one is a magnified tape centred on the current
 * height. Every input path ends in HeightInInches: a press or drag on the scale maps its y
 * position to inches, a drag on the tape adds the finger's travel to a running total, and valid
 * typed entries are recombined through Measurement. Each change of HeightInInches redraws both
 * canvases and rewrites the entries. The isTouchingSkiaSharpControl flag keeps that rewritten text
 * from being parsed back while a canvas is being touched.
 */
using Xamarin.Forms;
using System;
using System.IO;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using SelveVia.Forms.Views;
using SKTouchEventArgs = SkiaSharp.Views.Forms.SKTouchEventArgs;

namespace SelveVia.Views
{
    public class HeightSlider : ContentView
    {
        /// <summary>
        /// Pixel height of the tape canvas at its last paint; ZoomedOutCanvasHeight falls back to
        /// it while the scale canvas still reports no size.
        /// </summary>
        float lastPaintZoomedHeight;

        /// <summary>
        /// Horizontal gap between VerticalLineX and the start of the height text drawn by
        /// DrawZoomedInHeight.
        /// </summary>
        const int TextXOffset = 46;

        /// <summary>
        /// Assigned in CreateTextEntryGrid; RefreshEntries and the property-changed handlers
        /// dereference these, so they must exist before any of those run.
        /// </summary>
        ExtendedEntry feetEntry, inchesEntry, fractionInchesEntry;
        /// <summary>
        /// Shows the denominator after the fraction entry, such as /4" for the default of 4, and is
        /// rewritten whenever TankIncrementDenominator changes.
        /// </summary>
        StyledLabel fractionInchesEntryLabel;
        /// <summary>
        /// Ratio of the tape canvas's pixel width to a 248-unit drawing space, recomputed on every
        /// paint of that canvas. Drawing scales by it and touch deltas divide by it, so the tape
        /// moves with the finger; it stays 1 until the first paint.
        /// </summary>
        float zoomedInScale = 1;

        /// <summary>
        /// Column 0 holds the full-range scale and column 1 the magnified tape; both are assigned
        /// in CreateLayout.
        /// </summary>
        SKCanvasView zoomedOutSliderCanvasView;
        SKCanvasView zoomedInPickerCanvasView;

        /// <summary>
        /// Previous touch point on the tape, used to turn each Moved event into a y delta since the
        /// last event.
        /// </summary>
        private SKPoint lastZoomedInTouchPoint;
        /// <summary>
        /// Fill and outline of the left-pointing arrow marker drawn at the current height on the
        /// tape.
        /// </summary>
        SKPaint thumbPaint = new SKPaint
        {
            Style = SKPaintStyle.StrokeAndFill,
            Color = SelveVia.Forms.Styling.SliderColor.ToSKColor(),
            StrokeWidth = 2f,
            IsAntialias = true
        };

        /// <summary>
        /// Paint for the full-range track drawn by DrawVerticalMeter.
        /// </summary>
        SKPaint verticalLineFill = new SKPaint
        {
            Style = SKPaintStyle.Fill,
            Color = SelveVia.Forms.Styling.SliderColor.ToSKColor(),
            StrokeWidth = 4f,
            IsAntialias = true
        };
        /// <summary>
        /// Shared by the tick marks and the outline boxes on both canvases.
        /// </summary>
        SKPaint measurementLinePaint = new SKPaint
        {
            Style = SKPaintStyle.Fill,
            Color = SelveVia.Forms.Styling.LabelTextColor.ToSKColor(),
            StrokeWidth = 3f,
            IsAntialias = true
        };
        /// <summary>
        /// Large text paint for the current height drawn by DrawZoomedInHeight.
        /// </summary>
        SKPaint zoomedInSliderText = new SKPaint
        {
            TextSize = 40,
            IsAntialias = true,
            Color = SelveVia.Forms.Styling.LabelTextColor.ToSKColor(),
            IsStroke = false
        };
        /// <summary>
        /// Label paint for whole-foot ticks.
        /// </summary>
        SKPaint smallTextPaint = new SKPaint
        {
            TextSize = 22,
            IsAntialias = true,
            Color = SelveVia.Forms.Styling.LabelTextColor.ToSKColor(),
            IsStroke = false
        };

        /// <summary>
        /// Expression-bodied, so each read builds a new SKPaint; DrawMeasurementLines reads it once
        /// into a using block so that instance is disposed after its loop.
        /// </summary>
        SKPaint smallerTextPaint => new SKPaint
        {
            TextSize = 16,
            IsAntialias = true,
            Color = SelveVia.Forms.Styling.LabelTextColor.ToSKColor(),
            IsStroke = false
        };
        /// <summary>
        /// These also build a new paint on every read, which is why DrawGrips takes them inside
        /// using blocks.
        /// </summary>
        SKPaint gripBackground => new SKPaint { Color = new SKColor(150, 150, 150) };
        SKPaint gripDarkLine => new SKPaint { Color = new SKColor(100, 100, 100) };
        SKPaint gripLightLine => new SKPaint { Color = new SKColor(200, 200, 200) };

        /// <summary>
        /// Paint for the two lines DrawViewBox runs from the view box to the right-hand corners of
        /// the scale canvas.
        /// </summary>
        SKPaint blownUpLine = new SKPaint
        {
            Style = SKPaintStyle.Fill,
            Color = SelveVia.Forms.Styling.CategoryBorderColor.ToSKColor(),
            StrokeWidth = 2f,
            IsAntialias = true
        };

        /// <summary>
        /// X position of the track on the scale canvas; the view box is drawn 40 either side of it.
        /// </summary>
        float VerticalLineX = 70f;

        /// <summary>
        /// Tape spacing in canvas units per inch. HeightInInchesToCanvasY and the tape's touch
        /// handler both use it, so one inch of drag moves the marks by exactly one inch.
        /// </summary>
        int canvasHeightPerInch = 50;
        /// <summary>
        /// Gap kept above and below the scale: height 0 sits at pixel row Height - 44 and
        /// MaxHeightInInches at row 44.
        /// </summary>
        private float verticalMargin => 44;

        /// <summary>
        /// Height used by HeightInInchesToCanvasY for both canvases. It is the scale canvas's pixel
        /// height, or the tape's last painted height while the scale's CanvasSize is still zero
        /// before layout.
        /// </summary>
        private float ZoomedOutCanvasHeight
        {
            get
            {
                if (zoomedOutSliderCanvasView.CanvasSize.Height > 0)
                {
                    return zoomedOutSliderCanvasView.CanvasSize.Height;
                }
                else
                {
                    return lastPaintZoomedHeight;
                }
            }
        }

        /// <summary>
        /// Requests a 330 by 400 view and builds the whole visual tree here, so every field the
        /// bindable-property handlers touch is set before any binding can change a value.
        /// </summary>
        public HeightSlider()
        {
            HeightRequest = 400;
            WidthRequest = 330;
            HorizontalOptions = LayoutOptions.StartAndExpand;
            CreateLayout();
        }

        /// <summary>
        /// Places the entry row across both columns and, below it, the scale and tape canvases at a
        /// 1:3 width ratio. The entry grid is built first; its RefreshEntries call needs only the
        /// entries, not the canvases.
        /// </summary>
        public void CreateLayout()
        {
            Grid grid = CreateGrid();
            grid.ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) },
            };
            grid.ColumnSpacing = 0;
            Content = grid;

            Grid textEntryGrid = CreateTextEntryGrid();
            grid.Children.Add(textEntryGrid, 0, 0);
            Grid.SetColumnSpan(textEntryGrid, 2);

            zoomedOutSliderCanvasView = CreateZoomedOutControl();
            grid.Children.Add(zoomedOutSliderCanvasView, 0, 1);

            zoomedInPickerCanvasView = CreateZoomedInSpinnerControl();
            grid.Children.Add(zoomedInPickerCanvasView, 1, 1);
        }

        /// <summary>
        /// Top of the range in inches, default 10. It scales the scale canvas and caps typed and
        /// dragged values; a change redraws both canvases but does not clamp a current height that
        /// now exceeds it.
        /// </summary>
        public static readonly BindableProperty MaxHeightInInchesProperty = BindableProperty.Create(nameof(MaxHeightInInches), typeof(decimal), typeof(HeightSlider), 10m, BindingMode.TwoWay, null, new BindableProperty.BindingPropertyChangedDelegate(MaxHeightInInchesPropertyChanged), null, null, null);
        private static void MaxHeightInInchesPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var slider = ((HeightSlider)bindable);
            slider.zoomedInPickerCanvasView.InvalidateSurface();
            slider.zoomedOutSliderCanvasView.InvalidateSurface();
        }
        public decimal MaxHeightInInches
        {
            get { return (decimal)GetValue(MaxHeightInInchesProperty); }
            set { SetValue(MaxHeightInInchesProperty, value); }
        }

        /// <summary>
        /// Number of fraction steps per inch, default 4. It bounds the fraction entry, sets the
        /// snapping of scale touches and feeds Measurement; a value of zero stops both canvases
        /// from drawing.
        /// </summary>
        public static readonly BindableProperty TankIncrementDenominatorProperty = BindableProperty.Create(nameof(TankIncrementDenominator), typeof(int), typeof(HeightSlider), defaultValue: 4, BindingMode.TwoWay, null, new BindableProperty.BindingPropertyChangedDelegate(HandleTankIncrementDenominatorPropertyChanged));
        /// <summary>
        /// Redraws both canvases and rewrites the denominator label (8 gives /8"); the entries
        /// themselves are not refreshed here.
        /// </summary>
        private static void HandleTankIncrementDenominatorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var slider = bindable as HeightSlider;
            slider.zoomedInPickerCanvasView.InvalidateSurface();
            slider.zoomedOutSliderCanvasView.InvalidateSurface();

            slider.fractionInchesEntryLabel.Text = "/" + slider.TankIncrementDenominator.ToString() + "\"";
        }

        public int TankIncrementDenominator
        {
            get { return (int)GetValue(TankIncrementDenominatorProperty); }
            set { SetValue(TankIncrementDenominatorProperty, value); }
        }

        /// <summary>
        /// Current height, null until something sets it; readers use GetValueOrDefault, so null
        /// counts as 0. The binding is two-way, so values set by touch or typing flow back to the
        /// binding source.
        /// </summary>
        public static readonly BindableProperty HeightInInchesProperty = BindableProperty.Create(nameof(HeightInInches), typeof(decimal?), typeof(HeightSlider), null, BindingMode.TwoWay, null, HandleHeightInInchesPropertyChanged);
        /// <summary>
        /// Every change redraws both canvases and rewrites the three entries, which raises their
        /// TextChanged events. HandleEntryChanged ignores those events unless an entry has focus
        /// and no canvas is being touched.
        /// </summary>
        private static void HandleHeightInInchesPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var slider = bindable as HeightSlider;
            slider.zoomedInPickerCanvasView.InvalidateSurface();
            slider.zoomedOutSliderCanvasView.InvalidateSurface();

            slider.RefreshEntries();
        }

        public decimal? HeightInInches
        {
            get { return (decimal?)GetValue(HeightInInchesProperty); }
            set { SetValue(HeightInInchesProperty, value); }
        }

        /// <summary>
        /// Builds one row with columns weighted 2:2:1 plus an auto column. The feet entry and the
        /// inches entry each share a cell with an end-aligned unit mark, and a right margin of 14
        /// keeps their digits clear of it. The fraction entry and its denominator label get
        /// separate columns, and all three entries share one set of focus, unfocus and text-changed
        /// handlers.
        /// </summary>
        Grid CreateTextEntryGrid()
        {
            Grid textEntryGrid = new Grid
            {
                Margin = new Thickness(0, 55, 0, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            textEntryGrid.ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                new ColumnDefinition { Width = new GridLength(2, GridUnitType.Auto) }
            };
            textEntryGrid.ColumnSpacing = 0;

            int margin = 14;
            int fontSize = 40;
            int fractionFontSize = 28;

            feetEntry = new ExtendedEntry
            {
                SelectAllOnFocus = true,

                Keyboard = Keyboard.Numeric,
                Margin = new Thickness(0, 0, margin, 0),
                HorizontalTextAlignment = TextAlignment.End
            };
            feetEntry.Focused += HandleEntryFocused;
            feetEntry.Unfocused += HandleEntryUnfocused;
            feetEntry.TextChanged += HandleEntryChanged;
            feetEntry.AutomationId = Ids.FeetEntry;
            textEntryGrid.Children.Add(feetEntry, 0, 0);
            feetEntry.FontSize = fontSize;
            StyledLabel feetLabel = new StyledLabel
            {
                Text = "'",
                HorizontalOptions = LayoutOptions.End,
                FontSize = fontSize
            };
            textEntryGrid.Children.Add(feetLabel, 0, 0);

            inchesEntry = new ExtendedEntry
            {
                SelectAllOnFocus = true,

                Keyboard = Keyboard.Numeric,
                Margin = new Thickness(0, 0, margin, 0),
                FontSize = fontSize,
                HorizontalTextAlignment = TextAlignment.End
            };
            inchesEntry.Focused += HandleEntryFocused;
            inchesEntry.Unfocused += HandleEntryUnfocused;
            inchesEntry.TextChanged += HandleEntryChanged;
            inchesEntry.AutomationId = Ids.InchesEntry;
            textEntryGrid.Children.Add(inchesEntry, 1, 0);
            StyledLabel inchesLabel = new StyledLabel
            {
                Text = "\"",
                HorizontalOptions = LayoutOptions.End,
                FontSize = fontSize
            };
            textEntryGrid.Children.Add(inchesLabel, 1, 0);

            fractionInchesEntry = new ExtendedEntry
            {
                SelectAllOnFocus = true,

                Keyboard = Keyboard.Numeric,
                FontSize = fractionFontSize,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalOptions = LayoutOptions.End,
            };
            fractionInchesEntry.Focused += HandleEntryFocused;
            fractionInchesEntry.Unfocused += HandleEntryUnfocused;
            fractionInchesEntry.TextChanged += HandleEntryChanged;
            fractionInchesEntry.AutomationId = Ids.FractionInchesEntry;
            textEntryGrid.Children.Add(fractionInchesEntry, 2, 0);
            // Starts as /4" to match the default denominator, because the property handler runs
            // only on later changes.
            fractionInchesEntryLabel = new StyledLabel
            {
                Text = "/4\"",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
            };
            // Tapping the denominator label moves focus to the fraction entry.
            TapGestureRecognizer fractionInchesTapGestures = new TapGestureRecognizer();
            fractionInchesTapGestures.Tapped += HandleFractionInchesTapped;
            fractionInchesEntryLabel.GestureRecognizers.Add(fractionInchesTapGestures);
            fractionInchesEntryLabel.FontSize = fractionFontSize;
            textEntryGrid.Children.Add(fractionInchesEntryLabel, 3, 0);

            // Fills the entries from the current height (0 when null) now that all three exist.
            RefreshEntries();

            return textEntryGrid;
        }

        private void HandleFractionInchesTapped(object sender, EventArgs e)
        {
            fractionInchesEntry.Focus();
        }

        private void HandleEntryFocused(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// When an entry loses focus, a negative whole number is reset to 0; text that does not
        /// parse as an int is left as it is.
        /// </summary>
        private void HandleEntryUnfocused(object sender, EventArgs e)
        {
            var entry = sender as Entry;
            if (entry != null)
            {
                var entryValue = entry.Text;
                if (int.TryParse(entry.Text, out var entryValInt))
                {
                    if (entryValInt < 0)
                    {
                        entry.Text = "0";
                    }
                }
            }
        }
        /// <summary>
        /// Reads all three entries on every text change and commits only when all are valid: feet
        /// from 0 to MaxHeightInInches/12, inches from 0 to 11, and numerator from 0 to
        /// TankIncrementDenominator - 1. Anything else, including an empty box partway through an
        /// edit, leaves HeightInInches unchanged.
        /// </summary>
        private void HandleEntryChanged(object sender, TextChangedEventArgs e)
        {
            // Acts only on user typing; text that RefreshEntries writes while no entry has focus
            // is ignored.
            if (feetEntry.IsFocused || inchesEntry.IsFocused || fractionInchesEntry.IsFocused)
            {
                // During a canvas drag the entries are rewritten on every move, and this check
                // keeps that text from being fed back into the height.
                if (!isTouchingSkiaSharpControl)
                {
                    var measurement = new SelveVia.Math.Measurement(HeightInInches.GetValueOrDefault(), TankIncrementDenominator);
                    bool anyInvalidInput = false;
                    // The feet bound is a decimal comparison, so with a maximum of 100 inches the
                    // limit is 8.33 and 8 is the largest accepted value.
                    if (int.TryParse(feetEntry.Text, out var value) && value <= (MaxHeightInInches / 12) && value >= 0)
                    {
                        measurement.Feet = value;
                    }
                    else
                    {
                        anyInvalidInput = true;
                    }

                    if (int.TryParse(inchesEntry.Text, out var valueInch) && valueInch < 12 && valueInch >= 0)
                    {
                        measurement.Inches = valueInch;
                    }
                    else
                    {
                        anyInvalidInput = true;
                    }

                    if (int.TryParse(fractionInchesEntry.Text, out var valueFractionInch) && valueFractionInch < TankIncrementDenominator && valueFractionInch >= 0)
                    {
                        measurement.FractionNumerator = valueFractionInch;
                    }
                    else
                    {
                        anyInvalidInput = true;
                    }

                    if (!anyInvalidInput)
                    {
                        // The combined value is capped at the maximum; for example, a TotalInches
                        // of 107 against a maximum of 100 is stored as 100.
                        HeightInInches = System.Math.Min(measurement.TotalInches, MaxHeightInInches);
                    }
                }
            }
        }
        /// <summary>
        /// Two rows: the first sized to the entries' content, the second giving the canvases the
        /// remaining height.
        /// </summary>
        Grid CreateGrid()
        {
            var grid = new Grid();
            grid.RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Star },
            };
            return grid;
        }

        /// <summary>
        /// Constants assigned as AutomationId on the three entries so UI automation can locate
        /// them.
        /// </summary>
        public class Ids
        {
            public const string FeetEntry = "feetEntry";
            public const string InchesEntry = "inchesEntry";
            public const string FractionInchesEntry = "fractionInchesEntry";
        }

        /// <summary>
        /// Scale canvas, painted by HandlePaintZoomedOutControl and receiving touches in
        /// HandleZoomedOutControlTouch.
        /// </summary>
        SKCanvasView CreateZoomedOutControl()
        {
            SKCanvasView canvasView = new SKCanvasView();
            canvasView.PaintSurface += HandlePaintZoomedOutControl;
            canvasView.EnableTouchEvents = true;
            canvasView.Touch += HandleZoomedOutControlTouch;
            canvasView.InputTransparent = false;
            return canvasView;
        }

        /// <summary>
        /// Tape canvas, painted by HandlePaintZoomedHeightControl and receiving touches in
        /// HandleZoomedInControlTouch.
        /// </summary>
        SKCanvasView CreateZoomedInSpinnerControl()
        {
            SKCanvasView canvasView = new SKCanvasView();
            canvasView.PaintSurface += HandlePaintZoomedHeightControl;
            canvasView.EnableTouchEvents = true;
            canvasView.Touch += HandleZoomedInControlTouch;
            canvasView.InputTransparent = false;
            return canvasView;
        }

        /// <summary>
        /// True from a Pressed event on either canvas until Exited, Cancelled or Released; while it
        /// is set, HandleEntryChanged does nothing.
        /// </summary>
        bool isTouchingSkiaSharpControl;

        /// <summary>
        /// Running height during a tape drag, seeded from HeightInInches on press; each move adds
        /// the drag distance to it before the value is clamped into HeightInInches.
        /// </summary>
        decimal whilePressingDecimal;
        /// <summary>
        /// Absolute positioning for the scale: the pixel row becomes inches snapped to
        /// 1/TankIncrementDenominator, which is then clamped and stored.
        /// </summary>
        private void UpdateCurrentHeightFromSkiaY(float y)
        {
            decimal tankHeightInInches = CanvasYToHeightInInches(y);
            tankHeightInInches = ApplyNewHeightConsideringMinMax(tankHeightInInches);
        }

        /// <summary>
        /// Splits the current height (0 when null) into feet, inches and fraction numerator through
        /// Measurement and writes each part into its entry.
        /// </summary>
        private void RefreshEntries()
        {
            SelveVia.Math.Measurement measurement = new SelveVia.Math.Measurement(HeightInInches.GetValueOrDefault(), TankIncrementDenominator);
            feetEntry.Text = measurement.Feet.ToString();
            inchesEntry.Text = measurement.Inches.ToString();
            fractionInchesEntry.Text = measurement.FractionNumerator.ToString();
        }

        /// <summary>
        /// A press sets the height straight to the touched row, and later moves keep following the
        /// pointer. Every event is marked handled.
        /// </summary>
        void HandleZoomedOutControlTouch(object sender, SKTouchEventArgs args)
        {
            SKPoint touchLocation = args.Location;

            switch (args.ActionType)
            {
                case SKTouchAction.Pressed:
                    isTouchingSkiaSharpControl = true;
                    UpdateCurrentHeightFromSkiaY(touchLocation.Y);
                    break;

                case SKTouchAction.Moved:
                    var allowTakingActionWithThisEvent = true;
                    // A mouse reports Moved while merely hovering, so mouse moves count only while
                    // InContact is set.
                    if (args.DeviceType == SKTouchDeviceType.Mouse)
                    {
                        allowTakingActionWithThisEvent = args.InContact;
                    }

                    if (allowTakingActionWithThisEvent)
                    {
                        UpdateCurrentHeightFromSkiaY(touchLocation.Y);
                    }
                    break;

                // Any end of the gesture clears the flag, so typing in the entries takes effect
                // again.
                case SKTouchAction.Exited:
                case SKTouchAction.Cancelled:
                case SKTouchAction.Released:
                    isTouchingSkiaSharpControl = false;
                    break;
            }

            args.Handled = true;
        }


        decimal lastTouchYValue;
        /// <summary>
        /// Relative dragging on the tape: the height does not jump to where the finger lands but
        /// changes by how far the finger moves. Touch y is in canvas pixels, so dividing by
        /// zoomedInScale gives drawing units and dividing by 50 gives inches.
        /// </summary>
        void HandleZoomedInControlTouch(object sender, SKTouchEventArgs args)
        {
            SKPoint touchLocation = args.Location;

            switch (args.ActionType)
            {
                // Seeds the running total from the current height so the drag continues from it.
                case SKTouchAction.Pressed:
                    lastZoomedInTouchPoint = touchLocation;
                    isTouchingSkiaSharpControl = true;
                    whilePressingDecimal = HeightInInches.GetValueOrDefault();
                    break;

                case SKTouchAction.Moved:
                    var allowTakingActionWithThisEvent = true;
                    if (args.DeviceType == SKTouchDeviceType.Mouse)
                    {
                        allowTakingActionWithThisEvent = args.InContact;
                    }

                    if (allowTakingActionWithThisEvent)
                    {
                        // A null height becomes 0, so the tape has a value to draw from once
                        // dragging starts.
                        if (!HeightInInches.HasValue)
                        {
                            HeightInInches = new decimal();
                        }

                        // With scale 2, dragging down 100 pixels gives -100 / 2 = -50 units, or -1
                        // inch. Subtracting that raises the height by one inch, and the marks move
                        // down with the finger.
                        var currentDisplayHeight = (decimal)((lastZoomedInTouchPoint.Y - touchLocation.Y) / zoomedInScale);
                        var heightDiff = currentDisplayHeight / canvasHeightPerInch;

                        whilePressingDecimal -= heightDiff;

                        // Clamps into 0..MaxHeightInInches and stores the result; unlike scale
                        // touches, the value is not snapped to the fraction increment.
                        ApplyNewHeightConsideringMinMax(whilePressingDecimal);


                    }
                    // Updated even for ignored hover moves, so the next counted move measures from
                    // the latest position.
                    lastZoomedInTouchPoint = touchLocation;
                    break;

                case SKTouchAction.Exited:
                case SKTouchAction.Cancelled:
                case SKTouchAction.Released:
                    isTouchingSkiaSharpControl = false;
                    break;
            }

            // The event is claimed only while the pointer is in contact, whereas the scale claims
            // every event.
            args.Handled = args.InContact;
        }

        /// <summary>
        /// Clamps to 0..MaxHeightInInches, stores the result in HeightInInches (which redraws and
        /// refreshes the entries) and returns it.
        /// </summary>
        private decimal ApplyNewHeightConsideringMinMax(decimal newHeight)
        {
            newHeight = System.Math.Max(0, newHeight);
            newHeight = System.Math.Min(newHeight, MaxHeightInInches);

            HeightInInches = newHeight;
            return newHeight;
        }

        /// <summary>
        /// Clears the canvas and draws the scale unless the maximum or the denominator is zero. The
        /// guard also keeps the decimal divisions by MaxHeightInInches in HeightInInchesToCanvasY
        /// from running on zero.
        /// </summary>
        void HandlePaintZoomedOutControl(object sender, SKPaintSurfaceEventArgs e)
        {
            e.Surface.Canvas.Clear();

            if (MaxHeightInInches != 0 && TankIncrementDenominator != 0)
            {
                DrawZoomedOutSlider(e);
            }
        }

        /// <summary>
        /// Recomputes zoomedInScale from the pixel width (a 496-pixel-wide canvas gives 2) and
        /// records the height for ZoomedOutCanvasHeight before drawing, so both are current for
        /// this frame's coordinate conversions.
        /// </summary>
        void HandlePaintZoomedHeightControl(object sender, SKPaintSurfaceEventArgs e)
        {
            zoomedInScale = ((float)e.Info.Width) / 248;
            e.Surface.Canvas.Clear();
            lastPaintZoomedHeight = e.Info.Height;
            if (MaxHeightInInches != 0 && TankIncrementDenominator != 0)
            {
                DrawZoomedInHeightPickerUi(e);
            }
        }

        /// <summary>
        /// Maps a pixel row to inches on the scale: row Height - 44 is 0 and row 44 is
        /// MaxHeightInInches, rounded by MathHelper.RoundToInt to whole steps of
        /// 1/TankIncrementDenominator. With a 400-pixel canvas, a maximum of 120 and a denominator
        /// of 4, y 200 gives (356 - 200) / 312 = 0.5, then 0.5 * 120 * 4 = 240 steps, or 60 inches.
        /// Rows outside the margins give values beyond 0..Max, and a zero range yields 0. The
        /// optional height replaces the scale canvas's own size.
        /// </summary>
        private decimal CanvasYToHeightInInches(float skiaYPosition, float? height = null)
        {
            var actualCanvasHeight = (decimal)((height ?? zoomedOutSliderCanvasView.CanvasSize.Height) - verticalMargin);
            var actualCanvasRange = ((decimal)((height ?? zoomedOutSliderCanvasView.CanvasSize.Height) - (2 * verticalMargin)));

            decimal yFactor = actualCanvasHeight - (decimal)skiaYPosition;
            decimal percOfRange = 0;

            if (actualCanvasRange != 0)
            {
                percOfRange = yFactor / actualCanvasRange;
            }

            return (decimal)SelveVia.Math.MathHelper.RoundToInt(percOfRange * MaxHeightInInches * TankIncrementDenominator) / TankIncrementDenominator;
        }

        /// <summary>
        /// Maps inches to a canvas y. On the scale it inverts CanvasYToHeightInInches without
        /// rounding. On the tape the current height sits at half of ZoomedOutCanvasHeight in scaled
        /// units, and each inch away shifts 50 units. With a height of 400, scale 2 and a current
        /// height of 60, 61 inches lands at 100 - 50 = 50 units, which is 100 pixels above centre.
        /// </summary>
        private float HeightInInchesToCanvasY(decimal heightToConvert, bool zoomedIn)
        {
            var actualCanvasHeight = ZoomedOutCanvasHeight - verticalMargin;
            var actualCanvasRange = (ZoomedOutCanvasHeight - (2 * verticalMargin));

            if (zoomedIn)
            {
                var diff = (float)(heightToConvert - HeightInInches.GetValueOrDefault());
                var heightAfterScale = ZoomedOutCanvasHeight / 2 / zoomedInScale;
                var pixelsFromBottom = canvasHeightPerInch * diff;
                return heightAfterScale - pixelsFromBottom;
            }
            else
            {
                var percOfRange = (float)(heightToConvert / MaxHeightInInches);
                return actualCanvasHeight - (actualCanvasRange * percOfRange);
            }
        }

        /// <summary>
        /// Draws the tape in a 248-unit-wide space. After scaling, the origin moves 170 units
        /// right: ticks start there, the grip strip fills the area to the left and the marker sits
        /// on the right. Passing 12 lines per foot gives one tick per inch, with the longer tick at
        /// each foot. The outline is drawn after Restore, in raw pixels.
        /// </summary>
        void DrawZoomedInHeightPickerUi(SKPaintSurfaceEventArgs e)
        {
            SKImageInfo info = e.Info;
            SKCanvas canvas = e.Surface.Canvas;

            canvas.Save();
            canvas.Scale(zoomedInScale);
            canvas.Translate(170, 0);

            DrawMeasurementLines(e, true, 12m);
            DrawThumb(e, true);
            DrawGrips(e);

            canvas.Restore();

            DrawZoomedInOutline(e);
        }

        /// <summary>
        /// Draws a ridged grip strip from x -167 to 0 in the translated space. On a canvas taller
        /// than 88 pixels, the scale mapping gives a start above MaxHeightInInches for y -50 and a
        /// stop at or below zero for y = Height, so ridges cover the whole range. Each ridge is
        /// placed with the tape mapping, so the ridges scroll with the height.
        /// </summary>
        void DrawGrips(SKPaintSurfaceEventArgs e)
        {
            SKImageInfo info = e.Info;
            SKCanvas canvas = e.Surface.Canvas;

            int gripWidth = 167;
            int left = -gripWidth;
            int right = left + gripWidth;
            var rangeSmall = new SKRect(left, 0, right, info.Height);
            using (var backPaint = gripBackground)
            {
                canvas.DrawRect(rangeSmall, gripBackground);
            }

            var topInches = CanvasYToHeightInInches(-50, height: info.Height);
            var bottomInches = CanvasYToHeightInInches(info.Height, height: info.Height);

            var frameInchesInterval = 6;
            // The int cast and integer division by 6 give a whole number of inches: a top of 125.5
            // yields 753 / 6 = 125. Ridges then step down a sixth of an inch at a time.
            decimal currentInches = (int)(topInches * frameInchesInterval) / frameInchesInterval;

            using (var darkLine = gripDarkLine)
            using (var lightLine = gripLightLine)
            {
                while (currentInches > bottomInches)
                {

                    float lineYCanvasHeight = HeightInInchesToCanvasY(currentInches, true);
                    canvas.DrawLine(left + 30, lineYCanvasHeight - 2, right - 30, lineYCanvasHeight - 2, lightLine);
                    canvas.DrawLine(left + 30, lineYCanvasHeight, right - 30, lineYCanvasHeight, darkLine);

                    currentInches -= decimal.One / frameInchesInterval;
                }
                // Light 3-unit borders down both sides of the strip.
                var innerLineBorder = new SKRect(right - 3, 0, right, info.Height);
                canvas.DrawRect(innerLineBorder, lightLine);

                var outerLineBorder = new SKRect(left, 0, left + 3, info.Height);
                canvas.DrawRect(outerLineBorder, lightLine);
            }
        }

        /// <summary>
        /// Frames the whole tape canvas in pixels, using its CanvasSize rather than the paint info.
        /// </summary>
        void DrawZoomedInOutline(SKPaintSurfaceEventArgs e)
        {
            SKImageInfo info = e.Info;
            SKCanvas canvas = e.Surface.Canvas;

            int left = 0;
            int top = 0;
            float right = this.zoomedInPickerCanvasView.CanvasSize.Width;
            var bottom = this.zoomedInPickerCanvasView.CanvasSize.Height;

            canvas.DrawLine(left, top, right, top, measurementLinePaint);
            canvas.DrawLine(right, top, right, bottom, measurementLinePaint);
            canvas.DrawLine(right, bottom, left, bottom, measurementLinePaint);
            canvas.DrawLine(left, bottom, left, top, measurementLinePaint);
        }

        /// <summary>
        /// Picks tick density by comparing the range in feet with the drawable height divided by
        /// 30. On a 400-pixel canvas that divisor is 312 / 30 = 10.4. A maximum under 10.4 feet
        /// gets a tick every foot, under 20.8 feet every 2 feet, under 52 feet every 5 feet, and
        /// beyond that every 10 feet.
        /// </summary>
        private void DrawZoomedOutSlider(SKPaintSurfaceEventArgs e)
        {
            var pixelPerFootOfBig = ((decimal)e.Info.Height - (decimal)(2 * verticalMargin)) / 30;
            var totalFeet = MaxHeightInInches / 12;

            decimal linesPerFoot;
            if (totalFeet < pixelPerFootOfBig)
            {
                linesPerFoot = 1;
            }
            else if (totalFeet < pixelPerFootOfBig * 2)
            {
                linesPerFoot = (decimal).5;
            }
            else if (totalFeet < pixelPerFootOfBig * 5)
            {
                linesPerFoot = (decimal).2;
            }
            else
            {
                linesPerFoot = (decimal).1;
            }
            DrawMeasurementLines(e, false, linesPerFoot);
            DrawVerticalMeter(e);
            DrawViewBox(e);
        }

        /// <summary>
        /// Outlines, around the track, the span of inches the tape shows: the tape's pixel height
        /// divided by 50, split evenly above and below the current height. Two lines then run from
        /// the box's left corners to the top-right and bottom-right corners of this canvas, towards
        /// the tape beside it.
        /// </summary>
        void DrawViewBox(SKPaintSurfaceEventArgs e)
        {
            SKImageInfo info = e.Info;
            SKCanvas canvas = e.Surface.Canvas;

            float left = VerticalLineX - 40;
            float right = left + 80;
            var height = (decimal)this.zoomedInPickerCanvasView.CanvasSize.Height / canvasHeightPerInch;

            float top = HeightInInchesToCanvasY(HeightInInches.GetValueOrDefault() + (height / 2), zoomedIn: false);
            float bottom = HeightInInchesToCanvasY(HeightInInches.GetValueOrDefault() - (height / 2), zoomedIn: false);

            canvas.DrawLine(left, top, right, top, measurementLinePaint);
            canvas.DrawLine(right, top, right, bottom, measurementLinePaint);
            canvas.DrawLine(right, bottom, left, bottom, measurementLinePaint);
            canvas.DrawLine(left, bottom, left, top, measurementLinePaint);

            canvas.DrawLine(left, top, zoomedOutSliderCanvasView.CanvasSize.Width, 0, blownUpLine);
            canvas.DrawLine(left, bottom, zoomedOutSliderCanvasView.CanvasSize.Width, zoomedOutSliderCanvasView.CanvasSize.Height, blownUpLine);
        }

        /// <summary>
        /// Draws ticks for line indexes below 1 + feet × linesPerFoot, each at 12 × index /
        /// linesPerFoot inches truncated to whole inches, stopping once past MaxHeightInInches. A
        /// tick is big, with a feet-only label, when the index is a multiple of linesPerFoot. For
        /// linesPerFoot of 1 or less every index qualifies, so with 0.5 index 3 is 72 inches,
        /// labelled 6'.
        /// </summary>
        void DrawMeasurementLines(SKPaintSurfaceEventArgs e, bool fixedSpacing = false, decimal linesPerFoot = (decimal)4)
        {
            SKImageInfo info = e.Info;
            SKCanvas canvas = e.Surface.Canvas;

            var height = info.Height;
            var margin = verticalMargin;

            var totalInches = MaxHeightInInches;
            var totalFeet = totalInches / 12;

            var totalLines = (decimal)1 + (totalFeet * linesPerFoot);

            using (var smallerPaint = smallerTextPaint)
            {
                for (int measurementLine = 0; measurementLine < totalLines; measurementLine++)
                {
                    // Inches
                    int totalInchesForThisLine = (int)((decimal)12 * measurementLine / linesPerFoot);

                    if ((decimal)totalInchesForThisLine > MaxHeightInInches)
                    {
                        break;
                    }

                    float lineYCanvasHeight = HeightInInchesToCanvasY(totalInchesForThisLine, fixedSpacing);

                    var isBigTick = (decimal)measurementLine % linesPerFoot == decimal.Zero;

                    int startX = 0,
                            endX = isBigTick ? 30 : 15;

                    // Ticks more than 100 pixels off the canvas are skipped, which matters on the
                    // tape, where most of the range lies off screen.
                    if (lineYCanvasHeight < info.Height + 100 && lineYCanvasHeight > -100)
                    {
                        canvas.DrawLine(startX, lineYCanvasHeight, endX, lineYCanvasHeight, measurementLinePaint);

                        int extraXPaddingForText = 4;
                        var textLeft = startX + extraXPaddingForText;
                        // The label's baseline sits 5 units above its tick.
                        var textCentery = lineYCanvasHeight - 5;

                        int wholeFeetsForThisLine = totalInchesForThisLine / 12;
                        if (isBigTick)
                        {
                            canvas.DrawText(wholeFeetsForThisLine.ToString() + "'", textLeft, textCentery, smallTextPaint);
                        }
                        else
                        {
                            int remainingWholeInchesForThisLine = totalInchesForThisLine - (12 * wholeFeetsForThisLine);
                            canvas.DrawText(wholeFeetsForThisLine.ToString() + "'" + remainingWholeInchesForThisLine.ToString() + "\"", textLeft, textCentery, smallerPaint);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws the track at VerticalLineX between the two margins, the same span onto which
        /// HeightInInchesToCanvasY maps 0..MaxHeightInInches.
        /// </summary>
        private void DrawVerticalMeter(SKPaintSurfaceEventArgs e)
        {
            SKImageInfo info = e.Info;
            SKCanvas canvas = e.Surface.Canvas;

            float skiaXPositionForLine = VerticalLineX;
            canvas.DrawLine(skiaXPositionForLine, verticalMargin, skiaXPositionForLine, info.Height - verticalMargin, verticalLineFill);
        }

        /// <summary>
        /// Builds a left-pointing arrow with its tip at the origin, 35 units long and 30 tall, then
        /// shifts it 20 units right and to the y of the current height. On the tape that y is
        /// always the centre, so the marker stays still while the ticks move.
        /// </summary>
        private void DrawThumb(SKPaintSurfaceEventArgs e, bool fixedSpacing)
        {
            SKImageInfo info = e.Info;
            SKCanvas canvas = e.Surface.Canvas;

            using (SKPath path = new SKPath())
            {
                int indent = 20;
                int triangleHypotenuse = 15;
                int triangleLegLength = 15 + indent;

                path.MoveTo(0, 0);
                path.LineTo(indent, -triangleHypotenuse);
                path.LineTo(triangleLegLength, -triangleHypotenuse);
                path.LineTo(triangleLegLength, triangleHypotenuse);
                path.LineTo(indent, triangleHypotenuse);
                path.Close();
                float currentXPos = indent;
                var currentYPos = HeightInInchesToCanvasY(HeightInInches.GetValueOrDefault(), fixedSpacing);

                path.Transform(SKMatrix.MakeTranslation(currentXPos, currentYPos));

                canvas.DrawPath(path, thumbPaint);
            }
        }


        /// <summary>
        /// Draws the current height as short text 46 units right of VerticalLineX, with its
        /// baseline 17 units below that height's y.
        /// </summary>
        private void DrawZoomedInHeight(SKPaintSurfaceEventArgs e, bool fixedSpacing)
        {
            SKImageInfo info = e.Info;
            SKCanvas canvas = e.Surface.Canvas;

            var measurement = new SelveVia.Math.Measurement(HeightInInches.GetValueOrDefault(), TankIncrementDenominator);

            var skiaXPositionForLine = VerticalLineX;
            var textLeft = skiaXPositionForLine + TextXOffset;
            var textCentery = HeightInInchesToCanvasY(HeightInInches.GetValueOrDefault(), fixedSpacing) + 17;
            canvas.DrawText(measurement.ToShortDisplay(), textLeft, textCentery, zoomedInSliderText);
        }

        /// <summary>
        /// Disables the touch events for the two skia sharp canvas elements
        /// Useful for when moving the Xamarin.Forms.View this is contained within or 
        /// for disabling the editing functionality of this control
        /// </summary>
        public void DisableTouchEvents()
        {
            if (zoomedOutSliderCanvasView != null)
            {
                zoomedOutSliderCanvasView.EnableTouchEvents = false;
            }
            if (zoomedInPickerCanvasView != null)
            {
                zoomedInPickerCanvasView.EnableTouchEvents = false;
            }
        }
        /// <summary>
        /// Enables the touch events for the two skia sharp canvas elements
        /// Useful for when moving the Xamarin.Forms.View this is contained within or 
        /// for enabling the editing functionality of this control
        /// </summary>
        public void EnableTouchEvents()
        {
            if (zoomedOutSliderCanvasView != null)
            {
                zoomedOutSliderCanvasView.EnableTouchEvents = true;
            }
            if (zoomedInPickerCanvasView != null)
            {
                zoomedInPickerCanvasView.EnableTouchEvents = true;
            }
        }
    }

}
