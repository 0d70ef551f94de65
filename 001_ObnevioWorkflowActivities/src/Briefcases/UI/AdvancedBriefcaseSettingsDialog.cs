/*
 * Shows a dialog that edits one EntryExportOptions bitmap through checkboxes. The constructor
 * stores the bitmap and copies each bit onto its checkbox. Some checkboxes are inverted: for
 * example, uxImageCheckBox is checked when ExcludeImages is clear. Each CheckedChanged handler
 * writes the new state back through a bool property and SetFlag, so the caller can read Flags
 * after the dialog closes. The readOnly argument disables the option checkboxes. Help registration
 * made in the constructor is undone in Dispose.
 */
using System;
using System.Windows.Forms;
using Obnevio.Project;
using Obnevio.UI;


namespace Obnevio.Workflow.Activities.Briefcases.UI
{
    [Obnevio.ComponentModel.HelpTopic("Entries to Copy")]
    public class AdvancedBriefcaseSettingsDialog : AbstractDialogForm
    {
        // fields 
        private EntryExportOptions flags; // entry export flags (bitmap)

        private System.ComponentModel.IContainer components = null;
        private RtlGroupBox uxRangeGroupBox;
        private CheckBox uxRedactionCheckBox;
        private CheckBox uxAnnotationCheckBox;
        private CheckBox uxEdocCheckBox;
        private CheckBox uxTextCheckBox;
        private CheckBox uxImageCheckBox;
        private Label label1;
        private Button uxOK;
        private Button uxCancel;
        private Button uxHelp;
        private RtlGroupBox uxContentGroupBox;
        private CheckBox uxIncludeSubFolders;
        private CheckBox uxFolderTreeCheckBox;
        private CheckBox uxIncludeSignatures;
        private CheckBox uxIncludeThumbnails;
        private CheckBox uxIncludeShortcuts;
        private RtlGroupBox groupBox2;
        private CheckBox uxIncludeAuditData;
        private CheckBox uxIncludeRMData;
        private Label label3;
        private Label label4;
        private CheckBox uxIncludeUserNames;
        private CheckBox uxIncludeDocuments;
        private Label label2;
        private FlowPanelWithLabels uxDocumentsFlowPanelWithLabels;
        private CheckBox uxIncludeVersionHistory;

        // constructor /                
        public AdvancedBriefcaseSettingsDialog(EntryExportOptions flags, Boolean readOnly)
        {
            // This must run first: it creates the checkboxes and wires their CheckedChanged
            // handlers. Setting Checked below can fire a handler, but the handler writes back the
            // same bit it was derived from, so flags does not change.
            InitializeComponent();
            this.flags = flags;

            // Inverted mapping: if flags contains ExcludeImages, HasFlag returns true, so the box
            // starts unchecked.
            this.uxImageCheckBox.Checked = !this.ExcludeImages;
            this.uxTextCheckBox.Checked = !this.ExcludeText;
            this.uxEdocCheckBox.Checked = !this.ExcludeElectFiles;
            this.uxAnnotationCheckBox.Checked = !this.ExcludeAnnotations;
            // RedactFiles and the other Include or Recurse bits map directly: a set bit gives a
            // checked box.
            this.uxRedactionCheckBox.Checked = this.RedactFiles;

            this.uxIncludeSubFolders.Checked = this.RecurseSubfolders;
            this.uxFolderTreeCheckBox.Checked = this.IncludeFolderTree;
            this.uxIncludeThumbnails.Checked = !this.ExcludeThumbails;
            this.uxIncludeSignatures.Checked = this.IncludeSignatures;
            this.uxIncludeShortcuts.Checked = !this.ExcludeShortcuts;
            this.uxIncludeRMData.Checked = this.IncludeRMData;
            this.uxIncludeUserNames.Checked = !this.ExcludeUserNames;
            this.uxIncludeAuditData.Checked = this.IncludeAuditData;
            this.uxIncludeDocuments.Checked = !this.ExcludeDocuments;
            this.uxIncludeVersionHistory.Checked = this.IncludeVersionHistory;

            // This runs after the checkboxes are filled, so a read-only dialog still shows the
            // current values but cannot change them.
            if (readOnly)
            {
                DisableUI();
            }

            // Paired with UnregisterControl in Dispose.
            LfHelpProvider.RegisterControl(this);
        }

