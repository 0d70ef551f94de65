/*
 * Designer proxy for a business-process entity step. It keeps one options object holding the
 * instructions, the reporting step name and id, the due date and the participants, and exposes
 * these as editable properties reached by name through GetProperty and SetProperty. It saves that
 * object to XML after the base properties, offers tokens to other activities, and keeps token
 * names, role ids and summaries in step with edits elsewhere in the workflow. On Publish it adds
 * cancel and fault-handling children and builds a runtime options copy with the step name,
 * reporting id and participant bindings resolved. Publish and PublishBinding must number
 * participants looked up from an activity the same way.
 */
using Obnevio.RepositoryAccess;
using Obnevio.Workflow.Activities.BusinessProcess.UI;
using Obnevio.Workflow.Activities.LookupUser.Runtime;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.BusinessProcess;
using Obnevio.Workflow.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Xml;
using Obnevio.ComponentModel;

namespace Obnevio.Workflow.Activities.BusinessProcess
{
    /// <summary>
    /// Designer proxy that holds the Business Process options of an entity step.
    /// </summary>
    [ProxyFor(typeof(EntityStepActivity))]
    [SRDisplayName("EntityStepActivity_Name")]
    [SRDescription("EntityStepActivity_Desc")]
    [CommonWorkflowCategory("CategoryBusinessProcess")]
    [SRBitmap("EntityStepActivity")]
    [DesignerVisible(true)]
    [DefaultProperty("StepName")]
    [HelpTopic("Business Process Step")]
    [SRManagedToken("ResolutionToken", typeof(string), true, MetaTypes = TokenMetaTypes.ArbitraryText, VisibleToChildren = false, VisibleToOthers = true, VisibleToSelf = false)]
    [CombinedPropertiesSummary("StepName", "Instructions", "DueDate", "Participants", "ReportingId")]
    [System.ComponentModel.Designer(typeof(EntityStepActivityValidator), typeof(LFValidatorBase))]
    public class EntityStepActivityProxy : CompositeActivityProxyEx, ITokenRenamedTarget, ISupportBindingValidation, ActivityBindingUtil.IManageBindingSources, IManageTokens, IReassignAttachedProperties<WorkflowProcessRole>, IAdditionalAttachedProperty<WorkflowProcessRole>
    {
        /// <summary>
        /// Public property names. StepReference is the property that the generated cancel steps
        /// bind to in Publish.
        /// </summary>
        public const string StepReferencePropertyName = "StepReference";
        public const string DueDateOptionsPropertyName = "DueDate";
        public const string ParticipantsPropertyName = "Participants";

        /// <summary>
        /// Private keys used by GetProperty, SetProperty, GetPropertyNames and the change and
        /// refresh notifications, so renaming one changes how the property is addressed everywhere.
        /// </summary>
        private const string StepNamePropertyName = "StepName";
        private const string ReportingIdPropertyName = "ReportingId";
        private const string OptionsPropertyName = "Options";
        private const string InstructionsPropertyName = "Instructions";

        /// <summary>
        /// Single backing store for Options, Instructions, Participants, DueDate and the StepName
        /// and ReportingId pairs. Setting Options swaps all of them at once, while the other
        /// setters change fields on whichever instance is current.
        /// </summary>
        private EntityStepProxyOptions _options = new EntityStepProxyOptions();

        /// <summary>
        /// Gets/sets the Options for this activity
        /// </summary>
        [Browsable(false)]
        public EntityStepProxyOptions Options
        {
            get { return _options; }
            set
            {
                // A change is raised only when the new object differs from the current one by the
                // != operator.
                if (_options != value)
                {
                    var oldValue = _options;
                    _options = value;
                    // One notification is raised under the Options name only, even though every
                    // property derived from the options now reads from the new object.
                    OnPropertyChanged(OptionsPropertyName, oldValue, value);
                }
            }
        }

        /// <summary>
        /// Gets/sets the Instructions of this activity
        /// </summary>
        [SRDisplayName("EntityStepActivity_Instructions")]
        [EditControl(typeof(EntityStepInstructionsEditControl), false)]
        [Sortable(12)]
        public EntityStepIntructionOptions Instructions
        {
            // Reads through the current options object, so replacing Options changes what this
            // returns.
            get { return _options.Instructions; }
            set
            {
                if (_options.Instructions != value)
                {
                    var oldValue = _options.Instructions;
                    // Writes into the current options object rather than replacing it, so the
                    // other options fields are kept.
                    _options.Instructions = value;
                    OnPropertyChanged(InstructionsPropertyName, oldValue, value);
                }
            }
        }

        /// <summary>
        /// Binding Step Reference used in Cancel Step for Exits
        /// </summary>
        [SRDisplayName("StepReference_Binding_Name")]
        [BindingSource(true, VisibleToChildrenOnly = true)]
        [Browsable(false)]
        public BusinessProcessStepReference StepReference { get { return null; } }

