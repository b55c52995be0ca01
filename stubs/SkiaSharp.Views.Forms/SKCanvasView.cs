// Stand-in for the SkiaSharp.Views.Forms package: InvalidateSurface raises PaintSurface with a real raster SKSurface of the view's size.
using System;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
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

    public class SKCanvasView : View
    {
        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        // Laid-out size, else the requested size, else 1000 (the view is often invisible and never laid out).
        static int Side(double laidOut, double requested) => (int)(laidOut > 0 ? laidOut : requested > 0 ? requested : 1000);

        public SKSize CanvasSize => new SKSize(Side(Width, WidthRequest), Side(Height, HeightRequest));

        public void InvalidateSurface()
        {
            var info = new SKImageInfo(Side(Width, WidthRequest), Side(Height, HeightRequest), SKImageInfo.PlatformColorType, SKAlphaType.Premul);
            using (var surface = SKSurface.Create(info))
                OnPaintSurface(new SKPaintSurfaceEventArgs(surface, info));
        }

        protected virtual void OnPaintSurface(SKPaintSurfaceEventArgs e) => PaintSurface?.Invoke(this, e);
    }
}
