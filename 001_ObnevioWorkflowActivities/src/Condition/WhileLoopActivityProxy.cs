/*
 * Design-time model of a repeating activity. It holds a composite entry condition and a
 * WhileLoopOptions object, and exposes both through the string-keyed GetProperty, SetProperty and
 * GetPropertyNames members. It writes and reads them as XML after the base properties, and
 * publishes them to the runtime activity with the condition wrapped together with the loop's
 * ProfileId. Its child steps live in a sequence container, and conditions are built through the
 * IConditionExFactory members. Token renames, token redefinitions and activity renames elsewhere
 * are pushed into the condition tree and the MaxIterations text, each change followed by a
 * property refresh and a summary rebuild.
 */
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities.Condition.UI;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.Common;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Conditions;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.UI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms.Design;
using System.Xml;
using Resources = Obnevio.Workflow.Resources;

namespace Obnevio.Workflow.Activities.Condition
{
    [CombinedPropertiesSummary(new string[] { "ProfileId", "Condition", "Options" })]
    [DefaultProperty("Condition")]
    [HelpTopic("Repeat")]
    [Designer(typeof(WhileLoopValidator), typeof(LFValidatorBase))]
    [ActivityUI(typeof(WhileLoopActivityUI))]
    [SRManagedToken("IterationToken", typeof(int), true, VisibleToSelf = true, VisibleToChildren = true, MetaTypes = TokenMetaTypes.YieldsScalar | TokenMetaTypes.NonTrivialTreeColor)]
    [CanReferenceChildrenTokens]
    [SRBitmap("routingRepeat")]
    [SRDescription("WhileLoopActivity_Desc")]
    [CommonWorkflowCategory("CategoryRepeating")]
    [ProxyFor(typeof(WhileLoopActivity))]
    [SRDisplayName("WhileLoopActivity_Name")]
    public class WhileLoopActivityProxy : ProfileCompositeActivityProxy, IConditionExFactory, IDynamicTokenProvider, IConditionalActivityProxy, ISupportBindingValidation, ITokenRedefinedTarget, ITokenRenamedTarget, IHasInstructions, ISpecifyCopyContext
    {
        // Key used by GetProperty, SetProperty, publishing, validation and refresh notifications.
        // ReadProperties also expects the condition's XML element to carry this exact name.
        public const string ConditionPropertyName = "Condition";
        // Key for the options in the property surface. The options XML is matched by
        // WhileLoopOptions.XmlElementName instead of this name.
        public const string OptionsPropertyName = "Options";

        private CompositeConditionEx condition;
        // Starts as a default instance with the limit enabled at "100", so a new proxy has
        // non-null Options. WriteProperties, ReadProperties, validation and the token handlers all
        // read this field directly.
        private WhileLoopOptions options = new WhileLoopOptions();


        [SRDisplayName("WhileLoopActivity_Condition_Name")]
        [Sortable(20)]
        [HelpTopic("Repeat Condition")]
        [ConditionSummary]
        public virtual CompositeConditionEx Condition
        {
            get { return this.condition; }
            set
            {
                // Only a changed value raises OnPropertyChanged, which carries both the old and
                // the new value.
                if (this.condition != value)
                {
                    var oldValue = this.condition;
                    this.condition = value;
                    OnPropertyChanged(ConditionPropertyName, oldValue, value);
                }
            }
        }

        [SRDisplayName("WhileLoopActivity_AdvancedOptions_Name")]
        [Sortable(22)]
        [EditControl(typeof(WhileLoopOptionsEditControl), UseDefaultEditControl = false)]
        public WhileLoopOptions Options
        {
            get { return this.options; }
            set
            {
                // WhileLoopOptions defines no equality operator, so this compares references.
                // Assigning a different instance with equal values still raises a change, while
                // mutating the current instance in place raises none.
                if (this.options != value)
                {
                    var oldValue = this.options;
                    this.options = value;
                    OnPropertyChanged(OptionsPropertyName, oldValue, value);
                }
            }
        }

        [Browsable(false)]
        IEnumerable<Type> IConditionExFactory.ConditionTypes
        {
            get { return EntryConditionFactory.CommonConditionTypes(false); }
        }

        [Browsable(false)]
        public override ChildrenExecutionStyle ExecutionStyle
        {
            get { return ChildrenExecutionStyle.XOR; }
        }

        string IHasInstructions.Instructions
        {
            get { return Resources.WhileLoop_EditorInstructions; }
        }

        public WhileLoopActivityProxy()
        {
            PublishChildContainer = true;
            // Pairs with the OnAnyActivitySafeNameChanged override below, which keeps activity
            // names referenced inside the condition in step with renames.
            SubscribeToAnyActivitySafeNameChanged = true;
        }

