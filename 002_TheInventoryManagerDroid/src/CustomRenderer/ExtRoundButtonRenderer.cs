/*
 * Renders ExtRoundButton as a native button with normal-case text, a pill-shaped outline and, when
 * FontFamily is set, a font from assets. Styling happens once, on first attach, and exceptions are
 * logged to file.
 */
using System;
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Text.Style;
using Android.Views.InputMethods;
using Java.Lang;
using Java.Util;
using TheInventoryManager.Droid.CustomRenderer;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(TheInventoryManager.Extention.ExtRoundButton), typeof(ExtRoundButtonRenderer))]
namespace TheInventoryManager.Droid.CustomRenderer
{
    public class ExtRoundButtonRenderer : ButtonRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            try
            {
                base.OnElementChanged(e);
                
                if (e.OldElement != null)
                {
                    return;
                }

                var BT = Control;
                // Turning off all-caps keeps the button text in the case it was given.
                BT.SetAllCaps(false);

                var gradientDrawable = new GradientDrawable();
                // GradientDrawable limits the radius to half the shorter side. A button up to 170
                // px tall therefore gets fully round ends, while a taller one keeps 85 px corners
                // with straight sides.
                gradientDrawable.SetCornerRadius(85);
                // The outline is a 2 px stroke in a fixed hex color. No fill color is set on this
                // drawable, so only the stroke is painted.
                gradientDrawable.SetStroke(2, Android.Graphics.Color.ParseColor("#004a97"));

                Control.Background = gradientDrawable;

                if (!string.IsNullOrEmpty(e.NewElement?.FontFamily))
                {
                    Typeface Tf = Typeface.CreateFromAsset(Forms.Context.ApplicationContext.Assets, e.NewElement.FontFamily + ".otf");
                    Control.Typeface = Tf;
                }

            }
            catch (System.Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
            }
        }
    }
}
