/*
 * Abstract base for editing a List<EntryWebUrlProxy> as RecordList rows, with each row's Tag
 * holding one item. LoadInternal turns Value into rows. OnEditRecord builds the list of other
 * tokens and the item for Add, Duplicate or Edit, then calls the subclass's EditUrlProxy, which
 * shows a dialog and fills or cancels the event args. SaveInternal collects the row tags back into
 * a new list. AreValuesEqual treats two lists as equal only when they hold the same items in the
 * same positions.
 */
using Obnevio.Collections;
using Obnevio.UI.EditPanel;
using static Obnevio.UI.RecordList;
using Obnevio.Workflow.ComponentModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Obnevio.Workflow.Activities.WebUrl.UI
{
  /// <summary>
  /// UI and controller for editing a collection of EntryWebUrlProxy
  /// </summary>
  public abstract partial class WebUrlEditControl : EditRecordControl
  {
    /// <summary>
    /// Base name for generated titles of unnamed items.
    /// </summary>
    protected abstract string TokenTitle { get; }

    /// <summary>
    /// Do additional item checks for the edit record event.
    /// </summary>
    protected abstract void EditUrlProxy(List<ITokenProxyOptions> existingItems, EntryWebUrlProxy item, EditRecordEventArgs e);

    public WebUrlEditControl()
    {
      InitializeComponent();
    }

    protected override Type ExpectedValueTypeInternal
    {
      get { return typeof(List<EntryWebUrlProxy>); }
    }

    protected override void LoadInternal()
    {
      // PreventLoad blocks a nested load while the rows are being rebuilt.
      if (!PreventLoad)
      {
        PreventLoad = true;

        var menuItems = this.Value as List<EntryWebUrlProxy>;

        RecordList.ClearRecords(false);

        if (menuItems != null)
        {
          // Add WebUrl items to the record list
          var items = new List<Pair<string, object[]>>();
          foreach (var menuOption in menuItems)
          {
            string possibleTitle = menuOption.TokenName;
            // This token has not yet been given a name.
            if (String.IsNullOrEmpty(possibleTitle))
            {
              // The generated title is only shown; the item's TokenName stays empty.
              possibleTitle = GetUniqueTitle(TokenTitle);
            }
            object[] values = menuOption.GetSummary();
            items.Add(new Pair<string, object[]>(possibleTitle, values));
          }

          // The titles and the items are parallel arrays: entry i of each belongs to the same
          // item, and that item becomes row i's tag.
          RecordList.AddRecordRange(items.ToArray(), menuItems.ToArray());
        }

        PreventLoad = false;
      }
    }

    protected override void SaveInternal()
    {
      // A new list is built on every save, in row order.
      List<EntryWebUrlProxy> urlOptionsItems = new List<EntryWebUrlProxy>();
      foreach (var record in RecordList.Records)
      {
        urlOptionsItems.Add((EntryWebUrlProxy)record.Tag);
      }

      this.Value = urlOptionsItems;
    }

    protected override void OnEditRecord(EditRecordEventArgs e)
    {
      try
      {
        // Starts with every current row's item. For Edit the edited item is removed below, so only
        // the other entries reach EditUrlProxy, where subclasses count them against their entry
        // limit.
        List<ITokenProxyOptions> existingItems = new List<ITokenProxyOptions>();

        foreach (var record in RecordList.Records)
        {
          existingItems.Add((EntryWebUrlProxy)record.Tag);
        }

        EntryWebUrlProxy item;
        if (e.Action == EditRecordSourceAction.Add)
        {
          // A new item takes the title the record list proposed as its TokenName.
          item = new EntryWebUrlProxy() { TokenName = e.Title };
        }
        else if (e.Action == EditRecordSourceAction.Duplicate)
        {
          var oldItem = (EntryWebUrlProxy)e.RecordTag;
          item = oldItem.Clone();
          item.TokenName = e.Title;
          // The duplicate gets a new TokenId, so it does not share the original's id.
          item.TokenId = Guid.NewGuid();
        }
        else
        {
          item = (EntryWebUrlProxy)e.RecordTag;
          existingItems.Remove((EntryWebUrlProxy)e.RecordTag);
        }

        // The subclass decides whether the edit goes ahead by setting e.Cancel and the New*
        // fields.
        EditUrlProxy(existingItems, item, e);
      }
      catch (Exception ex)
      {
        // Any exception is shown as an error message and is not rethrown.
        Project.BaseProject.ShowErrorMessage(ex, false);
      }
    }

    /// <summary>
    /// Recomputes each row's shown values from its tag object before the base refresh.
    /// </summary>
    public override void RefreshValue()
    {
      foreach (var record in RecordList.Records)
      {
        var item = (EntryWebUrlProxy)record.Tag;
        record.Values = item.GetSummary();
      }

      base.RefreshValue();
    }

    protected override bool AreValuesEqual(object oldValue, object newValue)
    {
      // The values are equal if the references are equal or the counts and each item reference are equal
      var listOldValue = oldValue as List<EntryWebUrlProxy>;
      var listNewValue = newValue as List<EntryWebUrlProxy>;

      // Because of the `as` casts, this is true when both arguments are the same list, or when
      // neither is a List<EntryWebUrlProxy>.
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
  }
}