        /// <summary>
        /// Gets/sets the StepName of this activity
        /// </summary>
        [SRDisplayName("EntityStepActivity_StepName")]
        [EditControl(typeof(EntityStepNameEditControl), false)]
        [Sortable(8)]
        [EntityStepNameSummary]
        public Obnevio.Collections.Pair<bool, string> StepName
        {
            get
            {
                // The pair is built fresh on each read. First is the flag that makes Publish use
                // the activity's display name as the step name. Second is the stored name, which
                // is kept even while the flag is set.
                return new Collections.Pair<bool, string>(Options.ReportingOptions.UseActivityNameAsStepName, Options.ReportingOptions.StepName);
            }
            set
            {
                // The old pair is taken before either field is written, so the change event
                // carries the previous values.
                var oldValue = StepName;
                if (oldValue != value)
                {
                    // Both halves go straight into the reporting options; the property has no
                    // storage of its own.
                    Options.ReportingOptions.UseActivityNameAsStepName = value.First;
                    Options.ReportingOptions.StepName = value.Second;
                    OnPropertyChanged(StepNamePropertyName, oldValue, value);
                }
            }
        }

        /// <summary>
        /// Gets/sets the ReportingId of this activity
        /// </summary>
        [SRDisplayName("EntityStepActivity_ReportingId")]
        [EditControl(typeof(EntityStepReportingIdEditControl), false)]
        [SRCategory("Advanced")]
        [EntityStepReportingIdSummary]
        public Obnevio.Collections.Pair<bool, string> ReportingId
        {
            get
            {
                // First is the flag that makes Publish generate a new GUID as the reporting id.
                // Second is the stored id, used when the flag is off.
                return new Collections.Pair<bool, string>(Options.ReportingOptions.RegenerateReportingIdWhenPublished, Options.ReportingOptions.ReportingId);
            }
            set
            {
                // The old pair is captured before mutation so the notification reports the prior
                // flag and id together.
                var oldValue = ReportingId;
                if (oldValue != value)
                {
                    Options.ReportingOptions.RegenerateReportingIdWhenPublished = value.First;
                    Options.ReportingOptions.ReportingId = value.Second;
                    OnPropertyChanged(ReportingIdPropertyName, oldValue, value);
                }
            }
        }

        /// <summary>
        /// Gets/sets the Participants of this activity
        /// </summary>
        [SRDisplayName("EntityStepActivity_Participants")]
        [EditControl(typeof(ParticipantsEditControl), false)]
        [Sortable(15)]
        [SRListSummary("EntityStepActivity_Participants", UseBullets = true)]
        public BusinessProcessParticipantProxyCollection Participants
        {
            // Returns the collection held by the current options. OnTokenRenamed edits this same
            // collection in place.
            get { return _options.Participants; }
            set
            {
                if (_options.Participants != value)
                {
                    var oldValue = _options.Participants;
                    // Replaces the whole collection on the options object; the old collection is
                    // passed as the old value.
                    _options.Participants = value;
                    OnPropertyChanged(ParticipantsPropertyName, oldValue, value);
                }
            }
        }

        /// <summary>
        /// Gets/sets the Due Date of this activity
        /// </summary>
        [SRDisplayName("EntityStepActivity_DueDate")]
        [EditControl(typeof(DueDateEditControl), ShowInstructions = false)]
        [Sortable(10)]
        public DueDateOptions DueDate
        {
            // Due date settings come from the current options object; their Enabled flag decides
            // which tokens GetManagedTokens offers.
            get { return _options.DueDate; }
            set
            {
                if (_options.DueDate != value)
                {
                    var oldValue = _options.DueDate;
                    // Replaces the DueDateOptions object as a whole; changing a field inside it
                    // does not go through this setter.
                    _options.DueDate = value;
                    OnPropertyChanged(DueDateOptionsPropertyName, oldValue, value);
                }
            }
        }

        /// <summary>
        /// Gets the execution style of the children of this activity
        /// </summary>
        [Browsable(false)]
        public override ChildrenExecutionStyle ExecutionStyle
        {
            // Child activities run one after another.
            get { return ChildrenExecutionStyle.Sequential; }
        }

        /// <summary>
        /// Initializes a new instance of the EntityStepActivityProxy class
        /// </summary>
        public EntityStepActivityProxy()
        {
            // These flags make the base class call OnAnyActivityDisplayNameChanged and
            // OnAnyActivityPropertyChanged below when other activities in the workflow change.
            SubscribeToAnyActivityDisplayNameChanged = true;
            SubscribeToAnyActivityPropertyChanged = true;
        }

        #region Methods

        public void Prepublish()
        {
            return;
        }

        /// <summary>
        /// Gets the value of the specified property
        /// </summary>
        /// <param name="propertyName">The name of the property</param>
        public override object GetProperty(string propertyName)
        {
            // Property names are matched case-sensitively, and any name not handled here goes to
            // the base class. Options can be read by name here although GetPropertyNames does not
            // list it.
            if (propertyName == OptionsPropertyName)
            {
                return this.Options;
            }
            else if (propertyName == StepNamePropertyName)
            {
                return StepName;
            }
            else if (propertyName == ReportingIdPropertyName)
            {
                return ReportingId;
            }
            else if (propertyName == DueDateOptionsPropertyName)
            {
                return DueDate;
            }
            else if (propertyName == ParticipantsPropertyName)
            {
                return Participants;
            }
            else if (propertyName == InstructionsPropertyName)
            {
                return Instructions;
            }

            return base.GetProperty(propertyName);
        }