        // properties /                 
        public bool ExcludeImages
        {
            get { return HasFlag(EntryExportOptions.ExcludeImages); }
            set { SetFlag(EntryExportOptions.ExcludeImages, value); }
        }

        public bool ExcludeText
        {
            get { return HasFlag(EntryExportOptions.ExcludeText); }
            set { SetFlag(EntryExportOptions.ExcludeText, value); }
        }

        public bool ExcludeDocuments
        {
            get { return HasFlag(EntryExportOptions.ExcludeDocuments); }
            set { SetFlag(EntryExportOptions.ExcludeDocuments, value); }
        }

        public bool ExcludeElectFiles
        {
            get { return HasFlag(EntryExportOptions.ExcludeEdoc); }
            set { SetFlag(EntryExportOptions.ExcludeEdoc, value); }
        }

        public bool ExcludeAnnotations
        {
            get { return HasFlag(EntryExportOptions.ExcludeAnnotations); }
            set { SetFlag(EntryExportOptions.ExcludeAnnotations, value); }
        }

        public bool ExcludeThumbails
        {
            get { return HasFlag(EntryExportOptions.ExcludeThumbnails); }
            set { SetFlag(EntryExportOptions.ExcludeThumbnails, value); }
        }

        public bool IncludeSignatures
        {
            get { return HasFlag(EntryExportOptions.IncludeSignatures); }
            set { SetFlag(EntryExportOptions.IncludeSignatures, value); }
        }

        public bool ExcludeShortcuts
        {
            get { return HasFlag(EntryExportOptions.ExcludeShortcuts); }
            set { SetFlag(EntryExportOptions.ExcludeShortcuts, value); }
        }

        public bool IncludeRMData
        {
            get { return HasFlag(EntryExportOptions.IncludeRMData); }
            set { SetFlag(EntryExportOptions.IncludeRMData, value); }
        }

        public bool IncludeVersionHistory
        {
            get { return HasFlag(EntryExportOptions.IncludeVersionHistory); }
            set { SetFlag(EntryExportOptions.IncludeVersionHistory, value); }
        }

        public bool ExcludeUserNames
        {
            get { return HasFlag(EntryExportOptions.ExcludeUserNames); }
            set { SetFlag(EntryExportOptions.ExcludeUserNames, value); }
        }

        public bool IncludeAuditData
        {
            get { return HasFlag(EntryExportOptions.IncludeAuditData); }
            set { SetFlag(EntryExportOptions.IncludeAuditData, value); }
        }       

        public bool RedactFiles
        {
            get { return HasFlag(EntryExportOptions.RedactFiles); }
            set { SetFlag(EntryExportOptions.RedactFiles, value); }
        }

        public bool RecurseSubfolders
        {
            get { return HasFlag(EntryExportOptions.RecurseSubfolders); }
            set { SetFlag(EntryExportOptions.RecurseSubfolders, value); }
        } 
              
        public bool IncludeFolderTree
        {
            get { return HasFlag(EntryExportOptions.IncludeFolderTree); }
            set { SetFlag(EntryExportOptions.IncludeFolderTree, value); }
        }
        
        

        /// <summary>
        /// Replacing the whole bitmap after construction does not refresh the checkboxes. They only
        /// reflect the value passed to the constructor.
        /// </summary>
        public EntryExportOptions Flags
        {
            get { return this.flags; }
            set { this.flags = value; }
        }
                
        /// <summary>
        /// Enum.HasFlag is true only when every bit of flag is set in flags. A flag value of zero
        /// therefore always returns true.
        /// </summary>
        public bool HasFlag(EntryExportOptions flag)
        {
            return this.flags.HasFlag(flag);
        }

