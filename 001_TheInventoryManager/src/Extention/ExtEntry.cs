/*
 * Gives a text entry a light grey background at rest, switching to light blue with a black
 * placeholder while it has focus, and back to grey when focus leaves.
 */
namespace TheInventoryManager.Extention
{
    using Xamarin.Forms;

    /// <summary>
    /// Ext entry.
    /// </summary>
    public class ExtEntry : Entry
    {
        #region Content page constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="T:TheInventoryManager.Extention.ExtEntry"/> class.
        /// </summary>
        public ExtEntry()
        {
            this.BackgroundColor = Color.FromHex("#F5F5F5");
            this.Focused += (sender, e) =>
            {
                this.BackgroundColor = Color.FromHex("#cfe3f1");
                this.PlaceholderColor = Color.Black;
            };
            this.Unfocused += (sender, e) =>
            {
                this.BackgroundColor = Color.FromHex("#F5F5F5");
                // The constructor never sets the placeholder colour, so it stays at the control
                // default until the first unfocus sets light grey.
                this.PlaceholderColor = Color.LightGray;
            };
        }

        #endregion Content page constructor
    }
}
