/*
 * Sets the label's .otf font asset and the span's own font size on the text paint each time
 * Android measures or draws the spanned text.
 */
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace TheInventoryManager.Droid.CustomRenderer
{
    /// <summary>
    /// Span that LabelCustomRenderer puts in place of Xamarin's font span: the label's font asset
    /// with the span's own size.
    /// </summary>
    public class CustomTypefaceSpan : MetricAffectingSpan
    {
        private readonly Typeface typeFace;
        private readonly TextView textView;
        private readonly Font font;

        public CustomTypefaceSpan(TextView textView, Label label, Font font)
        {
            this.textView = textView;
            this.font = font;
            // The asset name is the label's FontFamily plus ".otf", so a FontFamily of "Lato"
            // loads Lato.otf from the app's assets; a missing asset makes CreateFromAsset throw
            // here, in the constructor.
            typeFace = Typeface.CreateFromAsset(Forms.Context.ApplicationContext.Assets, label.FontFamily + ".otf");
        }

        public override void UpdateDrawState(TextPaint paint)
        {
            ApplyCustomTypeFace(paint);
        }

        /// <summary>
        /// Measuring must use the same face and size as drawing, or line widths and wrapping would
        /// not match the drawn glyphs.
        /// </summary>
        public override void UpdateMeasureState(TextPaint paint)
        {
            ApplyCustomTypeFace(paint);
        }

        private void ApplyCustomTypeFace(Paint paint)
        {
            paint.SetTypeface(typeFace);
            // ToScaledPixel gives the size in sp; ApplyDimension turns sp into pixels with the
            // display's scaled density, so 14 sp at a scaled density of 2 becomes 28 px.
            paint.TextSize = TypedValue.ApplyDimension(ComplexUnitType.Sp, font.ToScaledPixel(), textView.Resources.DisplayMetrics);
        }
    }
}
