// Stand-in for SignaturePad.Forms' SignaturePadView: a view around a canvas that holds the strokes
// drawn (the host draws by setting SignaturePadCanvas.Strokes). GetImageStreamAsync draws them in
// black at StrokeWidth with SkiaSharp and gives the PNG (null while nothing is drawn).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SkiaSharp;
using Xamarin.Forms;

namespace SignaturePad.Forms
{
    public class SignaturePadView : ContentView
    {
        public SignaturePadView()
        {
            SignaturePadCanvas = new SignaturePadCanvasView();
            Content = SignaturePadCanvas;
        }

        public SignaturePadCanvasView SignaturePadCanvas { get; }

        public float StrokeWidth { get; set; } = 2;

        public IEnumerable<IEnumerable<Point>> Strokes
        {
            get => SignaturePadCanvas.Strokes;
            set => SignaturePadCanvas.Strokes = value;
        }

        public void Clear()
        {
            SignaturePadCanvas.Strokes = Enumerable.Empty<IEnumerable<Point>>();
        }

        /// <summary>
        /// The format argument is never read in this stub, so the image is always PNG, whereas the
        /// library's SignaturePadView also encodes JPEG when asked for SignatureImageFormat.Jpeg.
        /// </summary>
        public Task<Stream> GetImageStreamAsync(SignatureImageFormat format, bool shouldCrop = true, bool keepAspectRatio = true)
        {
            var strokes = Strokes.Select(stroke => stroke.ToList()).Where(stroke => stroke.Count > 0).ToList();
            if (strokes.Count == 0)
                return Task.FromResult<Stream>(null);

            var points = strokes.SelectMany(stroke => stroke).ToList();
            float margin = StrokeWidth / 2 + 1;
            var bounds = shouldCrop
                ? new SKRect((float)points.Min(p => p.X), (float)points.Min(p => p.Y), (float)points.Max(p => p.X), (float)points.Max(p => p.Y))
                : new SKRect(0, 0, (float)Math.Max(Width, points.Max(p => p.X)), (float)Math.Max(Height, points.Max(p => p.Y)));
            bounds.Inflate(margin, margin);

            var info = new SKImageInfo((int)Math.Ceiling(bounds.Width), (int)Math.Ceiling(bounds.Height));
            // Strokes are painted in a fixed black here, whereas the library's view paints them in
            // the color set on its StrokeColor property.
            using (var surface = SKSurface.Create(info))
            using (var paint = new SKPaint { Color = SKColors.Black, Style = SKPaintStyle.Stroke, StrokeWidth = StrokeWidth, StrokeCap = SKStrokeCap.Round, StrokeJoin = SKStrokeJoin.Round, IsAntialias = true })
            {
                var canvas = surface.Canvas;
                canvas.Clear(SKColors.Transparent);
                canvas.Translate(-bounds.Left, -bounds.Top);
                foreach (var stroke in strokes)
                {
                    using (var path = new SKPath())
                    {
                        path.MoveTo((float)stroke[0].X, (float)stroke[0].Y);
                        foreach (var point in stroke)
                            path.LineTo((float)point.X, (float)point.Y);
                        canvas.DrawPath(path, paint);
                    }
                }
                using (var image = surface.Snapshot())
                using (var data = image.Encode(SKEncodedImageFormat.Png, 100))
                {
                    return Task.FromResult<Stream>(new MemoryStream(data.ToArray()));
                }
            }
        }
    }

    /// <summary>The drawing surface: the strokes drawn so far, each a list of points.</summary>
    public class SignaturePadCanvasView : View
    {
        private List<Point[]> strokes = new List<Point[]>();

        public IEnumerable<IEnumerable<Point>> Strokes
        {
            get => strokes;
            set => strokes = value.Select(stroke => stroke.ToArray()).ToList();
        }
    }

    public enum SignatureImageFormat
    {
        Png
    }
}
