using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using Obnevio.ComponentModel;
using Obnevio.UI;
using Obnevio.UI.EditPanel;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.UI
{
    /// <summary>
    /// Chooses the binding of a property: a list of the values of the activities before Context
    /// that can be bound to (properties marked BindingSource whose type is one of
    /// AllowedBindingTypes), with "starting entry" for no binding when
    /// HandleNullBindingAsStartingEntry is set.
    /// </summary>
    public class BindingControl : FlowPanelWithLabels
    {
        private readonly Label label = new Label();
        private readonly ComboBox sources = new ComboBox();
        private IActivityProxyEx context;
        private Type[] allowedBindingTypes = new Type[0];
        private bool loading;
        private string noBindingsText = "There is nothing to bind to.";

        public BindingControl()
        {
            this.label.AutoSize = true;
            this.label.Text = "Entry:";
            this.sources.DropDownStyle = ComboBoxStyle.DropDownList;
            this.sources.SelectedIndexChanged += this.HandleSelectedIndexChanged;
            this.sources.DropDown += (s, e) => this.Fill();
            this.SetLabel(0, this.label);
            this.SetControl(0, this.sources);
        }

        public event EventHandler ValueChanged;

        /// <summary>The activity whose property is bound.</summary>
        public IActivityProxyEx Context
        {
            get { return this.context; }
            set { this.context = value; this.Fill(); }
        }

        public Type[] AllowedBindingTypes
        {
            get { return this.allowedBindingTypes; }
            set { this.allowedBindingTypes = value ?? new Type[0]; this.Fill(); }
        }

        /// <summary>No binding stands for the workflow's starting entry, offered first.</summary>
        public bool HandleNullBindingAsStartingEntry { get; set; }

        /// <summary>The binding can be cleared (an empty choice is offered).</summary>
        public bool Clearable { get; set; }

        /// <summary>Asks before a binding already set is changed.</summary>
        public bool WarningPromptForBindingChange { get; set; }

        public string HelpTopic { get; set; }

        public string LabelText
        {
            get { return this.label.Text; }
            set { this.label.Text = value; this.UpdateLayout(); }
        }

        public string NoBindingsText
        {
            get { return this.noBindingsText; }
            set { this.noBindingsText = value; this.Fill(); }
        }

        public bool ReadOnly
        {
            get { return !this.sources.Enabled; }
            set { this.sources.Enabled = !value; }
        }

        /// <summary>The binding chosen; null for none (the starting entry when HandleNullBindingAsStartingEntry).</summary>
        public ActivityBindingProxy Binding
        {
            get
            {
                Choice choice = this.sources.SelectedItem as Choice;
                return choice == null || choice.Binding == null ? null : choice.Binding.Clone();
            }
            set
            {
                this.loading = true;
                try
                {
                    this.Fill();
                    if (value == null)
                    {
                        this.sources.SelectedIndex = this.HandleNullBindingAsStartingEntry || this.Clearable ? 0 : -1;
                        return;
                    }
                    foreach (Choice choice in this.sources.Items)
                        if (choice.Binding != null && choice.Binding.Equals(value))
                        {
                            this.sources.SelectedItem = choice;
                            return;
                        }
                    Choice missing = new Choice(value, value.GetSummary());
                    this.sources.Items.Add(missing);
                    this.sources.SelectedItem = missing;
                }
                finally
                {
                    this.loading = false;
                }
            }
        }

        /// <summary>The values of the activities before the context that can be bound to.</summary>
        public static List<ActivityBindingProxy> GetBindingSources(IActivityProxyEx context, Type[] allowedTypes)
        {
            List<ActivityBindingProxy> found = new List<ActivityBindingProxy>();
            if (context == null || context.RootActivity == null)
                return found;
            foreach (IActivityProxyEx activity in ActivityProxyEx.GetDescendants(context.RootActivity, true))
            {
                if (activity == context)
                    break;
                foreach (PropertyInfo property in activity.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
                {
                    BindingSourceAttribute source = (BindingSourceAttribute)Attribute.GetCustomAttribute(property, typeof(BindingSourceAttribute), true);
                    if (source == null || !source.IsMember)
                        continue;
                    if (source.VisibleToChildrenOnly && !IsAncestor(activity, context))
                        continue;
                    if (allowedTypes.Length == 0 || Array.Exists(allowedTypes, t => t.IsAssignableFrom(property.PropertyType)))
                        found.Add(new ActivityBindingProxy(activity, property.Name));
                }
            }
            return found;
        }

        private static bool IsAncestor(IActivityProxyEx ancestor, IActivityProxyEx activity)
        {
            for (IActivityProxyEx parent = activity.Parent; parent != null; parent = parent.Parent)
                if (parent == ancestor)
                    return true;
            return false;
        }

        private void Fill()
        {
            object selected = this.sources.SelectedItem;
            bool wasLoading = this.loading;
            this.loading = true;
            try
            {
                this.sources.BeginUpdate();
                this.sources.Items.Clear();
                if (this.HandleNullBindingAsStartingEntry)
                    this.sources.Items.Add(new Choice(null, CommonWorkflowStrings.StartingEntry));
                else if (this.Clearable)
                    this.sources.Items.Add(new Choice(null, string.Empty));
                foreach (ActivityBindingProxy binding in GetBindingSources(this.context, this.allowedBindingTypes))
                    this.sources.Items.Add(new Choice(binding, binding.GetSummary()));
                if (this.sources.Items.Count == 0)
                    this.sources.Items.Add(new Choice(null, this.noBindingsText));
                this.sources.EndUpdate();
                Choice previous = selected as Choice;
                if (previous != null)
                    foreach (Choice choice in this.sources.Items)
                        if (previous.Binding == null ? choice.Binding == null : previous.Binding.Equals(choice.Binding))
                            this.sources.SelectedItem = choice;
            }
            finally
            {
                this.loading = wasLoading;
            }
        }

        private void HandleSelectedIndexChanged(object sender, EventArgs e)
        {
            if (!this.loading)
                this.ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        private sealed class Choice
        {
            public Choice(ActivityBindingProxy binding, string text)
            {
                this.Binding = binding;
                this.Text = text;
            }

            public ActivityBindingProxy Binding { get; private set; }

            public string Text { get; private set; }

            public override string ToString()
            {
                return this.Text;
            }
        }
    }

    /// <summary>Edits a binding property of an activity with a BindingControl limited to the types given.</summary>
    public class BindingEditControl : ActivityEditPanelControl
    {
        private readonly BindingControl binding = new BindingControl();

        public BindingEditControl()
            : this(new Type[0])
        {
        }

        public BindingEditControl(params Type[] allowedBindingTypes)
        {
            this.binding.Dock = DockStyle.Top;
            this.binding.AllowedBindingTypes = allowedBindingTypes;
            this.binding.HandleNullBindingAsStartingEntry = true;
            this.binding.ValueChanged += (s, e) => this.Save();
            this.binding.HeightChanged += (s, e) => this.Height = this.binding.Height;
            this.Controls.Add(this.binding);
            this.Height = this.binding.Height;
        }

        /// <summary>The text of the label before the list of bindings.</summary>
        public string EntryLabelText
        {
            get { return this.binding.LabelText; }
            set { this.binding.LabelText = value; }
        }

        protected override void OnContextChanged()
        {
            this.binding.Context = this.ContextActivity;
            base.OnContextChanged();
        }

        protected override void OnLoadValue()
        {
            this.binding.Binding = this.Value as ActivityBindingProxy;
        }

        protected override void OnSaveValue()
        {
            this.Value = this.binding.Binding;
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            this.binding.ReadOnly = this.ReadOnly;
        }

        public override int GetHeight(int proposedWidth)
        {
            return this.binding.GetHeight(proposedWidth);
        }
    }
}
