namespace TheInventoryManager.Extention
{
    using Xamarin.Forms;

    /// <summary>
    /// Ext draggable list view.
    /// </summary>
    public class ExtDraggableListView : ListView
    {
        #region Content page constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="T:TheInventoryManager.Extention.ExtDraggableListView"/> class.
        /// </summary>
        public ExtDraggableListView()
        {
        }

        #endregion Content page constructor
    }
}
