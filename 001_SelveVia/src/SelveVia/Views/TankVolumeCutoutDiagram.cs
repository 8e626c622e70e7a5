/*
 * Draws a tank cross-section from nine embedded PNG images stacked in an absolute layout: a water
 * band at the bottom and an oil band above it, whose heights follow two bindable ratios. A change
 * to either ratio, to the layout's size or to any image's size leads into one relayout routine.
 * That routine scales the caps to the layout width, pins the bottom cap to the tank base, and
 * places the stretched middle bands and their caps from the ratios. Extension methods on Image do
 * the positioning and the aspect-preserving scaling. The rest of the file pairs a value with a
 * measurement type, adds builders for that pair on int and float, and holds a valve's points.
 */
using System;
using Xamarin.Forms;

namespace SelveVia.Views
{
    /// <summary>
    /// A TankVolume cutout diagram with some logic for adding to and positioning the images
    /// </summary>
    public class TankVolumeCutoutDiagram : AbsoluteLayout
    {
        private Image tankBackgroundImage;
        private Image tankTopImage;
        private Image waterBottomImage;
        private Image waterMiddleImage;
        private Image waterTopImage;
        private Image oilBottomImage;
        private Image oilMiddleImage;
        private Image oilTopImage;

        /// <summary>
        /// Set while RefreshLayout runs, so that SizeChanged events raised by its own size requests
        /// during the pass return at once instead of starting a nested pass.
        /// </summary>
        private bool suspendLayout;

        public double OilRatio
        {
            get
            {
                return (double)GetValue(OilRatioProperty);
            }
            set
            {
                SetValue(OilRatioProperty, value);
            }
        }

        public double WaterRatio
        {
            get
            {
                return (double)GetValue(WaterRatioProperty);
            }
            set
            {
                SetValue(WaterRatioProperty, value);
            }
        }

        /// <summary>
        /// Defaults to 0.3. Both ratio properties share one change callback, so setting either one
        /// redraws the whole diagram.
        /// </summary>
        public static readonly BindableProperty OilRatioProperty =
            BindableProperty.Create("OilRatio", typeof(double), typeof(TankVolumeCutoutDiagram), 0.3, BindingMode.TwoWay, 
                null, HandleRatioPropertyChanged);

        public static readonly BindableProperty WaterRatioProperty =
            BindableProperty.Create("WaterRatio", typeof(double), typeof(TankVolumeCutoutDiagram), 0.2, BindingMode.TwoWay, 
                null, HandleRatioPropertyChanged);

        /// <summary>
        /// Children are drawn in the order they are added. The tank body is therefore at the back,
        /// the oil images cover the water images, and the tank top is drawn over everything.
        /// </summary>
        public TankVolumeCutoutDiagram()
        {
            this.SizeChanged += HandleImageSizeChanged;
            tankBackgroundImage = AddImage("TankBody.png");
            waterBottomImage = AddImage("WaterBottom.png");
            waterMiddleImage = AddImage("WaterMiddle.png");
            // Fill stretches the middle strip to whatever width and height RefreshLayout requests,
            // ignoring the source's aspect; the caps keep theirs.
            waterMiddleImage.Aspect = Aspect.Fill;
            waterTopImage = AddImage("WaterTop.png");
            oilBottomImage = AddImage("OilBottom.png");
            oilMiddleImage = AddImage("OilMiddle.png");
            oilMiddleImage.Aspect = Aspect.Fill;
            oilTopImage = AddImage("OilTop.png");
            tankTopImage = AddImage("TankTop.png");
        }

        private Image AddImage(string pngName)
        {
            var image = new Image();
            // Each image raises SizeChanged once it has a size, which lets the diagram relayout
            // when TrySetWidthAspectRatioConstant can first act on that image.
            image.SizeChanged += HandleImageSizeChanged;
            image.Source = ImageSource.FromResource("SelveVia.Resources.embedded.TankVolumeCutoutDiagram." + pngName);

            this.Children.Add(image);
            return image;
        }


        private void HandleImageSizeChanged(object sender, EventArgs e)
        {
            RefreshLayout();
        }