        /// <summary>
        /// Sets or clears only the given bits and leaves the rest alone. For example, with flags =
        /// ExcludeImages | ExcludeText, SetFlag(ExcludeText, false) computes flags &amp;
        /// ~ExcludeText and leaves ExcludeImages. Repeating a call gives the same result.
        /// </summary>
        public void SetFlag(EntryExportOptions flag, Boolean isSet)
        {
            if (isSet)
                this.flags |= flag;
            else
                this.flags &= ~flag;
        }

        
        protected override void Dispose(bool disposing)
        {
            // Unregistration runs whatever the value of disposing, before the components and the
            // base form are released.
            LfHelpProvider.UnregisterControl(this);

            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Only the option checkboxes and three labels are disabled. OK, Cancel and Help stay
        /// enabled, so the dialog can still be closed.
        /// </summary>
        private void DisableUI()
        {
            uxImageCheckBox.Enabled = false;
            uxTextCheckBox.Enabled = false;
            uxEdocCheckBox.Enabled = false;
            uxAnnotationCheckBox.Enabled = false;
            uxRedactionCheckBox.Enabled = false;
            uxIncludeSubFolders.Enabled = false;
            uxFolderTreeCheckBox.Enabled = false;
            uxIncludeThumbnails.Enabled = false;
            uxIncludeSignatures.Enabled = false;
            uxIncludeShortcuts.Enabled = false;
            uxIncludeRMData.Enabled = false;
            uxIncludeUserNames.Enabled = false;
            uxIncludeAuditData.Enabled = false;
            uxIncludeDocuments.Enabled = false;
            uxIncludeVersionHistory.Enabled = false;
            label1.Enabled = false;
            label3.Enabled = false;
            label4.Enabled = false;
        }

        // event handlers

        private void uxImageCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Checkbox and flag are inverted here: checking the box clears ExcludeImages.
            this.ExcludeImages = !uxImageCheckBox.Checked;
        }

        private void uxTextCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.ExcludeText = !uxTextCheckBox.Checked;
        }

