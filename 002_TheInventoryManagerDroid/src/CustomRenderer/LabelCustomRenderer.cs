/*
 * Renders every Xamarin.Forms Label with a font loaded from assets when FontFamily is set. It then
 * rewrites any FormattedText spans so their fonts are drawn through CustomTypefaceSpan. Reflection
 * finds the non-public FontSpan type nested in FormattedStringExtensions, reads each span's Font,
 * and replaces the span at the same range with the same flags. Both steps run only on first
 * attach, and errors are logged.
 */
using System;
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Text.Style;
using Android.Views.InputMethods;
using Android.Widget;
using Java.Lang;
using Java.Util;
using TheInventoryManager.Droid.CustomRenderer;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Label), typeof(LabelCustomRenderer))]
namespace TheInventoryManager.Droid.CustomRenderer
{
    public class LabelCustomRenderer: LabelRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            try
            {
                base.OnElementChanged(e);

                if (e.OldElement != null)
                {
                    return;
                }

                if (!string.IsNullOrEmpty(e.NewElement?.FontFamily))
                {
                    Typeface Tf = Typeface.CreateFromAsset(Forms.Context.ApplicationContext.Assets, e.NewElement.FontFamily + ".otf");
                    Control.Typeface = Tf;

                    // Spans are rewritten only when the label itself has a FontFamily; a formatted
                    // label without one keeps its stock spans.
                    UpdateFormattedText();
                }

            }
            catch (System.Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
            }
        }

        private void UpdateFormattedText()
        {
            try
            {
                // With no FormattedText, the native text has no FontSpans to replace.
                if (Element?.FormattedText == null)
                    return;

                var formattedStringExtensionType = typeof(Xamarin.Forms.Platform.Android.FormattedStringExtensions);
                // This depends on a non-public nested type of the Android platform assembly, and
                // GetNestedType returns null when no such type exists.
                var fontSpanType = formattedStringExtensionType.GetNestedType("FontSpan", System.Reflection.BindingFlags.NonPublic);

                // The copy lets spans be removed and added before the result is assigned back to
                // Control.
                var spannableString = new SpannableString(Control.TextFormatted);

                // The scan covers the whole text, from index 0 to its length, and returns only
                // FontSpan instances.
                var fontSpans = spannableString.GetSpans(0, spannableString.ToString().Length, Class.FromType(fontSpanType));

                foreach (var span in fontSpans)
                {
                    var startIndex = spannableString.GetSpanStart(span);
                    var endIndex = spannableString.GetSpanEnd(span);
                    // Keeping start, end and flags makes the replacement cover exactly the same
                    // characters. For example, a span over characters 4 to 9 is re-added over 4 to
                    // 9.
                    var flags = spannableString.GetSpanFlags(span);
                    var font = (Font)fontSpanType.GetProperty("Font").GetValue(span, null);
                    // The old span is removed first, so only the CustomTypefaceSpan styles that
                    // range.
                    spannableString.RemoveSpan(span);

                    var tfs = new CustomTypefaceSpan(Control, Element, font);
                    spannableString.SetSpan(tfs, startIndex, endIndex, flags);
                }

                // The changes were made on the copy, so they reach the view only through this
                // assignment.
                Control.TextFormatted = spannableString;
            }
            catch(System.Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string msg = ex.Message;
            }
        }
    }
}
