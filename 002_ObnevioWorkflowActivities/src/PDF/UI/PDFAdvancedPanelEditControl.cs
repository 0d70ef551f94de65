/*
 * Edits four advanced PDF field options: appearance generation, non-breaking space replacement,
 * custom font embedding and the custom font itself, which is a token text box. OnLoadValue copies
 * the options object held in Value into the controls. Each control change calls Save. OnSaveValue
 * builds a fresh options object from the controls and assigns it to Value only when it differs
 * from the current one. The font box is enabled only while embedding is checked.
 */
using Obnevio.Workflow.Activities.PDF.Field;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

namespace Obnevio.Workflow.Activities.PDF.UI
{
    public class PDFAdvancedPanelEditControl : Obnevio.Workflow.UI.ActivityEditPanelControl
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.CheckBox uxAlign;
        private System.Windows.Forms.CheckBox uxReplaceThings;
        private System.Windows.Forms.CheckBox uxEmbedFont;
        private Obnevio.Workflow.UI.TokenTextboxWithMenu uxCustomFont;

        public PDFAdvancedPanelEditControl()
        {
            InitializeComponent();
            // Subscribed in code rather than in InitializeComponent; every change to the font text
            // calls Save.
            uxCustomFont.ValueChanged += HandleCustomFontChanged;
        }

        protected override void OnLoadValue()
        {
            var formAdvanced = (PDFFieldActivityAdvancedOptions)Value;

            uxAlign.Checked = formAdvanced.GenerateAppearances;
            uxReplaceThings.Checked = formAdvanced.ReplaceNonBreakingSpaces;
            uxEmbedFont.Checked = formAdvanced.EmbedCustomFont;
            uxCustomFont.Value = formAdvanced.CustomFont;
        }

        protected override void OnSaveValue()
        {
            var advanced = new PDFFieldActivityAdvancedOptions();
            advanced.ReplaceNonBreakingSpaces = uxReplaceThings.Checked;
            advanced.GenerateAppearances = uxAlign.Checked;
            advanced.EmbedCustomFont = uxEmbedFont.Checked;
            advanced.CustomFont = uxCustomFont.Value;

            var value = (PDFFieldActivityAdvancedOptions)Value;

            // Value is reassigned only when the new options differ from the current ones by
            // Equals. A save that reproduces the loaded settings therefore leaves Value as it was.
            if (!advanced.Equals(value))
            {
                Value = advanced;
            }
        }

        /// <summary>
        /// After the base refresh, sets the font box's tokens from ContextActivity and reparses the
        /// text box contents.
        /// </summary>
        protected override void UpdateControlTokens()
        {
            base.UpdateControlTokens();
            uxCustomFont.SetProxyTokens2(this.ContextActivity, false);
            uxCustomFont.TextBox.ReparseTokens();
        }

        protected override void OnReadOnlyChanged()
        {
            UpdateEnabledState();
        }

        private void HandleAlignCheckChanged(object sender, EventArgs e)
        {
            Save();
        }

        private void HandleReplaceThingsCheckChanged(object sender, EventArgs e)
        {
            Save();
        }

        /// <summary>
        /// Unlike the other check boxes, this one refreshes the enabled state before saving,
        /// because the font box's Enabled follows this check box.
        /// </summary>
        private void uxEmbedFont_CheckedChanged(object sender, EventArgs e)
        {
            UpdateEnabledState();
            Save();
        }

        private void HandleCustomFontChanged(object sender, Obnevio.ChangedEventArgs<string> e)
        {
            Save();
        }

        private void UpdateEnabledState()
        {
            uxAlign.Enabled = !ReadOnly;
            uxReplaceThings.Enabled = !ReadOnly;
            uxEmbedFont.Enabled = !ReadOnly;
            // Enabled follows the embed check box, not ReadOnly, while ReadOnly is applied
            // separately. So in read-only mode with embedding checked, the font box is enabled but
            // read-only.
            uxCustomFont.Enabled = uxEmbedFont.Checked;
            uxCustomFont.ReadOnly = ReadOnly;
        }

        #region Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PDFAdvancedPanelEditControl));
            this.uxAlign = new System.Windows.Forms.CheckBox();
            this.uxReplaceThings = new System.Windows.Forms.CheckBox();
            this.uxEmbedFont = new System.Windows.Forms.CheckBox();
            this.uxCustomFont = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
            this.SuspendLayout();
            // 
            // uxAlign
            // 
            resources.ApplyResources(this.uxAlign, "uxAlign");
            this.uxAlign.AutoEllipsis = true;
            this.uxAlign.Name = "uxAlign";
            this.uxAlign.UseVisualStyleBackColor = true;
            this.uxAlign.CheckedChanged += new System.EventHandler(this.HandleAlignCheckChanged);
            // 
            // uxReplaceThings
            // 
            resources.ApplyResources(this.uxReplaceThings, "uxReplaceThings");
            this.uxReplaceThings.AutoEllipsis = true;
            this.uxReplaceThings.Name = "uxReplaceThings";
            this.uxReplaceThings.UseVisualStyleBackColor = true;
            this.uxReplaceThings.CheckedChanged += new System.EventHandler(this.HandleReplaceThingsCheckChanged);
            // 
            // uxEmbedFont
            // 
            resources.ApplyResources(this.uxEmbedFont, "uxEmbedFont");
            this.uxEmbedFont.AutoEllipsis = true;
            this.uxEmbedFont.Name = "uxEmbedFont";
            this.uxEmbedFont.UseVisualStyleBackColor = true;
            this.uxEmbedFont.CheckedChanged += new System.EventHandler(this.uxEmbedFont_CheckedChanged);
            // 
            // uxCustomFont
            // 
            resources.ApplyResources(this.uxCustomFont, "uxCustomFont");
            this.uxCustomFont.ArrangeByTabOrder = true;
            this.uxCustomFont.BackColor = System.Drawing.Color.Transparent;
            this.uxCustomFont.CacheTokensForTextBox = false;
            this.uxCustomFont.IsValidationWarning = false;
            this.uxCustomFont.LoadChildrentActivityTokens = false;
            this.uxCustomFont.MultilineCount = 3;
            this.uxCustomFont.Name = "uxCustomFont";
            this.uxCustomFont.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.First | Obnevio.UI.FlowPanel.AutoResize.Last;
            this.uxCustomFont.SupportsGoToDefinition = false;
            this.uxCustomFont.SupportsTokenEditor = true;
            this.uxCustomFont.TokenMenuModifier = null;
            this.uxCustomFont.ValidationError = "";
            this.uxCustomFont.ValidationErrors = null;
            // 
            // PDFAdvancedPanelEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxCustomFont);
            this.Controls.Add(this.uxEmbedFont);
            this.Controls.Add(this.uxReplaceThings);
            this.Controls.Add(this.uxAlign);
            this.Name = "PDFAdvancedPanelEditControl";
            this.ResumeLayout(false);
        }
        #endregion Designer generated code
    }
}