        /// <summary>
        /// Sets the value of the specified property
        /// </summary>
        /// <param name="propertyName">The name of the property</param>
        /// <param name="value">The new value of the property</param>
        public override bool SetProperty(string propertyName, object value)
        {
            // Each branch uses a direct cast, so a value of the wrong type throws
            // InvalidCastException instead of returning false. True is returned for every name
            // handled here, and unknown names fall through to the base class.
            if (propertyName == OptionsPropertyName)
            {
                this.Options = (EntityStepProxyOptions)value;
                return true;
            }
            else if (propertyName == StepNamePropertyName)
            {
                StepName = (Collections.Pair<bool, string>)value;
                return true;
            }
            else if (propertyName == ReportingIdPropertyName)
            {
                ReportingId = (Collections.Pair<bool, string>)value;
                return true;
            }
            else if (propertyName == DueDateOptionsPropertyName)
            {
                DueDate = (DueDateOptions)value;
                return true;
            }
            else if (propertyName == ParticipantsPropertyName)
            {
                Participants = (BusinessProcessParticipantProxyCollection)value;
                return true;
            }
            else if (propertyName == InstructionsPropertyName)
            {
                Instructions = (EntityStepIntructionOptions)value;
                return true;
            }

            return base.SetProperty(propertyName, value);
        }

        /// <summary>
        /// Builds the tokens this step publishes, all under this activity's SafeName, with display
        /// names taken from resources for the given culture.
        /// </summary>
        public System.Collections.Generic.IEnumerable<Token> GetManagedTokens(System.Globalization.CultureInfo cultureInfo)
        {
            List<Token> tokens = new List<Token>();

            // The instructions token is always offered and is the only one besides the reporting
            // id that supports async macros.
            tokens.Add(new Token(
               SafeName,
               Resources.ResourceManager.GetString("InstructionsToken", cultureInfo),
               typeof(string),
               null,
               false,
               TokenMetaTypes.ArbitraryText,
               TokenMetaFlags.SupportsAsyncMacros));

            // DueDate and IsOverDue tokens exist only while the due date is enabled, so turning
            // the due date off removes both.
            if (_options.DueDate.Enabled)
            {
                tokens.Add(new Token(
                  SafeName,
                  Resources.ResourceManager.GetString("DueDateToken", cultureInfo),
                  typeof(DateTime),
                  null,
                  false,
                  TokenMetaTypes.Date));

                tokens.Add(new Token(
                SafeName,
                Resources.ResourceManager.GetString("IsOverDueToken", cultureInfo),
                typeof(bool),
                null,
                false,
                TokenMetaTypes.True));
            }


            // Each participant adds three tokens whose names are prefixed with its role name,
            // giving 1 + (2 if the due date is on) + 3 per participant + 1 in all; for example, an
            // enabled due date and two participants give 1 + 2 + 6 + 1 = 10 tokens.
            foreach (BusinessProcessParticipantProxy participant in this.Options.Participants)
            {
                tokens.Add(new Token(
                    SafeName,
                    String.Format("{0} {1}", participant.RoleName, Resources.ResourceManager.GetString("ParticipantNameToken", cultureInfo)),
                    typeof(string),
                    null,
                    false,
                    TokenMetaTypes.Group | TokenMetaTypes.Signature | TokenMetaTypes.Text));

                tokens.Add(new Token(
                    SafeName,
                    String.Format("{0} {1}", participant.RoleName, Resources.ResourceManager.GetString("ParticipantAccountToken", cultureInfo)),
                    typeof(string),
                    null,
                    false,
                    TokenMetaTypes.Tag | TokenMetaTypes.User | TokenMetaTypes.EnumSetTags | TokenMetaTypes.EnumSetUsers));

                tokens.Add(new Token(
                    SafeName,
                    String.Format("{0} {1}", participant.RoleName, Resources.ResourceManager.GetString("ParticipantEmailToken", cultureInfo)),
                    typeof(string),
                    null,
                    false,
                    TokenMetaTypes.Email));
            }

            // The reporting id token is always added last.
            tokens.Add(new Token(
                SafeName,
                Resources.ResourceManager.GetString("StepReportingIdToken", cultureInfo),
                typeof(string),
                null,
                false,
                TokenMetaTypes.UniqueID | TokenMetaTypes.AnyName,
                TokenMetaFlags.SupportsAsyncMacros));

            return tokens;
        }

        /// <summary>
        /// Gets the set of properties that are exposed by this Proxy during runtime
        /// This does not include properties that may be set in Design Time only
        /// </summary>
        public override System.Collections.ObjectModel.ReadOnlyCollection<string> GetPropertyNames()
        {
            // Copies the base names and appends the five step properties. Options is left out, so
            // it can be read by name but is not reported as a runtime property.
            List<string> results = new List<string>(base.GetPropertyNames());
            results.Add(StepNamePropertyName);
            results.Add(InstructionsPropertyName);
            results.Add(DueDateOptionsPropertyName);
            results.Add(ParticipantsPropertyName);
            results.Add(ReportingIdPropertyName);
            return results.AsReadOnly();
        }

