/*
 * Form view that checks the address, postcode and tenant name fields in turn and shows an error
 * for the first empty one.
 */
using System;
using TheInventoryManager.Resource;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.NewReport.AddReportView
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TabView1 : ContentView
	{
		public TabView1 ()
		{
			InitializeComponent ();
		}

		/// <summary>
		/// Returns nothing, so a failure shows up only as the displayed message, and the else-if
		/// chain gives at most one message per call.
		/// </summary>
		public void addressValidation()
		{
			try
			{
                // Both address lines must be non-empty. Text made only of spaces still passes.
                if (string.IsNullOrEmpty(txtAddress1.Text) || string.IsNullOrEmpty(txtAddress2.Text))
                {
                    Common.DisplayErrorMessage("Address is mandatory");
                }
                else if (string.IsNullOrEmpty(txtPostcode.Text))
                {
                    Common.DisplayErrorMessage(ResourceMessage.requiredPostcode);
                }
                else if (string.IsNullOrEmpty(txtTenantName.Text))
                {
                    Common.DisplayErrorMessage(ResourceMessage.requiredTenent);
                }
            }
            catch (Exception ex)
			{
				Common.DisplayErrorMessage(ex.Message);
			}
		}
	}
}