        private void uxEdocCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.ExcludeElectFiles = !uxEdocCheckBox.Checked;
        }

        private void uxAnnotationCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.ExcludeAnnotations = !uxAnnotationCheckBox.Checked;
        }

        private void uxRedactionCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.RedactFiles =  uxRedactionCheckBox.Checked;
        }

        private void uxFolderTreeCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.IncludeFolderTree = uxFolderTreeCheckBox.Checked;
        }

        private void uxIncludeSubFolders_CheckedChanged(object sender, EventArgs e)
        {
            this.RecurseSubfolders = uxIncludeSubFolders.Checked;
        }

        private void uxIncludeThumbnails_CheckedChanged(object sender, EventArgs e)
        {
            this.ExcludeThumbails = !uxIncludeThumbnails.Checked;
        }

        private void uxIncludeSignatures_CheckedChanged(object sender, EventArgs e)
        {
            this.IncludeSignatures = uxIncludeSignatures.Checked;
        }

        private void uxIncludeShortcuts_CheckedChanged(object sender, EventArgs e)
        {
            this.ExcludeShortcuts = !uxIncludeShortcuts.Checked;
        }

        private void uxIncludeRMData_CheckedChanged(object sender, EventArgs e)
        {
            this.IncludeRMData = uxIncludeRMData.Checked;
        }

        private void uxIncludeUserNames_CheckedChanged(object sender, EventArgs e)
        {
            this.ExcludeUserNames = !uxIncludeUserNames.Checked;
        }

        private void uxIncludeAuditData_CheckedChanged(object sender, EventArgs e)
        {
            this.IncludeAuditData = uxIncludeAuditData.Checked;
        }

        private void uxIncludeDocuments_CheckedChanged(object sender, EventArgs e)
        {
            this.ExcludeDocuments = !uxIncludeDocuments.Checked;
        }

        /// <summary>
        /// This is the handler that InitializeComponent attaches to uxFolderTreeCheckBox.
        /// </summary>
        private void uxFolderTreeCheckBox_CheckedChanged_1(object sender, EventArgs e)
        {
            this.IncludeFolderTree = uxFolderTreeCheckBox.Checked;
        }

        /// <summary>
        /// A direct mapping: checking the box sets IncludeVersionHistory.
        /// </summary>
        private void HandleIncludeVersionHistoryChecked(object sender, EventArgs e)
        {
            this.IncludeVersionHistory = uxIncludeVersionHistory.Checked;
        }

        /// <summary>
        /// Builds the control tree. Texts, sizes and positions come from the form's resources
        /// through ApplyResources, and every option checkbox is connected to its CheckedChanged
        /// handler. uxOK and uxCancel carry DialogResult OK and Cancel and are also the
        /// AcceptButton and CancelButton. Enter or Esc therefore closes the dialog with that result
        /// while Flags keeps whatever the handlers have written.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdvancedBriefcaseSettingsDialog));
            this.uxRangeGroupBox = new RtlGroupBox();
            this.label2 = new Label();
            this.uxIncludeShortcuts = new CheckBox();
            this.uxFolderTreeCheckBox = new CheckBox();
            this.uxIncludeDocuments = new CheckBox();
            this.uxIncludeSubFolders = new CheckBox();
            this.uxRedactionCheckBox = new CheckBox();
            this.uxAnnotationCheckBox = new CheckBox();
            this.uxEdocCheckBox = new CheckBox();
            this.uxTextCheckBox = new CheckBox();
            this.uxImageCheckBox = new CheckBox();
            this.label1 = new Label();
            this.uxOK = new Button();
            this.uxCancel = new Button();
            this.uxHelp = new Button();
            this.uxContentGroupBox = new RtlGroupBox();
            this.uxDocumentsFlowPanelWithLabels = new FlowPanelWithLabels();
            this.uxIncludeSignatures = new CheckBox();
            this.uxIncludeThumbnails = new CheckBox();
            this.groupBox2 = new RtlGroupBox();
            this.uxIncludeUserNames = new CheckBox();
            this.uxIncludeAuditData = new CheckBox();
            this.uxIncludeRMData = new CheckBox();
            this.label3 = new Label();
            this.label4 = new Label();
            this.uxIncludeVersionHistory = new CheckBox();
            this.uxRangeGroupBox.SuspendLayout();
            this.uxContentGroupBox.SuspendLayout();
            this.uxDocumentsFlowPanelWithLabels.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxRangeGroupBox
            // 
            resources.ApplyResources(this.uxRangeGroupBox, "uxRangeGroupBox");
            this.uxRangeGroupBox.Controls.Add(this.label2);
            this.uxRangeGroupBox.Controls.Add(this.uxIncludeShortcuts);
            this.uxRangeGroupBox.Controls.Add(this.uxFolderTreeCheckBox);
            this.uxRangeGroupBox.Controls.Add(this.uxIncludeDocuments);
            this.uxRangeGroupBox.Controls.Add(this.uxIncludeSubFolders);
            this.uxRangeGroupBox.Name = "uxRangeGroupBox";
            this.uxRangeGroupBox.RightToLeftLayout = false;
            this.uxRangeGroupBox.TabStop = false;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.AutoEllipsis = true;
            this.label2.Name = "label2";
            // 
            // uxIncludeShortcuts
            // 
            resources.ApplyResources(this.uxIncludeShortcuts, "uxIncludeShortcuts");
            this.uxIncludeShortcuts.Name = "uxIncludeShortcuts";
            this.uxIncludeShortcuts.UseVisualStyleBackColor = true;
            this.uxIncludeShortcuts.CheckedChanged += new EventHandler(this.uxIncludeShortcuts_CheckedChanged);
            // 
            // uxFolderTreeCheckBox
            // 
            resources.ApplyResources(this.uxFolderTreeCheckBox, "uxFolderTreeCheckBox");
            this.uxFolderTreeCheckBox.Name = "uxFolderTreeCheckBox";
            this.uxFolderTreeCheckBox.UseVisualStyleBackColor = true;
            this.uxFolderTreeCheckBox.CheckedChanged += new EventHandler(this.uxFolderTreeCheckBox_CheckedChanged_1);
            // 
            // uxIncludeDocuments
            // 
            resources.ApplyResources(this.uxIncludeDocuments, "uxIncludeDocuments");
            this.uxIncludeDocuments.Name = "uxIncludeDocuments";
            this.uxIncludeDocuments.UseVisualStyleBackColor = true;
            this.uxIncludeDocuments.CheckedChanged += new EventHandler(this.uxIncludeDocuments_CheckedChanged);
            // 
            // uxIncludeSubFolders
            // 
            resources.ApplyResources(this.uxIncludeSubFolders, "uxIncludeSubFolders");
            this.uxIncludeSubFolders.Name = "uxIncludeSubFolders";
            this.uxIncludeSubFolders.UseVisualStyleBackColor = true;
            this.uxIncludeSubFolders.CheckedChanged += new EventHandler(this.uxIncludeSubFolders_CheckedChanged);
            // 
            // uxRedactionCheckBox
            // 
            resources.ApplyResources(this.uxRedactionCheckBox, "uxRedactionCheckBox");
            this.uxRedactionCheckBox.Name = "uxRedactionCheckBox";
            this.uxRedactionCheckBox.UseVisualStyleBackColor = true;
            this.uxRedactionCheckBox.CheckedChanged += new EventHandler(this.uxRedactionCheckBox_CheckedChanged);
            // 
            // uxAnnotationCheckBox
            // 
            resources.ApplyResources(this.uxAnnotationCheckBox, "uxAnnotationCheckBox");
            this.uxAnnotationCheckBox.AutoEllipsis = true;
            this.uxAnnotationCheckBox.Name = "uxAnnotationCheckBox";
            this.uxAnnotationCheckBox.UseVisualStyleBackColor = true;
            this.uxAnnotationCheckBox.CheckedChanged += new EventHandler(this.uxAnnotationCheckBox_CheckedChanged);
            // 
            // uxEdocCheckBox
            // 
            resources.ApplyResources(this.uxEdocCheckBox, "uxEdocCheckBox");
            this.uxEdocCheckBox.AutoEllipsis = true;
            this.uxEdocCheckBox.Name = "uxEdocCheckBox";
            this.uxEdocCheckBox.UseVisualStyleBackColor = true;
            this.uxEdocCheckBox.CheckedChanged += new EventHandler(this.uxEdocCheckBox_CheckedChanged);
            // 
            // uxTextCheckBox
            // 
            resources.ApplyResources(this.uxTextCheckBox, "uxTextCheckBox");
            this.uxTextCheckBox.Name = "uxTextCheckBox";
            this.uxTextCheckBox.UseVisualStyleBackColor = true;
            this.uxTextCheckBox.CheckedChanged += new EventHandler(this.uxTextCheckBox_CheckedChanged);
            // 
            // uxImageCheckBox
            // 
            resources.ApplyResources(this.uxImageCheckBox, "uxImageCheckBox");
            this.uxImageCheckBox.Name = "uxImageCheckBox";
            this.uxImageCheckBox.UseVisualStyleBackColor = true;
            this.uxImageCheckBox.CheckedChanged += new EventHandler(this.uxImageCheckBox_CheckedChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.AutoEllipsis = true;
            this.label1.Name = "label1";
            // 
            // uxOK
            // 
            resources.ApplyResources(this.uxOK, "uxOK");
            this.uxOK.DialogResult = DialogResult.OK;
            this.uxOK.Name = "uxOK";
            this.uxOK.UseVisualStyleBackColor = true;
            // 
            // uxCancel
            // 
            resources.ApplyResources(this.uxCancel, "uxCancel");
            this.uxCancel.DialogResult = DialogResult.Cancel;
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.UseVisualStyleBackColor = true;
            // 
            // uxHelp
            // 
            resources.ApplyResources(this.uxHelp, "uxHelp");
            this.uxHelp.Name = "uxHelp";
            this.uxHelp.UseVisualStyleBackColor = true;
            // 
            // uxContentGroupBox
            // 
            resources.ApplyResources(this.uxContentGroupBox, "uxContentGroupBox");
            this.uxContentGroupBox.Controls.Add(this.uxRedactionCheckBox);
            this.uxContentGroupBox.Controls.Add(this.label1);
            this.uxContentGroupBox.Controls.Add(this.uxDocumentsFlowPanelWithLabels);
            this.uxContentGroupBox.Name = "uxContentGroupBox";
            this.uxContentGroupBox.RightToLeftLayout = false;
            this.uxContentGroupBox.TabStop = false;
            // 
            // uxDocumentsFlowPanelWithLabels
            // 
            resources.ApplyResources(this.uxDocumentsFlowPanelWithLabels, "uxDocumentsFlowPanelWithLabels");
            this.uxDocumentsFlowPanelWithLabels.Control1 = this.uxEdocCheckBox;
            this.uxDocumentsFlowPanelWithLabels.Control2 = this.uxAnnotationCheckBox;
            this.uxDocumentsFlowPanelWithLabels.Control3 = this.uxIncludeSignatures;
            this.uxDocumentsFlowPanelWithLabels.Controls.Add(this.uxEdocCheckBox);
            this.uxDocumentsFlowPanelWithLabels.Controls.Add(this.uxAnnotationCheckBox);
            this.uxDocumentsFlowPanelWithLabels.Controls.Add(this.uxIncludeSignatures);
            this.uxDocumentsFlowPanelWithLabels.Controls.Add(this.uxImageCheckBox);
            this.uxDocumentsFlowPanelWithLabels.Controls.Add(this.uxTextCheckBox);
            this.uxDocumentsFlowPanelWithLabels.Controls.Add(this.uxIncludeThumbnails);
            this.uxDocumentsFlowPanelWithLabels.Label1 = this.uxImageCheckBox;
            this.uxDocumentsFlowPanelWithLabels.Label2 = this.uxTextCheckBox;
            this.uxDocumentsFlowPanelWithLabels.Label3 = this.uxIncludeThumbnails;
            this.uxDocumentsFlowPanelWithLabels.Name = "uxDocumentsFlowPanelWithLabels";
            // 
            // uxIncludeSignatures
            // 
            resources.ApplyResources(this.uxIncludeSignatures, "uxIncludeSignatures");
            this.uxIncludeSignatures.AutoEllipsis = true;
            this.uxIncludeSignatures.Name = "uxIncludeSignatures";
            this.uxIncludeSignatures.UseVisualStyleBackColor = true;
            this.uxIncludeSignatures.CheckedChanged += new EventHandler(this.uxIncludeSignatures_CheckedChanged);
            // 
            // uxIncludeThumbnails
            // 
            resources.ApplyResources(this.uxIncludeThumbnails, "uxIncludeThumbnails");
            this.uxIncludeThumbnails.Name = "uxIncludeThumbnails";
            this.uxIncludeThumbnails.UseVisualStyleBackColor = true;
            this.uxIncludeThumbnails.CheckedChanged += new EventHandler(this.uxIncludeThumbnails_CheckedChanged);
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.uxIncludeVersionHistory);
            this.groupBox2.Controls.Add(this.uxIncludeUserNames);
            this.groupBox2.Controls.Add(this.uxIncludeAuditData);
            this.groupBox2.Controls.Add(this.uxIncludeRMData);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.RightToLeftLayout = false;
            this.groupBox2.TabStop = false;
            // 
            // uxIncludeUserNames
            // 
            resources.ApplyResources(this.uxIncludeUserNames, "uxIncludeUserNames");
            this.uxIncludeUserNames.Name = "uxIncludeUserNames";
            this.uxIncludeUserNames.UseVisualStyleBackColor = true;
            this.uxIncludeUserNames.CheckedChanged += new EventHandler(this.uxIncludeUserNames_CheckedChanged);
            // 
            // uxIncludeAuditData
            // 
            resources.ApplyResources(this.uxIncludeAuditData, "uxIncludeAuditData");
            this.uxIncludeAuditData.Name = "uxIncludeAuditData";
            this.uxIncludeAuditData.UseVisualStyleBackColor = true;
            this.uxIncludeAuditData.CheckedChanged += new EventHandler(this.uxIncludeAuditData_CheckedChanged);
            // 
            // uxIncludeRMData
            // 
            resources.ApplyResources(this.uxIncludeRMData, "uxIncludeRMData");
            this.uxIncludeRMData.Name = "uxIncludeRMData";
            this.uxIncludeRMData.UseVisualStyleBackColor = true;
            this.uxIncludeRMData.CheckedChanged += new EventHandler(this.uxIncludeRMData_CheckedChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // uxIncludeVersionHistory
            // 
            resources.ApplyResources(this.uxIncludeVersionHistory, "uxIncludeVersionHistory");
            this.uxIncludeVersionHistory.Name = "uxIncludeVersionHistory";
            this.uxIncludeVersionHistory.UseVisualStyleBackColor = true;
            this.uxIncludeVersionHistory.CheckedChanged += new EventHandler(this.HandleIncludeVersionHistoryChecked);
            // 
            // AdvancedBriefcaseSettingsDialog
            // 
            this.AcceptButton = this.uxOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.uxOK);
            this.Controls.Add(this.uxCancel);
            this.Controls.Add(this.uxHelp);
            this.Controls.Add(this.uxRangeGroupBox);
            this.Controls.Add(this.uxContentGroupBox);
            this.HelpButton = this.uxHelp;
            this.Name = "AdvancedBriefcaseSettingsDialog";
            this.uxRangeGroupBox.ResumeLayout(false);
            this.uxRangeGroupBox.PerformLayout();
            this.uxContentGroupBox.ResumeLayout(false);
            this.uxContentGroupBox.PerformLayout();
            this.uxDocumentsFlowPanelWithLabels.ResumeLayout(false);
            this.uxDocumentsFlowPanelWithLabels.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
