/*
 * Draws a label with a thin white rounded outline, 20 px side padding and centered text. The
 * FontFamily font is loaded from assets on every element change. The border, padding and gravity
 * are applied only on the first attach. Exceptions are logged to file.
 */
using System;
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Java.Lang;
using Java.Util;
using TheInventoryManager.Droid.CustomRenderer;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
namespace TheInventoryManager.Droid.CustomRenderer
{
    public class LabelExtBorderRenderer : LabelRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            try
            {
                base.OnElementChanged(e);


                // The font step comes before the OldElement check, so a label handed a new element
                // still gets that element's font.
                if (!string.IsNullOrEmpty(e.NewElement?.FontFamily))
                {
                    Typeface Tf = Typeface.CreateFromAsset(Forms.Context.ApplicationContext.Assets, e.NewElement.FontFamily + ".otf");
                    Control.Typeface = Tf;
                }

                if (e.OldElement != null)
                {
                    return;
                }

                var LabelView = Control;

                var gradientDrawable = new GradientDrawable();
                // The radius is clamped to half the shorter side, so short labels get fully
                // rounded ends.
                gradientDrawable.SetCornerRadius(85);
                // A 1 px white stroke with no fill color outlines the label without covering its
                // content.
                gradientDrawable.SetStroke(1, Android.Graphics.Color.White);
                LabelView.SetPadding(20, 0, 20, 0);
                LabelView.Background = gradientDrawable;
                Control.Gravity = GravityFlags.Center;

            }
            catch (System.Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                string msg = ex.Message;
            }
        }
    }
}
