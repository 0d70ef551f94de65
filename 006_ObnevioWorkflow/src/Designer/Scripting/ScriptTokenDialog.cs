/*
 * Lets a user edit one script token's name, type, four attribute flags and tags in a dialog. The
 * public properties read and write straight through to the controls and keep no copy of their own.
 * TokenType maps between the enum and the selected type entry, falling back to an Unknown entry on
 * write and to String on read. The tag list's column widths are refitted at construction, on load
 * and after each resize.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using ToolTip = System.Windows.Forms.ToolTip;
using Obnevio.Collections;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.UI;
using Obnevio.Workflow.Designer;
using Obnevio.UI;

namespace Obnevio.Workflow.Designer.Scripting
{
    public class ScriptTokenDialog : AbstractDialogForm
    {
        private System.Windows.Forms.Label uxNameLabel;
        private System.Windows.Forms.Label uxTypeLabel;
        private System.Windows.Forms.Button uxHelp;
        private System.Windows.Forms.Button uxCancel;
        private System.Windows.Forms.Button uxOK;

        // Controls for handling tokens
        private Obnevio.UI.LfTextBox uxTokenName;
        /// <summary>
        /// Holds only Display&lt;ScriptTokenType&gt; entries, which the TokenType getter and setter
        /// rely on when they cast and enumerate.
        /// </summary>
        private Obnevio.UI.ComboBoxEx uxTypeCombo;
        private System.ComponentModel.IContainer components;
        private Obnevio.UI.RtlGroupBox groupBox1;
        private System.Windows.Forms.CheckBox uxLocked;
        private System.Windows.Forms.CheckBox uxVisible;
        private System.Windows.Forms.CheckBox uxArray;
        private System.Windows.Forms.CheckBox uxGlobal;
        private RtlGroupBox uxTokenTagsContainer;
        private ToolTip toolTip1;
        private TokenTagsControl uxTokenTags;
        private Obnevio.UI.FlowPanelWithLabels uxAttributesFlowPanel;
        private Obnevio.UI.FlowPanelWithLabels uxNameTypeFlowPanel;

        /// <summary>
        /// Constructor
        /// </summary>
        public ScriptTokenDialog()
        {
            // Must run first, because it creates uxTypeCombo and uxTokenTags, which the lines
            // below use.
            this.InitializeComponent();

            // Adds one entry per enum value, in the order Enum.GetValues returns, and pairs each
            // value with its display name. The list is a DropDownList, so these entries are the
            // only choices.
            foreach (ScriptTokenType type in System.Enum.GetValues(typeof(ScriptTokenType)))
            {
                string displayName = AttributeHelper.GetEnumDisplayName(type);
                this.uxTypeCombo.Items.Add(new Display<ScriptTokenType>(type, displayName));
            }

            this.uxTokenTags.AdjustColumnWidths(true);
        }

        #region Controls for handling tokens

        /// <summary>
        /// TokenName property
        /// </summary>
        public string TokenName
        {
            get
            {
                return this.uxTokenName.Text;
            }
            set
            {
                uxTokenName.Text = value;
            }
        }

        /// <summary>
        /// TokenType property
        /// </summary>
        public ScriptTokenType TokenType
        {
            get 
            {
                // When nothing is selected, for example after the setter found neither a match nor
                // an Unknown entry, the cast yields null and the getter answers String.
                Display<ScriptTokenType> item = this.uxTypeCombo.SelectedItem as Display<ScriptTokenType>;
                if (item != null)
                    return item.Value;

                return ScriptTokenType.String;
            }
            set 
            {
                bool bSuccess = false;
                Display<ScriptTokenType> unknownItem = null;
                // The loop stops at the first matching entry. unknownItem matters only when
                // nothing matches, and in that case the loop has visited every entry and kept the
                // Unknown one if it exists.
                foreach (Display<ScriptTokenType> item in this.uxTypeCombo.Items)
                {
                    if (item.Value == value)
                    {
                        this.uxTypeCombo.SelectedItem = item;
                        bSuccess = true;
                        break;
                    }
                    else if (item.Value == ScriptTokenType.Unknown)
                    {
                        unknownItem = item;
                    }
                }

                // Reached only for a value with no entry, such as an integer cast to
                // ScriptTokenType outside its members. If no Unknown entry exists, this clears the
                // selection.
                if (!bSuccess)
                {
                    this.uxTypeCombo.SelectedItem = unknownItem;
                }
            }
        }

        /// <summary>
        /// IsVisible property
        /// </summary>
        public bool IsVisible
        {
            get 
            {
                return this.uxVisible.Checked;
            }
            set 
            {
                this.uxVisible.Checked = value;
            }
        }

        /// <summary>
        /// IsArray property
        /// </summary>
        public bool IsArray
        {
            get
            {
                return this.uxArray.Checked;
            }
            set
            {
                this.uxArray.Checked = value;
            }
        }

        /// <summary>
        /// IsGlobal property
        /// </summary>
        public bool IsGlobal
        {
            get
            {
                return this.uxGlobal.Checked;
            }
            set 
            {
                this.uxGlobal.Checked = value;
            }
        }

        /// <summary>
        /// IsLocked property
        /// </summary>
        public bool IsLocked
        {
            get
            {
                return this.uxLocked.Checked;
            }
            set
            {
                this.uxLocked.Checked = value;
            }
        }

        /// <summary>
        /// MetaTypes property
        /// </summary>
        public TokenMetaTypes MetaTypes
        {
            // Passes straight through to the tag control, which InitializeComponent starts at 0.
            get { return this.uxTokenTags.MetaTypes; }
            set { this.uxTokenTags.MetaTypes = value; }
        }

        protected override void OnResizeEnd(EventArgs e)
        {
            base.OnResizeEnd(e);
            // Refits the tag list's columns to the new width. OnLoad does the same once the form's
            // size is set at load.
            this.uxTokenTags.AdjustColumnWidths(true);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.uxTokenTags.AdjustColumnWidths(true);
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            // components owns toolTip1, which was created with it, so this also disposes the
            // tooltip. The base form disposes the child controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Takes text, sizes and positions from the form's resources. OK and Cancel are the accept
        /// and cancel buttons and carry DialogResult values, so Enter and Escape close the form
        /// with those results.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScriptTokenDialog));
            this.uxNameLabel = new System.Windows.Forms.Label();
            this.uxHelp = new System.Windows.Forms.Button();
            this.uxCancel = new System.Windows.Forms.Button();
            this.uxOK = new System.Windows.Forms.Button();
            this.uxTokenName = new Obnevio.UI.LfTextBox();
            this.uxTypeLabel = new System.Windows.Forms.Label();
            this.uxTypeCombo = new Obnevio.UI.ComboBoxEx();
            this.groupBox1 = new Obnevio.UI.RtlGroupBox();
            this.uxAttributesFlowPanel = new Obnevio.UI.FlowPanelWithLabels();
            this.uxVisible = new System.Windows.Forms.CheckBox();
            this.uxLocked = new System.Windows.Forms.CheckBox();
            this.uxGlobal = new System.Windows.Forms.CheckBox();
            this.uxArray = new System.Windows.Forms.CheckBox();
            this.uxTokenTagsContainer = new Obnevio.UI.RtlGroupBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.uxNameTypeFlowPanel = new Obnevio.UI.FlowPanelWithLabels();
            this.uxTokenTags = new Obnevio.Workflow.UI.TokenTagsControl();
            this.groupBox1.SuspendLayout();
            this.uxAttributesFlowPanel.SuspendLayout();
            this.uxTokenTagsContainer.SuspendLayout();
            this.uxNameTypeFlowPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxNameLabel
            // 
            resources.ApplyResources(this.uxNameLabel, "uxNameLabel");
            this.uxNameLabel.Name = "uxNameLabel";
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
            // uxTokenName
            // 
            resources.ApplyResources(this.uxTokenName, "uxTokenName");
            this.uxTokenName.Name = "uxTokenName";
            this.toolTip1.SetToolTip(this.uxTokenName, resources.GetString("uxTokenName.ToolTip"));
            this.uxTokenName.UseInternalContextMenu = true;
            // 
            // uxTypeLabel
            // 
            resources.ApplyResources(this.uxTypeLabel, "uxTypeLabel");
            this.uxTypeLabel.Name = "uxTypeLabel";
            // 
            // uxTypeCombo
            // 
            resources.ApplyResources(this.uxTypeCombo, "uxTypeCombo");
            this.uxTypeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxTypeCombo.DropDownWidth = 244;
            this.uxTypeCombo.FormattingEnabled = true;
            this.uxTypeCombo.InstructionTextColor = System.Drawing.SystemColors.GrayText;
            this.uxTypeCombo.IsDataLoaded = false;
            this.uxTypeCombo.Name = "uxTypeCombo";
            this.toolTip1.SetToolTip(this.uxTypeCombo, resources.GetString("uxTypeCombo.ToolTip"));
            this.uxTypeCombo.UserDelayLoadData = null;
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.uxAttributesFlowPanel);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.RightToLeftLayout = false;
            this.groupBox1.TabStop = false;
            // 
            // uxAttributesFlowPanel
            // 
            resources.ApplyResources(this.uxAttributesFlowPanel, "uxAttributesFlowPanel");
            this.uxAttributesFlowPanel.Control1 = this.uxVisible;
            this.uxAttributesFlowPanel.Control2 = this.uxLocked;
            this.uxAttributesFlowPanel.Controls.Add(this.uxVisible);
            this.uxAttributesFlowPanel.Controls.Add(this.uxLocked);
            this.uxAttributesFlowPanel.Controls.Add(this.uxGlobal);
            this.uxAttributesFlowPanel.Controls.Add(this.uxArray);
            this.uxAttributesFlowPanel.Label1 = this.uxGlobal;
            this.uxAttributesFlowPanel.Label2 = this.uxArray;
            this.uxAttributesFlowPanel.MinimumControlWidth = 0;
            this.uxAttributesFlowPanel.Name = "uxAttributesFlowPanel";
            // 
            // uxVisible
            // 
            resources.ApplyResources(this.uxVisible, "uxVisible");
            this.uxVisible.Name = "uxVisible";
            this.toolTip1.SetToolTip(this.uxVisible, resources.GetString("uxVisible.ToolTip"));
            this.uxVisible.UseVisualStyleBackColor = true;
            // 
            // uxLocked
            // 
            resources.ApplyResources(this.uxLocked, "uxLocked");
            this.uxLocked.Name = "uxLocked";
            this.toolTip1.SetToolTip(this.uxLocked, resources.GetString("uxLocked.ToolTip"));
            this.uxLocked.UseVisualStyleBackColor = true;
            // 
            // uxGlobal
            // 
            resources.ApplyResources(this.uxGlobal, "uxGlobal");
            this.uxGlobal.Name = "uxGlobal";
            this.toolTip1.SetToolTip(this.uxGlobal, resources.GetString("uxGlobal.ToolTip"));
            this.uxGlobal.UseVisualStyleBackColor = true;
            // 
            // uxArray
            // 
            resources.ApplyResources(this.uxArray, "uxArray");
            this.uxArray.Name = "uxArray";
            this.toolTip1.SetToolTip(this.uxArray, resources.GetString("uxArray.ToolTip"));
            this.uxArray.UseVisualStyleBackColor = true;
            // 
            // uxTokenTagsContainer
            // 
            resources.ApplyResources(this.uxTokenTagsContainer, "uxTokenTagsContainer");
            this.uxTokenTagsContainer.Controls.Add(this.uxTokenTags);
            this.uxTokenTagsContainer.Name = "uxTokenTagsContainer";
            this.uxTokenTagsContainer.RightToLeftLayout = false;
            this.uxTokenTagsContainer.TabStop = false;
            this.toolTip1.SetToolTip(this.uxTokenTagsContainer, resources.GetString("uxTokenTagsContainer.ToolTip"));
            // 
            // uxNameTypeFlowPanel
            // 
            resources.ApplyResources(this.uxNameTypeFlowPanel, "uxNameTypeFlowPanel");
            this.uxNameTypeFlowPanel.Control1 = this.uxTokenName;
            this.uxNameTypeFlowPanel.Control2 = this.uxTypeCombo;
            this.uxNameTypeFlowPanel.Controls.Add(this.uxTokenName);
            this.uxNameTypeFlowPanel.Controls.Add(this.uxTypeCombo);
            this.uxNameTypeFlowPanel.Controls.Add(this.uxNameLabel);
            this.uxNameTypeFlowPanel.Controls.Add(this.uxTypeLabel);
            this.uxNameTypeFlowPanel.Label1 = this.uxNameLabel;
            this.uxNameTypeFlowPanel.Label2 = this.uxTypeLabel;
            this.uxNameTypeFlowPanel.MinimumControlWidth = 0;
            this.uxNameTypeFlowPanel.Name = "uxNameTypeFlowPanel";
            // 
            // uxTokenTags
            // 
            resources.ApplyResources(this.uxTokenTags, "uxTokenTags");
            this.uxTokenTags.MetaTypes = 0;
            this.uxTokenTags.Name = "uxTokenTags";
            this.uxTokenTags.ReadOnly = false;
            this.uxTokenTags.RightToLeftLayout = false;
            // 
            // ScriptTokenDialog
            // 
            this.AcceptButton = this.uxOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.Controls.Add(this.uxTokenTagsContainer);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.uxHelp);
            this.Controls.Add(this.uxCancel);
            this.Controls.Add(this.uxOK);
            this.Controls.Add(this.uxNameTypeFlowPanel);
            this.DoubleBuffered = false;
            this.HelpButton = this.uxHelp;
            this.HelpTopic = "Script Tokens Pane";
            this.Name = "ScriptTokenDialog";
            this.groupBox1.ResumeLayout(false);
            this.uxAttributesFlowPanel.ResumeLayout(false);
            this.uxAttributesFlowPanel.PerformLayout();
            this.uxTokenTagsContainer.ResumeLayout(false);
            this.uxNameTypeFlowPanel.ResumeLayout(false);
            this.uxNameTypeFlowPanel.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
