/*
 * A popup page that lets the user rename one room of an inventory, starting from the room's
 * current label. The Save button and the entry's Completed event both call RenameRoom. RenameRoom
 * rejects empty text and may first add a "Meter Cupboard" room record. It then checks the trimmed
 * name for duplicates, renames through RoomService, closes the popup and raises isRefresh. The
 * close button and the close label also close the popup and raise isRefresh. The speech button
 * adds dictated text to the entry, and every handler logs exceptions through FileManager and shows
 * their message.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TheInventoryManager.DependencyServices;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using TheInventoryManager.Views.Popup.Speak;

namespace TheInventoryManager.Views.Popup.Room
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RenameRoomPopupPage : PopupPage, IDisposable
    {
        /// <summary>
        /// Raised after every close path, including plain dismissal, so the opener can reload its
        /// room list.
        /// </summary>
        public event EventHandler isRefresh;
        RoomService roomService = new RoomService();
        /// <summary>
        /// Scopes every RoomService lookup and write in this page.
        /// </summary>
        int inventoryId;
        /// <summary>
        /// Text shown in the entry for editing, and also passed to RoomService.RenameRoom.
        /// </summary>
        string roomLabel;
        /// <summary>
        /// Passed to the service as the room being renamed, and compared with "Meter Cupboard" in
        /// RenameRoom.
        /// </summary>
        string roomName;
        public RenameRoomPopupPage(int inventoryId, string roomLabel, string roomName)
        {
            InitializeComponent();
            this.inventoryId = inventoryId;
            this.roomLabel = roomLabel;            
            this.roomName = roomName;
            // Suggestions are on only until the entry first gets focus, when the focus handler
            // swaps in a keyboard with word capitalization alone.
            txtRenameRoom.Keyboard = Keyboard.Create(KeyboardFlags.Suggestions | KeyboardFlags.CapitalizeWord);
            txtRenameRoom.Focused += TxtRenameRoom_Focused;
        }

        private void TxtRenameRoom_Focused(object sender, FocusEventArgs e)
        {
            txtRenameRoom.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeWord);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so text the user typed is reset to the original label if
            // the page reappears.
            txtRenameRoom.Text = roomLabel;
        }
        /// <summary>
        /// Returning false stops a tap outside the popup from closing it, so only the close
        /// controls dismiss it.
        /// </summary>
        protected override bool OnBackgroundClicked() { return false; }
        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Shrinks the content to zero at once, then grows it to full size over 500 ms with a
        /// bounce.
        /// </summary>
        public async void AnnimationIn()
        {
            try
            {
                await Content.ScaleTo(0, 0, Easing.Linear);
                await Content.ScaleTo(1, 500, Easing.BounceOut);
            }
            catch (Exception exc)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + exc.ToString());
                Common.DisplayErrorMessage(exc.Message);
            }
        }

        async void bntClose_Clicked(object sender, EventArgs e)
        {
            try
            {

                // Pulses the button to 1.1 and back, 100 ms each, before closing.
                await bntClose.ScaleTo(1.1, 100, Easing.Linear);
                await bntClose.ScaleTo(1, 100, Easing.Linear);
                PopupService.ClosePopup();
                isRefresh(this, EventArgs.Empty);
            }
            catch (Exception exc)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + exc.ToString());
                Common.DisplayErrorMessage(exc.Message);
            }
        }

        async void btnSave_Clicked(object sender, EventArgs e)
        {
            try
            {
                await btnSave.ScaleTo(1.1, 100, Easing.Linear);
                await btnSave.ScaleTo(1, 100, Easing.Linear);
                // RenameRoom is synchronous and handles its own exceptions.
                RenameRoom();
            }
            catch (Exception exc)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + exc.ToString());
                Common.DisplayErrorMessage(exc.Message);
            }
        }

        void lblClosePopup_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Closes at once with no button animation.
                PopupService.ClosePopup();
                isRefresh(this, EventArgs.Empty);
            }
            catch (Exception exc)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + exc.ToString());
                Common.DisplayErrorMessage(exc.Message);
            }
        }

        void TxtRenameRoom_Completed(object sender, EventArgs e)
        {
            try
            {
                // Pressing return in the entry takes the same path as the Save button.
                RenameRoom();
            }
            catch (Exception exc)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + exc.ToString());
                Common.DisplayErrorMessage(exc.Message);
            }
        }

        public void RenameRoom()
        {
            try
            {
                // Only null or empty text is rejected here, so whitespace-only text passes and is
                // trimmed to an empty name in the steps below.
                if (string.IsNullOrEmpty(txtRenameRoom.Text))
                {
                    Common.DisplayInfoTopMessage(Resource.ResourceMessage.equiredRoom);
                }
                else
                {
                    #region Issue fix Meta Cupboard and Meta Details
                    // Runs only when the original room name is exactly "Meter Cupboard".
                    if (roomName == "Meter Cupboard")
                    {
                        List<invdata> allInvData = roomService.GetAllInvDataByInvIdRoomName(this.inventoryId, roomName);
                        if (allInvData.Count > 0)
                        {
                            // Looks for the first data row of that room in the "Meter Details"
                            // section.
                            var metaData = allInvData.Where(x => x.RoomName == roomName && x.SectionName == "Meter Details").FirstOrDefault();
                            if (metaData != null && metaData.item_id > 0)
                            {
                                // Adds a "Meter Cupboard" room with order 0 only when a Meter
                                // Details row with a positive item_id exists and the service finds
                                // no such room. This happens before the duplicate check, so the
                                // record stays even if the rename is then refused.
                                if (!roomService.IsExistMeterCupboardRoom(this.inventoryId, roomName))
                                {
                                    var invRooms = new invrooms();
                                    invRooms.InventoryID = inventoryId;
                                    invRooms.RoomName = "Meter Cupboard";
                                    invRooms.RoomLabel = "Meter Cupboard";
                                    invRooms.RoomOrder = 0;
                                    roomService.SaveInvRooms(invRooms);
                                }
                            }
                        }
                    }
                    #endregion Issue fix Meta Cupboard and Meta Details
                    // Uses the trimmed text and passes the current name to the service. For
                    // example, entering " Kitchen 2 " checks "Kitchen 2".
                    if (roomService.IsExistRoomName(this.inventoryId, txtRenameRoom.Text.Trim(), this.roomName))
                    {
                        Common.DisplayInfoTopMessage(Resource.ResourceMessage.existName);
                    }
                    else
                    {
                        // If the service returns false, no message is shown and the popup stays
                        // open.
                        if (roomService.RenameRoom(txtRenameRoom.Text.Trim(), this.inventoryId, this.roomLabel, this.roomName))
                        {
                            PopupService.ClosePopup();
                            isRefresh(this, EventArgs.Empty);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + exc.ToString());
                Common.DisplayErrorMessage(exc.Message);
            }
        }

        async void btnSpeech_Clicked(object sender, EventArgs e)
        {
            try
            {
                string speechText = string.Empty;
                await btnSpeech.ScaleTo(1.1, 100, Easing.Linear);
                await btnSpeech.ScaleTo(1, 100, Easing.Linear);

                // On platforms other than iOS, recognition is awaited inline through the
                // dependency service.
                if (Device.OS != TargetPlatform.iOS)
                {
                    speechText = await DependencyService.Get<ISpeechRecognition>().VoiceRecognize();
                    // Text that contains non-whitespace characters gets the speech appended. Empty
                    // or whitespace-only text is replaced by it.
                    if (!string.IsNullOrEmpty(txtRenameRoom.Text) && !string.IsNullOrWhiteSpace(txtRenameRoom.Text))
                        txtRenameRoom.Text += speechText;
                    else
                        txtRenameRoom.Text = speechText;
                }
                else
                {
                    // On iOS the result comes back later from SpeakPopupPage. Its isRefresh sender
                    // is read as the recognized string, and the same append-or-replace rule is
                    // applied.
                    SpeakPopupPage speakpage = new SpeakPopupPage();
                    PopupNavigation.PushAsync(speakpage, true);
                    speakpage.isRefresh += (s, e1) =>
                    {
                        speechText = s as string;
                        if (!string.IsNullOrEmpty(txtRenameRoom.Text) && !string.IsNullOrWhiteSpace(txtRenameRoom.Text))
                            txtRenameRoom.Text += speechText;
                        else
                            txtRenameRoom.Text = speechText;
                    };
                }
            }
            catch (Exception exc)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + exc.ToString());
                Common.DisplayErrorMessage(exc.Message);
            }
        }

        public void Dispose()
        {
            // The page holds no resources of its own; Dispose only forces a garbage collection
            // across all generations.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
