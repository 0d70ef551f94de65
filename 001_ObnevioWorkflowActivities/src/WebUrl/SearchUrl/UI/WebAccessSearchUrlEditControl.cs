/*
 * Edits a list of SearchUrlProxyOptions as rows of the inherited RecordList. Each row's Tag holds
 * one options object, and the row's Values hold that object's GetSummary() output. LoadInternal
 * builds the rows from Value. OnEditRecord prepares the item being added, duplicated or edited and
 * passes it to EditUrlProxy, which shows a modal dialog and writes the outcome into the event
 * args. SaveInternal collects the row tags, in row order, into a new list assigned to Value. The
 * row Tag is the shared state that load, edit, refresh and save all read or write.
 */
using Obnevio.Collections;
using Obnevio.UI.EditPanel;
using static Obnevio.UI.RecordList;
using Obnevio.Workflow;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Obnevio.Workflow.Activities.WebUrl.SearchUrl.UI
{
  /// <summary>
  /// UI and controller for editing a collection of SearchUrlProxyOptions
  /// </summary>
  public partial class WebAccessSearchUrlEditControl : EditRecordControl
  {
    public WebAccessSearchUrlEditControl()
    {
      InitializeComponent();

      RecordList.AddButtonText = CommonWorkflowSR.Buttons.NewTokenButtonDialog;
      RecordList.DefaultTitle = Resources.WebAccess_SearchTokenTitle;
      // Two empty defaults, one for each of the two subject columns set on the next line.
      RecordList.DefaultValues = new object[] { string.Empty, string.Empty};
      RecordList.Subjects = new string[] { Resources.WebAccess_StartingUrl, Resources.WebAccess_Action};
    }

    protected override Type ExpectedValueTypeInternal
    {
      get { return typeof(List<SearchUrlProxyOptions>); }
    }

    /// <summary>
    /// Base name passed to GetUniqueTitle when a loaded item has no TokenName.
    /// </summary>
    protected string TokenTitle
    {
      get
      {
        return Resources.WebAccess_TokenTitle;
      }
    }

    /// <summary>
    /// Recomputes each row's shown values from its tag object, so changes made directly to the tags
    /// appear before the base refresh runs.
    /// </summary>
    public override void RefreshValue()
    {
      foreach (var record in RecordList.Records)
      {
        var item = (SearchUrlProxyOptions)record.Tag;
        record.Values = item.GetSummary();
      }

      base.RefreshValue();
    }

    protected override bool AreValuesEqual(object oldValue, object newValue)
    {
      // The values are equal if the references are equal or the counts and each item reference are equal
      var listOldValue = oldValue as List<SearchUrlProxyOptions>;
      var listNewValue = newValue as List<SearchUrlProxyOptions>;

      // Because of the `as` casts, this is true when both arguments are the same list, or when
      // neither is a List<SearchUrlProxyOptions> (both become null).
      if (listOldValue == listNewValue)
        return true;

      if (listOldValue == null || listNewValue == null)
        return false;

      if (listOldValue.Count != listNewValue.Count)
        return false;

      for (int i = 0; i < listOldValue.Count; i++)
      {
        // Items are compared position by position, so the same items in another order count as
        // different.
        if (listOldValue[i] != listNewValue[i])
          return false;
      }

      return true;
    }

    /// <summary>
    /// Shows the item in a modal WebAccessSearchUrlDialog. On OK it fills NewValues, NewTitle and
    /// NewRecordTag from the dialog's result. On any other result, or an unchanged edit, it sets
    /// Cancel.
    /// </summary>
    protected void EditUrlProxy(List<ITokenProxyOptions> existingItems, SearchUrlProxyOptions item, EditRecordEventArgs e)
    {
      using (var dialog = new WebAccessSearchUrlDialog(existingItems))
      {
        dialog.Context = Context;
        dialog.WebAccessSearchUrl = item;
        // For Add and Duplicate the caption is the creating text. For Edit it is the edit label
        // followed by the quoted token name, so a token named Search gives the label followed by
        // "Search".
        dialog.Text = (e.Action != EditRecordSourceAction.Edit) ? Resources.WebAccess_CreatingItem : string.Format("{0} \"{1}\"", CommonWorkflowStrings.Edit, item.TokenName);
        dialog.ReadOnly = ReadOnly;

        var result = dialog.ShowDialogRtl(this);
        if (result == DialogResult.OK)
        {
          var newValue = dialog.WebAccessSearchUrl;

          // An edit that comes back Equal to the original is cancelled, so the row is left as it
          // was.
          if (e.Action == EditRecordSourceAction.Edit && item.Equals(newValue))
          {
            e.Cancel = true;
            return;
          }

          e.NewValues = newValue.GetSummary();
          e.NewTitle = newValue.TokenName;
          // The dialog's object becomes the row tag, and SaveInternal later puts that object into
          // Value.
          e.NewRecordTag = newValue;
          e.Cancel = false;
          return;
        }
        else
        {
          e.Cancel = true;
          return;
        }
      }
    }

    protected override void LoadInternal()
    {
      // PreventLoad blocks a nested load while the rows are being rebuilt.
      if (!PreventLoad)
      {
        PreventLoad = true;

        var value = this.Value as List<SearchUrlProxyOptions>;

        RecordList.ClearRecords(false);

        if (value != null)
        {
          // Add WebAccess search URL items to the record list
          var items = new List<Pair<string, object[]>>();
          foreach (var item in value)
          {
            string possibleTitle = item.TokenName;

            // This token has not yet been given a name.
            if (String.IsNullOrEmpty(possibleTitle))
            {
              // An unnamed item is only shown under a generated unique title; its TokenName stays
              // empty.
              possibleTitle = GetUniqueTitle(TokenTitle);
            }
            object[] values = item.GetSummary();
            items.Add(new Pair<string, object[]>(possibleTitle, values));
          }

          // The titles and the items are parallel arrays: entry i of each belongs to the same
          // item, and that item becomes row i's tag.
          RecordList.AddRecordRange(items.ToArray(), value.ToArray());
        }

        PreventLoad = false;
      }
    }

    protected override void OnEditRecord(EditRecordEventArgs e)
    {
      try
      {
        // The dialog is given every current row's item, plus the activity's WebUrls when the
        // context instance is a WebAccessUrlActivityProxy.
        List<ITokenProxyOptions> existingItems = new List<ITokenProxyOptions>();

        foreach (var record in RecordList.Records)
        {
          existingItems.Add((SearchUrlProxyOptions)record.Tag);
        }

        // We will have to add existing tokens from the activity to the menu
        if (this.Context.Instance is WebAccessUrlActivityProxy)
        {
          var activity = this.Context.Instance as WebAccessUrlActivityProxy;

          foreach (var token in activity.WebUrls)
          {
            existingItems.Add(token);
          }
        }

        SearchUrlProxyOptions item;
        if (e.Action == EditRecordSourceAction.Add)
        {
          item = new SearchUrlProxyOptions() { TokenName = e.Title };
        }
        else if (e.Action == EditRecordSourceAction.Duplicate)
        {
          var oldItem = (SearchUrlProxyOptions)e.RecordTag;
          // The duplicate gets a new TokenId so it does not share the original's id, while the
          // original stays in existingItems.
          item = oldItem.Clone();
          item.TokenName = e.Title;
          item.TokenId = Guid.NewGuid();
        }
        else
        {
          item = (SearchUrlProxyOptions)e.RecordTag;
          // In the Edit case the edited item is removed, so it is not among the other tokens given
          // to the dialog.
          existingItems.Remove((SearchUrlProxyOptions)e.RecordTag);
        }

        EditUrlProxy(existingItems, item, e);
      }
      catch (Exception exception)
      {
        // Any exception is shown as an error message and is not rethrown; Cancel keeps whatever
        // value it had.
        Project.BaseProject.ShowErrorMessage(exception, false);
      }
    }

    protected override void SaveInternal()
    {
      // A new list is built on every save, so AreValuesEqual compares it with the old list item by
      // item.
      List<SearchUrlProxyOptions> searchUrls = new List<SearchUrlProxyOptions>();
      foreach (var record in RecordList.Records)
      {
        searchUrls.Add((SearchUrlProxyOptions)record.Tag);
      }

      this.Value = searchUrls;
    }
  }
}
