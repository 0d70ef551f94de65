/*
 * Wraps BrowseActivitiesControl in an OK/Cancel form for picking an activity or token category.
 * The proxy constructor builds the tree. Construction, SelectActivity and the control's
 * ActivitySelectedChanged event each re-sync the OK button with IsValidActivitySelected, and after
 * OK the caller reads Activity. Help from F1 or from the help button goes through LfHelpProvider
 * with HelpTopic.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;

using Obnevio.Workflow;
using Obnevio.Workflow.UI;
using Obnevio.Workflow.ComponentModel;

using Obnevio.Project;

namespace Obnevio.Workflow.Activities.CreateToken.UI
{
    public class BrowseActivitiesDialog : Form
    {
        private IContainer components;
        private Button uxOK;
        private Button uxCancel;
        private Button uxHelpButton;
        private BrowseActivitiesControl uxActivitiesControl;

        /// <summary>
        /// Leaves the tree empty; the overload below fills it.
        /// </summary>
        public BrowseActivitiesDialog()
        {
            this.InitializeComponent();
        }

        public BrowseActivitiesDialog(IActivityProxyEx proxy, List<Token> availableTokens) : this()
        {
            this.uxActivitiesControl.InitActivitiesTree(proxy, availableTokens);
            this.uxActivitiesControl.ActivitySelectedChanged += new EventHandler(this.HandleActivitySelected);
            // OK starts enabled only if the tree already has a selection.
            this.uxOK.Enabled = this.uxActivitiesControl.IsValidActivitySelected;
        }

        [Localizable(true)]
        public string NoBindingsText
        {
            get
            {
                return this.uxActivitiesControl.NoBindingsText;
            }
            set
            {
                // The control ignores null or empty values, so such an assignment keeps the
                // default text set in InitializeComponent.
                this.uxActivitiesControl.NoBindingsText = value;
            }
        }

		public string HelpTopic
		{
			get;
			set;
		}

        public string Activity
        {
            // Throws if nothing is selected; OK is enabled only when a node is selected.
            get { return this.uxActivitiesControl.Activity; }
        }

        public void SelectActivity(string activityName)
        {
            this.uxActivitiesControl.SelectActivity(activityName);
            this.uxOK.Enabled = this.uxActivitiesControl.IsValidActivitySelected;
        }

        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            // Marked handled so the request is not passed on to parent controls after help is
            // shown.
            hevent.Handled = true;
            ShowHelp(false);
            base.OnHelpRequested(hevent);
        }

        private void HandleHelpButtonClicked(object sender, EventArgs e)
        {
            ShowHelp(true);
        }

        private void ShowHelp(bool fromButton)
        {
            LfHelpProvider.ShowHelp(this, HelpNavigator.Topic, HelpTopic, true, fromButton ? HelpEventSource.HelpButton : HelpEventSource.F1Key, null);
        }

        private void HandleActivitySelected(object sender, EventArgs e)
        {
            this.uxOK.Enabled = this.uxActivitiesControl.IsValidActivitySelected;
        }

        protected override void Dispose(bool disposing)
        {
            // Runs on every Dispose call, including those with disposing false.
            LfHelpProvider.UnregisterControl(this);
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The OK and Cancel buttons close the form through their DialogResult values and are also
        /// wired as AcceptButton and CancelButton.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(BrowseActivitiesDialog));
            this.uxOK = new Button();
            this.uxCancel = new Button();
            this.uxHelpButton = new Button();
            this.uxActivitiesControl = new BrowseActivitiesControl();
            this.SuspendLayout();
            resources.ApplyResources(this.uxOK, "uxOK");
            this.uxOK.DialogResult = DialogResult.OK;
            this.uxOK.Name = "uxOK";
            this.uxOK.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.uxCancel, "uxCancel");
            this.uxCancel.DialogResult = DialogResult.Cancel;
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.uxHelpButton, "uxHelpButton");
            this.uxHelpButton.Name = "uxHelpButton";
            this.uxHelpButton.UseVisualStyleBackColor = true;
            this.uxHelpButton.Click += new EventHandler(this.HandleHelpButtonClicked);
            resources.ApplyResources(this.uxActivitiesControl, "uxActivitiesControl");
            this.uxActivitiesControl.Name = "uxActivitiesControl";
            this.uxActivitiesControl.NoBindingsText = "No tokens are available to modify.";
            this.uxActivitiesControl.RightToLeftLayout = false;
            this.AcceptButton = this.uxOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.Controls.Add(this.uxHelpButton);
            this.Controls.Add(this.uxCancel);
            this.Controls.Add(this.uxOK);
            this.Controls.Add(this.uxActivitiesControl);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BrowseActivitiesDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }
    }
}
