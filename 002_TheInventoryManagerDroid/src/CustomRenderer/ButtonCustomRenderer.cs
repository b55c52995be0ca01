/*
 * Replaces the default Android rendering of every Xamarin.Forms Button. It turns off the native
 * all-caps text transform and, when the element names a font family, loads that font from the
 * app's assets. Any exception during setup is written to the log file through FileManager.SaveLog
 * instead of being rethrown.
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

[assembly: ExportRenderer(typeof(Button), typeof(ButtonCustomRenderer))]
namespace TheInventoryManager.Droid.CustomRenderer
{
    public class ButtonCustomRenderer : ButtonRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            try
            {
                base.OnElementChanged(e);

                // A non-null OldElement means the renderer is being handed another element.
                // Styling therefore runs only on the first attach, and a later element's
                // FontFamily is not applied here.
                if (e.OldElement != null)
                {
                    return;
                }

                var BT = Control;
                BT.SetAllCaps(false);

                if (!string.IsNullOrEmpty(e.NewElement?.FontFamily))
                {
                    // The asset name is FontFamily plus ".otf", so a FontFamily of "MyFont" loads
                    // assets/MyFont.otf. A missing asset makes CreateFromAsset throw, and the
                    // catch below logs the error.
                    Typeface ff = Typeface.CreateFromAsset(Forms.Context.ApplicationContext.Assets, e.NewElement.FontFamily + ".otf");
                    Control.Typeface = ff;
                }

            }
            catch (System.Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
            }
        }
    }
}
