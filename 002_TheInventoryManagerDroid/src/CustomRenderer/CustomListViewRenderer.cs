/*
 * Gives the pull-to-refresh spinner of every Xamarin.Forms ListView one fixed color. It is set
 * only when the native list's parent is a SwipeRefreshLayout. Failures are logged to file and also
 * shown to the user through Common.DisplayErrorMessage.
 */
using System;
using AndroidX.SwipeRefreshLayout.Widget;
using TheInventoryManager.Droid.CustomRenderer;
using TheInventoryManager.Utility;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.ListView), typeof(CustomListViewRenderer))]
namespace TheInventoryManager.Droid.CustomRenderer
{
    public class CustomListViewRenderer : ListViewRenderer
    {
        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.ListView> e)
        {
            // The base call runs before the lookup below because it creates Control and attaches
            // it to its parent view.
            base.OnElementChanged(e);
            try
            {
                // The `as` cast yields null for any other parent type, so a list without a refresh
                // wrapper is left unchanged.
                var parent = Control.Parent as SwipeRefreshLayout;
                if (parent != null)
                {
                    parent.SetColorSchemeColors(Android.Graphics.Color.ParseColor("#004a97"));
                }
            }
            catch(Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
    }
}
