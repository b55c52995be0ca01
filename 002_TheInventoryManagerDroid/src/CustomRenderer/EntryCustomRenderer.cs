/*
 * Styles every Xamarin.Forms Entry on Android. On first attach the native EditText gets a drawable
 * background, padding on the right only, and a focus handler that forces the soft keyboard open
 * whenever the field gains focus. On each bindable-property change, the renderer reloads the font
 * named by FontFamily from the assets. Errors during setup and focus handling are logged to file
 * rather than propagated.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views.InputMethods;
using System.ComponentModel;
using Android.App;
using Android.Views;
using Android.Widget;
using TheInventoryManager.Droid.CustomRenderer;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Entry), typeof(EntryCustomRenderer))]
namespace TheInventoryManager.Droid.CustomRenderer
{
    public class EntryCustomRenderer : EntryRenderer
    {

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            try
            {
                base.OnElementChanged(e);

                // Returning when a previous element existed also means the focus handler below is
                // subscribed only once per native control.
                if (e.OldElement != null)
                {
                    return;
                }

                Android.Widget.EditText View = this.Control;

                View.FocusChange += NativeEditTextField_FocusChange;

                Drawable drawable = Context.Resources.GetDrawable(Resource.Drawable.edittextlogin);
                View.SetBackgroundDrawable(drawable);
                    // Padding is given as left, top, right and bottom in pixels, leaving only 10
                    // px on the right.
                    this.Control.SetPadding(0,0,10,0);
            }
            catch (Exception ex)
            {
                TheInventoryManager.Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
            }
        }

        private void NativeEditTextField_FocusChange(object sender, Android.Views.View.FocusChangeEventArgs e)
        {
            try
            {
                EditText SenderView = sender as EditText;

                // Only gaining focus triggers work here; losing focus does nothing.
                if (e.HasFocus == true)
                {

                    var v = Forms.Context;
                    // The keyboard is shown only when the input method service resolves to an
                    // InputMethodManager and Forms.Context is an Activity; otherwise the call is
                    // skipped.
                    if (v.GetSystemService(global::Android.Content.Context.InputMethodService) is InputMethodManager imm)
                    {

                        if (v is Activity ac)
                        {
                            var view = ac.CurrentFocus;
                            var token = view?.WindowToken;
                            // The Forced flag asks the input method to stay open until the user
                            // closes it.
                            imm.ShowSoftInput(SenderView, ShowFlags.Forced);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                var msg = ex.Message;
                TheInventoryManager.Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
            }
        }

        /// <summary>
        /// This runs on every property change, not only FontFamily, so the typeface is rebuilt from
        /// assets each time any property changes. An empty FontFamily leaves the current typeface.
        /// Unlike OnElementChanged, this method has no catch, so a missing font asset propagates to
        /// the caller.
        /// </summary>
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            Entry myEntry = (Entry)sender;
            if (!string.IsNullOrEmpty(myEntry.FontFamily))
            {
                Typeface Tf = Typeface.CreateFromAsset(Forms.Context.ApplicationContext.Assets, myEntry.FontFamily + ".otf");
                Control.Typeface = Tf;
            }
        }
    }
}
