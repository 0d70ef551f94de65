/*
 * Design-time proxy for an activity that starts another workflow, holding the target server
 * options, the chosen workflow reference with its parameters, a synchronous flag and an entry
 * refresh option. Each property setter skips equal values and sends changes through
 * OnPropertyChanged. For a server change, OnPropertyChanged also resets the chosen workflow inside
 * one undo transaction, using the undo manager that Initialize captures and Uninitialize drops.
 * Publish turns the settings into an InvokeWorkflowOptions object and a parameter list for the
 * runtime activity. The token interfaces expose output tokens only in synchronous mode and rewrite
 * input parameter expressions when a referenced token is renamed, while ReadProperties and
 * WriteProperties persist the settings in a fixed element order.
 */
using System;
using System.Text;
using System.Globalization;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Obnevio.ComponentModel;
using Obnevio.Workflow;   // Base types
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.Activities.InvokeWorkflow;

namespace Obnevio.Workflow.Activities.InvokeWorkflow
{
    /// <summary>
    /// This activity allows the user to invoke another workflow.
    /// </summary>
    [ProxyFor(typeof(SyncableInvokeWorkflowActivity))]
    [SRDisplayName("InvokeWorkflowActivity_Name")]
    [SRDescription("InvokeWorkflowActivity_Desc")]
    [CommonWorkflowCategory("CategoryWorkflow")]
    [SRBitmap("invokeWorkflow")]
    [DefaultProperty("Workflow")]
    [HelpTopic("Invoke Workflow")]
    [Designer(typeof(InvokeWorkflowValidator), typeof(LFValidatorBase))]
    [CombinedPropertiesSummary("ProfileId", InvokeWorkflowActivityProxy.WorkflowPropertyName, InvokeWorkflowActivityProxy.IsSynchronousPropertyName, InvokeWorkflowActivityProxy.EntryRefreshPropertyName)]
    public class InvokeWorkflowActivityProxy : SingleEntryActivityProxy, IManageTokens, ITokenRenamedSource, ITokenRenamedTarget
    {
        #region "Constants"

        /// <summary>
        /// Constant for xml tag "WorkflowServerName".
        /// </summary>
        internal const string WorkflowServerNamePropertyName = "WorkflowServerName";

        /// <summary>
        /// Constant for xml tag "Workflow".
        /// </summary>
        internal const string WorkflowPropertyName = "Workflow";

        /// <summary>
        /// Constant for xml tag "IsSynchronous".
        /// </summary>
        internal const string IsSynchronousPropertyName = "IsSynchronous";

        /// <summary>
        /// Constant for xml tag "EntryRefresh".
        /// </summary>
        protected const string EntryRefreshPropertyName = "EntryRefresh";

        #endregion

        #region "Fields"

        /// <summary>
        /// Starts as a fresh options object rather than null; Publish, validation and
        /// IsWorkflowIdValid read its members directly, and ReadProperties fills this same instance
        /// in place instead of going through the setter.
        /// </summary>
        private InvokeServerOptions serverToInvoke = new InvokeServerOptions();

        /// <summary>
        /// Null until a workflow is picked; Publish, the token code and validation all treat null
        /// as no workflow selected.
        /// </summary>
        private InvokeWorkflowReference workflow = null;
        private bool isSynchronous = false;
        /// <summary>
        /// Holds default(EntryRefreshOption) until set; ReadProperties only overwrites it when an
        /// EntryRefresh element is present.
        /// </summary>
        private EntryRefreshOption entryRefreshOption;
        /// <summary>
        /// Set by Initialize and cleared by Uninitialize; because it is weak, this proxy does not
        /// keep the workflow's undo manager from being collected.
        /// </summary>
        private WeakReference workflowUndoManager;

        #endregion

        #region "Constructors"

