/*
 * Renders ExtItemEditor as a multi-line EditText. It uses the element's Placeholder as the hint, a
 * rounded background with an invisible 2 px stroke, 20/10 px padding and a minimum of two lines.
 * The FontFamily font is loaded from assets during OnElementChanged. There is no focus styling or
 * property-change handling, so later Placeholder or FontFamily changes are not carried to the
 * native view.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using TheInventoryManager.Droid.CustomRenderer;
using TheInventoryManager.Extention;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AEditText = Android.Widget.EditText;
[assembly: ExportRenderer(typeof(ExtItemEditor), typeof(ExtItemEditorRenderer))]
namespace TheInventoryManager.Droid.CustomRenderer
{
    public class ExtItemEditorRenderer : EditorRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null)
            {
                ExtItemEditor element = e.NewElement as ExtItemEditor;

                Control.Hint = element.Placeholder;
            }

            // This runs on every element change, including when NewElement is null, so the
            // null-conditional on FontFamily below is needed.
            if (Control != null)
            {
                var editText = Control;
                GradientDrawable gradientDrawable = new GradientDrawable();
                gradientDrawable.SetCornerRadius(10);
                gradientDrawable.SetStroke(2, Android.Graphics.Color.Transparent);
                editText.Background = gradientDrawable;
                editText.SetPadding(20, 10, 20, 10);
                editText.SetMinLines(2);
                // This assigns the same GradientDrawable again through the older setter, so the
                // result equals the Background assignment above.
                editText.SetBackgroundDrawable(gradientDrawable);

                if (!string.IsNullOrEmpty(e.NewElement?.FontFamily))
                {
                    Typeface Tf = Typeface.CreateFromAsset(Forms.Context.ApplicationContext.Assets, e.NewElement.FontFamily + ".otf");
                    Control.Typeface = Tf;
                }
            }
        }
    }
}
