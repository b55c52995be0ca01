/*
 * Content page whose code only loads its XAML and, on Dispose, forces a full garbage collection.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager
{
    public partial class MainPage : ContentPage, IDisposable
    {

        public MainPage()
        {
            InitializeComponent();
        }

        public void Dispose()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
