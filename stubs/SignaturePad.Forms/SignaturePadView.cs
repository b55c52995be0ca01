// Stand-in for the Xamarin.Controls.SignaturePad.Forms package: a pad holding strokes (set by the host) that GetImageStreamAsync draws to a PNG/JPEG with SkiaSharp.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SkiaSharp;
using Xamarin.Forms;

namespace SignaturePad.Forms
{
    public enum SignatureImageFormat { Png, Jpeg }

    public class SignaturePadView : Grid
    {
        public static readonly BindableProperty StrokeColorProperty = BindableProperty.Create(nameof(StrokeColor), typeof(Color), typeof(SignaturePadView), Color.Black);
        public static readonly BindableProperty StrokeWidthProperty = BindableProperty.Create(nameof(StrokeWidth), typeof(float), typeof(SignaturePadView), 2f);
        public static readonly BindableProperty SignatureLineColorProperty = BindableProperty.Create(nameof(SignatureLineColor), typeof(Color), typeof(SignaturePadView), Color.Gray);
        public static readonly BindableProperty SignatureLineWidthProperty = BindableProperty.Create(nameof(SignatureLineWidth), typeof(double), typeof(SignaturePadView), 1d);
        public static readonly BindableProperty CaptionTextProperty = BindableProperty.Create(nameof(CaptionText), typeof(string), typeof(SignaturePadView), "Sign here");
        public static readonly BindableProperty ClearTextProperty = BindableProperty.Create(nameof(ClearText), typeof(string), typeof(SignaturePadView), "Clear");
        public static readonly BindableProperty ClearTextColorProperty = BindableProperty.Create(nameof(ClearTextColor), typeof(Color), typeof(SignaturePadView), Color.Gray);
        public static readonly BindableProperty PromptTextColorProperty = BindableProperty.Create(nameof(PromptTextColor), typeof(Color), typeof(SignaturePadView), Color.Gray);

        /// <summary>
        /// The caption, clear-text, prompt and signature-line properties only hold their values in
        /// this stub: the pad has no child views and draws none of them, whereas the package's pad
        /// shows a caption label, a clear link, a prompt and a line under the strokes. Only
        /// StrokeColor and StrokeWidth reach the image.
        /// </summary>
        public Color StrokeColor { get => (Color)GetValue(StrokeColorProperty); set => SetValue(StrokeColorProperty, value); }
        public float StrokeWidth { get => (float)GetValue(StrokeWidthProperty); set => SetValue(StrokeWidthProperty, value); }
        public Color SignatureLineColor { get => (Color)GetValue(SignatureLineColorProperty); set => SetValue(SignatureLineColorProperty, value); }
        public double SignatureLineWidth { get => (double)GetValue(SignatureLineWidthProperty); set => SetValue(SignatureLineWidthProperty, value); }
        public string CaptionText { get => (string)GetValue(CaptionTextProperty); set => SetValue(CaptionTextProperty, value); }
        public string ClearText { get => (string)GetValue(ClearTextProperty); set => SetValue(ClearTextProperty, value); }
        public Color ClearTextColor { get => (Color)GetValue(ClearTextColorProperty); set => SetValue(ClearTextColorProperty, value); }
        public Color PromptTextColor { get => (Color)GetValue(PromptTextColorProperty); set => SetValue(PromptTextColorProperty, value); }

        // What the user drew: one list of points per stroke.
        public IEnumerable<IEnumerable<Point>> Strokes { get; set; } = new List<IEnumerable<Point>>();
        public IEnumerable<Point> Points { get => Strokes.SelectMany(s => s); set => Strokes = new[] { value.ToList() }; }
        public bool IsBlank => !Points.Any();
        public void Clear() => Strokes = new List<IEnumerable<Point>>();

        // null when nothing is drawn. Cropped: the strokes' bounds; else the pad's size (requested size before layout).
        public Task<Stream> GetImageStreamAsync(SignatureImageFormat format, bool shouldCrop = true, bool keepAspectRatio = true)
        {
            if (IsBlank)
                return Task.FromResult<Stream>(null);
            var pad = StrokeWidth / 2;
            var bounds = shouldCrop
                ? new SKRect((float)Points.Min(p => p.X) - pad, (float)Points.Min(p => p.Y) - pad, (float)Points.Max(p => p.X) + pad, (float)Points.Max(p => p.Y) + pad)
                : new SKRect(0, 0, (float)(Width > 0 ? Width : WidthRequest > 0 ? WidthRequest : Points.Max(p => p.X) + pad), (float)(Height > 0 ? Height : HeightRequest > 0 ? HeightRequest : Points.Max(p => p.Y) + pad));
            using (var surface = SKSurface.Create(new SKImageInfo((int)System.Math.Ceiling(bounds.Width), (int)System.Math.Ceiling(bounds.Height))))
            using (var paint = new SKPaint { Color = ToSK(StrokeColor), StrokeWidth = StrokeWidth, Style = SKPaintStyle.Stroke, IsAntialias = true, StrokeCap = SKStrokeCap.Round, StrokeJoin = SKStrokeJoin.Round })
            {
                var canvas = surface.Canvas;
                canvas.Clear(format == SignatureImageFormat.Jpeg ? SKColors.White : SKColors.Transparent);
                canvas.Translate(-bounds.Left, -bounds.Top);
                foreach (var stroke in Strokes.Select(s => s.ToList()).Where(s => s.Count > 0))
                {
                    using (var path = new SKPath())
                    {
                        path.MoveTo((float)stroke[0].X, (float)stroke[0].Y);
                        foreach (var p in stroke.Skip(1))
                            path.LineTo((float)p.X, (float)p.Y);
                        if (stroke.Count == 1)
                            path.LineTo((float)stroke[0].X, (float)stroke[0].Y);
                        canvas.DrawPath(path, paint);
                    }
                }
                using (var image = surface.Snapshot())
                using (var data = image.Encode(format == SignatureImageFormat.Jpeg ? SKEncodedImageFormat.Jpeg : SKEncodedImageFormat.Png, 100))
                    return Task.FromResult<Stream>(new MemoryStream(data.ToArray()));
            }
        }

        static SKColor ToSK(Color c) => new SKColor((byte)(c.R * 255), (byte)(c.G * 255), (byte)(c.B * 255), (byte)(c.A * 255));
    }
}