        /// <summary>
        /// Create an instance of the <see cref="InvokeWorkflowActivityProxy"/> class.
        /// </summary>
        public InvokeWorkflowActivityProxy()
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Server name.
        /// </summary>
        [SRDisplayName("InvokeWorkflowActivity_WorkflowServer_Name")]
        [Sortable(30)]
        [EditControl(typeof(WorkflowServerEditControl), false)]
        [SRCategory("Advanced")]
        public InvokeServerOptions WorkflowServerName
        {
            get
            {
                return this.serverToInvoke;
            }
            set
            {
                // Equal values return early, so a no-op assignment raises no change notification
                // and no undo entry.
                if (this.serverToInvoke != value)
                {
                    InvokeServerOptions oldValue = this.serverToInvoke;
                    this.serverToInvoke = value;
                    // Goes through the overridden OnPropertyChanged, which for this property also
                    // replaces the selected workflow with a reference that keeps only its name.
                    this.OnPropertyChanged(WorkflowServerNamePropertyName, oldValue, value);
                }
            }
        }

        /// <summary>
        /// Workflow property.
        /// </summary>
        [SRDisplayName("InvokeWorkflowActivity_Workflow_Name")]
        [EditControl(typeof(WorkflowEditControl), false)]
        [Sortable(40)]
        [InvokeWorkflowSummary]
        public InvokeWorkflowReference Workflow
        {
            get
            {
                return this.workflow;
            }
            set
            {
                if (this.workflow != value)
                {
                    InvokeWorkflowReference oldWorkflow = this.workflow;
                    this.workflow = value;
                    this.OnPropertyChanged(WorkflowPropertyName, oldWorkflow, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether 'IsSynchronous' is set to true or false.
        /// </summary>
        [SRDisplayName("InvokeWorkflowActivity_SyncMode_Name")]
        [Sortable(50)]
        [EditControl(typeof(Obnevio.UI.EditPanel.EditCheckboxControl), false, ShowInstructions = false)]
        [SRInstructions("SyncModeOptions_Synchronous")]
        [SRBooleanSummary("InvokeWorkflow_IsSynchronous")]
        public bool IsSynchronous
        {
            get
            {
                return this.isSynchronous;
            }
            set
            {
                if (this.isSynchronous != value)
                {
                    bool oldValue = this.isSynchronous;
                    this.isSynchronous = value;
                    this.OnPropertyChanged(IsSynchronousPropertyName, oldValue, value);
                }
            }
        }

        /// <summary>
        /// Gets the sync mode that will be used during workflow invocation.
        /// </summary>
        [Browsable(false)]
        public SyncModeOptions SyncMode
        {
            get
            {
                // Derived purely from IsSynchronous: false maps to Asynchronous and true to
                // Synchronous.
                return !this.IsSynchronous ? SyncModeOptions.Asynchronous : SyncModeOptions.Synchronous;
            }
            private set
            {
                // Used only by ReadProperties; any value other than Synchronous becomes false, and
                // the assignment passes through the IsSynchronous setter and its change
                // notification.
                IsSynchronous = value == SyncModeOptions.Synchronous ? true : false;
            }
        }

        /// <summary>
        /// Gets the entry passed by the current context.
        /// </summary>
        [SRDisplayName("InvokeWorkflowActivity_PassedEntry_Name")]
        [Sortable(60)]
        [BindingTarget(true)]
        [EditControl(typeof(Obnevio.Workflow.UI.EntryInformationEditControl), UseDefaultEditControl = false)]
        public override EntryInformation82 EntryInformation
        {
            get
            {
                // Always null, so this proxy never supplies an entry of its own; the property is a
                // binding target and is checked in ValidateProperty.
                return null;
            }
        }

        /// <summary>
        /// Gets or sets the EntryRefreshOption.
        /// </summary>
        [SRDisplayName("InvokeWorkflowActivity_EntryRefresh_Name")]
        [Sortable(70)]
        [EditControl(typeof(Obnevio.UI.EditPanel.EditRadioEnumControl), UseDefaultEditControl = false, ConstructorArguments = new Object[] { typeof(EntryRefreshOption) })]
        [SRCategory("Advanced")]
        [EnumSummary(typeof(EntryRefreshOption), new object[] { EntryRefreshOption.DoNotRefreshEntry, EntryRefreshOption.RefreshEntryAlways }, Format = "• {0}")]
        public EntryRefreshOption EntryRefresh
        {
            get
            {
                return this.entryRefreshOption;
            }
            set
            {
                if (this.entryRefreshOption != value)
                {
                    EntryRefreshOption oldValue = this.entryRefreshOption;
                    this.entryRefreshOption = value;
                    this.OnPropertyChanged(EntryRefreshPropertyName, oldValue, value);
                }
            }
        }

        /// <summary>
        /// Gets the name and machine of the server the current workflow is on.
        /// </summary>
        [Browsable(false)]
        public string CurrentWorkflowServer
        {
            get
            {
                WorkflowApplication application = WorkflowApplication.Default;
                // Returns the registration's string form, or null when there is no default
                // application or it has no registration.
                if (application != null && application.Registration != null)
                    return application.Registration.ToString();
                else
                    return null;
            }
        }

        /// <summary>
        /// Gets or sets a flag to indicate resolution errors should be treated as warnings.
        /// </summary>
        protected override bool TreatProfileErrorAsWarning
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets the Undo manager for the workflow.
        /// </summary>
        protected IUndo<UndoOperation> UndoManager
        {
            get
            {
                // Null before Initialize, after Uninitialize, or once the undo manager has been
                // collected, so callers check for null on each use.
                if (this.workflowUndoManager != null && this.workflowUndoManager.IsAlive)
                    return (IUndo<UndoOperation>)this.workflowUndoManager.Target;
                else
                    return null;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the value of the specified property.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>Property value.</returns>
        public override object GetProperty(string propertyName)
        {
            // Names are matched by exact, case-sensitive string equality; any other name falls
            // through to the base class.
            if (propertyName == WorkflowServerNamePropertyName)
                return this.WorkflowServerName;
            else if (propertyName == WorkflowPropertyName)
                return this.Workflow;
            else if (propertyName == IsSynchronousPropertyName)
                return this.IsSynchronous;
            else if (propertyName == EntryRefreshPropertyName)
                return this.EntryRefresh;

            return base.GetProperty(propertyName);
        }

        /// <summary>
        /// Sets the value of the specified property.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="value">Value of the property.</param>
        /// <returns>True if the name matches a known property.</returns>
        public override bool SetProperty(string propertyName, object value)
        {
            // The value is cast to the property's type, so it must already be that type; a null
            // value for IsSynchronous cannot be unboxed to bool and throws.
            if (propertyName == WorkflowServerNamePropertyName)
                this.WorkflowServerName = (InvokeServerOptions)value;
            else if (propertyName == WorkflowPropertyName)
                this.Workflow = (InvokeWorkflowReference)value;
            else if (propertyName == IsSynchronousPropertyName)
                this.IsSynchronous = (bool)value;
            else if (propertyName == EntryRefreshPropertyName)
                this.EntryRefresh = (EntryRefreshOption)value;
            else
                return base.SetProperty(propertyName, value);

            return true;
        }

        /// <summary>
        /// Gets a list of well-known property names.
        /// </summary>
        /// <returns>A list of property names.</returns>
        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            // Starts from the base list and appends this class's four names in the same order that
            // GetProperty checks them.
            List<string> names = new List<string>(base.GetPropertyNames());
            names.Add(WorkflowServerNamePropertyName);
            names.Add(WorkflowPropertyName);
            names.Add(IsSynchronousPropertyName);
            names.Add(EntryRefreshPropertyName);

            return names.AsReadOnly();
        }

        /// <summary>
        /// Publish to the activity.
        /// </summary>
        /// <param name="publisher">Publish object.</param>
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            // Base publishing runs first, and the invocation settings are then assigned through
            // the same publisher.
            base.Publish(publisher);

            // determine workflow id, if selected workflows point to local machine
            int workflowId = this.Workflow != null && IsWorkflowIdValid() ? this.Workflow.WorkflowId : -1;

            InvokeServerOptions workflowServerNameProxy = WorkflowServerName;

            // An empty machine name stands for the current server; otherwise the stored specific
            // server name is passed as is, even if it is null or empty.
            string machineName = workflowServerNameProxy.UseCurrentServer ? string.Empty : workflowServerNameProxy.SpecificServerName;

            // The workflow id is -1 when no workflow is selected or IsWorkflowIdValid rejects it,
            // and the name is null when no workflow is selected; SyncMode turns the IsSynchronous
            // flag into the enum that the options take.
            InvokeWorkflowOptions options = new InvokeWorkflowOptions(machineName, workflowId, this.Workflow != null ? this.Workflow.WorkflowName : null, this.SyncMode, this.EntryRefresh);

            options.InvokingRuleName = this.DisplayName;

            // Options are published even with no workflow selected, carrying the -1 id and a null
            // name in that case.
            publisher.AssignToProperty(this, "Options", options);

            // Scenario: runtime parameters for the invoked workflow
            if (this.workflow != null && this.workflow.Parameters != null)
            {
                // Every parameter of the reference is wrapped one-to-one, whatever its style.
                WorkflowUserParameters userParameters = new WorkflowUserParameters();
                foreach (IWorkflowParameter parameter in workflow.Parameters)
                {
                    WorkflowUserParameter userParameter = new WorkflowUserParameter(parameter);
                    userParameters.Add(userParameter);
                }
                // Parameters is assigned only when at least one parameter exists, so an empty list
                // leaves it unset.
                if (userParameters.Count > 0)
                    publisher.AssignToProperty(this, "Parameters", userParameters);
            }
        }

        /// <summary>
        /// Performs tasks when this proxy is added to a workflow.
        /// </summary>
        /// <param name="workflow">workflow.</param>
        public override void Initialize(IWorkflow workflow)
        {
            base.Initialize(workflow);

            // Captures the workflow's undo manager weakly; OnPropertyChanged can group a server
            // change into one undo transaction only after this has run.
            workflowUndoManager = new WeakReference(workflow.UndoManager);
        }

        /// <summary>
        /// Performs tasks when this proxy is being removed from a workflow.
        /// </summary>
        /// <param name="workflow">workflow.</param>
        public override void Uninitialize(IWorkflow workflow)
        {
            base.Uninitialize(workflow);

            // After removal, UndoManager returns null, so later server changes are applied without
            // undo recording.
            workflowUndoManager = null;
        }

        #endregion

        #region IManageTokens Members

        /// <summary>
        /// Gets all tokens that are managed by this proxy.
        /// </summary>
        /// <param name="culture">Current workflow CultureInfo.</param>
        /// <returns>All tokens that are managed.</returns>
        public IEnumerable<Token> GetManagedTokens(CultureInfo culture)
        {
            // Tokens are rebuilt on every call from the current workflow selection and sync mode;
            // nothing is cached.
            List<Token> tokens = new List<Token>();

            if (this.Workflow != null && this.Workflow.Parameters != null && this.SyncMode == SyncModeOptions.Synchronous)
            {
                foreach (IWorkflowParameter wp in this.Workflow.Parameters)
                {
                    // Only OutputRuntime parameters yield tokens, each typed as string and flagged
                    // multivalue when the parameter is multivalued; other styles are skipped.
                    if (wp.Style == ParameterStyle.OutputRuntime)
                    {
                        tokens.Add(new Token(SafeName,
                            wp.TokenName,
                            typeof(string),
                            null, false, wp.TokenTags,
                            wp.IsMultivalued ? TokenMetaFlags.IsMultivalue : TokenMetaFlags.None));
                    }
                }
            }

            // Example: synchronous mode with two OutputRuntime parameters returns five tokens, the
            // two outputs followed by the completed, duration and termination reason tokens;
            // asynchronous mode returns an empty list.
            if (this.SyncMode == SyncModeOptions.Synchronous)
            {
                // Token names come from localized resources in the given culture, and the three
                // tokens are typed bool, TimeSpan and string respectively.
                tokens.Add(new Token(SafeName, Resources.ResourceManager.GetString("SyncInvokeToken_InvokedWorkflowCompleted", culture), typeof(bool), null, false, TokenMetaTypes.InvokeCompletionStatus));
                tokens.Add(new Token(SafeName, Resources.ResourceManager.GetString("SyncInvokeToken_InvokedWorkflowDuration", culture), typeof(TimeSpan), null, false, TokenMetaTypes.InvokeWorkflowDuration));
                tokens.Add(new Token(SafeName, Resources.ResourceManager.GetString("SyncInvokeToken_InvokedWorkflowTerminationReason", culture), typeof(string), null, false, TokenMetaTypes.InvokeWorkflowFailureMessage));
            }

            return tokens;
        }

        #endregion

        #region Interitance

        #region ITokenRenamedTarget Members

        /// <summary>
        /// Rewrites token references inside InputVariable parameter values after a token rename,
        /// building a new parameter list because changed parameters are replaced by clones rather
        /// than edited in place.
        /// </summary>
        void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            if (this.Workflow != null && this.Workflow.Parameters != null)
            {
                // Tracks whether any parameter was cloned, so the refresh and revalidation below
                // run only when something changed.
                bool workflowChanged = false;
                List<IWorkflowParameter> parameters = new List<IWorkflowParameter>();
                foreach (IWorkflowParameter parameter in this.Workflow.Parameters)
                {
                    if (parameter.Style == ParameterStyle.InputVariable)
                    {
                        bool parameterChanged = false;
                        // Requires Value to be non-null for InputVariable parameters; the new
                        // array keeps the same length and index positions as the old one.
                        string[] newValue = new string[parameter.Value.Length];
                        for (int i = 0; i < parameter.Value.Length; i++)
                        {
                            string updatedExpression;
                            // Entries that UpdateNameOfTokens does not change are copied as is.
                            // For example, with three values where only the second refers to the
                            // renamed token, the first and third stay the same and the second is
                            // rewritten.
                            if (ActivityTokenUtil.UpdateNameOfTokens(parameter.Value[i], oldName, newName, part, data, out updatedExpression))
                            {
                                newValue[i] = updatedExpression;
                                parameterChanged = true;
                            }
                            else
                            {
                                newValue[i] = parameter.Value[i];
                            }
                        }

                        if (parameterChanged)
                        {
                            // Clone yields a parameter whose Value is the rewritten array, leaving
                            // the original parameter object untouched.
                            parameters.Add(parameter.Clone("Value", newValue));
                            workflowChanged = true;
                        }
                        else
                        {
                            parameters.Add(parameter);
                        }
                    }
                    else
                    {
                        // Parameters of any other style are kept in their original positions, so
                        // parameter order is preserved.
                        parameters.Add(parameter);
                    }
                }
                // Reassigned even when nothing changed; this writes onto the existing reference,
                // so the Workflow setter and its change notification are not triggered.
                this.Workflow.Parameters = parameters.AsReadOnly();
                if (workflowChanged)
                {
                    // Because the setter is bypassed, the property refresh, summary refresh and
                    // validation refresh are issued here by hand.
                    this.NotifyPropertyRefresh(WorkflowPropertyName, false, false, true);
                    this.Description.RefreshSummary();
                    this.RefreshPropertyValidationErrors(WorkflowPropertyName);
                }
            }
        }

        #endregion

        #region ITokenRenamedSource Members

        /// <summary>
        /// Supplies renamed output tokens only when Workflow changes from one reference to another,
        /// comparing the output parameters of the old and new references.
        /// </summary>
        IEnumerable<RenamedToken> ITokenRenamedSource.GetRenamedTokens(string propertyName, object oldValue, object newValue)
        {
            if (propertyName == WorkflowPropertyName)
            {
                // Selecting a workflow for the first time or clearing it yields no renames, and
                // the result is null rather than an empty sequence.
                if (oldValue != null && newValue != null)
                {
                    return ActivityTokenUtil.GetRenamedTokens(this, ((InvokeWorkflowReference)oldValue).Parameters.ExtractOutputParameters(), ((InvokeWorkflowReference)newValue).Parameters.ExtractOutputParameters());
                }
            }

            return null;
        }

        #endregion

        #region Overrides of ActivityProxyBase

        /// <summary>
        /// Method invoked when a property value changes, for descendent classes to override.
        /// </summary>
        /// <param name="property">Name of the property that has changed.</param>
        /// <param name="oldValue">Old value.</param>
        /// <param name="newValue">New value.</param>
        protected override void OnPropertyChanged(string property, object oldValue, object newValue)
        {
            // Only a WorkflowServerName change takes the special path; every other property goes
            // straight to the base notification.
            if (property == WorkflowServerNamePropertyName)
            {
                if (this.UndoManager != null)
                {
                    // Opens a transaction so that the server change and the workflow reset below
                    // undo as a single step.
                    this.UndoManager.BeginTransaction();
                }

                // Scenario: When change invoke server option, update the workflow. 
                // If the workflow to invoke doesn't live in selected machine, it has to be reset.
                InvokeWorkflowReference oldWorkflow = this.Workflow;
                // With no workflow selected, nothing is reset and no extra undo entry is added.
                if (oldWorkflow != null)
                {
                    // Writes the field directly, skipping the Workflow setter and its
                    // notification; only WorkflowName is copied onto the fresh reference.
                    this.workflow = new InvokeWorkflowReference();
                    this.workflow.WorkflowName = oldWorkflow.WorkflowName;
                }

                if (this.UndoManager != null && oldWorkflow != this.Workflow)
                {
                    // Records the old reference under the Workflow property, because the direct
                    // field write above produced no undo entry of its own.
                    this.UndoManager.Add(UndoOperation.PropertyChanged, new UndoDataForPropertyChanged(this, WorkflowPropertyName, oldWorkflow));
                }

                // The base notification for the server property runs inside the transaction, after
                // the workflow reset.
                base.OnPropertyChanged(property, oldValue, newValue);
                // Refreshes the Workflow property in the UI, because its value changed without
                // going through its setter.
                this.NotifyPropertyRefresh(WorkflowPropertyName, false, true, true);

                if (this.UndoManager != null)
                {
                    // The transaction description combines the server property's display name with
                    // this activity's display name.
                    string undoDescription = string.Format(Resources.UndoTransaction_PropertyChanged, Resources.InvokeWorkflowActivity_WorkflowServer_Name, this.DisplayName);
                    this.UndoManager.EndTransaction(undoDescription);
                }
            }
            else
            {
                base.OnPropertyChanged(property, oldValue, newValue);
            }
        }
        #endregion

        /// <summary>
        /// Reads this object from the given reader.
        /// </summary>
        /// <param name="reader">XmlReader.</param>
        protected override void ReadProperties(System.Xml.XmlReader reader)
        {
            // After the base properties, elements are read in a fixed order: server, workflow,
            // sync mode, then an optional entry refresh, matching WriteProperties. Workflow and
            // SyncMode are assigned through their setters, so change notifications can fire while
            // loading.
            base.ReadProperties(reader);

            // Property WorkflowServerName
            if (reader.Name == WorkflowServerNamePropertyName || reader.Name == "WorklfowServerName") // added because of typo error
            {
                // Either tag name holds a plain server string; "localhost" in any casing is read
                // as the current server and clears the specific name.
                string serverName = reader.ReadElementContentAsString();
                if (string.Equals(serverName, "localhost", StringComparison.OrdinalIgnoreCase))
                {
                    serverToInvoke.UseCurrentServer = true;
                    serverToInvoke.SpecificServerName = String.Empty;
                }
                else
                {
                    serverToInvoke.UseCurrentServer = false;
                    serverToInvoke.SpecificServerName = serverName;
                }
            }
            else if (reader.Name == "InvokeServer")
            {
                // The InvokeServer element is parsed by the options object itself; if neither
                // server element is present, the existing server options are left unchanged.
                serverToInvoke.ReadXml(reader);
            }

            // Property Workflow
            this.Workflow = InvokeWorkflowReference.ReadXml(reader, WorkflowPropertyName);

            // Property SyncMode
            this.SyncMode = Obnevio.Serialization.XmlUtility.ReadElementContentAsEnum<SyncModeOptions>(reader);

            // Property EntryRefresh
            if (reader.IsStartElement(EntryRefreshPropertyName))
                this.EntryRefresh = Obnevio.Serialization.XmlUtility.ReadElementContentAsEnum<EntryRefreshOption>(reader, EntryRefreshPropertyName, EntryRefreshOption.UseServerDefault);
        }

        /// <summary>
        /// Writes this object to the writer.
        /// </summary>
        /// <param name="writer">XmlWriter.</param>
        protected override void WriteProperties(System.Xml.XmlWriter writer)
        {
            // Write order mirrors the read order, and the server is always written through
            // InvokeServerOptions.WriteXml rather than as the plain string that ReadProperties
            // also accepts.
            base.WriteProperties(writer);

            // Property WorkflowServerName
            serverToInvoke.WriteXml(writer);

            // Property Workflow
            InvokeWorkflowReference.WriteXml(this.Workflow, writer, WorkflowPropertyName);

            // Property SyncMode
            Obnevio.Serialization.XmlUtility.WriteElementString(writer, "SyncModeOptions", this.SyncMode);

            // Property EntryRefresh
            Obnevio.Serialization.XmlUtility.WriteElementString(writer, EntryRefreshPropertyName, this.EntryRefresh);
        }

        /// <summary>
        /// Validates the properties of this instance, adding errors to the collection if an error is found.
        /// </summary>
        /// <param name="propertyName">Name of the property to validate.</param>
        /// <param name="collection">Collection of validation errors.</param>
        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            // Base validation runs first, and for EntryInformation the collection may then be
            // cleared below.
            base.ValidateProperty(propertyName, collection);

            // for entry information we'll compare against the activity to see whether it is a schedulable workflow
            // if the condition is satisfied, then we intend to clear any other errors for this property
            if (propertyName == "EntryInformation")
            {
                // Clearing needs no binding on EntryInformation, a schedulable root activity and
                // an ActivityValidationErrorCollection; ClearErrors then applies to the whole
                // collection passed in.
                ActivityBindingProxy binding = this.GetBinding("EntryInformation");
                if (binding == null)
                {
                    ISchedulable sc = this.RootActivity as ISchedulable;
                    if (sc != null)
                    {
                        if (sc.IsSchedulable && collection as ActivityValidationErrorCollection != null)
                        {
                            ActivityValidationErrorCollection errorCollection = (ActivityValidationErrorCollection)collection;
                            errorCollection.ClearErrors();
                        }
                    }
                }
            }

            if (propertyName == WorkflowServerNamePropertyName)
            {
                // The synchronous check and the workflow check both read the server choice, so
                // both are revalidated whenever the server is validated.
                this.RefreshPropertyValidationErrors(InvokeWorkflowActivityProxy.IsSynchronousPropertyName);
                this.RefreshPropertyValidationErrors(InvokeWorkflowActivityProxy.WorkflowPropertyName);
            }

            if (propertyName == IsSynchronousPropertyName && this.SyncMode == SyncModeOptions.Synchronous)
            {
                // Synchronous mode is rejected when a specific, non-empty server name is set
                // without UseCurrentServer; a specific name of "localhost" is rejected too.
                if (!serverToInvoke.UseCurrentServer && !String.IsNullOrEmpty(serverToInvoke.SpecificServerName))
                {
                    collection.AddError(Obnevio.Workflow.WorkflowErrors.InvokeWorkflow_ValidationError_InvalidMachine);
                }
            }

            if (propertyName == WorkflowPropertyName)
            {
                // A workflow counts as missing when there is no reference or its name is null or
                // empty, even if an id is present.
                if (this.Workflow == null || String.IsNullOrEmpty(this.Workflow.WorkflowName))
                {
                    collection.AddError(Obnevio.Workflow.ActivityWarnings.Validation_MustBeSpecified,
                    new object[] { Resources.InvokeWorkflowActivity_Workflow_Name.ToLowerInvariant() });
                }
            }
        }

        /// <summary>
        /// Returns false only when the target is the current server (by flag or a "localhost"
        /// name), the root is a SequentialWorkflowActivityProxy, and the editor machine of its
        /// current version differs from the machine running this code; every other case returns
        /// true.
        /// </summary>
        private bool IsWorkflowIdValid()
        {
            if (serverToInvoke.UseCurrentServer || String.Equals(serverToInvoke.SpecificServerName, "localhost", StringComparison.OrdinalIgnoreCase))
            {
                //If the workflow invokes another workflow in the same VID, we would compare the workflow is in current environment.
                //This check is added for TFS ticket #10390 to fix. BugNo.L1-35202-76658
                SequentialWorkflowActivityProxy rootActivityProxy = this.RootActivity as SequentialWorkflowActivityProxy;
                if (rootActivityProxy != null)
                {
                    // Assumes the version history, its current version and the editor machine are
                    // all non-null.
                    string currentMachineName = rootActivityProxy.MetadataStore.VersionHistory.CurrentVersion.EditorMachine;
                    // Example: a workflow last edited on one machine, opened on another and
                    // targeting the current server gets false here, so Publish sends -1 as the id
                    // but still sends the workflow name.
                    if (!currentMachineName.Equals(System.Environment.MachineName, StringComparison.OrdinalIgnoreCase))
                        return false;
                }
            }
            return true;
        }

        #endregion
    }
}
