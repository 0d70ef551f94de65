#region Using Directives

using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Project;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.Conditions.Rules;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.UI;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

#endregion Using Directives

namespace Obnevio.Workflow.Designer
{
    #region PublishWorkflowActionSnippet

    /// <summary>
    /// This class will publish a designer workflow to the workflow server.
    /// </summary>
    public class PublishWorkflowAction : DesignerAction
    {
        /// <summary>
        /// Combined PublishWorkflowActionFlags bits that Execute and PublishWorkflowToServer read
        /// through HasFlag; the one-argument constructor leaves this at the enum's zero value, so
        /// every nonzero flag reads as unset.
        /// </summary>
        private PublishWorkflowActionFlags flags;

        /// <summary>
        /// Document being published; both constructors copy its name, workflow and UI objects once,
        /// so later changes to the document's Name do not reach WorkflowName.
        /// </summary>
        private IWorkflowUIDocument workflowDocument;
        private IWorkflow workflow;
        private IWorkflowUI workflowUI;
        /// <summary>
        /// Version number read from the canvas metadata by CompareWorkflowVersions; it is only used
        /// to fill the version-mismatch prompt in PublishWorkflowToServer.
        /// </summary>
        private int workflowVersion;
        private string name;
        /// <summary>
        /// Server object that had the same name before this publish, set at the end of
        /// PublishWorkflowToServer; Execute compares its workflow type with the new one to tell
        /// whether a plain workflow has become a client-triggered business process.
        /// </summary>
        private WorkflowObject previousWorkflowObject;

        /// <summary>
        /// Busy indicator started at the top of Execute and disposed in its finally block, so it is
        /// released even when an exception escapes.
        /// </summary>
        private DUIStatusItem statusItem;

        /// <summary>
        /// Starts true and is set to false by PublishWorkflowToServer once a server id is known;
        /// Execute passes it to the published notification and uses it to choose between the
        /// new-workflow and updated-workflow rule prompt settings.
        /// </summary>
        private bool publishedNew = true;

        #region Constructors / Destructors

        /// <summary>
        /// Captures the document's name, workflow and workflow UI up front, so the action works on
        /// those objects even if the document changes afterwards.
        /// </summary>
        public PublishWorkflowAction(IWorkflowUIDocument document)
        {
            this.workflowDocument = document;
            this.name = this.workflowDocument.Name;

            this.workflow = this.workflowDocument.Workflow;
            this.workflowUI = this.workflowDocument.WorkflowUI;
        }

        /// <summary>
        /// Same captures as the one-argument constructor, plus the initial flag set.
        /// </summary>
        public PublishWorkflowAction(IWorkflowUIDocument document, PublishWorkflowActionFlags flags)
        {
            this.workflowDocument = document;
            this.flags = flags;

            this.name = document.Name;

            this.workflow = this.workflowDocument.Workflow;
            this.workflowUI = this.workflowDocument.WorkflowUI;
        }

        #endregion Constructors / Destructors

        #region Properties

        /// <summary>
        /// Server id to update; when null, PublishWorkflowToServer falls back to the id of a server
        /// object found by name, and a negative id is treated as no id, so a blank workflow is
        /// constructed.
        /// </summary>
        public int? WorkflowId { get; set; }

        public PublishWorkflowActionFlags Flags
        {
            get { return flags; }
            set
            {
                this.flags = value;
            }
        }

