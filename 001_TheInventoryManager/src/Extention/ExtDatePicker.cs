namespace TheInventoryManager.Extention
{
    using System;
    using Xamarin.Forms;

    /// <summary>
    /// Ext date picker.
    /// </summary>
    public class ExtDatePicker : DatePicker
    {
        /// <summary>
        /// The nullable date property name.
        /// </summary>
        public const string NullableDatePropertyName = "NullableDate";

        /// <summary>
        /// Null text property name.
        /// </summary>
        public const string NullTextPropertyName = "NullText";

        /// <summary>
        /// The display border property name.
        /// </summary>
        public const string DisplayBorderPropertyName = "DisplayBorder";

        /// <summary>
        /// The NullableDateProperty property.
        /// </summary>
        public static readonly BindableProperty NullableDateProperty =
            BindableProperty.Create<ExtDatePicker, DateTime?>(i => i.NullableDate, null,
                                                               BindingMode.TwoWay, null,
                                                               NullableDateChanged);

        /// <summary>
        /// The NullTextProperty property.
        /// </summary>
        public static readonly BindableProperty NullTextProperty =
           BindableProperty.Create<ExtDatePicker, string>(i => i.NullText, null, BindingMode.TwoWay);

        /// <summary>
        /// The display border property.
        /// </summary>
        public static readonly BindableProperty DisplayBorderProperty =
          BindableProperty.Create<ExtDatePicker, bool>(i => i.DisplayBorder, false, BindingMode.TwoWay);

        /// <summary>
        /// This is a plain property, not a bindable one. Bindings to it get no change notification.
        /// </summary>
        public string Placeholder { get; set; }

        /// <summary>
        /// Gets or sets the nullable date.
        /// </summary>
        /// <value>The nullable date.</value>
        public DateTime? NullableDate
        {
            get { return (DateTime?)this.GetValue(NullableDateProperty); }
            set { this.SetValue(NullableDateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the null text.
        /// </summary>
        /// <value>The null text.</value>
        public string NullText
        {
            get
            {
                return (string)this.GetValue(NullTextProperty);
            }

            set
            {
                this.SetValue(NullTextProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="TheInventoryManager.Extention.ExtDatePicker"/> display border.
        /// </summary>
        /// <value><c>true</c> if display border; otherwise, <c>false</c>.</value>
        public bool DisplayBorder
        {
            get
            {
                return (bool)this.GetValue(DisplayBorderProperty);
            }

            set
            {
                this.SetValue(DisplayBorderProperty, value);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:TheInventoryManager.Extention.ExtDatePicker"/> class.
        /// </summary>
        public ExtDatePicker()
        {
            // This handler keeps NullableDate in step with the date chosen in the native picker.
            this.DateSelected += this.CustomDatePicker_DateSelected;

            // The format is day first, then month, then four-digit year, each field zero-padded
            // and separated by slashes.
            this.Format = "dd/MM/yyyy";
        }

        /// <summary>
        /// Customs the date picker date selected.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">The event data.</param>
        private void CustomDatePicker_DateSelected(object sender, DateChangedEventArgs e)
        {
            // The previous NullableDate's time of day is kept and only the calendar date changes.
            // A prior 14:30:15 plus a newly picked day gives that day at 14:30:15. With no prior
            // value the time is midnight. Milliseconds are always dropped.
            this.NullableDate = new DateTime(e.NewDate.Year, e.NewDate.Month, e.NewDate.Day, this.NullableDate.HasValue ? this.NullableDate.Value.Hour : 0, this.NullableDate.HasValue ? this.NullableDate.Value.Minute : 0, this.NullableDate.HasValue ? this.NullableDate.Value.Second : 0);
        }

        /// <summary>
        /// Nullables the date changed.
        /// </summary>
        /// <param name="obj">Object.</param>
        /// <param name="oldValue">Old value.</param>
        /// <param name="newValue">New value.</param>
        private static void NullableDateChanged(BindableObject obj, DateTime? oldValue, DateTime? newValue)
        {
            var picker = obj as ExtDatePicker;
            // Setting NullableDate to null leaves Date unchanged, so the picker keeps showing the
            // last date. Handling the null display is up to NullText and the renderer.
            if (null != picker && newValue.HasValue)
            {
                // Changing Date can raise DateSelected. The handler then rebuilds the same date
                // and time, so the round trip stops there.
                picker.Date = newValue.Value;
            }
        }

        /// <summary>
        /// Occurs when on update value.  Used by UI
        /// </summary>
        public event System.EventHandler OnUpdateValue;

        /// <summary>
        /// Updates the picker value.
        /// </summary>
        /// <param name="extDatePicker">Ext date picker.</param>
        public void UpdateValue(ExtDatePicker extDatePicker)
        {
            if (this.OnUpdateValue != null)
            {
                // The sender is the picker passed in, which need not be this instance.
                this.OnUpdateValue(extDatePicker, System.EventArgs.Empty);
            }
        }
    }
}
