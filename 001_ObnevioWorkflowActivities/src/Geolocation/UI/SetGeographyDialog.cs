/*
 * A modal dialog that edits the GeoData text of a GeographyOptions object through a token-aware
 * text box. Callers set Proxy and GeoOptions before showing it, and setting GeoOptions loads the
 * current GeoData into the input. Accepting with OK, by click or Enter, writes the input text back
 * into that same GeographyOptions instance, so the caller's object changes in place. Cancel leaves
 * it untouched. The help button opens a fixed topic through LfHelpProvider.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Obnevio.Project;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.Geolocation.UI
{
    public class SetGeographyDialog : Form
    {
        private GeographyOptions geoOptions = null;
        /// <summary>
        /// This is the topic path that ShowHelp passes to LfHelpProvider, whichever event source is
        /// reported.
        /// </summary>
        private string helpTopic = "Resources/Activities/Assign-Geographical-Location";
        
        public SetGeographyDialog()
        {
            this.InitializeComponent();
            // This is set after InitializeComponent, which is the call that creates uxGeoInput.
            this.uxGeoInput.ShowTokenDialogItem = true;
        }
        public GeographyOptions GeoOptions
        {
            get
            {
                return geoOptions;
            }
            set
            {
                this.geoOptions = value;

                // The setter reads value.GeoData directly, so it needs a non-null
                // GeographyOptions.
                uxGeoInput.Value = geoOptions.GeoData;
            }
        }

        public ActivityProxyEx Proxy
        {
            set
            {
                uxGeoInput.Proxy = value;
            }
        }

        /// <summary>
        /// This is wired to Click, so it runs for mouse and keyboard activation of OK; the Enter
        /// key is also handled in uxOK_PreviewKeyDown.
        /// </summary>
        public void uxOK_Click(object sender, EventArgs e)
        {
            this.geoOptions.GeoData = uxGeoInput.Value;
        }

        #region Help
        void uxHelp_Click(object sender, System.EventArgs e)
        {
            ShowHelp(true);
        }

        void ShowHelp(bool fromButton)
        {
            // fromButton only chooses the reported event source, Button or Keyboard; the topic and
            // owner window stay the same.
            LfHelpProvider.ShowHelp(this, System.Windows.Forms.HelpNavigator.Topic, this.helpTopic, true, fromButton ? HelpEventSource.Button : HelpEventSource.Keyboard);
        }
        #endregion

        void uxOK_PreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e)
        {
            // Keys other than Return leave GeoData unchanged.
            if (e.KeyCode == Keys.Return)
            {
                geoOptions.GeoData = uxGeoInput.Value;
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
        /// uxOK and uxCancel carry DialogResult values, so clicking either closes the modal form
        /// with that result. uxGeoInput accepts at most 7000 characters.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SetGeographyDialog));

            this.uxHelp = new System.Windows.Forms.Button();
            this.uxOK = new System.Windows.Forms.Button();
            this.uxCancel = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.uxGeoInput = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
            this.SuspendLayout();
            // 
            // uxHelp
            // 
            resources.ApplyResources(this.uxHelp, "uxHelp");
            this.uxHelp.Name = "uxHelp";
            this.uxHelp.UseVisualStyleBackColor = true;
            this.uxHelp.Click += new System.EventHandler(this.uxHelp_Click);
            // 
            // uxOK
            // 
            resources.ApplyResources(this.uxOK, "uxOK");
            this.uxOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.uxOK.Name = "uxOK";
            this.uxOK.UseVisualStyleBackColor = true;
            this.uxOK.Click += new System.EventHandler(this.uxOK_Click);
            this.uxOK.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.uxOK_PreviewKeyDown);
            // 
            // uxCancel
            // 
            resources.ApplyResources(this.uxCancel, "uxCancel");
            this.uxCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // uxGeoInput
            // 
            resources.ApplyResources(this.uxGeoInput, "uxGeoInput");
            this.uxGeoInput.ArrangeByTabOrder = true;
            this.uxGeoInput.BackColor = System.Drawing.Color.Transparent;
            this.uxGeoInput.CacheTokensForTextBox = false;
            this.uxGeoInput.IsValidationWarning = false;
            this.uxGeoInput.LoadChildrentActivityTokens = false;
            this.uxGeoInput.MaxLength = 7000;
            this.uxGeoInput.MultilineCount = 42;
            this.uxGeoInput.Name = "uxGeoInput";
            this.uxGeoInput.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.Both;
            this.uxGeoInput.SupportsGoToDefinition = false;
            this.uxGeoInput.SupportsTokenEditor = true;
            this.uxGeoInput.TokenMenuModifier = null;
            this.uxGeoInput.ValidationError = "";
            this.uxGeoInput.ValidationErrors = null;
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.uxGeoInput);
            this.Controls.Add(this.uxHelp);
            this.Controls.Add(this.uxOK);
            this.Controls.Add(this.uxCancel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SetGeographyDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();
            
        }
        #endregion

        #region Private memebers
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button uxHelp;
        private System.Windows.Forms.Button uxOK;
        private System.Windows.Forms.Button uxCancel;
        private Obnevio.Workflow.UI.TokenTextboxWithMenu uxGeoInput;
        private Label label1;

        #endregion
    }
}
