/*
 * Edits a CopyMetadataCopyOptions flag value through six checkboxes. Load turns the flags into
 * checkbox states, and Save rebuilds the flags from the checkboxes. Every checkbox change calls
 * Save, so Value always reflects the boxes. The isLoading flag stops Load's own checkbox updates
 * from triggering saves. The append and blank-field boxes depend on the fields box, and the
 * security-tag box depends on the tags box.
 */
using Obnevio.UI.EditPanel;
using System;

namespace Obnevio.Workflow.Activities.CopyMetadata
{
    public class CopyMetadataEditControl : EditPanelControlBase
    {
        /// <summary>
        /// Set only while Load runs. Setting Checked fires CheckedChanged, which calls Save, so
        /// without this flag a partly loaded state would be written back into Value.
        /// </summary>
        private bool isLoading;
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.CheckBox uxFields;
        private System.Windows.Forms.CheckBox uxTags;
        private System.Windows.Forms.CheckBox uxTemplate;
        private System.Windows.Forms.CheckBox uxExcludeSecurityTags;
        private Obnevio.UI.AutoSizingCheckBox uxAppendIfMultivalued;
        private System.Windows.Forms.CheckBox uxDoNotCopyBlankFields;

        public CopyMetadataEditControl()
        {
            InitializeComponent();
            uxAppendIfMultivalued.HeightChanged += new EventHandler<ChangedEventArgs<int>>(uxMVHandling_HeightChanged);
        }

        public override void Load()
        {
            isLoading = true;
            var val = (CopyMetadataCopyOptions)Value;
            uxTemplate.Checked = val.HasFlag(CopyMetadataCopyOptions.Template);
            uxFields.Checked = val.HasFlag(CopyMetadataCopyOptions.FieldData);
            uxTags.Checked = val.HasFlag(CopyMetadataCopyOptions.Tags);
            uxExcludeSecurityTags.Checked = val.HasFlag(CopyMetadataCopyOptions.DoNotCopySecurityTags);
            // This box is inverted: it is checked when the ReplaceMultivalueFieldData flag is
            // absent. Save applies the same inversion.
            uxAppendIfMultivalued.Checked = !val.HasFlag(CopyMetadataCopyOptions.ReplaceMultivalueFieldData);
            uxDoNotCopyBlankFields.Checked = val.HasFlag(CopyMetadataCopyOptions.DoNotCopyBlankFields);
            isLoading = false;
        }

        public override void Save()
        {
            if (isLoading) return;

            // Starts from None on every save, so Value ends up holding only the six flags these
            // checkboxes represent.
            CopyMetadataCopyOptions val = CopyMetadataCopyOptions.None;
            if (uxTemplate.Checked)
                val |= CopyMetadataCopyOptions.Template;
            if (uxFields.Checked)
                val |= CopyMetadataCopyOptions.FieldData;
            if (uxTags.Checked)
                val |= CopyMetadataCopyOptions.Tags;
            if (!uxAppendIfMultivalued.Checked)
                val |= CopyMetadataCopyOptions.ReplaceMultivalueFieldData;
            if (uxExcludeSecurityTags.Checked)
                val |= CopyMetadataCopyOptions.DoNotCopySecurityTags;
            if (uxDoNotCopyBlankFields.Checked)
                val |= CopyMetadataCopyOptions.DoNotCopyBlankFields;
            Value = val;
        }

        public override void EditProperty()
        {
            uxTemplate.Focus();
        }

        public override void EditValue()
        {
            // When focus is already inside this control, it moves on to the next property;
            // otherwise it enters at the fields box.
            if (ContainsFocus)
                SelectNextProperty();
            else
                uxFields.Focus();
        }

        public override int GetHeight(int proposedWidth)
        {
            // The append box can wrap onto several lines, so its height is measured at the
            // available width minus its left margin. The margins and heights of the other boxes
            // are then added to it.
            int height = uxAppendIfMultivalued.Top + uxAppendIfMultivalued.GetHeight(proposedWidth - uxAppendIfMultivalued.Margin.Left);
            height += uxAppendIfMultivalued.Margin.Bottom +
                uxTags.Margin.Top + uxTags.Height + uxTags.Margin.Bottom +
                uxExcludeSecurityTags.Margin.Top + uxExcludeSecurityTags.Height + 
                uxDoNotCopyBlankFields.Margin.Bottom + uxDoNotCopyBlankFields.Height;
            return height;
        }

