using System.Linq;
using Xamarin.Forms;

namespace TheInventoryManager.Utility
{
    public static partial class Common
    {
        /// <summary>
        /// The StackLayout inside the view (or the view itself) whose StyleId is the given name.
        /// </summary>
        public static StackLayout GetChildren(this View view, string name)
        {
            if (view is StackLayout stackLayout && view.StyleId == name) return stackLayout;
            return (view as Layout<View>)?.Children.Select(child => child.GetChildren(name)).FirstOrDefault(found => found != null);
        }
    }
}
