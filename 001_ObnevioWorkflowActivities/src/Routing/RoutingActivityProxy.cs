/*
 * Turns one designer-level "route entry" step into the run-time activities that carry it out, and
 * keeps its settings valid, persisted and in step with renames. All user settings live in a single
 * RoutingActivityOptions object. Property setters and rename handlers usually replace that object
 * with an edited clone, so change notifications see distinct old and new values. Publish expands
 * the step into dynamic child activities named from SafeName plus fixed suffixes: field retrieval,
 * user or group lookup, tags, template, move, emails, a wait with optional timed escalations, and
 * shortcut cleanup. User-facing tokens in every text setting go through TranslateTokens, which
 * rewrites them against dynamicTokenMap and the child activity names. PublishMoveEntry stores
 * moveEntryProxy and PublishWaitActivity reads it, so the move must be published before the wait
 * within one Publish call.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Obnevio;
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Collections;
using Obnevio.UI.Properties;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Design;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.Conditions;
using Obnevio.Workflow.UI;
using Obnevio.Workflow.Activities.Condition;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.Conditions.Proxies;
using Obnevio.Workflow.Activities.AssignTemplate;
using Obnevio.Workflow.Activities.Email;
using Obnevio.Workflow.Activities.AssignTag;
using Obnevio.Workflow.Activities.MoveEntry;
using Obnevio.Workflow.Activities.LookupUser;
using Obnevio.Workflow.Activities.ForEach;
using Obnevio.Workflow.Activities.RetrieveFieldValue;
using Obnevio.Workflow.Activities.DeleteAllShortcuts;
using Obnevio.Workflow.Activities.DownloadEntry;
using Obnevio.Workflow.Activities.Exceptions;
using Obnevio.Workflow.Activities.Escalation;

namespace Obnevio.Workflow.Activities.Routing
{
    /// <summary>
    /// Design-time proxy for RoutingSequence. The attributes supply the display name, description,
    /// category, bitmap, help topic, collapsed UI and validator designer, and a summary that
    /// combines ProfileId with RoutingOptions. The interfaces let the step expose attached-property
    /// ids, build conditions, take part in binding validation and token renaming, and act as a
    /// service provider.
    /// </summary>
    [ProxyFor(typeof(RoutingSequence))]
    [SRDisplayName("RoutingActivity_Name")]
    [SRDescription("RoutingActivity_Desc")]
    [CommonWorkflowCategory("CategoryRouting")]
    [SRBitmap("routeToFolder")]
    [DefaultProperty(RoutingActivityProxy.RoutingOptionsPropertyName)]
    [HelpTopic("Route Entry to Folder")]
    [ActivityUI(typeof(CollapsedCompositeActivityUI))]
    [Designer(typeof(RoutingActivityValidator), typeof(LFValidatorBase))]
    [CombinedPropertiesSummary("ProfileId", RoutingActivityProxy.RoutingOptionsPropertyName)]
    public class RoutingActivityProxy : SingleEntryCompositeActivityProxy, ISubscription, IExtendedConditionExFactory, IConditionExFactory, IAttachedPropertyActivity<WorkflowFolderMap>,
        IAttachedPropertyActivity<WorkflowTrusteeDirectory>,
        IAttachedPropertyActivity<WorkflowTrusteeReference>, ISupportBindingValidation, IConditionalActivityProxy, ISupportAdvancedReachability,
        IAdditionalAttachedProperty<EmailServerReference>, IReassignAttachedProperties<EmailServerReference>,
        IManageTokens, ITokenRenamedTarget, IServiceProvider
    {       
        #region Const internal fields
        //Generally, major naming changes that could break conversion should be avoided.
        //Invisible to the user, the backward compatability is high risk/low reward

        public const string RoutingOptionsPropertyName = "RoutingOptions";

        /// <summary>
        /// Token names that TranslateTokens recognises through dynamicTokenMap. Each key constant
        /// is rewritten to a Value_ constant, qualified by the activity that produces it (see
        /// InitializeDynamicTokenMap). The current-user constant serves as both key and value.
        /// </summary>
        private const string DynamicToken_CurrentUserWorkingFolder = "Current User_Working Folder";
        private const string DynamicToken_FolderMapping = "Folder Mapping";
        private const string DynamicToken_Value_UserWorkingFolder = "User_Working Folder";
        private const string DynamicToken_Value_GroupWorkingFolder = "Group_Working Folder";
        private const string DynamicToken_GroupWorkingFolder = "GroupWorkingFolder";
        private const string DynamicToken_UserWorkingFolder = "UserWorkingFolder";

        /// <summary>
        /// Suffixes appended to SafeName to name each dynamic child created during Publish.
        /// Prefixing with SafeName keeps the children of two routing steps in one workflow from
        /// sharing a name.
        /// </summary>
        private const string RetrieveFieldValueDisplayName = "_RetrieveFieldValue";
        private const string LookupUserDisplayName = "_LookupUser";
        private const string ForEachUserDisplayName = "_ForEachUser";
        private const string ForEachUserChildContainerDisplayName = "_ForEachUserChildContainer";
        private const string SetTemplateDisplayName = "SetTemplate";
        private const string SetFieldsDisplayName = "SetFields";
        private const string SetTagsDisplayName = "SetTags";
        private const string DeleteShortcutDisplayName = "DeleteShortcut";
        private const string MoveEntryDisplayName = "MoveEntry";
        private const string DeleteShortcutsDisplayName = "DeleteShortcuts";
        private const string EmailDisplayName = "Email";

        //Conversion Requirement!
        private const string WhileActivityLoopControlVariable = "_LoopCondition";
        private const string WhileActivitySetConditionMethod = "_SetLoopCondition";

        //Conversion Requirement!
        private const string RepeatActivityDisplayName = "_LoopTillRouted";
        /// <summary>
        /// Holds the same text as RepeatActivityDisplayName, so RepeatActivityName and
        /// WaitTillRoutedActivityName produce the same child name.
        /// </summary>
        private const string WaitUntilEntryStateIs = "_LoopTillRouted";

        //Conversion Requirement!
        private const string SubscribeToEntryDisplayName = "_SubscribeToEntry";

        //Conversion Requirement!
        private const string EscalationSequenceDisplayName = "_Event_";
        /// <summary>
        /// Name parts for the escalation tree built in PublishWaitActivity. The main sequence gets
        /// EscalationSequenceActivityName + "_MS". Timers and their emails get "_TS_n" and
        /// "_Email_n", where n is the 1-based count of scheduled emails. With SafeName "Route1",
        /// the second timer is named "Route1_Event__TS_2".
        /// </summary>
        private const string EscalationMainSequence = "_MS";
        private const string EscalationTimerSequence = "_TS_{0}";
        private const string EscalationSequenceEmail = "_Email_{0}";

        #endregion

        /// <summary>
        /// Uses the virtual CreateOptions, so a subclass's default options are in place from
        /// construction. Subscribing to safe-name changes of any activity is what makes
        /// OnAnyActivitySafeNameChanged fire, so conditions that reference other activities can
        /// follow renames. The token map is built here from the current SafeName and rebuilt later
        /// whenever that name may have moved.
        /// </summary>
        public RoutingActivityProxy()
        {
            this.routingOptions = this.CreateOptions();
            this.SubscribeToAnyActivitySafeNameChanged = true;
            this.InitializeDynamicTokenMap();
        }

        #region Properties

        /// <summary>
        /// Holds every user setting of the step; validation requires ProfileId to be set. Callers
        /// inside this class change it by cloning, editing the clone and assigning it back. Editing
        /// the current instance in place raises no notification and leaves the root summary stale.
        /// </summary>
        [SRDisplayName("RoutingActivity_RoutingOptions_Name")]
        [Sortable(100)]
        [PropertyDependency("ProfileId", PropertyDependencyRequirement.MustBeSet)]
        public RoutingActivityOptions RoutingOptions
        {
            get
            {
                return this.routingOptions;
            }
            set
            {
                // Reference comparison only. Reassigning the same instance, even after editing it,
                // neither raises the change nor refreshes the root summary.
                if (this.routingOptions != value)
                {
                    RoutingActivityOptions oldValue = this.routingOptions;
                    this.routingOptions = value;
                    this.OnPropertyChanged(RoutingActivityProxy.RoutingOptionsPropertyName, oldValue, value);
                    this.RefreshRootSummary();
                }
            }
        }

        /// <summary>
        /// Exposed only as a bindable token source for the routed entry. It has no value of its
        /// own: PublishBinding and PublishToken redirect anything bound to it onto the move child's
        /// OutputEntry.
        /// </summary>
        [SRDisplayName("RoutedEntryDisplayName")]
        [SRPropertyToken("RoutedEntryToken",
            IsParentToken = true,
            VisibleToSelf = true,
            MetaTypes = TokenMetaTypes.Entry)]
        [Browsable(false)]
        [BindingSource(true)]
        public EntryInformation82 RoutedEntry
        {
            get { return null; }
        }

        /// <summary>
        /// The entry associated with this operation; bindable
        /// </summary>
        [Sortable(200)]
        [SRDisplayName("RoutingActivity_EntryPropertyName")]
        [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [BindingTarget(true)]
        [EditControl(typeof(EntryInformationEditControl), UseDefaultEditControl = false)]
        public override EntryInformation82 EntryInformation
        {
            // Overridden only to attach the binding, refresh and edit-control attributes; storage
            // stays in the base class.
            get { return base.EntryInformation; }
            set { base.EntryInformation = value; }
        }

        /// <summary>
        /// Token source for the destination folder. Like RoutedEntry it has no value; publishing
        /// redirects it to the move child's ParentFolder.
        /// </summary>
        [SRDisplayName("RoutedEntryDestination")]
        [SRPropertyToken("RoutedDestinationToken",
            IsParentToken = true,
            MetaTypes = TokenMetaTypes.Entry | TokenMetaTypes.FolderPaths,
            VisibleToSelf = true)]
        [Browsable(false)]
        [BindingSource(true)]
        public EntryInformation82 RoutingFolder
        {
            get { return null; }
        }
                #region IAttachedPropertyActivity<WorkflowFolderMap> Members

        /// <summary>
        /// The folder-map attached property is stored as the custom mapping id inside the options.
        /// The setter writes into the current options object directly, so no RoutingOptions change
        /// notification follows.
        /// </summary>
        [Browsable(false)]
        string IAttachedPropertyActivity<WorkflowFolderMap>.AttachedPropertyId
        {
            get
            {
                return this.RoutingOptions.FolderMapOptions.CustomMappingId;
            }
            set
            {
                this.RoutingOptions.FolderMapOptions.CustomMappingId = value;
            }
        }

        #endregion

        /// <summary>
        /// Ties this step's shortcut cleanup activities to one another. Publish and WriteProperties
        /// each generate a new Guid when it is still empty, so a saved or published step carries a
        /// non-empty id.
        /// </summary>
        [Browsable(false)]
        public Guid SubscriptionId
        {
            get
            {
                return this.subscriptionId;
            }
            set
            {
                this.subscriptionId = value;
            }
        }

        /// <summary>
        /// The step's tokens are not limited to its children; ordinary reachability rules apply.
        /// </summary>
        bool ISupportAdvancedReachability.VisibleToChildrenOnly
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The activity sees its own tokens in two cases only: while the routing dialog is open, or
        /// while ValidateProperty runs binding validation, which sets validatingBindings around
        /// that call.
        /// </summary>
        bool ISupportAdvancedReachability.VisibleToSelf
        {
            get
            {
                //The dialog should be able to see it's own children
                return this.IsRoutingDialogIsBeingShown || this.validatingBindings;
            }
        }

        #region IAdditionalAttachedProperty<EmailServerReference> Members

        /// <summary>
        /// Collects the email server ids used by the routing emails so those server attached
        /// properties count as referenced. Emails that are null or have an empty server reference
        /// are skipped. The HashSet means two emails on the same server yield one id. With no
        /// qualifying emails the result is an empty array.
        /// </summary>
        [Browsable(false)]
        string[] IAdditionalAttachedProperty<EmailServerReference>.AdditionalAttachedPropertyIds
        {
            get
            {
                HashSet<string> additionalIds = new HashSet<string>();

                foreach (RoutingEmailOptions emailOptions in this.RoutingOptions.RoutingEmails)
                {
                    if (emailOptions.Email != null && !string.IsNullOrEmpty(emailOptions.Email.ServerReference))
                    {
                        additionalIds.Add(emailOptions.Email.ServerReference);
                    }
                }
                return additionalIds.ToArray();
            }
        }

        #endregion

        #region IConditionExFactory Members

        /// <summary>
        /// Offers the common entry condition types in their automated form, as the inline flag
        /// notes.
        /// </summary>
        IEnumerable<Type> IConditionExFactory.ConditionTypes
        {
            get
            {
                return EntryConditionFactory.CommonConditionTypes(true); //isAutomated
            }
        }

        #endregion

        /// <summary>
        /// While the routing dialog is open, the getter returns the dialog's scratch directory
        /// instead of the saved one. That lets the dialog work against a directory the user has not
        /// committed yet.
        /// </summary>
        [Browsable(false)]
        string IAttachedPropertyActivity<WorkflowTrusteeDirectory>.AttachedPropertyId
        {
            get
            {
                if (this.IsRoutingDialogIsBeingShown)
                {
                    return this.routingDialogTrusteeDirectory;
                }

                return this.RoutingOptions.RoutingDirectoryId;
            }
            // Runs only when the id actually changes. It resolves the display name and the current
            // lookup format from the root container's directory list. Any lookup that fails leaves
            // those fields empty while the new id is still stored. For example, if the new
            // directory has no property matching the current RoutingLookupFormatName, both the
            // format name and its display text are cleared.
            set
            {
                if (this.RoutingOptions.RoutingDirectoryId != value)
                {
                    // Edits go into a clone and are assigned at the end, so the RoutingOptions
                    // setter sees a different instance and raises the change.
                    RoutingActivityOptions cloned = this.RoutingOptions.Clone();
                    string directoryName = string.Empty;
                    string directoryId = value;
                    string providerNameFormat = string.Empty;
                    string providerNameFormatDisplay = string.Empty;

                    //Look up the name of the directory for display purposes

                    IAttachedPropertyContainer container = this.RootActivity as IAttachedPropertyContainer;
                    if (container != null)
                    {
                        //Get an updated list of the users
                        WorkflowTrusteeDirectoryCollection directories = AttachedPropertyUtils.GetTrusteeDirectories(container);
                        if(directories != null)
                        {
                            WorkflowTrusteeDirectory directory = directories.GetProperty(directoryId);
                            if(directory != null)
                            {
                                directoryName = directory.Name;
                                // Looks for the already chosen lookup format among the new
                                // directory's properties. The format survives a directory switch
                                // only if the new directory has a property of that name.
                                WorkflowTrusteePropertyReference propertyReference = directory.Properties.Find(this.RoutingOptions.RoutingLookupFormatName);
                                if(propertyReference != null)
                                {
                                    providerNameFormat = propertyReference.PropertyName;
                                    providerNameFormatDisplay = propertyReference.PropertyDisplayName;
                                }
                            }
                        }
                    }

                    cloned.RoutingDirectoryName = directoryName;
                    cloned.RoutingDirectoryId = directoryId;

                    cloned.RoutingLookupFormatName = providerNameFormat;
                    cloned.RoutingLookupFormatDisplay = providerNameFormatDisplay;
                    this.RoutingOptions = cloned;
                }
            }
        }

        /// <summary>
        /// The trustee reference is meaningful only for the SingleUser selection. For any other
        /// option the getter reports an empty id and the setter ignores assignments.
        /// </summary>
        [Browsable(false)]
        string IAttachedPropertyActivity<WorkflowTrusteeReference>.AttachedPropertyId
        {
            get
            {
                if (this.RoutingOptions.RoutingSelectionOption == RoutingActivityUserSelectionOption.SingleUser)
                {
                    return this.RoutingOptions.RoutingUserData;
                }
                else
                {
                    return String.Empty;
                }
            }
            // The incoming value is looked up with trustees.Find and kept as RoutingUserName. The
            // found reference's ToString() becomes RoutingUserData. If the root is not a
            // container, there is no trustee list, or nothing matches, RoutingUserData becomes an
            // empty string.
            set
            {
                if (this.RoutingOptions.RoutingUserData != value && this.RoutingOptions.RoutingSelectionOption == RoutingActivityUserSelectionOption.SingleUser)
                {
                    RoutingActivityOptions cloned = this.RoutingOptions.Clone();
                    string internalId = string.Empty;
                    string trusteeName = value;

                    //Look up the name of the user for display purposes

                    IAttachedPropertyContainer attachedPropertyContainer = this.RootActivity as IAttachedPropertyContainer;
                    if(attachedPropertyContainer != null)
                    {
                        //Get an updated list of the users
                        WorkflowTrusteeReferenceCollection trustees = AttachedPropertyUtils.GetTrustees(attachedPropertyContainer);
                        if (trustees != null)
                        {
                            WorkflowTrusteeReference trusteeReference = trustees.Find(trusteeName);
                            if (trusteeReference != null)
                            {
                                internalId = trusteeReference.ToString();
                            }
                        }
                    }

                    cloned.RoutingUserData = internalId;
                    cloned.RoutingUserName = trusteeName;

                    this.RoutingOptions = cloned;
                }
            }
        }

        /// <summary>
        /// The setter calls the shown or hidden hook every time it is assigned, even when the value
        /// does not change. Both hooks reset the scratch trustee directory, so each dialog session
        /// starts without one.
        /// </summary>
        internal bool IsRoutingDialogIsBeingShown
        {
            get
            {
                return this.routingDialogIsShown;
            }
            set
            {
                this.routingDialogIsShown = value;

                if (value)
                {
                    this.OnRoutingDialogShown();
                }
                else
                {
                    this.OnRoutingDialogHidden();
                }
            }
        }

        /// <summary>
        /// Scratch directory id chosen inside the open routing dialog. It is read back by the
        /// trustee-directory attached property getter only while IsRoutingDialogIsBeingShown is
        /// true.
        /// </summary>
        internal string RoutingDialogTrusteeDirectory
        {
            get
            {
                return this.routingDialogTrusteeDirectory;
            }
            set
            {
                this.routingDialogTrusteeDirectory = value;
            }
        }

        /// <summary>
        /// Child names are rebuilt from SafeName on every access, so after a rename they follow the
        /// new name without any stored state to update.
        /// </summary>
        protected string RetrieveFieldValuesActivityName
        {
            get
            {
                return this.SafeName + RetrieveFieldValueDisplayName;
            }
        }

        protected internal string LookupUserActivityName
        {
            get
            {
                return this.SafeName + LookupUserDisplayName;
            }
        }


        protected internal string ForEachUserActivityName
        {
            get
            {
                return this.SafeName + ForEachUserDisplayName;
            }
        }
        
        protected string ForEachChildContainerActivityName
        {
            get
            {
                return this.SafeName + ForEachUserChildContainerDisplayName;
            }
        }

        #endregion

        #region Duplication of WhileActivity
        /// <summary>
        /// Each name below is SafeName plus a fixed suffix. Publish and the token handling look
        /// children up by these names, so a suffix change alters the published activity names.
        /// </summary>
        private string SetTemplateName
        {
            get
            {
                return this.SafeName + RoutingActivityProxy.SetTemplateDisplayName;
            }
        }

        private string SetFieldsName
        {
            get
            {
                return this.SafeName + RoutingActivityProxy.SetFieldsDisplayName;
            }
        }

        private string SetTagsName
        {
            get
            {
                return this.SafeName + RoutingActivityProxy.SetTagsDisplayName;
            }
        }

        private string DeleteShortcutName
        {
            get
            {
                return this.SafeName + RoutingActivityProxy.DeleteShortcutDisplayName;
            }
        }

        private string MoveEntryName
        {
            get
            {
                return this.SafeName + RoutingActivityProxy.MoveEntryDisplayName;
            }
        }

        private string DeleteShortcutsName
        {
            get
            {
                return this.SafeName + RoutingActivityProxy.DeleteShortcutsDisplayName;
            }
        }

        private string EmailActivityBaseName
        {
            get
            {
                return this.SafeName + RoutingActivityProxy.EmailDisplayName;
            }
        }

        private string WaitTillRoutedActivityName
        {
            get
            {
                return this.SafeName + RoutingActivityProxy.WaitUntilEntryStateIs;
            }
        }

        /// <summary>
        /// Uses WaitUntilEntryStateIs, so it yields the same string as WaitTillRoutedActivityName.
        /// </summary>
        private string RepeatActivityName
        {
            get
            {
                return this.SafeName + RoutingActivityProxy.WaitUntilEntryStateIs;
            }
        }

        private string EscalationSequenceActivityName
        {
            get
            {
                return this.SafeName + EscalationSequenceDisplayName;
            }
        }

        /// <summary>
        /// Set only while PublishWaitActivity publishes one timer's email, and cleared right after.
        /// TranslateTokens reads it to decide whether the reminder-count token points at a timer's
        /// count or becomes the literal 1.
        /// </summary>
        private string CurrentEscalationSequenceName { get; set; }

        #endregion

        #region Overridden Methods

        /// <summary>
        /// Reports that the step takes no designer children. Its steps are generated as dynamic
        /// activities during Publish instead.
        /// </summary>
        [Browsable(false)]
        public override bool SupportsChildren
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Dynamic children run in the order Publish adds them.
        /// </summary>
        [Browsable(false)]
        public override ChildrenExecutionStyle ExecutionStyle
        {
            get
            {
                return ChildrenExecutionStyle.Sequential;
            }
        }

        /// <summary>
        /// This method exposes the custom properties of the custom activity
        /// This allows the custom properties to be bindable and visible within <see cref="BindingDialog"/>
        /// <see cref="AttachedPropertyEntryProxyBase.GetProperty(string)"/>
        /// </summary>
        /// <param name="propertyName">The name of the custom activity property</param>
        /// <returns>The property implementation value</returns>
        public override object GetProperty(string propertyName)
        {
            // Only the RoutingOptions name is handled here; every other name goes to the base
            // class, which also supplies EntryInformation.
            if (propertyName == RoutingActivityProxy.RoutingOptionsPropertyName)
            {
                return this.RoutingOptions;
            }

            return base.GetProperty(propertyName);
        }

        /// <summary>
        /// Custom logic for setting a given property
        /// </summary>
        /// <param name="propertyName">The name of the custom activity property</param>
        /// <param name="value">The new value</param>
        /// <returns>Return true if the value has been set; otherwise, returns false</returns>
        /// <seealso cref="AttachedPropertyEntryProxyBase.SetProperty"/>
        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == RoutingActivityProxy.RoutingOptionsPropertyName)
            {
                // Goes through the RoutingOptions setter, so change notification and summary
                // refresh happen as for a designer edit. A value that is not a
                // RoutingActivityOptions throws on the cast.
                this.RoutingOptions = (RoutingActivityOptions)value;
                return true;
            }

            return base.SetProperty(propertyName, value);
        }

        /// <summary>
        /// Get property names supported by the custom activity
        /// This method returns a list of properties that the custom activity implemented
        /// All properties that are supported should be returned in this method, otherwise, IActivity.GetProperty
        /// and IActivity.SetProperty will thrown exceptions.
        /// </summary>
        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            // Extends the base list instead of replacing it. Any name missing from the list makes
            // the GetProperty and SetProperty lookups elsewhere fail, as the summary above warns.
            List<string> propertyNames = new List<string>(base.GetPropertyNames());
            propertyNames.Add(RoutingActivityProxy.RoutingOptionsPropertyName);
            return propertyNames.AsReadOnly();
        }

        /// <summary>
        /// Bindings that other activities made to RoutedEntry or RoutingFolder are re-pointed at
        /// the move child found by MoveEntryName, onto its OutputEntry or ParentFolder. The
        /// published workflow then reads real values instead of the placeholder null getters.
        /// </summary>
        public override void PublishBinding(IWorkflowProxyPublisher publisher, ActivityBindingProxy binding, Type bindingType, string proxy, string property)
        {
            //Keep stable binding properties that have been published to this activity
            if (binding.BoundProperty == "RoutedEntry")
            {
                IActivityProxyEx activity = publisher.GetDynamicActivity(this, this.MoveEntryName, true);
                publisher.AddBinding(proxy, property, bindingType, activity.SafeName, "OutputEntry");
            }
            else if (binding.BoundProperty == "RoutingFolder")
            {
                IActivityProxyEx activity = publisher.GetDynamicActivity(this, this.MoveEntryName, true);
                publisher.AddBinding(proxy, property, bindingType, activity.SafeName, "ParentFolder");
            }
            else
            {
                base.PublishBinding(publisher, binding, bindingType, proxy, property);
            }
        }


        /// <summary>
        /// Mirrors PublishBinding for tokens. It keeps the token's name and owner but rewrites the
        /// binding path to the move child's property.
        /// </summary>
        public override void PublishToken(IWorkflowProxyPublisher publisher, Token token)
        {
            TokenBindingPath binding = new TokenBindingPath(token);
            if (binding.PropertyName == "RoutedEntry")
            {
                binding.ActivityName = this.MoveEntryName;
                binding.PropertyName = "OutputEntry";

                publisher.AddToken(token.Name, token.ActivityName, token.TokenType, binding.BindingPath);
            }
            else if (binding.PropertyName == "RoutingFolder")
            {
                binding.ActivityName = this.MoveEntryName;
                binding.PropertyName = "ParentFolder";

                publisher.AddToken(token.Name, token.ActivityName, token.TokenType, binding.BindingPath);
            }
            else
            {
                // Any other token goes to the virtual hook first. In this class the hook returns
                // false, so the token is added unchanged unless a subclass claims it.
                if (!this.OnPublishRoutingToken(publisher, token, binding))
                {
                    publisher.AddToken(token);
                }
            }
        }


        /// <summary>
        /// Builds the run-time tree for the step. Clearing moveEntryProxy first stops
        /// PublishWaitActivity from binding to a move child left over from an earlier Publish. The
        /// order below matters. Field retrieval comes before the steps whose tokens read field
        /// values. The move comes before the wait that may bind to it. Shortcut deletion comes
        /// last.
        /// </summary>
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            this.PublishChildContainer = false;
            this.moveEntryProxy = null;

            // A step published before it was ever saved would otherwise have an empty id shared by
            // its cleanup activities.
            if (this.subscriptionId == Guid.Empty)
            {
                this.subscriptionId = Guid.NewGuid();
            }

            // With shortcut cleanup enabled, shortcuts are also removed when the step is cancelled
            // or faults. With DisplayName "Route", the children are "Route___CUS", "Route___FCUS",
            // "Route ___FH" and "Route ___Rethrow"; the last two have a space.
            if (this.RoutingOptions.HasFlag(RoutingActivityOptionFlags.CleanupShortcut))
            {
                CleanupShortcutsActivityProxy primaryCleanup = new CleanupShortcutsActivityProxy();
                primaryCleanup.ProfileId = this.ProfileId;
                primaryCleanup.Options.SubscriptionId = this.subscriptionId;
                primaryCleanup.InitializeDynamicActivity(this.RootActivity, string.Format("{0}___CUS", this.DisplayName));
                this.CancellationHandler.AddChild(primaryCleanup);

                CleanupShortcutsActivityProxy faultCleanup = new CleanupShortcutsActivityProxy();
                faultCleanup.ProfileId = this.ProfileId;
                faultCleanup.Options.SubscriptionId = this.subscriptionId;
                faultCleanup.InitializeDynamicActivity(this.RootActivity, string.Format("{0}___FCUS", this.DisplayName));

                FaultHandlerActivityProxy faultHandler = new FaultHandlerActivityProxy();
                faultHandler.InitializeDynamicActivity(this.RootActivity, string.Format("{0} {1}", DisplayName, "___FH"));
                // Typing the handler on Exception makes it catch any exception raised inside the
                // step.
                faultHandler.FaultType = typeof(Exception).AssemblyQualifiedName;
                this.FaultHandlers.AddChild(faultHandler);

                RethrowProxy rethrowProxy = new RethrowProxy();
                rethrowProxy.InitializeDynamicActivity(this.RootActivity, string.Format("{0} {1}", DisplayName, "___Rethrow"));

                // Cleanup is added before the rethrow, so shortcuts are removed and then the
                // original fault keeps propagating to outer handlers.
                faultHandler.AddChild(faultCleanup);
                faultHandler.AddChild(rethrowProxy);
            }

            base.Publish(publisher);

            // Rebuilt after base.Publish so every dynamic token points at the SafeName used for
            // this publish.
            this.InitializeDynamicTokenMap();

            publisher.AssignToProperty(this, "EntryInformation", this.EntryInformation);
            publisher.AssignToProperty(this, "SubscriptionId", this.subscriptionId);

            this.PublishRetrieveFields(publisher);

            // The user or group lookup is needed only when the destination comes from a person or
            // group rather than a fixed folder.
            if (!routingOptions.RouteToFolder)
            {
                this.PublishUserFolderMapping(publisher);
            }

            this.PublishSetTags(publisher);

            this.PublishSetTemplate(publisher);

            // The single move is skipped only when routing to a group's member folders with a
            // group option other than RoundRobin. For the All option, PublishUserFolderMapping
            // instead publishes one move per member inside a ForEach.
            if (!this.RoutingOptions.RouteToGroup || !this.RoutingOptions.RouteToGroupMemberFolders || this.RoutingOptions.GroupRoutingOption == RouteToGroupMembersStyle.RoundRobin)
            {
                this.PublishMoveEntry(publisher);
            }

            this.PublishEmails(publisher);

            // Taken together the test requires a condition object with at least one element. An
            // empty condition publishes no wait.
            if (routingOptions.ConditionEx != null && (routingOptions.ConditionEx == null || routingOptions.ConditionEx.Count > 0))
            {
                this.PublishWaitActivity(publisher);
            }

            this.PublishDeleteShortcut(publisher);
        }


        #endregion

        #region IConditionExFactory Members
        /// <summary>
        /// Each factory call hands this activity to EntryConditionFactory as the owner of the new
        /// condition.
        /// </summary>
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
            // The current EntryInformation binding is passed along, so a new condition aims at the
            // same entry the step routes.
            return EntryConditionFactory.CreateCondition(conditionType, blankCondition, this, true, this.GetBinding("EntryInformation"));
        }


        CompositeConditionEx IConditionExFactory.CreateRootCondition()
        {
            return EntryConditionFactory.CreateRootCondition(this);
        }
        #endregion

        #region IExtendedConditionExFactory Members

        /// <summary>
        /// Operator changes are offered only for entry conditions. ShowConditionTarget below is the
        /// exact inverse, so entry conditions hide their target and all others show it.
        /// </summary>
        bool IExtendedConditionExFactory.SupportsChangeOperator(Type conditionType)
        {
            return typeof(EntryConditionProxy).IsAssignableFrom(conditionType);
        }

        bool IExtendedConditionExFactory.ShowConditionTarget(Type conditionType)
        {
            return !typeof(EntryConditionProxy).IsAssignableFrom(conditionType);
        }

        #endregion

        #region ISupportBindingValidation Members

        string[] ISupportBindingValidation.GetPropertiesWithBindingsToValidate()
        {
            // Adds RoutingOptions to the base list so binding validation also covers bindings
            // hidden inside the options.
            List<string> propertiesToValidate = new List<string>(base.GetPropertiesWithBindingsToValidate());
            propertiesToValidate.Add(RoutingOptionsPropertyName);
            return propertiesToValidate.ToArray();
        }

        Obnevio.Workflow.ComponentModel.ActivityBindingProxy[] ISupportBindingValidation.GetBindings(string property)
        {
            // The bindings kept inside RoutingOptions are the entries exported as email
            // attachments. Null email options, null emails and emails without attachments add
            // nothing. With no emails the result is an empty array.
            if (property == RoutingOptionsPropertyName)
            {
                List<ActivityBindingProxy> bindings = new List<ActivityBindingProxy>();

                foreach (RoutingEmailOptions emailOptions in this.RoutingOptions.RoutingEmails)
                {
                    if (emailOptions != null && emailOptions.Email != null && emailOptions.Email.Attachments != null)
                    {
                        foreach (ExportedEntryProxy ext in emailOptions.Email.Attachments.ExportedEntries)
                        {
                            bindings.Add(ext.Entry);
                        }
                    }
                }

                return bindings.ToArray();
            }

            return base.GetBindings(property);
        }

        Type[] ISupportBindingValidation.GetBindingTypes(string property)
        {
            if (property == RoutingOptionsPropertyName)
            {
                // Attachment bindings may be either entries or file data.
                return new Type[] { typeof(EntryInformation82), typeof(WorkflowFileData) };
            }

            return base.GetBindingTypes(property);
        }

        #endregion

        #region IConditionalActivityProxy Members

        CompositeConditionEx IConditionalActivityProxy.Condition
        {
            get
            {
                // Null options yield a null condition rather than an exception.
                return this.routingOptions != null ? this.routingOptions.ConditionEx : null;
            }
        }

        #endregion

        #region ITokenRenamedTarget Members

        /// <summary>
        /// Propagates a token rename into every text setting. Each util reports whether it changed
        /// anything and returns the rewritten value through an out parameter. The template name and
        /// tags are written into the current options at once, so they are already present when the
        /// options are cloned below. User data, folder, field data and emails are collected in
        /// locals and copied onto the clone.
        /// </summary>
        void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            bool changed = false;

            string routingOptionsUserData;
            changed |= ActivityTokenUtil.UpdateNameOfTokens(this.routingOptions.RoutingUserData, oldName, newName, part, data, out routingOptionsUserData);
            string routingOptionsFolder;
            changed |= ActivityTokenUtil.UpdateNameOfTokens(this.routingOptions.SpecifiedFolder, oldName, newName, part, data, out routingOptionsFolder);
            List<FieldValue> fields;
            changed |= AssignTemplateActivityProxy.UpdateNameOfTokens(this.routingOptions.FieldDataInformation, oldName, newName, part, data, out fields);
            string template;
            if (ActivityTokenUtil.UpdateNameOfTokens(this.routingOptions.Template.TemplateName, oldName, newName, part, data, out template))
            {
                this.routingOptions.Template.TemplateName = template;
                changed = true;
            }
            AssignTagOptions tags;
            if (AssignTagActivityProxy.UpdateNameOfTokens(this.routingOptions.TagOptions, oldName, newName, part, data, out tags))
            {
                this.routingOptions.TagsToAddInformation = tags.SetTagData;
                this.routingOptions.TagsToRemoveInformation = tags.RemoveTagData;
                changed = true;
            }

            // Rebuilds the email list in its original order. Emails untouched by the rename are
            // reused as they are; changed ones are cloned so the edit lands on a new object.
            List<RoutingEmailOptions> emails = new List<RoutingEmailOptions>();
            foreach (RoutingEmailOptions emailOptions in this.routingOptions.RoutingEmails)
            {
                bool emailChanged = false;
                Email.Email email;
                emailChanged |= EmailSequenceProxy.UpdateNameOfTokens(emailOptions.Email, oldName, newName, part, data, out email);

                TimerEventOptions timer;
                emailChanged |= TimerEventActivityProxy.UpdateNameOfTokens(emailOptions.TimerOptions, oldName, newName, part, data, out timer);

                if (emailChanged)
                {
                    RoutingEmailOptions updatedEmailOptions = emailOptions.Clone();
                    updatedEmailOptions.Email = email;
                    updatedEmailOptions.TimerOptions = timer;
                    emails.Add(updatedEmailOptions);
                }
                else
                {
                    emails.Add(emailOptions);
                }

                changed |= emailChanged;
            }

            //Conditions
            changed |= ActivityConditionUtil.UpdateTokenNames(this, this.routingOptions.ConditionEx, oldName, newName, part, data);

            if (changed)
            {
                // Edits go onto a clone; the locals computed above replace the matching members.
                RoutingActivityOptions updatedOptions = this.routingOptions.Clone();

                updatedOptions.RoutingUserData = routingOptionsUserData;
                updatedOptions.SpecifiedFolder = routingOptionsFolder;
                updatedOptions.FieldDataInformation = fields;
                updatedOptions.RoutingEmails = emails;

                // Assigning the field skips the RoutingOptions setter, so no property-changed
                // event or root refresh is raised. The grid and description are refreshed
                // explicitly instead.
                this.routingOptions = updatedOptions;

                //Property Grid
                this.NotifyPropertyRefresh(RoutingOptionsPropertyName, true, false, false);
                this.Description.RefreshSummary();
            }
        }

        #endregion

        #region Override Methods

        /// <summary>
        /// Adds errors and warnings for RoutingOptions on top of the base checks. With null
        /// options, one error is added and every later check is skipped, since they all read the
        /// options. Otherwise each check runs on its own and can add its own messages.
        /// </summary>
        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);

            if (propertyName == RoutingOptionsPropertyName)
            {
                if (this.RoutingOptions == null)
                {
                    collection.AddError(ActivityWarnings.Validation_MustBeSpecified, Resources.RoutingActivity_RoutingOptions_Name.ToLowerInvariant());
                    return;
                }

                //Validate folder
                if (this.RoutingOptions.RouteToFolder || this.RoutingOptions.RouteToSpecifiedFolder)
                {
                    // Routing to a folder, or to a specified folder, needs a folder path. An empty
                    // string counts as missing.
                    if (String.IsNullOrEmpty(this.RoutingOptions.SpecifiedFolder))
                    {
                        collection.AddError(ActivityWarnings.Validation_Routing_DestinationMustBeSpecified);
                    }
                }

                // When no specified folder, member folders or custom folders are in use, the
                // destination comes from the user's or group's default folder. A default equal to
                // the empty-default resource text means none is assigned. The message wording
                // depends on whether a user or a group is targeted.
                if (!this.RoutingOptions.RouteToSpecifiedFolder && !this.RoutingOptions.RouteToGroupMemberFolders && !this.RoutingOptions.UseCustomFolders && this.RoutingOptions.UserOrGroupDefaultFolder == Resources.EmptyDefaultUserFolder)
                {
                    if (this.RoutingOptions.RouteToUser)
                    {
                        collection.AddError(ActivityWarnings.Validation_RoutingUserNoFolderAssigned, this.RoutingOptions.RoutingUserName);
                    }
                    else
                    {
                        collection.AddError(ActivityWarnings.Validation_RoutingGroupNoFolderAssigned, this.RoutingOptions.RoutingUserName);
                    }
                }

                //Validate Custom Folder Options
                if (this.RoutingOptions.UseCustomFolders)
                {
                    // Custom folders need a folder map. Both a missing map and one with an empty
                    // mapping id give the same error.
                    if (this.RoutingOptions.FolderMapOptions == null || String.IsNullOrEmpty(this.routingOptions.FolderMapOptions.CustomMappingId))
                    {
                        collection.AddError(ActivityWarnings.Validation_CustomFolderMap_NotSpecified);
                    }
                }

                //Validate Users/Groups
                if (this.routingOptions.RouteToUser || this.routingOptions.RouteToGroup)
                {
                    // User or group routing needs a directory id that exists in the root
                    // container's directory list. An unknown id gets the same error as an empty
                    // one. If the root is not a container, only the empty check applies.
                    if (string.IsNullOrEmpty(this.routingOptions.RoutingDirectoryId))
                    {
                        collection.AddError(ActivityWarnings.Validation_Lookup_ProviderNotSet);
                    }
                    else
                    {
                        IAttachedPropertyContainer container = RootActivity as IAttachedPropertyContainer;
                        if (container != null)
                        {
                            WorkflowTrusteeDirectoryCollection directories = AttachedPropertyUtils.GetTrusteeDirectories(container);
                            if (directories == null || directories.ContainsProperty(this.routingOptions.RoutingDirectoryId) == false)
                            {
                                collection.AddError(ActivityWarnings.Validation_Lookup_ProviderNotSet);
                            }
                        }
                    }
                }

                //Validate Emails
                bool hasTimer = false;
                // Each routing email is checked on its own. An unconfigured email gets one error,
                // and a configured one gets an error per content problem, prefixed with the
                // email's name.
                foreach (RoutingEmailOptions eachEmailOption in this.RoutingOptions.RoutingEmails)
                {
                    //Are any of them null?
                    if (eachEmailOption.Email == null)

                    {
                        collection.AddError(ActivityWarnings.Validation_RoutingEmailNotConfigured, eachEmailOption.Name);
                    }
                    else
                    {
                        //Validate the email content
                        foreach (string error in EmailValidator.Validate(eachEmailOption.Email, this))
                        {
                            collection.AddError(ActivityWarnings.Validation_Prefix, eachEmailOption.Name, error);
                        }
                    }

                    //Do the scheduled emails timers validate
                    if (eachEmailOption.ActiveSchedule)
                    {
                        hasTimer = true;
                        DurationInformation duration = eachEmailOption.TimerOptions.InitialWait;

                        string message;
                        int warningId = 500;

                        // A fixed date and time is checked as a whole and may come back as a
                        // warning instead of an error. Otherwise the days, hours and minutes
                        // strings are checked one by one.
                        if (duration.UseSpecificDateTime)
                        {
                            bool isWarning;
                            if (!ValidationUtility.ValidateDateTime(duration.SpecifiedDateTime, true, true, false, out message, out isWarning))
                            {
                                if (isWarning)
                                {
                                    collection.AddWarning(message, warningId++);
                                }
                                else
                                {
                                    collection.AddError(message, warningId++);
                                }
                            }
                        }
                        else
                        {
                            if (!ValidationUtility.ValidateDurationComponentString(duration.Days, Resources.AlternativeRouting_StartingAfter_Name, CommonWorkflowStrings.Duration_Days, out message))
                            {
                                collection.AddError(message, warningId++);
                            }
                            if (!ValidationUtility.ValidateDurationComponentString(duration.Hours, Resources.AlternativeRouting_StartingAfter_Name, CommonWorkflowStrings.Duration_Hours, out message))
                            {
                                collection.AddError(message, warningId++);
                            }
                            if (!ValidationUtility.ValidateDurationComponentString(duration.Minutes, Resources.AlternativeRouting_StartingAfter_Name, CommonWorkflowStrings.Duration_Minutes, out message))
                            {
                                collection.AddError(message, warningId++);
                            }
                        }
                    }
                }

                //Try to validate the bindings
                this.validatingBindings = true;
                try
                {
                    IEnumerable<string> errors = ActivityBindingUtil.ValidateBindings(this, RoutingOptionsPropertyName, ActivityBindingUtil.BindingTypeForValidationMessage.ImplementationWording);
                    collection.AddErrors(errors);
                }
                finally
                {
                    this.validatingBindings = false;
                }

                // Scheduled emails are sent only while the wait is running. Publish creates the
                // wait only when a condition exists, so without one those emails would never go
                // out.
                if (hasTimer)
                {
                    //If there are no conditions warn user that they will never get the emails
                    if (this.routingOptions.ConditionEx == null || this.routingOptions.ConditionEx.Count == 0)
                    {
                        collection.AddWarning(ActivityWarnings.RoutingActivity_NoWaitCondition);
                    }
                }

                //Validate the condition validity
                foreach (string error in ActivityConditionUtil.ValidateCondition(this.routingOptions.ConditionEx))
                {
                    collection.AddError(error + Resources.RoutingActivity_ConditionError);
                }

                //Validate template
                if (this.routingOptions.Template.Action == AssignTemplateAction.AssignByName)
                {
                    if (String.IsNullOrEmpty(this.routingOptions.Template.TemplateName))
                    {
                        collection.AddError(ActivityWarnings.Validation_RoutingActivityTemplate_MustNotBeBlank, 10);
                    }
                }

                //Validate field data
                if (this.routingOptions.FieldDataInformation != null && this.routingOptions.FieldDataInformation.Count > 0)
                {
                    IFieldValidator validator = new FieldValidation();
                    foreach (FieldValue eachFieldValue in this.routingOptions.FieldDataInformation)
                    {
                        //Skip all unloaded fields if loading was required
                        //Skip all fields that are set to clear
                        if(eachFieldValue.Field.IsLoaded == false || eachFieldValue.MultivalueHandling == FieldValue.MultivalueFieldHandling.Clear)
                        {
                            continue;
                        }

                        // Every value of a multivalued field is checked, and any error carries its
                        // position j. A single-valued field checks only its first value, or an
                        // empty string when it has none.
                        if (eachFieldValue.Field.IsMultivalued)
                        {
                            if (eachFieldValue.Value != null && eachFieldValue.Value.Length > 0)
                            {
                                for (int j = 0; j < eachFieldValue.Value.Length; j++)
                                {
                                    string message;
                                    if (!validator.ValidateField(eachFieldValue.Field, eachFieldValue.Value[j], out message))
                                    {
                                        collection.AddError(ActivityWarnings.Validation_InvalidMVFieldValue, eachFieldValue.Field.Name, message, j);
                                    }
                                }
                            }
                        }
                        else
                        {
                            string message;
                            string fieldValue = (eachFieldValue.Value != null && eachFieldValue.Value.Length > 0 ? eachFieldValue.Value[0] : string.Empty);

                            if (!validator.ValidateField(eachFieldValue.Field, fieldValue, out message))
                            {
                                collection.AddError(ActivityWarnings.Validation_InvalidFieldValue, eachFieldValue.Field.Name, message);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Conditions are initialised after the base so they see the workflow the base has just
        /// attached.
        /// </summary>
        public override void Initialize(IWorkflow workflow)
        {
            base.Initialize(workflow);
            ActivityConditionUtil.InitializeCondition(this, workflow);
        }

        /// <summary>
        /// Moves every routing email on the old server id to the new one. The comparison is an
        /// ordinal string match. The clone is assigned, and notification raised, only when at least
        /// one email changed. The return value tells the caller whether anything moved.
        /// </summary>
        bool IReassignAttachedProperties<EmailServerReference>.ReassignProperty(string oldPropertyId, string newPropertyId)
        {
            RoutingActivityOptions cloned = this.RoutingOptions.Clone();

            bool didMove = false;
            foreach (RoutingEmailOptions emailOptions in cloned.RoutingEmails)
            {
                if (emailOptions.Email != null && String.Equals(emailOptions.Email.ServerReference, oldPropertyId))
                {
                    didMove = true;
                    emailOptions.Email.ServerReference = newPropertyId;
                }
            }

            if(didMove)
            {
                this.RoutingOptions = cloned;
            }

            return didMove;
        }

        /// <summary>
        /// Fires for any activity because the constructor subscribes to all safe-name changes.
        /// Conditions that name the renamed activity are updated, and the grid and summary refresh
        /// only when something actually changed.
        /// </summary>
        protected override void OnAnyActivitySafeNameChanged(IActivityProxyEx activity, ChangedEventArgs<string> e)
        {
            base.OnAnyActivitySafeNameChanged(activity, e);
                
            //Conditions
            if (this.routingOptions != null && ActivityConditionUtil.UpdateActivityNames(this.routingOptions.ConditionEx, this, e.OldValue, activity))
            {
                //Property Grid
                this.NotifyPropertyRefresh(RoutingOptionsPropertyName, true, false, false);
                this.Description.RefreshSummary();
            }
        }

        /// <summary>
        /// When the EntryInformation binding changes, both values arrive as Pair&lt;string,
        /// ActivityBindingProxy&gt;. The conditions are retargeted from the old binding to the new
        /// one before the base handler runs. Any other value shape for this property name would
        /// fail the cast.
        /// </summary>
        protected override void OnPropertyChanged(string property, object oldValue, object newValue)
        {
            //Conditions
            if (property == string.Format("BindingChanged: {0}", "EntryInformation"))
            {
                ActivityBindingProxy oldBindingProxy = ((Pair<string, ActivityBindingProxy>)oldValue).Second;
                ActivityBindingProxy newBindingProxy = ((Pair<string, ActivityBindingProxy>)newValue).Second;
                ActivityConditionUtil.UpdateTarget(this.routingOptions.ConditionEx, oldBindingProxy, newBindingProxy);
            }

            base.OnPropertyChanged(property, oldValue, newValue);

            // Dynamic token targets are built from SafeName, so a display-name change rebuilds the
            // map.
            if (property == "DisplayName")
            {
                this.InitializeDynamicTokenMap();
            }

            if (property == "ProfileId")
            {
                // Keeps the conditions on the same repository profile as the step. The new value
                // must be a Guid.
                ActivityConditionUtil.SetConditionProfile(this.routingOptions.ConditionEx, (Guid)newValue);
            }
        }
                #region IWorkflowPersist Members

        /// <summary>
        /// Writes the base properties, then the options XML, then a SubscriptionId element.
        /// ReadProperties reads them in that same order. Missing options or an empty id are created
        /// here first, so the saved form always holds both.
        /// </summary>
        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);
            if (this.routingOptions == null)
            {
                this.routingOptions = this.CreateOptions();
            }

            if (this.subscriptionId == Guid.Empty)
            {
                this.subscriptionId = Guid.NewGuid();
            }

            this.routingOptions.WriteXml(writer, null);
            XmlUtility.WriteElementString(writer, "SubscriptionId", this.subscriptionId);
        }

        /// <summary>
        /// Starts from fresh default options and lets ReadXml fill them; this activity is passed in
        /// as context. Guid.Empty is the fallback for the subscription id, and an empty id is
        /// replaced at the next Publish or write.
        /// </summary>
        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);
            this.routingOptions = this.CreateOptions();
            this.routingOptions.ReadXml(reader, null, this);
            this.subscriptionId = XmlUtility.ReadElementContentAsGuid(reader, Guid.Empty);
        }

        #endregion

        /// <summary>
        /// Virtual so a subclass can start with different defaults. It is used by the constructor,
        /// by ReadProperties, and by WriteProperties when the options are null. The base default
        /// routes to a folder.
        /// </summary>
        protected virtual RoutingActivityOptions CreateOptions()
        {
            RoutingActivityOptions options = new RoutingActivityOptions();
            options.RouteToFolder = true;
            return options;
        }

        #endregion

        /// <summary>
        /// Extension point for PublishToken. Returning true means the token was published by the
        /// override. This base version returns false, so the token is added unchanged.
        /// </summary>
        protected virtual bool OnPublishRoutingToken(IWorkflowProxyPublisher publisher, Token token, TokenBindingPath binding)
        {
            return false;
        }

        /// <summary>
        /// Put english and all currently installed customized language strings into an IEnumerable
        /// </summary>
        /// <param name="resourceName">resource to find translations for</param>
        /// <returns>IEnumerable of strings</returns>
        public IEnumerable<string> GetAllCustomTokenStringVersions(string resourceName)
        {
            // Gathers the text of one resource in each installed culture of the root workflow,
            // then in the current UI culture last. Culture names that cannot be built are reported
            // and skipped. With two installed cultures the list holds three strings, possibly
            // including duplicates or nulls for missing resources. Callers compare
            // case-insensitively against these strings so token names typed in any installed
            // language are recognised.
            List<string> foundStrings = new List<string>();
            SequentialWorkflowActivityProxy rootActivity = this.RootActivity as SequentialWorkflowActivityProxy;
            if (rootActivity != null)
            {
                foreach (string culture in rootActivity.InstalledCultures)
                {
                    try
                    {
                        foundStrings.Add(Resources.ResourceManager.GetString(resourceName, new System.Globalization.CultureInfo(culture)));
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.DiagnosticException(ex);
                    }
                }
            }

            foundStrings.Add(Resources.ResourceManager.GetString(resourceName));
            return foundStrings;
        }

        #region IManageTokens Members

        /// <summary>
        /// When a condition object exists, the step publishes five tokens about the condition
        /// event, named in the requested culture and owned by SafeName. Without a condition there
        /// are no managed tokens.
        /// </summary>
        IEnumerable<Token> IManageTokens.GetManagedTokens(System.Globalization.CultureInfo cultureInfo)
        {
            List<Token> managedTokens = new List<Token>();
            if (this.RoutingOptions.ConditionEx != null)
            {
                managedTokens.Add(new Token(this.SafeName, Resources.ResourceManager.GetString("Routing_ConditionEventInitSatisfied", cultureInfo), typeof(bool), null, false, TokenMetaTypes.Boolean));
                managedTokens.Add(new Token(this.SafeName, Resources.ResourceManager.GetString("Routing_ConditionEventDuration", cultureInfo), typeof(TimeSpan), null, false, TokenMetaTypes.TimeSpan));
                managedTokens.Add(new Token(this.SafeName, Resources.ResourceManager.GetString("Routing_ConditionEventIdToken", cultureInfo), typeof(long), null, false, TokenMetaTypes.Number | TokenMetaTypes.Identifier));
                managedTokens.Add(new Token(this.SafeName, Resources.ResourceManager.GetString("Routing_ConditionEventUser", cultureInfo), typeof(long), null, false, TokenMetaTypes.String | TokenMetaTypes.User));
                managedTokens.Add(new Token(this.SafeName, Resources.ResourceManager.GetString("Routing_ConditionEventUserSID", cultureInfo), typeof(long), null, false, TokenMetaTypes.String | TokenMetaTypes.Identifier | TokenMetaTypes.SecurityIdentifier));
            }

            return managedTokens;
        }

        #endregion

        /// <summary>
        /// Virtual hook run when the routing dialog closes. The shown hook below does the same
        /// reset, so a dialog session never inherits the previous session's scratch directory.
        /// </summary>
        protected virtual void OnRoutingDialogHidden()
        {
            this.routingDialogTrusteeDirectory = string.Empty;
        }

        private void OnRoutingDialogShown()
        {
            this.routingDialogTrusteeDirectory = string.Empty;
        }

        /// <summary>
        /// Rewrites each token in text into its fully qualified run-time form and copies the text
        /// between tokens unchanged. Text with no tokens is returned as is.
        /// </summary>
        private string TranslateTokens(string text)
        {
            List<TokenParserMatch> matches = TokenParser.RetrieveTokens(text);
            if (matches.Count > 0)
            {
                StringBuilder returnText = new StringBuilder();
                int startPosition = 0;

                foreach (TokenParserMatch tokenMatchData in matches)
                {
                    // StartIndex and EndIndex are the token's inclusive positions. For "Hi [X]
                    // bye" with the token at 3..5, "Hi " is copied, startPosition becomes 6, and
                    // the trailing copy later adds " bye".
                    string preText = text.Substring(startPosition, tokenMatchData.StartIndex - startPosition);
                    returnText.Append(preText);
                    startPosition = tokenMatchData.EndIndex + 1;

                    // First try to check known custom tokens
                    if (this.dynamicTokenMap.ContainsKey(tokenMatchData.TokenName))
                    {
                        TokenDisplayNameInfo nameInfo = this.dynamicTokenMap[tokenMatchData.TokenName];
                        string translatedToken = string.Format(Obnevio.Workflow.Resources.TokenFullNameFormat, nameInfo.ActivitySafeName, nameInfo.TokenName);
                        returnText.Append(TokenParser.CreateToken(translatedToken, tokenMatchData.RegExpText, tokenMatchData.IndexText, tokenMatchData.FormatText, addDelimiter: true));
                    }
                    // After checking known keys check for arbitrary custom tokens (custom fields, group stuff)
                    else if (tokenMatchData.IsCustomToken)
                    {
                        bool foundMatch = false;
                        // Field tokens resolve to the field-retrieval child, which
                        // PublishRetrieveFields creates from the same token scan.
                        foreach (string toTest in this.GetAllCustomTokenStringVersions("FieldsTokenName"))
                        {
                            if (string.Equals(tokenMatchData.CustomTokenName, toTest, StringComparison.OrdinalIgnoreCase))
                            {
                                string translatedToken = string.Format(Obnevio.Workflow.Resources.TokenFullNameFormat, RetrieveFieldValuesActivityName, tokenMatchData.CustomTokenValue);
                                returnText.Append(TokenParser.CreateToken(translatedToken, tokenMatchData.RegExpText, tokenMatchData.IndexText, tokenMatchData.FormatText, addDelimiter: true));
                                foundMatch = true;
                                break;
                            }
                        }

                        if (!foundMatch)
                        {
                            // The email token is resolved only when its value names the reminder
                            // count. Other email token values fall through to the user and group
                            // checks.
                            foreach (string toTest in this.GetAllCustomTokenStringVersions("CustomEmailToken"))
                            {
                                if (string.Equals(tokenMatchData.CustomTokenName, toTest, StringComparison.OrdinalIgnoreCase))
                                {
                                    foreach (string toTestReminder in this.GetAllCustomTokenStringVersions("CustomEmailToken_ReminderCount"))
                                    {
                                        if (string.Equals(tokenMatchData.CustomTokenValue, toTestReminder, StringComparison.OrdinalIgnoreCase))
                                        {
                                            // This token is only valid in the event sequence. External to the event sequence the count is 1
                                            if (string.IsNullOrEmpty(this.CurrentEscalationSequenceName))
                                            {
                                                // Outside a timer's email, the reminder-count token
                                                // becomes the plain text 1, with no token
                                                // delimiters.
                                                returnText.Append(1);
                                            }
                                            else
                                            {
                                                string translatedToken = string.Format(Resources.TokenFullNameFormat, this.CurrentEscalationSequenceName, Resources.TimerEventOptions_CurrentCountToken);
                                                returnText.Append(TokenParser.CreateToken(translatedToken, tokenMatchData.RegExpText, tokenMatchData.IndexText, tokenMatchData.FormatText, addDelimiter: true));
                                            }

                                            foundMatch = true;
                                            break;
                                        }
                                    }
                                }

                                // Leaves the outer loop once the inner reminder loop has matched.
                                if (foundMatch)
                                {
                                    break;
                                }
                            }
                        }

                        // User custom tokens are namespaced to the activity safename and start with a user-part
                        if (!foundMatch)
                        {
                            foreach (string toTest in this.GetAllCustomTokenStringVersions("UserToken"))
                            {
                                if (string.Equals(tokenMatchData.CustomTokenName, toTest, StringComparison.OrdinalIgnoreCase))
                                {
                                    // User and group tokens are namespaced under this activity's
                                    // SafeName plus a user or group part, then the token's value.
                                    string translatedToken = string.Format(Resources.UserTokenFullNameFormat, this.SafeName, Resources.UserToken, tokenMatchData.CustomTokenValue);
                                    returnText.Append(TokenParser.CreateToken(translatedToken, tokenMatchData.RegExpText, tokenMatchData.IndexText, tokenMatchData.FormatText, addDelimiter: true));
                                    foundMatch = true;
                                    break;
                                }
                            }
                        }

                        // Group custom tokens are namespaced to the activity safename and start with a group-part
                        if (!foundMatch)
                        {
                            foreach (string toTest in this.GetAllCustomTokenStringVersions("GroupToken"))
                            {
                                if (string.Equals(tokenMatchData.CustomTokenName, toTest, StringComparison.OrdinalIgnoreCase))
                                {
                                    string translatedToken = string.Format(Resources.UserTokenFullNameFormat, this.SafeName, Resources.GroupToken, tokenMatchData.CustomTokenValue);
                                    returnText.Append(TokenParser.CreateToken(translatedToken, tokenMatchData.RegExpText, tokenMatchData.IndexText, tokenMatchData.FormatText, addDelimiter: true));
                                    foundMatch = true;
                                    break;
                                }
                            }
                        }

                        if (!foundMatch)
                        {
                            // Custom tokens that match none of the known names are copied as
                            // written, with their delimiters.
                            returnText.Append(tokenMatchData.DelimitedFullTokenName);
                        }
                    }
                    // Otherwise dump this token into the string
                    else
                    {
                        returnText.Append(tokenMatchData.DelimitedFullTokenName);
                    }
                }

                string postText = text.Substring(startPosition, text.Length - startPosition);
                returnText.Append(postText);

                text = returnText.ToString();
            }

            return text;
        }

        /// <summary>
        /// Applies TranslateTokens to every text part of sourceEmail and stores the results in
        /// targetEmail. Subject, body and reply-to are replaced. Translated addresses are added to
        /// targetEmail's existing address lists rather than replacing them. Attachment names are
        /// read from and written back to targetEmail's own exported entries.
        /// </summary>
        private void TranslateEmailTokens(Email.Email sourceEmail, ref Email.Email targetEmail)
        {
            targetEmail.Subject = this.TranslateTokens(sourceEmail.Subject);
            targetEmail.Body = this.TranslateTokens(sourceEmail.Body);

            if (sourceEmail.ToAddresses.Count > 0)
            {
                for (int i = 0; i < sourceEmail.ToAddresses.Count; ++i)
                {
                    targetEmail.ToAddresses.Add(this.TranslateTokens(sourceEmail.ToAddresses[i]));
                }
            }

            if (sourceEmail.CCAddresses.Count > 0)
            {
                for (int i = 0; i < sourceEmail.CCAddresses.Count; ++i)
                {
                    targetEmail.CCAddresses.Add(this.TranslateTokens(sourceEmail.CCAddresses[i]));
                }
            }

            if (sourceEmail.BCCAddresses.Count > 0)
            {
                for (int i = 0; i < sourceEmail.BCCAddresses.Count; ++i)
                {
                    targetEmail.BCCAddresses.Add(this.TranslateTokens(sourceEmail.BCCAddresses[i]));
                }
            }

            targetEmail.ReplyTo = this.TranslateTokens(sourceEmail.ReplyTo);

            foreach (ExportedEntryProxy eachExportedEntry in targetEmail.Attachments.ExportedEntries)
            {
                eachExportedEntry.Options.Name = this.TranslateTokens(eachExportedEntry.Options.Name);
            }
        }

        /// <summary>
        /// Publishes a template-and-fields child only when a template action is set or field data
        /// exists; otherwise it returns false and publishes nothing. Field values and the template
        /// are cloned before tokens are translated, and the child is bound to the step's entry. It
        /// returns whether the child's FieldData is non-null.
        /// </summary>
        private bool PublishSetTemplate(IWorkflowProxyPublisher publisher)
        {
            bool templateNotSet = (this.routingOptions.Template.Action == AssignTemplateAction.None);
            bool fieldsAreEmpty = (this.routingOptions == null) || (this.routingOptions.FieldDataInformation == null) || (this.routingOptions.FieldDataInformation.Count == 0);

            if (fieldsAreEmpty && templateNotSet)
            {
                return false;
            }

            AssignTemplateActivityProxy setTemplateProxy = RoutingActivityPublisher.StartPublishActivity<AssignTemplateActivityProxy>(this, this.SetTemplateName);
            if (!fieldsAreEmpty)
            {
                List<FieldValue> tokenizedFieldData = new List<FieldValue>(this.routingOptions.FieldDataInformation.Count);
                foreach (FieldValue eachField in this.routingOptions.FieldDataInformation)
                {
                    // Each field is cloned first so token translation works on the copy and leaves
                    // the designer's values in their tokenised form.
                    FieldValue cloned = eachField.Clone();

                    for (int i = 0; i < eachField.InvariantValue.Length; i++)
                    {
                        cloned.InvariantValue[i] = TranslateTokens(eachField.InvariantValue[i]);
                    }
                    tokenizedFieldData.Add(cloned);
                }
                setTemplateProxy.FieldData = tokenizedFieldData;
            }

            setTemplateProxy.Template = this.routingOptions.Template.Clone() as TemplateProxyOptions;
            if (setTemplateProxy.Template.Action == AssignTemplateAction.AssignByName)
            {
                setTemplateProxy.Template.TemplateName = TranslateTokens(setTemplateProxy.Template.TemplateName);
            }

            setTemplateProxy.ProfileId = this.ProfileId;
            RoutingActivityPublisher.StopPublishActivity<AssignTemplateActivityProxy>(publisher, setTemplateProxy);
            RoutingActivityPublisher.BindEntryInformation(publisher, this, setTemplateProxy);

            return (setTemplateProxy.FieldData != null);
        }

        /// <summary>
        /// Publishes a tag child only when some tag is to be added or removed. Null tag lists are
        /// replaced with empty ones in the options first, so the count checks and later scans do
        /// not meet null. Comments on the cloned tag data are token-translated before publishing.
        /// </summary>
        private void PublishSetTags(IWorkflowProxyPublisher publisher)
        {
            if (routingOptions == null)
            {
                return;
            }

            if (routingOptions.TagsToAddInformation == null)
            {
                routingOptions.TagsToAddInformation = new List<TagValue>();
            }

            if (routingOptions.TagsToRemoveInformation == null)
            {
                routingOptions.TagsToRemoveInformation = new List<TagValue>();
            }

            if (routingOptions.TagsToAddInformation.Count == 0 && routingOptions.TagsToRemoveInformation.Count == 0)
            {
                return;
            }

            AssignTagActivityProxy setTags = RoutingActivityPublisher.StartPublishActivity<AssignTagActivityProxy>(this, this.SetTagsName);
            
            setTags.TagData = routingOptions.TagOptions.Clone();

            foreach (TagValue tag in setTags.TagData.SetTagData)
            {
                tag.Comment = TranslateTokens(tag.Comment);
            }

            foreach (TagValue tag in setTags.TagData.RemoveTagData)
            {
                tag.Comment = TranslateTokens(tag.Comment);
            }


            setTags.ProfileId = this.ProfileId;
            RoutingActivityPublisher.StopPublishActivity<AssignTagActivityProxy>(publisher, setTags);
            RoutingActivityPublisher.BindEntryInformation(publisher, this, setTags);
        }

        /// <summary>
        /// Fetches the fields that any setting refers to through field tokens. Nothing is published
        /// when no field token appears. Publish calls this before the other steps, so those values
        /// come before the steps that use them.
        /// </summary>
        private void PublishRetrieveFields(IWorkflowProxyPublisher publisher)
        {
            List<FieldNameInformation> fieldList = this.FindFieldsUsedInActivity();
            if (fieldList.Count > 0)
            {
                RetrieveFieldValueActivityProxy retrieveFields = RoutingActivityPublisher.StartPublishActivity<RetrieveFieldValueActivityProxy>(this, this.RetrieveFieldValuesActivityName);
                retrieveFields.FieldNames = fieldList;

                retrieveFields.ProfileId = this.ProfileId;
                RoutingActivityPublisher.StopPublishActivity<RetrieveFieldValueActivityProxy>(publisher, retrieveFields);
                RoutingActivityPublisher.BindEntryInformation(publisher, this, retrieveFields);
            }
        }

        /// <summary>
        /// Publishes the user or group lookup that decides where the entry goes. A SingleUser
        /// selection passes the stored internal id directly. Any other selection passes
        /// RoutingUserData after token translation as a lookup value. Directory, lookup format and
        /// display texts are copied for both cases.
        /// </summary>
        private void PublishUserFolderMapping(IWorkflowProxyPublisher publisher)
        {
            LookupTrusteeActivityProxyBase trusteeLookupActivity = null;
            LookupTrusteeProxyOptions options = new LookupTrusteeProxyOptions();

            if (this.routingOptions.RoutingSelectionOption == RoutingActivityUserSelectionOption.SingleUser)
            {
                options.TrusteeInternalId = this.RoutingOptions.RoutingUserData;
            }
            else
            {
                options.LookupValue = TranslateTokens(this.RoutingOptions.RoutingUserData);
            }

            options.LookupValueDisplay = this.RoutingOptions.RoutingUserName;
            options.LookupFormat = this.RoutingOptions.RoutingLookupFormatName;
            options.LookupFormatDisplay = this.RoutingOptions.RoutingLookupFormatDisplay;
            options.ProviderInternalId = this.RoutingOptions.RoutingDirectoryId;
            options.ProviderNameDisplay = this.RoutingOptions.RoutingDirectoryName;

            // Group routing fetches the member list only for the All option and enables round
            // robin for RoundRobin. It demands a valid folder only when neither a specified folder
            // nor member folders supply one. The step's Group and User bindings come from the
            // found group and the round-robin pick.
            if (this.routingOptions.RouteToGroup)
            {
                trusteeLookupActivity = RoutingActivityPublisher.StartPublishActivity<LookupGroupActivityProxy>(this, this.LookupUserActivityName);
                trusteeLookupActivity.ProxyOptions = options;
                ((LookupGroupActivityProxy)trusteeLookupActivity).RetrieveGroupMembers = (this.RoutingOptions.GroupRoutingOption == RouteToGroupMembersStyle.All);

                if (this.RoutingOptions.UseCustomFolders)
                {
                    trusteeLookupActivity.FolderOptions = new LookupTrusteeProxyFolderOptions();
                    trusteeLookupActivity.FolderOptions.FolderMapOptions.CustomMappingId = this.RoutingOptions.FolderMapOptions.CustomMappingId;
                    trusteeLookupActivity.FolderOptions.FolderMapOptions.CustomMappingName = this.RoutingOptions.FolderMapOptions.CustomMappingName;
                }

                trusteeLookupActivity.RoundRobin = (this.routingOptions.GroupRoutingOption == RouteToGroupMembersStyle.RoundRobin);
                if (!this.RoutingOptions.RouteToSpecifiedFolder && !this.RoutingOptions.RouteToGroupMemberFolders)
                {
                    trusteeLookupActivity.RequireValidFolder = true;
                }

                RoutingActivityPublisher.StopPublishActivity<LookupGroupActivityProxy>(publisher, trusteeLookupActivity as LookupGroupActivityProxy);

                publisher.AddBinding(this, "Group", trusteeLookupActivity, "FoundTrustee");
                publisher.AddBinding(this, "User", trusteeLookupActivity, "RoundRobinTrustee");
            }
            else
            {
                // Single-user routing demands a valid folder unless a specified folder is used.
                // The step's User binding comes from the found user.
                trusteeLookupActivity = RoutingActivityPublisher.StartPublishActivity<LookupUserActivityProxy>(this, this.LookupUserActivityName);
                trusteeLookupActivity.ProxyOptions = options;

                if (this.RoutingOptions.UseCustomFolders)
                {
                    trusteeLookupActivity.FolderOptions = new LookupTrusteeProxyFolderOptions();
                    trusteeLookupActivity.FolderOptions.FolderMapOptions.CustomMappingId = this.RoutingOptions.FolderMapOptions.CustomMappingId;
                    trusteeLookupActivity.FolderOptions.FolderMapOptions.CustomMappingName = this.RoutingOptions.FolderMapOptions.CustomMappingName;
                }

                if (!this.RoutingOptions.RouteToSpecifiedFolder)
                {
                    trusteeLookupActivity.RequireValidFolder = true;
                }

                RoutingActivityPublisher.StopPublishActivity<LookupUserActivityProxy>(publisher, trusteeLookupActivity as LookupUserActivityProxy);
                publisher.AddBinding(this, "User", trusteeLookupActivity, "FoundTrustee");
            }


            //User/Group Folder
            if (this.routingOptions.RouteToGroup && this.routingOptions.RouteToGroupMemberFolders && this.routingOptions.GroupRoutingOption == RouteToGroupMembersStyle.All)
            {
                MoveEntryTaskActivityProxy currentUserFolderMove = RoutingActivityPublisher.StartPublishActivity<MoveEntryTaskActivityProxy>(this, this.MoveEntryName);
                currentUserFolderMove.Options = this.routingOptions.MoveEntryOptions.Clone();
                // TokenParser.CreateToken wraps the name in token delimiters. TranslateTokens
                // finds the result in dynamicTokenMap and qualifies it with
                // ForEachUserActivityName, so each iteration moves the entry to the current
                // member's folder.
                currentUserFolderMove.NewPath.Path = TranslateTokens(TokenParser.CreateToken(RoutingActivityProxy.DynamicToken_CurrentUserWorkingFolder));
                currentUserFolderMove.ProfileId = this.ProfileId;

                ForEachUserActivityProxy forEachUserActivity = RoutingActivityPublisher.StartPublishActivity<ForEachUserActivityProxy>(this, this.ForEachUserActivityName);
                forEachUserActivity.SkipUsersWithNoFolder = true;

                ForEachActivityChildContainer childContainer = new ForEachActivityChildContainer();
                childContainer.DisplayName = this.ForEachChildContainerActivityName;
                childContainer.AddChild(currentUserFolderMove);
                forEachUserActivity.AddChild(childContainer);

                RoutingActivityPublisher.StopPublishActivity<ForEachUserActivityProxy>(publisher, forEachUserActivity);

                publisher.AddBinding(forEachUserActivity, "Collection", trusteeLookupActivity, "ResultsFile");
                RoutingActivityPublisher.BindEntryInformation(publisher, this, currentUserFolderMove);
                publisher.AddBinding(this, "RoutedEntry", currentUserFolderMove, "EntryInformation");
                publisher.AddBinding(this, "RoutingFolder", currentUserFolderMove, "ParentFolder");
            }
        }

        /// <summary>
        /// Publishes shortcut cleanup only when the flag is set. It uses the plural child name for
        /// group routing with the All option and the singular one otherwise. Both share the
        /// subscription id used by the cancellation and fault cleanup that Publish adds, so all of
        /// them act on the same shortcuts.
        /// </summary>
        private void PublishDeleteShortcut(IWorkflowProxyPublisher publisher)
        {
            if (this.routingOptions == null || !this.routingOptions.HasFlag(RoutingActivityOptionFlags.CleanupShortcut))
            {
                return;
            }

            if (this.routingOptions.RouteToGroup && this.routingOptions.GroupRoutingOption == RouteToGroupMembersStyle.All)
            {
                CleanupShortcutsActivityProxy deleteShortcut = RoutingActivityPublisher.StartPublishActivity<CleanupShortcutsActivityProxy>(this, this.DeleteShortcutsName);
                deleteShortcut.ProfileId = this.ProfileId;
                deleteShortcut.Options.SubscriptionId = this.subscriptionId;
                RoutingActivityPublisher.StopPublishActivity<CleanupShortcutsActivityProxy>(publisher, deleteShortcut);
            }
            else
            {
                CleanupShortcutsActivityProxy deleteShortcut = RoutingActivityPublisher.StartPublishActivity<CleanupShortcutsActivityProxy>(this, this.DeleteShortcutName);
                deleteShortcut.ProfileId = this.ProfileId;
                deleteShortcut.Options.SubscriptionId = this.subscriptionId;
                RoutingActivityPublisher.StopPublishActivity<CleanupShortcutsActivityProxy>(publisher, deleteShortcut);
            }
        }

        /// <summary>
        /// Publishes the single move and keeps it in moveEntryProxy so PublishWaitActivity can bind
        /// to its output. For user routing, or round-robin group routing, without a specified
        /// folder, the path becomes the user working-folder token. Other group routing to the
        /// group's folder uses the group working-folder token. In every other case the path from
        /// MoveEntryOptions is kept.
        /// </summary>
        private void PublishMoveEntry(IWorkflowProxyPublisher publisher)
        {
            this.moveEntryProxy = RoutingActivityPublisher.StartPublishActivity<MoveEntryTaskActivityProxy>(this, this.MoveEntryName);
            this.moveEntryProxy.Options = this.routingOptions.MoveEntryOptions.Clone();

            if (this.RoutingOptions.RouteToUser || this.RoutingOptions.RouteToGroup)
            {
                if (!this.RoutingOptions.RouteToSpecifiedFolder)
                {
                    if (this.RoutingOptions.RouteToUser || (this.RoutingOptions.GroupRoutingOption == RouteToGroupMembersStyle.RoundRobin))
                    {
                        this.moveEntryProxy.NewPath.Path = TranslateTokens(TokenParser.CreateToken(RoutingActivityProxy.DynamicToken_UserWorkingFolder));
                    }
                    else
                    {
                        if (this.RoutingOptions.RouteToGroupFolder)
                        {
                            this.moveEntryProxy.NewPath.Path = TranslateTokens(TokenParser.CreateToken(RoutingActivityProxy.DynamicToken_GroupWorkingFolder));
                        }
                    }
                }
            }
            // Translates the path once more, which covers a user-entered path that none of the
            // branches above replaced.
            this.moveEntryProxy.NewPath.Path = TranslateTokens(this.moveEntryProxy.NewPath.Path);
            this.moveEntryProxy.ProfileId = this.ProfileId;
            RoutingActivityPublisher.StopPublishActivity<MoveEntryTaskActivityProxy>(publisher, this.moveEntryProxy);
            RoutingActivityPublisher.BindEntryInformation(publisher, this, this.moveEntryProxy);
            // These bindings give the step's placeholder properties their values: the moved entry
            // and its new parent folder.
            publisher.AddBinding(this, "RoutedEntry", this.moveEntryProxy, "OutputEntry");
            publisher.AddBinding(this, "RoutingFolder", this.moveEntryProxy, "ParentFolder");
        }

        /// <summary>
        /// Sends the unscheduled emails right away; scheduled ones are published as escalations in
        /// PublishWaitActivity. Numbering counts only unscheduled emails, so [unscheduled,
        /// scheduled, unscheduled] publishes Email1 and Email2 under SafeName.
        /// </summary>
        private void PublishEmails(IWorkflowProxyPublisher publisher)
        {
            int workingCount = 0;
            for (int i = 0; i < this.routingOptions.RoutingEmails.Count; ++i)
            {
                if (this.routingOptions.RoutingEmails[i].ActiveSchedule == false)
                {

                    this.PublishEmail(publisher, this.routingOptions.RoutingEmails[i].Email, this.EmailActivityBaseName + (workingCount + 1).ToString());
                    workingCount++;
                }
            }
        }

        /// <summary>
        /// Works on a clone so token translation never touches the email kept in the options.
        /// </summary>
        private void PublishEmail(IWorkflowProxyPublisher publisher, Email.Email email, string name)
        {
            EmailSequenceProxy emailProxy = RoutingActivityPublisher.StartPublishActivity<EmailSequenceProxy>(this, name);
            Email.Email translatedEmail = email.Clone();
            this.TranslateEmailTokens(email, ref translatedEmail);

            emailProxy.Email = translatedEmail;
            RoutingActivityPublisher.StopPublishActivity<EmailSequenceProxy>(publisher, emailProxy);
        }

        /// <summary>
        /// Publishes the wait for the routing condition. Without scheduled emails the wait is
        /// published alone. With them, an event sequence holds a main sequence with the wait plus
        /// one timer per scheduled email, each timer owning its email. Only the outer event
        /// sequence is handed to StopPublishActivity; the other pieces reach the tree as its
        /// children.
        /// </summary>
        private void PublishWaitActivity(IWorkflowProxyPublisher publisher)
        {
            WaitForEntryChangedActivityProxy entryChange = null;
            EventSequenceProxy eventSequenceProxy = null;

            bool hasTimer = false;
            if (this.routingOptions.RoutingEmails != null)
            {
                foreach (RoutingEmailOptions emailOptions in this.routingOptions.RoutingEmails)
                {
                    if (emailOptions.ActiveSchedule)
                    {
                        hasTimer = true;
                        break;
                    }
                }
            }

            if (hasTimer)
            {
                eventSequenceProxy = RoutingActivityPublisher.StartPublishActivity<EventSequenceProxy>(this, this.EscalationSequenceActivityName);
            }

            entryChange = RoutingActivityPublisher.StartPublishActivity<WaitForEntryChangedActivityProxy>(this, this.WaitTillRoutedActivityName);
            entryChange.Condition = this.routingOptions.ConditionEx;
            entryChange.ProfileId = this.ProfileId;

            if (eventSequenceProxy != null)
            {
                SequenceActivityProxy mainSequence = RoutingActivityPublisher.StartPublishActivity<SequenceActivityProxy>(this, this.EscalationSequenceActivityName + EscalationMainSequence);
                mainSequence.AddChild(entryChange);
                eventSequenceProxy.AddChild(mainSequence);

                int reminderCount = 0;
                foreach (RoutingEmailOptions emailOptions in this.routingOptions.RoutingEmails)
                {
                    if (emailOptions.ActiveSchedule)
                    {
                        reminderCount++;
                        string timerName = this.EscalationSequenceActivityName + string.Format(EscalationTimerSequence, reminderCount);
                        string escalationSequenceEmailName = this.EscalationSequenceActivityName + string.Format(EscalationSequenceEmail, reminderCount);

                        // Set only while this timer's email is translated, so the reminder-count
                        // token resolves to this timer's count. It is cleared after each timer, so
                        // later translations fall back to the literal 1.
                        this.CurrentEscalationSequenceName = timerName;

                        TimerEventActivityProxy timer = RoutingActivityPublisher.StartPublishActivity<TimerEventActivityProxy>(this, timerName);
                        timer.InitialWait = emailOptions.TimerOptions.InitialWait.Clone();
                        timer.RetryOptions = emailOptions.TimerOptions.RepeatOptions.Clone();

                        // Duration and retry values may contain tokens, so they are translated on
                        // the clones before the timer is published.
                        timer.InitialWait.Days = this.TranslateTokens(timer.InitialWait.Days);
                        timer.InitialWait.Hours = this.TranslateTokens(timer.InitialWait.Hours);
                        timer.InitialWait.Minutes = this.TranslateTokens(timer.InitialWait.Minutes);

                        timer.RetryOptions.MaximumExecutionCount = this.TranslateTokens(timer.RetryOptions.MaximumExecutionCount);
                        timer.RetryOptions.WaitTime = this.TranslateTokens(timer.RetryOptions.WaitTime);

                        EmailSequenceProxy email = RoutingActivityPublisher.StartPublishActivity<EmailSequenceProxy>(this, escalationSequenceEmailName);
                        Email.Email translatedEmail = emailOptions.Email.Clone();
                        this.TranslateEmailTokens(emailOptions.Email, ref translatedEmail);
                        email.Email = translatedEmail;

                        timer.AddChild(email);
                        eventSequenceProxy.AddChild(timer);

                        this.CurrentEscalationSequenceName = string.Empty;
                    }
                }

                RoutingActivityPublisher.StopPublishActivity<EventSequenceProxy>(publisher, eventSequenceProxy);
            }
            else
            {

                RoutingActivityPublisher.StopPublishActivity<WaitForEntryChangedActivityProxy>(publisher, entryChange);
            }

            //Binding for the condition
            switch (this.routingOptions.ConditionTarget)
            {
                // The input-entry target watches the entry the step received, through its
                // EntryInformation binding.
                case RoutingActivityConditionTarget.InputEntry:
                    RoutingActivityPublisher.BindEntryInformation(publisher, this, entryChange);
                    break;
                case RoutingActivityConditionTarget.Destination:
                    // This binding uses moveEntryProxy, which only exists if PublishMoveEntry ran
                    // earlier in this Publish call; otherwise the input entry is watched.
                    if (this.moveEntryProxy != null)
                    {
                        publisher.AddBinding(entryChange, "EntryInformation", typeof(EntryInformation82), this.moveEntryProxy, "ParentFolder");
                    }
                    else
                    {
                        RoutingActivityPublisher.BindEntryInformation(publisher, this, entryChange);
                    }
                    break;
                case RoutingActivityConditionTarget.None:
                // With no explicit target, the wait watches the entry bound to the move child when
                // a move was published, and the step's input entry otherwise.
                default:
                    if (this.moveEntryProxy != null)
                    {
                        RoutingActivityPublisher.BindEntryInformation(publisher, this.moveEntryProxy, entryChange);
                    }
                    else
                    {
                        RoutingActivityPublisher.BindEntryInformation(publisher, this, entryChange);
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns a clone of each field value with every invariant value token-translated, in the
        /// original order. The options' own field data is not changed.
        /// </summary>
        private List<FieldValue> CreateTokenizedFieldData()
        {
            List<FieldValue> fields = new List<FieldValue>(this.routingOptions.FieldDataInformation.Count);

            for (int i = 0; i < this.routingOptions.FieldDataInformation.Count; ++i)
            {
                FieldValue eachFieldValue = this.routingOptions.FieldDataInformation[i].Clone();
                if (eachFieldValue.InvariantValue.Length > 0)
                {
                    for (int j = 0; j < eachFieldValue.InvariantValue.Length; j++)
                    {
                        eachFieldValue.InvariantValue[j] = this.TranslateTokens(eachFieldValue.InvariantValue[j]);
                    }
                }

                fields.Add(eachFieldValue);
            }

            return fields;
        }

        /// <summary>
        /// Scans every setting that may hold field tokens: user data, template name (only when
        /// assigned by name), field values, comments of tags to add, all routing emails and the
        /// specified folder. It returns each referenced field and index once. PublishRetrieveFields
        /// publishes nothing when the list is empty.
        /// </summary>
        private List<FieldNameInformation> FindFieldsUsedInActivity()
        {
            List<FieldNameInformation> fieldsList = new List<FieldNameInformation>();
            List<TokenParserMatch> matches = new List<TokenParserMatch>();

            matches.AddRange(TokenParser.RetrieveTokens(this.routingOptions.RoutingUserData));

            if (this.routingOptions.Template.Action == AssignTemplateAction.AssignByName)
            {
                matches.AddRange(TokenParser.RetrieveTokens(this.routingOptions.Template.TemplateName));
            }

            foreach (FieldValue eachValue in this.routingOptions.FieldDataInformation)
            {
                foreach (string eachFieldValue in eachValue.InvariantValue)
                {
                    matches.AddRange(TokenParser.RetrieveTokens(eachFieldValue));
                }
            }

            foreach (TagValue eachValue in this.routingOptions.TagsToAddInformation)
            {
                matches.AddRange(TokenParser.RetrieveTokens(eachValue.Comment));
            }

            foreach (RoutingEmailOptions eachRoutingEmail in this.routingOptions.RoutingEmails)
            {
                this.ParseFieldTokens(matches, eachRoutingEmail);
            }

            //Parse the "destination folder" field
            matches.AddRange(TokenParser.RetrieveTokens(this.routingOptions.SpecifiedFolder));

            this.ParseFieldTokens(matches, fieldsList);

            return this.CompactFieldList(fieldsList);
        }

        /// <summary>
        /// Adds the tokens of one email's addresses, subject, body, attachment names and reply-to.
        /// For a scheduled email it also adds the timer's duration, date and retry settings.
        /// </summary>
        private void ParseFieldTokens(List<TokenParserMatch> matches, RoutingEmailOptions emailOptions)
        {
            Email.Email email = emailOptions.Email;

            foreach (string eachToAddress in email.ToAddresses)
            {
                matches.AddRange(TokenParser.RetrieveTokens(eachToAddress));
            }

            foreach (string eachBCCAddress in email.BCCAddresses)
            {
                matches.AddRange(TokenParser.RetrieveTokens(eachBCCAddress));
            }

            foreach (string eachCCAddress in email.CCAddresses)
            {
                matches.AddRange(TokenParser.RetrieveTokens(eachCCAddress));
            }

            matches.AddRange(TokenParser.RetrieveTokens(email.Subject));
            matches.AddRange(TokenParser.RetrieveTokens(email.Body));

            foreach (ExportedEntryProxy eachExportedEntry in email.Attachments.ExportedEntries)
            {
                matches.AddRange(TokenParser.RetrieveTokens(eachExportedEntry.Options.Name));
            }

            matches.AddRange(TokenParser.RetrieveTokens(email.ReplyTo));

            if (emailOptions.ActiveSchedule)
            {
                DurationInformation duration = emailOptions.TimerOptions.InitialWait;
                matches.AddRange(TokenParser.RetrieveTokens(duration.Days));
                matches.AddRange(TokenParser.RetrieveTokens(duration.Hours));
                matches.AddRange(TokenParser.RetrieveTokens(duration.Minutes));
                matches.AddRange(TokenParser.RetrieveTokens(duration.SpecifiedDateTime));

                EscalationRetryOptions escalation = emailOptions.TimerOptions.RepeatOptions;
                matches.AddRange(TokenParser.RetrieveTokens(escalation.MaximumExecutionCount));
                matches.AddRange(TokenParser.RetrieveTokens(escalation.WaitTime));
            }

        }

        /// <summary>
        /// Parse all for all occurances of [RetrieveFields.xyz(123)] in the specified TokenParserMatch collection
        /// Add any Retrieve Field tokens to the FieldNameInformation collection
        /// </summary>
        /// <param name="fieldList">The collection that found field tokens will be added to</param>
        private void ParseFieldTokens(List<TokenParserMatch> matches, List<FieldNameInformation> fieldList)
        {
            // Keeps only custom tokens whose name matches the fields token name in some installed
            // language. Each becomes a field request read as a string. A non-numeric index text
            // leaves the index at 0. A match with value "Invoice" and index text "2" becomes field
            // "Invoice", index 2.
            foreach (TokenParserMatch match in matches)
            {
                foreach (string toTest in this.GetAllCustomTokenStringVersions("FieldsTokenName"))
                {
                    if (match.IsCustomToken && string.Equals(toTest, match.CustomTokenName, StringComparison.OrdinalIgnoreCase))
                    {
                        int index = 0;
                        if (match.IsIndexed)
                        {
                            int.TryParse(match.IndexText, out index);
                        }

                        fieldList.Add(new FieldNameInformation(match.CustomTokenValue, index, Obnevio.ComponentModel.FieldType.String));
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Make sure that the FieldNameInformation collection doesn't contain duplicated entries
        /// </summary>
        /// <param name="fieldList">A preparsed collection of FieldNameInformation</param>
        /// <returns>The compacted collection</returns>
        private List<FieldNameInformation> CompactFieldList(List<FieldNameInformation> fieldList)
        {
            // Removes repeated field-and-index pairs, keeping the first occurrence and the
            // original order. Fields are compared with ==. For example, [(A,0),(B,1),(A,0)]
            // becomes [(A,0),(B,1)].
            List<FieldNameInformation> compactList = new List<FieldNameInformation>();
            foreach (FieldNameInformation info in fieldList)
            {
                bool duplicateFound = false;
                foreach (FieldNameInformation innerInfo in compactList)
                {
                    if (info.Field == innerInfo.Field && info.Index == innerInfo.Index)
                    {
                        duplicateFound = true;
                        break;
                    }
                }

                if (!duplicateFound)
                {
                    compactList.Add(info);
                }
            }

            return compactList;
        }

        /// <summary>
        /// Maps each dynamic folder token to the token and activity that supply it at run time.
        /// FolderMapping and UserWorkingFolder both point at this step's user working-folder token.
        /// GroupWorkingFolder points at its group working-folder token. CurrentUserWorkingFolder
        /// keeps its own name but points at the ForEach child. The map is cleared and rebuilt
        /// because every target depends on the current SafeName.
        /// </summary>
        private void InitializeDynamicTokenMap()
        {
            this.dynamicTokenMap.Clear();

            this.dynamicTokenMap[RoutingActivityProxy.DynamicToken_FolderMapping] = new TokenDisplayNameInfo(
                RoutingActivityProxy.DynamicToken_Value_UserWorkingFolder,
                this.SafeName
                );

            this.dynamicTokenMap[RoutingActivityProxy.DynamicToken_CurrentUserWorkingFolder] = new TokenDisplayNameInfo(
                RoutingActivityProxy.DynamicToken_CurrentUserWorkingFolder,
                this.ForEachUserActivityName
                );

            this.dynamicTokenMap[RoutingActivityProxy.DynamicToken_GroupWorkingFolder] = new TokenDisplayNameInfo(
                RoutingActivityProxy.DynamicToken_Value_GroupWorkingFolder,
                this.SafeName
                );

            this.dynamicTokenMap[RoutingActivityProxy.DynamicToken_UserWorkingFolder] = new TokenDisplayNameInfo(
                RoutingActivityProxy.DynamicToken_Value_UserWorkingFolder,
                this.SafeName
                );
        }

        #region Holds most of the <see langword="bindable"/> values that end users can interact with
        /// <summary>
        /// The one object holding every user setting. Most members dereference it without a null
        /// check; WriteProperties recreates it when it is null.
        /// </summary>
        private RoutingActivityOptions routingOptions;
        #endregion

        /// <summary>
        /// The single move child from the current Publish call. It is reset at the start of
        /// Publish, set by PublishMoveEntry, and read by PublishWaitActivity for the condition
        /// binding.
        /// </summary>
        private MoveEntryTaskActivityProxy moveEntryProxy;
        private Guid subscriptionId = Guid.Empty;
        /// <summary>
        /// Lookup used by TranslateTokens. Keys are the token names typed by the user; values give
        /// the qualified token and the owning activity.
        /// </summary>
        private Dictionary<string, TokenDisplayNameInfo> dynamicTokenMap = new Dictionary<string, TokenDisplayNameInfo>();

        /// <summary>
        /// Transient dialog and validation state that WriteProperties does not write.
        /// </summary>
        [NonSerialized]
        private bool routingDialogIsShown;

        [NonSerialized]
        private bool validatingBindings;

        [NonSerialized]
        private string routingDialogTrusteeDirectory;

        #region IServiceProvider Members

        /// <summary>
        /// Supplies a condition summary generator built from the current options and
        /// EntryInformation binding, and returns this activity itself for IActivityProxyEx. Any
        /// other service type yields null.
        /// </summary>
        object IServiceProvider.GetService(Type serviceType)
        {
            if (serviceType == typeof(IConditionSummaryGenerator))
            {
                ActivityBindingProxy entryInfoBinding = this.GetBinding("EntryInformation");
                return new RoutingActivityOptions.ConditionSummaryGenerator(this.RoutingOptions, entryInfoBinding);
            }
            else if(serviceType == typeof(IActivityProxyEx))
            {
                return this;
            }

            return null;
        }

        #endregion
        /// <summary>
        /// Read-only pair of a run-time token name and the safe name of the activity that owns it,
        /// used as dynamicTokenMap values.
        /// </summary>
        private class TokenDisplayNameInfo
        {
            public TokenDisplayNameInfo(string tokenName, string activitySafeName)
            {
                this.activitySafeName = activitySafeName;
                this.tokenName = tokenName;
            }

            public string TokenName
            {
                get
                {
                    return this.tokenName;
                }
            }

            public string ActivitySafeName
            {
                get
                {
                    return this.activitySafeName;
                }
            }

            private string tokenName;
            private string activitySafeName;
        }
    }
}
