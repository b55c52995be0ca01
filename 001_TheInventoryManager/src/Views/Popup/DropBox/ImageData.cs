/*
 * Holds an image's path, display name and check-mark image; only a change to CheckImage raises
 * PropertyChanged, so bound views refresh just that value.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace TheInventoryManager.Views.Popup.DropBox
{
    public class ImageData : INotifyPropertyChanged
    {
        public string imagePath { get; set; }
        public string DisplayName { get; set; }

        public string _CheckImage { get; set; }

        public string CheckImage
        {
            get { return _CheckImage; }
            set
            {
                _CheckImage = value;
                // The string passed must match the property name exactly, or bindings on
                // CheckImage will not update.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CheckImage"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
