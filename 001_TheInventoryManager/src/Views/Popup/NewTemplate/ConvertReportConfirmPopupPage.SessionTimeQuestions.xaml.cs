
/*
 * Copies the timing rows of the report being converted (looked up by address.InventoryID) into new
 * Session_time rows for the new report (newInvId). Each source row gives one new row, saved
 * through convertReportService. Any exception is logged and shown, and ends the loop.
 */
namespace TheInventoryManager.Views.Popup.NewTemplate
{
    public partial class ConvertReportConfirmPopupPage : PopupPage, IDisposable
    {
        public async Task<bool> ConvertAdditionalQuestions()
        {
            bool isSave = false;
            try
            {
                var session_timeList = convertReportService.GetAdditionalQuestionsListNew(this.address.InventoryID);
                if (session_timeList.Count > 0)
                {
                    Session_time session_time;
                    foreach (var addiQuestion in session_timeList)
                    {
                        session_time = new Session_time();
                        session_time.Cards = 1;
                        session_time.CreateDateTime = DateTime.Now;
                        session_time.DisplayId = newInvId.ToString();
                        // "hh" is the 12-hour clock, so at 14:05:09 the text is "02:05:09" and
                        // DispTime becomes 2 h 5 min 9 s.
                        session_time.DispTime = System.TimeSpan.Parse(DateTime.Now.ToString("hh:mm:ss"));
                        session_time.TotalSecs = Convert.ToInt32(addiQuestion.TotalSecs);
                        session_time.ColumnID = addiQuestion.ColumnID;
                        convertReportService.AddUpdateSessionTime(session_time);
                    }
                }
                // isSave is never changed here and the catch also returns false, so the result is
                // false on every path.
                return isSave;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
                return false;

            }
        }
    }
}
