namespace Obnevio.Workflow.Activities.Briefcases.UI
{
    partial class StreamBriefcaseEditControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private Obnevio.UI.LfLinkLabel uxAdvanced;
        private Obnevio.Workflow.UI.ActivityBindingCollectionControl uxEntries;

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
    }
}
