using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Obnevio.UI;
using Obnevio.Workflow.BusinessProcess.Filters;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Conditions;

namespace Obnevio.Workflow.UI
{
    /// <summary>Why the editor's menus are made again.</summary>
    public enum ConditionEditorRefreshMenuReason
    {
        StartingEventChanged,
    }
}

namespace Obnevio.Workflow.UI.Conditions
{

    /// <summary>Values (connection profiles, ...) that narrow what an editor's conditions offer, by key.</summary>
    public class ConditionFilterService
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public bool HasFilter(string key)
        {
            return this.values.ContainsKey(key);
        }

        public object GetFilterValue(string key)
        {
            object value;
            return this.values.TryGetValue(key, out value) ? value : null;
        }

        public void SetFilterValue(string key, object value)
        {
            this.values[key] = value;
        }
    }

    /// <summary>
    /// Edits a condition: its clauses listed one a line (numbered when DrawRootLineNumber), the selected one edited
    /// in a property grid; Add offers the kinds of conditions the factory makes, Remove takes the selected one out.
    /// </summary>
    public class ConditionExEditor : RtlUserControl
    {
        private readonly ListBox uxClauses = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
        private readonly PropertyGrid uxClause = new PropertyGrid { Dock = DockStyle.Bottom, Height = 120, HelpVisible = false, ToolbarVisible = false };
        private readonly Button uxAdd = new Button { Text = CommonWorkflowStrings.Add, AutoSize = true };
        private readonly Button uxRemove = new Button { Text = CommonWorkflowStrings.Remove, AutoSize = true };
        private readonly Label uxMessage = new Label { Dock = DockStyle.Fill, Visible = false, TextAlign = ContentAlignment.MiddleCenter };
        private readonly ContextMenuStrip uxKinds = new ContextMenuStrip();
        private CompositeConditionEx condition;
        private IConditionExFactory factory;
        private bool readOnly;
        private bool disabled;
        private bool createsRoot = true;

        public ConditionExEditor()
        {
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            buttons.Controls.Add(this.uxAdd);
            buttons.Controls.Add(this.uxRemove);
            this.Controls.Add(this.uxClauses);
            this.Controls.Add(this.uxMessage);
            this.Controls.Add(this.uxClause);
            this.Controls.Add(buttons);
            this.FilterService = new ConditionFilterService();
            this.MaxConditions = int.MaxValue;
            this.MaxNestingDepth = -1;
            this.uxAdd.Click += (s, e) => this.uxKinds.Show(this.uxAdd, new Point(0, this.uxAdd.Height));
            this.uxRemove.Click += (s, e) => this.RemoveSelected();
            this.uxClauses.SelectedIndexChanged += (s, e) => this.ShowSelected();
            this.uxClause.PropertyValueChanged += (s, e) => this.OnClauseEdited();
            this.UpdateState();
        }

        public event EventHandler ConditionChanged;

        public event EventHandler ConditionValidationChanged;

        public CompositeConditionEx Condition
        {
            get { return this.condition; }
            set
            {
                this.condition = value;
                this.OnConditionChanged(true);
            }
        }

        public IConditionExFactory Factory
        {
            get { return this.factory; }
            set
            {
                this.factory = value;
                this.RefreshMenus(null);
            }
        }

        public IServiceProvider Provider { get; set; }

        public ConditionFilterService FilterService { get; private set; }

        /// <summary>The text that names where a copied condition came from.</summary>
        public string CopyContext { get; set; }

        public bool AllowNullConditions { get; set; }

        public int MaxConditions { get; set; }

        /// <summary>How deep groups may nest; -1 for any depth.</summary>
        public int MaxNestingDepth { get; set; }

        public bool DrawRootLineNumber { get; set; }

        public bool CenterContentPanel { get; set; }

        public bool ScrollToCenterByDefault { get; set; }

        public Color CornerColor { get; set; }

        public ScrollUsingArrowKeys UseArrowKeysToScroll { get; set; }

        public ScrollBars ScrollBars
        {
            get { return this.uxClauses.HorizontalScrollbar ? ScrollBars.Both : ScrollBars.Vertical; }
            set { this.uxClauses.HorizontalScrollbar = value == ScrollBars.Horizontal || value == ScrollBars.Both; }
        }

        public bool ReadOnly
        {
            get { return this.readOnly; }
            set
            {
                this.readOnly = value;
                this.UpdateState();
            }
        }

        public bool HasConditions
        {
            get { return this.condition != null && this.condition.Count > 0; }
        }

        /// <summary>Whether the condition can be kept: set (unless none is allowed) and within MaxConditions.</summary>
        public bool IsValid
        {
            get { return (this.condition != null || this.AllowNullConditions) && !this.AreMaxConditionsExceeded(true); }
        }

        /// <summary>Whether the condition has more clauses than MaxConditions (counting those of its groups when nested).</summary>
        public bool AreMaxConditionsExceeded(bool nested)
        {
            if (this.condition == null)
                return false;
            int count = nested ? ActivityConditionUtil.GetConditionsAsFlattenedList(this.condition).Count() : this.condition.EntryConditions.Count;
            return count > this.MaxConditions;
        }

        /// <summary>A clause added while there is no condition does not make a root condition: the condition stays unset.</summary>
        public void EnableDoNotSetRootCondition()
        {
            this.createsRoot = false;
        }

        /// <summary>Shows the message instead of the clauses; the condition can no longer be edited.</summary>
        public void SetDisabledMode(string message)
        {
            this.disabled = true;
            this.uxMessage.Text = message;
            this.UpdateState();
        }

        /// <summary>While the condition loads, the editor waits (wait cursor) and cannot be edited.</summary>
        public void ShowLoadingScreen(bool show)
        {
            this.UseWaitCursor = show;
            this.disabled = show;
            this.UpdateState();
        }

        /// <summary>Makes the Add menu again from the kinds of conditions the factory makes.</summary>
        public void RefreshMenus(object reason)
        {
            this.uxKinds.Items.Clear();
            if (this.factory == null)
                return;
            foreach (Type type in this.factory.ConditionTypes)
            {
                Type kind = type;
                this.uxKinds.Items.Add(TypeDescriptor.GetClassName(kind) == kind.FullName ? kind.Name : TypeDescriptor.GetClassName(kind), null, (s, e) => this.Add(kind));
            }
            this.UpdateState();
        }

        public void SetInitialFocus()
        {
            this.uxClauses.Focus();
        }

        private void Add(Type kind)
        {
            if (this.condition == null)
            {
                if (!this.createsRoot)
                    return;
                this.condition = this.factory.CreateRootCondition();
            }
            this.condition.EntryConditions.Add(this.factory.CreateCondition(kind, this.factory.CreateBlankCondition()));
            this.OnConditionChanged(true);
            this.uxClauses.SelectedIndex = this.uxClauses.Items.Count - 1;
        }

        private void RemoveSelected()
        {
            if (this.condition == null || this.uxClauses.SelectedIndex < 0)
                return;
            this.condition.EntryConditions.RemoveAt(this.uxClauses.SelectedIndex);
            if (this.condition.EntryConditions.Count == 0 && this.AllowNullConditions)
                this.condition = null;
            this.OnConditionChanged(true);
        }

        private void ShowSelected()
        {
            int index = this.uxClauses.SelectedIndex;
            this.uxClause.SelectedObject = this.condition == null || index < 0 ? null : this.condition.EntryConditions[index];
        }

        private void OnConditionChanged(bool relist)
        {
            if (relist)
            {
                this.uxClauses.Items.Clear();
                if (this.condition != null)
                {
                    for (int i = 0; i < this.condition.EntryConditions.Count; i++)
                        this.uxClauses.Items.Add(this.ClauseText(i));
                }
                this.ShowSelected();
            }
            this.UpdateState();
            this.ConditionChanged?.Invoke(this, EventArgs.Empty);
            this.ConditionValidationChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>A clause edited in the grid: its line in the list tells it anew.</summary>
        private void OnClauseEdited()
        {
            int index = this.uxClauses.SelectedIndex;
            if (index >= 0)
                this.uxClauses.Items[index] = this.ClauseText(index);
            this.OnConditionChanged(false);
        }

        /// <summary>The clause's line in the list: its summary, numbered when DrawRootLineNumber is set.</summary>
        private string ClauseText(int index)
        {
            CompositeConditionEx one = new CompositeConditionEx();
            one.EntryConditions.Add(this.condition.EntryConditions[index]);
            string text = ActivityConditionUtil.GetSummary(null, one, this.Provider);
            return this.DrawRootLineNumber ? (index + 1) + ". " + text : text;
        }

        private void UpdateState()
        {
            bool editable = !this.readOnly && !this.disabled;
            this.uxMessage.Visible = this.disabled;
            this.uxClauses.Visible = !this.disabled;
            this.uxAdd.Enabled = editable && this.uxKinds.Items.Count > 0 && (this.condition != null || this.createsRoot);
            this.uxRemove.Enabled = editable && this.HasConditions;
            this.uxClause.Enabled = editable;
        }
    }

    /// <summary>
    /// Edits a step's condition (a Conditional Sequence's, a branch's, a loop's) in the properties pane: a ConditionExEditor
    /// over a copy of it, the step as its factory. Each change sets a new copy, as the steps note a new condition by reference.
    /// </summary>
    public class ConditionExEditControl : Obnevio.UI.EditPanel.EditPanelControlBase
    {
        private readonly ConditionExEditor editor = new ConditionExEditor { Dock = DockStyle.Fill };
        private bool loading;

        public ConditionExEditControl()
        {
            this.Height = 240;
            this.Controls.Add(this.editor);
            this.editor.ConditionChanged += (s, e) => { if (!this.loading) this.Save(); };
        }

        public ConditionExEditor Editor
        {
            get { return this.editor; }
        }

        protected override void LoadInternal()
        {
            this.loading = true;
            try
            {
                this.editor.Provider = this.Context;
                this.editor.Factory = this.Context == null ? null : this.Context.Instance as IConditionExFactory;
                this.editor.Condition = this.Value == null ? null : (CompositeConditionEx)((CompositeConditionEx)this.Value).Clone();
            }
            finally
            {
                this.loading = false;
            }
        }

        protected override void SaveInternal()
        {
            this.Value = this.editor.Condition == null ? null : this.editor.Condition.Clone();
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            this.editor.ReadOnly = this.ReadOnly;
        }
    }

    /// <summary>The label of a <see cref="ConditionExViewer"/>: the text of the condition it shows.</summary>
    public class ConditionLabel : Label
    {
        public CompositeConditionEx Condition { get; set; }
    }

    /// <summary>
    /// Shows a condition as text (NullConditionText when there is none); clicking it raises ViewerClicked. Derived
    /// viewers word the text themselves (GetConditionLabelText).
    /// </summary>
    public class ConditionExViewer : RtlUserControl
    {
        private readonly ConditionLabel uxLabel = new ConditionLabel { Dock = DockStyle.Fill, AutoEllipsis = true };

        public ConditionExViewer()
        {
            this.Controls.Add(this.uxLabel);
            this.uxLabel.MouseClick += (s, e) => this.ViewerClicked?.Invoke(this, e);
            this.uxLabel.MouseEnter += (s, e) => this.uxLabel.Font = new Font(this.Font, this.HotTracking ? FontStyle.Underline : FontStyle.Regular);
            this.uxLabel.MouseLeave += (s, e) => this.uxLabel.Font = this.Font;
        }

        public event MouseEventHandler ViewerClicked;

        /// <summary>Whether the text is underlined while the mouse is over it.</summary>
        public bool HotTracking { get; set; }

        public string NullConditionText { get; set; }

        public CompositeConditionEx Condition
        {
            get { return this.uxLabel.Condition; }
            set { this.uxLabel.Condition = value; }
        }

        /// <summary>Words the condition again for the context (the activity whose condition it is, and its services).</summary>
        public void UpdateConditionText(ITypeDescriptorContext context, IActivityProxyEx changedActivity = null)
        {
            this.uxLabel.Text = this.GetConditionLabelText(context, this.uxLabel);
        }

        protected virtual string GetConditionLabelText(ITypeDescriptorContext context, ConditionLabel label)
        {
            if (label.Condition == null || label.Condition.Count == 0)
                return this.NullConditionText;
            return ActivityConditionUtil.GetSummary(context == null ? null : context.Instance as IActivityProxyEx, label.Condition, context);
        }
    }
}
