using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Obnevio.Collections;
using Obnevio.Project;
using Obnevio.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.ForEach.UI
{
  /// <summary>
  /// Activity editor that displays properties of the ForEachFileActivity
  /// </summary>
  public partial class ForEachFileEditControl : ActivityEditPanelControl
  {

    /// <summary>
    /// Creates the ForEachFileEditControl
    /// </summary>
    public ForEachFileEditControl()
    {
      InitializeComponent();

      // Fills the type list from the enum, skipping Unknown and any value marked not browsable, so
      // combo indexes need not match enum values and lookups must go through SelectObjectType.
      foreach (ForEachFileObjectType type in Enum.GetValues(typeof(ForEachFileObjectType)))
      {
        if (type != ForEachFileObjectType.Unknown)
        {
          //check if this object type is browsable
          var browseble = AttributeHelper.GetEnumValueAttribute<BrowsableAttribute>(type);
          if (browseble == null || browseble.Browsable)
          {
            var item = new Display<ForEachFileObjectType>(type, AttributeHelper.GetEnumDisplayName(type));
            uxType.Items.Add(item);
          }
        }
      }

      // Selecting index 0 raises SelectedIndexChanged, which calls Save before any value is
      // loaded; this assumes at least one browsable type exists, or setting the index throws.
      uxType.SelectedIndex = 0;

      uxValue.ValueChanged += HandleValueValueChanged;
      uxSearchPattern.ValueChanged += HandleSearchValueChanged;
      uxValue.NoTokensAvailableMessage = Obnevio.Workflow.Resources.NoCollectionTokensAvailable;

      // Sets visibility and height for the first type before OnLoadValue applies the stored one.
      UpdateEnabledStates();
      UpdateLayout();
    }

    /// <summary>
    /// Returns Value as ForEachFileOptions
    /// </summary>
    private ForEachFileOptions Options => (ForEachFileOptions)Value;

    /// <summary>
    /// Updates the state of the Edit Panel based on what property is selected
    /// </summary>
    public override void RefreshValue()
    {
      base.RefreshValue();

      uxValue.TextBox.Text = Options.TokenValue;
      uxSearchPattern.TextBox.Text = Options.Filter;
    }

    /// <summary>
    /// Called when the value needs to be loaded to the form
    /// </summary>
    protected override void OnLoadValue()
    {
      var options = Options;

      uxValue.Value = options.TokenValue;
      // Changing the selection here raises HandleSelectedObjectTypeChanged, which saves mid-load
      // while the checkboxes still hold their old state.
      SelectObjectType(options.TokenObjectType);
      uxIncludeSearch.Checked = options.ApplyFilter;
      uxSearchPattern.Value = options.Filter;
      uxIncludeSubFolders.Checked = options.Flags.HasFlag(ForEachFileFlags.IncludeSubFolders);
      UpdateEnabledStates();
      UpdateLayout();
    }

    /// <summary>
    /// Called when the value needs to be saved from the form
    /// </summary>
    protected override void OnSaveValue()
    {
      // Builds a fresh options object each time and assigns it only when it differs, so repeated
      // saves from change events do not raise a value change.
      var options = new ForEachFileOptions();
      options.FromTokenValue = true;
      options.TokenValue = uxValue.Value;
      options.TokenObjectType = GetSelectedObjectType();
      options.Flags = ForEachFileFlags.None;
      options.ApplyFilter = uxIncludeSearch.Checked;
      options.Filter = uxSearchPattern.Value;
      // Overwrites the None set above; IncludeSubFolders is the only flag this panel keeps, so any
      // other flag is dropped on save.
      options.Flags = uxIncludeSubFolders.Checked ? ForEachFileFlags.IncludeSubFolders : ForEachFileFlags.None;

      if (!ForEachFileOptions.Equals(options, Options))
      {
        Value = options;
      }
    }

    /// <summary>
    /// Called if the activity's tokens need to be updated
    /// </summary>
    protected override void UpdateControlTokens()
    {
      base.UpdateControlTokens();

      uxValue.ClearProxyTokens();
      uxSearchPattern.ClearProxyTokens();

      var type = GetSelectedObjectType();
      // A folder path accepts any token, while other types limit the value to single values or
      // file lists.
      if (type == ForEachFileObjectType.WindowsDirectory)
      {
        uxValue.SetProxyTokens(ContextActivity);
      }
      else
      {
        uxValue.SetProxyTokens(ContextActivity, TokenMetaTypes.Value, TokenMetaTypes.FileList);
      }
      uxSearchPattern.SetProxyTokens(ContextActivity);
      // Reparses after the token sets change so text typed earlier is matched against the new
      // tokens.
      uxValue.TextBox.ReparseTokens();
      uxSearchPattern.TextBox.ReparseTokens();
    }

    /// <summary>
    /// Called when the context of the edit panel changed
    /// </summary>
    protected override void OnContextChanged()
    {
      base.OnContextChanged();
    }

    /// <summary>
    ///  Called by Designer to update control to reflect read only state
    /// </summary>
    protected override void OnReadOnlyChanged()
    {
      base.OnReadOnlyChanged();

      uxType.Enabled = !ReadOnly;
      uxValue.ReadOnly = ReadOnly;
      uxSearchPattern.ReadOnly = ReadOnly;

      UpdateEnabledStates();
    }

    /// <summary>
    /// Called when the combo box is loaded to the correct object type
    /// </summary>
    /// <param name="forEachFileObjectType"></param>
    private void SelectObjectType(ForEachFileObjectType forEachFileObjectType)
    {
      for (int i = 0; i < uxType.Items.Count; i++)
      {
        Display<ForEachFileObjectType> item = (Display<ForEachFileObjectType>)uxType.Items[i];
        if (item.Value == forEachFileObjectType)
        {
          uxType.SelectedIndex = i;
          break;
        }
      }
    }

    private void HandleSelectedObjectTypeChanged(object sender, EventArgs e)
    {
      // Saves before refreshing tokens and layout so the new type is stored even though the value
      // text is left as typed.
      Save();
      UpdateControlTokens();
      UpdateEnabledStates();
      UpdateLayout();
    }

    /// <summary>
    /// Updates the enabled state of UI controls
    /// </summary>
    private void UpdateEnabledStates()
    {
      var type = GetSelectedObjectType();
      var isWindowsDirectory = type == ForEachFileObjectType.WindowsDirectory;

      uxIncludeSubFolders.Enabled = isWindowsDirectory && !ReadOnly;
      uxIncludeSearch.Enabled = isWindowsDirectory && !ReadOnly;
      // The pattern box does not check ReadOnly because OnReadOnlyChanged already makes it
      // read-only; it is enabled only for folders with filtering switched on.
      uxSearchPattern.Enabled = isWindowsDirectory && uxIncludeSearch.Checked;
    }

    /// <summary>
    /// Updates the layout of the controls
    /// </summary>
    private void UpdateLayout()
    {
      var type = GetSelectedObjectType();
      var isWindowsDirectory = type == ForEachFileObjectType.WindowsDirectory;

      uxIncludeSubFolders.Visible = isWindowsDirectory;
      uxIncludeSearch.Visible = isWindowsDirectory;
      uxSearchPattern.Visible = isWindowsDirectory;
      uxSearchHelp.Visible = isWindowsDirectory;

      uxValueLabel.Text = $"{(isWindowsDirectory ? CommonWorkflowStrings.FolderPath : CommonWorkflowStrings.FileCollection)}:";
      uxValue.UseAsTokenSelector = !isWindowsDirectory;
      // Shrinks the panel to end at the last visible control, the pattern box for folders and the
      // value box otherwise.
      Height = isWindowsDirectory ? uxSearchPattern.Bottom : uxValue.Bottom;
    }

    /// <summary>
    /// Gets what is currently selected in the combo box of type ForEachFileObjectType
    /// </summary>
    /// <returns></returns>
    private ForEachFileObjectType GetSelectedObjectType()
    {
      if (uxType.SelectedItem is Display<ForEachFileObjectType> item)
        return item.Value;
      // Unknown means nothing is selected and is treated like any non-folder type by the update
      // methods.
      return ForEachFileObjectType.Unknown;
    }

    /// <summary>
    /// Called when the value in the TokenTextBox becomes valid
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void HandleValueValueChanged(object sender, ChangedEventArgs<string> e)
    {
      Save();
    }

    private void HandleSearchValueChanged(object sender, ChangedEventArgs<string> e)
    {
      Save();
    }

    /// <summary>
    /// Called when the include subfolder check box toggles
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void HandleIncludeSubFoldersCheckChanged(object sender, EventArgs e)
    {
      Save();
    }

    /// <summary>
    /// Called when the filter check box is toggled
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void uxIncludeSearch_CheckedChanged(object sender, EventArgs e)
    {
      // Enables the pattern box before saving so its state matches the checkbox even if the save
      // raises.
      UpdateEnabledStates();
      Save();
    }

    /// <summary>
    /// Show the edit panel help
    /// </summary>
    private void uxSearchHelp_Click(object sender, EventArgs e)
    {
      LfHelpProvider.ShowHelp(this, HelpNavigator.Topic, "For Each File - Files", true, HelpEventSource.ExposedAPI, null);
    }
  }
}
