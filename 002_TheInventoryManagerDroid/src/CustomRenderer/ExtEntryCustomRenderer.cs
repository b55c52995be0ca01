/*
 * Styles ExtEntry fields on Android. On first attach the EditText gets a rounded background with a
 * transparent stroke, 20 px left and 10 px right padding, a fixed 50 px height and vertically
 * centered text. When FontFamily is set, a font is loaded from assets. On every later property
 * change, the font is reloaded from FontFamily. Setup errors are logged rather than thrown.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views.InputMethods;
using System.ComponentModel;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using TheInventoryManager.Droid.CustomRenderer;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using TheInventoryManager.Extention;


[assembly: ExportRenderer(typeof(ExtEntry), typeof(ExtEntryCustomRenderer))]
namespace TheInventoryManager.Droid.CustomRenderer

{
    public class ExtEntryCustomRenderer : EntryRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            try
            {
                base.OnElementChanged(e);

                // A non-null OldElement means a later element change, and the styling below runs
                // only on the first attach.
                if (e.OldElement != null)
                {
                    return;
                }

                Android.Widget.EditText View = this.Control;
                // This drawable is superseded at the Background assignment below, so the visible
                // background is the GradientDrawable.
                Drawable drawable = Context.Resources.GetDrawable(Resource.Drawable.edittextlogin);
                View.SetBackgroundDrawable(drawable);
                this.Control.SetPadding(20, 0, 10, 0);
                // SetHeight makes the view exactly 50 pixels tall, whatever the text size.
                this.Control.SetHeight(50);

               GradientDrawable gradientDrawable = new GradientDrawable();
               // A 10 px radius with a transparent 2 px stroke gives rounded corners and no
               // visible border.
               gradientDrawable.SetCornerRadius(10);
               gradientDrawable.SetStroke(2, Android.Graphics.Color.Transparent);
                gradientDrawable.SetStroke(2, Android.Graphics.Color.Transparent);
                View.Background = gradientDrawable;

                // CenterVertical keeps the single line of text centered within the fixed height.
                Control.Gravity = GravityFlags.CenterVertical;

                // The null-conditional guards against a missing NewElement, and an empty
                // FontFamily keeps the platform's default typeface.
                if (!string.IsNullOrEmpty(e.NewElement?.FontFamily))
                {
                    Typeface Tf = Typeface.CreateFromAsset(Forms.Context.ApplicationContext.Assets, e.NewElement.FontFamily + ".otf");
                    Control.Typeface = Tf;
                }

            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
            }
        }
        private void NativeEditTextField_FocusChange(object sender, Android.Views.View.FocusChangeEventArgs e)
        {
            try
            {
                EditText SenderView = sender as EditText;

                if (e.HasFocus == true)
                {

                    var v = Forms.Context;
                    if (v.GetSystemService(global::Android.Content.Context.InputMethodService) is InputMethodManager imm)
                    {

                        if (v is Activity ac)
                        {
                            var view = ac.CurrentFocus;
                            var token = view?.WindowToken;
                            imm.ShowSoftInput(SenderView, ShowFlags.Forced);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                var msg = ex.Message;
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
            }
        }
        /// <summary>
        /// This runs on every property change. The sender is cast to ExtEntry, so another sender
        /// type throws, and nothing here catches it.
        /// </summary>
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            string myEntry = ((ExtEntry)sender).FontFamily;
            if (!string.IsNullOrEmpty(myEntry))
            {
                // This reads the renderer's Context.Assets rather than the application context
                // used in OnElementChanged; the same ".otf" naming applies.
                Control.Typeface = Typeface.CreateFromAsset(Context.Assets, myEntry + ".otf");
            }
        }
    }
}
