/*
 * Backs one tab of an add-report form. The constructor fills fixed option lists and binds two of
 * them to the property pickers. A photo button first checks camera support, then shows an action
 * sheet whose Camera and Gallery actions each await the media plugin and write the chosen photo
 * into locals shared by both actions. Two switches mirror their state into labels as YES or NO.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acr.UserDialogs;
using Plugin.LatestVersion;
using Plugin.Media;
using Plugin.Media.Abstractions;
using TheInventoryManager.Extention;
using TheInventoryManager.Resource;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.Dashboard;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TheInventoryManager.Views.NewReport.AddReportView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabView2 : ContentView
    {
        /// <summary>
        /// Option lists for the two property pickers, filled once when the view is built.
        /// </summary>
        List<string> Drop_Property1 = new List<string>();
        List<string> Drop_Property2 = new List<string>();

        List<string> PCO = new List<string>();
        List<string> PCF = new List<string>();
        /// <summary>
        /// InitializeComponent must run first, because the fill methods assign ItemsSource to
        /// pickers declared in XAML, and those are null until it runs.
        /// </summary>
        public TabView2()
        {
            InitializeComponent();
            FillProperty();
            FillPropertyType();
            FillPCO();
            FillPCF();
        }

        void FillProperty()
        {
            // Clearing first means a second call rebuilds the list instead of doubling every
            // entry.
            Drop_Property1.Clear();
            Drop_Property1.Add("Apartment");
            Drop_Property1.Add("Bedsit");
            Drop_Property1.Add("Bungalow");
            Drop_Property1.Add("Converted Flat");
            Drop_Property1.Add("Cottage");
            Drop_Property1.Add("HMO");
            Drop_Property1.Add("House");
            Drop_Property1.Add("Maisonette");
            Drop_Property1.Add("Room");
            Drop_Property1.Add("Studio Apartment");
            Drop_Property1.Add("Tenement");
            Drop_Property1.Add("Townhouse");
            Drop_Property1.Add("Other");
            // ToList hands the picker a copy, so later edits to Drop_Property1 only show up if
            // ItemsSource is assigned again.
            drpProperty1.ItemsSource = Drop_Property1.ToList();
        }
        void FillPropertyType()
        {
            Drop_Property2.Clear();
            Drop_Property2.Add("Detached");
            Drop_Property2.Add("Semi Detached");
            Drop_Property2.Add("Mid Terrace");
            Drop_Property2.Add("End Terrace");
            Drop_Property2.Add("Linked Detached");
            drpProperty2.ItemsSource = Drop_Property2.ToList();
        }

        void FillPCO()
        {
            // Clear keeps the list at exactly two entries, the same YES and NO text the switch
            // handlers write into the labels.
            PCO.Clear();
            PCO.Add("YES");
            PCO.Add("NO");
        }

        void FillPCF()
        {
            PCF.Clear();
            PCF.Add("YES");
            PCF.Add("NO");
        }

        void drpProperty1_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        void drpProperty2_SelectedIndexChanged(object sender, EventArgs e)
        {
        }
        void btnFOP_Clicked(object sender, EventArgs e)
        {

            try
            {
                // Both checks must pass. If either fails, a message is shown and no sheet opens,
                // so the Gallery option is not offered either.
                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    Common.DisplayInfoMessage(ResourceMessage.noCamera);
                    return;
                }

                // These locals are captured by both sheet actions. They change only when the user
                // picks an option, which happens after the sheet is shown.
                Boolean isActive = false;
                MediaFile file = new MediaFile("", null, null);

                var cfg = new ActionSheetConfig();
                cfg.SetTitle("Add Photo");
                cfg.SetCancel();

                // The action is async, so an exception inside it would not reach the outer catch.
                // That is why it has its own try block.
                cfg.Add("Camera", async () =>
                {
                    try
                    {
                    // If the user cancels, the plugin returns null, and null is stored in file as
                    // it is.
                    MediaFile photo = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions()
                    {
                        PhotoSize = Plugin.Media.Abstractions.PhotoSize.Small,
                        CompressionQuality = 100,
                        DefaultCamera = CameraDevice.Rear
                    });

                    file = photo;
                    isActive = true;
                    }
                    catch (Exception ex)
                    {
                        Common.DisplayErrorMessage(ex.Message);
                    }
                }, "2130837810");

                cfg.Add("Gallery", async () =>
                {
                    try
                    {
                    MediaFile photo = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions()
                    {
                        PhotoSize = Plugin.Media.Abstractions.PhotoSize.Small,
                        CompressionQuality = 100
                    });

                    file = photo;
                    isActive = true;
                    }
                    catch (Exception ex)
                    {
                        Common.DisplayErrorMessage(ex.Message);
                    }

                }, "2130837809");
                // Building the sheet does nothing visible; only this call puts it on screen with
                // the two options and the cancel button.
                UserDialogs.Instance.ActionSheet(cfg);
            }
            catch (Exception ex)
            {
                // This catch covers only the capability check and building or showing the sheet,
                // not the photo actions.
                Common.DisplayErrorMessage( ex.Message);
                return;
            }
           
        }

        void swPCO_Toggled(object sender, ToggledEventArgs e)
        {
            try
            {
                // e.Value holds the switch's new state: true writes "YES", false writes "NO".
                if (e.Value)
                {
                    lblPCO.Text = "YES";
                }
                else
                {
                    lblPCO.Text = "NO";
                }
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Works the same way as swPCO_Toggled, but for the lblPCF label.
        /// </summary>
        void PCF_Toggled(object sender, ToggledEventArgs e)
        {
            try
            {
                if (e.Value)
                {
                    lblPCF.Text = "YES";
                }
                else
                {
                    lblPCF.Text = "NO";
                }
            }
            catch (Exception ex)
            {
                Common.DisplayErrorMessage(ex.Message);
            }
        }
    }
}
