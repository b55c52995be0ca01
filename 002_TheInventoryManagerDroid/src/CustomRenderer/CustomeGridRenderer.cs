/*
 * Turns native touches on an ExtGrid into long-press and single-tap calls on that grid. The
 * renderer owns one GestureDetector, fed by the view's Touch and GenericMotion events. The
 * detector reports gestures to a GestureListener, which forwards them to whichever ExtGrid the
 * renderer was last given. Event handlers are attached once per renderer, while the grid reference
 * is refreshed on every element change.
 */
using System;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Runtime;
using Android.Widget;
using Android.Views;
using AColor = Android.Graphics.Color;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using TheInventoryManager.Extention;
using TheInventoryManager.Droid.CustomRenderer;

[assembly: ExportRenderer(typeof(ExtGrid), typeof(CustomeGridRenderer))]

namespace TheInventoryManager.Droid.CustomRenderer
{
    public class CustomeGridRenderer : ViewRenderer<Grid, Android.Views.View>
    {
        /// <summary>
        /// The detector calls back into this listener, and UpdateEventHandlers keeps the listener's
        /// myGrd pointing at the current element.
        /// </summary>
        readonly GestureListener _listener;
        readonly GestureDetector _detector;

        /// <summary>
        /// This is null when the new element is a plain Grid, because the `as` cast fails; gestures
        /// then reach no grid.
        /// </summary>
        ExtGrid grd;
        /// <summary>
        /// This flag guards against subscribing the two lambdas twice, which would feed every
        /// motion event to the detector twice.
        /// </summary>
        bool _handlersAttached;

        public CustomeGridRenderer()
        {
            _listener = new GestureListener();
            _detector = new GestureDetector(_listener);
        }
        protected override void OnElementChanged(ElementChangedEventArgs<Grid> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                grd = e.NewElement as ExtGrid;
                UpdateEventHandlers();
                
            }
        }
        void UpdateEventHandlers()
        {
            // The grid is set before the guard, so a renderer that gets a new element routes
            // gestures to it even though the handlers stay attached.
            _listener.myGrd = grd;
            if (_handlersAttached)
                return;
            _handlersAttached = true;
            GenericMotion += (s, a) =>
            {
                _detector.OnTouchEvent(a.Event);
            };

            Touch += (s, a) =>
            {
                _detector.OnTouchEvent(a.Event);
            };
        }

    }
    public class GestureListener : GestureDetector.SimpleOnGestureListener
    {
        public ExtGrid myGrd { private get; set; }

        public override void OnLongPress(MotionEvent e)
        {
            base.OnLongPress(e);
            if (myGrd != null)
                myGrd.HandleLongPress(this, new EventArgs());
        }
        public override bool OnSingleTapConfirmed(MotionEvent e)
        {
            base.OnSingleTapConfirmed(e);
            if (myGrd != null)
                myGrd.SignlepressEvent(this, new EventArgs());
            // Returning true reports the confirmed tap as handled to the GestureDetector.
            return true;
        }
    }
}