        /// <summary>
        /// Static callback form required by BindableProperty; it forwards to the instance's
        /// relayout.
        /// </summary>
        private static void HandleRatioPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as TankVolumeCutoutDiagram).RefreshLayout();
        }

        private void RefreshLayout()
        {
            if (this.suspendLayout)
            {
                return;
            }

            this.suspendLayout = true;

            // Scale the tank body first, then lay out the children, so the body's Y and Height
            // read further down reflect this width.
            this.tankBackgroundImage.TrySetWidthAspectRatioConstant(this.Width);

            this.UpdateChildrenLayout();

            // Exact comparison: a band and its caps are hidden only at a ratio of exactly 0, so a
            // tiny positive ratio still shows them.
            this.waterTopImage.IsVisible =
                this.waterMiddleImage.IsVisible =
                this.waterBottomImage.IsVisible = WaterRatio != 0;

            this.oilTopImage.IsVisible =
                this.oilMiddleImage.IsVisible =
                this.oilBottomImage.IsVisible = OilRatio != 0;

            this.oilTopImage.TrySetWidthAspectRatioConstant(this.Width);
            this.oilBottomImage.TrySetWidthAspectRatioConstant(this.Width);

            this.tankTopImage.TrySetWidthAspectRatioConstant(this.Width);
            this.waterBottomImage.TrySetWidthAspectRatioConstant(this.Width);
            this.waterTopImage.TrySetWidthAspectRatioConstant(this.Width);
            this.oilBottomImage.TrySetWidthAspectRatioConstant(this.Width);
            this.oilTopImage.TrySetWidthAspectRatioConstant(this.Width);

            // Raise the tank top by half its requested height so it straddles the layout's top
            // edge.
            tankTopImage.SetAbsoluteY(-tankTopImage.HeightRequest / 2);
            // Align the lower edge of the water bottom cap with the lower edge of the tank body.
            waterBottomImage.SetAbsoluteY(tankBackgroundImage.Y + tankBackgroundImage.Height - waterBottomImage.Height);

            // The top of the bottom cap, as last laid out, is the height the ratios divide. For
            // example, 300 with WaterRatio 0.2 gives a water band 60.5 high at Y 240.
            double totalHeight = this.waterBottomImage.Y;

            // The extra .5 makes each band half a unit taller than its share, so it overlaps the
            // band below. Both bands take the tank body's width.
            this.waterMiddleImage.HeightRequest = WaterRatio * totalHeight + .5;
            this.waterMiddleImage.WidthRequest = this.tankBackgroundImage.Width;
            this.oilMiddleImage.HeightRequest = OilRatio * totalHeight + .5;
            this.oilMiddleImage.WidthRequest = this.tankBackgroundImage.Width;

            // Bands grow upward from totalHeight, and each top cap is centred on its band's top
            // edge.
            this.waterMiddleImage.SetAbsoluteY((1 - WaterRatio) * totalHeight);
            this.waterTopImage.SetAbsoluteY(waterMiddleImage.Y - waterTopImage.Height / 2);
            // The oil bottom cap starts at the midline of the water top cap, which is the water
            // band's top edge.
            this.oilBottomImage.SetAbsoluteY(waterTopImage.Y + waterTopImage.Height / 2);
            // Oil sits on the water. With a total of 300, water 0.2 and oil 0.3, the oil band
            // starts at Y 150 and reaches 240.5. Ratios that sum above 1 give a negative Y, above
            // the layout.
            this.oilMiddleImage.SetAbsoluteY((1 - (WaterRatio + OilRatio)) * totalHeight);
            this.oilTopImage.SetAbsoluteY(oilMiddleImage.Y - oilTopImage.Height / 2);
            
            this.suspendLayout = false;
        }
    }

    public static class ImageExtensions
	{


        /// <summary>
        /// Keeps the current X and uses AutoSize for both dimensions, so the image's size still
        /// comes from its WidthRequest and HeightRequest.
        /// </summary>
        public static void SetAbsoluteY(this Image image, double y)
        {
            var bounds = new Rectangle(image.X, y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);
            AbsoluteLayout.SetLayoutBounds(image, bounds);
        }


        /// <summary>
        /// Horizontal counterpart of SetAbsoluteY; it keeps the current Y.
        /// </summary>
        public static void SetAbsoluteX(this Image image, double x)
        {
            var bounds = new Rectangle(x, image.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);
            AbsoluteLayout.SetLayoutBounds(image, bounds);
        }

        /// <summary>
        /// Does nothing until the image has a laid-out width above 1. After that it scales the
        /// image to the given width at its current height-to-width ratio; for example, 200x50 at
        /// width 400 requests 400x100.
        /// </summary>
        public static void TrySetWidthAspectRatioConstant(this Image image, double width)
        {
            if (image.Width > 1)
            {
                var aspectRatioWidthToHeight = image.Height / image.Width;
                image.WidthRequest = width;
                image.HeightRequest = width * aspectRatioWidthToHeight;
            }
        }
    }


    /// <summary>
    /// Pairs a number with the MeasurementType that says how to read it.
    /// </summary>
    public struct TankDiagramUnit
    {
        public float Value;
        public MeasurementType MeasurementType;

        /// <summary>
        /// Shared instance with value 0 tagged LastPoint.
        /// </summary>
        public static readonly TankDiagramUnit Last = new TankDiagramUnit
        {
            Value = 0,
            MeasurementType = MeasurementType.LastPoint
        };
    }

    /// <summary>
    /// Builders that tag a number with a MeasurementType; for example, 25.TankPercent() gives Value
    /// 25 with TankPercentage. The int overloads store the value as float.
    /// </summary>
    public static class MeasurementTypeExtensions
    {
        public static TankDiagramUnit TankAbs(this float value)
        {
            return new TankDiagramUnit() { Value = value, MeasurementType = MeasurementType.DiagramAbsolute };
        }

        public static TankDiagramUnit DiagramAbs(this float value)
        {
            return new TankDiagramUnit() { Value = value, MeasurementType = MeasurementType.DiagramAbsolute };
        }


        public static TankDiagramUnit TankPercent(this float value)
        {
            return new TankDiagramUnit() { Value = value, MeasurementType = MeasurementType.TankPercentage };
        }

        public static TankDiagramUnit DiagramPercent(this float value)
        {
            return new TankDiagramUnit() { Value = value, MeasurementType = MeasurementType.DiagramPercentage };
        }

        public static TankDiagramUnit  TankAbs(this int value)
        {
            return new TankDiagramUnit() { Value = value, MeasurementType = MeasurementType.DiagramAbsolute };
        }

        public static TankDiagramUnit DiagramAbs(this int value)
        {
            return new TankDiagramUnit() { Value = value, MeasurementType = MeasurementType.DiagramAbsolute };
        }


        public static TankDiagramUnit TankPercent(this int value)
        {
            return new TankDiagramUnit() { Value = value, MeasurementType = MeasurementType.TankPercentage };
        }

        public static TankDiagramUnit DiagramPercent(this int value)
        {
            return new TankDiagramUnit() { Value = value, MeasurementType = MeasurementType.DiagramPercentage };
        }

        public static TankDiagramUnit TankInchesFromBottom(this int value)
        {
            return new TankDiagramUnit() { Value = value, MeasurementType = MeasurementType.TankInchesFromBottom };
        }

        public static TankDiagramUnit TankInchesFromBottom(this float value)
        {
            return new TankDiagramUnit() { Value = value, MeasurementType = MeasurementType.TankInchesFromBottom };
        }

        public static TankDiagramUnit TankInchesFromBottomNoPerspective(this int value)
        {
            return new TankDiagramUnit() { Value = value, MeasurementType = MeasurementType.TankInchesFromBottomNoPerspective };
        }

        public static TankDiagramUnit TankInchesFromBottomNoPerspective(this float value)
        {
            return new TankDiagramUnit() { Value = value, MeasurementType = MeasurementType.TankInchesFromBottomNoPerspective };
        }

        public static TankDiagramUnit TankInchesFromTop(this int value)
        {
            return new TankDiagramUnit() { Value = value, MeasurementType = MeasurementType.TankInchesFromTop };
        }

        public static TankDiagramUnit TankInchesFromTop(this float value)
        {
            return new TankDiagramUnit() { Value = value, MeasurementType = MeasurementType.TankInchesFromTop };
        }

        public static TankDiagramUnit TankInchesFromTopNoPerspective(this int value)
        {
            return new TankDiagramUnit() { Value = value, MeasurementType = MeasurementType.TankInchesFromTopNoPerspective };
        }

        public static TankDiagramUnit TankInchesFromTopNoPerspective(this float value)
        {
            return new TankDiagramUnit() { Value = value, MeasurementType = MeasurementType.TankInchesFromTopNoPerspective };
        }

        /// <summary>
        /// Only a float overload exists, and extension receivers take no numeric conversion, so an
        /// int needs an f suffix or a cast.
        /// </summary>
        public static TankDiagramUnit PixelsFromLast(this float value)
        {
            return new TankDiagramUnit() { Value = value, MeasurementType = MeasurementType.LastPointRelativePixels };
        }


    }

    /// <summary>
    /// Groups the diagram points that describe a valve with a flag for whether it has a circle.
    /// </summary>
    public class ValveIndicator
    {
        public TankDiagramPoint[] Points;

        public bool HasCircle;

    }
}
