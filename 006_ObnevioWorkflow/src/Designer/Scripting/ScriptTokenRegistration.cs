/*
 * Shows an editable grid of script tokens for a workflow script activity, with a toolbar and
 * context menu to add, edit, delete, clear, lock, unlock, show, hide and auto-detect tokens. Each
 * row keeps its ScriptToken in Tag, and the five columns mirror its Advertised, Name, GlobalToken,
 * Locked and Multivalued values. GetScriptToken copies cells into the Tag token and SetTokenOnRow
 * copies a token into cells. Callers fill the grid by setting Tokens and read it back the same
 * way, and SetContext must supply the activity before AutoDetectTokens runs. UpdateUI recomputes
 * which commands are enabled after changes to rows or selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.ComponentModel;
using Obnevio.Project;
using Obnevio.Project.Feedback;
using Obnevio.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Project.Script.UI;
using Obnevio.Project.Script;

namespace Obnevio.Workflow.Designer.Scripting
{
  public partial class ScriptTokenRegistration : BackendUserControl, IScriptTokensWindow, ISupportEditMenu
  {
    /// <summary>
    /// Bitmaps made in the constructor; Dispose disposes them on every call, whatever the disposing
    /// flag, then empties the list.
    /// </summary>
    List<IDisposable> disposeList = new List<IDisposable>();
    /// <summary>
    /// Set by SetContext; AutoDetectTokens casts it to IActivityProxyEx for SafeName whenever a
    /// locked non-global row exists or any token is detected.
    /// </summary>
    private IWFScriptActivity currentActivity;
    /// <summary>
    /// Full names gathered by SetContext; it only adds, so repeated calls accumulate names.
    /// </summary>
    private HashSet<string> availableTokens = new HashSet<string>();
    /// <summary>
    /// Backing value for ReadOnly, also read by UpdateUI and HandleContextMenuOpening to disable
    /// commands.
    /// </summary>
    private bool readOnly;
    /// <summary>
    /// True only while SetTokenOnRow writes cells, so uxTokens_CellValueChanged does not treat
    /// those writes as user edits that force Locked on.
    /// </summary>
    private bool settingRowValues;

    public ScriptTokenRegistration()
      : base("ScriptTokenRegistration")
    {
      // Must run first, since the toolbar and menu items assigned below are created here.
      InitializeComponent();
  
      Title = Resources.ScriptTokensWindow_Title;

      // Each icon is read at 16x16 and disposed when the using block ends; the bitmap made from it
      // outlives it and is tracked in disposeList.
      using (Icon icon = new Icon(Resources.Script_ClearAll, 16, 16))
      {
        Bitmap bitmap = icon.ToBitmap();
        uxClearTokens.Image = bitmap;
        disposeList.Add(bitmap);
      }

      using (Icon icon = new Icon(Resources.ScriptEditor_NewToken, 16, 16))
      {
        Bitmap bitmap = icon.ToBitmap();
        uxNewTokenButton.Image = bitmap;
        disposeList.Add(bitmap);
      }

      // This bitmap is shared by a toolbar button and a menu item, so it is added to disposeList
      // once; the delete bitmap below is shared the same way.
      using (Icon icon = new Icon(Resources.ScriptEditor_EditToken, 16, 16))
      {
        Bitmap bitmap = icon.ToBitmap();
        uxEditToken.Image = bitmap;
        uxEditTokenItem.Image = bitmap;
        disposeList.Add(bitmap);
      }

      using (Icon icon = new Icon(Resources.Delete, 16, 16))
      {
        Bitmap bitmap = icon.ToBitmap();
        uxDelete.Image = bitmap;
        uxDeleteTokenItem.Image = bitmap;
        disposeList.Add(bitmap);
      }

      using (Icon icon = new Icon(Resources.Script_AutoDetectTokens, 16, 16))
      {
        Bitmap bitmap = icon.ToBitmap();
        uxAutoDetect.Image = bitmap;
        disposeList.Add(bitmap);
      }

      using (Icon icon = new Icon(Resources.Script_LockAll, 16, 16))
      {
        Bitmap bitmap = icon.ToBitmap();
        uxLockAll.Image = bitmap;
        disposeList.Add(bitmap);
      }

      using (Icon icon = new Icon(Resources.Script_UnlockAll, 16, 16))
      {
        Bitmap bitmap = icon.ToBitmap();
        uxUnlockAll.Image = bitmap;
        disposeList.Add(bitmap);
      }
    }

    public bool ReadOnly
    {
      get { return readOnly; }
      // Read-only disables grid editing and, through UpdateUI, every toolbar command including
      // New.
      set
      {
        readOnly = value;
        uxTokens.ReadOnly = readOnly;
        UpdateUI();
      }
    }

    public IEnumerable<ScriptToken> Tokens
    {
      get
      {
        // Each token comes from GetScriptToken, which writes the row's cell values into the Tag
        // token, so the result holds the row's own token objects.
        List<ScriptToken> tokens = new List<ScriptToken>(uxTokens.Rows.Count);
        foreach (DataGridViewRow dataGridRow in uxTokens.Rows)
        {
          tokens.Add(GetScriptToken(dataGridRow));
        }
        return tokens;
      }
      set
      {
        // Existing rows are dropped first; a null value leaves the grid empty.
        uxTokens.Rows.Clear();
        if (value != null)
        {
          foreach (ScriptToken item in value)
          {
            SetTokenOnRow(item, null);
          }
        }
        UpdateUI();
      }
    }

    public void SetContext(IWFScriptActivity currentProxy, IEnumerable<Token> availableTokens)
    {
      currentActivity = currentProxy;

      foreach (Token token in availableTokens)
      {
        // Tokens with a null or empty ActivityName are skipped.
        if (!String.IsNullOrEmpty(token.ActivityName))
          this.availableTokens.Add(token.FullName);
      }
    }

    public void AutoDetectTokens()
    {
      // Without a ScriptManager the grid is left untouched.
      if (ScriptManager.Exists)
      {
        Dictionary<string, Guid> autoDetectedTokens = new Dictionary<string, Guid>();

        HashSet<string> existingTokens = new HashSet<string>();
        // Walks backwards so RemoveAt does not shift rows not yet visited. Locked rows stay and
        // their names are recorded, activity-scoped ones as SafeName, underscore, name: SafeName
        // "Approve" and name "Amount" give "Approve_Amount". Unlocked rows are removed but their
        // TokenId is kept by name for reuse below.
        for (int i = uxTokens.Rows.Count - 1; i >= 0; i--)
        {
          DataGridViewRow row = uxTokens.Rows[i];
          if (!row.IsNewRow)
          {
            if ((bool)row.Cells[uxLockedColumn.Index].Value)
            {
              bool isGlobal = (bool)row.Cells[uxGlobalTokenColumn.Index].Value;
              string name = (string)row.Cells[uxNameColumn.Index].Value;
              string tokenName = isGlobal ? name : string.Format("{0}_{1}", ((IActivityProxyEx)currentActivity).SafeName, name);
              existingTokens.Add(tokenName);
            }
            else
            {
              ScriptToken token = (ScriptToken)uxTokens.Rows[i].Tag;
              autoDetectedTokens[token.Name] = token.TokenId;
              uxTokens.Rows.RemoveAt(i);
            }
          }
        }

        // Open documents are added first, so editor text wins over stored code; the project loop
        // skips keys already present.
        Dictionary<string, string> scripts = new Dictionary<string, string>();

        IScriptDocumentManager documentManager = ScriptManager.Instance.DocumentManager;
        if (documentManager != null)
        {
          foreach (IScriptDocument document in documentManager.OpenDocuments)
          {
            IScriptDocumentEditor documentEditor = documentManager.GetDocumentEditor(document);
            scripts.Add(document.Key, documentEditor.Code);
          }
        }

        foreach (WFScriptProject project in ScriptManager.Instance.ProjectManager.Projects)
        {
          foreach (IScriptDocument document in ScriptManager.Instance.ProjectManager.GetProjectDocuments(project))
          {
            bool ignore = false;
            // Climbs from the document towards its project; documents anywhere under the project's
            // CommonFolder are skipped.
            for (ICompositeScriptItem scriptItemParent = document.Parent; scriptItemParent != project; scriptItemParent = scriptItemParent.Parent)
            {
              if (scriptItemParent == project.CommonFolder)
              {
                ignore = true;
                break;
              }
            }

            if (!scripts.ContainsKey(document.Key) && !ignore)
              scripts.Add(document.Key, document.Code);
          }
        }

        TokenDetector tokenDetector = new TokenDetector();
        foreach (string code in scripts.Values)
        {
          foreach (ScriptToken token in tokenDetector.GetAllScriptTokens(code))
          {
            // A detected name is skipped if it matches a kept name either plainly or with the
            // activity prefix; adding it afterwards means a token found in several scripts gets
            // one row, from its first occurrence.
            if (!existingTokens.Contains(token.Name) && !existingTokens.Contains(string.Format("{0}_{1}", ((IActivityProxyEx)currentActivity).SafeName, token.Name)))
            {
              Guid tokenId;
              // A token that was removed above and detected again keeps its earlier TokenId.
              if (autoDetectedTokens.TryGetValue(token.Name, out tokenId))
              {
                token.TokenId = tokenId;
              }

              SetTokenOnRow(token, null);
              existingTokens.Add(token.Name);
            }
          }
        }
      }
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      // Runs after base loading so command states match whatever Tokens was set to before the
      // control showed.
      UpdateUI();
    }

    /// <summary>
    /// Accepts the enum itself or a string equal, case-sensitively, to a value's display name;
    /// anything else, null included, gives ScriptTokenType.Null.
    /// </summary>
    private ScriptTokenType GetTokenTypeValue(object value)
    {
      if (value is ScriptTokenType)
      {
        return (ScriptTokenType)value;
      }
      else if (value is string)
      {
        string s = (string)value;
        foreach (ScriptTokenType type in Enum.GetValues(typeof(ScriptTokenType)))
        {
          string name = AttributeHelper.GetEnumDisplayName(type);
          if (string.Equals(s, name))
          {
            return type;
          }
        }
      }
      return ScriptTokenType.Null;
    }

    /// <summary>
    /// Reverse of the overload above: enum value to display name.
    /// </summary>
    private string GetTokenTypeValue(ScriptTokenType scriptTokenType)
    {
      return AttributeHelper.GetEnumDisplayName(scriptTokenType);
    }

    #region - UI event handlers -

    private void HandleAutoDetectClicked(object sender, EventArgs e)
    {
      CommandTracker.RecordCommand("Script.Token.Registration.AutoDetect", "Toolbar", null);
      // Auto-detect can remove and add rows, so command states are recomputed afterwards.
      AutoDetectTokens();
      UpdateUI();
    }

    private void HandleClearTokensClicked(object sender, EventArgs e)
    {
      CommandTracker.RecordCommand("Script.Token.Registration.Clear", "Toolbar", null);
      // Removes every row, locked ones included.
      uxTokens.Rows.Clear();
      UpdateUI();
    }

    private void HandleContextMenuItemClicked(object sender, ToolStripItemClickedEventArgs e)
    {
      try
      {
        if (e.ClickedItem == uxShowAllTokensItem)
        {
          CommandTracker.RecordCommand("Script.Token.Registration.ShowAllTokens", "ContextMenu", null);

          // Each write here happens outside SetTokenOnRow, so uxTokens_CellValueChanged also sets
          // Locked on every row that is shown or hidden.
          foreach (DataGridViewRow row in uxTokens.Rows)
          {
            if (!row.IsNewRow)
            {
              row.Cells[uxTokenEnabledColumn.Index].Value = true;
            }
          }

          uxTokens.Invalidate();
        }
        else if (e.ClickedItem == uxHideAllTokensItem)
        {
          CommandTracker.RecordCommand("Script.Token.Registration.HideAllTokens", "ContextMenu", null);

          foreach (DataGridViewRow row in uxTokens.Rows)
          {
            if (!row.IsNewRow)
            {
              row.Cells[uxTokenEnabledColumn.Index].Value = false;
            }
          }

          uxTokens.InvalidateColumn(uxTokenEnabledColumn.Index);
        }
      }
      catch (Exception ex)
      {
        ShortErrorDialog.ShowDialog(ex, this);
      }
    }

    private void HandleContextMenuOpening(object sender, CancelEventArgs e)
    {
      // Only show and hide are handled here; edit and delete items follow UpdateUI.
      bool hasTokens = uxTokens.Rows.Count > 0;
      uxShowAllTokensItem.Enabled = hasTokens && !readOnly;
      uxHideAllTokensItem.Enabled = hasTokens && !readOnly;
    }

    private void HandleLockAllClicked(object sender, EventArgs e)
    {
      CommandTracker.RecordCommand("Script.Token.Registration.LockAll", "Toolbar", null);
      // Writing the Locked column itself does not trigger the auto-lock handler, which skips that
      // column.
      foreach (DataGridViewRow row in uxTokens.Rows)
      {
        if (!row.IsNewRow)
        {
          row.Cells[uxLockedColumn.Index].Value = true;
        }
      }
    }

    private void HandleUnlockAllClicked(object sender, EventArgs e)
    {
      CommandTracker.RecordCommand("Script.Token.Registration.UnlockAll", "Toolbar", null);
      foreach (DataGridViewRow row in uxTokens.Rows)
      {
        if (!row.IsNewRow)
        {
          row.Cells[uxLockedColumn.Index].Value = false;
        }
      }
    }

    private void HandleTokenSelectionChanged(object sender, EventArgs e)
    {
      UpdateUI();
    }

    private void UpdateUI()
    {
      // Lock, unlock and clear need at least one row; edit and delete look only at the first
      // selected row and refuse the new-row placeholder. Menu items copy their toolbar buttons.
      bool hasRows = uxTokens.Rows.Count > 0;
      uxClearTokens.Enabled = hasRows && !readOnly;

      uxDelete.Enabled = uxTokens.SelectedRows.Count > 0 && !uxTokens.SelectedRows[0].IsNewRow && !readOnly;
      uxDeleteTokenItem.Enabled = uxDelete.Enabled;
      uxLockAll.Enabled = hasRows && !readOnly;
      uxUnlockAll.Enabled = hasRows && !readOnly;
      uxNewTokenButton.Enabled = !readOnly;
      uxEditToken.Enabled = uxTokens.SelectedRows.Count > 0 && !uxTokens.SelectedRows[0].IsNewRow && !readOnly;
      uxEditTokenItem.Enabled = uxEditToken.Enabled;
    }

    /// <summary>
    /// Trimmed names of all rows except rowIndex (-1 means none excluded) are passed to Uniquify,
    /// compared ignoring case, to get a name not yet used.
    /// </summary>
    private string AutoSuggestNewTokenName(int rowIndex)
    {
      List<string> tokenNames = new List<string>();
      foreach (DataGridViewRow row in uxTokens.Rows)
      {
        if (row.Index != rowIndex)
        {
          string existingValue = row.Cells[uxNameColumn.Index].Value as string;
          tokenNames.Add(existingValue.Trim());
        }
      }

      return CommonWorkflowStrings.Token.Uniquify(tokenNames, true, true, true, StringComparison.OrdinalIgnoreCase);
    }

    private void HandleDeleteRowClicked(object sender, EventArgs e)
    {
      CommandTracker.RecordCommand("Script.Token.Registration.Delete", "Toolbar", null);
      // Only the first selected row is removed, even if several are selected.
      if (uxTokens.SelectedRows.Count > 0 && !uxTokens.SelectedRows[0].IsNewRow)
      {
        uxTokens.Rows.RemoveAt(uxTokens.SelectedRows[0].Index);
        UpdateUI();
      }
    }

    void uxTokens_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
    {
      // Only the name column is validated; names are trimmed before checks.
      if (e.ColumnIndex == uxNameColumn.Index)
      {
        string newValue = null;

        if (e.FormattedValue is string)
        {
          newValue = ((string)e.FormattedValue).Trim();
        }

        // The last row is exempt from the empty check: with 3 rows, an empty name in row 2 passes
        // since 2 < 2 is false, while rows 0 and 1 are rejected.
        if (string.IsNullOrEmpty(newValue) && e.RowIndex < uxTokens.RowCount - 1)
        {
          RtlMessageBox.Show(this, Resources.ScriptTokensWindow_EmptyToken, Resources.ScriptTokensWindow_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
          e.Cancel = true;
        }

        // Compares against every other row's trimmed name, ignoring case in the current culture;
        // this runs even after an empty-name rejection.
        bool unique = true;
        foreach (DataGridViewRow row in uxTokens.Rows)
        {
          object nameCell = row.Cells[uxNameColumn.Index].Value;

          if (row.Index != e.RowIndex && nameCell is string)
          {
            string formattedRowName = ((string)nameCell).Trim();
            unique &= !string.Equals(formattedRowName, newValue, StringComparison.CurrentCultureIgnoreCase);
          }
        }

        if (!unique)
        {
          // OK keeps the cell in edit mode to fix the name; Cancel discards the edit, restoring
          // the previous value.
          if (RtlMessageBox.Show(this, string.Format(Resources.ScriptTokensWindow_DuplicateToken, newValue), Resources.ScriptTokensWindow_Title, MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Error) == System.Windows.Forms.DialogResult.OK)
          {
            e.Cancel = true;
            return;
          }

          uxTokens.CancelEdit();
        }
      }
    }

    private void HandleNewTokenButtonClicked(object sender, EventArgs e)
    {
      try
      {
        CommandTracker.RecordCommand("Script.Token.Registration.New", "Toolbar", null);

        using (ScriptTokenDialog dialog = new ScriptTokenDialog())
        {
          // The dialog starts with a unique suggested name, a Null type, and visible and locked
          // set.
          dialog.TokenName = AutoSuggestNewTokenName(-1);
          dialog.TokenType = ScriptTokenType.Null;
          dialog.IsVisible = true;
          dialog.IsLocked = true;

          if (dialog.ShowDialogRtl(this) == DialogResult.OK)
          {
            // The new token gets all dialog values, TokenType and MetaTypes included, though only
            // five of them have grid columns.
            ScriptToken token = new ScriptToken();
            token.Name = dialog.TokenName;
            token.TokenType = dialog.TokenType;
            token.Advertised = dialog.IsVisible;
            token.GlobalToken = dialog.IsGlobal;
            token.Multivalued = dialog.IsArray;
            token.Locked = dialog.IsLocked;
            token.MetaTypes = dialog.MetaTypes;
            SetTokenOnRow(token, null);
          }
        }
      }
      catch (Exception ex)
      {
        ShortErrorDialog.ShowDialog(ex, this);
      }
    }

    private void HandleEditButtonTokenClicked(object sender, EventArgs e)
    {
      try
      {
        CommandTracker.RecordCommand("Script.Token.Registration.Edit", "Toolbar", null);
        if (uxTokens.SelectedRows.Count > 0)
        {
          DataGridViewRow row = uxTokens.SelectedRows[0];
          // Pulls current cell values into the row's token first, so the dialog shows what the
          // grid shows.
          ScriptToken token = GetScriptToken(row);

          using (ScriptTokenDialog dialog = new ScriptTokenDialog())
          {
            dialog.TokenName = token.Name;
            dialog.TokenType = token.TokenType;
            dialog.IsVisible = token.Advertised;
            // Locked is preset on whatever the token's current lock state.
            dialog.IsLocked = true;
            dialog.IsArray = token.Multivalued;
            dialog.IsGlobal = token.GlobalToken;
            dialog.MetaTypes = token.MetaTypes;

            if (dialog.ShowDialogRtl(this) == DialogResult.OK)
            {
              token.Name = dialog.TokenName;
              token.TokenType = dialog.TokenType;
              token.Advertised = dialog.IsVisible;
              token.GlobalToken = dialog.IsGlobal;
              token.Multivalued = dialog.IsArray;
              token.Locked = dialog.IsLocked;
              token.MetaTypes = dialog.MetaTypes;
              // The same token instance is written back onto the same row.
              SetTokenOnRow(token, row);
            }
          }
        }
      }
      catch (Exception ex)
      {
        ShortErrorDialog.ShowDialog(ex, this);
      }
    }

    private ScriptToken GetScriptToken(DataGridViewRow row)
    {
      // Checkbox cells are cast straight to bool and the name to string; TokenType and MetaTypes
      // stay as stored in Tag.
      ScriptToken token = row.Tag as ScriptToken;

      token.Advertised = (bool)row.Cells[uxTokenEnabledColumn.Index].Value;
      token.Name = (string)row.Cells[uxNameColumn.Index].Value;
      token.GlobalToken = (bool)row.Cells[uxGlobalTokenColumn.Index].Value;
      token.Locked = (bool)row.Cells[uxLockedColumn.Index].Value;
      token.Multivalued = (bool)row.Cells[uxMultivaluedTokenColumn.Index].Value;
      return token;
    }

    private DataGridViewRow SetTokenOnRow(ScriptToken token, DataGridViewRow row)
    {
      // The value order below must match the designer's column order: enabled, name, global,
      // locked, multivalued.
      settingRowValues = true;

      // row is a new row
      if (row == null)
      {
        int nextRowIndex = uxTokens.Rows.Add(new object[] {
          token.Advertised,
          token.Name,
          token.GlobalToken,
          token.Locked,
          token.Multivalued
        });

        row = uxTokens.Rows[nextRowIndex];
        row.Tag = token;
      }
      // row exists
      else
      {
        row.Tag = token;
        row.SetValues(new object[]
        {
          token.Advertised,
          token.Name,
          token.GlobalToken,
          token.Locked,
          token.Multivalued
        });
      }

      settingRowValues = false;

      return row;
    }

    #endregion

    #region - ISupportEditMenu -

    bool ISupportEditMenu.CanUndo()
    {
      // Only Delete and SelectAll are supported; the other operations report false here and throw
      // if called.
      return false;
    }

    bool ISupportEditMenu.CanRedo()
    {
      return false;
    }

    bool ISupportEditMenu.CanCut()
    {
      return false;
    }

    bool ISupportEditMenu.CanCopy()
    {
      return false;
    }

    bool ISupportEditMenu.CanPaste()
    {
      return false;
    }

    bool ISupportEditMenu.CanDelete()
    {
      // Follows the toolbar button, so the edit menu obeys the same rules as UpdateUI.
      return uxDelete.Enabled;
    }

    bool ISupportEditMenu.CanSelectAll()
    {
      return true;
    }

    void ISupportEditMenu.Undo()
    {
      throw new NotSupportedException();
    }

    void ISupportEditMenu.Redo()
    {
      throw new NotSupportedException();
    }

    void ISupportEditMenu.Cut()
    {
      throw new NotSupportedException();
    }

    void ISupportEditMenu.Copy()
    {
      throw new NotSupportedException();
    }

    void ISupportEditMenu.Paste()
    {
      throw new NotSupportedException();
    }

    void ISupportEditMenu.Delete()
    {
      // Routes through HandleDeleteRowClicked, so the command is recorded as a toolbar delete.
      uxDelete.PerformClick();
    }

    void ISupportEditMenu.SelectAll()
    {
      uxTokens.SelectAll();
    }

    #endregion

    private void uxTokens_CurrentCellDirtyStateChanged(object sender, EventArgs e)
    {
      // Syncs the first selected row's cells into its token and writes them back, then commits so
      // a checkbox click takes effect and raises CellValueChanged without leaving the cell.
      if (uxTokens.SelectedRows.Count > 0)
      {
        DataGridViewRow row = uxTokens.SelectedRows[0];
        ScriptToken token = GetScriptToken(row);
        SetTokenOnRow(token, row);
      }

      uxTokens.CommitEdit(DataGridViewDataErrorContexts.Commit);
    }

    private void uxTokens_CellValueChanged(object sender, DataGridViewCellEventArgs e)
    {
      // Any committed change to a column other than Locked, made by the user, forces that row's
      // Locked on so auto-detect keeps it; writing Locked here does not recurse because that
      // column is excluded.
      if ((!settingRowValues) && e.RowIndex >= 0 && e.ColumnIndex != uxLockedColumn.Index)
      {
        uxTokens[uxLockedColumn.Index, e.RowIndex].Value = true;
      }
    }

    private void uxDeleteTokenItem_Click(object sender, EventArgs e)
    {
      // Context menu delete shares the toolbar handler and its checks.
      HandleDeleteRowClicked(sender, e);
    }

    private void uxEditTokenItem_Click(object sender, EventArgs e)
    {
      // Context menu edit shares the toolbar handler.
      HandleEditButtonTokenClicked(sender, e);
    }

    protected override void Dispose(bool disposing)
    {
      // Designer components are disposed only when disposing; the bitmaps below are released on
      // every call.
      if (disposing && (components != null))
      {
        components.Dispose();
      }

      foreach (IDisposable item in disposeList)
      {
        item.Dispose();
      }

      disposeList.Clear();

      base.Dispose(disposing);
    }
  }
}
