using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.UI;
using Obnevio.Workflow.Actions;
using Obnevio.Workflow.Notifications;
using Obnevio.Workflow.Objects;

namespace Obnevio.Workflow.UI.Search
{
    /// <summary>What the search pane passes on to its criteria editor (<see cref="SearchControl.ReceiveNotification"/>).</summary>
    public enum SearchControlNotificationType
    {
        /// <summary>The server's published workflows (an IEnumerable of PublishedWorkflow).</summary>
        UpdateWorkflowListing,
        /// <summary>The published workflows changed: the editor lists them anew from the server.</summary>
        RefreshWorkflowListing,
        /// <summary>A workflow (PublishedWorkflow) was published.</summary>
        EditedWorkflow,
        UpdateBlueprintListing,
        /// <summary>Starting rules were created (an IEnumerable of StartingRule).</summary>
        UpdateRulesListing,
        /// <summary>Starting rules were deleted (an IEnumerable of StartingRule).</summary>
        RulesDeleted,
        /// <summary>Published workflows were deleted (an IEnumerable of PublishedWorkflow).</summary>
        WorkflowsDeleted,
    }

    /// <summary>
    /// The criteria editor of the search pane: the workflow and starting rule of the instances
    /// searched for (chosen among those the server has, or typed), the user who started them and
    /// the folder of their entries. Modified tells whether the user changed the criteria loaded.
    /// </summary>
    public class SearchControl : RtlUserControl
    {
        private readonly TableLayoutPanel uxCriteria = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1, AutoScroll = true };
        private readonly Obnevio.UI.ToolTip uxToolTip = new Obnevio.UI.ToolTip();
        private readonly List<Label> uxCategories = new List<Label>();
        private readonly Label uxWorkflowLabel = new Label { Text = CommonWorkflowStrings.WorkflowName, AutoSize = true };
        private readonly ComboBox uxWorkflow = new ComboBox { Dock = DockStyle.Fill, Sorted = true };
        private readonly Label uxRuleLabel = new Label { Text = CommonWorkflowStrings.StartingRule, AutoSize = true };
        private readonly ComboBox uxRule = new ComboBox { Dock = DockStyle.Fill, Sorted = true };
        private readonly Label uxInitiatorLabel = new Label { Text = CommonWorkflowStrings.Initiator, AutoSize = true };
        private readonly InitiatorCriterionControl uxInitiator = new InitiatorCriterionControl { Dock = DockStyle.Fill };
        private readonly Label uxEntryPathLabel = new Label { Text = CommonWorkflowStrings.FolderPath, AutoSize = true };
        private readonly EntryPathCriterionControl uxEntryPath = new EntryPathCriterionControl { Dock = DockStyle.Fill };
        private SearchFilterOptions options = new SearchFilterOptions();
        private bool modified;
        private bool loading;

        public SearchControl()
        {
            this.uxCriteria.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            this.AddCategory(CommonWorkflowStrings.Workflow);
            this.AddRow(this.uxWorkflowLabel);
            this.AddRow(this.uxWorkflow);
            this.AddRow(this.uxRuleLabel);
            this.AddRow(this.uxRule);
            this.AddCategory(CommonWorkflowStrings.Initiator);
            this.AddRow(this.uxInitiatorLabel);
            this.AddRow(this.uxInitiator);
            this.AddCategory(CommonWorkflowStrings.Entry);
            this.AddRow(this.uxEntryPathLabel);
            this.AddRow(this.uxEntryPath);
            // The room left stays under the last criterion.
            this.uxCriteria.RowCount++;
            this.uxCriteria.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            this.Controls.Add(this.uxCriteria);

            this.uxWorkflow.TextChanged += this.HandleCriterionChanged;
            this.uxRule.TextChanged += this.HandleCriterionChanged;
            this.uxInitiator.TextChanged += this.HandleCriterionChanged;
            this.uxEntryPath.TextChanged += this.HandleCriterionChanged;
            this.uxEntryPath.BrowseClicked += (s, e) => this.EntryPathCriterionControlBrowseClicked?.Invoke(s, e);
            this.uxInitiator.BrowseClicked += (s, e) => this.InitiatorCriterionControlBrowseClicked?.Invoke(s, e);
        }

        /// <summary>Raised when Modified changes.</summary>
        public event EventHandler ModifiedChanged;

        /// <summary>Raised (by the entry path criterion) when the user asks to browse for the folder.</summary>
        public event EventHandler EntryPathCriterionControlBrowseClicked;

        /// <summary>Raised (by the initiator criterion) when the user asks to look the user up.</summary>
        public event EventHandler InitiatorCriterionControlBrowseClicked;