        /// <summary>
        /// Updates a parameter of this activity to have a "renamed" token.
        /// </summary>
        void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            // isDirty decides whether the summary is refreshed once at the end. hasOptionChanged
            // covers the three instruction texts, which share one refresh.
            bool isDirty = false;
            bool hasOptionChanged = false;

            string newInstructions;
            // Each text is run through UpdateNameOfTokens; only when it returns true is the
            // rewritten out string stored back.
            if (ActivityTokenUtil.UpdateNameOfTokens(_options.Instructions.Instructions, oldName, newName, part, data, out newInstructions))
            {
                _options.Instructions.Instructions = newInstructions;
                hasOptionChanged = true;
                isDirty = true;
            }

            string newResolution;
            // The resolution text is updated under the same Instructions flag.
            if (ActivityTokenUtil.UpdateNameOfTokens(_options.Instructions.Resolution, oldName, newName, part, data, out newResolution))
            {
                _options.Instructions.Resolution = newResolution;
                hasOptionChanged = true;
                isDirty = true;
            }

            string newOverDueResolution;
            // The overdue resolution text is the third instruction text checked.
            if (ActivityTokenUtil.UpdateNameOfTokens(_options.Instructions.OverDueResolution, oldName, newName, part, data, out newOverDueResolution))
            {
                _options.Instructions.OverDueResolution = newOverDueResolution;
                hasOptionChanged = true;
                isDirty = true;
            }

            var _hasStepNameChanged = false;
            string newStepName;
            // The step name text can itself contain tokens, so it is rewritten the same way and
            // refreshed under StepName.
            if (ActivityTokenUtil.UpdateNameOfTokens(_options.ReportingOptions.StepName, oldName, newName, part, data, out newStepName))
            {
                _options.ReportingOptions.StepName = newStepName;
                _hasStepNameChanged = true;
                isDirty = true;
            }

            var _hasReportingIdChanged = false;
            string newReportingId;
            // The reporting id text is handled like the step name and gets its own refresh further
            // down.
            if (ActivityTokenUtil.UpdateNameOfTokens(_options.ReportingOptions.ReportingId, oldName, newName, part, data, out newReportingId))
            {
                _options.ReportingOptions.ReportingId = newReportingId;
                _hasReportingIdChanged = true;
                isDirty = true;
            }

            // Builds a full replacement list in the original order. Participants whose custom
            // trustee name changed are cloned and updated; unchanged ones are reused as the same
            // objects.
            List<BusinessProcessParticipantProxy> convertedParticipants = new List<BusinessProcessParticipantProxy>();
            bool hasParticipantsChanged = false;
            // Each participant is visited, and only CustomTrusteeName is checked for the renamed
            // token.
            foreach (var participant in _options.Participants)
            {
                string newTrusteeName;
                if (ActivityTokenUtil.UpdateNameOfTokens(participant.CustomTrusteeName, oldName, newName, part, data, out newTrusteeName))
                {
                    var convertedParticipant = new BusinessProcessParticipantProxy();
                    convertedParticipant = participant.Clone();
                    convertedParticipant.CustomTrusteeName = newTrusteeName;
                    convertedParticipants.Add(convertedParticipant);
                    hasParticipantsChanged = true;
                }
                else
                {
                    convertedParticipants.Add(participant);
                }
            }

            // The four due-date strings are combined with |=, which does not short-circuit, so
            // every component is passed to UpdateNameOfTokens even after an earlier one reports a
            // change.
            bool _hasDueDateOptionChanged = false;

            string newDays;
            _hasDueDateOptionChanged |= ActivityTokenUtil.UpdateNameOfTokens(_options.DueDate.DueDate.Days, oldName, newName, part, data, out newDays);

            string newHours;
            _hasDueDateOptionChanged |= ActivityTokenUtil.UpdateNameOfTokens(_options.DueDate.DueDate.Hours, oldName, newName, part, data, out newHours);

            string newMinutes;
            _hasDueDateOptionChanged |= ActivityTokenUtil.UpdateNameOfTokens(_options.DueDate.DueDate.Minutes, oldName, newName, part, data, out newMinutes);

            string newSpecifiedDateTime;
            _hasDueDateOptionChanged |= ActivityTokenUtil.UpdateNameOfTokens(_options.DueDate.DueDate.SpecifiedDateTime, oldName, newName, part, data, out newSpecifiedDateTime);

            // The collection is cleared and refilled instead of replaced, so anything holding the
            // Participants collection still sees the same object after the rename.
            if (hasParticipantsChanged)
            {
                //update participants
                _options.Participants.Clear();
                _options.Participants.AddRange(convertedParticipants);

                // Refreshes the Participants property after the new contents are in place.
                base.NotifyPropertyRefresh(ParticipantsPropertyName, false, true, true);
                isDirty = true;
            }

