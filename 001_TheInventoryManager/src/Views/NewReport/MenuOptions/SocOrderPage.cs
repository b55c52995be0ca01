using System;
using System.Collections.Generic;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Xamarin.Forms;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    /// <summary>
    /// Orders the schedule of condition lines of a report: Up moves a line one place up, Save
    /// writes the shown order as ItemPosition 1, 2, ... and goes back.
    /// </summary>
    public class SocOrderPage : ContentPage
    {
        readonly SOCItemService socItemService = new SOCItemService();
        readonly int inventoryId;
        readonly List<socdata> socData;
        readonly StackLayout stkItems = new StackLayout();

        public SocOrderPage(int inventoryId)
        {
            this.inventoryId = inventoryId;
            Title = "Order";
            socData = socItemService.GetAllSocData(inventoryId) ?? new List<socdata>();
            var btnSave = new Button { Text = "Save", StyleId = "btnSave" };
            btnSave.Clicked += btnSave_Clicked;
            NameScope.SetNameScope(this, new NameScope());
            NameScope.GetNameScope(this).RegisterName("btnSave", btnSave);
            Content = new StackLayout { Children = { btnSave, new ScrollView { Content = stkItems } } };
            BindItems();
        }

        void BindItems()
        {
            stkItems.Children.Clear();
            foreach (var item in socData)
            {
                var btnUp = new Button { Text = "Up", CommandParameter = item };
                btnUp.Clicked += (s, e) =>
                {
                    int index = socData.IndexOf(item);
                    if (index > 0)
                    {
                        socData.RemoveAt(index);
                        socData.Insert(index - 1, item);
                        BindItems();
                    }
                };
                stkItems.Children.Add(new StackLayout { Orientation = StackOrientation.Horizontal, Children = { new Label { Text = item.SOCitem, HorizontalOptions = LayoutOptions.FillAndExpand }, btnUp } });
            }
        }

        void btnSave_Clicked(object sender, EventArgs e)
        {
            try
            {
                for (int i = 0; i < socData.Count; i++)
                {
                    socItemService.UpdateSocPossition(i + 1, inventoryId, socData[i].SOCid);
                }
                Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }
    }
}