        public string WorkflowName
        {
            get { return name; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Sets or clears the given bits without touching the others; for example, with
        /// IsTemplate|ShowProgress set, SetFlag(ShowProgress, false) leaves only IsTemplate.
        /// </summary>
        public void SetFlag(PublishWorkflowActionFlags flag, bool isSet)
        {
            if (isSet)
            {
                this.flags |= flag;
            }
            else
            {
                this.flags &= ~flag;
            }
        }

        /// <summary>
        /// True only when every bit of the argument is set, so a combined argument such as
        /// IsTemplate|ShowProgress needs both bits present.
        /// </summary>
        public bool HasFlag(PublishWorkflowActionFlags flag)
        {
            return (this.flags & flag) == flag;
        }

        /// <summary>
        /// Executes.
        /// </summary>
        /// <returns>Returns the designer notification.</returns>
        protected override DesignerNotification Execute()
        {
            // Uses the designer's culture on this thread, so resource strings formatted during the
            // publish and in the prompts come out in the designer's language.
            System.Threading.Thread.CurrentThread.CurrentUICulture = DUIManager.Instance.CultureInfo;
            statusItem = DUIManager.Instance.StatusManager.BeginStatus(new DUIStatusItem(DUIStatusType.AppIsBusy));
            try
            {
                WorkflowObject publishedObject = null;
                Exception ex = null;

                try
                {
                    // Shows a wait cursor while serializing and talking to the server; it is set
                    // back to the default near the end of the method.
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

                    // ShowProgress only decides whether a progress dialog is open during the
                    // publish; both paths end in InnerPublish.
                    if (HasFlag(PublishWorkflowActionFlags.ShowProgress))
                    {
                        publishedObject = this.InnerPublishWithProgress();
                    }
                    else
                    {
                        publishedObject = this.InnerPublish();
                    }
                }

                catch (WorkflowServerNotFoundException serverNFEx)
                {
                    // A missing server is reported with its own exception unchanged, while every
                    // other failure is wrapped in one of the two messages below.
                    ex = serverNFEx;
                }
                catch (Exception publishEx)
                {
                    // A null root activity after a failure means the designer window was closed
                    // during the publish, which gets its own message naming the workflow;
                    // otherwise the original exception and its message are wrapped.
                    if (this.workflow.RootActivity == null)
                    {
                        ex = WER.NewInvalidOperationException(WFErr.PublishedFailed_ClosedWindow, this.name);
                    }
                    else
                    {
                        ex = WER.NewException(WER.WerResources.ID411_PUBLISH_FAILED_WITH_EX, publishEx, this.name, publishEx.Message);
                    }
                }

                DesignerNotification notification = null;

                // The notification is built before the follow-up prompts below, so a later change
                // to publishedNew does not alter it; a null result, whether from a failure or a
                // declined prompt, yields DesignerNotification.Empty.
                if (HasFlag(PublishWorkflowActionFlags.IsTemplate))
                {
                    if (publishedObject != null)
                    {
                        notification = new Notifications.TemplatePublishedNotification((TemplateWorkflow) publishedObject, publishedNew);
                    }
                    else
                    {
                        notification = DesignerNotification.Empty;
                    }
                }
                else
                {
                    if (publishedObject != null)
                    {
                        notification = new Notifications.WorkflowPublishedNotification((PublishedWorkflow) publishedObject, publishedNew)
                        {
                            PublishedFromRunWorkflow = HasFlag(PublishWorkflowActionFlags.WasPublishedFromRunWorkflow)
                        };
                    }
                    else
                    {
                        notification = DesignerNotification.Empty;
                    }

                }

                // synchronize with the server
                if (publishedObject != null)
                {

                    IWorkflow workflow = this.workflow;

                    ICompositeActivityProxyEx rootActivity = null;
                    ISupportCanvasMetadata canvasMetadata = null;

                    if (workflow != null)
                    {
                        rootActivity = workflow.RootActivity;
                        canvasMetadata = rootActivity as ISupportCanvasMetadata;

                        // After a successful publish the designer no longer counts the workflow as
                        // unsaved: the undo history is reset, the modified flag and recovery mark
                        // are cleared, and the file path is dropped.
                        workflow.UndoManager.ResetState();
                        workflow.Modified = false;
                    }

                    workflowDocument.Recovered = false;
                    workflowDocument.HasBeenPublished = true;
                    workflowDocument.FilePath = null;

                    bool createRule = false;
                    bool createSchedule = false;
                    bool middlePromptNeeded = false;
                    bool showNotPublishedAsBPMessage = false;
                    bool wasPublishedToClientTrigger = false;

                    // Only non-template publishes reach termination emails, canvas metadata and
                    // the starting rule prompts; templates go straight to the success status.
                    if (publishedObject is PublishedWorkflow)
                    {
                        PublishedWorkflow pubWorkflow = (PublishedWorkflow)publishedObject;

                        // For example, a server object that was a plain workflow before and a root
                        // activity that now has the client-trigger flag set gives true, and the
                        // user is asked below whether to keep it as a business process.
                        if (previousWorkflowObject != null && previousWorkflowObject is PublishedWorkflow)
                        {
                            wasPublishedToClientTrigger = (previousWorkflowObject as PublishedWorkflow).WorkflowType != PublishedWorkflowType.BusinessProcess
                                                            && IsAClientTriggeredBusinessProcess();
                        }

                        // Failures in the subscription are logged inside
                        // SubscribeToTerminationEmails and do not stop the rest of the follow-up.
                        if (WFSettings.Current.AutoSubscribeToTerminationEmails)
                        {
                            this.SubscribeToTerminationEmails(pubWorkflow, WFSettings.Current.EmailAddressForPublisher);
                        }

                        if (canvasMetadata != null)
                        {
                            // Adding update metadata for parameter checking
                            canvasMetadata.MetadataStore.SetMetadataItem(CanvasMetadataItem.ServerObjectLastModifiedUTC, pubWorkflow.LastUpdatedUTC);

                            canvasMetadata.MetadataStore.SetMetadataItem(CanvasMetadataItem.ServerObjectId, pubWorkflow.Id);

                            // The version stored here is what CompareWorkflowVersions reads on the
                            // next publish to find out whether the server holds a newer version
                            // than this canvas.
                            canvasMetadata.MetadataStore.SetMetadataItem(CanvasMetadataItem.ServerObjectVersion, pubWorkflow.Version);

                            // Set the connection properties in workflow canvas metadata so that the checks can
                            // be completed server side before running the workflow.
                            canvasMetadata.MetadataStore.SetMetadataItem(CanvasMetadataItem.ServerObjectName, pubWorkflow.Connection.ServerName);
                            canvasMetadata.MetadataStore.SetMetadataItem(CanvasMetadataItem.ServerGuid, pubWorkflow.Connection.ServerId);
                        }

                        // Cleared only when a business process starting rule is found and handed
                        // to ManageBusinessProcessAction, which takes over from the generic
                        // create-rule prompt.
                        bool showNoRulesPromptThisTime = true;

                        if (IsAClientTriggeredBusinessProcess())
                        {
                            if (wasPublishedToClientTrigger)
                            {
                                // The answer replaces publishedNew: No skips the business process
                                // setup and sends the flow to the updated-workflow branch of the
                                // rule prompt.
                                publishedNew = DUIManager.Instance.ShowMessageBox(Resources.BPRuleRepublishedAsBP,
                                                          System.Windows.Forms.MessageBoxButtons.YesNo,
                                                          System.Windows.Forms.MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.Yes;
                            }

                            if (publishedNew)
                            {
                                StartingRule clientStartingRule = null;
                                // Takes the first starting rule of business process type; if none
                                // exists, the generic rule prompt below still runs.
                                foreach (var startingRule in pubWorkflow.StartingRules)
                                {
                                    if (startingRule.RuleType == StartingRuleType.BusinessProcess)
                                    {
                                        clientStartingRule = startingRule;
                                        break;
                                    }
                                }

                                if (clientStartingRule != null)
                                {
                                    showNoRulesPromptThisTime = false;

                                    // Enables the business process rule and runs the manage action
                                    // at once; on cancel, a not-published message is queued and
                                    // middlePromptNeeded is set only so that the generic success
                                    // message further down is suppressed.
                                    ManageBusinessProcessAction action = new ManageBusinessProcessAction(pubWorkflow, clientStartingRule, null);
                                    action.SetRuleToEnabled();
                                    action.Invoke();
                                    if (action.WasCancelled)
                                    {
                                        showNotPublishedAsBPMessage = false;
                                        middlePromptNeeded = true;
                                        Obnevio.Workflow.Notifications.QueueNotificationAction.Report(
                                            new Notifications.MessageBoxNotification(
                                            string.Format(Resources.BPRuleNotPublished, this.name),
                                            DUIManager.Instance.Form.Text));
                                    }
                                }
                            }
                        }

                        // For new workflows the prompt depends only on the user setting; for
                        // updated workflows it also needs the server object to have no starting
                        // rules, so an update of a workflow that already has a rule is never
                        // prompted.
                        if (showNoRulesPromptThisTime)
                        {
                            if (publishedNew)
                            {
                                middlePromptNeeded = WFSettings.Current.ShowNoRulesPromptForNewWorkflows;
                            }
                            else
                            {
                                middlePromptNeeded = WFSettings.Current.ShowNoRulesPromptForUpdatedWorkflows
                                                 && (publishedObject as PublishedWorkflow).StartingRules.Count() == 0;
                            }

                            // HideRulePrompt overrides both settings and suppresses the dialog for
                            // this run only.
                            if (middlePromptNeeded && HasFlag(PublishWorkflowActionFlags.HideRulePrompt))
                            {
                                middlePromptNeeded = false;
                            }

                            if (middlePromptNeeded)
                            {
                                // The dialog is told whether the root activity declares input
                                // parameters, checked with both arguments true, when the root
                                // supports parameters at all.
                                using (CreateRulePrompt createRuleDialog = new CreateRulePrompt(name))
                                {
                                    if (rootActivity != null && rootActivity is IParameterizedWorkflow)
                                    {
                                        ParameterCollection parameters = ((IParameterizedWorkflow)rootActivity).Parameters;

                                        createRuleDialog.HasInputParameters = parameters != null
                                        && parameters.HasInputParameters(true, true);
                                    }

                                    DialogResult result = DUIManager.Instance.ShowDialog(createRuleDialog);
                                    // Yes records what to create, which is acted on after the
                                    // success message; No stores the dialog's show-again choice in
                                    // the matching setting; any other result changes nothing.
                                    if (result == DialogResult.Yes)
                                    {
                                        createRule = createRuleDialog.CreateCondition;
                                        createSchedule = createRuleDialog.CreateSchedule;
                                    }
                                    else if (result == DialogResult.No)
                                    {
                                        if (publishedNew)
                                        {
                                            WFSettings.Current.ShowNoRulesPromptForNewWorkflows = createRuleDialog.ShowAgain;
                                        }
                                        else
                                        {
                                            WFSettings.Current.ShowNoRulesPromptForUpdatedWorkflows = createRuleDialog.ShowAgain;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Status text is set for every successful publish, templates included, even
                    // when the popup message below is suppressed.
                    BaseProject.SetStatusMessage(null, string.Format(Resources.PublishStatusSuccess, this.name));

                    if (rootActivity != null)
                    {
                        rootActivity.Description.RefreshSummary();
                    }

                    // The success popup is skipped when a rule dialog or business process message
                    // has already been shown or queued, or when the caller asked to hide result
                    // prompts.
                    if (!showNotPublishedAsBPMessage && !middlePromptNeeded && !HasFlag(PublishWorkflowActionFlags.HideResultPrompt))
                    {
                        Notifications.QueueNotificationAction.Report(new Notifications.MessageBoxNotification(
                            string.Format(Resources.PublishStatusSuccess, this.name), DUIManager.Instance.Form.Text));
                    }

                    // Hands the published workflow to a separate action that adds the rule, with
                    // createSchedule choosing a schedule; templates never get here because both
                    // values stay false.
                    if (createRule || createSchedule)
                    {
                        DUIManagerBase.ProcessAction(new AddStartingRuleAction((PublishedWorkflow) publishedObject, createSchedule), false);
                    }

                }
                else if (ex != null)
                {
                    BaseProject.SetStatusMessage(null, string.Format(Resources.PublishStatusFailure, this.name));

                    BaseProject.ShowErrorMessage(ex, true);

                    // With HideResultPrompt the error is returned to the caller as an error
                    // notification instead of being queued as a message box, and the steps below
                    // are skipped.
                    if (!HasFlag(PublishWorkflowActionFlags.HideResultPrompt))
                    {
                        Notifications.QueueNotificationAction.Report(new Notifications.MessageBoxNotification(
                            string.Format(Resources.PublishStatusFailure, this.name),
                            DUIManager.Instance.Form.Text, true)
                        { Error = ex });
                    }
                    else
                    {
                        return DesignerNotification.ReportError(ex);
                    }
                }

                // Runs after success, failure and declined prompts alike, so the rule manager's
                // workflow tree reflects the server.
                if (DUIManagerBase.Instance.RuleManager != null && DUIManagerBase.Instance.RuleManager.CanRefresh)
                {
                    DUIManagerBase.Instance.RuleManager.RefreshWorkflowTree();
                }

                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;

                return notification;
            }
            finally
            {
                if (statusItem != null)
                {
                    statusItem.Dispose();
                }
            }
        }


        private void SubscribeToTerminationEmails(PublishedWorkflow publishedWorkflow, string emailAddress)
        {
            try
            {
                var terminationOptions = publishedWorkflow.GetTerminationOptions();
                var processEmailString = terminationOptions.ProcessEmails;
                // When the workflow has no termination addresses yet, the list starts empty and
                // the publisher's address is still added.
                var mailAddresses = new System.Net.Mail.MailAddressCollection();
                if (!string.IsNullOrEmpty(processEmailString))
                {
                    // MailAddressCollection.Add parses a comma-separated string, so an existing
                    // list of several addresses becomes separate entries that can be compared one
                    // by one.
                    mailAddresses.Add(processEmailString);
                }
                System.Net.Mail.MailAddressCollection mailAddressCollection = new System.Net.Mail.MailAddressCollection();
                // Parsing the publisher's setting the same way lets it hold more than one address,
                // each checked on its own.
                mailAddressCollection.Add(emailAddress);
                foreach (var mailAddress in mailAddressCollection)
                {
                    var duplicateFound = false;
                    foreach (var existingAddress in mailAddresses)
                    {
                        if (string.Equals(existingAddress.Address, mailAddress.Address, StringComparison.OrdinalIgnoreCase))
                        {
                            duplicateFound = true;
                            break;
                        }
                    }

                    if (!duplicateFound)
                    {
                        mailAddresses.Add(mailAddress);
                    }
                }
                // The collection's ToString joins the addresses with commas, which is written back
                // before Update saves the options on the server.
                terminationOptions.ProcessEmails = mailAddresses.ToString();
                terminationOptions.Update();
            }
            catch (Exception ex)
            {
                // Any failure, including an unparsable address, is tagged with the addresses and
                // workflow id and passed to diagnostics instead of being rethrown, so the publish
                // itself still counts as successful.
                ex.Data["Emails"] = emailAddress;
                ex.Data["WorkflowID"] = publishedWorkflow.Id;
                ExceptionHandler.DiagnosticException(ex);
            }
        }

        private static int? GetWorkflowId(WorkflowConnection workflowConnection, string workflowName, bool isTemplate)
        {
            WorkflowObject workflowObject = null;
            if (isTemplate)
            {
                workflowObject = workflowConnection.Database.GetTemplateWorkflow(workflowName, false);
            }
            else
            {
                workflowObject = workflowConnection.Database.GetPublishedWorkflow(workflowName, false);
            }

            if (workflowObject == null)
            {
                return null;
            }
            else
            {
                return workflowObject.Id;
            }
        }

        /// <summary>
        /// Looks up a template or a published workflow by name, depending on isTemplate, and
        /// returns null when the server has none with that name.
        /// </summary>
        private static WorkflowObject GetWorkflowObject(WorkflowConnection workflowConnection, string workflowName, bool isTemplate)
        {
            WorkflowObject workflowObject = null;
            if (isTemplate)
            {
                workflowObject = workflowConnection.Database.GetTemplateWorkflow(workflowName, false);
            }
            else
            {
                workflowObject = workflowConnection.Database.GetPublishedWorkflow(workflowName, false);
            }

            return workflowObject;
        }

        /// <summary>
        /// Opens the progress dialog modelessly and publishes while it is open; the using block
        /// disposes the dialog once InnerPublish returns or throws.
        /// </summary>
        private WorkflowObject InnerPublishWithProgress()
        {
            using (PublishWorkflowDialog progressDialog = new PublishWorkflowDialog(this.name))
            {
                DUIManager.Instance.ShowForm(progressDialog);

                return this.InnerPublish();
            }
        }

        private WorkflowObject InnerPublish()
        {
            // Serializes the workflow in designer save format into a temporary file stream that
            // stays open while the server call reads it and is disposed afterwards.
            using (var designerWriter = Serialization.TempFileStream.Create())
            {
                using (var writer = new WorkflowXmlWriter(designerWriter, designerWriter.FilePath, SaveType.WorkflowDesigner))
                {
                    WorkflowSerializer.Instance.SaveWorkflow(this.workflow, writer, true, this.workflowUI);
                    // Flushing before the server call ensures the writer's buffered XML has
                    // reached the stream that Create reads.
                    writer.Flush();

                    return PublishWorkflowToServer(designerWriter);
                }
            }
        }

        private void SynchronizeCollection(IAttachedPropertyContainer container, IAttachedPropertyCollection collection)
        {
            if (collection != null)
            {
                PropertyDesignerOptions options = new PropertyDesignerOptions();

                Exception ex =
                    AttachedPropertyUtils.Synchronize(collection, container, options);
                if (ex != null)
                {
                    throw new Exception(ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Returns the created or updated server object, or null when the user declines a prompt; a
        /// missing or unparsable business process connection profile throws from
        /// OverwriteAndContinueIfBPExists, which Execute reports as a publish failure.
        /// </summary>
        private WorkflowObject PublishWorkflowToServer(Serialization.TempFileStream designerWriter)
        {
            bool isTemplate = this.HasFlag(PublishWorkflowActionFlags.IsTemplate);
            bool publishOnSave = this.HasFlag(PublishWorkflowActionFlags.PublishOnSave);
            bool updateWithoutPrompt = this.HasFlag(PublishWorkflowActionFlags.UpdateWithoutPrompt);

            WorkflowObject existingObject = null;
            using (var connection = WorkflowConnection.CreateDefaultConnection())
            {
                var workflowName = this.name;
                existingObject = GetWorkflowObject(connection, workflowName, isTemplate);

                // get the id of this workflow if this was previous published
                int? workflowId = this.WorkflowId ?? (existingObject != null ? existingObject.Id : (int?)null);

                if (workflowId.HasValue && workflowId >= 0)
                {
                    this.publishedNew = false;
                }

                // UpdateWithoutPrompt skips only this overwrite question; the publish-on-save
                // question below is still asked, so a save of an existing workflow without that
                // flag asks twice.
                if (workflowId.HasValue && workflowId >= 0 && !updateWithoutPrompt)
                {
                    string message = string.Empty;
                    if (isTemplate)
                    {
                        message = string.Format(Resources.DuplicateTemplatePrompt, workflowName);
                    }
                    else if (publishOnSave)
                    {
                        message = string.Format(Resources.UpdateWorkflowOnSave, workflowName);
                    }
                    else
                    {
                        // CompareWorkflowVersions runs before the message is formatted and fills
                        // workflowVersion as a side effect; for example, server version 5 against
                        // canvas version 3 produces the different-version message with 5 and 3.
                        if (existingObject != null && ConnectionManager.NotifyPublishOldWorkflow == true && CompareWorkflowVersions(existingObject))
                        {
                            message = string.Format(Resources.PublishWorkflowDifferentVersion, existingObject.Version, workflowName, workflowVersion);
                        }
                        else
                        {
                            message = string.Format(Resources.DuplicateWorkflowPrompt, workflowName);
                        }
                    }

                    using (Obnevio.UI.MessagePromptDialog dialog = new Obnevio.UI.MessagePromptDialog(message, MessageBoxButtons.YesNo,
                        MessageBoxDefaultButton.Button1, MessageBoxIcon.Warning, new System.Windows.Forms.Padding(15, 0, 0, 0),
                        new MessageBoxDefaultButton[] { MessageBoxDefaultButton.Button2 }))
                    {
                        dialog.Text = "Workflow Designer";
                        dialog.AllowKeyboardCancel = true;
                        // Any result other than Yes cancels the whole publish by returning null;
                        // on Yes the dialog's show-again choice is saved to ConfirmUpdateWorkflow.
                        if (DUIManager.Instance.ShowDialog(dialog) == DialogResult.Yes)
                        {
                            WFSettings.Current.ConfirmUpdateWorkflow = dialog.ShowAgain;
                        }
                        else
                        {
                            return null;
                        }
                    }
                }

                if (publishOnSave)
                {
                    string message = string.Format(Resources.PublishWorkflowOnSave, workflowName);
                    if (DUIManager.Instance.ShowMessageBox(message, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                    {
                        return null;
                    }
                }

                bool exists = false;

                WorkflowObject toUpdate = null;
                // A missing or negative id constructs a blank server object; only the
                // published-workflow branch marks exists, so running instances are never offered
                // for templates or new workflows.
                if (!workflowId.HasValue || workflowId.Value < 0)
                {
                    // construct a blank workflow
                    toUpdate = connection.Database.ConstructNewWorkflow(isTemplate);
                }
                else if (isTemplate)
                {
                    toUpdate = connection.Database.GetTemplateWorkflow(workflowId.Value);
                }
                else
                {
                    toUpdate = connection.Database.GetPublishedWorkflow(workflowId.Value);
                    exists = true;
                }

                // The business process conflict check comes before Create, so declining it returns
                // null without writing the serialized workflow.
                if (!this.OverwriteAndContinueIfBPExists(connection, workflowName))
                {
                    return null;
                }
                
                // Creates the server object from the serialized designer file, for new and
                // existing objects alike.
                toUpdate.Create(designerWriter);

                // update the running instances of this workflow if needed
                if (exists)
                {
                    // Asks whether to move running instances to the new definition; the method
                    // returns without asking unless the object is a published workflow with
                    // running instances.
                    this.UpdatePersistedWorkflows(toUpdate, workflowName);
                }

                // Saved for Execute, which compares the previous workflow type with the new one
                // after this method returns.
                previousWorkflowObject = existingObject;

                return toUpdate;
            }
        }

        /// <summary>
        /// True when the server copy's version is higher than the version stored in the canvas
        /// metadata, with 0 passed as the fallback; a canvas that was never published reads 0, so
        /// any server copy at version 1 or higher counts as newer.
        /// </summary>
        private bool CompareWorkflowVersions(WorkflowObject existingWorkflow)
        {
            if (existingWorkflow != null && ConnectionManager.NotifyPublishOldWorkflow == true)
            {
                ICompositeActivityProxyEx rootActivityproxy = workflow.RootActivity;
                int workflowVersionToPublish = (rootActivityproxy as ISupportCanvasMetadata).MetadataStore
                    .GetMetadataItem(CanvasMetadataItem.ServerObjectVersion, 0);

                int existingWorkflowVersion = existingWorkflow.Version;
                workflowVersion = workflowVersionToPublish;

                return existingWorkflowVersion > workflowVersionToPublish;
            }

            return false;
        }

        /// <summary>
        /// True only for an enabled business process on a root activity of type
        /// LfSequentialWorkflowProxyBase whose flags include ClientTriggerType; any other root type
        /// or disabled options give false.
        /// </summary>
        private bool IsAClientTriggeredBusinessProcess()
        {
            ICompositeActivityProxyEx rootActivity = this.workflow.RootActivity;
            LfSequentialWorkflowProxyBase rootActivityProxy = rootActivity as LfSequentialWorkflowProxyBase;
            if (rootActivityProxy != null
                && rootActivityProxy.BusinessProcessOptions != null
                && rootActivityProxy.BusinessProcessOptions.Enabled)
            {
                if (rootActivityProxy.BusinessProcessOptions.Flags.HasFlag(Obnevio.Workflow.ComponentModel.BusinessProcess.WorkflowBusinessProcessFlags.ClientTriggerType))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same checks as IsAClientTriggeredBusinessProcess, but an ApprovalType flag also counts,
        /// so approval processes go through the conflict check as well.
        /// </summary>
        private bool IsABusinessProcess()
        {
            ICompositeActivityProxyEx rootActivity = this.workflow.RootActivity;
            LfSequentialWorkflowProxyBase rootActivityProxy = rootActivity as LfSequentialWorkflowProxyBase;
            if (rootActivityProxy != null
                && rootActivityProxy.BusinessProcessOptions != null
                && rootActivityProxy.BusinessProcessOptions.Enabled)
            {
                if (rootActivityProxy.BusinessProcessOptions.Flags.HasFlag(Obnevio.Workflow.ComponentModel.BusinessProcess.WorkflowBusinessProcessFlags.ClientTriggerType)
                    || rootActivityProxy.BusinessProcessOptions.Flags.HasFlag(Obnevio.Workflow.ComponentModel.BusinessProcess.WorkflowBusinessProcessFlags.ApprovalType))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns false only when a live business process with this name belongs to a different
        /// source and the user does not agree to take it over; non-business-process workflows and
        /// profiles that are not found return true.
        /// </summary>
        private bool OverwriteAndContinueIfBPExists(WorkflowConnection connection, string workflowName)
        {
            if (this.workflow != null && this.IsABusinessProcess())
            {
                LfSequentialWorkflowProxyBase rootActivityProxy = this.workflow.RootActivity as LfSequentialWorkflowProxyBase;
                // The source tag for this server is "WF:" followed by the service name; a live
                // process whose source differs from it, compared case-insensitively, counts as a
                // conflict.
                string newBusBusinessProcessSourceName = String.Format("WF:{0}", connection.Server.Information.ServiceName);

                // An empty or non-GUID connection profile id throws with the same error, which
                // aborts the publish before anything is written.
                if (string.IsNullOrEmpty(rootActivityProxy.BusinessProcessOptions.ConnectionProfileId))
                {
                    throw WER.NewInvalidOperationException(WER.WerResources.ID696_INVALIDOPERATION_INVALID_BP_CONNECTIONPROFILE);
                }

                Guid businessProcessConnectionProfileId;
                if (!Guid.TryParse(rootActivityProxy.BusinessProcessOptions.ConnectionProfileId, out businessProcessConnectionProfileId))
                {
                    throw WER.NewInvalidOperationException(WER.WerResources.ID696_INVALIDOPERATION_INVALID_BP_CONNECTIONPROFILE);
                }

                WorkflowConnectionProfile connectionProfile = null;
                // Picks the first profile whose ProfileId equals the parsed GUID; if none matches,
                // the method skips the conflict check and lets the publish continue.
                foreach (WorkflowConnectionProfile profile in rootActivityProxy.ProfileCollection)
                {
                    if (profile.ProfileId.Equals(businessProcessConnectionProfileId))
                    {
                        connectionProfile = profile;
                        break;
                    }
                }

                if (connectionProfile != null)
                {
                    using (var lfsoConnection = LFConnection.OpenConnection(connectionProfile.GetProfile(null, null).ToConnectionInfo()))
                    {
                        using (var businessProcessDatabaseConnection = lfsoConnection.Repository.GetBusinessProcessDatabase())
                        {
                            LFBusinessProcess conflictingBusinessProcess = null;

                            if (businessProcessDatabaseConnection != null)
                            {
                                // Only the first live process with a foreign source is handled,
                                // even when several share the name.
                                var liveProcesses = new List<LFBusinessProcess>(businessProcessDatabaseConnection.GetLiveProcessesByName(workflowName));
                                foreach (LFBusinessProcess businessProcess in liveProcesses)
                                {
                                    if (string.Equals(businessProcess.Source, newBusBusinessProcessSourceName, StringComparison.OrdinalIgnoreCase) == false)
                                    {
                                        conflictingBusinessProcess = businessProcess;
                                        break;
                                    }
                                }
                            }

                            if (conflictingBusinessProcess != null)
                            {
                                string source = conflictingBusinessProcess.Source;
                                bool isWFSource = false;
                                bool isFormsSource = false;

                                // The prefix is searched anywhere in the source, not only at the
                                // start; "WF:" wins over "Forms:", and the offset skips the
                                // prefix, so "WF:ServerA" shows "ServerA" and "Forms:Main" shows
                                // "Main".
                                int cutIndex = conflictingBusinessProcess.Source.IndexOf("WF:",
                                    StringComparison.OrdinalIgnoreCase);

                                if (cutIndex != -1)
                                {
                                    isWFSource = true;
                                    cutIndex += 3;
                                }

                                if (isWFSource == false)
                                {
                                    cutIndex = conflictingBusinessProcess.Source.IndexOf("Forms:",
                                        StringComparison.OrdinalIgnoreCase);

                                    if (cutIndex != -1)
                                    {
                                        isFormsSource = true;
                                        cutIndex += 6;
                                    }
                                }

                                // When neither prefix is found, the whole source string is shown
                                // with the generic different-source warning.
                                if (cutIndex != -1)
                                {
                                    source = conflictingBusinessProcess.Source.Substring(cutIndex);
                                }

                                string message;
                                if (isWFSource)
                                {
                                    message = string.Format(Resources.BusinessProcessExistsFromDifferentWFServerWarning, workflowName, source);
                                }
                                else if (isFormsSource)
                                {
                                    message = string.Format(Resources.BusinessProcessExistsFromDifferentFormsServerWarning, workflowName, source);
                                }else
                                    {
                                    message = string.Format(Resources.BusinessProcessExistsFromDifferentSourceWarning, workflowName, source);
                                }

                                // Yes takes over the existing process by rewriting its source to
                                // this server's tag; No and Cancel both abort the publish.
                                if (DUIManager.Instance.ShowMessageBox(message,
                                    MessageBoxButtons.YesNoCancel,
                                    MessageBoxIcon.Warning) == DialogResult.Yes)
                                {
                                    conflictingBusinessProcess.Source = newBusBusinessProcessSourceName;
                                    conflictingBusinessProcess.Update();
                                }
                                 else
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }

        private void UpdatePersistedWorkflows(WorkflowObject serverObject, string workflowName)
        {
            PublishedWorkflow publishedObject = serverObject as PublishedWorkflow;

            if (publishedObject != null && publishedObject.HasRunningInstances)
            {
                string message = string.Format(Resources.UpdateRunningInstances, workflowName);
                if (DUIManager.Instance.ShowMessageBox(message, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    publishedObject.UpdateRunningInstances();
                }
            }
        }

        #endregion Methods
    }

    #endregion PublishWorkflowActionSnippet
}
