/*
 * Handles a tap on the move-photo control by pulsing it, collecting the checked photos and opening
 * a popup for picking a destination item. When the popup raises Refresh with an
 * InspectionItemHeader whose ItemID is positive, each selected photo is reassigned to that item,
 * and then the page's OnAppearing runs again. Failures are logged and shown to the user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.Popup.MovePhotos;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.NewReport.OpenTemplate
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditItemTemplatePage : ContentPage, IDisposable
    {
        private async void MovePhotoTap_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Scales up and back, giving a 200 ms pulse before any work starts.
                await frmMovePhoto.ScaleTo(1.1, 100, Easing.Linear);
                await frmMovePhoto.ScaleTo(1, 100, Easing.Linear);

                // This list is captured now and used later by the Refresh handler, so photos
                // checked after the popup opens are not included.
                List<invphoto> selectedPhotos = invPhotos.Where(p => p.IsCheckPhoto).ToList();

                // When no photo is checked, nothing else happens.
                if (selectedPhotos.Count() > 0)
                {
                    MoveItemPhotosPopup gg = new MoveItemPhotosPopup(inventoryId, true);

                    gg.Refresh += async (s1, e1) =>
                    {
                        try
                        {
                            Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Loading..");
                            await System.Threading.Tasks.Task.Delay(300);
                            // Any other sender, or an ItemID of zero or less, skips the
                            // reassignment but still runs OnAppearing.
                            if (s1 is InspectionItemHeader parentItemSelected)
                            {
                                if (parentItemSelected.ItemID > 0)
                                {
                                    foreach (invphoto photo in selectedPhotos)
                                    {
                                        sectionItemService.UpdateInvPhotoItemIDById(parentItemSelected.ItemID.GetValueOrDefault(), photo.id, inventoryId);
                                    }
                                }
                            }
                            OnAppearing();

                            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                        }
                        catch (Exception ex)
                        {
                            // Hides the loading indicator on failure too, so it does not stay on
                            // screen.
                            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                            FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                            Common.DisplayErrorMessage(ex.Message);
                        }
                    };

                    // The push is not awaited, so this method returns while the popup is still
                    // open.
                    _ = Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(gg, true);

                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
    }
}
