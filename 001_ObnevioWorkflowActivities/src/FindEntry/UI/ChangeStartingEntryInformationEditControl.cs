/*
 * Entry information edit control whose only change is passing the RefreshStartingEntry summary to
 * its base, which does the rest of the work. It adds just a component container that Dispose
 * releases.
 */
namespace Obnevio.Workflow.Activities.FindEntry.UI
{
    using Obnevio.Workflow.Activities.FindEntry.Runtime;
    using Obnevio.Project;
    using Obnevio.Workflow.UI;
    using System.ComponentModel;

    public class ChangeStartingEntryInformationEditControl : EntryInformationEditControl
    {
        private IContainer components;

        public ChangeStartingEntryInformationEditControl()
            : base(Obnevio.Workflow.Summaries.RefreshStartingEntry) {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
    }
}
