using Obnevio.ComponentModel;
using Obnevio.RepositoryAccess;
using Obnevio.Serialization;
using Obnevio.UI;
using Obnevio.UI.EditPanel;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities.Sequence.UI;
using Obnevio.Workflow.Activities.Proxies;
using static Obnevio.Workflow.CommonWorkflowSR;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Runtime.Synchronization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;
using System.Windows.Forms;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Serialization;
using System.Xml;
using System.Security.Permissions;

namespace Obnevio.Workflow.Activities.Sequence
{
    #region SimpleSynchronizationOptions

    /// <summary>
    /// Simple lock options.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [CombinedPropertiesSummary(SimpleSynchronizationOptions.XmlAttributeLockingCriteria, nameof(WorkflowScoped), nameof(LockingTimeout), nameof(MessagesToLog))]
    public class SimpleSynchronizationOptions : ICloneable, IEquatable<SimpleSynchronizationOptions>, ILfSerializable
    {
        /// <summary>
        /// The name of the XML element that contains the serialized options.
        /// </summary>
        public const string XmlElementName = "SimpleSynchronizationOptions";

        /// <summary>
        /// The attribute key for LockingCriteria property
        /// </summary>
        public const string XmlAttributeLockingCriteria = "LockingCriteria";

        /// <summary>
        /// The attribute key for LockingTimeout property
        /// </summary>
        public const string XmlAttributeLockingTimeout = "LockingTimeout";

        /// <summary>
        /// The attribute key for WorkflowScoped property
        /// </summary>
        public const string XmlAttributeWorkflowScoped = "WorkflowScoped";

        /// <summary>
        /// The attribute key for Messages property.
        /// </summary>
        public const string XmlAttributeMessages = "Messages";

        /// <summary>
        /// Default is global scope: the lock key is shared across workflow instances unless this is
        /// set.
        /// </summary>
        private bool workflowScoped;
        /// <summary>
        /// Default wait is 60000 ms (one minute). The activity replaces zero or negative values
        /// with 10 ms at run time, and the proxy's validation reports them as an error.
        /// </summary>
        private int lockingTimeout = 60000;

        /// <summary>
        /// The default key is the entry id token, so by default each entry is serialized on its
        /// own. The token is resolved only at execution time.
        /// </summary>
        private string lockingCriteria = TokenParser.CreateToken(CommonWorkflowTokens.EntryIdToken);

        /// <summary>
        /// By default only the empty-key warning is logged. A lock timeout is silent unless
        /// LockingTimeout is added to these flags.
        /// </summary>
        private SimpleSynchronizationSequenceMessages messagesToLog = SimpleSynchronizationSequenceMessages.EmptyContextCriteria;

        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleSynchronizationOptions" /> class.
        /// </summary>
        public SimpleSynchronizationOptions()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleSynchronizationOptions" /> class.
        /// </summary>
        public SimpleSynchronizationOptions(SimpleSynchronizationSequenceMessages messagesToLog)
        {
            // Only the message flags are set here. Scope, timeout and criteria keep their field
            // defaults.
            this.messagesToLog = messagesToLog;
        }

        /// <summary>
        /// Gets or sets a flag if the lock should be scoped for the current workflow instance.
        /// </summary>
        [SRBooleanSummary(SRKeys.SynchronizationActivity_WorkflowScope, SRKeys.SynchronizationActivity_GlobalScope, Format = "• {0}")]
        public bool WorkflowScoped
        {
            get { return workflowScoped; }

            set { workflowScoped = value; }
        }

        /// <summary>
        /// Gets or sets the time in milliseconds to wait to finish the locking request before aborting.
        /// </summary>
        [SRFormatSummary(SRKeys.SynchronizationActivity_Timeout, IncludeBulletPoint = true)]
        public int LockingTimeout
        {
            get { return lockingTimeout; }

            set { lockingTimeout = value; }
        }

        /// <summary>
        /// Gets or sets the string that forms the lock key with.
        /// </summary>
        public string LockingCriteria
        {
            get { return lockingCriteria; }

            set { lockingCriteria = value; }
        }

        /// <summary>
        /// Simple activities messages options.
        /// </summary>
        public SimpleSynchronizationSequenceMessages MessagesToLog
        {
            get { return messagesToLog; }

            set { messagesToLog = value; }
        }

