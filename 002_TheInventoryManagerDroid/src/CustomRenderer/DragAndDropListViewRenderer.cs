/*
 * Each native list view of an ExtDraggableListView gets a new view id, and the list's ItemsSource
 * is stored under that id in a static map. The entry is written again whenever ItemsSource is
 * replaced, so the map follows the current collection.
 */
using System.Collections;
using System.Collections.Generic;
using TheInventoryManager.Droid.CustomRenderer;
using TheInventoryManager.Extention;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ExtDraggableListView), typeof(DragAndDropListViewRenderer))]
namespace TheInventoryManager.Droid.CustomRenderer
{
    /// <summary>
    /// Renderer for ExtDraggableListView: keeps each list's items under its native view id, where
    /// ItemDragListener moves a dropped item from one list to another.
    /// </summary>
    public class DragAndDropListViewRenderer : ListViewRenderer
    {
        /// <summary>
        /// Shared by every renderer instance; keys are view ids written as decimal strings, and no
        /// entry is ever removed.
        /// </summary>
        public static Dictionary<string, IList> ListMap = new Dictionary<string, IList>();

        public DragAndDropListViewRenderer(Android.Content.Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && Control != null)
            {
                // A new id is generated each time a new element is attached, so lists shown at the
                // same time never share a key.
                Control.Id = GenerateViewId();
                // The "as" cast stores null when ItemsSource is not an IList, such as a plain
                // IEnumerable.
                ListMap[Control.Id.ToString()] = e.NewElement.ItemsSource as IList;
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // Control is checked because no view id exists before the native view is created.
            if (e.PropertyName == ListView.ItemsSourceProperty.PropertyName && Control != null)
                ListMap[Control.Id.ToString()] = Element.ItemsSource as IList;
        }
    }
}
