/*
 * Shows, in a two-level tree, the activity values a context activity can bind to, and lets the
 * user pick one, either in a panel or in a dialog. InitActivitiesTree builds the tree from the
 * binding sources: top-level nodes carry the activity in Tag and their children carry the property
 * name as a string. BindingActivity and BindingProperty rely on that split. SetBinding selects an
 * existing binding, so it must run after the tree is built. ActivityBindingDialog wraps the
 * control with OK and Cancel, and rebuilds the tree when its placeholder text changes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Obnevio.UI;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.UI
{
    /// <summary>
    /// A tree of the activities before the context activity, each with its values that can be bound
    /// to (of the types given to InitActivitiesTree); choosing a value chooses the binding.
    /// </summary>
    public class ActivityBindingControl : RtlUserControl
    {
        private readonly TreeView tree = new TreeView();
        private string noBindingsText = string.Empty;

        public ActivityBindingControl()
        {
            this.tree.Dock = DockStyle.Fill;
            // Keeps the chosen node highlighted when focus moves to another control, such as the
            // dialog buttons.
            this.tree.HideSelection = false;
            // Every selection change, including those made by SetBinding, is reported through
            // ActivitySelectedChanged.
            this.tree.AfterSelect += (s, e) => this.ActivitySelectedChanged?.Invoke(this, EventArgs.Empty);
            this.Controls.Add(this.tree);
        }

        /// <summary>Raised when another activity or value is chosen.</summary>
        public event EventHandler ActivitySelectedChanged;

        /// <summary>Leaves out the activities that are no longer in a workflow (no parent).</summary>
        [DefaultValue(false)]
        public bool CheckActivityParentForNull { get; set; }

        [DefaultValue(false)]
        public bool ReadOnly
        {
            // Read-only disables the whole tree: the selection can still be read but the user
            // cannot change it.
            get { return !this.tree.Enabled; }
            set { this.tree.Enabled = !value; }
        }

        /// <summary>Shown in place of the tree when nothing can be bound to.</summary>
        public string NoBindingsText
        {
            get { return this.noBindingsText; }
            set { this.noBindingsText = value; }
        }

        /// <summary>The activity chosen (or whose value is chosen); null for none.</summary>
        [Browsable(false)]
        public IActivityProxyEx BindingActivity
        {
            get
            {
                TreeNode node = this.tree.SelectedNode;
                // A value node's parent is its activity, so choosing the activity or one of its
                // values yields the same activity.
                if (node != null && node.Parent != null)
                    node = node.Parent;
                // The placeholder node added for NoBindingsText has no Tag, so choosing it yields
                // null.
                return node == null ? null : node.Tag as IActivityProxyEx;
            }
        }

        /// <summary>The value chosen; null while an activity itself (or nothing) is chosen.</summary>
        [Browsable(false)]
        public string BindingProperty
        {
            get
            {
                TreeNode node = this.tree.SelectedNode;
                // Only child nodes carry a property name. A selected top-level node, including the
                // placeholder, gives null, and so IsValidBindingSelected is false.
                return node == null || node.Parent == null ? null : (string)node.Tag;
            }
        }

        [Browsable(false)]
        public bool IsValidBindingSelected
        {
            get { return this.BindingProperty != null; }
        }

        /// <summary>Lists what the context activity can bind to among the given types.</summary>
        public void InitActivitiesTree(IActivityProxyEx context, Type[] types)
        {
            // BeginUpdate and EndUpdate stop the tree redrawing for every node during the rebuild.
            // Clearing the nodes also drops any earlier selection.
            this.tree.BeginUpdate();
            this.tree.Nodes.Clear();
            // A null types array is treated as empty.
            foreach (ActivityBindingProxy source in BindingControl.GetBindingSources(context, types ?? new Type[0]))
            {
                IActivityProxyEx activity = source.BoundActivityProxy;
                if (this.CheckActivityParentForNull && activity.Parent == null)
                    continue;
                // Sources of the same activity share one top-level node, found by reference, so
                // each activity appears once with all its values beneath it.
                TreeNode activityNode = this.FindActivityNode(activity);
                if (activityNode == null)
                {
                    activityNode = new TreeNode(activity.DisplayName);
                    activityNode.Tag = activity;
                    this.tree.Nodes.Add(activityNode);
                }
                // The value node shows the property's display name when TypeDescriptor knows the
                // property, otherwise the raw name. The Tag always keeps the raw name, which is
                // what BindingProperty returns.
                PropertyDescriptor property = TypeDescriptor.GetProperties(activity)[source.BoundProperty];
                TreeNode propertyNode = new TreeNode(property == null ? source.BoundProperty : property.DisplayName);
                propertyNode.Tag = source.BoundProperty;
                activityNode.Nodes.Add(propertyNode);
            }
            // The placeholder is added only when no activity was listed and a text was set. It has
            // no Tag and no children.
            if (this.tree.Nodes.Count == 0 && !string.IsNullOrEmpty(this.noBindingsText))
                this.tree.Nodes.Add(new TreeNode(this.noBindingsText));
            this.tree.ExpandAll();
            this.tree.EndUpdate();
        }

        /// <summary>Chooses the value of the binding; nothing for null.</summary>
        public void SetBinding(ActivityBindingProxy binding)
        {
            // Clearing first means a binding that is not in the tree leaves nothing selected,
            // rather than keeping the previous choice.
            this.tree.SelectedNode = null;
            if (binding == null || binding.BoundActivityProxy == null)
                return;
            TreeNode activityNode = this.FindActivityNode(binding.BoundActivityProxy);
            if (activityNode == null)
                return;
            // The activity is selected first, then its value node if the bound property name
            // matches. When no value matches, only the activity stays chosen and
            // IsValidBindingSelected is false.
            this.tree.SelectedNode = activityNode;
            foreach (TreeNode propertyNode in activityNode.Nodes)
                if ((string)propertyNode.Tag == binding.BoundProperty)
                    this.tree.SelectedNode = propertyNode;
        }

        private TreeNode FindActivityNode(IActivityProxyEx activity)
        {
            foreach (TreeNode node in this.tree.Nodes)
                if (node.Tag == activity)
                    return node;
            return null;
        }
    }

    /// <summary>Chooses the activity value that a property is bound to.</summary>
    public class ActivityBindingDialog : Obnevio.UI.AbstractDialogForm
    {
        private readonly ActivityBindingControl bindings = new ActivityBindingControl();
        private readonly IActivityProxyEx context;
        private readonly Type[] types;
        private readonly Button ok = new Button();

        public ActivityBindingDialog(IActivityProxyEx context, Type[] types)
        {
            // Context and types are kept so that NoBindingsText can rebuild the tree from the same
            // input.
            this.context = context;
            this.types = types;
            this.bindings.Dock = DockStyle.Fill;
            this.bindings.InitActivitiesTree(context, types);
            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.Dock = DockStyle.Bottom;
            // Right-to-left flow puts Cancel, which is added first, at the right edge and OK to
            // its left.
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.AutoSize = true;
            Button cancel = new Button();
            cancel.Text = CommonWorkflowStrings.Cancel;
            cancel.DialogResult = DialogResult.Cancel;
            this.ok.Text = CommonWorkflowStrings.OK;
            this.ok.DialogResult = DialogResult.OK;
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(this.ok);
            // The Fill control is added before the Bottom panel, so docking lays out the panel
            // first and the tree takes the remaining space.
            this.Controls.Add(this.bindings);
            this.Controls.Add(buttons);
            this.AcceptButton = this.ok;
            this.CancelButton = cancel;
            this.ClientSize = new System.Drawing.Size(320, 360);
        }

        public string NoBindingsText
        {
            get { return this.bindings.NoBindingsText; }
            set
            {
                // Setting the text rebuilds the tree, which clears the selection, so set it before
                // calling SetBinding.
                this.bindings.NoBindingsText = value;
                this.bindings.InitActivitiesTree(this.context, this.types);
            }
        }

        /// <summary>The activity chosen; null when none is.</summary>
        public IActivityProxyEx BindingProxy
        {
            get { return this.bindings.BindingActivity; }
        }

        /// <summary>The value of BindingProxy chosen.</summary>
        public string Property
        {
            get { return this.bindings.BindingProperty; }
        }

        public void SetBinding(ActivityBindingProxy binding)
        {
            this.bindings.SetBinding(binding);
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            this.bindings.ReadOnly = this.ReadOnly;
            // Read-only disables both the tree and OK, so the dialog can only be dismissed without
            // accepting a binding.
            this.ok.Enabled = !this.ReadOnly;
        }
    }
}
