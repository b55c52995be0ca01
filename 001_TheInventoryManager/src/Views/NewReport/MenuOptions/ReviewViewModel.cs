/*
 * Loads what the review page shows for one room and tells the page to draw it. GetRoomLabelByInvId
 * builds the room list, appending the cleaning and maintenance pseudo-rooms when the report has
 * such entries, and settles on a room label. It then fetches that room's entries and calls back
 * into the page to render them. Last it sets the no-records and delete flags, which the page reads
 * afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TheInventoryManager.Domain.Local;
using TheInventoryManager.Resource;
using TheInventoryManager.Services;
using TheInventoryManager.Utility;
using Xamarin.Forms;

namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    /// <summary>
    /// What the review shows for one room: its items, or the cleaning / maintenance entries of
    /// the report, which appear as the rooms "Cleaning Schedule" and "Maintenance".
    /// </summary>
    public class ReviewViewModel
    {
        readonly ReviewPage page;
        readonly RoomService roomService = new RoomService();

        public List<invrooms> invRooms { get; set; } = new List<invrooms>();
        public List<invdata> invDatas { get; set; } = new List<invdata>();
        public List<invdata> cleaningData { get; set; } = new List<invdata>();
        public List<invdata> maintenanceData { get; set; } = new List<invdata>();
        public string roomLabel { get; set; }
        public string roomName { get; set; }
        public string drpRoomLabel { get; set; }
        public string lblNoRecords { get; set; }
        public bool IsLblNoRecords { get; set; }
        public bool IsDeleteVisible { get; set; }
        public Point itemScroolPosition { get; set; }

        public ReviewViewModel(ReviewPage page)
        {
            this.page = page;
        }

        /// <summary>
        /// Loads the report's rooms and shows roomLabel's entries (the first room when it is empty).
        /// </summary>
        public void GetRoomLabelByInvId(int inventoryId, string roomLabel, Point scrollPosition)
        {
            invRooms = roomService.GetAllRoomLabelByInvId(inventoryId);
            // The action type is passed as the enum's GetHashCode value: as a string for this
            // count and as an int for the list queries below. The pseudo-room is added only when
            // the count is above zero.
            if (roomService.GetCleaningAndMaintenance(inventoryId, BasicDictionaryType.CleaningSchedule.GetHashCode().ToString()) > 0)
                invRooms.Add(new invrooms { InventoryID = inventoryId, RoomLabel = "Cleaning Schedule", RoomName = "Cleaning Schedule" });
            if (roomService.GetCleaningAndMaintenance(inventoryId, BasicDictionaryType.MaintenanceSchedule.GetHashCode().ToString()) > 0)
                invRooms.Add(new invrooms { InventoryID = inventoryId, RoomLabel = "Maintenance", RoomName = "Maintenance" });

            // Example: with rooms [Kitchen, Lounge] and an empty roomLabel, both roomLabel and
            // drpRoomLabel become Kitchen; with no rooms at all they become null.
            this.roomLabel = drpRoomLabel = string.IsNullOrEmpty(roomLabel) ? invRooms.Select(x => x.RoomLabel).FirstOrDefault() : roomLabel;
            // Takes the RoomName of the first room whose label matches; for the pseudo-rooms it
            // equals the label, and it is null when no room matches.
            roomName = invRooms.Where(x => x.RoomLabel == this.roomLabel).Select(x => x.RoomName).FirstOrDefault();
            itemScroolPosition = scrollPosition;

            List<invdata> shown;
            // The branch chooses both the query and the renderer: pseudo-rooms go through the
            // page's cleaning and maintenance builder, real rooms go through ShowItems via
            // CustomDesign.
            if (this.roomLabel == "Cleaning Schedule")
            {
                shown = cleaningData = roomService.GetAllActionsByInventoryId(inventoryId, BasicDictionaryType.CleaningSchedule.GetHashCode());
                lblNoRecords = ResourceMessage.strNoCleaningItems;
                CustomDesignForCleaningAndMaintenance(cleaningData, BasicDictionaryType.CleaningSchedule.GetHashCode());
            }
            else if (this.roomLabel == "Maintenance")
            {
                shown = maintenanceData = roomService.GetAllActionsByInventoryId(inventoryId, BasicDictionaryType.MaintenanceSchedule.GetHashCode());
                lblNoRecords = ResourceMessage.strNoMaintenanceItems;
                CustomDesignForCleaningAndMaintenance(maintenanceData, BasicDictionaryType.MaintenanceSchedule.GetHashCode());
            }
            else
            {
                shown = invDatas = roomService.GetAllRoomsByInventoryId(inventoryId, this.roomLabel);
                lblNoRecords = "No Items available in this room!";
                CustomDesign(invDatas);
            }
            // These flags are set after rendering, so the page must read them only after this call
            // returns, as OnAppearing does; the two flags are always opposite.
            IsLblNoRecords = shown.Count == 0;
            IsDeleteVisible = shown.Count > 0;
        }

        public Task CustomDesign(List<invdata> items)
        {
            page.ShowItems(items);
            return Task.CompletedTask;
        }

        public Task CustomDesignForCleaningAndMaintenance(List<invdata> items, int actionType)
        {
            return page.CustomDesignForCleaningAndMaintenance(items, actionType);
        }
    }
}
