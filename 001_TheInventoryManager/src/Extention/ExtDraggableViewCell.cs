namespace TheInventoryManager.Extention
{
    using Xamarin.Forms;

    /// <summary>
    /// Ext draggable view cell.
    /// </summary>
    public class ExtDraggableViewCell : ViewCell
    {
        #region Content page constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="T:TheInventoryManager.Extention.ExtDraggableViewCell"/> class.
        /// </summary>
        public ExtDraggableViewCell()
        {
        }

        #endregion Content page constructor
    }
}
