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

        /// <summary>The question asked before a binding already set is changed; null asks nothing.</summary>
        public string WarningPromptForBindingChange { get; set; }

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
            return ActivityBindingUtil.GetBindingSources(context, allowedTypes);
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

        protected BindingControl BindingControl
        {
            get { return this.binding; }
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
            BindingPropertiesAttribute texts = this.Context == null ? null : (BindingPropertiesAttribute)this.Context.PropertyDescriptor.Attributes[typeof(BindingPropertiesAttribute)];
            if (texts != null)
            {
                this.binding.LabelText = texts.PropertyName;
                this.binding.Clearable = texts.Clearable;
                this.binding.HelpTopic = texts.HelpTopic;
                if (texts.NoBindingsText != null)
                    this.binding.NoBindingsText = texts.NoBindingsText;
            }
            base.OnContextChanged();
        }

        protected override void OnLoadValue()
        {
            IActivityProxyEx proxy = this.ContextActivity;
            this.binding.Binding = proxy == null ? null : proxy.GetBinding(this.Context.PropertyDescriptor.Name);
        }

        /// <summary>The property only names the binding; the binding itself is kept by the activity.</summary>
        protected override void OnSaveValue()
        {
            IActivityProxyEx proxy = this.ContextActivity;
            if (proxy != null)
                proxy.SetBinding(this.Context.PropertyDescriptor.Name, this.binding.Binding);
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

namespace Obnevio.Workflow.UI
{
    /// <summary>
    /// Chooses the entry an activity works on: the starting entry or an entry another activity
    /// gives. Made with a summary, it only shows that text (for an entry that cannot be chosen).
    /// </summary>
    public class EntryInformationEditControl : BindingEditControl
    {
        private readonly Label summary;

        public EntryInformationEditControl()
            : base(typeof(EntryInformation82))
        {
        }

        public EntryInformationEditControl(string summary)
            : this()
        {
            this.BindingControl.Visible = false;
            this.summary = new Label();
            this.summary.Dock = DockStyle.Top;
            this.summary.AutoSize = true;
            this.summary.Text = summary;
            this.Controls.Add(this.summary);
            this.Height = this.GetHeight(this.Width);
        }

        protected override void OnLoadValue()
        {
            if (this.summary == null)
                base.OnLoadValue();
        }

        protected override void OnSaveValue()
        {
            if (this.summary == null)
                base.OnSaveValue();
        }

        public override int GetHeight(int proposedWidth)
        {
            return this.summary == null ? base.GetHeight(proposedWidth) : this.summary.GetPreferredSize(new System.Drawing.Size(proposedWidth, 0)).Height;
        }
    }

    /// <summary>The texts with which a binding property is shown and chosen.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class BindingPropertiesAttribute : Attribute
    {
        public BindingPropertiesAttribute(string propertyName, string propertyNotSelectedText, string browseDialogTitle, string noBindingsText)
        {
            this.RawPropertyName = propertyName;
            this.RawPropertyNotSelectedText = propertyNotSelectedText;
            this.RawBrowseDialogTitle = browseDialogTitle;
            this.RawNoBindingsText = noBindingsText;
        }

        protected string RawPropertyName { get; private set; }

        protected string RawPropertyNotSelectedText { get; private set; }

        protected string RawBrowseDialogTitle { get; private set; }

        protected string RawNoBindingsText { get; private set; }

        protected string RawBindingTargetPropertyNameOverride { get; set; }

        protected string RawWarningPromptForBindingChange { get; set; }

        /// <summary>The question asked before a binding already set is changed; null asks nothing.</summary>
        public virtual string WarningPromptForBindingChange
        {
            get { return this.RawWarningPromptForBindingChange; }
            set { this.RawWarningPromptForBindingChange = value; }
        }

        /// <summary>The label of the property.</summary>
        public virtual string PropertyName
        {
            get { return this.RawPropertyName; }
        }

        /// <summary>What is shown while nothing is bound.</summary>
        public virtual string PropertyNotSelectedText
        {
            get { return this.RawPropertyNotSelectedText; }
        }

        public virtual string BrowseDialogTitle
        {
            get { return this.RawBrowseDialogTitle; }
        }

        /// <summary>What is shown when no activity offers a value to bind to.</summary>
        public virtual string NoBindingsText
        {
            get { return this.RawNoBindingsText; }
        }

        /// <summary>The name under which the bound property is shown instead of its own.</summary>
        public virtual string BindingTargetPropertyNameOverride
        {
            get { return this.RawBindingTargetPropertyNameOverride; }
            set { this.RawBindingTargetPropertyNameOverride = value; }
        }

        /// <summary>The binding can be removed.</summary>
        public bool Clearable { get; set; }

        public string HelpTopic { get; set; }
    }
}
