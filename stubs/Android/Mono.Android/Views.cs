// Stand-in for Android.Views, Android.Views.InputMethods, Android.Widget, Android.Graphics and
// Android.Graphics.Drawables of Mono.Android. Headless no view is laid out or shown; the views keep
// what is set on them, and bitmaps and canvases are real (SkiaSharp), so a view draws into a real
// PNG (a plain view paints its background colour).
using System;
using System.IO;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text;
using SkiaSharp;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        private readonly IBinder windowToken = new Binder();

        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public int Width { get; internal set; }

        public int Height { get; internal set; }

        public bool Enabled { get; set; } = true;

        public bool HasFocus { get; private set; }

        public Drawable Background { get; set; } = new ColorDrawable(Color.Transparent);

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public virtual View RootView => this;

        public IBinder WindowToken => windowToken;

        public void SetBackgroundColor(Color color)
        {
            Background = new ColorDrawable(color);
        }

        public void ClearFocus()
        {
            HasFocus = false;
        }

        /// <summary>
        /// Always null here; Android searches this view and its children for the id.
        /// </summary>
        public View FindViewById(int id)
        {
            return null;
        }

        /// <summary>
        /// Only a ColorDrawable background is painted; other drawables and a TextView's text are
        /// not drawn, unlike Android.
        /// </summary>
        public virtual void Draw(Canvas canvas)
        {
            if (Background is ColorDrawable colorDrawable)
            {
                canvas.DrawColor(colorDrawable.FilteredColor);
            }
        }

        protected virtual void OnAttachedToWindow()
        {
        }
    }

    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context)
        {
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }

            public int Height { get; set; }
        }
    }

    public enum WindowFeatures
    {
        ActionBar = 8
    }

    /// <summary>The activity's window: its decor view fills the phone's screen.</summary>
    public class Window : Java.Lang.Object
    {
        public Window(Context context)
        {
            DecorView = new View(context)
            {
                Width = StandIn.Device.HostDevice.ScreenWidth,
                Height = StandIn.Device.HostDevice.ScreenHeight,
                Background = new ColorDrawable(Color.White)
            };
        }

        public View DecorView { get; }
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags
    {
        None = 0
    }

    /// <summary>The soft keyboard: headless it only keeps whether it is shown.</summary>
    public class InputMethodManager : Java.Lang.Object
    {
        public bool IsKeyboardShown { get; private set; }

        /// <summary>
        /// The token and flags are ignored, and as nothing here sets IsKeyboardShown, this answers
        /// false, where Android answers true when it hid a keyboard.
        /// </summary>
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
        {
            var wasShown = IsKeyboardShown;
            IsKeyboardShown = false;
            return wasShown;
        }
    }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        ClassText = 0x1,
        ClassNumber = 0x2,
        NumberVariationPassword = 0x10,
        TextVariationPassword = 0x80,
        TextVariationVisiblePassword = 0x90,
        NumberFlagSigned = 0x1000,
        NumberFlagDecimal = 0x2000,
        TextFlagCapWords = 0x2000
    }
}

namespace Android.Widget
{
    using Android.Views;

    public class TextView : View
    {
        public TextView(Context context) : base(context)
        {
        }

        public string Text { get; set; }

        public float TextSize { get; set; } = 14;

        public InputTypes InputType { get; set; } = InputTypes.ClassText;

        public Color TextColor { get; private set; } = Color.Black;

        public Color HintTextColor { get; private set; } = Color.Gray;

        public bool AllCaps { get; private set; }

        public bool SelectAllOnFocus { get; private set; }

        public void SetTextColor(Color color)
        {
            TextColor = color;
        }

        public void SetHintTextColor(Color color)
        {
            HintTextColor = color;
        }

        public void SetAllCaps(bool allCaps)
        {
            AllCaps = allCaps;
        }

        public void SetSelectAllOnFocus(bool selectAllOnFocus)
        {
            SelectAllOnFocus = selectAllOnFocus;
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
            SetAllCaps(true);
        }
    }

