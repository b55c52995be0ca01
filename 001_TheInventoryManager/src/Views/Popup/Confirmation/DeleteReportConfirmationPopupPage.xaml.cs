/*
 * Shows a confirmation popup listing inventory reports (address items) to be deleted, and passes a
 * chosen set of their inventory IDs back to the opener through the isRefresh event. The list
 * handed to the constructor is kept and changed in place: OnAppearing resets each item's
 * selection, works out a latest date and binds the items newest first. Tapping a row or its
 * checkbox image flips an item's selection, matched by InventoryID. OK raises isRefresh and closes
 * the popup; the close label and Close button only close it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Resource;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.Popup.Confirmation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeleteReportConfirmationPopupPage : Rg.Plugins.Popup.Pages.PopupPage, IDisposable
    {
        /// <summary>
        /// The caller's list, kept by reference, so selection flags set here also show on the
        /// caller's objects.
        /// </summary>
        List<address> addresses;
        /// <summary>
        /// Raised by BtnOk_Clicked with the List&lt;int&gt; of IDs as the sender argument, so a
        /// handler must cast sender to read them.
        /// </summary>
        public event EventHandler isRefresh;
        public DeleteReportConfirmationPopupPage(List<address> addresses)
        {
            InitializeComponent();
            this.addresses = addresses;
            lblMessage.Text = ResourceMessage.strDeleteReport;
         }

        protected override void OnAppearing()
        {
            base.OnAppearing();
          
            // Runs on every appearance, so reopening the page clears all selections again.
            FillReportList(addresses);
        }

        public void FillReportList(List<address> mAddresses)
        {
            try
            {
                foreach (var mAddress in mAddresses)
                {
                    // Each item starts unselected, with its check image matched to that state.
                    mAddress._IsSelect = false;
                    mAddress._CheckImage = mAddress.CheckChangeImage();

                    // The first non-null of completed, exported and local-created time sets
                    // Latest; if all three are null, Latest keeps its earlier value. A string
                    // DateTime.Parse rejects throws, and the catch logs it and skips the binding
                    // below.
                    if (mAddress.CompletedDateTime != null)
                    {
                        mAddress.Latest = DateTime.Parse(mAddress.CompletedDateTime);
                    } else if (mAddress.ExportedDateTime != null)
                    {
                        mAddress.Latest = DateTime.Parse(mAddress.ExportedDateTime);
                    } else if (mAddress.LocalCreatedDateTime != null)
                    {
                        mAddress.Latest = DateTime.Parse(mAddress.LocalCreatedDateTime);
                    }
                }

                // Sorts newest first; the caller's list keeps its own order because a new list is
                // assigned to the parameter.
                mAddresses = mAddresses.OrderByDescending(x => x.Latest).ToList();
                flvNoExportedReports.ItemsSource = mAddresses.ToList();
                // Each row is given 90 units, so four reports make the list 360 tall.
                flvNoExportedReports.HeightRequest = mAddresses.Count() * 90;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        protected override bool OnBackgroundClicked()
        {
            // Returning false keeps the popup open when the area outside it is tapped.
            return false;
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        private void lblClosePopup_Tapped(object sender, EventArgs e)
        {
            try
            {
                PopupService.ClosePopup();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void BtnOk_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Disabled first so a second tap cannot raise the event twice before the popup
                // closes.
                btnOk.IsEnabled = false;

                // Takes the InventoryID of every item whose IsSelect is false; this reads
                // IsSelect, while the tap handlers set _IsSelect.
                List<int> mIds = addresses.Where(x => x.IsSelect == false).Select(x => x.InventoryID).ToList();

                // With no handler attached the event is null and this call throws; the catch then
                // logs the error and the popup stays open.
                isRefresh(mIds, EventArgs.Empty);

                PopupService.ClosePopup();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());

                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void BtnClose_Clicked(object sender, EventArgs e)
        {
            try
            {
                btnClose.IsEnabled = false;
                PopupService.ClosePopup();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());

                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void FlvNoExportedReports_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                var mListview = sender as ListView;

                if (mListview != null)
                {
                    // Clearing the selection stops the row staying highlighted and lets the same
                    // row raise ItemTapped again.
                    mListview.SelectedItem = null;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());

                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void img_CheckBox_Clicked(object sender, EventArgs e)
        {
            try
            { 
                string imgCheckAnsPath = "icon_CheckAns.png";
                string imgUnCheckAnsPath = "icon_UnCheckAns.png";
                var img = (Xamarin.Forms.Image)sender;

                // A file image source prints as "File: " and then the file name, so removing that
                // prefix leaves the plain name to compare.
                var _img_Source = img.Source.ToString().Replace("File: ", "");
                bool _isSelect = false;

                // Any source other than the checked icon counts as unchecked, so the tap always
                // moves the image to the opposite icon.
                if (_img_Source == imgCheckAnsPath)
                {
                    img.Source = imgUnCheckAnsPath;
                    _isSelect = false;
                } else
                {
                    img.Source = imgCheckAnsPath;
                    _isSelect = true;
                }

                var _address = img.BindingContext as address;
                if (_address != null)
                {
                    // Every item that shares the tapped item's InventoryID gets the same flag, not
                    // only the first.
                    foreach(var _add in addresses)
                    {
                        if(_add.InventoryID == _address.InventoryID)
                        {
                            _add._IsSelect = _isSelect;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());

                Common.DisplayErrorMessage(ex.Message);
            }
        }

        private void grd_Tapped(object sender, EventArgs e)
        {
            try
            {
                var _address = ((Grid)sender).BindingContext as address;
                if (_address != null)
                {
                    foreach (var _add in addresses)
                    {
                        if (_add.InventoryID == _address.InventoryID)
                        {
                            // Flips the flag, so a first tap on a fresh row makes it true and a
                            // second makes it false.
                            if (_add._IsSelect)
                            {
                                _add._IsSelect = false;
                            } else
                            {
                                _add._IsSelect = true;
                            }
                            // Refreshes the row's check image from the new flag.
                            _add.CheckImage = _add.CheckChangeImage();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(System.Environment.NewLine + " [Error] " + ex.ToString());

                Common.DisplayErrorMessage(ex.Message);
            }
        }

        public void Dispose()
        {                       
            // Forces a blocking collection of all generations; it frees nothing the page holds
            // that is still referenced.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);   
        }  
    }
}
