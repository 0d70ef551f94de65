using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Workflow.ComponentModel.Compiler;
using System.Xml;
using Obnevio.Collections;
using Obnevio.ComponentModel;
using Obnevio.Serialization;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// The base of every design-time activity. It keeps the activity's names, description,
    /// enabled state, parent and workflow; gives access to its properties by name; holds the
    /// bindings of properties to other activities' values; validates its properties into
    /// ValidationErrors; tells the workflow about every change (so that tokens follow renames);
    /// and reads and writes itself in the workflow file.
    /// </summary>
    public abstract class ActivityProxyEx : IActivityProxyEx, ILfSerializable, ISupportReachability, INameValidationService, IServiceProvider
    {
        public const string DisplayNamePropertyName = "DisplayName";
        public const string DescriptionPropertyName = "Description";
        public const string EnabledPropertyName = "Enabled";
        public const string SafeNamePropertyName = "SafeName";
        private const string XmlDescription = "Description";
        private const string XmlBindings = "Bindings";
        private const string XmlBinding = "BindingPath";

        private readonly Dictionary<string, ActivityBindingProxy> bindings = new Dictionary<string, ActivityBindingProxy>(StringComparer.Ordinal);
        private readonly ValidationErrorCollection validationErrors = new ValidationErrorCollection();
        private readonly ActivityDescription description;
        private string safeName;
        private string displayName;
        private bool enabled = true;
        private ICompositeActivityProxyEx parent;
        private IWorkflow workflow;
        private int validationSuspended;

        protected ActivityProxyEx()
        {
            this.description = new ActivityDescription(this);
            this.displayName = AttributeHelper.GetDisplayName(this.GetType(), this.GetType().Name);
            this.safeName = MakeSafeName(this.displayName);
        }

        public event EventHandler<PropertyChangedEventArgs> PropertyChanged;

        #region Names and state

        [Browsable(false)]
        public string Name
        {
            get { return this.SafeName; }
        }

        [Browsable(false)]
        public virtual string SafeName
        {
            get { return this.safeName; }
            set
            {
                if (string.Equals(this.safeName, value, StringComparison.Ordinal))
                    return;
                string old = this.safeName;
                this.safeName = value;
                this.OnPropertyChanged(SafeNamePropertyName, old, value);
                if (this.workflow != null)
                {
                    foreach (IActivityProxyEx activity in this.workflow.GetAllActivities())
                    {
                        ITokenRenamedTarget target = activity as ITokenRenamedTarget;
                        if (target != null)
                            target.OnTokenRenamed(old, value, this, TokenRenamedPart.ActivityName, null);
                        ActivityProxyEx each = activity as ActivityProxyEx;
                        if (each != null && each.SubscribeToAnyActivitySafeNameChanged)
                            each.OnAnyActivitySafeNameChanged(this, new ChangedEventArgs<string>(old, value));
                    }
                    this.workflow.NotifyActivityUpdated(this, SafeNamePropertyName);
                }
            }
        }

        [Sortable(0)]
        public virtual string DisplayName
        {
            get { return this.displayName; }
            set
            {
                if (string.Equals(this.displayName, value, StringComparison.Ordinal))
                    return;
                string old = this.displayName;
                this.displayName = value;
                this.OnPropertyChanged(DisplayNamePropertyName, old, value);
                var e = new ChangedEventArgs<string>(old, value);
                if (this.workflow != null)
                {
                    this.workflow.NotifyDisplayNameChanged(this, e);
                    this.SafeName = this.MakeUniqueSafeName(MakeSafeName(value));
                }
                else
                {
                    this.SafeName = MakeSafeName(value);
                }
            }
        }

        [Browsable(false)]
        public string QualifiedName
        {
            get { return this.parent == null ? this.SafeName : this.parent.QualifiedName + "." + this.SafeName; }
        }

        [Browsable(false)]
        public ActivityDescription Description
        {
            get { return this.description; }
        }

        [Browsable(false)]
        public virtual bool Enabled
        {
            get { return this.enabled; }
            set
            {
                if (this.enabled == value)
                    return;
                this.enabled = value;
                this.OnPropertyChanged(EnabledPropertyName, !value, value);
            }
        }

        [Browsable(false)]
        public bool IsAncestorDisabled
        {
            get
            {
                for (ICompositeActivityProxyEx p = this.parent; p != null; p = p.Parent)
                    if (!p.Enabled)
                        return true;
                return false;
            }
        }

        [Browsable(false)]
        public ICompositeActivityProxyEx Parent
        {
            get { return this.parent; }
            set
            {
                if (this.parent == value)
                    return;
                ICompositeActivityProxyEx previous = this.parent;
                this.parent = value;
                this.OnParentChanged(previous, value);
            }
        }

        [Browsable(false)]
        public ICompositeActivityProxyEx RootActivity
        {
            get
            {
                if (this.workflow != null && this.workflow.RootActivity != null)
                    return this.workflow.RootActivity;
                IActivityProxyEx top = this;
                while (top.Parent != null)
                    top = top.Parent;
                return top as ICompositeActivityProxyEx;
            }
        }

        [Browsable(false)]
        public IWorkflow Workflow
        {
            get { return this.workflow ?? (this.parent == null ? null : this.parent.Workflow); }
        }

        #endregion

        #region Properties by name

        /// <summary>How the activity runs the activities inside it; None for an activity that holds none.</summary>
        [System.ComponentModel.Browsable(false)]
        public virtual ChildrenExecutionStyle ExecutionStyle
        {
            get { return ChildrenExecutionStyle.None; }
        }

        public virtual object GetProperty(string propertyName)
        {
            switch (propertyName)
            {
                case DisplayNamePropertyName: return this.DisplayName;
                case DescriptionPropertyName: return this.description.Description;
                case EnabledPropertyName: return this.Enabled;
            }
            PropertyInfo property = GetPropertyInfo(this.GetType(), propertyName);
            return property != null && property.CanRead && property.GetIndexParameters().Length == 0 ? property.GetValue(this, null) : null;
        }

        /// <summary>
        /// The type's public instance property of the name as the type nearest to it declares it (an override, or a
        /// property that hides the base's one of that name, as Invoke Workflow's Workflow does); null when none has it.
        /// </summary>
        public static PropertyInfo GetPropertyInfo(Type type, string propertyName)
        {
            for (; type != null; type = type.BaseType)
            {
                PropertyInfo property = type.GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (property != null)
                    return property;
            }
            return null;
        }

        public virtual bool SetProperty(string propertyName, object value)
        {
            switch (propertyName)
            {
                case DisplayNamePropertyName:
                    this.DisplayName = (string)value;
                    return true;
                case DescriptionPropertyName:
                    this.description.Description = (string)value;
                    return true;
                case EnabledPropertyName:
                    this.Enabled = (bool)value;
                    return true;
            }
            return false;
        }

        public virtual ReadOnlyCollection<string> GetPropertyNames()
        {
            return new List<string> { DisplayNamePropertyName, DescriptionPropertyName, EnabledPropertyName }.AsReadOnly();
        }

        /// <summary>Whether GetPropertyNames names the property.</summary>
        public bool ContainsProperty(string propertyName)
        {
            return this.GetPropertyNames().Contains(propertyName);
        }

        /// <summary>Raises PropertyChanged with a change given (one that another activity's change makes to this one).</summary>
        protected void RaisePropertyChangedEvent(PropertyChangedEventArgs e)
        {
            this.PropertyChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Raises PropertyChanged and tells the workflow; renames the tokens that the change renames
        /// (for an ITokenRenamedSource); validates the property again (for "BindingChanged: " and a
        /// property, that property) and refreshes the summary.
        /// </summary>
        protected virtual void OnPropertyChanged(string property, object oldValue, object newValue)
        {
            var e = new PropertyChangedEventArgs(property, oldValue, newValue);
            this.PropertyChanged?.Invoke(this, e);
            IWorkflow wf = this.Workflow;
            if (wf != null)
            {
                wf.Modified = true;
                wf.NotifyPropertyChanged(this, e);
                ITokenRenamedSource source = this as ITokenRenamedSource;
                if (source != null)
                {
                    foreach (RenamedToken renamed in source.GetRenamedTokens(property, oldValue, newValue) ?? new RenamedToken[0])
                        foreach (IActivityProxyEx activity in wf.GetAllActivities())
                        {
                            ITokenRenamedTarget target = activity as ITokenRenamedTarget;
                            if (target != null)
                                target.OnTokenRenamed(renamed.OldName, renamed.NewName, this, TokenRenamedPart.Name, renamed);
                        }
                }
            }
            if (property != DisplayNamePropertyName && property != SafeNamePropertyName && property != DescriptionPropertyName)
                this.RefreshPropertyValidationErrors(property.StartsWith("BindingChanged: ") ? property.Substring("BindingChanged: ".Length) : property);
            this.description.RefreshSummary();
        }

        /// <summary>
        /// Tells the editors that a property changed without going through its setter: has the
        /// properties pane show the property's binding and value again, and refreshes the summary,
        /// as asked.
        /// </summary>
        protected void NotifyPropertyRefresh(string property, bool refreshSummary = false, bool refreshBindings = true, bool refreshUI = true)
        {
            IWorkflow wf = this.Workflow;
            if (wf != null && refreshBindings)
                wf.NotifyActivityUpdated(this, "BindingChanged: " + property);
            if (wf != null && refreshUI)
                wf.NotifyActivityUpdated(this, property);
            if (refreshSummary)
                this.description.RefreshSummary();
        }

        /// <summary>Serves the proxy itself (as any type it is) to the options that it reads and writes.</summary>
        public object GetService(Type serviceType)
        {
            return serviceType.IsInstanceOfType(this) ? this : null;
        }

        /// <summary>Refreshes the summary of the workflow's root activity, which may show this one.</summary>
        protected void RefreshRootSummary()
        {
            IActivityProxyEx root = this.RootActivity;
            if (root != null && root != this)
                root.Description.RefreshSummary();
        }

        #endregion

        #region Workflow membership and notifications

        public virtual void Initialize(IWorkflow workflow)
        {
            this.workflow = workflow;
            // An activity that joins the workflow (dropped, pasted) takes a name that no other activity of it has: "Delay", "Delay 2".
            if (workflow != null)
                this.DisplayName = this.DisplayName.Uniquify(workflow.GetAllActivities().Where(other => other != this).Select(other => other.DisplayName), true, true, true, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Whether the activity belongs to a workflow yet (false while a workflow file is still being read).</summary>
        protected bool IsInitialized
        {
            get { return this.workflow != null; }
        }

        public virtual void Uninitialize(IWorkflow workflow)
        {
            if (this.workflow == workflow)
                this.workflow = null;
        }

        /// <summary>The root below which another activity publishes this one as its step (InitializeDynamicActivity); else null.</summary>
        [Browsable(false)]
        public ICompositeActivityProxyEx DynamicRootActivity { get; private set; }

        /// <summary>Makes this a step that another activity publishes: named as given, below the root but none of its children.</summary>
        public void InitializeDynamicActivity(ICompositeActivityProxyEx root, string name)
        {
            this.DynamicRootActivity = root;
            this.DisplayName = name;
            this.Parent = root;
        }

        protected virtual void OnParentChanged(ICompositeActivityProxyEx previousParent, ICompositeActivityProxyEx newParent)
        {
        }

        /// <summary>Whether OnAnyActivityPropertyChanged is called for this activity.</summary>
        protected bool SubscribeToAnyActivityPropertyChanged { get; set; }

        /// <summary>Whether OnAnyActivityDisplayNameChanged is called for this activity.</summary>
        protected bool SubscribeToAnyActivityDisplayNameChanged { get; set; }

        /// <summary>Whether OnAnyActivitySafeNameChanged is called for this activity.</summary>
        protected bool SubscribeToAnyActivitySafeNameChanged { get; set; }

        /// <summary>Called on every subscribed activity of the workflow when one of them changes a property.</summary>
        protected virtual void OnAnyActivityPropertyChanged(IActivityProxyEx activity, PropertyChangedEventArgs e)
        {
        }

        protected virtual void OnAnyActivityDisplayNameChanged(IActivityProxyEx activity, ChangedEventArgs<string> e)
        {
        }

        protected virtual void OnAnyActivitySafeNameChanged(IActivityProxyEx activity, ChangedEventArgs<string> e)
        {
        }

        internal static void RaiseAnyActivityPropertyChanged(IActivityProxyEx target, IActivityProxyEx activity, PropertyChangedEventArgs e)
        {
            ActivityProxyEx proxy = target as ActivityProxyEx;
            if (proxy != null && proxy.SubscribeToAnyActivityPropertyChanged)
                proxy.OnAnyActivityPropertyChanged(activity, e);
        }

        internal static void RaiseAnyActivityDisplayNameChanged(IActivityProxyEx target, IActivityProxyEx activity, ChangedEventArgs<string> e)
        {
            ActivityProxyEx proxy = target as ActivityProxyEx;
            if (proxy != null && proxy.SubscribeToAnyActivityDisplayNameChanged)
                proxy.OnAnyActivityDisplayNameChanged(activity, e);
        }

        /// <summary>The activity and, when asked, every activity under it, parents before children.</summary>
        public static IEnumerable<IActivityProxyEx> GetDescendants(IActivityProxyEx activity, bool includeSelf)
        {
            if (includeSelf)
                yield return activity;
            ICompositeActivityProxyEx composite = activity as ICompositeActivityProxyEx;
            if (composite == null)
                yield break;
            foreach (IActivityProxyEx child in new List<IActivityProxyEx>(composite.Children))
                foreach (IActivityProxyEx each in GetDescendants(child, true))
                    yield return each;
        }

        /// <summary>The name made of the letters, digits and underscores of the display name.</summary>
        public static string MakeSafeName(string name)
        {
            StringBuilder safe = new StringBuilder();
            foreach (char c in name ?? string.Empty)
                safe.Append(char.IsLetterOrDigit(c) ? c : '_');
            if (safe.Length == 0 || char.IsDigit(safe[0]))
                safe.Insert(0, '_');
            return safe.ToString();
        }

        public string GetSafeName(string name)
        {
            return MakeSafeName(name);
        }

        /// <summary>The safe name, numbered when another activity of the workflow has it already.</summary>
        protected string MakeUniqueSafeName(string name)
        {
            IWorkflow wf = this.Workflow;
            if (wf == null)
                return name;
            HashSet<string> used = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (IActivityProxyEx activity in wf.GetAllActivities())
                if (activity != this)
                    used.Add(activity.SafeName);
            string candidate = name;
            for (int i = 1; used.Contains(candidate); i++)
                candidate = name + "_" + i.ToString(CultureInfo.InvariantCulture);
            return candidate;
        }

        #endregion

        #region Bindings

        public virtual ActivityBindingProxy GetBinding(string propertyName)
        {
            ActivityBindingProxy binding;
            return propertyName != null && this.bindings.TryGetValue(propertyName, out binding) ? binding : null;
        }

        public virtual void SetBinding(string propertyName, ActivityBindingProxy binding)
        {
            this.SetBinding(propertyName, binding, false);
        }

        /// <summary>
        /// Sets the binding; unless silent, tells the workflow's notify targets and raises OnPropertyChanged for
        /// "BindingChanged: " and the property, with the property's name paired with its old and its new binding.
        /// </summary>
        public void SetBinding(string propertyName, ActivityBindingProxy binding, bool silent)
        {
            ActivityBindingProxy oldBinding = this.GetBinding(propertyName);
            if (binding == null)
            {
                this.bindings.Remove(propertyName);
            }
            else
            {
                binding.PropertyName = propertyName;
                this.bindings[propertyName] = binding;
            }
            if (silent)
                return;
            IWorkflow wf = this.Workflow;
            if (wf != null)
                wf.NotifyActivityUpdated(this, "BindingChanged: " + propertyName);
            this.OnPropertyChanged("BindingChanged: " + propertyName, new Pair<string, ActivityBindingProxy>(propertyName, oldBinding), new Pair<string, ActivityBindingProxy>(propertyName, binding));
        }

        public bool IsBound(string propertyName)
        {
            return this.GetBinding(propertyName) != null;
        }

        public virtual ActivityBindingProxy[] GetBindings(string property)
        {
            ActivityBindingProxy binding = this.GetBinding(property);
            return binding == null ? new ActivityBindingProxy[0] : new[] { binding };
        }

        /// <summary>The value types the property can be bound to; by default its own type.</summary>
        public virtual Type[] GetBindingTypes(string property)
        {
            PropertyInfo info = this.GetType().GetProperty(property, BindingFlags.Instance | BindingFlags.Public);
            return info == null ? new Type[0] : new[] { info.PropertyType };
        }

        public virtual bool IsAutoScopeBindingAllowed(string propertyName)
        {
            return false;
        }

        /// <summary>Whether other activities may bind to the property (a binding source) as the activity stands.</summary>
        public virtual bool IsBindingAllowed(string propertyName)
        {
            return true;
        }

        /// <summary>The properties whose bindings Validate checks.</summary>
        public virtual string[] GetPropertiesWithBindingsToValidate()
        {
            return new List<string>(this.bindings.Keys).ToArray();
        }

        /// <summary>The type that the binding of the property carries at runtime.</summary>
        protected virtual Type GetBindingPropertyType(IWorkflowProxyPublisher publisher, string property, ActivityBindingProxy binding)
        {
            return binding.GetBoundPropertyType();
        }

        /// <summary>The bound activity publishes the binding, so that it can point it at a step it publishes.</summary>
        protected virtual void OnPublishBinding(IWorkflowProxyPublisher publisher, string property, ActivityBindingProxy binding)
        {
            // An entry binding left unbound (none, or one naming no activity) stands for the starting entry: nothing to bind.
            if (binding == null || string.IsNullOrEmpty(binding.BoundActivity))
                return;
            Type bindingType = this.GetBindingPropertyType(publisher, property, binding);
            IActivityProxyEx source = binding.GetBoundActivity(this);
            if (source != null)
                source.PublishBinding(publisher, binding, bindingType, this.SafeName, property);
            else
                publisher.AddBinding(this.SafeName, property, bindingType, binding.BoundActivity, binding.BoundProperty);
        }

        /// <summary>Binds the property of the activity named proxy to the bound property of this activity.</summary>
        public virtual void PublishBinding(IWorkflowProxyPublisher publisher, ActivityBindingProxy binding, Type bindingType, string proxy, string property)
        {
            publisher.AddBinding(proxy, property, bindingType, this.SafeName, binding.BoundProperty);
        }

        #endregion

        #region Tokens

        public virtual IProxyTokenService GetTokenService()
        {
            IWorkflow wf = this.Workflow;
            return wf == null ? null : ProxyTokenService.For(wf);
        }

        /// <summary>The names a custom token property has had: its current value and those of its bindings.</summary>
        public virtual IEnumerable<string> GetAllCustomTokenStringVersions(string propertyName)
        {
            List<string> names = new List<string>();
            string value = this.GetProperty(propertyName) as string;
            if (!string.IsNullOrEmpty(value))
                names.Add(value);
            return names;
        }

        public virtual IEnumerable<Token> GetManagedTokens(CultureInfo cultureInfo)
        {
            return new Token[0];
        }

        /// <summary>The full names of the tokens that the other activities of the workflow offer.</summary>
        protected List<string> GetExistingTokenNames()
        {
            return ActivityTokenUtil.GetExistingTokenNames(this);
        }

        public virtual void PublishToken(IWorkflowProxyPublisher publisher, Token token)
        {
            publisher.AddToken(token.Name, token.ActivityName, token.TokenType, token.Expression);
        }

        #endregion

        #region Publishing

        /// <summary>Publishes the bindings; derived classes assign their options after calling this.</summary>
        public virtual void Publish(IWorkflowProxyPublisher publisher)
        {
            foreach (KeyValuePair<string, ActivityBindingProxy> binding in new List<KeyValuePair<string, ActivityBindingProxy>>(this.bindings))
            {
                // A binding read from a workflow file names its activity only: found first, so that its property's type is known.
                binding.Value.GetBoundActivity(this);
                this.OnPublishBinding(publisher, binding.Key, binding.Value);
            }
        }

        /// <summary>Brings the activity's state up to date before it is published.</summary>
        public virtual void PrepareForPublish()
        {
        }

        #endregion

        #region Validation

        [Browsable(false)]
        public ValidationErrorCollection ValidationErrors
        {
            get { return this.validationErrors; }
        }

        [Browsable(false)]
        public bool IsValid
        {
            get { return !this.validationErrors.HasErrors; }
        }

        public void SuspendValidation()
        {
            this.validationSuspended++;
        }

        public void ResumeValidation()
        {
            if (this.validationSuspended > 0)
                this.validationSuspended--;
        }

        /// <summary>Validates every property again.</summary>
        public void RefreshOtherValidationErrors()
        {
            if (this.validationSuspended > 0)
                return;
            this.validationErrors.Clear();
            var collection = new ActivityValidationErrorCollection(this, null);
            this.Validate(collection);
            foreach (ValidationError error in collection.Errors)
                this.validationErrors.Add(error);
            IWorkflow wf = this.Workflow;
            if (wf != null)
                wf.NotifyActivityUpdated(this, "ValidationErrorsAdded");
        }

        /// <summary>Validates the one property again, replacing its earlier errors.</summary>
        public virtual void RefreshPropertyValidationErrors(string propertyName)
        {
            if (this.validationSuspended > 0 || propertyName == null)
                return;
            string mapped = this.RemapValidationPropertyName(propertyName);
            for (int i = this.validationErrors.Count - 1; i >= 0; i--)
                if (this.validationErrors[i].PropertyName == mapped)
                    this.validationErrors.RemoveAt(i);
            var collection = new ActivityValidationErrorCollection(this, propertyName);
            this.ValidateProperty(propertyName, collection);
            foreach (ValidationError error in collection.Errors)
                this.validationErrors.Add(error);
            IWorkflow wf = this.Workflow;
            if (wf != null)
                wf.NotifyActivityUpdated(this, collection.Errors.Count > 0 ? "ValidationErrorsAdded" : "ValidationErrorRemoved");
        }

        /// <summary>Validates every property named by GetPropertyNames, then the collection properties.</summary>
        protected virtual void Validate(IValidationErrorCollection collection)
        {
            ActivityValidationErrorCollection errors = collection as ActivityValidationErrorCollection;
            foreach (string property in this.GetPropertyNames())
            {
                if (errors != null)
                    errors.PropertyName = property;
                this.ValidateProperty(property, collection);
            }
            if (errors != null)
                errors.PropertyName = null;
            this.ValidateCollectionProperty(collection);
        }

        protected virtual void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
        }

        protected virtual void ValidateCollectionProperty(IValidationErrorCollection collection)
        {
        }

        /// <summary>The property whose panel shows the errors found for this property.</summary>
        protected virtual string RemapValidationPropertyName(string propertyName)
        {
            return propertyName;
        }

        internal string RemapPropertyName(string propertyName)
        {
            return this.RemapValidationPropertyName(propertyName);
        }

        #endregion

        #region Summary and copying

        /// <summary>The summary text of the activity, built from its summary attributes.</summary>
        public virtual string GetSummary(ActivitySummaryContext context)
        {
            return SummaryGenerationAttribute.GetActivitySummary(this);
        }

        /// <summary>A copy of the activity with the same properties and bindings, not yet in a workflow.</summary>
        public virtual IActivityProxyEx Clone()
        {
            ActivityProxyEx copy = (ActivityProxyEx)Activator.CreateInstance(this.GetType(), true);
            copy.displayName = this.displayName;
            copy.safeName = this.safeName;
            copy.enabled = this.enabled;
            copy.description.Description = this.description.Description;
            foreach (string property in this.GetPropertyNames())
            {
                if (property == DisplayNamePropertyName || property == DescriptionPropertyName || property == EnabledPropertyName)
                    continue;
                copy.SetProperty(property, this.CopyProperty(property, this.GetProperty(property), copy));
            }
            foreach (KeyValuePair<string, ActivityBindingProxy> binding in this.bindings)
                copy.bindings[binding.Key] = binding.Value.Clone();
            return copy;
        }

        /// <summary>The value that a copy gets for the property: a clone when the value can be cloned.</summary>
        protected virtual object CopyProperty(string propertyName, object originalValue, IActivityProxyEx copy)
        {
            ICloneable cloneable = originalValue as ICloneable;
            return cloneable != null ? cloneable.Clone() : originalValue;
        }

        #endregion

        #region Workflow file

        /// <summary>Reads the attributes and properties that WriteXml wrote; the reader is on the activity's element.</summary>
        public virtual void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            string name = reader.GetAttribute(SafeNamePropertyName);
            if (name != null)
                this.safeName = name;
            string display = reader.GetAttribute(DisplayNamePropertyName);
            if (display != null)
                this.displayName = display;
            string enabledText = reader.GetAttribute(EnabledPropertyName);
            if (enabledText != null)
                this.enabled = XmlConvert.ToBoolean(enabledText);
            this.ReadCustomXmlAttributes(reader);
            bool empty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (empty)
                return;
            reader.MoveToContent();
            this.ReadProperties(reader);
            reader.MoveToContent();
            this.ReadChildren(reader, version, provider);
            reader.MoveToContent();
            while (reader.NodeType != XmlNodeType.EndElement && !reader.EOF)
                reader.Skip();
            reader.ReadEndElement();
        }

        public virtual void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(this.GetType().Name);
            writer.WriteAttributeString(SafeNamePropertyName, this.safeName);
            writer.WriteAttributeString(DisplayNamePropertyName, this.displayName);
            writer.WriteAttributeString(EnabledPropertyName, XmlConvert.ToString(this.enabled));
            this.WriteCustomXmlAttributes(writer);
            this.WriteProperties(writer);
            this.WriteChildren(writer, provider);
            writer.WriteEndElement();
        }

        internal virtual void ReadChildren(XmlReader reader, Version version, IServiceProvider provider)
        {
        }

        internal virtual void WriteChildren(XmlWriter writer, IServiceProvider provider)
        {
        }

        protected virtual void ReadCustomXmlAttributes(XmlReader reader)
        {
        }

        protected virtual void WriteCustomXmlAttributes(XmlWriter writer)
        {
        }

        /// <summary>Reads the description and the bindings; derived classes read their own elements after calling this.</summary>
        protected virtual void ReadProperties(XmlReader reader)
        {
            reader.MoveToContent();
            if (reader.NodeType == XmlNodeType.Element && reader.Name == XmlDescription)
            {
                this.description.Description = reader.ReadElementContentAsString();
                reader.MoveToContent();
            }
            if (reader.NodeType == XmlNodeType.Element && reader.Name == XmlBindings)
            {
                bool empty = reader.IsEmptyElement;
                reader.ReadStartElement();
                if (!empty)
                {
                    reader.MoveToContent();
                    while (reader.NodeType == XmlNodeType.Element && reader.Name == XmlBinding)
                    {
                        string property = reader.GetAttribute("Property");
                        ActivityBindingProxy binding = new ActivityBindingProxy();
                        binding.ReadXml(reader, null, null);
                        if (property != null)
                        {
                            binding.PropertyName = property;
                            this.bindings[property] = binding;
                        }
                        reader.MoveToContent();
                    }
                    reader.ReadEndElement();
                }
                reader.MoveToContent();
            }
        }

        protected virtual void WriteProperties(XmlWriter writer)
        {
            if (!string.IsNullOrEmpty(this.description.Description))
                writer.WriteElementString(XmlDescription, this.description.Description);
            if (this.bindings.Count > 0)
            {
                writer.WriteStartElement(XmlBindings);
                foreach (KeyValuePair<string, ActivityBindingProxy> binding in this.bindings)
                    binding.Value.WriteXml(writer, null);
                writer.WriteEndElement();
            }
        }

        #endregion

        public override string ToString()
        {
            return this.DisplayName;
        }
    }
}
