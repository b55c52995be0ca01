/*
 * Shared enums and a touch-event delegate. Members without an initializer count up from 0 or from
 * the previous value, so Settings runs from CompressPhotos = 0 to Save_path_of_Image = 17.
 */
namespace TheInventoryManager.Utility
{
    public enum Settings
    {
        CompressPhotos,
        AppendReplace,
        StorePhotos,
        QuickCapture,
        DropboxToken,
        AppendTextItem,
        AppendTextColour,
        AppendTextCondition,
        AppendTextExtent,
        Username,
        Password,
        SynchBackupDB,
        IsSyncData,
        UseCustomCamera,
        FixFloEnabled,
        Version,
        Save_Image,
        Save_path_of_Image
    }

    public enum PhotoEnum
    {
        Front_of_Property = 0,
        Rear_of_Property = 1
    }

    public enum AppeReplace
    {
        Default = 0,
        Append_All = 1,
        Replace_All = 2
    }

    public enum Orientation
    {
        Landscape = 1,
        Portrait = 2,
        Unspecified = 3
    }

    public enum InnitialPhotoPage
    {
        PropertyDetails,
        MetersDetails,
        KeyExchange,
        AddRoomItem
    }

    public enum ImageQuality
    {
        Low,
        Normal,
        High,
        /// <summary>
        /// Medium is 3 and High is 2, so a numeric comparison does not rank Medium below High.
        /// </summary>
        Medium,
        Custom
    }

    public enum TextAppendReplace
    {
      Default = 0,
      /// <summary>
      /// No_Option and Default are both 0, so they compare equal and the value 0 may print as
      /// either name.
      /// </summary>
      No_Option = 0,
      Append_All = 1,
      Replace_All = 2
    }

    public delegate void TouchActionEventHandler(object sender, TouchActionEventArgs args);

    public enum ReportLayout
    {
        /// <summary>
        /// Numbering starts at 2, so each value is its layout number plus one; Layout4, for
        /// example, is 5.
        /// </summary>
        Layout1=2,
        Layout2=3,
        Layout3=4,
        Layout4=5,
        Layout5=6,
        Layout6=7

    }

    public enum SignType
    {
        Tenant=1,
        Clerk=2,
        Verifier=3

    }

    public enum DatabaseType
    {
        Local=0,
        Online=1

    }
    public enum BasicDictionaryType
    {
        CleaningSchedule=0,
        MaintenanceSchedule=1,
        FitnessforHumanHabitation=3,
        HHSRS=4
    }

    public enum Order
    {
        Up,
        Down
    }
    public enum categoryName
    {
        FitnessforHumanHabitation,
        /// <summary>
        /// FitnessforHumanHabitation is 0 here and HHSRS jumps to 8, unlike the 3 and 4 they hold
        /// in BasicDictionaryType.
        /// </summary>
        HHSRS=8
    }

    public enum isLogin
    {
        UnApproved = 0,
        IsLockedOut = 1,
        OK = 2
    }

}
