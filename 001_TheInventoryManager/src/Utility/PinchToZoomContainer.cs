using System;
using Xamarin.Forms;

namespace TheInventoryManager.Utility
{
    /// <summary>Lets the user pinch to zoom the photo it holds.</summary>
    public class PinchToZoomContainer : ContentView
    {
        double startScale = 1;

        public PinchToZoomContainer()
        {
            var pinch = new PinchGestureRecognizer();
            pinch.PinchUpdated += (sender, e) =>
            {
                if (Content == null) return;
                if (e.Status == GestureStatus.Started) startScale = Content.Scale;
                else if (e.Status == GestureStatus.Running) Content.Scale = Math.Max(1, startScale * e.Scale);
            };
            GestureRecognizers.Add(pinch);
        }
    }

    /// <summary>The texts of the menu entries that the report screen's handlers switch on.</summary>
    public static class Constants
    {
        public const string ADD_ITEM = "Add Items";
        public const string COPY_ROOM = "Copy Room";
        public const string DELETE_ROOM = "Delete Room";
        public const string RENAME_ROOM = "Rename Room";
        public const string OPEN = "Open";
        public const string RENAME = "Rename";
        public const string DELETE = "Delete";
    }
}
