/*
 * Defines an abstract composite activity proxy whose branch is governed by one composite
 * condition, plus an exception type for removed condition entries. The condition lives in a single
 * field and is reached through the Condition property, the name-based GetProperty/SetProperty
 * pair, XML read and write, publishing, validation and binding validation. New condition objects
 * come from the IConditionExFactory members, which delegate to EntryConditionFactory and copy the
 * parent's profile id onto conditions that carry one. The proxy keeps the condition in step with
 * its surroundings: activity safe-name changes and token renames rewrite references inside it, and
 * a ProfileId change on the parent is pushed into it. Switching between having no condition and
 * having one raises the guaranteed-to-run notification.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing.Design;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Connection;
using Obnevio.Workflow.Activities.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Conditions;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.Activities.Condition
{
    /// <summary>
    /// Base class that supports branches that run for an entry if a condition passes.
    /// </summary>
    [CombinedPropertiesSummary("Condition")]
    public abstract class ConditionBranchProxyBase : CompositeActivityProxyEx, IConnectionProfile, IConditionExFactory, IConditionalActivityProxy, ISupportBindingValidation, ITokenRedefinedTarget, ITokenRenamedTarget, ISpecifyCopyContext
    {
        #region Property Names

        /// <summary>
        /// Key used by GetProperty, SetProperty, GetPropertyNames, validation, binding validation
        /// and refresh notifications; ReadProperties also matches the current XML element name
        /// against it, so changing it changes both the property key and which element is read as
        /// the condition.
        /// </summary>
        internal const string ConditionPropertyName = "Condition";

        #endregion Property Names

        #region ConditionPropertyName

        /// <summary>
        /// Null means no condition is set, which OnPropertyChanged treats differently from any
        /// non-null condition, even an empty one. ReadProperties assigns this field directly,
        /// bypassing the setter, so loading raises no change notification.
        /// </summary>
        private CompositeConditionEx condition = null;

        #endregion

        #region Constructors
        
        /// <summary>
        /// Initializes a new instance of the class using default values.
        /// </summary>
        public ConditionBranchProxyBase()
            : base()
        {
            // Turns on the subscriptions behind the OnAnyActivityDisplayNameChanged and
            // OnAnyActivitySafeNameChanged overrides below; the safe-name one is what lets
            // references to a renamed activity inside the condition be rewritten.
            SubscribeToAnyActivityDisplayNameChanged = true;
            SubscribeToAnyActivitySafeNameChanged = true;
        }

        #endregion

        #region Properties

        #region Condition

        /// <summary>
        /// This is the condition that must pass in order for this branch to run.
        /// </summary>
        
        [SRDisplayName("IfElseBranchActivity_Condition_Name")]
        [HelpTopic("Branch Configuration Conditional Parallel Activity")]
        [ConditionSummary]
        [Sortable(20)]
        public virtual CompositeConditionEx Condition
        {
            get { return condition; }
            set
            {
                // Assigning the value the field already holds raises no notification.
                if (condition != value)
                {
                    CompositeConditionEx oldValue = condition;
                    condition = value;
                    // Both old and new values are passed so OnPropertyChanged can tell whether the
                    // branch moved between having and not having a condition.
                    OnPropertyChanged(ConditionPropertyName, oldValue, value);
                }
            }
        }

        #endregion Condition

        #endregion

        #region IConnectionProfile Members

        /// <inheritdoc />
        [Browsable(false)]
        public Obnevio.Connection.ConnectionProfile ConnectionProfile
        {
            // Read from the parent on every call, so this requires a parent that implements
            // IConnectionProfile: a null parent gives a NullReferenceException and any other
            // parent an InvalidCastException. The setter discards its value.
            get { return ((IConnectionProfile)Parent).ConnectionProfile; }
            set { }
        }

        #endregion

        #region IConditionExFactory Members

        /// <inheritdoc/>
        IEnumerable<Type> IConditionExFactory.ConditionTypes
        {
            get { return EntryConditionFactory.CommonConditionTypes(false); }
        }

        /// <summary>
        /// Gets the property name of the activity's profile ID.
        /// </summary>
        protected virtual string ProfileIdPropertyName
        {
            // Compared with the property name in the parent's PropertyChanged events by
            // Parent_PropertyChanged; a subclass whose parent exposes its profile id under another
            // name overrides this to keep the condition's profile in step.
            get
            {
                return "ProfileId";
            }
        }

        #endregion

        #region Overridden Members

        /// <inheritdoc/>
        public override void Initialize(IWorkflow workflow)
        {
            // The base is initialized first, then the condition is initialized against the same
            // workflow.
            base.Initialize(workflow);
            ActivityConditionUtil.InitializeCondition(this, workflow);
        }

        /// <inheritdoc/>
        public override object GetProperty(string propertyName)
        {
            // Only the condition name is handled here; every other name falls through to the base,
            // so name-based and typed access read the same field.
            if (propertyName == ConditionBranchProxyBase.ConditionPropertyName)
            {
                return this.Condition;
            }
            return base.GetProperty(propertyName);
        }

        /// <inheritdoc/>
        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == ConditionBranchProxyBase.ConditionPropertyName)
            {
                // A value of another type throws InvalidCastException; null is accepted and clears
                // the condition. Going through the setter raises the same notifications as a typed
                // assignment.
                this.Condition = (Obnevio.Workflow.ComponentModel.CompositeConditionEx)(value);
                return true;
            }
            return base.SetProperty(propertyName, value);
        }

        /// <inheritdoc/>
        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            // The base list is copied into a new list because the base returns a read-only
            // collection that can't be appended to.
            List<string> names = new List<string>(base.GetPropertyNames());
            names.Add(ConditionBranchProxyBase.ConditionPropertyName);
            return names.AsReadOnly();
        }

        /// <inheritdoc/>
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);

            // A null or empty condition publishes nothing. A non-empty one is published as the
            // result of Clone() rather than the field itself, together with the condition's own
            // ProfileId.
            if (condition != null && condition.Count > 0)
            {
                publisher.SetDependencyProperty(this, WorkflowActivityCondition.ConditionProperty, new WorkflowActivityCondition { Condition = (CompositeConditionEx)condition.Clone(), ProfileId = condition.ProfileId });
            }
        }

        #endregion Overridden Members

        #region Member Functions

        ConditionEx IConditionExFactory.CreateBlankCondition()
        {
            return EntryConditionFactory.CreateBlankCondition(this);
        }

        CompositeConditionEx IConditionExFactory.CreateCompositeCondition()
        {
            return EntryConditionFactory.CreateCompositeCondition(this);
        }

        string ISpecifyCopyContext.CopyContext
        {
            get
            {
                return CommonWorkflowStrings.ConditionContext_Standard;
            }
        }

        ConditionEx IConditionExFactory.CreateCondition(Type conditionType, Obnevio.Workflow.ComponentModel.ConditionEx blankCondition)
        {
            ConditionEx retObj = EntryConditionFactory.CreateCondition(conditionType, blankCondition, this);
            // When both the new condition and the parent carry a profile id, the parent's id is
            // copied so the condition targets the same profile as the parent.
            if (retObj is IConnectionProfileId && Parent is IConnectionProfileId)
            {
                ((IConnectionProfileId)retObj).ProfileId = ((IConnectionProfileId)Parent).ProfileId;
            }
            return retObj;
        }

        CompositeConditionEx IConditionExFactory.CreateRootCondition()
        {
            return EntryConditionFactory.CreateRootCondition(this);
        }

        #endregion Member Functions

        #region ReadXml Members

        /// <inheritdoc/>
        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);

            if (reader.Name == ConditionPropertyName)
            {
                // A fresh root condition from the factory replaces any existing one before
                // reading. It is set on the field, not the property, so no property-changed or
                // guaranteed-to-run notification fires during load.
                this.condition = ((IConditionExFactory)this).CreateRootCondition();
                condition.ReadXml(reader);
            }
        }

        #endregion

        #region IWorkflowXmlSerializable

        /// <inheritdoc/>
        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);

            // Nothing is written when there is no condition, so a round trip leaves the field
            // null.
            if (condition != null)
            {
                condition.WriteXml(writer);
            }
        }

        #endregion

        #region Validation Functions

        /// <inheritdoc/>
        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);

            if (propertyName == ConditionPropertyName)
            {
                // Condition errors are added first, then binding errors for the same property.
                IEnumerable<string> errors = ActivityConditionUtil.ValidateCondition(this.Condition);
                collection.AddErrors(errors);
                IEnumerable<string> bindingErrors = ActivityBindingUtil.ValidateBindings(this, propertyName);
                collection.AddErrors(bindingErrors);
            }
        }

        #endregion

        #region Event Handlers

        /// <inheritdoc/>
        protected override void OnAnyActivityDisplayNameChanged(IActivityProxyEx activity, ChangedEventArgs<string> e)
        {
            // Only forwards to the base; the condition is not touched for display-name changes.
            base.OnAnyActivityDisplayNameChanged(activity, e);
        }

        /// <inheritdoc/>
        protected override void OnAnyActivitySafeNameChanged(IActivityProxyEx activity, ChangedEventArgs<string> e)
        {
            base.OnAnyActivitySafeNameChanged(activity, e);

            // Only when UpdateActivityNames reports a change is the property refreshed and the
            // summary rebuilt; a null condition or one without references to the activity leaves
            // both alone.
            if (Obnevio.Workflow.ComponentModel.ActivityConditionUtil.UpdateActivityNames(this.Condition, this, e.OldValue, activity))
            {
                NotifyPropertyRefresh(ConditionPropertyName, true);
                Description.RefreshSummary();
            }
        }


        /// <inheritdoc/>
        protected override void OnPropertyChanged(string property, object oldValue, object newValue)
        {
            // need to raise the property changed notification before OnIsGuaranteedToRunChanged
            // because OnIsGuaranteedToRunChanged could cause the containing activity
            // to reevaluate its own isguaranteedtorun property, which would trigger an extra
            // isguaranteedtorunchanged event.
            base.OnPropertyChanged(property, oldValue, newValue);
            if (property == ConditionPropertyName)
            {
                // Only a switch between null and non-null is reported. Example: null to a
                // condition, or a condition to null, calls OnIsGuaranteedToRunChanged; replacing
                // condition A with condition B does not.
                if ((oldValue == null && newValue != null) || (oldValue != null && newValue == null))
                {
                    this.OnIsGuaranteedToRunChanged();
                }
            }
        }

        /// <inheritdoc/>
        protected override void OnParentChanged(ICompositeActivityProxyEx previousParent, ICompositeActivityProxyEx newParent)
        {
            base.OnParentChanged(previousParent, newParent);
            // The old parent's handler is removed before the new one is added, so after
            // reparenting only the current parent's ProfileId changes reach the condition, and a
            // branch reattached to the same parent is not subscribed twice.
            if (previousParent != null)
            {
                previousParent.PropertyChanged -= new EventHandler<Obnevio.Workflow.ComponentModel.PropertyChangedEventArgs>(Parent_PropertyChanged);
            }
            if (newParent != null)
            {
                newParent.PropertyChanged += new EventHandler<Obnevio.Workflow.ComponentModel.PropertyChangedEventArgs>(Parent_PropertyChanged);
            }
        }

        void Parent_PropertyChanged(object sender, Obnevio.Workflow.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == ProfileIdPropertyName)
            {
                // The unboxing cast requires NewValue to be a boxed Guid; any other type throws
                // InvalidCastException and null throws NullReferenceException.
                ActivityConditionUtil.SetConditionProfile(this.Condition, (Guid)e.NewValue);
            }
        }

        #endregion Event Handlers

        #region ISupportBindingValidation Members

        string[] ISupportBindingValidation.GetPropertiesWithBindingsToValidate()
        {
            // The condition is the only property whose bindings are checked.
            return new string[] { ConditionPropertyName };
        }

        ActivityBindingProxy[] ISupportBindingValidation.GetBindings(string property)
        {
            // Null, not an empty array, is returned for other properties or when there is no
            // condition.
            if (property == ConditionPropertyName && Condition != null)
            {
                List<ActivityBindingProxy> bindings = new List<ActivityBindingProxy>();
                // The condition tree is flattened so nested entry conditions contribute their
                // bindings; nodes that aren't entry conditions are skipped.
                foreach (IConditionNode cond in ActivityConditionUtil.GetConditionsAsFlattenedList(Condition))
                {
                    if (cond is IEntryCondition)
                    {
                        bindings.Add(((IEntryCondition)cond).EntryInformation);
                    }
                }
                return bindings.ToArray();
            }
            return null;
        }

        Type[] ISupportBindingValidation.GetBindingTypes(string property)
        {
            if (property == ConditionPropertyName)
            {
                // Each binding of the condition is expected to be of this one type.
                return new Type[] { typeof(EntryInformation82) };
            }
            return null;
        }

        #endregion

        #region ITokenRenamedTarget Members

        void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            // The refresh and summary rebuild happen only when UpdateTokenNames reports that the
            // condition changed.
            if (ActivityConditionUtil.UpdateTokenNames(this, this.Condition, oldName, newName, part, data))
            {
                NotifyPropertyRefresh(ConditionPropertyName, true);
                Description.RefreshSummary();
            }
        }

        void ITokenRedefinedTarget.OnTokenRedefined(RenamedToken token, IActivityProxyEx source)
        {
            // A redefinition is handled as a rename of the token's name part, passing the token
            // itself as the data argument.
            if (ActivityConditionUtil.UpdateTokenNames(this, this.Condition, token.OldName, token.NewName, TokenRenamedPart.Name, token))
            {
                NotifyPropertyRefresh(ConditionPropertyName, true);
                Description.RefreshSummary();
            }
        }

        #endregion ITokenRenamedTarget Members
    }

    /// <summary>
    /// The Exception that is thrown when a <see cref="ConditionEntry"/> object is removed.
    /// </summary>
    [System.Serializable()]
    public class ConditionEntryDeletedException : ConditionException
    {
        /// <summary>
        /// Initializes a new instance of the class using default values.
        /// </summary>
        public ConditionEntryDeletedException() { }

        /// <summary>
        /// Initializes a new instance of the class using a message
        /// </summary>
        /// <param name="message">Message to explain why this exception is being raised.</param>
        public ConditionEntryDeletedException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the class using a message and innerException
        /// </summary>
        /// <param name="message">Message to explain why this exception is being raised.</param>
        /// <param name="innerException">Inner exception which was raised to cause this exception.</param>
        public ConditionEntryDeletedException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Serialization that provides more debugging information.
        /// </summary>
        /// <param name="info">Info serialization object.</param>
        /// <param name="context">Context serialization object.</param>
        public ConditionEntryDeletedException(
        System.Runtime.Serialization.SerializationInfo info,
        System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