        /// <summary>
        /// Reads the data from serialization and deserializes the model.
        /// </summary>
        /// <param name="reader">The XML reader.</param>
        /// <param name="version" >The XML data format version.</param >
        /// <param name="provider" >Service provider, reserved for future extensions.</param >
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // A reader on any other element ends in the unexpected-element error below, and no
            // field is changed.
            if (reader.Name == XmlElementName)
            {
                // GetAttribute gives null when the attribute is absent, so a stored element
                // without it leaves the criteria null. Execution and validation treat null the
                // same as empty.
                lockingCriteria = reader.GetAttribute(XmlAttributeLockingCriteria);
                lockingTimeout = XmlUtility.GetAttributeAsInt32(reader, XmlAttributeLockingTimeout);
                workflowScoped = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeWorkflowScoped);
                messagesToLog = XmlUtility.GetAttributeAsEnum<SimpleSynchronizationSequenceMessages>(reader, XmlAttributeMessages);
                // The options element is written with attributes only (see WriteXml), so it is
                // consumed as an empty element. Child content would not match this read.
                XmlUtility.ReadEmptyElement(reader, XmlElementName);
                return;
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
            }
        }

        /// <summary>
        /// Serializes the model to data.
        /// </summary>
        /// <param name="writer">Xml Writer.</param>
        /// <param name="provider" >Service provider, reserved for future extensions.</param >
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            // Attribute names here must match those read in ReadXml, or saved options would not
            // load back.
            writer.WriteStartElement(XmlElementName);
            writer.WriteAttributeString(XmlAttributeLockingCriteria, lockingCriteria);
            XmlUtility.WriteAttributeString(writer, XmlAttributeLockingTimeout, lockingTimeout);
            XmlUtility.WriteAttributeString(writer, XmlAttributeWorkflowScoped, workflowScoped);
            XmlUtility.WriteAttributeString(writer, XmlAttributeMessages, messagesToLog);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Determines whether two instances of <see cref="SimpleSynchronizationOptions" /> are equal.
        /// </summary>
        /// <param name="other">Options instance.</param>
        public bool Equals(SimpleSynchronizationOptions other)
        {
            // Throws NullReferenceException when other is null. Criteria are compared ordinally
            // and case-sensitively, so keys differing only in case are not equal.
            return workflowScoped == other.workflowScoped
                && lockingTimeout == other.lockingTimeout
                && messagesToLog == other.messagesToLog
                && string.Equals(other.lockingCriteria, lockingCriteria);
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// Creates a deep copy of the current <see cref="SimpleSynchronizationOptions" /> object.
        /// </summary>
        public SimpleSynchronizationOptions Clone()
        {
            // All four fields are value types or immutable strings, so a memberwise copy is
            // independent of the source. The run-time copy can be altered without touching the
            // designed options.
            return (SimpleSynchronizationOptions)this.MemberwiseClone();
        }
    }

    #endregion SimpleSynchronizationOptions

    #region SimpleSynchronizationSequenceActivity

    /// <summary>
    /// Serialization-safe composite activity containing child activities that implements a resource locking synchronization pattern.
    /// </summary>
    [Serializable]
    public class SimpleSynchronizationSequenceActivity : SequenceActivity
    {
        /// <summary>
        /// Public dependency property that holds options for the simple synchronization sequence.
        /// </summary>
        public static DependencyProperty OptionsProperty;

        /// <summary>
        /// Internal storage for the runtime options.
        /// </summary>
        internal static DependencyProperty RuntimeDataProperty;

        /// <summary>
        /// The local to spin lock
        /// </summary>
        [NonSerialized]
        private IDisposable myLock;

        /// <summary>
        /// Initializes static members of the <see cref="SimpleSynchronizationSequenceActivity"/> class.
        /// </summary>
        static SimpleSynchronizationSequenceActivity()
        {
            // Options holds the designed settings. RuntimeData holds the per-execution copy with
            // tokens resolved, which the lock cleanup reads back.
            OptionsProperty = DependencyProperty.Register(nameof(Options), typeof(SimpleSynchronizationOptions), typeof(SimpleSynchronizationSequenceActivity));
            RuntimeDataProperty = DependencyProperty.Register(nameof(RuntimeData), typeof(SimpleSynchronizationOptions), typeof(SimpleSynchronizationSequenceActivity));
        }

        /// <summary>
        /// Gets or sets the options.
        /// </summary>
        public SimpleSynchronizationOptions Options
        {
            get
            {
                return (SimpleSynchronizationOptions)GetValue(OptionsProperty);
            }

            set
            {
                SetValue(OptionsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets runtime data to access synchronization API 
        /// </summary>
        internal SimpleSynchronizationOptions RuntimeData
        {
            get
            {
                return (SimpleSynchronizationOptions)GetValue(RuntimeDataProperty);
            }

            set
            {
                SetValue(RuntimeDataProperty, value);
            }
        }

        /// <summary>
        /// Executes the specified execution context.
        /// </summary>
        /// <param name="executionContext">Execution context.</param>
        /// <returns>Execution status.</returns>
        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            // A copy is taken so that resolving tokens and clamping the timeout never change the
            // designed Options shared by later executions.
            SimpleSynchronizationOptions runtimeOptions = this.Options.Clone();

            // Stored before resolution, but it is the same object, so the resolved criteria and
            // clamped timeout below become visible through RuntimeData too.
            this.RuntimeData = runtimeOptions;

            ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);

            // The key is resolved per execution. For example, the default entry id token becomes
            // that entry's id, and a token that resolves to empty makes the key empty.
            runtimeOptions.LockingCriteria = tokenService.ResolveTokens(executionContext.Activity, runtimeOptions.LockingCriteria);

            ISpinLockService spinLockService = executionContext.GetService<ISpinLockService>();

            //no service registered, track error
            if (spinLockService is null)
            {
                // With no lock service the children still run, without any lock. This is tracked
                // whatever MessagesToLog says.
                this.TrackData("{21}", WER.NewInvalidOperationException(ErrorCodes.InvalidService, new object[] { "ISpinLockService" }));
            }
            //Got valid service - continue with acquisition
            else if (!string.IsNullOrEmpty(runtimeOptions.LockingCriteria))
            {
                // Make sure locking timeout is a positive value
                if (runtimeOptions.LockingTimeout <= 0)
                {
                    // The fallback is 10 ms, not the 60000 ms default, so an invalid timeout gives
                    // an almost immediate give-up.
                    runtimeOptions.LockingTimeout = 10;
                }

                // Since we don't have the full context, forward the call to the SpinLockService
                // Disposal of this object will free the lock if needed.
                this.myLock = spinLockService.AcquireLock(runtimeOptions.WorkflowScoped, runtimeOptions.LockingCriteria, runtimeOptions.LockingTimeout);

                // If we didn't get the lock, send tracking message if we're instructed to do so
                if (this.myLock == null && runtimeOptions.MessagesToLog.HasFlag(SimpleSynchronizationSequenceMessages.LockTimedOut))
                {
                    // The message shows the effective wait, so after clamping it reports the 10 ms
                    // rather than the configured value.
                    TimeSpan span = TimeSpan.FromMilliseconds(runtimeOptions.LockingTimeout);
                    string shortSpan = span.ConvertTimeSpanToShortString(2, false);
                    Exception ex = WER.NewInvalidOperationException(ErrorCodes.SynchronizationLockExpired, runtimeOptions.LockingCriteria, shortSpan);
                    this.TrackData("{22}", ex);
                }
            }
            //no locking criteria specified, track error
            else if (runtimeOptions.MessagesToLog.HasFlag(SimpleSynchronizationSequenceMessages.EmptyContextCriteria))
            {
                // An empty or null key skips locking altogether, so the children run unserialized.
                Exception ex = WER.NewInvalidOperationException(ErrorCodes.SimpleSynchronizationSequenceEmptyLockName);
                this.TrackData("{21}", ex);
            }

            // The children start only after the lock attempt has finished, whether it succeeded or
            // not.
            return base.Execute(executionContext);
        }

        /// <summary>
        /// Executes when the sequence is completed. Performs cleanup by releasing the lock if it was acquired.
        /// </summary>
        /// <param name="executionContext">Execution context.</param>
        protected override void OnSequenceComplete(ActivityExecutionContext executionContext)
        {
            // The lock is released before the base completion so it is not held past this
            // sequence's children.
            FreeTheLock(executionContext.GetService<ISpinLockService>());

            base.OnSequenceComplete(executionContext);
        }

        /// <summary>
        /// Raised when the activity has been closed by the runtime engine.
        /// </summary>
        /// <param name="provider">The service that provides execution services to the activity. </param>
        protected override void OnClosed(IServiceProvider provider)
        {
            // Drops the per-execution copy once closed, so a later execution starts from a fresh
            // clone of Options.
            RemoveProperty(RuntimeDataProperty);
            base.OnClosed(provider);
        }

        /// <summary>
        /// Called when the activity context is unloaded from memory looking for the ISpinLockService
        /// </summary>
        /// <param name="provider">The service that provides execution services to the activity. </param>
        protected override void OnActivityExecutionContextUnload(IServiceProvider provider)
        {
            // On unload the in-memory lock handle cannot survive (the field is NonSerialized), so
            // it is released here. If the service is not found, only the Dispose step runs.
            FreeTheLock(provider.GetService(typeof(ISpinLockService)) as ISpinLockService);

            base.OnActivityExecutionContextUnload(provider);
        }

        /// <summary>
        /// Frees if the lock if we have acquired (via the execution strategy).
        /// </summary>
        /// <param name="spinLockService">The spin lock service.</param>
        private void FreeTheLock(ISpinLockService spinLockService)
        {
            if (this.myLock != null)
            {
                // Dispose is what releases the lock. Cleanup below needs both the service and
                // RuntimeData, and is skipped when either is missing.
                this.myLock.Dispose();

                // Calling CleanupResources is not required, but appears to be consistent with other activities (see WaitAccessCriteriaActivity.OnContextComplete)
                SimpleSynchronizationOptions options = RuntimeData;
                if ((spinLockService != null) && (options != null))
                {
                    spinLockService.CleanupResources(options.WorkflowScoped, options.LockingCriteria);
                }

                // Cleared so that completion followed by unload does not dispose the same lock
                // twice.
                this.myLock = null;
            }
        }
    }

    #endregion SimpleSynchronizationSequenceActivity

    #region SynchronizationActivity

    /// <summary>
    /// The Simple Synchronization Activity can prevent multiple executions of activities in a sequence.
    /// It ensures that the child activities are executed serially for a specified ID;
    /// However, activities outside the sequence can be executed in parallel using the same ID.
    /// The SimpleSynchronizationActivity will maintain a lock until it is completed, or the specified timeout has been reached.
    /// </summary>
    [HelpTopic(@"Resources\Activities\Simple_Synchronization_Sequence")]
    [CommonWorkflowCategory(CommonCategories.Workflow)]
    [ProxyFor(typeof(SimpleSynchronizationSequenceActivity))]
    [SRDisplayName(SRKeys.SynchronizationActivity_DisplayName)]
    [SRDescription(SRKeys.SynchronizationActivity_Description)]
    [SRBitmap("SimpleSynchronizationActivity")]
    [DefaultProperty(nameof(SimpleSynchronizationSequenceProxy.Options))]
    [CombinedPropertiesSummary(nameof(Options))]
    [ActivityUI(typeof(SynchronizingActivityUI))]
    [Designer(typeof(SimpleSynchronizationSequenceValidator), typeof(LFValidatorBase))]
    public sealed class SimpleSynchronizationSequenceProxy : CompositeActivityProxyEx, ITokenRenamedTarget
    {
        /// <summary>
        /// Serialization key for the Options property.
        /// </summary>
        public const string OptionsPropertyName = "Options";

        /// <summary>
        /// Serialization key for the Messages property.
        /// </summary>
        public const string MessagesToLogPropertyName = "MessagesToLog";

        /// <summary>
        /// Every new proxy gets its own options with the defaults above. The message setter below
        /// changes this instance in place.
        /// </summary>
        private SimpleSynchronizationOptions options = new SimpleSynchronizationOptions();

        /// <summary>
        /// Default constructor.
        /// </summary>
        public SimpleSynchronizationSequenceProxy()
        {
            // Children of this sequence are not published as a separate container.
            PublishChildContainer = false;
        }

        #region Options

        /// <summary>
        /// Gets or sets the options which apply to simple synchronization sequences.
        /// </summary>
        [SRDisplayName(SRKeys.SynchronizationActivity_Options)]
        [EditControl(typeof(SimpleSynchronizationOptionsEditControl), UseDefaultEditControl = false)]
        public SimpleSynchronizationOptions Options
        {
            get { return this.options; }
            set
            {
                // Only a new instance raises a change. Edits made inside the same options object
                // do not go through this setter.
                if (!ReferenceEquals(this.options, value))
                {
                    var original = this.options;
                    this.options = value;
                    OnPropertyChanged(OptionsPropertyName, original, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the messages to log.
        /// </summary>
        /// <value>The messages to log.</value>
        [SRDisplayName(SRKeys.SynchronizationActivity_MessagesToLog)]
        [EditControl(typeof(EditRadioEnumControl), ShowInstructions = false, ConstructorArguments = new object[] { typeof(SimpleSynchronizationSequenceMessages) })]
        [SRCategory("Advanced")]
        public SimpleSynchronizationSequenceMessages MessagesToLog
        {
            get
            {
                return this.options.MessagesToLog;
            }

            set
            {
                // Changes the shared options object in place. Anyone holding the same Options
                // reference sees the new flags.
                if (this.options.MessagesToLog != value)
                {
                    var original = this.options.MessagesToLog;
                    this.options.MessagesToLog = value;
                    OnPropertyChanged(MessagesToLogPropertyName, original, value);
                }
            }
        }

        #endregion Options

        #region IActivityProxyEx methods

        /// <summary>
        /// Gets the property names for this proxy.
        /// </summary>
        /// <returns></returns>
        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            List<string> list = new List<string>(base.GetPropertyNames());
            // The order of these names defines the order the proxy exposes its properties in.
            list.Add(OptionsPropertyName);
            list.Add(MessagesToLogPropertyName);

            return list.AsReadOnly();
        }

        /// <summary>
        /// Resolve the value of the property based on its name
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        public override object GetProperty(string propertyName)
        {
            if (propertyName == OptionsPropertyName)
            {
                return this.Options;
            }
            else if (propertyName == MessagesToLogPropertyName)
            {
                return this.MessagesToLog;
            }
            else
            {
                return base.GetProperty(propertyName);
            }
        }

        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == OptionsPropertyName)
            {
                // A value of the wrong type throws InvalidCastException here. Each known name is
                // still passed on to base.SetProperty.
                this.Options = (SimpleSynchronizationOptions)value;
            }
            else if (propertyName == MessagesToLogPropertyName)
            {
                this.MessagesToLog = (SimpleSynchronizationSequenceMessages)value;
            }

            return base.SetProperty(propertyName, value);
        }

        /// <summary>
        /// Publish the object and its properties to Validation and Xoml serialization.
        /// </summary>
        /// <param name="publisher">The publisher service used to transform the proxy to activity.</param>
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);

            //copy over simple properties that can be modified
            publisher.AssignToProperty(this, OptionsPropertyName, this.options);
        }

        #endregion IActivityProxyEx methods

        #region ITokenRenamedTarget methods

        /// <summary>
        /// Called when a token value is renamed, if the current activity is a ITokenRenamedTarget.
        /// </summary>
        /// <param name="oldName">The old token.</param>
        /// <param name="newName">The new token.</param>
        /// <param name="source">The source (ex. owner) of this target.</param>
        /// <param name="part">The part of the value to replace.</param>
        /// <param name="data">Additional data to use in conjuction with the Part.</param>
        public void OnTokenRenamed(string oldName, string newName,
            IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            bool changed = false;
            string lockingCriteria;

            //lock criteria
            if (ActivityTokenUtil.UpdateNameOfTokens(
                this.options.LockingCriteria,
                oldName,
                newName,
                part,
                data,
                out lockingCriteria))
            {
                // The in-place change bypasses the Options setter, so the refresh below is raised
                // by hand.
                this.options.LockingCriteria = lockingCriteria;
                changed = true;
            }

            if (changed)
            {
                this.NotifyPropertyRefresh(OptionsPropertyName, true, true, true);

                this.Description.RefreshSummary();
            }
        }

        #endregion ITokenRenamedTarget methods

        /// <summary>
        /// Reads the properties.
        /// </summary>
        /// <param name="reader">The reader.</param>
        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);

            // Null version and provider are passed because ReadXml uses neither. The options
            // element must follow the base properties in this order.
            this.options.ReadXml(reader, null, null);
        }

        /// <summary>
        /// Writes the properties.
        /// </summary>
        /// <param name="writer">The writer.</param>
        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);

            // Written after the base properties, matching the read order in ReadProperties.
            this.options.WriteXml(writer, null);
        }

        /// <summary>
        /// Validates the property.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="collection">The collection.</param>
        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            if (propertyName == OptionsPropertyName)
            {
                if (string.IsNullOrEmpty(this.options.LockingCriteria))
                {
                    // Reported as an error here, while at run time an empty key only logs a
                    // warning and runs without a lock.
                    collection.AddError(ActivityWarnings.SynchronizationActivity_ContextIDIsEmpty);
                }

                // The run-time clamp to 10 ms covers designs that skip this check.
                if (this.options.LockingTimeout <= 0)
                {
                    collection.AddError(WER.FormatErrorMessage(ErrorCodes.PropertyCannotBeNegativeOrZero,
                        CommonWorkflowStrings.Timeout));
                }
            }

            base.ValidateProperty(propertyName, collection);
        }
    }

    #endregion SynchronizationActivity
}
