/*
 * Defines the designer-side proxy for the wait-for-entry-change activity, the options it carries
 * and the state its runtime stores. The proxy keeps a composite condition and an options object,
 * and exposes both by name through GetProperty and SetProperty. It writes them to XML as condition
 * then options, reads them back in that order, and publishes a clone of the condition with the
 * profile id plus the options. Every change to the condition, the entry binding or the profile id
 * passes through OnPropertyChanged, which keeps entry conditions tied to the current binding and
 * profile. Token and activity renames are pushed into the condition, and the UI and summary are
 * refreshed only when something changed.
 */
using Obnevio.ComponentModel;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Conditions;
using Obnevio.Workflow.Conditions;
using Obnevio.Workflow.Conditions.Proxies;
using Obnevio.Workflow.Runtime;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Design;
using System.Workflow.ComponentModel.Serialization;

namespace Obnevio.Workflow.Activities.Condition
{
    #region Proxy

    /// <summary>
    /// Proxy for <see cref="WaitForEntryChangedActivity"/>.
    /// </summary>
    [ProxyFor(typeof(WaitForEntryChangedActivity))]
    [SRDisplayName("WaitEntryChange_Name")]
    [SRDescription("WaitEntryChange_Desc")]
    [CommonWorkflowCategory("CategoryFlowControl")]
    [SRBitmap("entryWaitForChange")]
    [HelpTopic("Wait for Entry Change")]
    [DefaultProperty("Condition")]
    [Designer(typeof(ConditionValidator), typeof(LFValidatorBase))]
    [SRManagedToken("WaitConditionToken_InitiallySatisfied", typeof(Boolean), true, MetaTypes = TokenMetaTypes.EvaluationStatus)]
    [SRManagedToken("WaitConditionToken_Duration", typeof(TimeSpan), true, MetaTypes = TokenMetaTypes.ElapsedTime)]
    [SRManagedToken("TokenEventId", typeof(long), true, MetaTypes = TokenMetaTypes.EntryContext | TokenMetaTypes.EntryId)]
    [SRManagedToken("TokenUserName", typeof(string), true, MetaTypes = TokenMetaTypes.UserName | TokenMetaTypes.SetInStartWorkflow)]
    [SRManagedToken("TokenUserSid", typeof(string), true, MetaTypes = TokenMetaTypes.UserSid | TokenMetaTypes.SetInStartWorkflow)]
    [CombinedPropertiesSummary("ProfileId", "Condition")]
    public class WaitForEntryChangedActivityProxy : SingleEntryActivityProxy, IConditionalActivityProxy,
        IHasInstructions, ITokenRedefinedTarget, ITokenRenamedTarget,
        IExtendedConditionExFactory
    {
        #region Public Fields
        /// <summary>
        /// Key under which the condition is looked up, set, published, validated and reported as
        /// changed; OnPropertyChanged compares against it to decide when to retarget entry
        /// conditions.
        /// </summary>
        public const string ConditionPropertyName = "Condition";
        public const string OptionsPropertyName = "Options";
        #endregion

        #region Private Fields
        /// <summary>
        /// Null until a condition is assigned or read from XML; validation reports an error while
        /// it stays null.
        /// </summary>
        private CompositeConditionEx condition = null;
        /// <summary>
        /// Starts as default options with initial evaluation on, so ReadProperties can fill it in
        /// place and XML without an Options element leaves the defaults.
        /// </summary>
        private WaitForEntryChangedOptions options = new WaitForEntryChangedOptions();
        #endregion

        #region Public Constructors
        public WaitForEntryChangedActivityProxy()
        {
            // Subscribe to changes in activity safe names of other activities.
            // Needed for handling renames in activity conditions.
            this.SubscribeToAnyActivitySafeNameChanged = true;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets/Sets the list of conditions.
        /// </summary>
        [SRDisplayName("WaitEntryChange_Condition_Name")]
        [Sortable(81)]
        [HelpTopic("Wait Condition")]
        [ConditionSummary]
        public CompositeConditionEx Condition
        {
            get
            {
                return condition;
            }
            set
            {
                // Reference comparison: assigning the same instance raises no change, so
                // OnPropertyChanged and its retargeting run only for a different object. The field
                // is set before the notification so the handler already sees the new condition.
                if (condition != value)
                {
                    CompositeConditionEx old = condition;
                    condition = value;
                    OnPropertyChanged(ConditionPropertyName, old, value);
                }
            }
        }

        /// <summary>
        /// Gets/Sets the entry.
        /// </summary>
        [SRDisplayName("WaitForEntryChange_Entry_Name")]
        [Sortable(80)]
        [BindingTarget(true)]
        [EditControl(typeof(Obnevio.Workflow.UI.EntryInformationEditControl), UseDefaultEditControl = false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [EntryInformationSummary(true)]
        public override EntryInformation82 EntryInformation
        {
            get
            {
                return base.EntryInformation;
            }
            set
            {
                base.EntryInformation = value;
            }
        }

        /// <see cref="WaitForEntryChangedOptions"/>
        [Browsable(false)]
        public WaitForEntryChangedOptions Options
        {
            get
            {
                return options;
            }
            set
            {
                // Same pattern as Condition: no notification for the same instance, and null is
                // accepted, in which case WriteProperties writes no Options element.
                if (options != value)
                {
                    WaitForEntryChangedOptions old = options;
                    options = value;
                    OnPropertyChanged(OptionsPropertyName, old, value);
                }
            }
        }
        #endregion

        #region IHasInstructions Members
        string IHasInstructions.Instructions
        {
            get
            {
                return Resources.WaitForEntryChanged_EditorInstructions;
            }
        }
        #endregion

        #region IExtendedConditionExFactory Implementation
        IEnumerable<Type> IConditionExFactory.ConditionTypes
        {
            get { return EntryConditionFactory.CommonConditionTypes(true); }
        }

        /// <summary>
        /// Each factory member delegates to the shared entry condition factory and passes this
        /// proxy, so created conditions are built for this activity.
        /// </summary>
        ConditionEx IConditionExFactory.CreateBlankCondition()
        {
            return EntryConditionFactory.CreateBlankCondition(this);
        }

        CompositeConditionEx IConditionExFactory.CreateCompositeCondition()
        {
            return EntryConditionFactory.CreateCompositeCondition(this);
        }

        /// <summary>
        /// The current EntryInformation binding is handed in so a new condition starts out
        /// targeting the same entry as the activity.
        /// </summary>
        ConditionEx IConditionExFactory.CreateCondition(Type conditionType, ConditionEx blankCondition)
        {
            // We always want the target to be populated for these types of activities.
            return EntryConditionFactory.CreateCondition(conditionType, blankCondition, this, true, GetBinding("EntryInformation"));
        }

        CompositeConditionEx IConditionExFactory.CreateRootCondition()
        {
            return EntryConditionFactory.CreateRootCondition(this);
        }

        bool IExtendedConditionExFactory.SupportsChangeOperator(Type conditionType)
        {
            // Only EntryConditionProxy and types derived from it allow the change operator; every
            // other condition type gets false.
            return typeof(EntryConditionProxy).IsAssignableFrom(conditionType);
        }

        bool IExtendedConditionExFactory.ShowConditionTarget(Type conditionType)
        {
            // Hidden for every condition type; the target comes from the EntryInformation binding
            // in CreateCondition and OnPropertyChanged instead.
            return false;
        }
        #endregion

        #region IActivityProxy Implementation
        public override object GetProperty(string propertyName)
        {
            // Unknown names fall through to the base proxy, so inherited properties stay reachable
            // by name.
            if (propertyName == ConditionPropertyName)
            {
                return this.Condition;
            }
            else if (propertyName == OptionsPropertyName)
            {
                return this.Options;
            }
            return base.GetProperty(propertyName);
        }

        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == ConditionPropertyName)
            {
                // The cast throws when the value has another type; null passes the cast and clears
                // the condition through the setter, which raises the change notification.
                this.Condition = (CompositeConditionEx)value;
                return true;
            }
            if (propertyName == OptionsPropertyName)
            {
                this.Options = (WaitForEntryChangedOptions)value;
                return true;
            }
            return base.SetProperty(propertyName, value);
        }

        public override System.Collections.ObjectModel.ReadOnlyCollection<string> GetPropertyNames()
        {
            // The two names are appended after the base list so callers enumerating properties see
            // the condition and options as well.
            List<string> names = new List<string>(base.GetPropertyNames());
            names.Add(ConditionPropertyName);
            names.Add(OptionsPropertyName);
            return names.AsReadOnly();
        }

        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            IActivityProxyEx proxy = this;
            // A clone of the condition is published rather than the proxy's own instance, wrapped
            // together with ProfileId; with no condition set, the wrapper's Condition is null. The
            // options object is published as is.
            publisher.AssignToProperty(proxy, ConditionPropertyName, new WorkflowActivityCondition { Condition = (CompositeConditionEx)this.Condition?.Clone(), ProfileId = this.ProfileId });
            publisher.AssignToProperty(proxy, OptionsPropertyName, this.Options);
        }
        #endregion

        #region IConditionalActivity Implementation
        public override void Initialize(IWorkflow workflow)
        {
            base.Initialize(workflow);
            ActivityConditionUtil.InitializeCondition(this, workflow);
        }

        void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            // The helper returns true only when it changed a token name inside the condition; only
            // then are the property and the summary refreshed.
            if (ActivityConditionUtil.UpdateTokenNames(this, this.Condition, oldName, newName, part, data))
            {
                NotifyPropertyRefresh(ConditionPropertyName, refreshUI: true);
                this.Description.RefreshSummary();
            }
        }

