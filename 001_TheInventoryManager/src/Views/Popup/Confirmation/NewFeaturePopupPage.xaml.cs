using System;
using System.Collections.Generic;
using HtmlAgilityPack;
using Rg.Plugins.Popup.Pages;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static System.Net.WebRequestMethods;

namespace TheInventoryManager.Views.Popup.Confirmation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewFeaturePopupPage : PopupPage
    {
        public NewFeaturePopupPage()
        {
            InitializeComponent();
            // The store page is fetched asynchronously, so construction does not wait on the network.
            LoadNewFeatures();
        }

        /// <summary>
        /// Returning false tells the popup library not to close on a tap outside the popup, so the
        /// OK button handler is the way out.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            return false;
        }

        void BtnOK_Clicked(object sender, EventArgs e)
        {
            PopupService.ClosePopup();
        }

        /// <summary>
        /// Being async void, callers cannot await it or see its exceptions, so every failure is
        /// caught below.
        /// </summary>
        public async void LoadNewFeatures()
        {
            try
            {
                // Selects which matching node holds the release notes: the second match on
                // Android, the first on iOS.
                int offsetIndex = 0;
                string htmlNode = string.Empty;
                string pageURL = string.Empty;

                // On any other platform pageURL stays empty, so the Uri constructor throws and the
                // catch block ends the load.
                if (Device.OS == TargetPlatform.Android)
                {
                    offsetIndex = 1;
                    htmlNode = "//*[@class=\"DWPxHb\"]/span[1]";
                    pageURL = "https://play.google.com/store/apps/details?id=com.tim";
                }
                else if (Device.OS == TargetPlatform.iOS)
                {
                    offsetIndex = 0;
                    htmlNode = "//*[@class=\"l-row whats-new__content\"]/div[2]/div[1]/p[1]";
                    pageURL = "https://apps.apple.com/us/app/tim/id434638260";
                }

                List<string> updateLines = new List<string>();
                var uri = new Uri(pageURL);
                var Web = new HtmlWeb();
                var doc = await Web.LoadFromWebAsync(uri.AbsoluteUri);

                // SelectNodes returns null when nothing matches, and indexing that (or past the
                // last match) throws into the catch. InnerHtml keeps the markup, so the <br>
                // separators survive for the split below.
                string lastUpdate = doc.DocumentNode.SelectNodes(htmlNode)[offsetIndex].InnerHtml;

                if (lastUpdate.Contains("<br>"))
                {
                    // For example "Fixes<br>Speedups" becomes two list rows;
                    // StringSplitOptions.None keeps empty pieces, so a trailing <br> adds a blank
                    // row.
                    foreach (var str in lastUpdate.Split(new[] { "<br>" }, StringSplitOptions.None))
                    {
                        updateLines.Add(str);
                    }
                }
                else
                {
                    updateLines.Add(lastUpdate);
                }

                if (updateLines.Count > 0)
                {
                    if (Device.OS == TargetPlatform.Android)
                    {
                        htmlNode = "//*[@class=\"IQ1z0d\"]/span[1]";
                    }
                    else if (Device.OS == TargetPlatform.iOS)
                    {
                        htmlNode = "//*[@class=\"l-column small-12 medium-3 large-4 small-valign-top whats-new__latest\"]/div[1]/time[1]";
                    }

                    // The date node is looked up in the same loaded document, so no second request
                    // is made.
                    string updateDate = doc.DocumentNode.SelectNodes(htmlNode)[0].InnerHtml;
                    if (!string.IsNullOrWhiteSpace(updateDate))
                    {
                        // Parsing uses the current culture; text it cannot read throws
                        // FormatException, which jumps to the catch before the list is shown.
                        DateTime validDate = Convert.ToDateTime(updateDate);
                        if (validDate != DateTime.MinValue)
                        {
                            // Two-digit day, abbreviated month name, four-digit year.
                            lblUpdateDate.Text = validDate.ToString("dd MMM yyyy");
                            stkUpdateDate.IsVisible = true;
                        }
                        else
                        {
                            stkUpdateDate.IsVisible = false;
                        }
                    }
                    else
                    {
                        stkUpdateDate.IsVisible = false;
                    }

                    lblNullValue.IsVisible = false;
                    lstFeatures.IsVisible = true;
                    lstFeatures.ItemsSource = updateLines;
                }
                else
                {
                    lblNullValue.IsVisible = true;
                    lstFeatures.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                // Any failure leaves the labels and list as the XAML and earlier steps set them.
                var errorMessage = ex.Message;
            }
        }
    }
}
