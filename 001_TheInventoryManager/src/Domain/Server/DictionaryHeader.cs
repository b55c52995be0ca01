/*
 * Describes one dictionary entry for display in a Xamarin.Forms list, with a background colour and
 * a radio-style check icon. BGColor and CheckImage raise PropertyChanged when set, while IsCheck
 * and the other fields do not notify. CheckChangeImage gives the icon name that matches IsCheck,
 * and a caller assigns that name to CheckImage to update the view.
 */
using System;
using Xamarin.Forms;
using System.ComponentModel;


namespace TheInventoryManager.Domain.Server
{
    public class DictionaryHeader : INotifyPropertyChanged
    {
        private Color _BGColor = Color.White;        

        public int DictionaryId { get; set; }
        public int AccountNo { get; set; }
        public Nullable<DateTime> AddedDateTime { get; set; }
        /// <summary>
        /// Changing this neither notifies nor updates CheckImage by itself.
        /// </summary>
        public bool IsCheck { get; set; }
        public Color BGColor
        {
            get
            {
                return _BGColor;
            }
            set
            {
                _BGColor = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("BGColor"));
            }
        }
        public string displayAddedDateTime
        {
            get
            {
                // Stays empty when AddedDateTime is null. Otherwise the long date and short time
                // follow the current culture's formats.
                string strAddedDateTime = String.Empty;
                if (AddedDateTime.HasValue)
                {
                    strAddedDateTime = AddedDateTime.Value.ToLongDateString()
                                        + " "
                                        + AddedDateTime.Value.ToShortTimeString();
                }
                return strAddedDateTime;
            }
        }
        /// <summary>
        /// Starts with the same icon that CheckChangeImage returns for the default IsCheck value of
        /// false, so a new entry shows as unchecked.
        /// </summary>
        public string _CheckImage { get; set; } = "icon_Radio_UnCheck.png";
        public string CheckImage
        {
            get
            {
                return _CheckImage;
            }
            set
            {
                _CheckImage = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CheckImage"));
            }
        }

        public string CheckChangeImage()
        {
            if (IsCheck)
            {
                return "icon_Radio_Check.png";
            }
            else
            {
                return "icon_Radio_UnCheck.png";
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
