using System;
using System.ComponentModel.Design;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.Activities;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.LookupUser.Runtime;
using System.Globalization;
using System.Diagnostics; 

namespace Obnevio.Workflow.Activities.Routing
{
    /// <summary>
    /// A workflow sequence activity that routes the entry. This sequence is used as a proxy for <see cref="RoutingActivityProxy"/> and <see cref="RoutingGroupProxy"/>.
    /// </summary>
    public class RoutingSequence : SequenceActivity, IConnectionProfile, ISubscription
    {
        internal const string EntryInformationPropertyName = "EntryInformation";

        internal const string RoutedEntryPropertyName = "RoutedEntry";

        internal const string RoutingFolderPropertyName = "RoutingFolder";

        internal const string GroupPropertyName = "Group";

        internal const string UserPropertyName = "User";

        /// <summary>
        /// The connection profile ID property name.
        /// </summary>
        internal const string ConnectionProfileIdPropertyName = "ConnectionProfileId";

        internal const string SubscriptionIdPropertyName = "SubscriptionId";

        #region Dependency Properties
        /// <summary>
        /// The entry information dependency property
        /// </summary>
        public static DependencyProperty EntryInformationProperty = DependencyProperty.Register(RoutingSequence.EntryInformationPropertyName, typeof(EntryInformation82), typeof(RoutingSequence));
        /// <summary>
        /// The routed entry dependency property
        /// </summary>
        public static DependencyProperty RoutedEntryProperty = DependencyProperty.Register(RoutingSequence.RoutedEntryPropertyName, typeof(EntryInformation82), typeof(RoutingSequence));
        /// <summary>
        /// The routing folder dependency property
        /// </summary>
        public static DependencyProperty RoutingFolderProperty = DependencyProperty.Register(RoutingSequence.RoutingFolderPropertyName, typeof(EntryInformation82), typeof(RoutingSequence));
        /// <summary>
        /// the group dependency property
        /// </summary>
        public static DependencyProperty GroupProperty = DependencyProperty.Register(RoutingSequence.GroupPropertyName, typeof(LookupTrustee), typeof(RoutingSequence));
        /// <summary>
        /// The user dependency property
        /// </summary>
        public static DependencyProperty UserProperty = DependencyProperty.Register(RoutingSequence.UserPropertyName, typeof(LookupTrustee), typeof(RoutingSequence));
        #endregion

        /// <summary>
        /// The connection profile identifier.
        /// </summary>
        private Guid profileId = Guid.Empty;

        /// <summary>
        /// The subscription identifier.
        /// </summary>
        private Guid subscriptionId = Guid.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="RoutingSequence"/> class.
        /// </summary>
        public RoutingSequence()
            : base()
        {
        }

