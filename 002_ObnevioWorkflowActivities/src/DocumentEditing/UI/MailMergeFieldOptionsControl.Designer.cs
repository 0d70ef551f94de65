using System;
using System.Drawing;
using System.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel;
using Microsoft.Exchange.WebServices.Data;
using ExchangeData = Microsoft.Exchange.WebServices.Data;
using Aspose.Words;
using Aspose.BarCode;

namespace Obnevio.Workflow.Activities.DocumentEditing.UI
{
    partial class MailMergeFieldOptionsControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MailMergeFieldOptionsControl));
            this.lfLabel1 = new Obnevio.UI.LfLabel();
            this.uxRenderType = new Obnevio.UI.LfComboBox();
            this.uxCustomOptions = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
            this.uxOK = new System.Windows.Forms.Button();
            this.uxCancel = new System.Windows.Forms.Button();
            this.flowPanel1 = new Obnevio.UI.FlowPanel();
            this.lfLabel2 = new Obnevio.UI.LfLabel();
            this.uxBarCodeType = new Obnevio.UI.LfComboBox();
            this.uxBarcodeTypeLabel = new Obnevio.UI.LfLabel();
            this.flowPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lfLabel1
            // 
            resources.ApplyResources(this.lfLabel1, "lfLabel1");
            this.lfLabel1.Name = "lfLabel1";
            // 
            // uxRenderType
            // 
            this.uxRenderType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxRenderType.FormattingEnabled = true;
            resources.ApplyResources(this.uxRenderType, "uxRenderType");
            this.uxRenderType.Name = "uxRenderType";
            this.uxRenderType.SelectedIndexChanged += new System.EventHandler(this.uxRenderType_SelectedIndexChanged);
            // 
            // uxCustomOptions
            // 
            this.uxCustomOptions.ArrangeByTabOrder = true;
            this.uxCustomOptions.BackColor = System.Drawing.Color.Transparent;
            this.uxCustomOptions.CacheTokensForTextBox = false;
            this.uxCustomOptions.IsValidationWarning = false;
            this.uxCustomOptions.LoadChildrentActivityTokens = false;
            resources.ApplyResources(this.uxCustomOptions, "uxCustomOptions");
            this.uxCustomOptions.MultilineCount = 7;
            this.uxCustomOptions.Name = "uxCustomOptions";
            this.uxCustomOptions.ResizeControlsToFitHorizontally = ((Obnevio.UI.FlowPanel.AutoResize)(((Obnevio.UI.FlowPanel.AutoResize.LeftEnabled | Obnevio.UI.FlowPanel.AutoResize.RightEnabled) 
            | Obnevio.UI.FlowPanel.AutoResize.AutoSpacing)));
            this.uxCustomOptions.ShowTokenButton = false;
            this.uxCustomOptions.SupportsAcceptsReturn = true;
            this.uxCustomOptions.SupportsGoToDefinition = false;
            this.uxCustomOptions.SupportsTokenEditor = true;
            this.uxCustomOptions.TokenMenuModifier = null;
            this.uxCustomOptions.ValidationError = "";
            this.uxCustomOptions.ValidationErrors = null;
            // 
            // uxOK
            // 
            resources.ApplyResources(this.uxOK, "uxOK");
            this.uxOK.Name = "uxOK";
            this.uxOK.UseVisualStyleBackColor = true;
            // 
            // uxCancel
            // 
            resources.ApplyResources(this.uxCancel, "uxCancel");
            this.uxCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.UseVisualStyleBackColor = true;
            // 
            // flowPanel1
            // 
            this.flowPanel1.ArrangeByTabOrder = true;
            this.flowPanel1.Controls.Add(this.lfLabel2);
            this.flowPanel1.Controls.Add(this.uxBarCodeType);
            this.flowPanel1.Controls.Add(this.uxBarcodeTypeLabel);
            this.flowPanel1.Controls.Add(this.uxCustomOptions);
            resources.ApplyResources(this.flowPanel1, "flowPanel1");
            this.flowPanel1.Name = "flowPanel1";
            this.flowPanel1.Orientation = System.Windows.Forms.Orientation.Vertical;
            // 
            // lfLabel2
            // 
            resources.ApplyResources(this.lfLabel2, "lfLabel2");
            this.lfLabel2.Name = "lfLabel2";
            // 
            // uxBarCodeType
            // 
            this.uxBarCodeType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxBarCodeType.FormattingEnabled = true;
            resources.ApplyResources(this.uxBarCodeType, "uxBarCodeType");
            this.uxBarCodeType.Name = "uxBarCodeType";
            // 
            // uxBarcodeTypeLabel
            // 
            resources.ApplyResources(this.uxBarcodeTypeLabel, "uxBarcodeTypeLabel");
            this.uxBarcodeTypeLabel.Name = "uxBarcodeTypeLabel";
            // 
            // MailMergeFieldOptionsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.flowPanel1);
            this.Controls.Add(this.uxCancel);
            this.Controls.Add(this.uxOK);
            this.Controls.Add(this.uxRenderType);
            this.Controls.Add(this.lfLabel1);
            this.DoubleBuffered = true;
            this.Name = "MailMergeFieldOptionsControl";
            this.flowPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Obnevio.UI.LfLabel lfLabel1;
        private Obnevio.UI.LfComboBox uxRenderType;
        private Obnevio.Workflow.UI.TokenTextboxWithMenu uxCustomOptions;
        private System.Windows.Forms.Button uxOK;
        private System.Windows.Forms.Button uxCancel;
        private Obnevio.UI.FlowPanel flowPanel1;
        private Obnevio.UI.LfComboBox uxBarCodeType;
        private Obnevio.UI.LfLabel uxBarcodeTypeLabel;
        private Obnevio.UI.LfLabel lfLabel2;
        
    }

}
