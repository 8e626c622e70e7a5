// Stand-in for SkiaSharp.Views.Forms' SKCanvasView: InvalidateSurface (and a change of size)
// paints on the main thread: it raises PaintSurface on a real SKSurface as large as the view in
// device pixels (its size times the host screen's density), which CanvasSize gives. The host
// delivers touches through SendTouch, which reaches Touch only while EnableTouchEvents.
using System;
using SkiaSharp;
using StandIn.Device;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKCanvasView : View
    {
        private SKSurface surface;

        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        public event EventHandler<SKTouchEventArgs> Touch;

        public bool EnableTouchEvents { get; set; }

        /// <summary>The size of the surface in pixels; empty until the view has been painted.</summary>
        public SKSize CanvasSize { get; private set; }

        public SKCanvasView()
        {
            SizeChanged += (sender, e) => InvalidateSurface();
        }

        public void InvalidateSurface()
        {
            if (Device.IsInvokeRequired)
                Device.BeginInvokeOnMainThread(Paint);
            else
                Paint();
        }

        /// <summary>A touch on the view; returns whether a handler took it.</summary>
        public bool SendTouch(SKTouchEventArgs e)
        {
            if (!EnableTouchEvents)
                return false;
            Touch?.Invoke(this, e);
            return e.Handled;
        }

        private void Paint()
        {
            int width = (int)(Width * HostDevice.ScreenDensity);
            int height = (int)(Height * HostDevice.ScreenDensity);
            if (width <= 0 || height <= 0)
                return;
            var info = new SKImageInfo(width, height, SKImageInfo.PlatformColorType, SKAlphaType.Premul);
            if (surface == null || CanvasSize.Width != width || CanvasSize.Height != height)
            {
                surface?.Dispose();
                surface = SKSurface.Create(info);
                CanvasSize = new SKSize(width, height);
            }
            PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info));
            surface.Canvas.Flush();
        }
    }

    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }

        public SKImageInfo Info { get; }
    }

    public static class Extensions
    {
        public static SKColor ToSKColor(this Color color)
        {
            return new SKColor((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));
        }
    }
}
