/*
 * Tracks a running WorkflowImporter in a dialog and lets the user cancel it. The constructor
 * counts the items marked for publishing, across workflow names, rule names and linked objects,
 * and uses that count as the progress bar's maximum. ReportProgress can be called from any thread
 * and advances the bar one step per call, so one call per counted item fills it. The cancel button
 * pauses the importer while asking for confirmation, and on Yes cancels the import and closes with
 * DialogResult.Cancel.
 */
using System;
using System.Windows.Forms;

using Obnevio.Workflow.Designer.Properties;

namespace Obnevio.Workflow.Designer.UI
{
	/// <summary>
	/// Shows the progress of a running import and lets the user cancel it.
	/// </summary>
    public class ImportProgressDialog : System.Windows.Forms.Form
    {
        private Obnevio.Workflow.Designer.Wfi.WorkflowImporter importer;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button uxCancel;
        private System.Windows.Forms.Label uxProgressLabel;
        private System.Windows.Forms.ProgressBar uxProgress;

        ///<summary>
        ///Initializes the ImportProgressDialog and sets the progress bar's minimum and max values.
        ///</summary>
        public ImportProgressDialog(Obnevio.Workflow.Designer.Wfi.WorkflowImporter importer)
        {
            InitializeComponent();

            this.importer = importer;

            // Only items with IsPublishing set are counted. For example, 2 publishing workflows, 3
            // rules and 1 linked object give a maximum of 6.
            int count = 0;
            foreach (Obnevio.Workflow.Designer.Wfi.ImportName importName in importer.GetWorkflowNames())
            {
                if (importName.IsPublishing && importName.IsPublishing)
                {
                    count = count + 1;
                }
            }
            foreach (Obnevio.Workflow.Designer.Wfi.ImportName importName in importer.GetAllRuleNames())
            {
                if (importName.IsPublishing && importName.IsPublishing)
                {
                    count = count + 1;
                }
            }
            foreach (Obnevio.Workflow.Designer.Wfi.ImportLinkedObject importObject in importer.GetAllLinkedObjects())
            {
                if (importObject.IsPublishing)
                {
                    count = count + 1;
                }
            }

            // With a count of zero, Minimum and Maximum are both 0 and PerformStep leaves the bar
            // at 0, because it never passes Maximum.
            this.uxProgress.Minimum = 0;
            this.uxProgress.Maximum = count;
            this.uxProgress.Value = 0;
            this.uxProgressLabel.Text = String.Empty;
            this.uxProgress.Step = 1;
        }

        /// <summary>
        /// Report progress to UI
        /// </summary>
        /// <param name="action">Description of what's going on.</param>
        internal void ReportProgress(string action)
        {
            if (InvokeRequired)
            {
                // BeginInvoke queues the call on the UI thread and returns at once, so the worker
                // thread is not blocked; the queued call then takes the branch below.
                BeginInvoke(new MethodInvoker(delegate { ReportProgress(action); }));
                return;
            }

            this.uxProgressLabel.Text = action;
            this.uxProgress.PerformStep();
        }

        ///<summary>
        /// Override OnLoad to center the dialog on its parent window
        ///</summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Centering happens after base.OnLoad, once the parent relationship is in place.
            CenterToParent();
        }

        // ask the user to confirm a cancel, pause the import while they decide
        private void uxCancel_Click(object sender, EventArgs e)
        {
            // The import is paused so no progress is made while the prompt is open, and resumed
            // whatever the answer, before Cancel is called.
            importer.Pause();
            DialogResult result = Obnevio.UI.RtlMessageBox.Show(
                this, 
                Resources.Import_CancelInProgressPromptText, 
                Obnevio.Project.BaseProject.Name, 
                MessageBoxButtons.YesNo,
                MessageBoxIcon.None); 

            importer.Resume();
            if (result == DialogResult.Yes)
            {
                importer.Cancel();
                // Setting Cancel lets the code that showed the dialog tell a user cancel from a
                // finished import.
                this.DialogResult = DialogResult.Cancel;
                this.Close();
            }
        }

        #region Visual Studio generated dispose
        ///<summary>
        ///Overrides the Form Dispose method and disposes of all associated components.
        ///</summary>
        ///<remarks>Called by .NET framework.</remarks>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if ( components != null )
                {
                    components.Dispose();
                }
            }
            base.Dispose ( disposing );
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Because CancelButton is uxCancel and ControlBox is off, Escape is the only keyboard
        /// route to cancelling, and it goes through uxCancel_Click.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = 
                new System.ComponentModel.ComponentResourceManager(typeof(ImportProgressDialog));
            this.uxCancel = new System.Windows.Forms.Button();
            this.uxProgressLabel = new System.Windows.Forms.Label();
            this.uxProgress = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // uxCancel
            // 
            resources.ApplyResources(this.uxCancel, "uxCancel");
            this.uxCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.UseVisualStyleBackColor = true;
            this.uxCancel.Click += new System.EventHandler(this.uxCancel_Click);
            // 
            // uxProgressLabel
            // 
            resources.ApplyResources(this.uxProgressLabel, "uxProgressLabel");
            this.uxProgressLabel.AutoEllipsis = true;
            this.uxProgressLabel.Name = "uxProgressLabel";
            // 
            // uxProgress
            // 
            resources.ApplyResources(this.uxProgress, "uxProgress");
            this.uxProgress.Name = "uxProgress";
            // 
            // ImportProgressDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.ControlBox = false;
            this.Controls.Add(this.uxProgress);
            this.Controls.Add(this.uxProgressLabel);
            this.Controls.Add(this.uxCancel);
            this.MaximizeBox = false;
            this.Name = "ImportProgressDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);

        }
        #endregion
    }
}
