/*
 * Dialog for creating or editing one document manipulation item of three kinds: find/replace,
 * simple mail merge, or region (table) mail merge. The constructor builds one panel per kind,
 * fills the type combo box and loads any existing item into the matching panel. Choosing a type
 * swaps that panel into the content area. GetResult reads the item back from the panel for the
 * selected type, and the OK button is gated on validation only for find/replace.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Windows.Forms;
using Obnevio.Collections;
using Obnevio.Serialization;
using Obnevio.UI;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.DocumentEditing.UI
{
  public class ConfigureModificationsDialog : AbstractDialogForm
  {
    private FindReplaceItemPanel findReplaceItemPanel;

    private SimpleMailMergePanel simpleMergePanel;

    private DataMailMergePanel dataTableMergePanel;

    private ManipulationItem existingItem;

    public ConfigureModificationsDialog(IActivityProxyEx activity, ManipulationItem item)
    {
      InitializeComponent();

      findReplaceItemPanel = new FindReplaceItemPanel();
      findReplaceItemPanel.InitializeTokenControls(activity);
      findReplaceItemPanel.ValueChanged += new EventHandler(OnFindReplaceValueChanged);
      simpleMergePanel = new SimpleMailMergePanel();
      simpleMergePanel.InitializeTokenControls(activity);
      dataTableMergePanel = new DataMailMergePanel();
      dataTableMergePanel.InitializeTokenControls(activity);

      existingItem = item;
      // Entries are added in this order so that indexes 0, 1 and 2 match the SelectedIndex values
      // set below. Setting SelectedIndex raises SelectedIndexChanged, which is wired in
      // InitializeComponent and shows the panel. If item is of neither type, no index is set here.
      uxItemType.Items.Add(new Display<ManipulationItemType>(ManipulationItemType.FindReplace, AttributeHelper.GetEnumDisplayName(ManipulationItemType.FindReplace)));
      uxItemType.Items.Add(new Display<ManipulationItemType>(ManipulationItemType.SimpleMerge, AttributeHelper.GetEnumDisplayName(ManipulationItemType.SimpleMerge)));
      uxItemType.Items.Add(new Display<ManipulationItemType>(ManipulationItemType.RegionMerge, AttributeHelper.GetEnumDisplayName(ManipulationItemType.RegionMerge)));
      if (existingItem is FindReplaceItemOption)
      {
        findReplaceItemPanel.SetItem((FindReplaceItemOption)existingItem);
        uxItemType.SelectedIndex = 0;
      }
      else if (existingItem is MailMergeOptions)
      {
        MailMergeOptions item2 = (MailMergeOptions)existingItem;
        // Any merge type other than SimpleMerge is loaded into the table merge panel.
        if (item2.ItemType == ManipulationItemType.SimpleMerge)
        {
          simpleMergePanel.MergeItems = item2.SimpleMergeItems;
          simpleMergePanel.Flags = item2.Flags;
          uxItemType.SelectedIndex = 1;
        }
        else
        {
          dataTableMergePanel.SetItem(item2);
          uxItemType.SelectedIndex = 2;
        }
      }
    }

    protected override void OnReadOnlyChanged()
    {
      base.OnReadOnlyChanged();

      findReplaceItemPanel.SetReadOnly(this.ReadOnly);
      simpleMergePanel.ReadOnly = this.ReadOnly;
      dataTableMergePanel.ReadOnly = this.ReadOnly;
      // Read-only mode disables the type selector so the kind of item cannot change.
      uxTypeFlowPanel.Enabled = !this.ReadOnly;
    }

    public ManipulationItemType SelectedItemType
    {
      get 
      {
        Display<ManipulationItemType> selectedValue = uxItemType.SelectedItem as Display<ManipulationItemType>;
        if (selectedValue != null)
        {
          return selectedValue.Value;
        }
        // With no selection, the dialog behaves as find/replace.
        return ManipulationItemType.FindReplace;
      }
    }

    public ManipulationItem GetResult()
    {
      if (this.SelectedItemType == ManipulationItemType.FindReplace)
      {
        return findReplaceItemPanel.GetItem();
      }
      else if (this.SelectedItemType == ManipulationItemType.SimpleMerge)
      {
        // A simple merge is built as a new MailMergeOptions from the panel's items and flags
        // rather than by updating existingItem.
        MailMergeOptions item = new MailMergeOptions();
        item.SimpleMergeItems = simpleMergePanel.MergeItems;
        item.ItemType = ManipulationItemType.SimpleMerge;
        item.Flags = simpleMergePanel.Flags;
        return item;
      }
      else if (this.SelectedItemType == ManipulationItemType.RegionMerge)
      {
        return dataTableMergePanel.GetItem();
      }
      return null;
    }

    /// <summary>
    /// Clearing first leaves only the selected type's panel in the content area, and OK
    /// availability is then recomputed for the new type.
    /// </summary>
    private void uxItemType_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (this.SelectedItemType == ManipulationItemType.FindReplace)
      {
        uxContentPanel.Controls.Clear();
        uxContentPanel.Controls.Add(findReplaceItemPanel);
        findReplaceItemPanel.Dock = DockStyle.Fill;
      }
      else if (this.SelectedItemType == ManipulationItemType.SimpleMerge)
      {
        uxContentPanel.Controls.Clear();
        uxContentPanel.Controls.Add(simpleMergePanel);
        simpleMergePanel.Dock = DockStyle.Fill;
      }
      else if (this.SelectedItemType == ManipulationItemType.RegionMerge)
      {
        uxContentPanel.Controls.Clear();
        uxContentPanel.Controls.Add(dataTableMergePanel);
        dataTableMergePanel.Dock = DockStyle.Fill;
      }
      UpdateOKEnabled();
    }

    private void OnFindReplaceValueChanged(object sender, EventArgs e)
    {
      UpdateOKEnabled();
    }

    /// <summary>
    /// Only find/replace is validated, and only its panel's ValueChanged is subscribed; both merge
    /// types always allow OK.
    /// </summary>
    private void UpdateOKEnabled()
    {
      if (this.SelectedItemType == ManipulationItemType.FindReplace)
      {
        uxOK.Enabled = findReplaceItemPanel.IsValid;
      }
      else
      {
        uxOK.Enabled = true;
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Designer-generated layout. uxOK and uxCancel close the dialog with OK and Cancel results,
    /// and the SelectedIndexChanged handler is attached here, before the constructor selects an
    /// item type.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigureModificationsDialog));
      this.uxTypeFlowPanel = new Obnevio.UI.FlowPanel();
      this.uxItemType = new Obnevio.UI.ComboBoxEx();
      this.uxItemTypeLabel = new System.Windows.Forms.Label();
      this.uxContentPanel = new Obnevio.UI.RtlPanel();
      this.uxHelp = new System.Windows.Forms.Button();
      this.uxCancel = new System.Windows.Forms.Button();
      this.uxOK = new System.Windows.Forms.Button();
      this.uxTypeFlowPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // uxTypeFlowPanel
      // 
      resources.ApplyResources(this.uxTypeFlowPanel, "uxTypeFlowPanel");
      this.uxTypeFlowPanel.ArrangeByTabOrder = true;
      this.uxTypeFlowPanel.Controls.Add(this.uxItemType);
      this.uxTypeFlowPanel.Controls.Add(this.uxItemTypeLabel);
      this.uxTypeFlowPanel.Name = "uxTypeFlowPanel";
      this.uxTypeFlowPanel.ResizeControlsToFitHorizontally = ((Obnevio.UI.FlowPanel.AutoResize)((Obnevio.UI.FlowPanel.AutoResize.Width | Obnevio.UI.FlowPanel.AutoResize.MarginRight)));
      // 
      // uxItemType
      // 
      resources.ApplyResources(this.uxItemType, "uxItemType");
      this.uxItemType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.uxItemType.DropDownWidth = 534;
      this.uxItemType.FormattingEnabled = true;
      this.uxItemType.InstructionTextColor = System.Drawing.SystemColors.GrayText;
      this.uxItemType.IsDataLoaded = false;
      this.uxItemType.Name = "uxItemType";
      this.uxItemType.UseDisplayNameAttributeToDisplay = true;
      this.uxItemType.UserDelayLoadData = null;
      this.uxItemType.ValueChangedTimerTick = 1000;
      this.uxItemType.SelectedIndexChanged += new System.EventHandler(this.uxItemType_SelectedIndexChanged);
      // 
      // uxItemTypeLabel
      // 
      resources.ApplyResources(this.uxItemTypeLabel, "uxItemTypeLabel");
      this.uxItemTypeLabel.Name = "uxItemTypeLabel";
      // 
      // uxContentPanel
      // 
      resources.ApplyResources(this.uxContentPanel, "uxContentPanel");
      this.uxContentPanel.Name = "uxContentPanel";
      this.uxContentPanel.RightToLeftLayout = false;
      // 
      // uxHelp
      // 
      resources.ApplyResources(this.uxHelp, "uxHelp");
      this.uxHelp.Name = "uxHelp";
      this.uxHelp.UseVisualStyleBackColor = true;
      // 
      // uxCancel
      // 
      resources.ApplyResources(this.uxCancel, "uxCancel");
      this.uxCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.uxCancel.Name = "uxCancel";
      this.uxCancel.UseVisualStyleBackColor = true;
      // 
      // uxOK
      // 
      resources.ApplyResources(this.uxOK, "uxOK");
      this.uxOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.uxOK.Name = "uxOK";
      this.uxOK.UseVisualStyleBackColor = true;
      // 
      // ConfigureModificationsDialog
      // 
      this.AcceptButton = this.uxOK;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.uxCancel;
      this.Controls.Add(this.uxOK);
      this.Controls.Add(this.uxCancel);
      this.Controls.Add(this.uxHelp);
      this.Controls.Add(this.uxContentPanel);
      this.Controls.Add(this.uxTypeFlowPanel);
      this.HelpButton = this.uxHelp;
      this.HelpTopic = "Update Word Document";
      this.Name = "ConfigureManipulationDialog";
      this.uxTypeFlowPanel.ResumeLayout(false);
      this.uxTypeFlowPanel.PerformLayout();
      this.ResumeLayout(false);

    }

    private System.ComponentModel.IContainer components;
    private FlowPanel uxTypeFlowPanel;
    private ComboBoxEx uxItemType;
    private System.Windows.Forms.Label uxItemTypeLabel;
    private RtlPanel uxContentPanel;
    private System.Windows.Forms.Button uxHelp;
    private System.Windows.Forms.Button uxCancel;
    private System.Windows.Forms.Button uxOK;
    #endregion
  }
}
