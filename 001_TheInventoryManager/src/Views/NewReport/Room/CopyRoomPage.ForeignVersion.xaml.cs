using System;
using System.Linq;
using Rg.Plugins.Popup.Pages;
using GalmeVo.Classes;
using GalmeVo.Modals;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalmeVo.Extention;
using System.Timers;
using System.Xml.Serialization;
using System.Net.Http;

namespace GalmeVo.Views.NewReport.Room
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CopyRoomPage : ContentPage, IDisposable
    {
        User user;
        int selectedPosition;
        string label;
        string roomLabel;
        public CopyRoomPage (User user , int selectedPosition, string label , string roomLabel)
		{
			InitializeComponent ();
            this.user = user;
            this.selectedPosition = selectedPosition;
            this.label = label;
            this.roomLabel = roomLabel;
            lblRoomLabelName.Text = roomLabel;
            drpRoomLabel.ItemsSource = labels;
            drpRoomLabel.Title = label;

        }
        Double growthfact;

        private void btnBack_Clicked(object sender, System.EventArgs e)
        {
            Navigation.PopAsync();
        }
       

        private void BtnNext_Clicked(object sender, EventArgs e)
        {
            // The header is hidden and the option footer shown before measuring, so the
            // measurement covers the content that will actually appear.
            stkHeader.IsVisible = false;
            stkFooter.IsVisible = true;
            // The grid is measured against the screen width with unbounded height. This gives its
            // natural size before any scaling.
            var height = grdRoomItems.Measure(App.ScreenWidth, Double.PositiveInfinity).Request.Height;
            var width = grdRoomItems.Measure(App.ScreenWidth, Double.PositiveInfinity).Request.Width;
            if (height > 0 && width > 0)
            {

                // Scaling only happens when the measured grid overflows the screen in either
                // direction. A grid that already fits keeps scale 1 and no translation.
                if (width > App.ScreenWidth || height > App.ScreenHeight)
                {
                    // Leaves 20 units of horizontal margin and 200 vertical units for the header
                    // and footer. The smaller factor is used so both dimensions fit. For example,
                    // a 800x1200 grid on a 400x800 screen gives 380/800 = 0.475 and 600/1200 =
                    // 0.5, so the factor is 0.475.
                    var widthfact = (App.ScreenWidth-20) / width;
                    var heightfact = (App.ScreenHeight-200) / height;
                    var fact = Math.Min(widthfact, heightfact);
                    grdRoomItems.Scale = fact;
                    // Scale shrinks around the centre, so the grid is shifted up and sideways to
                    // move it back toward the top-left. With the numbers above, X = -(800 - 380) /
                    // 2 = -210.
                    grdRoomItems.TranslationY = -(height*fact) / 1.5;
                    grdRoomItems.TranslationX = -((width) - (width *fact))/2;
                    grdRoomItems.VerticalOptions = LayoutOptions.StartAndExpand;
                    grdRoomItems.HorizontalOptions = LayoutOptions.Start;

                    // This is the inverse of the applied scale, about 2.105 in the example. The
                    // fact is always positive, so the Max with 0 never changes the result.
                    growthfact = Math.Max((1 / fact), 0);

                }

                grdRoomItems.IsVisible = true;
            }
        }

        public void chkCondition_Check(object sender, EventArgs e)
        {
            // The whole option row carries a tap recognizer, so tapping it flips the checkbox.
            chkCondition.IsChecked =! chkCondition.IsChecked;
        }

        public void chkExtend_Check(object sender, EventArgs e)
        {
            chkExtend.IsChecked = !chkExtend.IsChecked;
        }
        public void btn_Check(object sender, EventArgs e)
        {
            imgCheck.IsChecked = !imgCheck.IsChecked;
        }

        private void btnRoomLabel_Clicked(object sender, EventArgs e)
        {
            drpRoomLabel.Focus();
        }

        private void drpRoomLabel_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        public void btnCopy_Clicked(object sender, EventArgs e)
        {

            if (Navigation.NavigationStack.Count > 0)
            {
                // This picks the first page on the navigation stack whose type name contains
                // "RoomPage" and casts it. The cast throws if the match is not a RoomPage.
                var page = Navigation.NavigationStack.FirstOrDefault(x => x.GetType().Name.Contains(@"RoomPage"));
                if (page != null)
                {
                    RoomPage roomPage = (RoomPage)page;
                    User currentUser = roomPage.user;
                    GalmeVo.Classes.Room room = roomPage.currentRoom;
                    // SendRoomCopyNotification is async void. It returns at its first await, so
                    // the indicator below appears while the request is still running. Any
                    // exception from the request cannot be caught here.
                    SendRoomCopyNotification(room,currentUser);
                    loading.IsVisible = true;
                }
            }
        }

        /// <summary>
        /// Builds an HTML summary of the copy and posts it as a notification. It needs
        /// room.ProjectGUID to resolve to a project, because activeProject is dereferenced without
        /// a check.
        /// </summary>
        public async void SendRoomCopyNotification(GalmeVo.Classes.Room room, User currentUser ) {

            var activeProject = roomViewModel.GetProjectWithGuid(room.ProjectGUID);
            string emailBody = NotificationModel.generateNotificationForRoomCopy(room.RoomLabelName, room.RoomLabel,
                                           activeProject.ProjectLabel, "", "", currentUser.FirstName + " " + currentUser.LastName,
                                               "Room", "", "An room has been copied");
            // The generated body is wrapped in a minimal html and body shell before it is sent as
            // the email content.
            var emailContent = @"<html><body>" + emailBody + "</body></html>";

            var xmlResult = await NetworkRequests.PostOrderRequestAsync(getServicesUrl + "general/savenotification",
                    new NotificationModel(0, 0, activeProject.ProjectGUID, room.RoomGUID, "", "", "", "An room has been copied", emailContent,
                     ((GalmeVo.Views.MainTab)App.Current.MainPage).Children[0].GetType().Name == "BuildingsPage" ? currentUser.FirstName + " " + currentUser.LastName : ", GUID: " + currentUser.Id,
                            ((GalmeVo.Views.MainTab)App.Current.MainPage).Children[0].GetType().Name, "", activeProject.ProjectLabel, room.RoomLabel, currentUser.FirstName + " " + currentUser.LastName,
                            currentUser.LastName, currentUser.FirstName, currentUser.CompanyName, "", "Room", "", "An room has been copied"));

        }


        /// <summary>
        /// The string argument carries the toast action. Room naming runs for any non-null sender,
        /// and "undo" additionally removes the current room.
        /// </summary>
        protected async void btn_ButtonClicked(object sender, string e)
        {
            if (sender != null)
            {
                var page = Navigation.NavigationStack.FirstOrDefault(x => x.GetType().Name.Contains(@"RoomPage"));
                if (page != null)
                {
                    RoomPage roomPage = (RoomPage)page;
                    await roomPage.RoomNaming();
                }
            }
            if (e == "undo")
            {
                if (Navigation.NavigationStack.Count > 0)
                {
                    var page = Navigation.NavigationStack.FirstOrDefault(x => x.GetType().Name.Contains(@"RoomPage"));
                    if (page != null)
                    {
                        RoomPage roomPage = (RoomPage)page;
                        GalmeVo.Classes.Room room = roomPage.currentRoom;
                            if (roomPage.roomViewModel.RemoveRoom(room, roomPage.user.Id, roomPage.activeProjectId))
                            {

                                // The sketch, button layout and base room info are reset only
                                // after RemoveRoom reports success, so a failed removal leaves the
                                // screen unchanged.
                                roomPage.skChContainer.ClearSketchData();
                                skBtnLabel = null;
                                roomPage.roomsButtonLayout.Children.Clear();
                                roomPage.SetBasePageRoomInfo(new GalmeVo.Classes.Room(), true);
                            }
                        
                    }
                }
            }

            ((ToastButton)sender).setVisibleFalse();
        }

        private void Image_Clicked(object sender, EventArgs e)
        {
            drpRoomLabel.Focus();
            
        }

            AddTap(roomLabelGrid, btnRoomLabel_Clicked);