// Stand-in for Xamarin.Controls.SignaturePadView (Android view): keeps the signature's points (a
// stroke ends where PointF.Empty stands between points) and draws them into a real bitmap.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Color = Android.Graphics.Color;

namespace Xamarin.Controls
{
    public class SignaturePadView : Android.Views.ViewGroup
    {
        private readonly List<PointF> points = new List<PointF>();

        public SignaturePadView(Context context) : base(context)
        {
            SignaturePrompt = new TextView(context) { Text = "X" };
            Caption = new TextView(context) { Text = "Sign here" };
        }

        public Color BackgroundColor { get; set; } = Color.White;

        public Color StrokeColor { get; set; } = Color.Black;

        public Color SignatureLineColor { get; set; } = Color.Gray;

        public float StrokeWidth { get; set; } = 2;

        public TextView SignaturePrompt { get; }

        public TextView Caption { get; }

        public IEnumerable<PointF> Points => points.ToArray();

        public void LoadPoints(PointF[] loadedPoints)
        {
            points.Clear();
            if (loadedPoints != null)
            {
                points.AddRange(loadedPoints);
            }
        }

        public void Clear()
        {
            points.Clear();
        }

        /// <summary>The strokes on a transparent bitmap: cropped to the strokes (plus the stroke
        /// width) when asked, else the size of the points' extent from the origin.</summary>
        public Bitmap GetImage(Color strokeColor, bool shouldCrop, bool keepAspectRatio)
        {
            var drawn = points.Where(p => p != PointF.Empty).ToList();
            var margin = StrokeWidth;
            float left = 0, top = 0;
            // Uncropped, the bitmap runs from the origin to the farthest point plus the stroke
            // width, rather than taking the view's own size as the library does; no points gives a
            // 1 × 1 bitmap.
            float right = drawn.Count == 0 ? 1 : drawn.Max(p => p.X) + margin;
            float bottom = drawn.Count == 0 ? 1 : drawn.Max(p => p.Y) + margin;
            if (shouldCrop && drawn.Count > 0)
            {
                left = drawn.Min(p => p.X) - margin;
                top = drawn.Min(p => p.Y) - margin;
            }
            var bitmap = Bitmap.CreateBitmap((int)System.Math.Ceiling(right - left), (int)System.Math.Ceiling(bottom - top), Bitmap.Config.Argb8888);
            using (var canvas = new Canvas(bitmap))
            using (var paint = new Paint { Color = strokeColor, StrokeWidth = StrokeWidth })
            {
                canvas.DrawColor(Color.Transparent);
                for (var i = 1; i < points.Count; i++)
                {
                    PointF from = points[i - 1], to = points[i];
                    if (from != PointF.Empty && to != PointF.Empty)
                    {
                        canvas.DrawLine(from.X - left, from.Y - top, to.X - left, to.Y - top, paint);
                    }
                }
            }
            return bitmap;
        }
    }
}