        // The runtime loop runs its first child in each pass: the steps go into a sequence.
        protected override CompositeActivityProxyEx CreateChildContainer()
        {
            return new SequenceActivityProxy();
        }

        List<Token> IDynamicTokenProvider.GetTokens(IActivityProxyEx activity, System.Globalization.CultureInfo culture)
        {
            //Implement IDynamicTokenProvider since the custom token names are not saved in the proxy
            // and there there isn't tokens thus metadata only produces the unnamed token.
            return new List<Token>();
        }

        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            // The runtime loop reads its condition with the profile it is evaluated through, as the conditional sequence publishes it.
            publisher.AssignToProperty(this, ConditionPropertyName, this.Condition == null ? null : new WorkflowActivityCondition { Condition = this.Condition, ProfileId = this.ProfileId });
            // The options field is handed over as it stands, without being wrapped or cloned here.
            publisher.AssignToProperty(this, OptionsPropertyName, this.options);
        }

        public override void Initialize(IWorkflow workflow)
        {
            base.Initialize(workflow);
            ActivityConditionUtil.InitializeCondition(this, workflow);
        }

        public override object GetProperty(string propertyName)
        {
            if (propertyName == ConditionPropertyName)
            {
                return Condition;
            }
            else if (propertyName == OptionsPropertyName)
            {
                return this.Options;
            }

            // then base
            return base.GetProperty(propertyName);
        }

        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == ConditionPropertyName)
            {
                // Casts directly, so a value of another type throws InvalidCastException instead
                // of returning false; null is accepted. Returning true keeps the call from
                // reaching the base.
                Condition = (CompositeConditionEx)value;
                return true;
            }
            else if (propertyName == OptionsPropertyName)
            {
                Options = (WhileLoopOptions)value;
                return true;
            }

            // then base
            return base.SetProperty(propertyName, value);
        }

        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            // Base names come first, then the two own names are appended. For example, base [A, B]
            // yields [A, B, Condition, Options].
            var names = new List<string>(base.GetPropertyNames())
            {
                ConditionPropertyName,
                OptionsPropertyName
            };

            return names.AsReadOnly();
        }

        string[] ISupportBindingValidation.GetPropertiesWithBindingsToValidate()
        {
            // Only the condition carries bindings. The MaxIterations text is checked separately by
            // ValidateProperty and by the designer validator.
            return new string[] { ConditionPropertyName };
        }

        ActivityBindingProxy[] ISupportBindingValidation.GetBindings(string property)
        {
            if ((property == ConditionPropertyName) && (Condition != null))
            {
                var bindings = new List<ActivityBindingProxy>();
                // Flattening lets nested groups contribute their leaf entries. Nodes that are not
                // IEntryCondition are skipped, so the array may be empty. Null is returned for any
                // other property or when no condition is set.
                foreach (var node in ActivityConditionUtil.GetConditionsAsFlattenedList(Condition))
                {
                    if (node is IEntryCondition)
                    {
                        bindings.Add(((IEntryCondition)node).EntryInformation);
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
                return new[] { typeof(EntryInformation82) };
            }
            return null;
        }

        string ISpecifyCopyContext.CopyContext
        {
            get { return CommonWorkflowStrings.ConditionContext_Standard; }
        }

        ConditionEx IConditionExFactory.CreateBlankCondition()
        {
            return EntryConditionFactory.CreateBlankCondition(this);
        }

        CompositeConditionEx IConditionExFactory.CreateCompositeCondition()
        {
            return EntryConditionFactory.CreateCompositeCondition(this);
        }

        ConditionEx IConditionExFactory.CreateCondition(Type conditionType, ConditionEx blankCondition)
        {
            var condition = EntryConditionFactory.CreateCondition(conditionType, blankCondition, this);
            // New conditions that carry a profile are stamped with the loop's ProfileId, so they
            // agree with the profile the loop is evaluated through.
            if (condition is IConnectionProfileId)
            {
                ((IConnectionProfileId)condition).ProfileId = ProfileId;
            }
            return condition;
        }

        CompositeConditionEx IConditionExFactory.CreateRootCondition()
        {
            return EntryConditionFactory.CreateRootCondition(this);
        }

        void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            // Condition tokens are updated first, then the MaxIterations text, which may itself
            // contain token references. Each part refreshes only when it actually changed, so a
            // rename that touches both parts rebuilds the summary twice.
            var isChanged = ActivityConditionUtil.UpdateTokenNames(this, this.Condition, oldName, newName, part, data);
            if (isChanged)
            {
                NotifyPropertyRefresh(ConditionPropertyName, true, false, false);
                Description.RefreshSummary();
            }

            var maxIterations = options.MaxIterations;
            string newValue;
            // newValue is used only when changed is true. The options object is mutated in place,
            // so no OnPropertyChanged fires, only the refresh.
            var changed = ActivityTokenUtil.UpdateNameOfTokens(maxIterations, oldName, newName, part, data, out newValue);
            if (changed)
            {
                options.MaxIterations = newValue;
                NotifyPropertyRefresh(OptionsPropertyName, false, true, true);
                Description.RefreshSummary();
            }
        }

        void ITokenRedefinedTarget.OnTokenRedefined(RenamedToken token, IActivityProxyEx source)
        {
            var maxIterations = options.MaxIterations;
            string newValue;
            // A redefinition is handled as a rename of the unnamed output token from OldName to
            // NewName, with the token passed as data. Here MaxIterations is updated before the
            // condition, the reverse of OnTokenRenamed.
            var changed = ActivityTokenUtil.UpdateNameOfTokens(maxIterations, token.OldName, token.NewName, TokenRenamedPart.ChangeUnnamedOutputTokenType, token, out newValue);
            if (changed)
            {
                options.MaxIterations = newValue;
                NotifyPropertyRefresh(OptionsPropertyName, false, true, true);
                Description.RefreshSummary();
            }

            var isChanged = ActivityConditionUtil.UpdateTokenNames(this, this.Condition, token.OldName, token.NewName, TokenRenamedPart.ChangeUnnamedOutputTokenType, token);
            if (isChanged)
            {
                NotifyPropertyRefresh(ConditionPropertyName, true, false, false);
                Description.RefreshSummary();
            }
        }

        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);
            // The condition is written before the options, and ReadProperties checks for them in
            // that same order. A null condition or null options is simply left out of the XML.
            if (this.condition != null)
                this.condition.WriteXml(writer);
            if (this.options != null)
                this.options.WriteXml(writer, null);
        }

        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);

            // Both checks test the reader's current element after the base has read its part. An
            // absent element leaves the matching field as it was.
            if (reader.Name == ConditionPropertyName)
            {
                // A fresh root condition from the factory receives the XML, so any existing tree
                // is replaced, not merged into.
                this.condition = ((IConditionExFactory)this).CreateRootCondition();
                this.condition.ReadXml(reader);
            }
            if (reader.Name == WhileLoopOptions.XmlElementName)
            {
                // Reads into the existing options instance instead of creating a new one, and
                // raises no change notification.
                this.options.ReadXml(reader, null, null);
            }
        }

        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);
            if (propertyName == ConditionPropertyName)
            {
                // validate input is not empty
                if (Condition == null || Condition.Count == 0)
                {
                    // Null and a composite with zero entries are both reported with the
                    // must-be-specified error, using the lower-cased display name.
                    collection.AddError(ActivityWarnings.Validation_MustBeSpecified, Resources.WhileLoopActivity_Condition_Name.ToLowerInvariant());
                }

                // validate conditions
                var conditionErrors = ActivityConditionUtil.ValidateCondition(Condition);
                collection.AddErrors(conditionErrors);

                var bindingErrors = ActivityBindingUtil.ValidateBindings(this, propertyName);
                collection.AddErrors(bindingErrors);
            }

            //log warning if maximum iteration value is neither a token or an int
            if (propertyName == OptionsPropertyName && options.MaxIterationsEnabled && !TokenParser.HasTokens(options.MaxIterations) && !Int32.TryParse(options.MaxIterations, out int _))
            {
                // Only a warning, and only while the limit is enabled. "100" parses and passes,
                // text containing tokens is not checked here, and a value such as "ten" warns. A
                // disabled limit is never checked.
                object[] args = { options.MaxIterations };
                collection.AddWarning(WER.GetErrorMessage(WER.Warning.WhileLoopActivityIterationLimit, args));
            }
        }

        protected override void OnAnyActivitySafeNameChanged(IActivityProxyEx activity, ChangedEventArgs<string> e)
        {
            base.OnAnyActivitySafeNameChanged(activity, e);
            // References matching the previous safe name in e.OldValue are updated from the
            // renamed activity. A refresh follows only when something in the condition changed.
            var isChanged = ActivityConditionUtil.UpdateActivityNames(this.Condition, this, e.OldValue, activity);
            if (isChanged)
            {
                NotifyPropertyRefresh(ConditionPropertyName, true, false, false);
                Description.RefreshSummary();
            }
        }

        protected override void PublishProfileId(IWorkflowProxyPublisher publisher)
        {
            // Does not call the base. Instead it copies ProfileId onto the condition tree so every
            // condition agrees with the loop's profile.
            ActivityConditionUtil.SetConditionProfile(Condition, ProfileId);
        }
    }
}