        /// <summary>Whether the criteria differ from the ones loaded (set by the user's changes; the pane sets and clears it too).</summary>
        public bool Modified
        {
            get { return this.modified; }
            set
            {
                if (this.modified != value)
                {
                    this.modified = value;
                    this.ModifiedChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The criteria: read, a copy of the ones loaded with the values edited here; set, loaded
        /// into the editor (null: none), which then is not modified.
        /// </summary>
        public SearchFilterOptions SearchFilterOptions
        {
            get
            {
                SearchFilterOptions result = this.options.Clone();
                result.WorkflowName = NullIfEmpty(this.uxWorkflow.Text);
                result.WorkflowRule = NullIfEmpty(this.uxRule.Text);
                result.WorkflowUser = NullIfEmpty(this.uxInitiator.UserText);
                result.EntryPath = NullIfEmpty(this.uxEntryPath.PathText);
                return result;
            }
            set
            {
                this.options = value == null ? new SearchFilterOptions() : value.Clone();
                this.loading = true;
                try
                {
                    this.uxWorkflow.Text = this.options.WorkflowName ?? string.Empty;
                    this.uxRule.Text = this.options.WorkflowRule ?? string.Empty;
                    this.uxInitiator.UserText = this.options.WorkflowUser;
                    this.uxEntryPath.PathText = this.options.EntryPath;
                }
                finally
                {
                    this.loading = false;
                }
                this.Modified = false;
            }
        }

        /// <summary>Whether the headings of the criteria groups show.</summary>
        public bool ShowCategories
        {
            get { return this.uxCategories.Count > 0 && this.uxCategories[0].Visible; }
            set
            {
                foreach (Label category in this.uxCategories)
                    category.Visible = value;
            }
        }

        public bool ShowToolTips
        {
            get { return this.uxToolTip.Active; }
            set { this.uxToolTip.Active = value; }
        }

        /// <summary>The tool tips of the editor (the pane adds its own to them).</summary>
        public Obnevio.UI.ToolTip ToolTip
        {
            get { return this.uxToolTip; }
        }

        /// <summary>Gives each criterion the tool tip of its name.</summary>
        public void UpdateToolTips()
        {
            this.uxToolTip.SetToolTip(this.uxWorkflow, this.uxWorkflowLabel.Text);
            this.uxToolTip.SetToolTip(this.uxRule, this.uxRuleLabel.Text);
            foreach (Control part in this.uxInitiator.Parts)
                this.uxToolTip.SetToolTip(part, this.uxInitiatorLabel.Text);
            foreach (Control part in this.uxEntryPath.Parts)
                this.uxToolTip.SetToolTip(part, this.uxEntryPathLabel.Text);
        }

        /// <summary>Brings the lists of workflows and starting rules to choose from up to date.</summary>
        public void ReceiveNotification(SearchControlNotificationType type, object data)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<SearchControlNotificationType, object>(this.ReceiveNotification), type, data);
                return;
            }
            switch (type)
            {
                case SearchControlNotificationType.UpdateWorkflowListing:
                    this.SetNames(this.uxWorkflow, (IEnumerable<PublishedWorkflow>)data, workflow => workflow.Name, true);
                    break;
                case SearchControlNotificationType.RefreshWorkflowListing:
                    new UpdateWorkflowListingAction().BeginInvoke((action, notification) =>
                    {
                        UpdateWorkflowListingNotification listing = notification as UpdateWorkflowListingNotification;
                        if (listing != null && listing.Workflows != null)
                            this.ReceiveNotification(SearchControlNotificationType.UpdateWorkflowListing, listing.Workflows);
                    }, true);
                    break;
                case SearchControlNotificationType.EditedWorkflow:
                    this.SetNames(this.uxWorkflow, new[] { (PublishedWorkflow)data }, workflow => workflow.Name, false);
                    break;
                case SearchControlNotificationType.UpdateRulesListing:
                    this.SetNames(this.uxRule, (IEnumerable<StartingRule>)data, rule => rule.Name, false);
                    break;
                case SearchControlNotificationType.RulesDeleted:
                    this.RemoveNames(this.uxRule, (IEnumerable<StartingRule>)data, rule => rule.Name);
                    break;
                case SearchControlNotificationType.WorkflowsDeleted:
                    this.RemoveNames(this.uxWorkflow, (IEnumerable<PublishedWorkflow>)data, workflow => workflow.Name);
                    break;
                // Blueprints are no criterion of the instances searched for.
            }
        }

        private void SetNames<T>(ComboBox list, IEnumerable<T> items, Func<T, string> name, bool replace)
        {
            if (items == null)
                return;
            string text = list.Text;
            list.BeginUpdate();
            if (replace)
                list.Items.Clear();
            foreach (T item in items)
                if (item != null && !list.Items.Contains(name(item)))
                    list.Items.Add(name(item));
            list.EndUpdate();
            this.loading = true;
            list.Text = text;
            this.loading = false;
        }

        private void RemoveNames<T>(ComboBox list, IEnumerable<T> items, Func<T, string> name)
        {
            if (items == null)
                return;
            foreach (T item in items)
                if (item != null)
                    list.Items.Remove(name(item));
        }

        private void HandleCriterionChanged(object sender, EventArgs e)
        {
            if (!this.loading)
                this.Modified = true;
        }

        private void AddCategory(string text)
        {
            Label category = new Label { Text = text, AutoSize = true, Font = new Font(this.Font, FontStyle.Bold), Margin = new Padding(3, 8, 3, 2) };
            this.uxCategories.Add(category);
            this.AddRow(category);
        }

        private void AddRow(Control control)
        {
            this.uxCriteria.RowCount++;
            this.uxCriteria.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            this.uxCriteria.Controls.Add(control, 0, this.uxCriteria.RowCount - 1);
        }

        private static string NullIfEmpty(string text)
        {
            return string.IsNullOrEmpty(text) ? null : text;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                this.uxToolTip.Dispose();
            base.Dispose(disposing);
        }
    }
}
