/*
 * Shows the given addresses in a popup and reports which one the user picks. Tapping a row plays a
 * short shrink-and-restore animation, closes every open popup, then raises refresh. The close
 * button only closes popups, and it logs and displays any error that is thrown.
 */
using System;
using System.Collections.Generic;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.Popup.Menu
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class InspectionReportsPopup : PopupPage
	{
        public event EventHandler refresh;
        public InspectionReportsPopup(List<address> mAddressData)
		{
			InitializeComponent();

			// With an empty list, the ItemsSource keeps whatever the XAML set.
			if(mAddressData.Count> 0)
				flvReports.ItemsSource = mAddressData;
		}

		void ImageButton_Clicked(System.Object sender, System.EventArgs e)
		{
			try
			{
				PopupNavigation.Instance.PopAllAsync(true);

			}
			catch (Exception ex)
			{
				FileManager.SaveLog(Environment.NewLine + " [Error] "+ ex.ToString());
				Common.DisplayErrorMessage(ex.Message);
			}
		}


        async void ReportTap_Tapped(object sender, System.EventArgs e)
        {
            Xamarin.Forms.StackLayout stkContent = sender as Xamarin.Forms.StackLayout;


            if (stkContent != null)
            {

                await stkContent.ScaleTo(.9, 100, Easing.Linear);
                await stkContent.ScaleTo(1, 100);

                // The row's binding context is an item from mAddressData; obj is null if it is
                // another type.
                address obj = stkContent.BindingContext as address;

                PopupNavigation.Instance.PopAllAsync(true);

                // Subscribers get the address as the sender, not this popup, and null event args.
                refresh.Invoke(obj, null);
            
            }
        }
	}
}
