using Xamarin.Forms;

namespace TheInventoryManager.Views.NewReport
{
    /// <summary>
    /// Shows one photo over the whole page.
    /// </summary>
    public class FullSizeImage : ContentPage
    {
        public FullSizeImage(ImageSource source)
        {
            Content = new Image { Source = source, Aspect = Aspect.AspectFit };
        }
    }
}
