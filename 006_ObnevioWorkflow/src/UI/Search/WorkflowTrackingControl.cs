using System;
using System.Windows.Forms;
using Obnevio.Workflow.ComponentModel.Search;

namespace Obnevio.Workflow.UI.Search
{
    /// <summary>
    /// Shows an open workflow instance on two pages: its activity log (what the tracking recorded
    /// of each activity) and its workflow (the graphical control, its activities marked with how
    /// far they ran).
    /// </summary>
    public class WorkflowTrackingControl : UserControl
    {
        private readonly TabControl pages = new TabControl { Dock = DockStyle.Fill };
        private readonly TabPage detailsPage = new TabPage(CommonWorkflowStrings.Details);
        private readonly TabPage workflowPage = new TabPage(CommonWorkflowStrings.Workflow);
        private readonly ListView log = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, SmallImageList = new ImageList() };
        private Control graphicalControl;

        public WorkflowTrackingControl()
        {
            foreach (string column in new[] { CommonWorkflowStrings.Activity, CommonWorkflowStrings.Type, CommonWorkflowStrings.Status, CommonWorkflowStrings.StartTime, CommonWorkflowStrings.EndTime, CommonWorkflowStrings.Duration })
                this.log.Columns.Add(column, 120);
            this.detailsPage.Controls.Add(this.log);
            this.pages.TabPages.Add(this.detailsPage);
            this.pages.TabPages.Add(this.workflowPage);
            this.pages.SelectedIndexChanged += (s, e) => this.WorkflowVisibleChanged?.Invoke(this, EventArgs.Empty);
            this.Controls.Add(this.pages);
        }

        /// <summary>Raised when the workflow page comes to the front or leaves it.</summary>
        public event EventHandler WorkflowVisibleChanged;

        /// <summary>Raised when another version of the instance's workflow is to be shown.</summary>
        public event EventHandler WorkflowVersionChanged;

        /// <summary>The control that draws the workflow (on the workflow page).</summary>
        public Control GraphicalControl
        {
            get { return this.graphicalControl; }
            set
            {
                this.workflowPage.Controls.Clear();
                this.graphicalControl = value;
                if (value != null)
                {
                    value.Dock = DockStyle.Fill;
                    this.workflowPage.Controls.Add(value);
                }
            }
        }

        public bool WorkflowShown
        {
            get { return this.CurrentView == SearchInstanceView.Workflow; }
        }

        /// <summary>Whether the instance's workflow could not be shown (the log still is).</summary>
        public bool ErrorLoadingWorkflow { get; set; }

        public SearchInstanceView CurrentView
        {
            get { return this.pages.SelectedTab == this.workflowPage ? SearchInstanceView.Workflow : SearchInstanceView.Details; }
            set { this.pages.SelectedTab = value == SearchInstanceView.Workflow ? this.workflowPage : this.detailsPage; }
        }

        /// <summary>Shows the instance's activity log (from any thread) and redraws its workflow.</summary>
        public void SetContextInformation(SearchDetailsContext context)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<SearchDetailsContext>(this.SetContextInformation), context);
                return;
            }
            this.log.Items.Clear();
            this.log.SmallImageList.Images.Clear();
            foreach (ActivityLogInfo info in context.ActivitiesLogInformation.Values)
            {
                if (info.Icon != null)
                    this.log.SmallImageList.Images.Add(info.Icon);
                ListViewItem item = new ListViewItem(new[] { info.Name, info.TypeName, info.Status.ToString(), info.StartTime.ToLocalTime().ToString(), info.EndTime.HasValue ? info.EndTime.Value.ToLocalTime().ToString() : string.Empty, info.Duration.ToString() }, info.Icon != null ? this.log.SmallImageList.Images.Count - 1 : -1);
                if (info.IsInteresting)
                    item.Font = new System.Drawing.Font(this.log.Font, System.Drawing.FontStyle.Bold);
                this.log.Items.Add(item);
            }
            this.graphicalControl?.Invalidate();
        }

        /// <summary>No part of the designer numbers its themes: the index changes nothing here.</summary>
        public void SetTheme(int themeIndex)
        {
        }
    }
}