    public class CompoundButton : Button
    {
        private bool isChecked;

        public CompoundButton(Context context) : base(context)
        {
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked != value)
                {
                    isChecked = value;
                    CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                }
            }
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; }
        }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context)
        {
        }

        public Drawable TrackDrawable { get; set; } = new ColorDrawable(Color.Gray);
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        public Color? ColorFilter { get; private set; }

        /// <summary>
        /// The mode is ignored and only the colour kept; Android applies the given PorterDuff mode.
        /// </summary>
        public void SetColorFilter(Color color, PorterDuff.Mode mode)
        {
            ColorFilter = color;
        }
    }

    public class SearchView : ViewGroup
    {
        public SearchView(Context context) : base(context)
        {
        }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b, int a)
        {
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
            A = (byte)a;
        }

        public byte A { get; }

        public byte R { get; }

        public byte G { get; }

        public byte B { get; }

        public static Color Black => new Color(0, 0, 0, 255);

        public static Color White => new Color(255, 255, 255, 255);

        public static Color Gray => new Color(136, 136, 136, 255);

        public static Color Transparent => new Color(0, 0, 0, 0);

        internal SKColor ToSKColor() => new SKColor(R, G, B, A);
    }

    public class PorterDuff : Java.Lang.Object
    {
        public enum Mode
        {
            SrcIn = 5
        }
    }

    public sealed class Bitmap : Java.Lang.Object
    {
        private Bitmap(SKBitmap bitmap)
        {
            Pixels = bitmap;
        }

        internal SKBitmap Pixels { get; }

        public int Width => Pixels.Width;

        public int Height => Pixels.Height;

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            // The config is ignored: every bitmap is RGBA 8888 with premultiplied alpha.
            return new Bitmap(new SKBitmap(new SKImageInfo(width, height, SKColorType.Rgba8888, SKAlphaType.Premul)));
        }

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            var skFormat = format == CompressFormat.Png ? SKEncodedImageFormat.Png : SKEncodedImageFormat.Jpeg;
            using (var image = SKImage.FromBitmap(Pixels))
            using (var data = image.Encode(skFormat, quality))
            {
                data.SaveTo(stream);
            }
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Pixels.Dispose();
            }
        }

        public enum Config
        {
            Argb8888 = 5
        }

        public enum CompressFormat
        {
            Jpeg = 0,
            Png = 1
        }
    }

    public class Paint : Java.Lang.Object
    {
        public Color Color { get; set; } = Color.Black;

        public float StrokeWidth { get; set; } = 1;
    }

    public class Canvas : Java.Lang.Object
    {
        private readonly SKCanvas canvas;

        public Canvas(Bitmap bitmap)
        {
            canvas = new SKCanvas(bitmap.Pixels);
        }

        public void DrawColor(Color color)
        {
            // Clear replaces every pixel, so a translucent colour is not blended; Android's
            // drawColor draws with SrcOver onto what is there.
            canvas.Clear(color.ToSKColor());
        }

        public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint)
        {
            // Antialiasing and a round cap are always on, while an Android Paint by default has
            // antialiasing off and a butt cap.
            using (var skPaint = new SKPaint { Color = paint.Color.ToSKColor(), StrokeWidth = paint.StrokeWidth, IsAntialias = true, StrokeCap = SKStrokeCap.Round })
            {
                canvas.DrawLine(startX, startY, stopX, stopY, skPaint);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                canvas.Dispose();
            }
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public Color? ColorFilter { get; private set; }

        /// <summary>
        /// The mode is ignored; ColorDrawable.FilteredColor always treats the filter as SrcIn.
        /// </summary>
        public void SetColorFilter(Color color, PorterDuff.Mode mode)
        {
            ColorFilter = color;
        }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color)
        {
            Color = color;
        }

        public Color Color { get; }

        /// <summary>The colour drawn: SrcIn keeps the drawable's alpha with the filter's colour.</summary>
        internal Color FilteredColor => ColorFilter is Color filter ? new Color(filter.R, filter.G, filter.B, Color.A) : Color;
    }
}
