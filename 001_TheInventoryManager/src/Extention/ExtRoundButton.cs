namespace TheInventoryManager.Extention
{
    using Xamarin.Forms;

    /// <summary>
    /// Ext round button.
    /// </summary>
    public class ExtRoundButton : Button
    {
        #region Content page constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="T:TheInventoryManager.Extention.ExtRoundButton"/> class.
        /// </summary>
        public ExtRoundButton()
        {
        }

        #endregion Content page constructor
    }
}