        void ITokenRedefinedTarget.OnTokenRedefined(RenamedToken token, IActivityProxyEx source)
        {
            // A redefined token is handled as a rename of its name part, with the token itself
            // passed as the extra data.
            if (ActivityConditionUtil.UpdateTokenNames(this, this.Condition, token.OldName, token.NewName, TokenRenamedPart.Name, token))
            {
                NotifyPropertyRefresh(ConditionPropertyName, refreshUI: true);
                this.Description.RefreshSummary();
            }
        }
        #endregion

        #region ActivityProxyBase Overrides
        protected override void ReadProperties(System.Xml.XmlReader reader)
        {
            base.ReadProperties(reader);
            // Reads in the order WriteProperties writes: a Condition element only if the reader is
            // on one, then the options, which ignore the reader unless it is on an Options
            // element.
            if (reader.Name == ConditionPropertyName)
            {
                condition = new CompositeConditionEx();
                condition.ReadXml(reader);
            }
            // Options
            options.ReadXml(reader, null, null);
        }

        protected override void WriteProperties(System.Xml.XmlWriter writer)
        {
            base.WriteProperties(writer);
            // Fields are copied to locals so each null check and the following write use the same
            // instance even if a setter runs meanwhile.
            CompositeConditionEx localCondition = condition;
            WaitForEntryChangedOptions localOptions = options;
            if (localCondition != null)
            {
                localCondition.WriteXml(writer);
            }
            // Options
            if (localOptions != null)
            {
                localOptions.WriteXml(writer, null);
            }
        }

        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);
            if (propertyName == ConditionPropertyName)
            {
                // The error names the condition by its display name in lower case.
                if (this.Condition == null)
                {
                    collection.AddError(ActivityWarnings.Validation_MustBeSpecified, Resources.WaitEntryChange_Condition_Name.ToLowerInvariant());
                }

                // Validate the condition
                var warnings = ActivityConditionUtil.ValidateCondition(this.Condition);
                collection.AddErrors(warnings);
            }
        }

        protected override void OnPropertyChanged(string property, object oldValue, object newValue)
        {
            // Binding changes arrive as a property named "BindingChanged: EntryInformation" whose
            // old and new values are pairs with the binding as second item; conditions pointing at
            // the old binding are moved to the new one.
            if (property == String.Format("BindingChanged: {0}", "EntryInformation"))
            {
                ActivityBindingProxy oldBinding = ((Collections.Pair<string, ActivityBindingProxy>)oldValue).Second;
                ActivityBindingProxy newBinding = ((Collections.Pair<string, ActivityBindingProxy>)newValue).Second;
                ActivityConditionUtil.UpdateTarget(this.Condition, oldBinding, newBinding);
            }
            else if (property == ConditionPropertyName)
            {
                // update all "Entry Information" conditions to be associated to the top-level binding
                ActivityBindingProxy localBinding = GetBinding("EntryInformation");
                // This runs before the base notification, so anything reacting to the change sees
                // conditions already retargeted.
                ActivityConditionUtil.UpdateAllEntryConditionTargets(this.Condition, localBinding);
            }
            base.OnPropertyChanged(property, oldValue, newValue);
            // Handled after the base call; the new value must be a boxed Guid, or the unboxing
            // cast throws.
            if (property == "ProfileId")
            {
                ActivityConditionUtil.SetConditionProfile(this.Condition, (Guid)newValue);
            }
        }
        #endregion

        #region SingleEntryActivityProxy Overrides

        protected override void OnAnyActivitySafeNameChanged(IActivityProxyEx activity, ChangedEventArgs<string> e)
        {
            base.OnAnyActivitySafeNameChanged(activity, e); 

            // The helper swaps the renamed activity's old name inside the condition and returns
            // true when it did. This event only arrives because the constructor subscribes to it.
            if (ActivityConditionUtil.UpdateActivityNames(this.Condition, this, e.OldValue, activity))
            {
                NotifyPropertyRefresh(ConditionPropertyName, refreshUI: true);
                this.Description.RefreshSummary();
            }
        }
        #endregion
    }
    #endregion

    /// <summary>
    /// Options for <see cref="WaitForEntryChangedActivity"/>.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    public class WaitForEntryChangedOptions : Serialization.ILfSerializable, ICloneable
    {
        #region Private Fields
        /// <summary>
        /// Defaults to true, so a fresh options object or a missing attribute evaluates the
        /// condition at start.
        /// </summary>
        private bool performInitalEvaluation = true;
        #endregion

        #region Constants
        public const string XmlElementName = "Options";
        public const string XmlAttributePerformInitialEvaluation = "PerformInitialEvaluation";
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets a flag for whether or not the condition should be evaluated initially, which may 
        /// result in immediately taking the true exit (<seealso cref="WaitForEntryChangedActivity.OutTrueActivityName"/>).
        /// If false, the condition will only be evaluated when the entry changes.
        /// Default: true.
        /// </summary>
        public bool PerformInitialEvaluation
        {
            get { return this.performInitalEvaluation; }
            set { this.performInitalEvaluation = value; }
        }
        #endregion

        #region Public Methods
        #region ICloneable Members
        object ICloneable.Clone()
        {
            // A shallow copy is enough because the only state is a bool.
            return this.MemberwiseClone();
        }
        #endregion
        #endregion

        #region ILfSerializable Member

        public void ReadXml(System.Xml.XmlReader reader, Version version, IServiceProvider provider)
        {
            // Does nothing unless the reader is on an Options element; a missing attribute reads
            // as true, and ReadEmptyElement then moves the reader past the element.
            if (reader.Name == XmlElementName)
            {
                this.performInitalEvaluation = Serialization.XmlUtility.GetAttributeAsBoolean(reader, XmlAttributePerformInitialEvaluation, true); ;
                Serialization.XmlUtility.ReadEmptyElement(reader);
            }
        }

        public void WriteXml(System.Xml.XmlWriter writer, IServiceProvider provider)
        {
            // Writes one empty Options element with the flag as an attribute, the form ReadXml
            // expects.
            writer.WriteStartElement(XmlElementName);
            Serialization.XmlUtility.WriteAttributeString(writer, XmlAttributePerformInitialEvaluation, this.performInitalEvaluation);
            writer.WriteEndElement();
        }
        #endregion
    }

    #region Runtime

    /// <summary>
    /// Activity state data to be serialized.
    /// </summary>
    [Serializable]
    public class WaitForEntryChangedRuntimeData
    {
        #region Private Fields
        /// <summary>
        /// Each instance gets a new random queue name and records its creation time in UTC;
        /// ConditionId starts at 0.
        /// </summary>
        private Guid queueName = Guid.NewGuid();
        private DateTime startTimeUTC = DateTime.UtcNow;
        private long conditionId = 0;
        #endregion

        #region Public Fields
        #region Public Properties
        public Guid QueueName
        {
            get { return queueName; }
            set { queueName = value; }
        }

        public DateTime StartTimeUTC
        {
            get { return startTimeUTC; }
            set { startTimeUTC = value; }
        }

        public long ConditionId
        {
            get { return conditionId; }
            set { conditionId = value; }
        }
        #endregion
        #endregion // Public Fields
    }
    #endregion
}