            if (_hasDueDateOptionChanged)
            {
                // A new DurationInformation is built from the four out strings. The
                // UseSpecificDateTime and ExcludeWeekendsAndHolidays flags are copied from the
                // current value.
                _options.DueDate.DueDate = new DurationInformation(
                        _options.DueDate.DueDate.UseSpecificDateTime,
                        newDays,
                        newHours,
                        newMinutes,
                        _options.DueDate.DueDate.ExcludeWeekendsAndHolidays,
                        newSpecifiedDateTime
                    );

                // The due-date refresh follows the rebuild so listeners read the updated duration.
                base.NotifyPropertyRefresh(DueDateOptionsPropertyName, false, true, true);
                isDirty = true;
            }

            // StepName and ReportingId already set isDirty when they changed; these blocks only
            // raise their property refreshes, after every field has been updated.
            if (_hasStepNameChanged)
            {
                base.NotifyPropertyRefresh(StepNamePropertyName, false, true, true);
            }
            // One Instructions refresh covers any mix of the three instruction texts.
            if (hasOptionChanged)
            {
                base.NotifyPropertyRefresh(InstructionsPropertyName, false, true, true);
            }
            if (_hasReportingIdChanged)
            {
                base.NotifyPropertyRefresh(ReportingIdPropertyName, false, true, true);
            }

            if (isDirty)
            {
                // The summary is rebuilt once, however many fields changed.
                this.Description.RefreshSummary();
            }
        }

        protected override void ReadProperties(XmlReader reader)
        {
            // The read order must match WriteProperties: base properties first, then the options.
            base.ReadProperties(reader);

            //Read and ignore this element if present.
            if (reader.IsStartElement("ProfileId"))
            {
                // The parsed Guid is not kept; the call only moves the reader past the element.
                Serialization.XmlUtility.ReadElementContentAsGuid(reader, Guid.Empty);
            }
            // Options are read in place into the existing object rather than into a new one.
            _options.ReadXml(reader, null, null);
        }

        protected override void WriteProperties(XmlWriter writer)
        {
            // The base properties are written before the options, the same order ReadProperties
            // expects.
            base.WriteProperties(writer);
            _options.WriteXml(writer, null);
        }

        /// <summary>
        /// Publishes this proxy with the given publisher
        /// </summary>
        /// <param name="publisher">The publisher that processes this proxy</param>
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            #region Add Cancel and Fault handler

            // The cancel step's StepReference is bound to this activity's StepReference, and the
            // step goes into the cancellation handler. Its name is the display name plus a suffix,
            // for example "Review" becomes "Review ___Cancel".
            CancelStepActivityProxy cancelStep = new CancelStepActivityProxy();
            ActivityBindingProxy cancelStepId = new ActivityBindingProxy();
            cancelStepId.BoundActivityProxy = this;
            cancelStepId.BoundProperty = StepReferencePropertyName;

            // The dynamic activity is created under the root activity with the suffixed name.
            cancelStep.InitializeDynamicActivity(this.RootActivity, this.DisplayName + " " + "___Cancel");
            cancelStep.SetBinding(StepReferencePropertyName, cancelStepId);
            CancellationHandler.AddChild(cancelStep);

            // A second cancel step is built for the fault path with the suffix "___FCancel".
            CancelStepActivityProxy faultCancelStep = new CancelStepActivityProxy();
            ActivityBindingProxy faultCancelStepId = new ActivityBindingProxy();
            faultCancelStepId.BoundActivityProxy = this;
            faultCancelStepId.BoundProperty = StepReferencePropertyName;

            faultCancelStep.InitializeDynamicActivity(this.RootActivity, this.DisplayName + " " + "___FCancel");
            faultCancelStep.SetBinding(StepReferencePropertyName, cancelStepId);

            // The fault handler's fault type is the assembly-qualified name of System.Exception.
            Obnevio.Workflow.ComponentModel.FaultHandlerActivityProxy faultHandler = new Obnevio.Workflow.ComponentModel.FaultHandlerActivityProxy();
            faultHandler.InitializeDynamicActivity(this.RootActivity, this.DisplayName + " " + "___FH");
            faultHandler.FaultType = typeof(Exception).AssemblyQualifiedName;
            FaultHandlers.AddChild(faultHandler);

            // A rethrow activity is created so the fault path can pass the exception on after its
            // cancel step.
            Obnevio.Workflow.Activities.Exceptions.RethrowProxy rethrow = new Obnevio.Workflow.Activities.Exceptions.RethrowProxy();
            rethrow.InitializeDynamicActivity(this.RootActivity, this.DisplayName + " " + "___Rethrow");

            // The cancel step is added before the rethrow, so in this sequence it comes first.
            faultHandler.AddChild(faultCancelStep);
            faultHandler.AddChild(rethrow);
            #endregion

            // The generated handler children are already attached when the base publish runs.
            base.Publish(publisher);

            // The published copy is built from the design-time options. The step name
            // substitution, the new GUID and the participants below change only this copy, never
            // _options.
            var periodOptions = new EntityStepActivityOptions(_options);

