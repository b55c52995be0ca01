namespace TheInventoryManager.Views.Popup.ProgressPopup
{
    /// <summary>Which export ExportProgressPopupPage runs: 0 uploads the report, 1 completes it.</summary>
    public enum ProcessPhoto { Upload = 0, Completed = 1 }

    /// <summary>The ReportProgress codes of ExportProgressPopupPage's worker.</summary>
    public enum ProggressState { connectionError = 1, ResultUplodMessage, CompleteUpload, Data, PathPhotos, Photo, Photo_RetryingAttempt, RetryingAttempt, RetryingClear, VideoPaths, Video_Processing }
}
