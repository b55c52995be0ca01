using System;
using Xamarin.Forms;

namespace TheInventoryManager.Extention
{
    /// <summary>The entry of the login and details forms; its look is the platform renderer's.</summary>
    public class ExtEntry1 : Entry
    {
    }

    public class ExtEditor : Editor
    {
    }

    /// <summary>The item editor of the Android head's renderer.</summary>
    public class ExtItemEditor : Editor
    {
    }

    public class ExtPicker : Picker
    {
    }

    /// <summary>A picker drawn with a rounded border and the icon named by Image.</summary>
    public class ExtRoundPicker : Picker
    {
        public static readonly BindableProperty ImageProperty = BindableProperty.Create(nameof(Image), typeof(string), typeof(ExtRoundPicker), string.Empty);

        public string Image
        {
            get => (string)GetValue(ImageProperty);
            set => SetValue(ImageProperty, value);
        }
    }

    /// <summary>A grid that tells a single press from a long press; the platform renderer calls the two handlers.</summary>
    public class ExtGrid : Grid
    {
        public event EventHandler SinglePress;
        public event EventHandler LongPressActivated;

        public void HandleLongPress(object sender, EventArgs e) => LongPressActivated?.Invoke(this, e);

        public void SignlepressEvent(object sender, EventArgs e) => SinglePress?.Invoke(this, e);
    }

    public class CustomLineEntryLabel : Label
    {
    }

    /// <summary>The navigation bar's shadow, drawn by the platform.</summary>
    public class NavigationGridEffect : RoutingEffect
    {
        public NavigationGridEffect() : base("TheInventoryManager.NavigationGridEffect") { }
    }

    public class NavigationGridBottomEffect : RoutingEffect
    {
        public NavigationGridBottomEffect() : base("TheInventoryManager.NavigationGridBottomEffect") { }
    }
}
