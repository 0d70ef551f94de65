/*
 * Dialog for editing the options of a version history retrieval: which document version columns to
 * return and an optional limit on the number of versions. The constructor fills the checklist with
 * every enum value except None, binds the count control to Long tokens, and then loads the options
 * into the controls. GetOptions builds a new options object by OR-ing the flags of the checked
 * items. The select-all box and the item checks update each other, and the updatingSelectAll field
 * stops their two handlers from re-entering each other.
 */
using Obnevio.Workflow.ComponentModel;
using System;
using System.Collections.Generic;

namespace Obnevio.Workflow.Activities.Versioning.UI
{
  public partial class RetrieveVersionHistoryDialog : Obnevio.UI.AbstractDialogForm
  {
    public RetrieveVersionHistoryDialog(IActivityProxyEx activityProxy, RetrieveVersionHistoryOptions options)
    {
      this.InitializeComponent();

      // The columns must be listed before LoadOptions runs, because loading only checks items that
      // are already in the list.
      this.ListAvailableColumns();

      this.uxVersionsToGet.SetProxyTokens(activityProxy, TokenMetaTypes.Long);

      this.LoadOptions(options);
    }

    private void LoadOptions(RetrieveVersionHistoryOptions options)
    {
      DocumentVersionColumns columns = (DocumentVersionColumns)options.WhichColumnsToShow;

      for (int i = 0; i < this.uxItems.Items.Count; i++)
      {
        Obnevio.Collections.Display<DocumentVersionColumns> item = (Obnevio.Collections.Display<DocumentVersionColumns>)this.uxItems.Items[i];
        // An item is checked when every bit of its value is set in the stored mask. For example, a
        // mask of 5 checks the items with values 1 and 4.
        this.uxItems.SetItemChecked(i, columns.HasFlag(item.Value));
      }

      // A null count means no limit. The designer's default is checked, so loading null unchecks
      // the box, and the CheckedChanged handler then disables the count control.
      this.uxOnlyRetrieveCheckbox.Checked = options.NumberOfVersionsToGet != null;

      if (options.NumberOfVersionsToGet != null)
      {
        this.uxVersionsToGet.Value = options.NumberOfVersionsToGet;
      }
    }

    /// <summary>
    /// Gets the options for new activity.
    /// </summary>
    public RetrieveVersionHistoryOptions GetOptions()
    {
      RetrieveVersionHistoryOptions options = new RetrieveVersionHistoryOptions();

      // When the limit box is unchecked, the count becomes null and any value in the count control
      // is ignored.
      options.NumberOfVersionsToGet = this.uxOnlyRetrieveCheckbox.Checked ? this.uxVersionsToGet.Value : null;

      DocumentVersionColumns columns = DocumentVersionColumns.None;

      foreach (Obnevio.Collections.Display<DocumentVersionColumns> item in this.uxItems.CheckedItems)
      {
        // With nothing checked, the mask stays None.
        columns |= item.Value;
      }

      options.WhichColumnsToShow = (int)columns;

      return options;
    }

    private bool updatingSelectAll = false;

    private void uxCheckAll_CheckedChanged(object sender, EventArgs e)
    {
      if (this.updatingSelectAll == false)
      {
        this.updatingSelectAll = true;
        for (int i = 0; i < this.uxItems.Items.Count; i++)
        {
          // SetItemCheckState raises ItemCheck for each item, and the flag set above makes
          // uxItems_ItemCheck skip its select-all update.
          this.uxItems.SetItemCheckState(i, this.uxCheckAll.Checked ? System.Windows.Forms.CheckState.Checked : System.Windows.Forms.CheckState.Unchecked);
        }
        this.updatingSelectAll = false;
      }
    }

    protected override void OnReadOnlyChanged()
    {
      this.uxOK.Enabled = !this.ReadOnly;
      this.uxCheckAll.Enabled = !this.ReadOnly;
      this.uxClearItems.Enabled = !this.ReadOnly;
      this.uxItems.Enabled = !this.ReadOnly;
      this.uxOnlyRetrieveCheckbox.Enabled = !this.ReadOnly;
      this.uxVersionsToGet.ReadOnly = this.ReadOnly;
    }

    /// <summary>
    /// Populate the list of available Document Version Columns
    /// </summary>
    private void ListAvailableColumns()
    {
      this.uxItems.Items.Clear();
      List<Obnevio.Collections.Display<DocumentVersionColumns>> displayFields = new List<Obnevio.Collections.Display<DocumentVersionColumns>>();
      foreach (DocumentVersionColumns value in Enum.GetValues(typeof(DocumentVersionColumns)))
      {
        if (value != DocumentVersionColumns.None)
        {
          string name = AttributeHelper.GetEnumDisplayName(value);
          Obnevio.Collections.Display<DocumentVersionColumns> item = new Obnevio.Collections.Display<DocumentVersionColumns>(value, name);
          displayFields.Add(item);
        }
      }

      //add all the options to the listbox
      this.uxItems.Items.AddRange(displayFields.ToArray());
    }


    /// <summary>
    /// handle the "clear" link label clicked event to deselect all items
    /// </summary>
    private void HandleClearItemsLinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
    {
      // Unchecking raises uxCheckAll_CheckedChanged, which unchecks every item. If the box is
      // already unchecked, no event fires and the checked items stay checked.
      this.uxCheckAll.Checked = false;
    }

    private void uxItems_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
    {
      if (this.ReadOnly)
      {
        // Restoring the current value cancels the click while the dialog is read-only.
        e.NewValue = e.CurrentValue;
        return;
      }

      if (this.updatingSelectAll == false)
      {
        this.updatingSelectAll = true;

        if (e.NewValue == System.Windows.Forms.CheckState.Checked)
        {
          // The flag is set, so the CheckedChanged this raises does not check all the other items.
          this.uxCheckAll.Checked = true;
        }
        else if (this.uxItems.CheckedItems.Count == 1)
        {
          this.uxCheckAll.Checked = false;
        }

        this.updatingSelectAll = false;
      }
    }

    private void uxOnlyRetrieveCheckbox_CheckedChanged(object sender, EventArgs e)
    {
      this.uxVersionsToGet.Enabled = this.uxOnlyRetrieveCheckbox.Checked;
    }
  }
}
