/*
 * Proxy for the conditional sequence activity: a profile-bound composite activity that runs its
 * children one at a time when its composite condition passes. The condition is kept in one field
 * and reached through the Condition property, name-based property access, XML read and write,
 * publishing, validation and binding validation. New conditions come from the IConditionExFactory
 * members, which delegate to EntryConditionFactory. This activity owns a ProfileId: when it
 * changes, or when the profile id is published, the id is pushed into the condition. Validation
 * reports a missing or empty condition as an error, and IsGuaranteedToRun is true only while the
 * condition is null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Xml;
using Obnevio.RepositoryAccess;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Conditions;
using Obnevio.Workflow.Designer;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.UI;

using Obnevio.ComponentModel;

namespace Obnevio.Workflow.Activities.Condition
{
    /// <summary>
    /// Proxy class for the activity which contains the activities to run if contained condition passes.
    /// </summary>
    [ProxyFor(typeof(ConditionalSequenceActivity))]
    [SRDisplayName("ConditionalSequence_Name")]
    [SRDescription("ConditionalSequence_Desc")]
    [CommonWorkflowCategory("CategoryFlowControl")]
    [SRBitmap("ConditionalSequence")]
    [HelpTopic("Conditional Sequence")]
    [DefaultProperty("Condition")]
    [ActivityUI(typeof(ConditionalSequenceActivityUI))]
    [Designer(typeof(NonEmptyCompositeConditionValidator), typeof(Obnevio.Workflow.LFValidatorBase))]
    [CombinedPropertiesSummary("ProfileId", "Condition")]
    public class ConditionalSequenceActivityProxy : Obnevio.Workflow.Activities.Proxies.ProfileCompositeActivityProxy, ISupportBindingValidation, IConditionalActivityProxy, IConditionExFactory, ITokenRedefinedTarget, ITokenRenamedTarget, IHasInstructions, ISpecifyCopyContext
    {
        #region Property Names

        /// <summary>
        /// Key shared by name-based property access, validation, binding validation and refresh
        /// notifications, and matched against the current element name in ReadProperties.
        /// </summary>
        internal const string ConditionPropertyName = "Condition";

        #endregion Property Names

        #region ConditionPropertyName

        /// <summary>
        /// Null means no condition; IsGuaranteedToRun and OnPropertyChanged both key off null
        /// rather than emptiness. ReadProperties sets this field directly, so loading raises no
        /// notification.
        /// </summary>
        private CompositeConditionEx condition = null;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the class using default values.
        /// </summary>
        public ConditionalSequenceActivityProxy()
        {
            // Only safe-name changes are subscribed; they drive the rewrite of activity references
            // inside the condition.
            SubscribeToAnyActivitySafeNameChanged = true;
        }
        #endregion

        #region Properties

        #region Condition

        /// <summary>
        /// This is a composite condition property. To define a condition, first drag a LFCondition object from the Conditions tab on the Workflow Designer's toolbox to anywhere inside this box. Then, click on the LFCondition object to set the condition parameters in the Property Grid.
        /// </summary>
        [SRDisplayName("IfElseBranchActivity_Condition_Name")]
        [HelpTopic("Using Condition Editors")]
        [ConditionSummary]
        [Sortable(20)]
        public virtual CompositeConditionEx Condition
        {
            get { return condition; }
            set
            {
                // Assigning the value already held raises no notification.
                if (condition != value)
                {
                    CompositeConditionEx oldValue = condition;
                    condition = value;
                    OnPropertyChanged(ConditionPropertyName, oldValue, value);
                }
            }
        }

        #endregion Condition

        #endregion 

        #region Overridden Members

        /// <summary>
        /// Gets if the activity is guaranteed to run.
        /// </summary>
        [Browsable(false)]
        public override bool IsGuaranteedToRun
        {
            get
            {
                // True only for a null condition; an empty but non-null condition reports false,
                // though validation flags it. OnPropertyChanged notifies on exactly the null
                // transitions that flip this value.
                return Condition == null;
            }
        }

        /// <inheritdoc/>
        [Browsable(false)]
        public override ChildrenExecutionStyle ExecutionStyle
        {
            // Children are executed one after another rather than in parallel.
            get { return ChildrenExecutionStyle.OneAtATime; }
        }

        #endregion Overridden Members

        #region IConditionExFactory Members

        IEnumerable<Type> IConditionExFactory.ConditionTypes
        {
            get { return EntryConditionFactory.CommonConditionTypes(false); }
        }

        #endregion

        #region IHasInstructions Members

        string IHasInstructions.Instructions
        {
            get
            {
                return Resources.ConditionalSequence_EditorInstructions;
            }
        }

        #endregion IHasInstructions Members

        #region Member Functions

        /// <inheritdoc/>
        public override void Initialize(IWorkflow workflow)
        {
            base.Initialize(workflow);
            // The base is initialized before the condition is initialized against the workflow.
            ActivityConditionUtil.InitializeCondition(this, workflow);
        }

        /// <inheritdoc/>
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);

            // Null and empty conditions publish nothing; a non-empty one is published as the
            // result of Clone(), paired with the condition's own ProfileId.
            if (condition != null && condition.Count > 0)
            {
                publisher.SetDependencyProperty(this, WorkflowActivityCondition.ConditionProperty, new WorkflowActivityCondition { Condition = (CompositeConditionEx)condition.Clone(), ProfileId = condition.ProfileId });
            }
        }

        /// <summary>
        /// Instead of the base behaviour, the activity's ProfileId is pushed into the condition at
        /// publish time; the base implementation is not called.
        /// </summary>
        protected override void PublishProfileId(IWorkflowProxyPublisher publisher)
        {
            ActivityConditionUtil.SetConditionProfile(this.Condition, this.ProfileId);
        }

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

        ConditionEx IConditionExFactory.CreateCondition(Type conditionType, ConditionEx blankCondition)
        {
            ConditionEx retObj = EntryConditionFactory.CreateCondition(conditionType, blankCondition, this);
            // The profile id copied onto a new condition is taken from the parent when both carry
            // one, not from this activity's ProfileId.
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

        #endregion 

        #region IActivityProxyEx Members

        /// <inheritdoc/>
        public override object GetProperty(string propertyName)
        {
            // Only the condition name is handled here; other names go to the base.
            if (propertyName == ConditionalSequenceActivityProxy.ConditionPropertyName)
            {
                return this.Condition;
            }
            return base.GetProperty(propertyName);
        }

        /// <inheritdoc/>
        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == ConditionalSequenceActivityProxy.ConditionPropertyName)
            {
                // A value of another type throws InvalidCastException; null clears the condition
                // and, through the setter, raises the usual notifications.
                this.Condition = (Obnevio.Workflow.ComponentModel.CompositeConditionEx)(value);
                return true;
            }
            return base.SetProperty(propertyName, value);
        }

        /// <inheritdoc/>
        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            // The base's read-only list is copied so the condition name can be appended.
            List<string> names = new List<string>(base.GetPropertyNames());
            names.Add(ConditionalSequenceActivityProxy.ConditionPropertyName);
            return names.AsReadOnly();
        }

        #endregion IActivityProxyEx Members

        #region ISupportBindingValidation Members

        string[] ISupportBindingValidation.GetPropertiesWithBindingsToValidate()
        {
            // Only the condition's bindings are validated.
            return new string[] { ConditionPropertyName };
        }

        ActivityBindingProxy[] ISupportBindingValidation.GetBindings(string property)
        {
            // Returns null, not an empty array, for other properties or a missing condition.
            if (property == ConditionPropertyName && Condition != null)
            {
                List<ActivityBindingProxy> bindings = new List<ActivityBindingProxy>();
                // Nested entry conditions are found by flattening the tree; other node kinds
                // contribute no binding.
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
                // Condition bindings are expected to be of this single type.
                return new Type[] { typeof(EntryInformation82) };
            }
            return null;
        }

        #endregion

        #region ITokenRenamedTarget Members

        void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            // Refresh and summary rebuild happen only when UpdateTokenNames reports a change.
            if (ActivityConditionUtil.UpdateTokenNames(this, this.Condition, oldName, newName, part, data))
            {
                NotifyPropertyRefresh(ConditionPropertyName, true);
                Description.RefreshSummary();
            }
        }

        void ITokenRedefinedTarget.OnTokenRedefined(RenamedToken token, IActivityProxyEx source)
        {
            // A redefinition is treated as a rename of the token's name part, with the token
            // passed as data.
            if (ActivityConditionUtil.UpdateTokenNames(this, this.Condition, token.OldName, token.NewName, TokenRenamedPart.Name, token))
            {
                NotifyPropertyRefresh(ConditionPropertyName, true);
                Description.RefreshSummary();
            }
        }

        #endregion ITokenRenamedTarget Members

        #region ReadXml Members

        /// <inheritdoc/>
        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);

            if (reader.Name == ConditionPropertyName)
            {
                // A fresh root condition replaces any existing one before reading, set on the
                // field so no notification fires during load.
                this.condition = ((IConditionExFactory)this).CreateRootCondition();
                condition.ReadXml(reader);
            }
        }

        #endregion

        #region IWorkflowXmlSerializable Members

        /// <inheritdoc/>
        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);

            // With no condition nothing is written, and reading back leaves the field null.
            if (condition != null)
            {
                condition.WriteXml(writer);
            }
        }

        #endregion

        #region Validation Functions

        /// <inheritdoc/>
        protected override void ValidateProperty(string propertyName, Obnevio.Workflow.ComponentModel.IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);

            if (propertyName == ConditionPropertyName)
            {
                IEnumerable<string> errors = ActivityConditionUtil.ValidateCondition(this.Condition);
                collection.AddErrors(errors);
                // A missing condition and an empty one both add the same error. Example: a
                // condition with Count 0 passes the first check, reaches Count == 0 and adds the
                // error.
                if (this.Condition == null || (this.Condition != null && this.Condition.Count == 0))
                {
                    collection.AddError(ActivityWarnings.Validation_ConditionalSequenceEmptyError);
                }

                // Binding errors are added after the condition and emptiness errors.
                IEnumerable<string> bindingErrors = ActivityBindingUtil.ValidateBindings(this, propertyName);
                collection.AddErrors(bindingErrors);
            }
        }

        #endregion Validation Functions

        #region Event Handlers

        /// <inheritdoc/>
        protected override void OnAnyActivitySafeNameChanged(IActivityProxyEx activity, ChangedEventArgs<string> e)
        {
            base.OnAnyActivitySafeNameChanged(activity, e);

            // Only when UpdateActivityNames reports a change is the property refreshed and the
            // summary rebuilt.
            if (Obnevio.Workflow.ComponentModel.ActivityConditionUtil.UpdateActivityNames(this.Condition, this, e.OldValue, activity))
            {
                NotifyPropertyRefresh(ConditionPropertyName, true);
                Description.RefreshSummary();
            }
        }

        /// <inheritdoc/>
        protected override void OnPropertyChanged(string property, object oldValue, object newValue)
        {
            base.OnPropertyChanged(property, oldValue, newValue);
            if (property == ConditionPropertyName)
            {
                // Only null-to-non-null or non-null-to-null changes flip IsGuaranteedToRun, so
                // only those raise the notification; swapping one condition for another does not.
                if ((oldValue == null && newValue != null) || (oldValue != null && newValue == null))
                {
                    this.OnIsGuaranteedToRunChanged();
                }
            }
            else if (property == "ProfileId")
            {
                // Keeps the condition's profile in step with this activity's own ProfileId; the
                // unboxing cast requires a boxed Guid, and null or another type throws.
                ActivityConditionUtil.SetConditionProfile(this.Condition, (Guid)newValue);
            }
        }

        #endregion Event Handlers
    }
}
