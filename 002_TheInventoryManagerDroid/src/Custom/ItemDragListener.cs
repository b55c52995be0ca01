/*
 * Moves a data item between list views, or within one list, when a dragged row is dropped onto
 * another row. The drag source packs the dragged row view and its item into a TemporalObject,
 * which is passed as the drag's local state. On a drop, OnDrag finds the source and target
 * ListViews and looks up each one's backing IList in DragAndDropListViewRenderer.ListMap by view
 * Id. It then moves the item and asks both adapters to redraw. Any exception is shown to the user
 * and logged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.App;
using TheInventoryManager.Droid.CustomRenderer;
using TheInventoryManager.Utility;
using Object = Java.Lang.Object;

namespace TheInventoryManager.Droid.Custom
{
    /// <summary>
    /// Attached to one row; associatedView is that row, and its list position becomes the insert
    /// index on a drop.
    /// </summary>
    public class ItemDragListener : Object, View.IOnDragListener
    {

        private View associatedView;

        /// <summary>
        /// Initializes a new instance of the <see cref="ItemDragListener"/> class.
        /// </summary>
        /// <param name="view">The view.</param>
        public ItemDragListener(View view)
        {
            associatedView = view;
        }

        /// <summary>
        /// Ons the drag.
        /// </summary>
        /// <param name="v">The v.</param>
        /// <param name="e">The e.</param>
        /// <returns></returns>
        public bool OnDrag(View v, DragEvent e)
        {

            try
            {
                switch (e.Action)
                {
                    // Entering, leaving or dropping on the row all reset it to a transparent
                    // background.
                    case DragAction.Entered:
                        v.SetBackgroundColor(Android.Graphics.Color.Transparent);
                        break;
                    case DragAction.Exited:
                        v.SetBackgroundColor(Android.Graphics.Color.Transparent);
                        break;
                    case DragAction.Drop:
                        v.SetBackgroundColor(Android.Graphics.Color.Transparent);


                        // LocalState holds the TemporalObject set when the drag started, carrying
                        // the source row and its item.
                        TemporalObject saved = (TemporalObject)e.LocalState;

                        View viewSave = saved.View;
                        object i = saved.Item;

                        // The source row sits directly in its ListView, while the drop target v is
                        // nested one level deeper, hence v.Parent.Parent below.
                        ListView listviewsave = (ListView)viewSave.Parent;
                        // When the list wraps its adapter, as it does when header or footer rows
                        // are added, the wrapper is unwrapped so the real BaseAdapter gets
                        // notified.
                        var savedAdapter = listviewsave.Adapter is IWrapperListAdapter
                                           ? ((IWrapperListAdapter)listviewsave.Adapter).WrappedAdapter as BaseAdapter
                                           : (BaseAdapter)listviewsave.Adapter;


                        ListView listView = (ListView)v.Parent.Parent;

                        var toAdapter = listView.Adapter is IWrapperListAdapter
                                        ? ((IWrapperListAdapter)listView.Adapter).WrappedAdapter as BaseAdapter
                                        : (BaseAdapter)listView.Adapter;

                        // Positions come from the list views themselves, so they count any header
                        // rows.
                        int savedPos = listviewsave.GetPositionForView(viewSave);
                        int currPos = listView.GetPositionForView(associatedView);

                        // Both lists must be registered in ListMap under their view Id; otherwise
                        // the drop changes nothing and no adapter is notified.
                        if (DragAndDropListViewRenderer.ListMap.ContainsKey(listviewsave.Id.ToString()))
                        {
                            if (DragAndDropListViewRenderer.ListMap.ContainsKey(listView.Id.ToString()))
                            {
                                IList saveList = DragAndDropListViewRenderer.ListMap[listviewsave.Id.ToString()];

                                IList currList = DragAndDropListViewRenderer.ListMap[listView.Id.ToString()];

                                // Skips a drop back onto the row it came from. Example: dragging
                                // from position 3 of list A onto position 2 of list B removes the
                                // item from A and inserts it at index 1 of B. Within one list the
                                // removal happens first, so the index applies to the list without
                                // the item.
                                if (!listviewsave.Equals(listView) || savedPos != currPos)
                                {
                                    if (saveList != null && currList != null && saveList.Contains(i))
                                    {
                                        saveList.Remove(i);
                                        // currPos - 1 offsets a header row; with no header a drop
                                        // on the first row is kept at index 0.
                                        currList.Insert(Math.Max(0, currPos - 1), i);
                                    }
                                    // Both adapters are notified even when the item was not found
                                    // in the source list; for a move within one list they are the
                                    // same adapter.
                                    toAdapter.NotifyDataSetChanged();
                                    savedAdapter.NotifyDataSetChanged();
                                }
                            }
                        }
                        break;
                    case DragAction.Started:
                        break;
                    case DragAction.Location:
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // Errors are shown and logged but not rethrown, so the drag still reports success.
                Common.DisplayErrorMessage(ex.Message);
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
            }

            // Returning true for every event, including Started, keeps this view receiving the
            // rest of the drag's events.
            return true;
        }
    }


    /// <summary>
    /// Derives from Java.Lang.Object so it can travel as a drag event's LocalState; it pairs the
    /// dragged row view with its data item.
    /// </summary>
    public class TemporalObject : Object
    {
        public object Item { get; private set; }
        public View View { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TemporalObject"/> class.
        /// </summary>
        /// <param name="v">The v.</param>
        /// <param name="i">The i.</param>
        public TemporalObject(View v, object i)
        {
            View = v;
            Item = i;
        }
    }
}
