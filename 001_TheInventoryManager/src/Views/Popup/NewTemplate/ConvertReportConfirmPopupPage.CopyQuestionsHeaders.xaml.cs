/*
 * Copies data from an existing report onto a new report id held in newInvId, as steps of a report
 * conversion driven by a background worker. One method carries the source inventory's
 * additional-question answers across; the other turns server inspection item headers into local
 * ones. In both, an exception is logged with its full text, shown to the user by message, and
 * turned into a false result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace TheInventoryManager.Views.Popup.NewTemplate {
    public partial class ConvertReportConfirmPopupPage : global::Rg.Plugins.Popup.Pages.PopupPage {

/// <summary>
/// Loads the answers by the source address's InventoryID, points them at newInvId and saves;
/// returns false when no answers exist for the source.
/// </summary>
private async Task<bool> CopyAdditionalQuestions()
{
  bool success = false;
  try
  {
    bool flag = false;
    Domain.Database.InvAdditionalQuestions additionalQuesByInventoryId = this.reportService.GetAdditionalQuesByInventoryId(this.address.InventoryID);
    if (additionalQuesByInventoryId != null)
    {
      additionalQuesByInventoryId.InventoryID = this.newInvId;
      // With imgCommentsCheck unchecked, the evidence answers and the gas, EICR and PAT checks and
      // expiry dates are blanked, so the copy keeps the record but drops those answers.
      if (!this.imgCommentsCheck.IsChecked)
      {
        additionalQuesByInventoryId.EvidenceofPets = string.Empty;
        additionalQuesByInventoryId.Evidenceofsmoking = string.Empty;
        additionalQuesByInventoryId.Evidenceofunauthorisedtenants = string.Empty;
        additionalQuesByInventoryId.GasCertChecked = string.Empty;
        additionalQuesByInventoryId.GasCertExpiryDate = new DateTime?();
        additionalQuesByInventoryId.EICRCertChecked = string.Empty;
        additionalQuesByInventoryId.EICRCertExpiryDate = new DateTime?();
        additionalQuesByInventoryId.PATCertChecked = string.Empty;
        additionalQuesByInventoryId.PATCertExpiryDate = new DateTime?();
      }
      flag = this.reportService.SaveAdditionalQuestion(additionalQuesByInventoryId);
    }
    success = flag;
  }
  catch (Exception ex)
  {
    Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
    Utility.Common.DisplayErrorMessage(ex.Message);
    success = false;
  }
  return success;
}

private async Task<bool> CopyInspectionItemHeaders(DoWorkEventArgs e, List<Domain.Server.InspectionItemHeader> inspectionItemHeaders)
{
  bool status = false;
  try
  {
    // Cancellation is checked once before the loop; it returns true with e.Cancel set, so the
    // caller must read e.Cancel to tell cancellation from success.
    if (this.backgroundWorker.CancellationPending)
    {
      e.Cancel = true;
      return true;
    }
    // An empty header list counts as success.
    if (inspectionItemHeaders.Count<Domain.Server.InspectionItemHeader>() > 0)
    {
      for (int i = 0; i < inspectionItemHeaders.Count<Domain.Server.InspectionItemHeader>(); ++i)
      {
        // Each server header becomes a new local header under newInvId with its fields copied one
        // to one.
        Domain.Local.InspectionItemHeader inspItem = new Domain.Local.InspectionItemHeader();
        inspItem.ReportID = this.newInvId;
        inspItem.ItemName = inspectionItemHeaders[i].ItemName;
        inspItem.SubText = inspectionItemHeaders[i].SubText;
        inspItem.TemplateTypeNumber = inspectionItemHeaders[i].TemplateTypeNumber;
        inspItem.InspectionCategoryID = inspectionItemHeaders[i].InspectionCategoryId;
        inspItem.InspectionCategoryName = inspectionItemHeaders[i].InspectionCategoryName;
        inspItem.ItemPosition = inspectionItemHeaders[i].ItemPosition;
        inspItem.ItemID = inspectionItemHeaders[i].ItemId;
        inspItem.FieldCount = inspectionItemHeaders[i].FieldCount;
        inspItem.InspectionSectionPosition = inspectionItemHeaders[i].InspectionSectionPosition;
        // status is reassigned on every pass, so with three headers the result is the third save's
        // return value.
        status = this.convertReportService.SaveInspItemHeader(inspItem);
      }
    }
    else
      status = true;
  }
  catch (Exception ex)
  {
    Utility.FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
    Utility.Common.DisplayErrorMessage(ex.Message);
    status = false;
  }
  return status;
}
  }
}