        protected override void OnValueChanged(Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
        {
            // Load runs under isLoading, so the checkbox events it fires do not call Save and set
            // Value again.
            Load();
            base.OnValueChanged(e);
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();

            uxTemplate.Enabled = !ReadOnly;
            uxFields.Enabled = !ReadOnly;
            // Each dependent box is enabled only when its parent box is checked and the control is
            // not read-only.
            uxAppendIfMultivalued.Enabled = uxFields.Checked && !ReadOnly;
            uxTags.Enabled = !ReadOnly;
            uxExcludeSecurityTags.Enabled = uxTags.Checked && !ReadOnly;
            uxDoNotCopyBlankFields.Enabled = uxFields.Checked && !ReadOnly;
        }

        private void uxTemplate_CheckedChanged(object sender, EventArgs e)
        {
            Save();
        }

        private void uxFields_CheckedChanged(object sender, EventArgs e)
        {
            // Applies the same enabling rule as OnReadOnlyChanged as soon as the fields box is
            // toggled.
            uxAppendIfMultivalued.Enabled = uxFields.Checked && !ReadOnly;
            uxDoNotCopyBlankFields.Enabled = uxFields.Checked && !ReadOnly;
            Save();
        }

        private void uxAppendIfMultivalued_CheckedChanged(object sender, EventArgs e)
        {
            Save();
        }

        private void uxTags_CheckedChanged(object sender, EventArgs e)
        {
            uxExcludeSecurityTags.Enabled = uxTags.Checked && !ReadOnly;
            Save();
        }

        private void uxMVHandling_HeightChanged(object sender, ChangedEventArgs<int> e)
        {
            // The append box reports a new height after wrapping, so the control's own height is
            // recalculated for its current width.
            Height = GetHeight(Width);
        }

        private void uxExcludeSecurityTags_CheckedChanged(object sender, EventArgs e)
        {
            Save();
        }

        private void uxDoNotCopyBlankFields_CheckedChanged(object sender, EventArgs e)
        {
            Save();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-style setup: text and layout come from the resources, and every checkbox's
        /// CheckedChanged is wired to its handler here.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CopyMetadataEditControl));
            this.uxFields = new System.Windows.Forms.CheckBox();
            this.uxTags = new System.Windows.Forms.CheckBox();
            this.uxTemplate = new System.Windows.Forms.CheckBox();
            this.uxExcludeSecurityTags = new System.Windows.Forms.CheckBox();
            this.uxAppendIfMultivalued = new Obnevio.UI.AutoSizingCheckBox();
            this.uxDoNotCopyBlankFields = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // uxFields
            // 
            resources.ApplyResources(this.uxFields, "uxFields");
            this.uxFields.AutoEllipsis = true;
            this.uxFields.Name = "uxFields";
            this.uxFields.UseVisualStyleBackColor = true;
            this.uxFields.CheckedChanged += new System.EventHandler(this.uxFields_CheckedChanged);
            // 
            // uxTags
            // 
            resources.ApplyResources(this.uxTags, "uxTags");
            this.uxTags.AutoEllipsis = true;
            this.uxTags.Name = "uxTags";
            this.uxTags.UseVisualStyleBackColor = true;
            this.uxTags.CheckedChanged += new System.EventHandler(this.uxTags_CheckedChanged);
            // 
            // uxTemplate
            // 
            resources.ApplyResources(this.uxTemplate, "uxTemplate");
            this.uxTemplate.AutoEllipsis = true;
            this.uxTemplate.Name = "uxTemplate";
            this.uxTemplate.UseVisualStyleBackColor = true;
            this.uxTemplate.CheckedChanged += new System.EventHandler(this.uxTemplate_CheckedChanged);
            // 
            // uxExcludeSecurityTags
            // 
            resources.ApplyResources(this.uxExcludeSecurityTags, "uxExcludeSecurityTags");
            this.uxExcludeSecurityTags.AutoEllipsis = true;
            this.uxExcludeSecurityTags.Name = "uxExcludeSecurityTags";
            this.uxExcludeSecurityTags.UseVisualStyleBackColor = true;
            this.uxExcludeSecurityTags.CheckedChanged += new System.EventHandler(this.uxExcludeSecurityTags_CheckedChanged);
            // 
            // uxAppendIfMultivalued
            // 
            resources.ApplyResources(this.uxAppendIfMultivalued, "uxAppendIfMultivalued");
            this.uxAppendIfMultivalued.Name = "uxAppendIfMultivalued";
            this.uxAppendIfMultivalued.UseVisualStyleBackColor = true;
            this.uxAppendIfMultivalued.CheckedChanged += new System.EventHandler(this.uxAppendIfMultivalued_CheckedChanged);
            // 
            // uxDoNotCopyBlankFields
            // 
            resources.ApplyResources(this.uxDoNotCopyBlankFields, "uxDoNotCopyBlankFields");
            this.uxDoNotCopyBlankFields.AutoEllipsis = true;
            this.uxDoNotCopyBlankFields.Name = "uxDoNotCopyBlankFields";
            this.uxDoNotCopyBlankFields.UseVisualStyleBackColor = true;
            this.uxDoNotCopyBlankFields.CheckedChanged += new System.EventHandler(this.uxDoNotCopyBlankFields_CheckedChanged);
            // 
            // CopyMetadataEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxDoNotCopyBlankFields);
            this.Controls.Add(this.uxExcludeSecurityTags);
            this.Controls.Add(this.uxTemplate);
            this.Controls.Add(this.uxTags);
            this.Controls.Add(this.uxFields);
            this.Controls.Add(this.uxAppendIfMultivalued);
            this.MinimumSize = new System.Drawing.Size(101, 38);
            this.Name = "CopyMetadataEditControl";
            this.ResumeLayout(false);
        }
    }
} //namespace Obnevio.Workflow.Activities.CopyMetadata
