/*
 * Concrete WebUrlEditControl for web link entries, edited in a WebLinkUrlDialog. Its columns are
 * entry, starting URL and database id. Its EditUrlProxy uses the same limit of eight entries as
 * the web access variant. It adds no search URLs to the tokens given to the dialog. It also
 * changes an AdditionalProperty of -1 to 0 before the dialog opens.
 */
using Obnevio.UI;
using static Obnevio.UI.RecordList;
using Obnevio.Workflow.ComponentModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Obnevio.Workflow;

namespace Obnevio.Workflow.Activities.WebUrl.UI
{
  public partial class WebLinkUrlEditControl : WebUrlEditControl
  {
    public WebLinkUrlEditControl()
    {
      InitializeComponent();

      RecordList.AddButtonText = CommonWorkflowSR.Buttons.NewTokenButtonDialog;
      RecordList.DefaultTitle = Resources.WebLink_TokenTitle;
      RecordList.DefaultValues = new object[] { string.Empty, string.Empty, string.Empty};
      RecordList.Subjects = new string[] { CommonWorkflowSR.Formatting.AppendColon(CommonWorkflowStrings.Entry), Resources.WebLink_StartingUrl, Resources.WebLink_DatabaseId};
    }

    protected override string TokenTitle
    {
      get
      {
        return Resources.WebLink_TokenTitle;
      }
    }

    protected override void EditUrlProxy(List<ITokenProxyOptions> existingItems, EntryWebUrlProxy item, Obnevio.UI.RecordList.EditRecordEventArgs e)
    {
      // This writes to the item itself. For Edit that is the row's tag, so the change stays even
      // if the dialog is cancelled.
      if (item.AdditionalProperty == -1)
      {
        item.AdditionalProperty = 0;
      }

      if (e.Action == EditRecordSourceAction.Add || e.Action == EditRecordSourceAction.Duplicate)
      {
        // existingItems holds only the other rows at this point, so with 8 rows a ninth Add or
        // Duplicate is refused; edits are not limited.
        if (existingItems.Count >= 8)
        {
          e.Cancel = true;
          RtlMessageBox.ShowError(this, string.Format(ActivityWarnings.TooManyEntries, 8), Resources.WebAccess_CreatingItem);
          return;
        }
      }

      using (WebLinkUrlDialog dialog = new WebLinkUrlDialog(existingItems))
      {
        dialog.ReadOnly = ReadOnly;
        dialog.Context = Context;
        dialog.WebLinkUrl = item;
        dialog.Text = (e.Action != EditRecordSourceAction.Edit) ? Resources.WebLink_CreatingItem : string.Format("{0} \"{1}\"", CommonWorkflowStrings.Edit, item.TokenName);

        // The dialog's token menus are refreshed from the activity only when it implements
        // IActivityProxyEx.
        if (this.Context.Instance is IActivityProxyEx)
        {
          dialog.UpdateControlTokens(this.Context.Instance as IActivityProxyEx);
        }

        DialogResult result = dialog.ShowDialogRtl(this);
        if (result == DialogResult.OK)
        {
          EntryWebUrlProxy newProperty = dialog.WebLinkUrl;

          // An edit that comes back Equal to the original is cancelled, so the row stays
          // unchanged.
          if (e.Action == EditRecordSourceAction.Edit && item.Equals(newProperty))
          {
            e.Cancel = true;
            return;
          }

          e.NewValues = newProperty.GetSummary();
          e.NewTitle = newProperty.TokenName;
          // The dialog's object becomes the row tag that SaveInternal collects.
          e.NewRecordTag = newProperty;
          e.Cancel = false;
        }
        else
        {
          e.Cancel = true;
        }
      }
    }
  }
}
