/*
 * Styles ExtEntry1 fields on Android. It uses the same rounded background, 20/10 px padding, fixed
 * 50 px height, centered text and asset font as the ExtEntry renderer, and adds focus styling. On
 * focus, the field gets a distinct background color, a black hint and a forced soft keyboard; on
 * losing focus it returns to a neutral background and light-gray hint. FontFamily is reapplied on
 * every property change. Errors in setup and focus handling are logged to file.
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


[assembly: ExportRenderer(typeof(ExtEntry1), typeof(ExtEntryCustomRenderer1))]
namespace TheInventoryManager.Droid.CustomRenderer

{
    public class ExtEntryCustomRenderer1 : EntryRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            try
            {
                base.OnElementChanged(e);

                // Returning when a previous element existed keeps the focus handler at one
                // subscription per native control.
                if (e.OldElement != null)
                {
                    return;
                }

                Android.Widget.EditText View = this.Control;
                // The handler is attached before the background is set, but it only runs later,
                // when focus actually changes.
                View.FocusChange += NativeEditTextField_FocusChange;
                Drawable drawable = Context.Resources.GetDrawable(Resource.Drawable.edittextlogin);
                View.SetBackgroundDrawable(drawable);
                this.Control.SetPadding(20, 0, 10, 0);
                // SetHeight fixes the view at exactly 50 px; the padding above is left 20 px and
                // right 10 px.
                this.Control.SetHeight(50);

                GradientDrawable gradientDrawable = new GradientDrawable();
                gradientDrawable.SetCornerRadius(10);
                gradientDrawable.SetStroke(2, Android.Graphics.Color.Transparent);
                gradientDrawable.SetStroke(2, Android.Graphics.Color.Transparent);
                // This replaces the edittextlogin drawable set above, so the rounded
                // GradientDrawable is what is drawn.
                View.Background = gradientDrawable;

                Control.Gravity = GravityFlags.CenterVertical;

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
                // A neutral color is applied first and then overwritten in whichever branch
                // follows. Like any SetBackgroundColor call, it replaces the rounded drawable with
                // a flat color.
                SenderView.SetBackgroundColor(Android.Graphics.Color.Argb(255, 245, 245, 245));
                if (e.HasFocus == true)
                {
                    // Focused: an opaque tint background and a black hint, then the keyboard is
                    // forced open if an Activity context is available.
                    SenderView.SetBackgroundColor(Android.Graphics.Color.Argb(255, 207, 227, 241));
                    SenderView.SetHintTextColor(Android.Graphics.Color.Black);
                   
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
                } else
                {
                    // Unfocused: the neutral grey background and a light-gray hint.
                    SenderView.SetBackgroundColor(Android.Graphics.Color.Argb(255, 245, 245, 245));
                    SenderView.SetHintTextColor(Android.Graphics.Color.LightGray);
                }
            }
            catch (Exception ex)
            {
                var msg = ex.Message;
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
            }
        }
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // The sender is cast to ExtEntry1, so another sender type throws, with no catch in
            // this method. Any property change reloads the font.
            string myEntry = ((ExtEntry1)sender).FontFamily;
            if (!string.IsNullOrEmpty(myEntry))
            {
                Control.Typeface = Typeface.CreateFromAsset(Context.Assets, myEntry + ".otf");
            }
        }
    }
}