            if (periodOptions.ReportingOptions.UseActivityNameAsStepName)
            {
                // For example, a display name of "Approve Invoice" becomes the published step
                // name.
                periodOptions.ReportingOptions.StepName = this.DisplayName;
            }

            if (periodOptions.ReportingOptions.RegenerateReportingIdWhenPublished)
            {
                // A new GUID is generated on every publish while the flag is set.
                periodOptions.ReportingOptions.ReportingId = Guid.NewGuid().ToString();
            }

            // The index counts only participants looked up from an activity. For example,
            // [FromActivity A, other B, FromActivity C] gives A trustee property 0 and C trustee
            // property 1. PublishBinding must reach the same numbers.
            int index = 0;
            foreach (BusinessProcessParticipantProxy participant in Options.Participants)
            {
                BusinessProcessParticipant newBoundParticipant = null;
                if (participant.Method == ParticipantLookupMethod.FromActivity)
                {
                    ActivityBindingProxy binding = participant.ParticipantProxy;
                    // The post-increment means the first participant looked up from an activity
                    // gets index 0.
                    string propertyName = LookupTrustee.GetTrusteePropertyName(index++);
                    // The participant's binding is published under the generated trustee property
                    // name, and the runtime participant records that name.
                    OnPublishBinding(publisher, propertyName, binding);

                    newBoundParticipant = new BusinessProcessParticipant(participant, propertyName);
                    periodOptions.Participants.Add(newBoundParticipant);
                }
                else
                {
                    // Other lookup methods need no binding, so the participant is converted
                    // directly.
                    newBoundParticipant = new BusinessProcessParticipant(participant);
                    periodOptions.Participants.Add(newBoundParticipant);
                }
            }

