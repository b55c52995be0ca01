/*
 * Lists each ReportLayout name with the answer fields it stands for. A tap opens AddNewReportPage
 * through its template constructor with that layout name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TheInventoryManager.Utility;
using Xamarin.Forms;

namespace TheInventoryManager.Views.NewReport
{
    /// <summary>
    /// Chooses the layout of a report made from an inspection template, then opens the report
    /// details. The layouts are the answer fields AddNewReportPage.SaveInsSubQs writes per item.
    /// </summary>
    public class LayoutPage : ContentPage
    {
        public LayoutPage(int accountNo, int inventoryId, string type, string jobType, string reportTitle)
        {
            Title = "Select Layout";
            string[] fields = { "Comments", "Comments, Recommendations", "Condition, Comments, Recommendations", "Excellent/Good/Fair/Poor, Comments", "Yes/No, Notes", "Condition, Comments, Recommendations, CO detector" };
            List<string> layouts = System.Enum.GetNames(typeof(ReportLayout)).ToList();
            // Labels pair enum names with fields by position, so the first name is followed by "
            // (Comments)".
            var lstLayouts = new ListView { ItemsSource = layouts.Select((x, i) => x + " (" + fields[i] + ")").ToList() };
            lstLayouts.ItemTapped += (s, e) =>
            {
                try
                {
                    // Clearing the selection lets the same row be tapped again.
                    lstLayouts.SelectedItem = null;
                    // The tapped label is turned back into its enum name by its index in the shown
                    // list, because the label also carries the fields text.
                    string layout = layouts[((List<string>)lstLayouts.ItemsSource).IndexOf((string)e.Item)];
                    // inventoryId is passed as the template id, jobType as both the report type
                    // and the template report type, and 0 as the original check-in id, so the
                    // initial photo buttons stay hidden.
                    Navigation.PushAsync(new AddNewReportPage(accountNo, inventoryId, jobType, type, jobType, 0, layout, reportTitle));
                }
                catch (Exception ex)
                {
                    FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                    Common.DisplayErrorMessage(ex.Message);
                }
            };
            Content = lstLayouts;
        }
    }
}
