/*
 * Concrete WebUrlEditControl for web access entries, edited in a WebAccessUrlDialog. The base
 * class loads, saves and prepares each item. This class sets up three columns (entry, starting
 * URL, action) and the token title. Its EditUrlProxy enforces a limit of eight entries, adds the
 * activity's SearchWebUrls to the tokens given to the dialog, and turns the dialog result into the
 * event args.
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
  /// <summary>
  /// UI and controller for editing a collection of WebAccessUrlProxyOptions
  /// </summary>
  public partial class WebAccessUrlEditControl : WebUrlEditControl
  {
    public WebAccessUrlEditControl()
    {
      InitializeComponent();

      RecordList.AddButtonText = CommonWorkflowSR.Buttons.NewTokenButtonDialog;
      RecordList.DefaultTitle = Resources.WebAccess_TokenTitle;
      // Three empty defaults, one for each of the three subject columns set on the next line.
      RecordList.DefaultValues = new object[] { string.Empty, string.Empty, string.Empty};
      RecordList.Subjects = new string[] { CommonWorkflowSR.Formatting.AppendColon(CommonWorkflowStrings.Entry), Resources.WebAccess_StartingUrl, Resources.WebAccess_Action};
    }

    protected override string TokenTitle
    {
      get
      {
        return Resources.WebAccess_TokenTitle;
      }
    }

    protected override void EditUrlProxy(List<ITokenProxyOptions> existingItems, EntryWebUrlProxy item, Obnevio.UI.RecordList.EditRecordEventArgs e)
    {
      if (e.Action == EditRecordSourceAction.Add || e.Action == EditRecordSourceAction.Duplicate)
      {
        // At this point existingItems holds only the current rows, built by the base class. With 8
        // rows, a ninth Add or Duplicate is refused. Edits are not limited, and the search URLs
        // added below do not count toward the limit.
        if (existingItems.Count >= 8)
        {
          e.Cancel = true;
          RtlMessageBox.ShowError(this, string.Format(ActivityWarnings.TooManyEntries, 8), Resources.WebAccess_CreatingItem);
          return;
        }
      }

      // Search URLs are added so the dialog sees the activity's search tokens as well as the entry
      // rows.
      if (this.Context.Instance is WebAccessUrlActivityProxy)
      {
        var activity = this.Context.Instance as WebAccessUrlActivityProxy;

        foreach (var token in activity.SearchWebUrls)
        {
          existingItems.Add(token);
        }
      }

      using (var dialog = new WebAccessUrlDialog(existingItems))
      {
        dialog.Context = Context;
        dialog.WebAccessUrl = item;
        dialog.Text = (e.Action != EditRecordSourceAction.Edit) ? Resources.WebAccess_CreatingItem : string.Format("{0} \"{1}\"", CommonWorkflowStrings.Edit, item.TokenName);
        dialog.ReadOnly = ReadOnly;

        // The dialog's token menus are refreshed from the activity only when it implements
        // IActivityProxyEx.
        if (this.Context.Instance is IActivityProxyEx)
        {
          dialog.UpdateControlTokens(this.Context.Instance as IActivityProxyEx);
        }

        DialogResult result = dialog.ShowDialogRtl(this);
        if (result == DialogResult.OK)
        {
          EntryWebUrlProxy newProperty = dialog.WebAccessUrl;

          // An edit that comes back Equal to the original is cancelled, so the row stays
          // unchanged.
          if (e.Action == EditRecordSourceAction.Edit && item.Equals(newProperty))
          {
            e.Cancel = true;
            return;
          }

          e.NewValues = newProperty.GetSummary();
          e.NewTitle = newProperty.TokenName;
          // The dialog's object becomes the row tag that the base SaveInternal collects.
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
