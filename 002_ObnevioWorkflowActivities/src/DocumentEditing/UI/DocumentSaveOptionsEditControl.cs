/*
 * Binds a SaveDocumentOptions value to two radio buttons, four checkboxes and a token text box for
 * the new file name. OnLoadValue copies each field into its control. Every checkbox or radio
 * change and every edit of the name calls the inherited Save. OnSaveValue then builds a new
 * SaveDocumentOptions from the current control state and assigns it only when it differs from the
 * old value. OnCheckChanged also enables the name box and the create-new panel to match the
 * current choices.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Obnevio.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;
using Obnevio.Project;

namespace Obnevio.Workflow.Activities.DocumentEditing.UI
{
	/// <summary>
	/// Edit control for SaveDocumentOptions tokens
	/// </summary>
	public class DocumentSaveOptionsEditControl : ActivityEditPanelControl
	{
		private System.ComponentModel.IContainer components;

		private Obnevio.Workflow.UI.TokenTextboxWithMenu uxNewName;
		private Obnevio.UI.LfCheckBox uxRenameDocument;
		private Obnevio.UI.LfCheckBox uxConvertToPDF;
		private System.Windows.Forms.RadioButton uxCreateNewDocument;
		private System.Windows.Forms.RadioButton uxOverwriteSourceDocument;
		private Obnevio.UI.RtlPanel uxCreateNewPanel;
		private Obnevio.UI.LfCheckBox uxEmitHtmlToken;
		private Obnevio.UI.LfCheckBox uxReportSerializationWarnings;

		/// <summary>
		/// Initializes a new instance of the <see cref="DocumentSaveOptionsEditControl"/> class.
		/// </summary>
		public DocumentSaveOptionsEditControl()
		{
			InitializeComponent();

			// Edits to the name are saved as soon as the value changes, just as checkbox changes
			// are.
			uxNewName.ValueChanged += uxNewName_ValueChanged;
            
		}

        /// <inheritdoc/>
        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();

            // Read-only mode disables every input but does not change the Enabled state that
            // OnCheckChanged sets on the name box and the panel.
            uxNewName.ReadOnly = ReadOnly;
            uxOverwriteSourceDocument.Enabled = !ReadOnly;
            uxCreateNewDocument.Enabled = !ReadOnly;

            uxRenameDocument.Enabled = !ReadOnly;
            uxConvertToPDF.Enabled = !ReadOnly;
            uxEmitHtmlToken.Enabled = !ReadOnly;
            uxReportSerializationWarnings.Enabled = !ReadOnly;
        }

		/// <inheritdoc/>
		protected override void OnLoadValue()
		{
			// Value must be a non-null SaveDocumentOptions here, because the cast would fail on
			// another type and a null value would throw on the first field access.
			SaveDocumentOptions value = (SaveDocumentOptions)Value;

			// load Output Document Path
			uxConvertToPDF.Checked = value.Format == SaveDocumentFormat.PDF;

			// Both radios are set from one flag, so exactly one of them ends up checked.
			uxOverwriteSourceDocument.Checked = value.OverwriteInputDocument;
			uxCreateNewDocument.Checked = !value.OverwriteInputDocument;

			// load New name.
			uxRenameDocument.Checked = value.RenameFile;
			uxNewName.Value = value.FileName;

            uxEmitHtmlToken.Checked = value.SaveEmailToken;
            uxReportSerializationWarnings.Checked = value.ReportSerializationWarnings;
		}

		/// <inheritdoc/>
		protected override void OnSaveValue()
		{
			SaveDocumentOptions oldValue = (SaveDocumentOptions)Value;

            // Every field is rebuilt from the controls. Format is PDF when the checkbox is ticked
            // and LFDOCConnectorIndependent otherwise.
            SaveDocumentOptions newValue = new SaveDocumentOptions()
			{
				FileName = uxNewName.Value,

				Format = uxConvertToPDF.Checked ? SaveDocumentFormat.PDF : SaveDocumentFormat.LFDOCConnectorIndependent,

                RenameFile = uxRenameDocument.Checked,

				OverwriteInputDocument = uxOverwriteSourceDocument.Checked,

                SaveEmailToken = uxEmitHtmlToken.Checked,

                ReportSerializationWarnings = uxReportSerializationWarnings.Checked
			};

            // Value is assigned only on a real change, so a save that changes nothing leaves the
            // stored options untouched.
            if (!newValue.Equals(oldValue))
            {
                this.Value = newValue;
            }
		}

		/// <inheritdoc/>
		protected override void UpdateControlTokens()
		{
			// The token list is refreshed from the context activity first, so reparsing checks the
			// existing text against the current tokens.
			uxNewName.SetProxyTokens(ContextActivity);
			uxNewName.TextBox.ReparseTokens();
		}

		private void OnCheckChanged(object sender, System.EventArgs e)
		{
			// The name box is usable only while renaming is ticked, and the panel holding the PDF,
			// rename and name controls is usable only while the create-new choice is selected.
			uxNewName.Enabled = uxRenameDocument.Checked;
			uxCreateNewPanel.Enabled = uxCreateNewDocument.Checked;
			// Switching radios raises CheckedChanged on both buttons, so one switch runs Save
			// twice; the change check in OnSaveValue keeps the second call from reassigning an
			// equal value.
			Save();
		}

		private void uxNewName_ValueChanged(object sender, Obnevio.ChangedEventArgs<string> e)
		{
			this.Save();
		}

		/// <inheritdoc/>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DocumentSaveOptionsEditControl));
            this.uxNewName = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
            this.uxRenameDocument = new Obnevio.UI.LfCheckBox();
            this.uxConvertToPDF = new Obnevio.UI.LfCheckBox();
            this.uxCreateNewDocument = new System.Windows.Forms.RadioButton();
            this.uxOverwriteSourceDocument = new System.Windows.Forms.RadioButton();
            this.uxCreateNewPanel = new Obnevio.UI.RtlPanel();
            this.uxEmitHtmlToken = new Obnevio.UI.LfCheckBox();
            this.uxReportSerializationWarnings = new Obnevio.UI.LfCheckBox();
            this.uxCreateNewPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxNewName
            // 
            resources.ApplyResources(this.uxNewName, "uxNewName");
            this.uxNewName.ArrangeByTabOrder = true;
            this.uxNewName.BackColor = System.Drawing.Color.Transparent;
            this.uxNewName.CacheTokensForTextBox = false;
            ((Obnevio.UI.ControlWithTokens)(this.uxNewName)).IsValidationWarning = false;
            this.uxNewName.LoadChildrentActivityTokens = false;
            this.uxNewName.Name = "uxNewName";
            this.uxNewName.ResizeControlsToFitHorizontally = (Obnevio.UI.FlowPanel.AutoResize)17;
            ((Obnevio.UI.ControlWithTokens)(this.uxNewName)).ShowTokenDialogItem = true;
            this.uxNewName.SupportsGoToDefinition = false;
            this.uxNewName.SupportsTokenEditor = true;
            this.uxNewName.TokenMenuModifier = null;
            ((Obnevio.UI.ControlWithTokens)(this.uxNewName)).ValidationError = "";
            ((Obnevio.UI.ControlWithTokens)(this.uxNewName)).ValidationErrors = null;
            // 
            // uxRenameDocument
            // 
            this.uxRenameDocument.CheckAlign = System.Windows.Forms.VisualStyles.VerticalAlignment.Center;
            this.uxRenameDocument.Checked = false;
            this.uxRenameDocument.CheckState = System.Windows.Forms.CheckState.Unchecked;
            this.uxRenameDocument.Image = null;
            resources.ApplyResources(this.uxRenameDocument, "uxRenameDocument");
            this.uxRenameDocument.Name = "uxRenameDocument";
            this.uxRenameDocument.RightToLeftLayout = false;
            this.uxRenameDocument.ThreeState = false;
            this.uxRenameDocument.CheckedChanged += new System.EventHandler(this.OnCheckChanged);
            // 
            // uxConvertToPDF
            // 
            resources.ApplyResources(this.uxConvertToPDF, "uxConvertToPDF");
            this.uxConvertToPDF.CheckAlign = System.Windows.Forms.VisualStyles.VerticalAlignment.Center;
            this.uxConvertToPDF.Checked = false;
            this.uxConvertToPDF.CheckState = System.Windows.Forms.CheckState.Unchecked;
            this.uxConvertToPDF.Image = null;
            this.uxConvertToPDF.Name = "uxConvertToPDF";
            this.uxConvertToPDF.RightToLeftLayout = false;
            this.uxConvertToPDF.ThreeState = false;
            this.uxConvertToPDF.CheckedChanged += new System.EventHandler(this.OnCheckChanged);
            // 
            // uxCreateNewDocument
            // 
            resources.ApplyResources(this.uxCreateNewDocument, "uxCreateNewDocument");
            this.uxCreateNewDocument.Name = "uxCreateNewDocument";
            this.uxCreateNewDocument.TabStop = true;
            this.uxCreateNewDocument.UseVisualStyleBackColor = true;
            this.uxCreateNewDocument.CheckedChanged += new System.EventHandler(this.OnCheckChanged);
            // 
            // uxOverwriteSourceDocument
            // 
            resources.ApplyResources(this.uxOverwriteSourceDocument, "uxOverwriteSourceDocument");
            this.uxOverwriteSourceDocument.AutoEllipsis = true;
            this.uxOverwriteSourceDocument.Name = "uxOverwriteSourceDocument";
            this.uxOverwriteSourceDocument.TabStop = true;
            this.uxOverwriteSourceDocument.UseVisualStyleBackColor = true;
            this.uxOverwriteSourceDocument.CheckedChanged += new System.EventHandler(this.OnCheckChanged);
            // 
            // uxCreateNewPanel
            // 
            resources.ApplyResources(this.uxCreateNewPanel, "uxCreateNewPanel");
            this.uxCreateNewPanel.Controls.Add(this.uxConvertToPDF);
            this.uxCreateNewPanel.Controls.Add(this.uxRenameDocument);
            this.uxCreateNewPanel.Controls.Add(this.uxNewName);
            this.uxCreateNewPanel.Name = "uxCreateNewPanel";
            this.uxCreateNewPanel.RightToLeftLayout = false;
            // 
            // uxEmitHtmlToken
            // 
            this.uxEmitHtmlToken.CheckAlign = System.Windows.Forms.VisualStyles.VerticalAlignment.Center;
            this.uxEmitHtmlToken.Checked = false;
            this.uxEmitHtmlToken.CheckState = System.Windows.Forms.CheckState.Unchecked;
            this.uxEmitHtmlToken.Image = null;
            resources.ApplyResources(this.uxEmitHtmlToken, "uxEmitHtmlToken");
            this.uxEmitHtmlToken.Name = "uxEmitHtmlToken";
            this.uxEmitHtmlToken.RightToLeftLayout = false;
            this.uxEmitHtmlToken.ThreeState = false;
            this.uxEmitHtmlToken.CheckedChanged += new System.EventHandler(this.OnCheckChanged);
            // 
            // uxReportSerializationWarnings
            // 
            resources.ApplyResources(this.uxReportSerializationWarnings, "uxReportSerializationWarnings");
            this.uxReportSerializationWarnings.CheckAlign = System.Windows.Forms.VisualStyles.VerticalAlignment.Center;
            this.uxReportSerializationWarnings.Checked = false;
            this.uxReportSerializationWarnings.CheckState = System.Windows.Forms.CheckState.Unchecked;
            this.uxReportSerializationWarnings.Image = null;
            this.uxReportSerializationWarnings.Name = "uxReportSerializationWarnings";
            this.uxReportSerializationWarnings.RightToLeftLayout = false;
            this.uxReportSerializationWarnings.ThreeState = false;
            this.uxReportSerializationWarnings.CheckedChanged += new System.EventHandler(this.OnCheckChanged);
            // 
            // DocumentSaveOptionsEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxReportSerializationWarnings);
            this.Controls.Add(this.uxEmitHtmlToken);
            this.Controls.Add(this.uxCreateNewPanel);
            this.Controls.Add(this.uxOverwriteSourceDocument);
            this.Controls.Add(this.uxCreateNewDocument);
            this.DoubleBuffered = true;
            this.Name = "DocumentSaveOptionsEditControl";
            this.uxCreateNewPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
