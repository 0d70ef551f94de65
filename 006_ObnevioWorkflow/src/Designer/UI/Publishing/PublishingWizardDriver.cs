/*
 * Runs a publishing wizard dialog that publishes the open workflow and then, if the user asks,
 * creates or edits a condition or schedule starting rule for it. The private constructor
 * subscribes to the wizard's events. Page events are routed by page type to handlers that fill the
 * page's controls when it is shown. When a page is closed, those handlers copy the user's values
 * back and set the event's PageType to pick the next page. Workflow and rule publishing run on
 * thread pool threads and report back through the wizard's Notify methods. workflowToPublish,
 * startingRuleToPublish and the cached startingRuleNames carry state from page to page. Callers
 * construct the driver, then call ShowWizard.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Obnevio.Connection;
using Obnevio.Project;
using Obnevio.Project.TaskScheduler;
using Obnevio.UI;
using Obnevio.UI.Wizard;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Conditions;
using Obnevio.Workflow.ComponentModel.Conditions.Rules;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.Notifications;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Designer.UI.Publishing
{
    public class PublishingWizardDriver : IDisposable
    {
        /// <summary>
        /// Workflow being published or updated. When a new workflow is published, this starts as
        /// null and is set by CheckIfWorkflowAlreadyExists or PublishWorkflowFinished. The rule
        /// pages read it later.
        /// </summary>
        private PublishedWorkflow workflowToPublish;
        /// <summary>
        /// Rule built or edited on the rule pages. It is replaced whenever the user picks a
        /// different rule type, and PublishRule hands it to the server.
        /// </summary>
        private StartingRule startingRuleToPublish;
        private IWorkflowUIDocument document;
        /// <summary>
        /// Case-insensitive cache of server rule names. GetValidStartingRuleName fills it lazily,
        /// and only once a clash is found. ValidateRuleName reads it, so while it is null every
        /// non-empty name passes.
        /// </summary>
        private HashSet<string> startingRuleNames;
        /// <summary>
        /// Server and local version numbers recorded by CheckIfWorkflowVersionsDifferent, used only
        /// to format the update prompt.
        /// </summary>
        private int serverWFVersion;
        private int currentWFVersion;

        /// <summary>
        /// Publishes a new workflow from an open document. Only this path allows the workflow name
        /// to be edited.
        /// </summary>
        public PublishingWizardDriver(IWorkflowUIDocument workflowDocument)
            : this()
        {
            this.WizardType = PublishingWizardType.CreatingNew;
            this.document = workflowDocument;
            this.SetOptions(PublishingWizardOptions.CanChangeWorkflowName, true);
        }

        public PublishingWizardDriver(PublishedWorkflow workflow, PublishingWizardType wizardType)
            : this()
        {
            this.workflowToPublish = workflow;
            this.WizardType = wizardType;
        }

        /// <summary>
        /// Opens the wizard on an existing rule, for example to edit or paste it; the rule pages
        /// start from that rule's values.
        /// </summary>
        public PublishingWizardDriver(PublishedWorkflow workflow, StartingRule startingRule, PublishingWizardType wizardType)
            : this()
        {
            this.workflowToPublish = workflow;
            this.startingRuleToPublish = startingRule;
            this.WizardType = wizardType;
        }

        /// <summary>
        /// Created before the private constructor body runs, so that constructor can subscribe to
        /// its events.
        /// </summary>
        PublishingWizard wizard = new PublishingWizard();

        private PublishingWizardDriver()
        {
            wizard.HelpRequested += HandleWizardHelpRequested;
            wizard.PageEvent += HandleWizardPageEvent;
            wizard.ValidateRuleName += ValidateRuleName;
            RegisterHelp();
        }

        public IWorkflowUIDocument WorkflowDocument
        {
            get
            {
                return this.document;
            }
            set
            {
                this.document = value;
            }
        }

        public PublishingWizardType WizardType
        {
            get
            {
                return wizard.WizardType;
            }
            set
            {
                wizard.WizardType = value;
                RegisterHelp();
            }
        }

        public PublishingWizardOptions OptionFlags
        {
            get
            {
                return wizard.OptionFlags;
            }
            protected set
            {
                wizard.OptionFlags = value;
            }
        }

        public PublishedWorkflow Workflow
        {
            get
            {
                return this.workflowToPublish;
            }
        }

        /// <summary>
        /// Returns the rule only once it exists on the server (IsLiveObject). A rule still being
        /// edited, or never created, gives null.
        /// </summary>
        public StartingRule StartingRule
        {
            get
            {
                //live rule has been published
                if (startingRuleToPublish != null && startingRuleToPublish.IsLiveObject)
                {
                    return startingRuleToPublish;
                }
                return null;
            }
        }

        public void Dispose()
        {
            if (wizard != null)
            {
                wizard.DisposeImages();
            }
        }

        /// <summary>
        /// Options are refreshed from the current settings on every call. After OK, the chosen
        /// profile's name is saved so the next run preselects it; no profile saves null.
        /// </summary>
        public DialogResult ShowWizard(IWin32Window owner)
        {
            SetOptions(PublishingWizardOptions.AlwaysCreateAStartingRule, WFSettings.Current.AlwaysSetupStartingRuleInWizard);
            SetOptions(PublishingWizardOptions.ConfirmUpdate, WFSettings.Current.ConfirmUpdateWorkflow);
            LoadProfiles();

            var ret = wizard.ShowDialogRtl(owner);
            if (ret == DialogResult.OK)
            {
                var retProfile = wizard.CurrentProfileFilter;
                WFSettings.Current.PublishingWizardProfileName = (retProfile != null) ? retProfile.ProfileName : null;
            }
            return ret;
        }

        /// <summary>
        /// Prefers the profile saved by the last successful run. If no name is saved or it is not
        /// found, it falls back to the default profile, which may itself be null.
        /// </summary>
        private void LoadProfiles()
        {
            using (var manager = new ConnectionProfileManager())
            {
                ConnectionProfile wizardProfile = null;
                if (!string.IsNullOrEmpty(WFSettings.Current.PublishingWizardProfileName))
                {
                    wizardProfile = manager.FindProfile(WFSettings.Current.PublishingWizardProfileName);
                }
                if (wizardProfile == null)
                {
                    var optionsProvider = new ConnectionOptionsProvider();
                    wizardProfile = manager.FindProfile(optionsProvider.DefaultProfileName);
                }
                wizard.InitializeProfiles(manager.SystemProfiles, manager.UserProfiles);
                wizard.CurrentProfileFilter = wizardProfile;
            }
        }
        #region Options

        /// <summary>
        /// Sets or clears every bit in options. For example, clearing CanChangeRuleName leaves the
        /// other flags as they were.
        /// </summary>
        public void SetOptions(PublishingWizardOptions options, bool isSet)
        {
            if (isSet)
            {
                this.OptionFlags |= options;
            }
            else
            {
                this.OptionFlags = this.OptionFlags & ~options;
            }
        }

        /// <summary>
        /// With a combined value, returns true only when all of its bits are set.
        /// </summary>
        public bool IsOptionSet(PublishingWizardOptions option)
        {
            return (this.OptionFlags & option) == option;
        }
        #endregion

        #region Help

        protected virtual void HandleWizardHelpRequested(object sender, HelpEventArgs hlpevent)
        {
            hlpevent.Handled = true;
            wizard.ShowHelp(false);
        }

        /// <summary>
        /// Any existing registration is removed first so a type change does not leave the old topic
        /// in place. Types not listed in the switch leave the wizard with no help topic.
        /// </summary>
        private void RegisterHelp()
        {
            if (LfHelpProvider.IsControlRegistered(wizard))
            {
                LfHelpProvider.UnregisterControl(wizard);
            }

            switch (this.WizardType)
            {
                case PublishingWizardType.CreatingNew:
                    LfHelpProvider.RegisterControl(wizard, "Publishing Wizard");
                    return;
                case PublishingWizardType.EditCondition:
                case PublishingWizardType.NewCondition:
                case PublishingWizardType.PasteCondition:
                    LfHelpProvider.RegisterControl(wizard, "Creating a Condition Starting Rule");
                    return;
                case PublishingWizardType.EditSchedule:
                case PublishingWizardType.NewSchedule:
                case PublishingWizardType.PasteSchedule:
                    LfHelpProvider.RegisterControl(wizard, "Creating a Schedule Starting Rule");
                    return;
                default:
                    break;
            }
        }
        #endregion

        #region Handle Wizard Events

        /// <summary>
        /// Page types without a case are ignored. The handlers choose where the wizard goes next by
        /// rewriting e.PageType.
        /// </summary>
        private void HandleWizardPageEvent(object sender, PublishingWizardPageEventArgs e)
        {
            switch (e.PageType)
            {
                case PublishingWizardPageType.WorkflowProperties:
                    ProcessWorkflowProperitesEvent(e);
                    break;
                case PublishingWizardPageType.WorkflowPublish:
                    ProcessWorkflowPublishEvent(e);
                    break;
                case PublishingWizardPageType.RuleProperties:
                    ProcessRulePropertiesEvent(e);
                    break;
                case PublishingWizardPageType.ConditionProperties:
                    ProcessConditionPropertiesEvent(e);
                    break;
                case PublishingWizardPageType.ScheduleProperties:
                    ProcessSchedulePropertiesEvent(e);
                    break;
                case PublishingWizardPageType.RulePublish:
                    ProcessRulePublishEvent(e);
                    break;
                default:
                    break;
            }
        }
        #region Workflow Properties/Publish Events

        /// <summary>
        /// On show, this reads the name and description from the document, so a document must be
        /// set. Any error shows a dialog and cancels the navigation, which keeps the page open.
        /// </summary>
        private void ProcessWorkflowProperitesEvent(PublishingWizardPageEventArgs e)
        {
            try
            {
                switch (e.EventType)
                {
                    case WizardNavigationEvent.ShowFromBack:
                    case WizardNavigationEvent.ShowFromNext:
                        wizard.WorkflowNameControl.ReadOnly = !this.OptionFlags.HasFlag(PublishingWizardOptions.CanChangeWorkflowName);
                        wizard.SetNextButtonText(CommonWorkflowStrings.Action_Publish);
                        wizard.WorkflowName = this.document.Workflow.RootActivity.DisplayName;
                        wizard.WorkflowDescription = this.document.Workflow.RootActivity.Description.Description;
                        break;
                    case WizardNavigationEvent.CloseFromNext:
                        // Also sets workflowToPublish to the server copy, or to null. If the name
                        // cannot be changed it returns true without a query, which treats the
                        // publish as an update.
                        if (CheckIfWorkflowAlreadyExists(wizard.WorkflowName))
                        {
                            var msg = Properties.Resources.UpdateSinceWorkflowExists;
                            // When versions differ, the plain update prompt is replaced by one
                            // naming both versions; for example, server 3 and local 2 gives a
                            // message built from 3, the name and 2.
                            if (CheckIfWorkflowVersionsDifferent(this.document.Workflow))
                            {
                                msg = string.Format(Properties.Resources.PublishWorkflowDifferentVersion,
                                    this.serverWFVersion, wizard.WorkflowName, this.currentWFVersion);
                            }

                            // Without the ConfirmUpdate option the update goes ahead with no
                            // prompt.
                            DialogResult dr = DialogResult.Yes;

                            if (this.IsOptionSet(PublishingWizardOptions.ConfirmUpdate))
                            {
                                dr = RtlMessageBox.Show(wizard, msg, wizard.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                            }

                            if (dr == DialogResult.No)
                            {
                                e.Cancel = true;
                            }
                        }
                        if (!e.Cancel)
                        {
                            e.PageType = PublishingWizardPageType.WorkflowPublish;
                        }
                        break;
                }

            }
            catch (Exception ex)
            {
                ShortErrorDialog.ShowDialog(ex, wizard);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Looks up the server copy by the root activity's display name. It compares that copy's
        /// Version with the document's DocumentVersionNumber metadata, which defaults to 0 when
        /// missing. The version fields are written only when a server copy exists; with none, it
        /// returns false.
        /// </summary>
        private bool CheckIfWorkflowVersionsDifferent(IWorkflow currentWorkflow)
        {
            using (var connection = WorkflowConnection.CreateDefaultConnection())
            {
                var store = (currentWorkflow.RootActivity as Obnevio.Workflow.ComponentModel.ISupportCanvasMetadata).MetadataStore;
                var workflow = connection.Database.GetPublishedWorkflow(currentWorkflow.RootActivity.DisplayName);
                if (workflow != null)
                {
                    var verNum = store.GetMetadataItem<int>(Obnevio.Workflow.ComponentModel.CanvasMetadataItem.DocumentVersionNumber, 0);
                    this.serverWFVersion = workflow.Version;
                    this.currentWFVersion = verNum;

                    return !(workflow.Version == verNum);
                }

                return false;
            }
        }

        /// <summary>
        /// On show, navigation is locked and publishing starts. The page becomes the finish page
        /// unless the user chose to create a starting rule afterwards.
        /// </summary>
        private void ProcessWorkflowPublishEvent(PublishingWizardPageEventArgs e)
        {
            if (e.EventType == WizardNavigationEvent.ShowFromNext)
            {
                wizard.SetPublishWorkflowPageImage(Obnevio.Workflow.Designer.UI.Publishing.Properties.Resources.progress2);
                wizard.WizardControl.BackEnabled = false;
                e.Page.IsFinishPage = !this.wizard.CreateStartingRuleAfterPublishing;
                wizard.WizardControl.NextEnabled = false;
                PublishWorkflow(this.workflowToPublish);
            }
            else if (e.EventType == WizardNavigationEvent.CloseFromNext)
            {
                e.PageType = PublishingWizardPageType.RuleProperties;
            }
        }
        #endregion
        #region Rule Events

        /// <summary>
        /// The CanChangeRuleName option is recalculated on every event: edit types may not rename
        /// the rule, and all other types may.
        /// </summary>
        private void ProcessRulePropertiesEvent(PublishingWizardPageEventArgs e)
        {
            wizard.Text = Resources.RuleWizardTitle;

            switch (this.WizardType)
            {
                case PublishingWizardType.EditCondition:
                case PublishingWizardType.EditSchedule:
                    this.SetOptions(PublishingWizardOptions.CanChangeRuleName, false);
                    break;
                default:
                    this.SetOptions(PublishingWizardOptions.CanChangeRuleName, true);
                    break;
            }

            switch (e.EventType)
            {
                case WizardNavigationEvent.ShowFromBack:
                case WizardNavigationEvent.ShowFromNext:
                    wizard.RuleNameControl.ReadOnly = false;

                    // An existing rule supplies every field. A new rule defaults to enabled and
                    // takes its name from the workflow, which must be set by this point.
                    if (this.startingRuleToPublish != null)
                    {
                        wizard.RuleName = this.startingRuleToPublish.Name;
                        wizard.RuleType = this.startingRuleToPublish.RuleType;
                        wizard.RuleDescription = this.startingRuleToPublish.Description;
                        wizard.RuleEnabled = this.startingRuleToPublish.IsActive;
                    }
                    else
                    {
                        wizard.RuleEnabled = true;
                        wizard.RuleName = this.workflowToPublish.Name;
                    }

                    if (this.startingRuleToPublish == null)
                    {
                        wizard.RuleName = GetValidStartingRuleName(wizard.RuleName);
                    }
                    else
                    {
                        // Also fills the name cache used by ValidateRuleName when the name
                        // clashes. Only pasted rules take the unique name, because an edited rule
                        // must keep its own.
                        string ruleName = GetValidStartingRuleName(wizard.RuleName);
                        if (this.WizardType == PublishingWizardType.PasteCondition || this.WizardType == PublishingWizardType.PasteSchedule)
                        {
                            wizard.RuleName = ruleName;
                        }
                    }

                    wizard.WizardControl.BackEnabled = false;
                    break;
                case WizardNavigationEvent.CloseFromNext:
                    try
                    {
                        // A new rule object is built when none exists or when the user switched
                        // between condition and schedule. In that case values typed on the detail
                        // page for the old type are dropped.
                        if (this.startingRuleToPublish == null || this.startingRuleToPublish.RuleType != wizard.RuleType)
                        {
                            this.startingRuleToPublish = this.workflowToPublish.ConstructNewStartingRule(wizard.RuleType);
                            if (this.startingRuleToPublish.RuleType == StartingRuleType.StartWorkflowCondition)
                            {
                                // New condition rules start with the Creation trigger and the
                                // RootEntry target.
                                ConditionStartingRule rule = (ConditionStartingRule)this.startingRuleToPublish;
                                rule.Trigger = ConditionStartingRuleTrigger.Creation;
                                rule.WorkflowInvokeTarget = ConditionStartingRuleTarget.RootEntry;
                                // WizardType is kept in step with the chosen rule type; its setter
                                // reregisters the matching help topic.
                                if (this.WizardType == PublishingWizardType.NewSchedule)
                                {
                                    this.WizardType = PublishingWizardType.NewCondition;
                                }
                            }
                            else
                            {
                                if (this.WizardType == PublishingWizardType.NewCondition)
                                {
                                    this.WizardType = PublishingWizardType.NewSchedule;
                                }
                            }
                            RegisterHelp();
                        }

                        this.startingRuleToPublish.Name = wizard.RuleName;
                        this.startingRuleToPublish.Description = wizard.RuleDescription;
                        this.startingRuleToPublish.IsActive = wizard.RuleEnabled;
                        // The rule type decides the detail page that follows.
                        switch (wizard.RuleType)
                        {
                            case StartingRuleType.StartWorkflowSchedule:
                                e.PageType = PublishingWizardPageType.ScheduleProperties;
                                break;
                            case StartingRuleType.StartWorkflowCondition:
                                e.PageType = PublishingWizardPageType.ConditionProperties;
                                break;
                            default:
                                //shouldn't happen
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        ShortErrorDialog.ShowDialog(ex, wizard);
                    }
                    break;
                default:
                    wizard.RuleNameControl.ReadOnly = false;
                    break;
            }
        }

        /// <summary>
        /// Assumes the current rule is a ConditionStartingRule. The validation handler is attached
        /// on ShowFromNext and detached when the page closes in either direction.
        /// </summary>
        private void ProcessConditionPropertiesEvent(PublishingWizardPageEventArgs e)
        {
            try
            {
                ConditionStartingRule conditionRule = (ConditionStartingRule)this.startingRuleToPublish;
                if (e.EventType == WizardNavigationEvent.ShowFromNext)
                {
                    wizard.ConditionEditor.ConditionValidationChanged += HandleConditionValidationChanged;

                    RuleFactory factory = null;
                    // The factory is created on the first visit and reused afterwards. On later
                    // visits the menus are refreshed for the current starting event.
                    if (wizard.ConditionEditor.Factory == null)
                    {
                        factory = new RuleFactory();
                        wizard.ConditionEditor.Factory = factory;
                    }
                    else
                    {
                        factory = (RuleFactory)wizard.ConditionEditor.Factory;
                        wizard.ConditionEditor.RefreshMenus(ConditionEditorRefreshMenuReason.StartingEventChanged);
                    }


                    wizard.SetNextButtonText(CommonWorkflowStrings.Action_Publish);
                    wizard.EventType = conditionRule.Trigger;
                    wizard.InvokedEntry = conditionRule.WorkflowInvokeTarget;
                    wizard.ConditionEditor.ShowLoadingScreen(true);
                    var rv = this.startingRuleToPublish.RuleValue;
                    try
                    {
                        // An empty RuleValue gets a root condition holding one blank condition.
                        // Otherwise the saved condition is deserialized.
                        if (string.IsNullOrEmpty(rv))
                        {
                            var rootCondition = factory.CreateRootCondition();
                            rootCondition.Add(factory.CreateBlankCondition());
                            wizard.ConditionEditor.Condition = rootCondition;
                        }
                        else
                        {
                            wizard.ConditionEditor.Condition = ConditionSerializer.CreateCondition(rv);
                            wizard.ConditionEditor.RefreshMenus(ConditionEditorRefreshMenuReason.StartingEventChanged);
                        }
                    }
                    finally
                    {
                        // Runs in finally so the loading screen is hidden even if deserialization
                        // throws.
                        wizard.ConditionEditor.ShowLoadingScreen(false);
                    }
                    wizard.WizardControl.NextEnabled = wizard.ConditionEditor.IsValid;
                }
                else if (e.EventType == WizardNavigationEvent.CloseFromBack)
                {
                    e.PageType = PublishingWizardPageType.RuleProperties;
                }
                else if (e.EventType == WizardNavigationEvent.CloseFromNext)
                {
                    e.PageType = PublishingWizardPageType.RulePublish;
                }

                // Leaving the page in either direction saves the condition, target and trigger
                // back to the rule, so going Back keeps the user's edits.
                if (e.EventType == WizardNavigationEvent.CloseFromBack || e.EventType == WizardNavigationEvent.CloseFromNext)
                {
                    this.startingRuleToPublish.RuleValue = ConditionSerializer.SaveCondition(wizard.ConditionEditor.Condition);
                    conditionRule.WorkflowInvokeTarget = wizard.InvokedEntry;
                    conditionRule.Trigger = wizard.EventType;
                    wizard.ConditionEditor.ConditionValidationChanged -= HandleConditionValidationChanged;
                }

                wizard.InitializeConditionPropertiesFocus();
            }
            catch (Exception ex)
            {
                ShortErrorDialog.ShowDialog(ex, this.wizard);
            }
        }

        /// <summary>
        /// Keeps the Next button tied to the editor's validity, but only while the condition page
        /// is the current one.
        /// </summary>
        private void HandleConditionValidationChanged(object sender, EventArgs e)
        {
            if (wizard.CurrentPageType == PublishingWizardPageType.ConditionProperties)
            {
                wizard.WizardControl.NextEnabled = wizard.ConditionEditor.IsValid;
            }
        }

        /// <summary>
        /// Shows the saved trigger, or leaves the editor's existing trigger when RuleValue is
        /// empty. Closing validates the trigger and serializes it back into RuleValue.
        /// </summary>
        private void ProcessSchedulePropertiesEvent(PublishingWizardPageEventArgs e)
        {
            if (e.EventType == WizardNavigationEvent.ShowFromNext)
            {
                var rv = this.startingRuleToPublish.RuleValue;
                if (!string.IsNullOrEmpty(rv))
                {
                    wizard.ScheduleEditor.Trigger = Trigger.Create(rv);
                    // The trigger's Disabled flag mirrors the Enabled checkbox from the rule
                    // properties page.
                    wizard.ScheduleEditor.Trigger.Disabled = !wizard.RuleEnabled;
                }
                this.startingRuleToPublish.IsActive = wizard.RuleEnabled;
                wizard.SetNextButtonText(CommonWorkflowStrings.Action_Publish);
            }
            else if (e.EventType == WizardNavigationEvent.CloseFromBack || e.EventType == WizardNavigationEvent.CloseFromNext)
            {
                // An end date before the begin date blocks navigation. Returning early also skips
                // choosing the next page, so the wizard stays on this page.
                if (wizard.ScheduleEditor.Trigger.HasEndDate && DateTime.Compare(wizard.ScheduleEditor.Trigger.EndDate, wizard.ScheduleEditor.Trigger.BeginDate) < 0)
                {
                    e.Cancel = true;
                    RtlMessageBox.Show(wizard, Properties.Resources.Warning_ScheduleBadStopDate, wizard.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                int duration = wizard.ScheduleEditor.Trigger.DurationMinutes;
                int interval = wizard.ScheduleEditor.Trigger.IntervalMinutes;
                // The check runs only when both values are non-negative. For example, a duration
                // of 30 with an interval of 60 is rejected, while -1 for either skips the check.
                if (duration >= 0 && interval >= 0 && duration < interval)
                {
                    e.Cancel = true;
                    RtlMessageBox.Show(wizard, Properties.Resources.Warning_ScheduleBadDuration, wizard.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);

                    return;
                }
                var triggerText = Trigger.Save(wizard.ScheduleEditor.Trigger, "10.4.2.246");
                this.startingRuleToPublish.RuleValue = triggerText;
            }

            if (e.EventType == WizardNavigationEvent.CloseFromBack)
            {
                e.PageType = PublishingWizardPageType.RuleProperties;
            }
            else if (e.EventType == WizardNavigationEvent.CloseFromNext)
            {
                e.PageType = PublishingWizardPageType.RulePublish;
            }
        }

        private void ProcessRulePublishEvent(PublishingWizardPageEventArgs e)
        {
            if (e.EventType == WizardNavigationEvent.ShowFromNext)
            {
                wizard.SetRulePublishingPageImage(Obnevio.Workflow.Designer.UI.Publishing.Properties.Resources.progress2);
                wizard.WizardControl.NextEnabled = false;
                wizard.WizardControl.BackEnabled = false;
                // The rule runs on a pool thread with navigation disabled; the wizard reenables
                // controls through NotifyConditionPublishFinished.
                System.Threading.ThreadPool.QueueUserWorkItem(PublishRule, this.startingRuleToPublish);
            }
        }

        /// <summary>
        /// Runs on a pool thread, so it sets the thread culture first. A rule already live on the
        /// server is updated; otherwise it is created.
        /// </summary>
        private void PublishRule(object state)
        {
            try
            {
                BaseProject.SetThreadCulture();

                StartingRule rule = (StartingRule)state;

                using (var connection = WorkflowConnection.CreateDefaultConnection())
                {
                    if (rule.IsLiveObject)
                    {
                        rule.Update();
                    }
                    else
                    {
                        rule.Create();
                    }
                }
                // IsLiveObject is read after the server call, so it reports whether the rule now
                // exists.
                wizard.NotifyConditionPublishFinished(rule.IsLiveObject, null);
                if (this.WizardType == PublishingWizardType.CreatingNew)
                {
                    // A rules-created notification is reported only in the new-workflow flow.
                    Obnevio.Workflow.Notifications.QueueNotificationAction.Report(new RulesCreatedNotification(rule));
                }
            }
            catch (Exception e)
            {
                // Any failure is wrapped as a publish-rule error and handed to the wizard instead
                // of being thrown.
                Exception inner = WER.NewInvalidOperationException(WFErr.PublishRule, e);
                wizard.NotifyConditionPublishFinished(false, inner);
            }
        }
        #endregion
        #region Workflow Publish Event

        /// <summary>
        /// Runs on the UI thread. It copies the wizard's text into the document and runs the
        /// validation form there. The server work then goes to a pool thread. A failed validation
        /// or an exception ends publishing through NotifyWorkflowPublishFinished.
        /// </summary>
        private void PublishWorkflow(PublishedWorkflow publishedWorkflow)
        {
            try
            {
                // A null workflow means a new publish, so the name typed in the wizard becomes the
                // document's display name.
                if (publishedWorkflow == null)
                {
                    //need to update the name
                    this.document.Workflow.RootActivity.DisplayName = wizard.WorkflowName;
                }
                this.document.Workflow.RootActivity.Description.Description = wizard.WorkflowDescription;
                if (ValidateCurrentWorkflow())
                {
                    System.Threading.ThreadPool.QueueUserWorkItem(PublishWorkflowThreaded, publishedWorkflow);
                }
                else
                {
                    wizard.NotifyWorkflowPublishFinished(false, null);
                }
            }
            catch (Exception e)
            {
                wizard.NotifyWorkflowPublishFinished(false, e);
            }
        }

        private void PublishWorkflowThreaded(object state)
        {
            try
            {
                BaseProject.SetThreadCulture();

                PublishedWorkflow publishedWorkflow = (PublishedWorkflow)state;
                // The flags suppress the action's own prompts, because the wizard shows progress
                // and results itself.
                PublishWorkflowAction action = new PublishWorkflowAction(this.document, PublishWorkflowActionFlags.UpdateWithoutPrompt | PublishWorkflowActionFlags.HideRulePrompt | PublishWorkflowActionFlags.HideResultPrompt);
                if (publishedWorkflow != null)
                {
                    // Setting WorkflowId makes the action update the existing server workflow
                    // rather than create one.
                    action.WorkflowId = publishedWorkflow.Id;
                }
                action.FinishedCallback = PublishWorkflowFinished;
                DUIManagerBase.ProcessAction(action, true);
            }
            catch (Exception e)
            {
                Exception inner = WER.NewInvalidOperationException(WFErr.PublishWorkflow, e);
                // Errors on the pool thread are sent to the wizard through Invoke so the UI is
                // updated on its own thread.
                wizard.Invoke(new Action<bool, Exception>(wizard.NotifyWorkflowPublishFinished), new object[] { false, inner });
            }
        }

        /// <summary>
        /// Marks the notification handled and reports success when it carries no error.
        /// </summary>
        private void PublishWorkflowFinished(DesignerAction action, DesignerNotification notification)
        {

            Exception ex = notification.Error;
            notification.Handled = true;
            wizard.NotifyWorkflowPublishFinished(ex == null, ex);

            // Only the first publish of a new workflow stores the returned object, which the rule
            // page then uses for the default rule name and to build the rule.
            if (notification is WorkflowPublishedNotification && this.workflowToPublish == null)
            {
                //store the reference to the newly published workflow so we can use it later for the starting rule
                this.workflowToPublish = ((WorkflowPublishedNotification)notification).WorkflowObject;
            }
        }

        /// <summary>
        /// With no document or root activity, validation is skipped and the result is true.
        /// Otherwise the validation form runs with its cancel button labelled Back, and only OK
        /// lets publishing go on.
        /// </summary>
        private bool ValidateCurrentWorkflow()
        {
            if (this.document != null && this.document.Workflow != null && this.document.Workflow.RootActivity != null)
            {
                var options = new ValidationFormOptions(WFSettings.Current.ValidateMetadataOnPublish, ValidationFormType.Warning);
                options.CancelButtonText = Resources.PublishWizard_Back;
                var dr = DUIManager.Instance.ShowValidationForm(this.wizard, this.document, options);
                return (dr == DialogResult.OK);
            }
            else
            {
                return true;
            }

        }
        #endregion
        #endregion

        #region Validate Rule Name
        /// <summary>
        /// If the name cannot be changed, returns true without asking the server. Otherwise it
        /// replaces workflowToPublish with the server copy found by name, or with null.
        /// </summary>
        private bool CheckIfWorkflowAlreadyExists(string name)
        {
            if (!this.OptionFlags.HasFlag(PublishingWizardOptions.CanChangeWorkflowName))
            {
                return true;
            }

            using (var connection = WorkflowConnection.CreateDefaultConnection())
            {
                workflowToPublish = connection.Database.GetPublishedWorkflow(name);
                return workflowToPublish != null;
            }
        }

        /// <summary>
        /// Returns oldName unchanged when no rule has that name or when an error occurs, which is
        /// reported silently. On a clash, a unique variant is built from the cached set of all rule
        /// names. That variant is kept to at most 100 characters.
        /// </summary>
        private string GetValidStartingRuleName(string oldName)
        {
            try
            {
                using (var connection = WorkflowConnection.CreateDefaultConnection())
                {
                    // does something with this name already exist?
                    StartingRule existingRule = connection.Database.GetStartingRule(oldName);
                    if (existingRule != null)
                    {
                        if (startingRuleNames == null)
                        {
                            this.startingRuleNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                            StartingRule[] rules = connection.Database.GetAllStartingRules();
                            foreach (StartingRule rule in rules)
                            {
                                startingRuleNames.Add(rule.Name.ToLowerInvariant());
                            }
                        }
                        string newName = Obnevio.ComponentModel.StringExtensions.Uniquify(oldName, startingRuleNames, true, true, true, StringComparison.OrdinalIgnoreCase);
                        if (newName.Length > 100)
                        {
                            // Shortens the base when the unique name is too long. For example, a
                            // 100-character base and a 104-character result gives 100 - (104 - 100
                            // - 1) = 97 characters.
                            oldName = oldName.Substring(0, 100 - (newName.Length - 100 - 1));
                            // The shortened base is added to the set only for the Uniquify call
                            // and then removed, so the cache keeps only real server names.
                            startingRuleNames.Add(oldName);
                            newName = Obnevio.ComponentModel.StringExtensions.Uniquify(oldName, startingRuleNames, true, true, true, StringComparison.OrdinalIgnoreCase);
                            startingRuleNames.Remove(oldName);

                            //loop checking if the name is still too long
                            int i = 0;
                            //try up to 10 times
                            while (newName.Length > 100 && i < 10)
                            {
                                // Drops one more character per pass, at most 10 times, so a very
                                // long suffix can still leave the name over 100.
                                i++;
                                oldName = oldName.Substring(0, oldName.Length - 1);
                                startingRuleNames.Add(oldName);
                                newName = Obnevio.ComponentModel.StringExtensions.Uniquify(oldName, startingRuleNames, true, true, true, StringComparison.OrdinalIgnoreCase);
                                startingRuleNames.Remove(oldName);
                            }
                        }
                        return newName;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReportSilentUIError(ex);
            }
            return oldName;
        }

        /// <summary>
        /// Sets RuleNameError for the wizard to show; an empty string means the name is accepted.
        /// An empty name is always rejected.
        /// </summary>
        private void ValidateRuleName(object sender, Obnevio.StringArgs e)
        {
            // Empty
            if (string.IsNullOrEmpty(e.StringData))
            {
                wizard.RuleNameError = Properties.Resources.RuleNameEmpty;
                return;
            }

            bool isValid = true;
            if (startingRuleNames != null)
            {
                isValid = !startingRuleNames.Contains(e.StringData.ToLowerInvariant());

                // Allow us to keep the same starting rule name as we already have when editing
                if (!isValid && this.startingRuleToPublish != null && this.startingRuleToPublish.IsLiveObject && string.Equals(this.startingRuleToPublish.Name, e.StringData, StringComparison.OrdinalIgnoreCase))
                {
                    isValid = true;
                }
            }
            if (isValid)
            {
                wizard.RuleNameError = string.Empty;
            }
            else
            {
                wizard.RuleNameError = Properties.Resources.RuleNameExists;
            }
        }

        #endregion
    }

    /// <summary>
    /// Passed for each page navigation. Handlers set Cancel to stay on the page and rewrite
    /// PageType to choose the page the wizard goes to next.
    /// </summary>
    public class PublishingWizardPageEventArgs : System.ComponentModel.CancelEventArgs
    {
        WizardNavigationEvent navigationEvent;
        WizardPage wizardPage;
        PublishingWizardPageType pageType;

        internal PublishingWizardPageEventArgs(WizardPage wizardPage, WizardNavigationEvent eventType, PublishingWizardPageType pageType)
        {
            this.wizardPage = wizardPage;
            this.navigationEvent = eventType;
            this.pageType = pageType;
        }

        public WizardPage Page
        {
            get { return wizardPage; }
        }

        /// <summary>
        /// Settable only inside the assembly, so handlers there can redirect navigation.
        /// </summary>
        internal PublishingWizardPageType PageType
        {
            get { return this.pageType; }
            set { pageType = value; }
        }

        public WizardNavigationEvent EventType
        {
            get { return this.navigationEvent; }
            set { this.navigationEvent = value; }
        }
    }
}
