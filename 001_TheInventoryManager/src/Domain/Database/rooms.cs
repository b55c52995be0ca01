using System.ComponentModel;
using SQLite;

namespace TheInventoryManager.Domain.Local
{
    /// <summary>
    /// Dictionary of room names, separate from the per-inventory invrooms table.
    /// </summary>
    public class rooms : INotifyPropertyChanged
    {
        /// <summary>
        /// Repository of dictionary room names e.g. bedroom, kitchen, living room
        /// </summary>

        [PrimaryKey, NotNull, AutoIncrement]
        public int r_id { get; set; }

        public string RoomName { get; set; }

        // Screen-only members of AddRoomPage's +/- counters; not stored.
        [Ignore]
        public int roomIndex { get; set; }
        [Ignore]
        public int roomCnt { get; set; }
        [Ignore]
        public int No_Of_Index { get; set; }
        string roomCount;
        [Ignore]
        public string RoomCount
        {
            get { return roomCount; }
            set { roomCount = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("RoomCount")); }
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
