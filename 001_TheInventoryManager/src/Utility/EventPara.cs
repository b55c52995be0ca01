using System;

namespace TheInventoryManager.Utility
{
    /// <summary>What a popup or page hands back to its caller's isRefresh handler.</summary>
    public class EventPara : EventArgs
    {
        public byte[] dropboxImage { get; set; }
        public int newInventoryId { get; set; }
        public bool isUpdated { get; set; }
        public string NoteText { get; set; }
        public string categoryName { get; set; }
        public int AppendReplace { get; set; }
        public bool isDefault { get; set; }
    }

    /// <summary>A photo picked or taken, as the "Photos" message hands it on.</summary>
    public class ImageDetails
    {
        public byte[] image { get; set; }
        public string imgPath { get; set; }
        public DateTime? takenDate { get; set; }
    }

    public class TouchActionEventArgs : EventArgs
    {
    }
}
