/*
 * Draws a cutaway picture of a vertical cylindrical tank on a SkiaSharp canvas: a body rectangle
 * capped by a bottom and a top ellipse, optional water and oil layers, a hatch on the lid, and
 * valve indicator polylines. Geometry is first built in tank feet around an origin at the tank's
 * center, then scaled by one fit factor and shifted to the canvas center before anything is drawn.
 * Changing the ratios, the visibility flag or the tank dimensions invalidates the surface, and
 * each repaint runs HandlePaintSurface. That handler draws back to front, so the lid covers the
 * liquid and the indicators sit on top. Liquid is drawn with the Y axis flipped, so layer heights
 * grow upward from the bottom ellipse.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Plugin.InputKit.Shared.Controls;
using SelveVia.Interfaces;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace SelveVia.Views
{
    public class TankVolumeCutoutDiagramSkia : SKCanvasView
    {
        #region BindableProperties

        /// <summary>
        /// Fraction of the tank body height drawn as the oil layer, stacked on top of the water
        /// layer.
        /// </summary>
        public static readonly BindableProperty OilRatioProperty =
            BindableProperty.Create(nameof(OilRatio), typeof(float), typeof(TankVolumeCutoutDiagramSkia), 0f, BindingMode.TwoWay, propertyChanged: HandleOilRatioPropertyChanged);

        /// <summary>
        /// InvalidateSurface queues a repaint, which raises PaintSurface and reruns
        /// HandlePaintSurface with the new value.
        /// </summary>
        private static void HandleOilRatioPropertyChanged(
            BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as TankVolumeCutoutDiagramSkia).InvalidateSurface();
        }

        /// <summary>
        /// Defaults to true. When false, the water and oil layers are skipped and the body is left
        /// as a plain gray fill.
        /// </summary>
        public static readonly BindableProperty IsTankInsideVisibleProperty =
            BindableProperty.Create(nameof(IsTankInsideVisible), typeof(bool), typeof(TankVolumeCutoutDiagramSkia), true, defaultBindingMode: BindingMode.TwoWay,
                                    propertyChanged: HandleIsTankInsideVisiblePropertyChanged);

        private static void HandleIsTankInsideVisiblePropertyChanged(
            BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as TankVolumeCutoutDiagramSkia).InvalidateSurface();
        }

        public bool IsTankInsideVisible
        {
            get { return (bool)GetValue(IsTankInsideVisibleProperty); }
            set { SetValue(IsTankInsideVisibleProperty, value); }
        }

        public float OilRatio
        {
            get { return (float)GetValue(OilRatioProperty); }
            set { SetValue(OilRatioProperty, value); }
        }

        /// <summary>
        /// Fraction of the body height filled with water from the bottom. For example, 0.25 on a
        /// 720 px body gives a 180 px layer, and the oil layer starts at that height.
        /// </summary>
        public static readonly BindableProperty WaterRatioProperty =
            BindableProperty.Create(nameof(WaterRatio), typeof(float), typeof(TankVolumeCutoutDiagramSkia), 0f, BindingMode.TwoWay, propertyChanged: HandleWaterRatioPropertyChanged);

        private static void HandleWaterRatioPropertyChanged(
            BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as TankVolumeCutoutDiagramSkia).InvalidateSurface();
        }

        public float WaterRatio
        {
            get { return (float)GetValue(WaterRatioProperty); }
            set { SetValue(WaterRatioProperty, value); }
        }

        public double TankDiameterFeet
        {
            get { return (double)GetValue(TankDiameterFeetProperty); }
            set { SetValue(TankDiameterFeetProperty, value); }
        }

        /// <summary>
        /// The defaults of 10 ft diameter and 20 ft height feed both the fit scale in
        /// HandlePaintSurface and the cached TankHeightDiameterRatio.
        /// </summary>
        public static readonly BindableProperty TankDiameterFeetProperty =
            BindableProperty.Create(nameof(TankDiameterFeet), typeof(double), typeof(TankVolumeCutoutDiagramSkia), 10.0, BindingMode.TwoWay,
                                    propertyChanged: HandleTankDiameterPropertyChanged);

        /// <summary>
        /// Only the ratio is recomputed here; the TankHeightDiameterRatio setter already
        /// invalidates the surface, so no separate repaint call is needed.
        /// </summary>
        private static void HandleTankDiameterPropertyChanged(
            BindableObject bindable, object oldValue, object newValue)
        {
            RefreshTankHeightDiameterRatio(bindable as TankVolumeCutoutDiagramSkia);
        }

        /// <summary>
        /// Divides the tank's height/diameter ratio by the canvas height/width ratio. On a 400x800
        /// canvas (H/W = 2), a ratio of 2 gives 1 and returns 0.925, while a ratio of 1 gives 0.5
        /// and returns 0.4625. A null ratio returns 1, the whole canvas.
        /// </summary>
        private float EffectiveHeightPercentage(SKImageInfo imageInfo)
        {
            var invertedCanvasAspect = (float)imageInfo.Height / (float)imageInfo.Width;

            if (TankHeightDiameterRatio != null)
            {
                var estimatedCanvasHeight = TankHeightDiameterRatio.Value / invertedCanvasAspect;

                if (estimatedCanvasHeight >= 1)
                    return percentageOfCanvasForDiagram;
                else
                    return estimatedCanvasHeight * percentageOfCanvasForDiagram;
            }
            else
            {
                return 1f;
            }
        }
        /// <summary>
        /// Mirrors EffectiveHeightPercentage using the reciprocal. On a 400x800 canvas, a ratio of
        /// 1 gives a height estimate of 0.5 and a width of 2, returning 0.925; a ratio of 4 gives 2
        /// and 0.5, returning 0.4625. A zero ratio makes the width infinite, which also returns
        /// 0.925.
        /// </summary>
        private float EffectiveWidthPercentage(SKImageInfo imageInfo)
        {
            var invertedCanvasAspect = (float)imageInfo.Height / (float)imageInfo.Width;

            if (TankHeightDiameterRatio != null)
            {
                var estimatedCanvasHeight = TankHeightDiameterRatio.Value / invertedCanvasAspect;

                var estimatedCanvasWidth = 1.0f / estimatedCanvasHeight;

                if (estimatedCanvasWidth >= 1)
                    return percentageOfCanvasForDiagram;
                else
                    return estimatedCanvasWidth * percentageOfCanvasForDiagram;
            }
            else
            {
                return 1f;
            }
        }

        /// <summary>
        /// Half the vertical space left over after the diagram, which centers it vertically. With a
        /// height of 800 and 0.4625, the result is (800 - 370) / 2 = 215.
        /// </summary>
        private float GetStartingHeightOffset(SKImageInfo imageInfo)
        {
            return (imageInfo.Height - (imageInfo.Height * EffectiveHeightPercentage(imageInfo))) / 2;
        }

        public bool DrawManualSealEventSealLines { get; set; }

        /// <summary>
        /// Share of the canvas that the Effective* percentage methods allow the diagram to use.
        /// </summary>
        private const float percentageOfCanvasForDiagram = 0.925f;

        /// <summary>
        /// Each ellipse's YRadius is 0.2 of its XRadius. The same factor sets the hatch width and
        /// the extra height added in the fit calculation.
        /// </summary>
        private const float ovalXRadiusToYRadiusRatio = 0.20f;

        private const float diagramCenterPercentageOfWidth = 0.5f;

        /// <summary>
        /// Radius in pixels, not scaled, of the circle drawn at the first point of indicators whose
        /// HasCircle is set.
        /// </summary>
        private const float valveCircleRadius = 8.0f;

        float? _tankHeightDiameterRatio;

        /// <summary>
        /// Null when the diameter is not positive. It stays null until TankDiameterFeet or
        /// TankHeightFeet actually changes, because default values do not raise propertyChanged.
        /// </summary>
        public float? TankHeightDiameterRatio
        {
            get
            {
                return _tankHeightDiameterRatio;
            }
            set
            {
                _tankHeightDiameterRatio = value;
                InvalidateSurface();
            }
        }

        static void RefreshTankHeightDiameterRatio(TankVolumeCutoutDiagramSkia tankDiagram)
        {
            // The guard avoids dividing by a zero or negative diameter. The defaults would give 20
            // / 10 = 2.
            tankDiagram.TankHeightDiameterRatio = tankDiagram.TankDiameterFeet > 0 ? (float)(tankDiagram.TankHeightFeet / tankDiagram.TankDiameterFeet) : (float?)null;
        }

        public static readonly BindableProperty TankHeightFeetProperty =
            BindableProperty.Create(nameof(TankHeightFeet), typeof(double), typeof(TankVolumeCutoutDiagramSkia), 20.0, BindingMode.TwoWay,
                                    propertyChanged: HandleTankHeightFeetPropertyChanged);

        private static void HandleTankHeightFeetPropertyChanged(
            BindableObject bindable, object oldValue, object newValue)
        {
            RefreshTankHeightDiameterRatio(bindable as TankVolumeCutoutDiagramSkia);

        }

        public double TankHeightFeet
        {
            get { return (double)GetValue(TankHeightFeetProperty); }
            set { SetValue(TankHeightFeetProperty, value); }
        }
        #endregion

        /// <summary>
        /// Drawn in list order on every repaint. Replacing or editing this list does not invalidate
        /// the surface by itself.
        /// </summary>
        public List<ValveIndicator> ValveIndicators { get; set; } = new List<ValveIndicator>();

        public TankVolumeCutoutDiagramSkia()
        {
            // Requests half of the height reported by the IDevice resolved from Container.
            HeightRequest = Container.Get<IDevice>().DeviceHeight / 2;

            // Every InvalidateSurface call ends up in HandlePaintSurface through this
            // subscription.
            PaintSurface += HandlePaintSurface;
        }
        /// <summary>
        /// The lid fill uses HSV value 80, lighter than the body's 40; the thief hatch reuses both
        /// fills.
        /// </summary>
        SKPaint tankTopFill = new SKPaint
        {
            Style = SKPaintStyle.Fill,
            Color = SKColor.FromHsv(0, 0, 80)
        };
        SKPaint tankBodyFill = new SKPaint
        {
            Style = SKPaintStyle.Fill,
            Color = SKColor.FromHsv(0, 0, 40)
        };
        /// <summary>
        /// Outline width 4. Liquid layers are inset by half of it (2 px) so the outline stays
        /// visible, and the fit calculation subtracts it so the outline stays on the canvas.
        /// </summary>
        SKPaint tankStroke = new SKPaint
        {
            Style = SKPaintStyle.Stroke,
            Color = SKColors.Black,
            StrokeWidth = 4,
            IsAntialias = true
        };

        SKPaint waterBodyFill = new SKPaint
        {
            Style = SKPaintStyle.Fill,
            Color = SKColor.FromHsv(195, 72, 96)
        };
        SKPaint waterTopFill = new SKPaint
        {
            Style = SKPaintStyle.Fill,
            Color = SKColor.FromHsv(195, 32, 97)
        };
        SKPaint waterStroke = new SKPaint
        {
            Style = SKPaintStyle.Stroke,
            Color = SKColor.FromHsv(217, 68, 90),
            StrokeWidth = 4,
            IsAntialias = true
        };

        SKPaint oilBodyFill = new SKPaint
        {
            Style = SKPaintStyle.Fill,
            Color = SKColor.FromHsv(49, 60, 93)
        };
        SKPaint oilTopFill = new SKPaint
        {
            Style = SKPaintStyle.Fill,
            Color = SKColor.FromHsv(44, 19, 100)
        };
        SKPaint oilStroke = new SKPaint
        {
            Style = SKPaintStyle.Stroke,
            Color = SKColor.FromHsv(45, 100, 74),
            StrokeWidth = 4,
            IsAntialias = true
        };

        /// <summary>
        /// Used for indicator segments; round caps let consecutive segments meet without visible
        /// notches.
        /// </summary>
        SKPaint linePaint = new SKPaint
        {
            Color = SKColors.Black,
            StrokeWidth = 4,
            StrokeCap = SKStrokeCap.Round
        };

        private float tankHeightAspectRatio = 1f;

        void HandlePaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            // Scales first and then shifts, turning feet coordinates around the origin into pixels
            // around the canvas center. For example, top YPos -10 ft × 36 + 400 = 40. It edits the
            // instance in place, which works because OvalMeasurements is a class.
            void Adjust(OvalMeasurements ovalMeasurements, float xShift, float yShift, float scale)
            {
                ovalMeasurements.XPos *= scale;
                ovalMeasurements.YPos *= scale;
                ovalMeasurements.XPos += xShift;
                ovalMeasurements.YPos += yShift;

                ovalMeasurements.XRadius *= scale;
                ovalMeasurements.YRadius *= scale;
            }

            // Any exception, such as the one CreateSKPoint throws for a zero TankHeightFeet, ends
            // the pass silently and leaves the shapes drawn before it on the canvas.
            try
            {

                var imageInfo = e.Info;
                var canvas = e.Surface.Canvas;

                // Each pass redraws everything, so the previous frame is cleared first.
                canvas.Clear();

                //Get the incoming values...
                var tankDiameterIn = this.TankDiameterFeet;
                // Visible height in feet is the body height plus half of each ellipse. Each
                // YRadius is diameter × 0.1, so the extra is diameter × 0.2. With 10 ft and 20 ft
                // this gives 22.
                var tankHeightIn = this.TankDiameterFeet * ovalXRadiusToYRadiusRatio + this.TankHeightFeet;

                // Checks whether scaling to fill the width would overflow the height. On 400x800
                // with the defaults, 40 px/ft × 22 = 880 > 800, so the tank is fitted vertically.
                bool fitVertical = (imageInfo.Width / this.TankDiameterFeet) * tankHeightIn > imageInfo.Height;


                float fitRatio = 1f;
                float halfStroke = this.tankStroke.StrokeWidth;

                // The stroke width plus 4 more pixels are taken off the available space. In the
                // example, (800 - 4 - 4) / 22 = 36 pixels per foot.
                if (fitVertical)
                {
                    //Fit vertical
                    fitRatio = (float)((imageInfo.Height - halfStroke - 4) / tankHeightIn);
                }
                else
                {
                    //Fit Horizontal
                    fitRatio = (float)((imageInfo.Width - halfStroke - 4) / tankDiameterIn);
                }

                // Both ellipses are computed in feet here and only converted to pixels by Adjust
                // below.
                var tankTopOval = this.CalcTankTopOval(imageInfo);

                var tankBottomOval = this.CalcTankBottomOval(imageInfo, tankTopOval);

                //Scale EVERYTHING...

                float Xshift = imageInfo.Width / 2f;
                float Yshift = imageInfo.Height / 2f;
                Adjust(tankTopOval, Xshift, Yshift, fitRatio);
                Adjust(tankBottomOval, Xshift, Yshift, fitRatio);

                // Computed after Adjust, so it is already in pixels. In the example it is x 20, y
                // 40, 360 wide and 720 high.
                var tankRect = this.CalculateTankRectPosition(tankTopOval, tankBottomOval);

                //Draw the tank portion,
                canvas.DrawRect(tankRect.XPos, tankRect.YPos, tankRect.Width, tankRect.Height, tankBodyFill);

                //Stroke the tank portion
                canvas.DrawRect(tankRect.XPos, tankRect.YPos, tankRect.Width, tankRect.Height, tankStroke);

                //Draw bottom oval / circle
                canvas.DrawOval(tankBottomOval.XPos, tankBottomOval.YPos, tankBottomOval.XRadius, tankBottomOval.YRadius, tankBodyFill);


                // The bottom ellipse is drawn over the body so its lower half forms the rounded
                // base; liquid layers later paint over its inset interior.
                canvas.DrawOval(tankBottomOval.XPos, tankBottomOval.YPos, tankBottomOval.XRadius, tankBottomOval.YRadius, tankStroke);

                // Flipping with Scale(1, -1) maps y to -y. Drawing at -bottomY lands on the bottom
                // ellipse center, and positive heights then rise on screen.
                if (IsTankInsideVisible)
                {
                    // run this time by flipping the Y-asix so we are drawing bottom up
                    canvas.Save();
                    canvas.Scale(1, -1);

                    //Draw water
                    DrawWater(canvas, tankTopOval, tankBottomOval, tankRect);

                    //Draw oil
                    DrawOil(canvas, tankTopOval, tankBottomOval, tankRect);
                }
                else
                {
                    //Draw the tank portion,
                    canvas.DrawRect(tankRect.XPos, tankRect.YPos, tankRect.Width, tankRect.Height, tankBodyFill);
                }

                //restore canvas to normal
                canvas.Restore();

                // The lid is drawn after restoring normal orientation and after the liquid, so it
                // covers anything that reaches the top of the body.
                canvas.DrawOval(tankTopOval.XPos, tankTopOval.YPos, tankTopOval.XRadius, tankTopOval.YRadius, tankTopFill);


                canvas.DrawOval(tankTopOval.XPos, tankTopOval.YPos, tankTopOval.XRadius, tankTopOval.YRadius, tankStroke);

                //Draw Circle for Thief Hatch
                DrawThiefHatch(canvas, tankTopOval);

                //Draw Valve Indicators
                DrawValveIndicators(canvas, tankBottomOval, tankTopOval, imageInfo);

            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Top-left corner plus size in pixels. It is a struct, so callers receive a copy.
        /// </summary>
        public struct RectangleMeasurements
        {
            public float XPos { get; set; }
            public float YPos { get; set; }

            public float Height { get; set; }
            public float Width { get; set; }
        }
        /// <summary>
        /// Center and radii of an ellipse. It is a class, so Adjust's edits are seen by every
        /// holder of the instance.
        /// </summary>
        public class OvalMeasurements
        {
            public float XPos { get; set; }
            public float YPos { get; set; }

            public float XRadius { get; set; }
            public float YRadius { get; set; }
        }

        /// <summary>
        /// Built in feet with the origin at the tank center, where negative Y is up. With 10 ft by
        /// 20 ft, XRadius is 5, YRadius is 1 and YPos is -10.
        /// </summary>
        OvalMeasurements CalcTankTopOval(SKImageInfo imageInfo)
        {
            var topMeasures = new OvalMeasurements();

            //X-Radius is always Tank Diameter / 2
            topMeasures.XRadius = (float) (this.TankDiameterFeet / 2.0);

            topMeasures.YRadius = topMeasures.XRadius * ovalXRadiusToYRadiusRatio;

            //Position - X = horizontal center of tank
            topMeasures.XPos = 0;

            //Position - Y = top (minus TankHeightFeet / 2)
            topMeasures.YPos = (float) (-this.TankHeightFeet / 2.0);

            // e.g the TOP oval has position defined relatively to the (0,0) as being the center of the Tank...
            return topMeasures;
        }

        /// <summary>
        /// Same radii and X as the lid, moved down by the full tank height. With the defaults, YPos
        /// goes from -10 to +10.
        /// </summary>
        OvalMeasurements CalcTankBottomOval(SKImageInfo imageInfo, OvalMeasurements tankTopOval)
        {
            var bottomMeasures = new OvalMeasurements();

            bottomMeasures.XRadius = tankTopOval.XRadius;
            bottomMeasures.YRadius = tankTopOval.YRadius;
            bottomMeasures.XPos = tankTopOval.XPos;
            bottomMeasures.YPos = (float) (tankTopOval.YPos + this.TankHeightFeet);

            return bottomMeasures;
        }
        /// <summary>
        /// Spans from the lid center to the base center, so each ellipse overhangs the rectangle by
        /// its YRadius.
        /// </summary>
        RectangleMeasurements CalculateTankRectPosition(OvalMeasurements topOval, OvalMeasurements bottomOval)
        {
            var rect = new RectangleMeasurements();
            rect.XPos = topOval.XPos - topOval.XRadius; // left of top oval
            rect.YPos = topOval.YPos; // topOval.YPos is top of where the rectangle starts...
            rect.Height = bottomOval.YPos - topOval.YPos;
            rect.Width = topOval.XRadius * 2;

            return rect;
        }

        /// <summary>
        /// Runs inside the flipped canvas. With WaterRatio 0.25 and a 720 px body, the water is 180
        /// px tall; the base sits at flipped -760 and the surface at -580, which is screen y 580. A
        /// ratio of zero or below draws nothing.
        /// </summary>
        void DrawWater(SKCanvas canvas, OvalMeasurements tankTopOval, OvalMeasurements tankBottomOval, RectangleMeasurements tankRect)
        {
            float waterHeight = this.WaterRatio * tankRect.Height;

            // The layer is drawn as a base ellipse, a rectangle up to the surface, then a lighter
            // surface ellipse. The left edge and radii are inset by half the stroke so the tank
            // outline stays visible.
            if (waterHeight > 0)
            {
                //Draw Water Oval
                canvas.DrawOval(tankBottomOval.XPos + tankStroke.StrokeWidth / 2, -tankBottomOval.YPos, tankBottomOval.XRadius - tankStroke.StrokeWidth / 2, tankBottomOval.YRadius - tankStroke.StrokeWidth / 2, waterBodyFill);

                //Draw water rect
                canvas.DrawRect(tankRect.XPos + tankStroke.StrokeWidth / 2, -tankBottomOval.YPos, tankRect.Width - tankStroke.StrokeWidth / 2, waterHeight, waterBodyFill);

                //Draw top of Water oval
                canvas.DrawOval(tankTopOval.XPos + tankStroke.StrokeWidth / 2, -tankBottomOval.YPos + waterHeight, tankTopOval.XRadius - tankStroke.StrokeWidth / 2, tankTopOval.YRadius, waterTopFill);
                // The surface outline comes after its fill so the rim is not painted over.
                canvas.DrawOval(tankTopOval.XPos + tankStroke.StrokeWidth / 2, -tankBottomOval.YPos + waterHeight, tankTopOval.XRadius - tankStroke.StrokeWidth / 2, tankTopOval.YRadius, waterStroke);

            }
        }

        /// <summary>
        /// Drawn after the water, so its base ellipse, centered on the water surface, covers the
        /// water's surface ellipse except when OilRatio gives no height. With water 0.25 and oil
        /// 0.5 on 720 px, the oil spans screen y 580 up to 220.
        /// </summary>
        void DrawOil(SKCanvas canvas, OvalMeasurements tankTopOval, OvalMeasurements tankBottomOval, RectangleMeasurements tankRect)
        {
            float oilHeight = this.OilRatio * tankRect.Height;
            // Repeats DrawWater's height formula rather than receiving it, so the two layers stay
            // aligned only while both compute WaterRatio * tankRect.Height.
            float oilBodyStart = -tankBottomOval.YPos + this.WaterRatio * tankRect.Height;

            if (oilHeight > 0)
            {
                //Draw Oil Oval
                canvas.DrawOval(tankBottomOval.XPos + tankStroke.StrokeWidth / 2, oilBodyStart, tankTopOval.XRadius - tankStroke.StrokeWidth / 2, tankTopOval.YRadius - tankStroke.StrokeWidth / 2, oilBodyFill);

                //Draw oil rect
                canvas.DrawRect(tankRect.XPos + tankStroke.StrokeWidth / 2, oilBodyStart, tankRect.Width - tankStroke.StrokeWidth / 2, oilHeight, oilBodyFill);

                //Draw top of Oil oval
                canvas.DrawOval(tankTopOval.XPos + tankStroke.StrokeWidth / 2, oilBodyStart + oilHeight, tankTopOval.XRadius - tankStroke.StrokeWidth / 2, tankTopOval.YRadius, oilTopFill);
                canvas.DrawOval(tankTopOval.XPos + tankStroke.StrokeWidth / 2, oilBodyStart + oilHeight, tankTopOval.XRadius - tankStroke.StrokeWidth / 2, tankTopOval.YRadius, oilStroke);

            }
        }

        /// <summary>
        /// Draws a short cylinder on the lid, placed half a lid YRadius below the lid center,
        /// toward its front edge. With the example lid (center 40, YRadius 36), Ypos is 58.
        /// </summary>
        void DrawThiefHatch(SKCanvas canvas, OvalMeasurements tankTopOval)
        {
            float Xpos = tankTopOval.XPos;
            float Ypos = tankTopOval.YPos + tankTopOval.YRadius * 0.50f;

            // Fixed 15 px above Ypos and not scaled, so the hatch height stays the same at every
            // tank size.
            float circleBottom = Ypos - 15;

            // The hatch is narrow relative to the lid: 180 × 0.2 = 36 px wide radius and 36 × 0.25
            // = 9 px tall radius in the example.
            float ovalXRadius = tankTopOval.XRadius * ovalXRadiusToYRadiusRatio;
            float ovalYRadius = tankTopOval.YRadius * 0.25f;

            float rectX = Xpos - ovalXRadius;
            float rectY = circleBottom;

            float rectHeight = Ypos - circleBottom;
            float rectWidth = ovalXRadius * 2;

            //Draw the bottom circle
            canvas.DrawOval(Xpos, Ypos, ovalXRadius, ovalYRadius, tankStroke);

            canvas.DrawRect(rectX, rectY, rectWidth, rectHeight, tankStroke);

            // Outlines of the base and sides go first; these fills, shrunk by the stroke width,
            // then cover the parts of those outlines inside the cylinder.
            canvas.DrawOval(Xpos, Ypos, ovalXRadius, ovalYRadius - tankStroke.StrokeWidth, tankBodyFill);
            canvas.DrawRect(rectX, rectY, rectWidth - tankStroke.StrokeWidth, rectHeight, tankBodyFill);


            //Draw the top circle
            canvas.DrawOval(Xpos, circleBottom, ovalXRadius, ovalYRadius, tankTopFill);
            // The top cap's fill and outline come last so the cap sits over the side rectangle.
            canvas.DrawOval(Xpos, circleBottom, ovalXRadius, ovalYRadius, tankStroke);

        }

        /// <summary>
        /// Each indicator is drawn as segments between consecutive points, so fewer than two points
        /// draws nothing, not even its circle. previousPoint is not reset between indicators, so a
        /// relative first point resolves against the first point of the prior indicator's last
        /// segment; with no prior indicator, those coordinates stay 0.
        /// </summary>
        void DrawValveIndicators(SKCanvas canvas, OvalMeasurements tankBottomOval, OvalMeasurements tankTopOval, SKImageInfo imageInfo)
        {
            SKPoint? previousPoint = null;

            foreach (var indicator in ValveIndicators)
            {
                for (int i = 0; i < indicator.Points.Length - 1; i++)
                {
                    var tankDiagramPointOne = indicator.Points[i];
                    var tankDiagramPointTwo = indicator.Points[i + 1];

                    var skPointOne = CreateSKPoint(tankDiagramPointOne, previousPoint, imageInfo, tankTopOval, tankBottomOval);
                    // The second point resolves relative to the first, so LastPoint types chain
                    // along the path.
                    var skPointTwo = CreateSKPoint(tankDiagramPointTwo, skPointOne, imageInfo, tankTopOval, tankBottomOval);

                    if (i == 0) // first point
                    {
                        if (indicator.HasCircle)
                        {
                            canvas.DrawCircle(skPointOne, valveCircleRadius, tankStroke);
                        }
                    }

                    canvas.DrawLine(skPointOne, skPointTwo, linePaint);

                    // The next iteration's first point is this iteration's second data point;
                    // resolving it against the same predecessor reproduces skPointTwo.
                    previousPoint = skPointOne;
                }
            }
        }

        /// <summary>
        /// Resolves X and Y independently by their MeasurementType into canvas pixels. X comes
        /// first because TankInchesFromBottom uses skPoint.X to place Y.
        /// </summary>
        SKPoint CreateSKPoint(TankDiagramPoint point, SKPoint? lastPoint, SKImageInfo imageInfo, OvalMeasurements topOval, OvalMeasurements bottomOval)
        {
            // The inch-based cases divide by TankHeightFeet * 12. This check throws for any point
            // when the height is zero, and the paint handler swallows it.
            if (TankHeightFeet == 0)
            {
                throw new InvalidOperationException("Tank has 0 height, this is not allowed");
            }

            // Reference box in pixels, e.g. X 20, Y 4 (top of lid), width 360, real height 792 (to
            // bottom of base) and body height 720 (between ellipse centers).
            var tankDiagramRectX = bottomOval.XPos - bottomOval.XRadius;
            var tankDiagramRectY = topOval.YPos - topOval.YRadius;
            var tankDiagramRectWidth = bottomOval.XRadius * 2;
            var tankDiagramRectRealHeight = bottomOval.YPos + bottomOval.YRadius - tankDiagramRectY;
            var tankDiagramRectHeight = bottomOval.YPos - topOval.YPos;

            var skPoint = new SKPoint();


            switch (point.X.MeasurementType)
            {
                case MeasurementType.DiagramAbsolute:
                    // use this value as the x coordinate for the skpoint
                    skPoint.X = point.X.Value;
                    break;
                case MeasurementType.TankAbsolute:
                    // measured with x = 0 being at the left of the tank
                    skPoint.X = point.X.Value + tankDiagramRectX;
                    break;
                case MeasurementType.DiagramPercentage:
                    // percentage entered as a decimal 0 - 1
                    skPoint.X = point.X.Value * imageInfo.Width;
                    break;
                case MeasurementType.TankPercentage:
                    // A value of 0.5 gives 20 + 0.5 × 360 = 200, the tank's horizontal center.
                    skPoint.X = tankDiagramRectX + (point.X.Value * tankDiagramRectWidth);
                    break;
                // Without a last point, X stays 0 from the new SKPoint.
                case MeasurementType.LastPoint:
                    {
                        //copy the x value from the last path up
                        if (lastPoint != null)
                        {
                            skPoint.X = lastPoint.Value.X;
                        }
                        break;
                    }
                case MeasurementType.LastPointRelativePixels:
                    {
                        if (lastPoint != null)
                        {
                            skPoint.X = lastPoint.Value.X + point.X.Value;
                        }
                        break;
                    }
                // The inch-based types have no X meaning here, so they land in this throw.
                default:
                    throw new NotImplementedException($"Measurement type {point.X.MeasurementType} not implemented yet");
            }

            switch (point.Y.MeasurementType)
            {
                case MeasurementType.DiagramAbsolute:
                    // use this value as the y coordinate for the skpoint
                    skPoint.Y = point.Y.Value;
                    break;
                case MeasurementType.TankAbsolute:
                    // measured with y = 0 being at the top of the tank
                    skPoint.Y = point.Y.Value + tankDiagramRectY;
                    break;
                case MeasurementType.DiagramPercentage:
                    // percentage entered as a decimal 0 - 1
                    skPoint.Y = point.Y.Value * imageInfo.Height;
                    break;
                case MeasurementType.TankPercentage:
                    // Spans the whole drawn tank: 0 gives 4 (top of lid) and 1 gives 796 (bottom
                    // of base).
                    skPoint.Y = tankDiagramRectY + (point.Y.Value * tankDiagramRectRealHeight);
                    break;
                // Inches are measured up from the base over TankHeightFeet * 12 inches. With 240
                // in total, 60 in gives 1 - 0.25 = 0.75, so 40 + 0.75 × 720 = 580 before the
                // offset.
                case MeasurementType.TankInchesFromBottom:
                    var maxHeightInInches = (float)this.TankHeightFeet * 12f;

                    // calculates perspective correct value of Y, from X + actual y)
                    var rectangleTopY = topOval.YPos;

                    var verticalPointPercentage = (1f - point.Y.Value / maxHeightInInches);
                    var perspectiveCorrectY = rectangleTopY + verticalPointPercentage * tankDiagramRectHeight;
                    // Vertical distance from the base ellipse center down to its front edge at
                    // this X. At the center, acos(0) gives the full 36 px (580 → 616); at the side
                    // edge it is 0. An X outside the ellipse makes acos NaN.
                    var offset = System.Math.Sin(System.Math.Acos((skPoint.X - bottomOval.XPos) / bottomOval.XRadius)) * bottomOval.YRadius;

                    skPoint.Y = perspectiveCorrectY + (float)offset;

                    if(float.IsNaN(skPoint.Y))
                    {
                        Debug.WriteLine("NaN");
                    }

                    break;
                // Same height mapping without the ellipse offset: 60 in gives 580, on the ellipse
                // centers' level.
                case MeasurementType.TankInchesFromBottomNoPerspective:
                    var maxHeightInInchesNp = (float)this.TankHeightFeet * 12f;
                    var verticalPointPercentageNp = (1f - point.Y.Value / maxHeightInInchesNp);

                    var rectangleTopYNp = topOval.YPos;
                    var perspectiveCorrectYNp = rectangleTopYNp + verticalPointPercentageNp * tankDiagramRectHeight;

                    skPoint.Y = perspectiveCorrectYNp;
                    break;
                // Measured down from the lid, then shifted by the full bottom YRadius whatever the
                // X. With 60 in: 40 + 0.25 × 720 + 36 = 256.
                case MeasurementType.TankInchesFromTop:
                    float maxHeightInInchesTop = (float)TankHeightFeet * 12f;

                    var verticalPointPercentageTop = point.Y.Value / maxHeightInInchesTop;
                    var yFromTop = topOval.YPos + verticalPointPercentageTop * tankDiagramRectHeight;

                    skPoint.Y = yFromTop + bottomOval.YRadius;
                    break;
                // Same as TankInchesFromTop without the YRadius shift: 60 in gives 220.
                case MeasurementType.TankInchesFromTopNoPerspective:
                    var heightNp = (float)this.TankHeightFeet * 12f;
                    var percentNp = point.Y.Value / heightNp;
                    var rectangleTopYNpT = topOval.YPos;
                    var perspectiveCorrectYNpT = rectangleTopYNpT + percentNp * tankDiagramRectHeight;

                    if (float.IsNaN(perspectiveCorrectYNpT))
                    {
                        Debug.WriteLine("NaN");
                    }

                    skPoint.Y = perspectiveCorrectYNpT;
                    break;
                // Without a last point, Y stays 0 from the new SKPoint.
                case MeasurementType.LastPoint:
                    //copy the y value from the last path up
                    if (lastPoint != null)
                    {
                        skPoint.Y = lastPoint.Value.Y;
                    }
                    break;
                case MeasurementType.LastPointRelativePixels:
                    {
                        if (lastPoint != null)
                        {
                            skPoint.Y = lastPoint.Value.Y + point.Y.Value;
                        }
                        break;
                    }
                default:
                    throw new NotImplementedException($"Measurement type {point.Y.MeasurementType} not implemented yet");
            }

            // The NaN checks only write to debug output; the point is still returned and drawn.
            if (float.IsNaN(skPoint.X))
            {
                Debug.WriteLine("NaN");
            }

            if (float.IsNaN(skPoint.Y))
            {
                Debug.WriteLine("NaN");
            }

            return skPoint;
        }
    }
}
