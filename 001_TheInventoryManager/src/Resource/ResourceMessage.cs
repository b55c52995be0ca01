/*
 * Holds the user-facing text for alerts, prompts, titles and validation messages, plus a few
 * folder and file names, as public static string fields read by name. The fields are neither const
 * nor readonly, so any code can replace a value at run time, and every reader after that sees the
 * new text. All values are set once, when the type is first used; the ones built with
 * Environment.NewLine take the running platform's line break at that moment. Several entries are
 * fragments with a leading or trailing space or an open quote, meant to be joined with other text.
 */
namespace TheInventoryManager.Resource
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Resource message.
    /// </summary>
    public class ResourceMessage
    {
        #region variable declaration

        /// <summary>
        /// Backup and restore outcomes, each a complete sentence that is shown as it stands with
        /// nothing joined to it.
        /// </summary>
        public static string dictAddSuccess = "Dictionary backup has finished";
        public static string dictNotAdd = "Dictionary could not backup";
        public static string dicStored = "Dictionary has been restored";
        /// <summary>
        /// Success and failure texts often come in pairs like this one and the next, so a wording
        /// change to one usually calls for the matching change to the other.
        /// </summary>
        public static string deleteItem = "Item has been deleted";
        public static string noDeleteitem = "Item could not be deleted";
        public static string imgUploaded = "Image has been uploaded";
        public static string logDetailSaved = "Login details have been saved";
        public static string logNotSaved = "Login details could not be saved";
        public static string rptCompleted = "Export Complete";
        public static string rptUploaded = "Report has been uploaded";
        public static string rptNotComplete = "Report could not be completed";
        public static string rptNotUpload = "Report could not be uploaded";
        public static string keyExcSaved = "Key saved";
        public static string keyExcUpdated = "Key updated";
        /// <summary>
        /// Holds exactly the same text as imgUploaded, but as a separate field, so reassigning one
        /// leaves the other unchanged.
        /// </summary>
        public static string MyProperty = "Image has been uploaded";
        /// <summary>
        /// The leading space marks this as a tail to append after a name: "Gas" + mtrSaved reads
        /// "Gas meter details have been saved".
        /// </summary>
        public static string mtrSaved = " meter details have been saved";
        /// <summary>
        /// Same tail pattern as mtrSaved: "Water" + mtrDelete reads "Water meter has been deleted".
        /// </summary>
        public static string mtrDelete = " meter has been deleted";
        public static string sOCDelete = "SOC item has been deleted";
        public static string sOCNotDelete = "SOC item could not be deleted";
        public static string tempDelete = "Template item has been deleted";
        public static string unableDelete = "You are unable to delete the last item in the section";
        public static string roomCopied = "Room has been copied";
        public static string itemSaved = "Item Saved";
        public static string photoSaved = "Photo has been saved";
        /// <summary>
        /// Another tail with a leading space, worded generally enough to follow any item name, e.g.
        /// "Note 1" + deleteSMS reads "Note 1 has been deleted".
        /// </summary>
        public static string deleteSMS = " has been deleted";
        public static string noteAdd = "Note text has been added.";
        public static string imgStored = "Image has been stored.";
        public static string imgDeleted = "Photo has been removed.";
        public static string imgNotDeleted = "Photo could not be removed!";
        public static string sOCUpdated = "SOC item has been updated";
        public static string sOCSaved = "SOC item has been saved";
        public static string dbSubmited = "Database has been submited";
        public static string logSubmited = "Report log has been submited";
        public static string noLog = "No report log exist.";
        public static string dbComplete = "Upload Complete";
        public static string prefSaved = "Preferences Saved";
        public static string rptDownloaded = "Report has been downloaded";
        public static string rcdDeleted = "Record has been deleted";
        public static string rptConverted = "Report has been converted";
        public static string emailSend = "Email has been send";
        public static string emailDraft = "Email has been saved as draft";
        /// <summary>
        /// One of two wordings for wrong sign-in details; incorrectCredential further down carries
        /// the other, and they are independent fields.
        /// </summary>
        public static string CredeNotFound = "Incorrect Email address or Password";
        public static string dictSelection = "Dictionary selection is mandatory";
        public static string noDiscBackUp = "No dictionary backup available";
        public static string checkIntenet = "Please check your internet connection.";
        public static string accLockout = "Your account is locked out";
        public static string accExpired = "Your account has expired";
        public static string credentialNotStored = "Email address or Password could not be stored";
        /// <summary>
        /// From here the required-field texts each name one missing input and are shown whole, with
        /// nothing appended.
        /// </summary>
        public static string requiredUsername = "Email address is required";
        public static string requiredPassword = "Password is required";
        public static string requiredPostcode = "Postcode is required";
        public static string requiredTenent = "Tenant name is required";
        public static string requiredDescription = "Description is required";
        public static string rptNotEdited = "Report could not be edited";
        public static string requiredMeterAcc = "Meter accessibility is required";
        public static string requiredRoomSelection = "Room selection is required";
        public static string requiredItemDescription = "Item/Description field is required";
        public static string requiredTypeName = "Please select the section type.";
        public static string requiredAddress1 = "Address 1 is required";
        public static string requiredPrepared = "Prepared by is required.";
        public static string noSection = "No section available";
        public static string requiredNote = "Note is required";
        public static string itemExist = "Item name already exist";
        public static string requireditemName = "Item name is required";
        public static string requiredSectionName = "Section name is required";
        public static string existsectionName = "This section name already exist. Please enter different name.";
        public static string processing = "Processing...";
        public static string equiredRoom = "Room name is required";
        public static string existName = "This name is use. Please choose a different one";
        public static string incorrectCredential = "Your username or password is incorrect";
        public static string errorSavingOnDb = "There was a problem saving your database to our server";
        public static string errorSaveVideoFile = "There was a problem saving your video file to our server";
        public static string errorLargeFile = "The file that you are trying to upload is too large";
        public static string dbNotUploaded = "The database was not fully uploaded. Please try again";
        public static string notBackUpDb = "Could not backup database, Please try again later";
        public static string notUploadVideo = "Could not upload, Please try again later";
        public static string requiredSuppotedCode = "Support code is required";
        public static string inCorrectCode = "Incorrect Code";
        public static string noReport = "No reports found";
        public static string requiredSearch = "Search criteria is required";
        public static string noCamera = "No camera available";
        public static string atleastOneRoom = "At least one room is necessary to open the Review";
        public static string existNote = "This note already exists";
        public static string requiredQuestion = "Question is mandatory";
        public static string doNotSaved = "Question could not be saved";
        public static string savedQuest = "Question has been saved";
        public static string requiredAnswer = "No content in answer field.";
        public static string dictionaryAdd = "Dictionary text has been added.";
        public static string existdictionary = "This already exists in dictionary.";
        public static string noFlashAvailable = "No flash available on this device.";
        public static string noCameraPermission = "Need camera permission to access to your photos.";
        public static string permissionDenied = "Permission denied. Cannot continue, try again.";
        public static string syncDataComplete = "The data sync process has been completed";
        public static string connectionFail = "Unable to connect with the server. Please try again later.";
        public static string reportExist = "This report is already on the device";
        /// <summary>
        /// Interpolated so the two sentences split onto separate lines using the platform line
        /// break fixed when the type initialises; the curly quotes are part of the text.
        /// </summary>
        public static string noRoomFound = $"To add rooms to this report{Environment.NewLine}Please press the ‘Add Room’ button below.";
        /// <summary>
        /// From here the values turn into short labels, menu headings and picker titles rather than
        /// full sentences.
        /// </summary>
        public static string comments = "Comments";
        public static string keyType = "Key Type";
        public static string addPhoto = "Add Photo";
        public static string option = "Option";
        public static string Edit = "Edit";
        public static string Delete = "Delete";
        public static string confirmationMessage = "Are you sure you want to delete this item?";
        public static string supplier = "Supplier";
        public static string IMAcc = "Is meter accessible?";
        public static string interiorComments = "Interior Comments";
        public static string exteriorComments = "Exterior Comments";
        public static string genralComments = "General Comments";
        public static string itemDescription = "Select Item/Description";
        public static string selectColor = "Select Colour";
        public static string selectConditions = "Select Conditions";
        public static string selectExtent = "Select Extent";
        public static string selectProperty = "Select Property";
        /// <summary>
        /// The trailing " - " expects a name after it: menuOption + "Kitchen" reads "Menu -
        /// Kitchen".
        /// </summary>
        public static string menuOption = "Menu - ";
        public static string selectSection = "Select Section";
        /// <summary>
        /// Same prefix pattern as menuOption: roomOption + "Bedroom 1" reads "Room options -
        /// Bedroom 1".
        /// </summary>
        public static string roomOption = "Room options - ";
        public static string itemEntries = "Item Entries";
        public static string selectItem = "Select Item";
        public static string selectComments = "Select Comment";
        /// <summary>
        /// Ends with a colon and space so an identifier can follow directly: reportId + "1024"
        /// reads "Report ID: 1024".
        /// </summary>
        public static string reportId = "Report ID: ";
        public static string UnSavedTitle = "Unsaved Changes";
        public static string selectNote = "Select Note";
        public static string meterType = "Meter type";
        public static string selectCategory = "Select Category";
        public static string selectRoom = "Select Room";
        public static string selectOption = "Select Option";
        public static string selectType = "Select Type";
        public static string selectDatabase = "Select Database";
        public static string selectMeter = "Select Meter";
        public static string selectQty = "Select Qty";
        public static string confirm = "Confirm?";
        /// <summary>
        /// Trailing space leaves room for a noun, e.g. DeleteTitle + "Room" reads "Delete Room".
        /// </summary>
        public static string DeleteTitle = "Delete ";
        public static string logout = "Logout";
        public static string alert = "Alert";
        public static string completeReport = "Complete";
        public static string uploadReport = "Store template for later use";
        public static string deleteKeyExchange = "Delete Key";
        public static string notification = "Notification";
        public static string confirmation = "Confirmation";
        public static string deleteMeter = "Delete Meter";
        public static string deleteItems = "Delete Item";
        /// <summary>
        /// Both this and the next entry end in " - " so the section or room name is appended to
        /// form a dialog title.
        /// </summary>
        public static string deleteCurrSection = "Delete Current Section - ";
        public static string deleteRoom = "Delete Room - ";
        public static string deletePhoto = "Delete Photo";
        public static string deleteReport = "Delete Report";
        public static string confirmDelete = "Confirm Delete";
        public static string localReport = "Local Report";
        public static string deleteAlarm = "Delete Alarm";
        public static string confirmMessage = "Do you want to really exit?";
        public static string logoutMessage = "Do you really want to logout?";
        /// <summary>
        /// Two Environment.NewLine values in a row leave one blank line between the paragraphs; the
        /// 30 days is literal text and is not tied to any value in this class.
        /// </summary>
        public static string completeReportMessage = "By completing this report, a PDF will be generated and available to edit/download via the website." + Environment.NewLine + Environment.NewLine + "(You have 30 days to make any changes to the report via your online account)";
        /// <summary>
        /// Built the same way as completeReportMessage, with one blank line before the closing
        /// sentence.
        /// </summary>
        public static string uploadReportMessage = "Upload the report data and photos to the server." + Environment.NewLine + Environment.NewLine + "No PDF will be created";
        /// <summary>
        /// Ends with an opening double quote, so whatever appends the name must also close the
        /// quote, e.g. adding Kitchen and then "?" with a closing quote gives: Are you sure you
        /// want to delete the "Kitchen"?
        /// </summary>
        public static string deleteMessage = "Are you sure you want to delete the \"";
        /// <summary>
        /// Trailing space expects a count or noun next, e.g. + "3 photos?" reads "Are you sure you
        /// want to delete selected 3 photos?".
        /// </summary>
        public static string deletePhotoMessage = "Are you sure you want to delete selected ";
        public static string deleteKeyMessage = "Are you sure you want to delete this key?";
        public static string deleteRecord = "Are you sure you want to delete this record?";
        /// <summary>
        /// This and the next three entries ask the same replace-or-append question for item,
        /// colour, condition and extent picks.
        /// </summary>
        public static string appendRelace = "Selected Item must be Replace or Append?";
        public static string appendReplaceColor = "Selected Color must be Replace or Append?";
        public static string appendReplaceCondition = "Selected Condition must be Replace or Append?";
        public static string appendReplaceExtent = "Selected Extent must be Replace or Append?";
        public static string deleteSection = "Are you sure you want to delete the currently selected section?";
        public static string dltPhoto = "Are you sure want to delete this photo?";
        public static string dltMessage = "Are you sure you want to delete the selected reports?";
        public static string reportConfirmMessage = "The report has Not been Exported, are you sure?";
        public static string saveConfirmMessage = "Would you like to save your changes?";
        public static string dictioanryIntruct = "Please select one to add dictionary:";
        /// <summary>
        /// Trailing space so a report name or number can follow: + "1024" reads "Please confirm
        /// deletion of report 1024".
        /// </summary>
        public static string deleteConfirmation = "Please confirm deletion of report ";
        public static string convertLocalMessage = "The report you are converting from has not been exported.A comparison will not be included in the PDF and you will not get a Check Out Summary either.";
        public static string strInsruction = "Please do not close this box until the database upload has complete";
        /// <summary>
        /// strProcess and strWaitProcess differ only by the final full stop; they are separate
        /// fields and can be changed independently.
        /// </summary>
        public static string strProcess = "Please wait while we upgrade your database.";
        public static string strProcessComplete = "Database upgrade complete";
        public static string strProcessNotComplete = "Database did not upgrade";
        public static string strWaitProcess = "Please wait while we upgrade your database";
        public static string strWaitProcessData = "Please wait until the data has loaded.";
        public static string strDelete = "Are you sure you want to delete all the answers?";
        public static string noCategory = "You do not currently have any sections. Please select the menu button and select the Add Section option to create a new section.";
        public static string strAppUpdate = "There is a new version of TIM available. Would you like to update now?";
        public static string strPermissionDenied = "Permissions Denied, Unable to take a photo.";
        public static string strOfflineWorking = "Working offline";
        public static string strDeleteReport = "The items listed below have NOT been exported, please tick the items you're sure you want to permanently delete.";
        public static string strUpdateLogin = "Please update your login details.";
        public static string loginConfirm = "Login Details";
        public static string strDeleteAlarm = "Are you sure you want to delete this Alarm?";
        /// <summary>
        /// Identical text to noFlashAvailable; editing one does not change the other.
        /// </summary>
        public static string strNoFlash = "No flash available on this device.";
        public static string strUnSupportFlashMode = "Flash mode could not supported by device.";
        /// <summary>
        /// The 20 lives only inside this sentence, with no constant here behind it, so a different
        /// limit needs this text edited by hand.
        /// </summary>
        public static string strMaxPhotoSelection = "A maximum of 20 photos can be selected.";
        public static string strNoPhotoFound = "No photo found.";
        /// <summary>
        /// Same as strMaxPhotoSelection: the 20 here and the 100 in the next entry are literal text
        /// only.
        /// </summary>
        public static string str20Length = "A maximum of 20 characters can be inserted.";
        public static string str100Length = "A maximum of 100 characters can be inserted.";
        public static string strNoCamPermission = "Need Camera permission to take photos.";
        public static string strNoGallaryPermission = "Need Storage permission to access to your photos.";
        public static string strDownloadingDbError = "Something went wrong. While downloading the database file. Please try again.";
        public static string strDbNotExits = "The database file does not exist on the server.";
        public static string strRestoredDbSuccess = "The database has been restored to local storage.";
        /// <summary>
        /// Parallel to strInsruction, worded for the restore direction instead of upload.
        /// </summary>
        public static string strDownloadNote = "Please do not close this box until the database restore has complete";
        public static string strNotFound = "The server could not found. Please try again after some time.";
        /// <summary>
        /// Dialog titles for the two database transfers, paired with dbComplete and
        /// strRestoreDbComplete for their finish messages.
        /// </summary>
        public static string strDbUploadTitle = "Upload";
        public static string strDbRestoreTitle = "Restore";
        public static string strRestoreDbComplete = "Restore Complete";
        /// <summary>
        /// Lower case with no subject and no leading space, so any name placed before it needs its
        /// own space: "Alarm 2" + " " + strDeletedAlarm reads "Alarm 2 deleted successfully".
        /// </summary>
        public static string strDeletedAlarm = "deleted successfully";
        public static string strAlarmAdded = "Alarm has been added";
        public static string noIssueFound = "No record found";
        /// <summary>
        /// Holds the same text as requiredIssueTitle on the next line, kept as separate fields.
        /// </summary>
        public static string requiredTitle = "Title field is required";
        public static string requiredIssueTitle = "Title field is required";
        public static string requiredIssueNote = "Fault detail is required";
        public static string strIssueDraftAdded = "Issue has been saved";
        public static string deleteIssueMessage = "Are you sure you want to delete this issue?";
        public static string strNoCleaningItems = "No Cleaning items please add entries to existing items in your existing rooms";
        public static string strNoMaintenanceItems = "No Maintenance items please add entries to existing items in your existing rooms";
        public static string deleteReviewItemMessage = "Are you sure you want to delete ";
        public static string itemPhotosUnavailable = "Currently, Could not get the photos with this item! Please try again later.";
        public static string requiredLocation = "Location is required";
        /// <summary>
        /// A composite format string, to be filled by string.Format:
        /// string.Format(AlarmSectionNotFound, "Smoke alarm") gives "No alarm section found to move
        /// Smoke alarm.". Calling string.Format with no argument throws FormatException, and
        /// showing it unformatted leaves "{0}" visible.
        /// </summary>
        public static string AlarmSectionNotFound = "No alarm section found to move {0}.";
        /// <summary>
        /// From here to strDbFileName the values are directory and file names rather than messages;
        /// the file names already include their .txt and .db extensions, so none should be added.
        /// </summary>
        public static string strLogDirectoryName = "TimLog";
        public static string strLogFileName = "TimReportLog.txt";
        public static string strDbDirectoryName = "RestoreDatabase";
        public static string strDbFileName = "TIMDATA.db";
        /// <summary>
        /// Button labels for yes/no confirmation dialogs, kept here so every prompt shares the same
        /// wording.
        /// </summary>
        public static string AlertConfimYes = "Yes";
        public static string AlertConfimNo = "No";
        public static string tims = "TIMS";
        #endregion variable declaration

    }
}
