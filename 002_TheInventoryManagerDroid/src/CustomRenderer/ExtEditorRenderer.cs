/*
 * Renders ExtEditor as a multi-line Android EditText with a rounded, padded background and a hint
 * taken from the element's Placeholder. A focus handler swaps background and hint colors and
 * forces the soft keyboard up on focus. The hint is kept in sync through OnElementPropertyChanged
 * when the placeholder property changes. The FontFamily font is loaded from assets only during
 * OnElementChanged. There is no first-attach check, so setup runs on every element change.
 */
using System;
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using TheInventoryManager.Droid.CustomRenderer;
using TheInventoryManager.Extention;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AEditText = Android.Widget.EditText;
[assembly: ExportRenderer(typeof(ExtEditor), typeof(ExtEditorRenderer))]
namespace TheInventoryManager.Droid.CustomRenderer
{
    public class ExtEditorRenderer : EditorRenderer
    {
        string Placeholder
        {
            get;
            set;
        }
        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null)
            {
                // The renderer is registered for ExtEditor, so the cast is expected to succeed for
                // elements it receives.
                ExtEditor element = e.NewElement as ExtEditor;

                Control.Hint = element.Placeholder;
                element.Focused += (se, eve) => {
                       (se as ExtEditor).Focus();
                };
            }

            // This block runs whenever a native control exists, including when NewElement is null;
            // the null-conditional below covers that case for the font.
            if (Control != null)
            {
                var editText = Control;
                // Because nothing here checks OldElement, each element change adds another
                // subscription of this handler to the same EditText.
                editText.FocusChange += NativeEditTextField_FocusChange;
                // The edittextlogin drawable is replaced a few lines below by the
                // GradientDrawable, so the rounded shape is what ends up visible.
                Drawable drawable = Context.Resources.GetDrawable(Resource.Drawable.edittextlogin);
                editText.SetBackgroundDrawable(drawable);
                GradientDrawable gradientDrawable = new GradientDrawable();
                // The corner radius and stroke width are in pixels, and the transparent 2 px
                // stroke keeps the outline invisible.
                gradientDrawable.SetCornerRadius(10);
                gradientDrawable.SetStroke(2, Android.Graphics.Color.Transparent);
                editText.Background = gradientDrawable;
                // Padding is 20 px on the left and right and 10 px on the top and bottom.
                editText.SetPadding(20, 10, 20, 10);
                // The editor is kept at least two lines tall even when it is empty.
                editText.SetMinLines(2);

                if (!string.IsNullOrEmpty(e.NewElement?.FontFamily))
                {
                    Typeface Tf = Typeface.CreateFromAsset(Forms.Context.ApplicationContext.Assets, e.NewElement.FontFamily + ".otf");
                    Control.Typeface = Tf;
                }
            }
        }

        private void NativeEditTextField_FocusChange(object sender, Android.Views.View.FocusChangeEventArgs e)
        {
            try
            {
                AEditText SenderView = sender as AEditText;

                if (e.HasFocus == true)
                {
                    // SetBackgroundColor swaps the view's rounded GradientDrawable for a flat
                    // color drawable, so after the first focus change the field is drawn without
                    // rounded corners.
                    SenderView.SetBackgroundColor(Android.Graphics.Color.Argb(255, 207, 227, 241));
                    SenderView.SetHintTextColor(Android.Graphics.Color.Black);
                    
                    var v = Forms.Context;
                    if (v.GetSystemService(global::Android.Content.Context.InputMethodService) is Android.Views.InputMethods.InputMethodManager imm)
                    {

                        if (v is Activity ac)
                        {
                            var view = ac.CurrentFocus;
                            var token = view?.WindowToken;
                            imm.ShowSoftInput(SenderView, Android.Views.InputMethods.ShowFlags.Forced);
                        }
                    }
                } else
                {
                    // Losing focus restores an opaque grey background and a light-gray hint.
                    SenderView.SetBackgroundColor(Android.Graphics.Color.Argb(255, 245, 245, 245));
                    SenderView.SetHintTextColor(Android.Graphics.Color.LightGray);
                }
            }
            catch (Exception ex)
            {
                var msg = ex.Message;
                Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
            }
        }
        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // Only placeholder changes are mirrored here; later FontFamily changes are not
            // reapplied.
            if (e.PropertyName == Editor.PlaceholderProperty.PropertyName)
            {
                ExtEditor element = Element as ExtEditor;
                Control.Hint = element.Placeholder;
            }
        }
    }
}
