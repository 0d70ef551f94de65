/*
 * Modal dialog that lets the user pick which LFColumnType values to show as extra entry columns.
 * The constructor fills a checked list with every supported column, sorted by display name.
 * Callers preset the checks with SetCheckedColumns and read them back with GetCheckedColumns after
 * OK. A check-all box and the item list drive each other through two event handlers that share the
 * updatingSelectAll flag. In read-only mode the list can't be changed.
 */
namespace Obnevio.Workflow.Activities.FindEntry.UI
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using Obnevio.Connection.Lfso;

    public class AdditionalEntryPropertiesDialog : Obnevio.UI.AbstractDialogForm
    {
        /// <summary>
        /// Set while one of the two check handlers is changing the other control, so the event that
        /// change raises is ignored instead of bouncing back.
        /// </summary>
        private bool updatingSelectAll;

        private System.ComponentModel.IContainer components;
        private Label uxInstructionsLabel;
        private Button uxCancel;
        private Button uxOK;
        private Button uxHelp;
        private CheckedListBox uxItems;
        private CheckBox uxCheckAll;
        private Obnevio.UI.LfLinkLabel uxClearItems;

        public AdditionalEntryPropertiesDialog()
        {
            this.InitializeComponent();
            this.ListAvailableColumns();
        }

        /// <summary>
        /// Checks each listed item whose column is in the set; columns in the set that aren't
        /// listed are ignored. Each SetItemChecked raises ItemCheck, so checking any item also
        /// turns on the check-all box. Unchecked entries are removed only when ReadOnly is already
        /// true at the time of this call.
        /// </summary>
        public void SetCheckedColumns(IEnumerable<LFColumnType> list)
        {
            HashSet<LFColumnType> set = new HashSet<LFColumnType>(list);
            for (int i = 0; i < this.uxItems.Items.Count; i++)
            {
                Obnevio.Collections.Display<LFColumnType> display = (Obnevio.Collections.Display<LFColumnType>)this.uxItems.Items[i];
                this.uxItems.SetItemChecked(i, set.Contains(display.Value));
            }
            if (base.ReadOnly)
            {
                this.uxItems.BeginUpdate();
                // Walks backward so that removing an item doesn't shift the indices still to be
                // visited.
                for (int j = this.uxItems.Items.Count - 1; j >= 0; j--)
                {
                    if (!this.uxItems.GetItemChecked(j))
                    {
                        this.uxItems.Items.RemoveAt(j);
                    }
                }
                this.uxItems.EndUpdate();
            }
        }

        public List<LFColumnType> GetCheckedColumns()
        {
            List<LFColumnType> list = new List<LFColumnType>();
            for (int i = 0; i < this.uxItems.Items.Count; i++)
            {
                if (this.uxItems.GetItemChecked(i))
                {
                    Obnevio.Collections.Display<LFColumnType> display = (Obnevio.Collections.Display<LFColumnType>)this.uxItems.Items[i];
                    list.Add(display.Value);
                }
            }
            return list;
        }

        protected override void OnReadOnlyChanged()
        {
            this.uxOK.Visible = !base.ReadOnly;
            this.uxCancel.Text = base.ReadOnly ? CommonWorkflowStrings.Close : CommonWorkflowStrings.Cancel;
            this.uxCheckAll.Enabled = !base.ReadOnly;
            this.uxClearItems.Visible = false;
            if (base.ReadOnly)
            {
                this.uxInstructionsLabel.Text = Resources.AdditionalPropertiesDialogCaptionReadOnly + ":";
                this.uxItems.BackColor = SystemColors.Control;
            }
        }

        /// <summary>
        /// Ctrl+A toggles the check-all box, which in turn checks or unchecks every item.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == (Keys.A | Keys.Control))
            {
                this.uxCheckAll.Checked = !this.uxCheckAll.Checked;
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        private bool ExcludeColumn(LFColumnType column)
        {
            return EntryListingColumnsUtil.IsNonsupportedColumn(column);
        }

        /// <summary>
        /// Skips columns that EntryListingColumnsUtil flags as unsupported. Names come from the
        /// display-name attribute, with the enum member name as the fallback.
        /// </summary>
        private void ListAvailableColumns()
        {
            List<Obnevio.Collections.Display<LFColumnType>> list = new List<Obnevio.Collections.Display<LFColumnType>>();
            foreach (LFColumnType column in Enum.GetValues(typeof(LFColumnType)))
            {
                if (!this.ExcludeColumn(column))
                {
                    string displayName = Obnevio.AttributeHelper.GetDisplayName(column, column.ToString());
                    Obnevio.Collections.Display<LFColumnType> item = new Obnevio.Collections.Display<LFColumnType>(column, displayName);
                    list.Add(item);
                }
            }
            list = (from display in list
                    orderby display.DisplayValue
                    select display).ToList<Obnevio.Collections.Display<LFColumnType>>();
            this.uxItems.Items.AddRange(list.ToArray());
        }

        /// <summary>
        /// Applies the new check-all state to every item; the guard stops each item's ItemCheck
        /// from changing check-all back.
        /// </summary>
        private void uxCheckAll_CheckedChanged(object sender, EventArgs e)
        {
            if (!this.updatingSelectAll)
            {
                this.updatingSelectAll = true;
                for (int i = 0; i < this.uxItems.Items.Count; i++)
                {
                    this.uxItems.SetItemCheckState(i, this.uxCheckAll.Checked ? CheckState.Checked : CheckState.Unchecked);
                }
                this.updatingSelectAll = false;
            }
        }

        private void HandleClearItemsLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Unchecking check-all clears every item through uxCheckAll_CheckedChanged.
            this.uxCheckAll.Checked = false;
        }

        /// <summary>
        /// ItemCheck fires before the item's state changes. In read-only mode the change is
        /// cancelled by restoring the current value. Otherwise check-all follows the items: any
        /// newly checked item turns it on, and it turns off only when the item being unchecked is
        /// the last checked one, which is when CheckedItems.Count is still 1.
        /// </summary>
        private void uxItems_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (base.ReadOnly)
            {
                e.NewValue = e.CurrentValue;
            }
            else if (!this.updatingSelectAll)
            {
                this.updatingSelectAll = true;
                if (e.NewValue == CheckState.Checked)
                {
                    this.uxCheckAll.Checked = true;
                }
                else if (this.uxItems.CheckedItems.Count == 1)
                {
                    this.uxCheckAll.Checked = false;
                }
                this.updatingSelectAll = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: OK and Cancel are the accept and cancel buttons, so Enter and Escape
        /// close the dialog with those results, and both check handlers are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdditionalEntryPropertiesDialog));
            this.uxInstructionsLabel = new Label();
            this.uxCancel = new Button();
            this.uxOK = new Button();
            this.uxHelp = new Button();
            this.uxItems = new CheckedListBox();
            this.uxCheckAll = new CheckBox();
            this.uxClearItems = new Obnevio.UI.LfLinkLabel();
            this.SuspendLayout();
            // 
            // uxInstructionsLabel
            // 
            resources.ApplyResources(this.uxInstructionsLabel, "uxInstructionsLabel");
            this.uxInstructionsLabel.Name = "uxInstructionsLabel";
            // 
            // uxCancel
            // 
            resources.ApplyResources(this.uxCancel, "uxCancel");
            this.uxCancel.DialogResult = DialogResult.Cancel;
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.UseVisualStyleBackColor = true;
            // 
            // uxOK
            // 
            resources.ApplyResources(this.uxOK, "uxOK");
            this.uxOK.DialogResult = DialogResult.OK;
            this.uxOK.Name = "uxOK";
            this.uxOK.UseVisualStyleBackColor = true;
            // 
            // uxHelp
            // 
            resources.ApplyResources(this.uxHelp, "uxHelp");
            this.uxHelp.Name = "uxHelp";
            this.uxHelp.UseVisualStyleBackColor = true;
            // 
            // uxItems
            // 
            resources.ApplyResources(this.uxItems, "uxItems");
            this.uxItems.FormattingEnabled = true;
            this.uxItems.Name = "uxItems";
            this.uxItems.ItemCheck += new ItemCheckEventHandler(this.uxItems_ItemCheck);
            // 
            // uxCheckAll
            // 
            resources.ApplyResources(this.uxCheckAll, "uxCheckAll");
            this.uxCheckAll.Name = "uxCheckAll";
            this.uxCheckAll.UseVisualStyleBackColor = true;
            this.uxCheckAll.CheckedChanged += new EventHandler(this.uxCheckAll_CheckedChanged);
            // 
            // uxClearItems
            // 
            resources.ApplyResources(this.uxClearItems, "uxClearItems");
            this.uxClearItems.Cursor = Cursors.Hand;
            this.uxClearItems.LookStupidLikeStandardLinkLabel = true;
            this.uxClearItems.Name = "uxClearItems";
            this.uxClearItems.UseSystemPainting = true;
            this.uxClearItems.LinkClicked += new LinkLabelLinkClickedEventHandler(this.HandleClearItemsLinkClicked);
            // 
            // AdditionalEntryPropertiesDialog
            // 
            this.AcceptButton = this.uxOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.Controls.Add(this.uxClearItems);
            this.Controls.Add(this.uxCheckAll);
            this.Controls.Add(this.uxItems);
            this.Controls.Add(this.uxHelp);
            this.Controls.Add(this.uxOK);
            this.Controls.Add(this.uxCancel);
            this.Controls.Add(this.uxInstructionsLabel);
            this.HelpButton = this.uxHelp;
            this.HelpTopic = "Resources/Activities/SelectAdditionalProperties";
            this.Name = "AdditionalEntryPropertiesDialog";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