            // The finished copy becomes the Options property of the published activity.
            publisher.AssignToProperty(this, OptionsPropertyName, periodOptions);
        }

        /// <summary>
        /// Gets the Id of the attached property to also reassign (if this instance is assigned one)
        /// </summary>
        string[] IAdditionalAttachedProperty<WorkflowProcessRole>.AdditionalAttachedPropertyIds
        {
            get
            {
                // A HashSet drops repeated role ids, so each id appears once; the order of the
                // resulting array is not defined.
                HashSet<string> roleIds = new HashSet<string>();
                foreach (var participant in this.Options.Participants)
                {
                    roleIds.Add(participant.InternalRoleId);
                }
                return new List<string>(roleIds).ToArray();
            }
        }

        /// <summary>
        /// Returns a list of properties that have bindings associated with them
        /// </summary>
        /// <returns>The properties</returns>
        string[] ISupportBindingValidation.GetPropertiesWithBindingsToValidate()
        {
            // Only the Participants property has bindings to validate.
            return new string[] { ParticipantsPropertyName };
        }

        /// <summary>
        /// Gets the bindings for the specified property
        /// </summary>
        /// <param name="property">The property that binding are for</param>
        /// <returns>The bindings, if any</returns>
        ActivityBindingProxy[] ISupportBindingValidation.GetBindings(string property)
        {
            // Returns null for any other property or when the options or participants are missing.
            // Otherwise it returns only the bindings of participants looked up from an activity
            // that have a binding set.
            if (property == ParticipantsPropertyName && _options != null && _options.Participants != null)
            {
                List<ActivityBindingProxy> result = new List<ActivityBindingProxy>();
                foreach (BusinessProcessParticipantProxy participant in _options.Participants)
                {
                    if (participant.Method == ParticipantLookupMethod.FromActivity && participant.ParticipantProxy != null)
                    {
                        result.Add(participant.ParticipantProxy);
                    }
                }
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Gets the dependent properties
        /// </summary>
        System.Collections.ObjectModel.ReadOnlyCollection<string> ActivityBindingUtil.IManageBindingSources.GetDependentProperties()
        {
            // Participants is the only property reported as depending on bindings.
            List<string> dependentProperties = new List<string>();
            dependentProperties.Add(ParticipantsPropertyName);
            return dependentProperties.AsReadOnly();
        }

        /// <summary>
        /// Gets the list of bindable properties
        /// </summary>
        void ActivityBindingUtil.IManageBindingSources.ManageBindings(IList<ActivityBindingUtil.BindablePropertyInfo> bindings, ActivityBindingUtil.ManageBindingsContext context)
        {
            // Binding targets are offered only when the context asks for LookupTrustee bindings.
            if (new List<Type>(context.BindingTypes).Contains(typeof(LookupTrustee)))
            {
                foreach (BusinessProcessParticipantProxy participant in Options.Participants)
                {
                    //Determine name
                    string propertyName = String.Format("Participant:{0}", participant.RoleName);
                    // Each participant becomes a target named "Participant:" plus its role name;
                    // PublishBinding later splits off that prefix to find the participant.
                    ActivityBindingUtil.BindablePropertyInfo info = new ActivityBindingUtil.BindablePropertyInfo(propertyName, participant.RoleName, string.Empty, false, true, typeof(LookupTrustee));
                    bindings.Add(info);
                }
            }
        }

        /// <summary>
        /// Gets the BindingTypes associated with the given property
        /// </summary>
        /// <param name="property">Property to get the BindingType</param>
        /// <returns>The BindingType if property is a valid property, otherwise null</returns>
        Type[] ISupportBindingValidation.GetBindingTypes(string property)
        {
            // The same type is returned whatever property is asked for.
            return new Type[] { typeof(LookupTrustee) };
        }

        /// <summary>
        /// Gets the type of the specified binding
        /// </summary>
        protected override Type GetBindingPropertyType(IWorkflowProxyPublisher publisher, string property, ActivityBindingProxy binding)
        {
            // Participants, and any property whose name starts with "Trustee", are treated as
            // LookupTrustee bindings; everything else goes to the base class.
            if (property == ParticipantsPropertyName ||
                property.StartsWith("Trustee"))
            {
                return typeof(LookupTrustee);
            }

            return base.GetBindingPropertyType(publisher, property, binding);
        }

        public override void PublishBinding(IWorkflowProxyPublisher publisher, ActivityBindingProxy binding, Type bindingType, string proxy, string property)
        {
            //Detect whether this is a participant binding
            if (!String.IsNullOrEmpty(binding.BoundProperty) &&
                binding.BoundProperty.StartsWith("Participant:"))
            {
                // Takes the role name from the bound property, for example "Participant:Reviewer"
                // gives "Reviewer".
                string roleName = binding.BoundProperty.Substring("Participant:".Length);
                // The index starts at -1 and goes up for each participant looked up from an
                // activity, up to and including the matching role, checked case-sensitively. For
                // [FromActivity A, other B, FromActivity C] and role C the steps are A→0, B
                // unchanged, C→1, then the loop stops, giving the same 1 that Publish assigned.
                int index = -1;
                foreach (BusinessProcessParticipantProxy singleParticipant in _options.Participants)
                {
                    if (singleParticipant.Method == ParticipantLookupMethod.FromActivity)
                    {
                        index++;
                    }
                    if (singleParticipant.RoleName == roleName)
                    {
                        break;
                    }
                }

                // This index counts only participants looked up from an activity, matching the
                // numbering used in Publish.
                string boundProperty = LookupTrustee.GetTrusteePropertyName(index);
                //Set the binding on the participant
                publisher.AddBinding(proxy, property, typeof(LookupTrustee), binding.BoundActivityProxy.SafeName, boundProperty);
            }
            else
            {
                // Bindings that don't target a participant are published by the base class.
                base.PublishBinding(publisher, binding, bindingType, proxy, property);
            }
        }

        protected override void Validate(IValidationErrorCollection collection)
        {
            // Adds an error when the root activity exposes business process options and they are
            // disabled. A root without that interface gets no error from here.
            base.Validate(collection);

            var rootProcessOptions = this.RootActivity as ISupportBusinessProcessOptions;
            if (rootProcessOptions != null && !rootProcessOptions.Options.Enabled)
            {
                collection.AddError(ActivityWarnings.BusinessProcessActivity_Warning_NotEnabled);
            }
        }

        /// <summary>
        /// Validates a specified property of this activity, reporting a list of errors
        /// </summary>
        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);
            if (propertyName == ParticipantsPropertyName)
            {
                // Role ids are compared case-insensitively, so "r1" and "R1" count as the same
                // role.
                var foundRoleIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (var participant in this.Participants)
                {
                    // A blank or whitespace role id is reported, and such a participant is not
                    // added to the set.
                    if (String.IsNullOrWhiteSpace(participant.InternalRoleId))
                    {
                        collection.AddError(ActivityWarnings.Validation_NoRoleSpecified);
                    }
                    else if (!foundRoleIds.Add(participant.InternalRoleId))
                    {
                        collection.AddError(ActivityWarnings.Validation_RoleAlreadySpecified, participant.RoleName);
                    }
                }
                // Binding validation for participants runs after the role checks and adds its
                // results to the same collection.
                var results = ActivityBindingUtil.ValidateBindings(this, propertyName, ActivityBindingUtil.BindingTypeForValidationMessage.Participant);
                collection.AddErrors(results);
            }
            // Due-date checks run only when the due date property itself is validated.
            if (propertyName == DueDateOptionsPropertyName) ValidateDueDate(collection);
        }

        private void ValidateDueDate(IValidationErrorCollection collection)
        {
            // The position passed with each message goes up by one per message, so every error or
            // warning gets its own index.
            int index = 0;

            // No checks run when the due date or its duration is missing, or when the due date is
            // disabled.
            if (DueDate == null || DueDate.DueDate == null)
            {
                return;
            }
            else if (DueDate.Enabled)
            {
                string errorMessage;

                var duration = DueDate.DueDate;

                if (duration.UseSpecificDateTime)
                {
                    bool isNonDateTimeTokenFormat;
                    // A specific date that fails validation is only a warning when the validator
                    // reports a non-date-time token format; otherwise it is an error.
                    if (!ValidationUtility.ValidateDateTime(duration.SpecifiedDateTime, true, true, false, out errorMessage, out isNonDateTimeTokenFormat))
                    {
                        if (isNonDateTimeTokenFormat)
                        {
                            collection.AddWarning(errorMessage, index++);
                        }
                        else
                        {
                            collection.AddError(errorMessage, index++);
                        }
                    }
                }

                else
                {
                    // Days, hours and minutes are checked one by one, so up to three errors can be
                    // reported together.
                    if (!ValidationUtility.ValidateDurationComponentString(duration.Days, Resources.EntityStepActivity_DueDate, CommonWorkflowStrings.Duration_Days, out errorMessage))
                        collection.AddError(errorMessage, index++);

                    if (!ValidationUtility.ValidateDurationComponentString(duration.Hours, Resources.EntityStepActivity_DueDate, CommonWorkflowStrings.Duration_Hours, out errorMessage))
                        collection.AddError(errorMessage, index++);

                    if (!ValidationUtility.ValidateDurationComponentString(duration.Minutes, Resources.EntityStepActivity_DueDate, CommonWorkflowStrings.Duration_Minutes, out errorMessage))
                        collection.AddError(errorMessage, index++);

                    int days;
                    int hours;
                    int minutes;
                    // The zero-length check runs only when all three parse as integers; TryParse
                    // stops at the first failure. "0","0","0" gives the error, while "0","abc","0"
                    // skips it.
                    if (Int32.TryParse(duration.Days, out days) && Int32.TryParse(duration.Hours, out hours) && Int32.TryParse(duration.Minutes, out minutes) && (days == 0) && (hours == 0) && (minutes == 0))
                    {
                        collection.AddError(ActivityWarnings.Validation_DueDateIsZero, index++);
                    }
                }
            }
        }

        /// <summary>
        /// Reassigns based on Property Id's existing in the document (or System)
        /// </summary>
        /// <param name="oldPropertyId">The Id of the property to map from</param>
        /// <param name="newPropertyId">The Id of the property to map to</param>
        /// <returns>True if anything was reassigned, otherwise false.</returns>
        bool IReassignAttachedProperties<WorkflowProcessRole>.ReassignProperty(string oldPropertyId, string newPropertyId)
        {
            // Only participants whose role id exactly matches oldPropertyId are changed. They take
            // the new id and the name of the new role found among the root's process roles.
            // Nothing changes, and false is returned, when the root is not a container, it has no
            // roles, or the new id is not found.
            bool isChanged = false;
            var root = this.RootActivity as IAttachedPropertyContainer;
            if (root != null)
            {
                var collection = AttachedPropertyUtils.GetProcessRoles(root);
                if (collection != null)
                {
                    var attachedProperty = collection.GetProperty(newPropertyId);
                    if (attachedProperty != null)
                    {
                        string newName = attachedProperty.Name;
                        foreach (var participant in Options.Participants)
                        {
                            // String.Equals here is an ordinal, case-sensitive comparison, unlike
                            // the duplicate check in ValidateProperty.
                            if (String.Equals(participant.InternalRoleId, oldPropertyId))
                            {
                                participant.InternalRoleId = newPropertyId;
                                participant.RoleName = newName;
                                isChanged = true;
                            }
                        }
                    }
                }
            }

            return isChanged;
        }

        protected override void OnAnyActivityDisplayNameChanged(IActivityProxyEx activity, Obnevio.ChangedEventArgs<string> e)
        {
            // When a renamed activity is the one a participant's lookup binding points to, the
            // Participants property and the summary are refreshed. The loop stops at the first
            // match because one refresh covers the whole collection.
            base.OnAnyActivityDisplayNameChanged(activity, e);

            foreach (BusinessProcessParticipantProxy participant in this.Participants)
            {
                if (participant.Method == ParticipantLookupMethod.FromActivity)
                {
                    // Only participants looked up from an activity are examined. A participant
                    // without a binding yet is skipped.
                    if (participant.ParticipantProxy != null && participant.ParticipantProxy.BoundActivityProxy == activity)
                    {
                        base.NotifyPropertyRefresh(ParticipantsPropertyName, true, false, false);
                        this.Description.RefreshSummary();
                        break;
                    }
                }
            }
        }

        protected override void OnAnyActivityPropertyChanged(IActivityProxyEx activity, Obnevio.Workflow.ComponentModel.PropertyChangedEventArgs e)
        {
            // When the root's business process options property changes, the other validation
            // errors are rebuilt so the disabled-process error from Validate stays current.
            if (activity == this.RootActivity && activity is ISupportBusinessProcessOptions)
            {
                ISupportBusinessProcessOptions options = (ISupportBusinessProcessOptions)activity;
                if (options.OptionsPropertyName == e.PropertyName)
                {
                    base.RefreshOtherValidationErrors();
                }
            }
        }

        protected override void OnPropertyChanged(string property, object oldValue, object newValue)
        {
            // A display name change alters the published step name only when the StepName flag is
            // set, so the summary is rebuilt only then.
            base.OnPropertyChanged(property, oldValue, newValue);
            // Refresh Summary if using Activity Name as Step Name
            if (property == "DisplayName" && StepName.First)
            {
                this.Description.RefreshSummary();
            }
        }

        #endregion
    }
}
