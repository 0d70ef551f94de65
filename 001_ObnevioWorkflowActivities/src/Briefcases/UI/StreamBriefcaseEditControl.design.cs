using System;
using System.Workflow.ComponentModel.Design;

namespace Obnevio.Workflow.Activities.Briefcases.UI
{
    internal partial class StreamBriefcaseEditControl
    {
        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StreamBriefcaseEditControl));
            this.uxAdvanced = new Obnevio.UI.LfLinkLabel();
            this.uxEntries = new Obnevio.Workflow.UI.ActivityBindingCollectionControl();
            this.SuspendLayout();
            // 
            // uxAdvanced
            // 
            resources.ApplyResources(this.uxAdvanced, "uxAdvanced");
            this.uxAdvanced.AutoEllipsis = true;
            this.uxAdvanced.LookStupidLikeStandardLinkLabel = true;
            this.uxAdvanced.Name = "uxAdvanced";
            this.uxAdvanced.SpaceClicksLink = false;
            this.uxAdvanced.UseSystemPainting = true;
            this.uxAdvanced.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.HandleAdvancedLinkClicked);
            // 
            // uxEntries
            // 
            resources.ApplyResources(this.uxEntries, "uxEntries");
            this.uxEntries.Context = null;
            this.uxEntries.MaximumBindingsAllowed = int.MaxValue;
            this.uxEntries.Name = "uxEntries";
            this.uxEntries.ReadOnly = false;
            this.uxEntries.RightToLeftLayout = false;
            this.uxEntries.ValueChanged += new System.EventHandler(this.HandleEntriesValueChanged);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxEntries);
            this.Controls.Add(this.uxAdvanced);
            this.Name = "StreamBriefcaseEditControl";
            this.ResumeLayout(false);

        }

        #endregion
    }

}
