using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Obnevio.Project;
using Obnevio.UI;
using Obnevio.Workflow.ComponentModel.Conditions.Rules;
using Obnevio.Workflow.Designer.UI.Publishing;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Designer.UI
{
    /// <summary>
    /// The designer's rule manager tool window (View > Rule manager): the workflows published on the
    /// workflow server with their starting rules under them. Its menu adds a rule or a schedule to the
    /// selected workflow and opens the selected rule in the publishing wizard. The server has no
    /// operation that deletes a starting rule, so the window deletes none.
    /// </summary>
    public class RuleManagerView : BackendUserControl, IRuleManager, IDesignerNotificationProcessor
    {
        private readonly TreeView uxRules = new TreeView { Dock = DockStyle.Fill, HideSelection = false, ShowNodeToolTips = true };
        private readonly ThemedContextMenuStrip uxMenu = new ThemedContextMenuStrip();
        private readonly ToolStripMenuItem uxAddRule;
        private readonly ToolStripMenuItem uxAddSchedule;
        private readonly ToolStripMenuItem uxOpen;

        public RuleManagerView()
            : base(SR.RuleManagerKey)
        {
            this.Title = Resources.Command_RuleManager;
            this.uxAddRule = new ToolStripMenuItem(Resources.Command_RuleManager_AddRule, null, (sender, e) => this.AddRule(false));
            this.uxAddSchedule = new ToolStripMenuItem(Resources.Command_RuleManager_AddSchedule, null, (sender, e) => this.AddRule(true));
            this.uxOpen = new ToolStripMenuItem(Resources.Command_RuleManager_Open, null, (sender, e) => this.OpenRule());
            this.uxMenu.Items.AddRange(new ToolStripItem[] { this.uxAddRule, this.uxAddSchedule, new ToolStripSeparator(), this.uxOpen });
            this.uxMenu.Opening += (sender, e) =>
            {
                this.uxAddRule.Enabled = this.uxAddSchedule.Enabled = this.SelectedWorkflow != null;
                this.uxOpen.Enabled = this.CanOpen(this.SelectedRule);
            };
            this.uxRules.ContextMenuStrip = this.uxMenu;
            // A right click selects the node the menu then acts on.
            this.uxRules.NodeMouseClick += (sender, e) =>
            {
                if (e.Button == MouseButtons.Right)
                    this.uxRules.SelectedNode = e.Node;
            };
            this.uxRules.NodeMouseDoubleClick += (sender, e) =>
            {
                if (this.CanOpen(e.Node.Tag as StartingRule))
                    this.OpenRule();
            };
            this.Controls.Add(this.uxRules);
            // The rules are read when the window is shown.
            this.VisibleChanged += (sender, e) =>
            {
                if (this.Visible)
                    this.TryRefresh();
            };
            if (DUIManager.Instance != null)
                DUIManager.Instance.AddCommandProcessor(this);
        }

        /// <summary>The workflow and rule nodes, workflows by name, each with its rules by name.</summary>
        public TreeNodeCollection Nodes
        {
            get { return this.uxRules.Nodes; }
        }

        /// <summary>The rules can be read while the window stands and a workflow server is chosen.</summary>
        public bool CanRefresh
        {
            get { return !this.IsDisposed && WorkflowApplication.Default.Registration != null; }
        }

        /// <summary>The selected rule; null when a workflow or nothing is selected.</summary>
        public StartingRule SelectedRule
        {
            get { return this.uxRules.SelectedNode == null ? null : this.uxRules.SelectedNode.Tag as StartingRule; }
        }

        /// <summary>The selected workflow, or the workflow of the selected rule; null when nothing is selected.</summary>
        public PublishedWorkflow SelectedWorkflow
        {
            get
            {
                TreeNode node = this.uxRules.SelectedNode;
                if (node != null && node.Parent != null)
                    node = node.Parent;
                return node == null ? null : node.Tag as PublishedWorkflow;
            }
        }

        /// <summary>Reads the published workflows and their starting rules from the server again.</summary>
        public void RefreshWorkflowTree()
        {
            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)this.RefreshWorkflowTree);
                return;
            }
            PublishedWorkflow[] workflows;
            StartingRule[] rules;
            using (WorkflowConnection connection = WorkflowConnection.CreateDefaultConnection())
            {
                workflows = connection.Database.GetPublishedWorkflows().OrderBy(workflow => workflow.Name, StringComparer.CurrentCultureIgnoreCase).ToArray();
                rules = connection.Database.GetAllStartingRules();
            }
            object selected = this.uxRules.SelectedNode == null ? null : this.uxRules.SelectedNode.Tag;
            this.uxRules.BeginUpdate();
            this.uxRules.Nodes.Clear();
            foreach (PublishedWorkflow workflow in workflows)
            {
                TreeNode workflowNode = this.uxRules.Nodes.Add(workflow.Name);
                workflowNode.Tag = workflow;
                foreach (StartingRule rule in rules.Where(r => r.WorkflowId == workflow.Id).OrderBy(r => r.Name, StringComparer.CurrentCultureIgnoreCase))
                {
                    TreeNode ruleNode = workflowNode.Nodes.Add(rule.Name);
                    ruleNode.Tag = rule;
                    ruleNode.ToolTipText = string.IsNullOrEmpty(rule.Description) ? rule.RuleType.ToString() : rule.Description;
                    // Inactive rules start nothing: they are shown grey.
                    if (!rule.IsActive)
                        ruleNode.ForeColor = SystemColors.GrayText;
                    if (IsSame(selected, rule))
                        this.uxRules.SelectedNode = ruleNode;
                }
                if (IsSame(selected, workflow))
                    this.uxRules.SelectedNode = workflowNode;
            }
            this.uxRules.ExpandAll();
            this.uxRules.EndUpdate();
        }

        public void ProcessNotification(DesignerNotification notification)
        {
            if (notification.Type != DesignerNotificationType.RulesCreated && notification.Type != DesignerNotificationType.RulesDeleted)
                return;
            if (this.InvokeRequired)
                this.BeginInvoke((MethodInvoker)this.TryRefresh);
            else
                this.TryRefresh();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                DesignerAction.RemoveNotificationProcessor(this);
            base.Dispose(disposing);
        }

        private static bool IsSame(object selected, object item)
        {
            StartingRule rule = selected as StartingRule;
            if (rule != null)
                return item is StartingRule && ((StartingRule)item).RuleId == rule.RuleId;
            PublishedWorkflow workflow = selected as PublishedWorkflow;
            return workflow != null && item is PublishedWorkflow && ((PublishedWorkflow)item).Id == workflow.Id;
        }

        // Business process rules are set up with their business process, not in the wizard.
        private bool CanOpen(StartingRule rule)
        {
            return rule != null && (rule.RuleType == StartingRuleType.StartWorkflowCondition || rule.RuleType == StartingRuleType.StartWorkflowSchedule);
        }

        private void TryRefresh()
        {
            if (!this.CanRefresh || !this.Visible)
                return;
            try
            {
                this.RefreshWorkflowTree();
            }
            catch (Exception ex)
            {
                BaseProject.ShowErrorMessage(ex, true);
            }
        }

        // The new rule is reported (RulesCreatedNotification), which reads the rules again.
        private void AddRule(bool createSchedule)
        {
            new AddStartingRuleAction(this.SelectedWorkflow, createSchedule).BeginInvoke();
        }

        // The rule is edited in the publishing wizard; the tree then shows it as the server keeps it.
        private void OpenRule()
        {
            StartingRule rule = this.SelectedRule;
            PublishingWizardType type = rule.RuleType == StartingRuleType.StartWorkflowSchedule ? PublishingWizardType.EditSchedule : PublishingWizardType.EditCondition;
            try
            {
                using (var driver = new PublishingWizardDriver(this.SelectedWorkflow, rule, type))
                {
                    if (driver.ShowWizard(DUIManager.Instance.Form) == DialogResult.OK)
                        this.RefreshWorkflowTree();
                }
            }
            catch (Exception ex)
            {
                BaseProject.ShowErrorMessage(ex, true);
            }
        }
    }
}