        /// <summary>
        /// Gets or sets the entry that raised the event.
        /// </summary>
        /// <value>The entry information.</value>
        public EntryInformation82 EntryInformation
        {
            get
            {
                // Reads the value in a set order: this sequence's own property, then the shared
                // EntryInformation82 property, then the one on the root activity.
                EntryInformation82 entryInformation = GetValue(RoutingSequence.EntryInformationProperty) as EntryInformation82;
                if (entryInformation == null)
                    entryInformation = GetValue(EntryInformation82.EntryInformationProperty) as EntryInformation82;
                if (entryInformation == null)
                {
                    Activity activity = ActivityUtils.GetRootActivity(this);
                    if (activity != null)
                    {
                        // This cast throws if the root holds a value of another type, while the
                        // earlier reads return null instead.
                        entryInformation = (EntryInformation82)activity.GetValue(EntryInformation82.EntryInformationProperty);
                    }
                }
                return entryInformation;
            }
            set
            {
                SetValue(RoutingSequence.EntryInformationProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the routed entry.
        /// </summary>
        /// <value>The routed entry.</value>
        public EntryInformation82 RoutedEntry
        {
            get
            {
                return (EntryInformation82)GetValue(RoutingSequence.RoutedEntryProperty);
            }
            set
            {
                SetValue(RoutingSequence.RoutedEntryProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the routing folder.
        /// </summary>
        /// <value>The routing folder.</value>
        public EntryInformation82 RoutingFolder
        {
            get
            {
                return (EntryInformation82)GetValue(RoutingSequence.RoutingFolderProperty);
            }
            set
            {
                SetValue(RoutingSequence.RoutingFolderProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the group.
        /// </summary>
        /// <value>The group.</value>
        public LookupTrustee Group
        {
            get
            {
                return (LookupTrustee)GetValue(RoutingSequence.GroupProperty);
            }
            set
            {
                this.SetValue(RoutingSequence.GroupProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the user.
        /// </summary>
        /// <value>The user.</value>
        public LookupTrustee User
        {
            get
            {
                return (LookupTrustee)this.GetValue(RoutingSequence.UserProperty);
            }
            set
            {
                this.SetValue(RoutingSequence.UserProperty, value);
            }
        }

        /// <summary>
        /// Initializes the properties of the activity.
        /// </summary>
        protected override void InitializeProperties()
        {
            base.InitializeProperties();
        }

        /// <summary>
        /// Implements Execute.  This method is the main work items for the Routing Activity.
        /// </summary>
        /// <param name="executionContext">The execution context.</param>
        /// <returns>The execution status.</returns>
        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            EntryInformation82 userEntry = (EntryInformation82)GetValue(RoutingSequence.EntryInformationProperty);
            // An entry with Id -1, no path and no binding is treated as not set and is replaced by
            // the workflow's own entry before the children run.
            if (userEntry != null && userEntry.Id == -1 && string.IsNullOrEmpty(userEntry.Path) &&
                !IsBindingSet(RoutingSequence.EntryInformationProperty))
            {
                SequentialWorkflow sequentialWorkflow = ActivityUtils.GetRootActivity(this) as SequentialWorkflow;
                if (sequentialWorkflow != null && sequentialWorkflow.StartingEntry != null)
                {
                    userEntry = sequentialWorkflow.StartingEntry;
                    // Sets the value through the property so child activities bound to
                    // EntryInformation see the workflow entry.
                    EntryInformation = userEntry;
                }
            }
            return base.Execute(executionContext);
        }

        /// <summary>
        /// called when sequence is complete.
        /// </summary>
        /// <param name="executionContext">The execution context.</param>
        protected override void OnSequenceComplete(ActivityExecutionContext executionContext)
        {
            base.OnSequenceComplete(executionContext);

            try
            {
                // The wait-condition child is found by this naming pattern; if it is absent, no
                // condition tokens are set.
                string conditionId = this.QualifiedName + "_LoopTillRouted";
                Activity conditionActivity = this.GetActivityByName(conditionId, true);
                if (conditionActivity != null)
                {
                    ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);

                    // These defaults are published as they are if the token service cannot resolve
                    // the tokens.
                    object conditionEventId = 0;
                    object conditionUser = string.Empty;
                    object conditionUserSID = string.Empty;
                    object conditionDuration = TimeSpan.Zero;
                    object conditionInitSatisfied = false;

                    ResolveTokenOptions options = new ResolveTokenOptions();
                    options.ContextActivity = executionContext.Activity;
                    options.ResolveMethod = ResolveTokenMethod.Context;

                    // Only the first culture is used, because the loop always breaks after one
                    // pass; the token names come from the resource manager in that context.
                    foreach (CultureInfo culture in ActivityUtils.GetEachCultureInfo(executionContext, true))
                    {
                        string TokenEventId = string.Format("{0}_{1}", conditionId, Resources.ResourceManager.GetString("TokenEventId"));
                        string TokenUserName = string.Format("{0}_{1}", conditionId, Resources.ResourceManager.GetString("TokenUserName"));
                        string TokenUserSID = string.Format("{0}_{1}", conditionId, Resources.ResourceManager.GetString("TokenUserSid"));
                        string conditionDurationToken = string.Format("{0}_{1}", conditionId, Resources.ResourceManager.GetString("WaitConditionToken_Duration"));
                        string conditionInitSatisfiedToken = string.Format("{0}_{1}", conditionId, Resources.ResourceManager.GetString("WaitConditionToken_InitiallySatisfied"));

                        options.Text = TokenParser.CreateToken(TokenEventId, true);
                        conditionEventId = tokenService.ResolveTokens(options).ResultValue;
                        options.Text = TokenParser.CreateToken(TokenUserName, true);
                        conditionUser = tokenService.ResolveTokens(options).ResultValue;
                        options.Text = TokenParser.CreateToken(TokenUserSID, true);
                        conditionUserSID = tokenService.ResolveTokens(options).ResultValue;
                        options.Text = TokenParser.CreateToken(conditionDurationToken, true);
                        conditionDuration = tokenService.ResolveTokens(options).ResultValue;
                        options.Text = TokenParser.CreateToken(conditionInitSatisfiedToken, true);
                        conditionInitSatisfied = tokenService.ResolveTokens(options).ResultValue;
                        break;
                    }

                    // Copies the condition child's results to tokens on this activity, so later
                    // steps can read them without knowing the child's name.
                    tokenService.SetTokenValue(Resources.ResourceManager, executionContext.Activity, "Routing_ConditionEventIdToken", conditionEventId);
                    tokenService.SetTokenValue(Resources.ResourceManager, executionContext.Activity, "Routing_ConditionEventUser", conditionUser);
                    tokenService.SetTokenValue(Resources.ResourceManager, executionContext.Activity, "Routing_ConditionEventUserSID", conditionUserSID);
                    tokenService.SetTokenValue(Resources.ResourceManager, executionContext.Activity, "Routing_ConditionEventDuration", conditionDuration);
                    tokenService.SetTokenValue(Resources.ResourceManager, executionContext.Activity, "Routing_ConditionEventInitSatisfied", conditionInitSatisfied);
                }
            }
            catch (Exception ex)
            {
                WfLog.Trace(ex);
            }
        }

        #region IConnectionProfile Members

        /// <summary>
        /// Gets or sets the connection profile id for use by this activity.
        /// </summary>
        /// <value>The profile id.</value>
        public Guid ProfileId
        {
            get
            {
                return this.profileId;
            }
            set
            {
                this.profileId = value;
            }
        }

        /// <summary>
        /// Gets or sets the connection profile for use by this activity.
        /// </summary>
        /// <value>The connection profile.</value>
        public Obnevio.Connection.ConnectionProfile ConnectionProfile
        {
            get
            {
                // Always returns null and ignores assignment; only ProfileId holds the connection
                // choice.
                return null;
            }
            [DebuggerStepThrough()]
            set
            {
            }
        }

        #endregion

        #region ISubscription Members

        /// <summary>
        /// Gets or sets the subscription id for use by this activity.
        /// </summary>
        /// <value>The subscription id.</value>
        public Guid SubscriptionId
        {
            get
            {
                return subscriptionId;
            }
            set
            {
                subscriptionId = value;
            }
        }

        #endregion
    }
}
