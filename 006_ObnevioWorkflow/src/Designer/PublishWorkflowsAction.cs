/*
 * Publishes every open workflow document that is not read-only, each through its own queued
 * PublishWorkflowAction with a progress display. Documents that cannot be published are listed in
 * a shared report, and nothing is queued for them. Each queued publish calls PublishFinished,
 * which removes its command id from the pending list and adds failed workflow names to the report.
 * When the pending list is empty, a single message box shows either the report or a success
 * message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Workflow.UI;
using Obnevio.Workflow.Notifications;
namespace Obnevio.Workflow.Designer
{
    public class PublishWorkflowsAction : DesignerAction
    {
        #region Private Fields
        /// <summary>
        /// Makes sure the "failed to publish" header is written only once, before the first failed
        /// name.
        /// </summary>
        private bool failed = false;
        private bool queuedSomething = false;
        /// <summary>
        /// Command ids of publishes still running; an empty list in PublishFinished means every
        /// publish has reported back.
        /// </summary>
        List<Guid> pendingNotifications = new List<Guid>();
        StringBuilder report = new StringBuilder();
        #endregion

        #region Protected Methods
        protected override DesignerNotification Execute()
        {
            List<IWorkflowUIDocument> queuedWorkflows = new List<IWorkflowUIDocument>();
            foreach (IWorkflowUIDocument document in DUIManager.Instance.WorkflowDocuments)
            {
                IWorkflow workflow = document.Workflow;
                // Read-only documents are skipped without a message: they are neither queued nor
                // listed in the report.
                if (!document.WorkflowUI.ReadOnly)
                {
                    if (workflow.CanPublish())
                    {
                        queuedWorkflows.Add(document);
                        PublishWorkflowAction publishAction = new PublishWorkflowAction(document,
                            PublishWorkflowActionFlags.ShowProgress);
                        // The update prompt is skipped when the settings do not ask for
                        // confirmation. Rule and result prompts are hidden so single publishes do
                        // not open their own dialogs, since the results are summed up at the end.
                        publishAction.SetFlag(PublishWorkflowActionFlags.UpdateWithoutPrompt,
                            !WFSettings.Current.ConfirmUpdateWorkflow);
                        publishAction.SetFlag(PublishWorkflowActionFlags.HideRulePrompt, true);
                        publishAction.SetFlag(PublishWorkflowActionFlags.HideResultPrompt, true);
                        publishAction.FinishedCallback =
                            new Action<DesignerAction, DesignerNotification>(PublishFinished);
                        pendingNotifications.Add(DUIManager.ProcessAction(publishAction, true));
                        queuedSomething = true;
                    }
                    else
                    {
                        // The header is written only while the report is empty, so two
                        // unpublishable workflows give one header and two indented name lines.
                        if ( report.Length == 0 )
                        {
                            report.AppendLine(
                                WER.FormatErrorMessage( WFErr.PublishAllReport_CanvasesWithErrors ) );
                        }
                        // The display name comes from the root activity, cast to IActivityProxyEx.
                        report.AppendLine( string.Format( "    - {0}", ( ( IActivityProxyEx ) workflow.RootActivity ).DisplayName ) );
                    }
                }
            }

            // If anything was queued, the list of unpublishable workflows waits in the report
            // until the last publish finishes. Otherwise it is shown right away.
            if (queuedSomething)
            {
                // We had a notification that said we're queuing something so
                // return the empty designer action.
                return DesignerNotification.Empty;
            }
            else
            {
                // Create and return a designer notification that contains 
                // information to the messages display that we tried to queue
                // workflows but failed

                return new MessageBoxNotification(report.ToString(),
                    Resources.PublishAllReport_Title);
            }
        }
        #endregion

        #region Protected Methods
        protected virtual void PublishFinished(DesignerAction action, DesignerNotification notification)
        {
            // Removes this publish's command id; the count check below depends on every queued
            // action reaching this callback.
            pendingNotifications.Remove(action.CommandId);

            PublishWorkflowAction workflowAction = (PublishWorkflowAction)action;
            // Only a WorkflowPublishedNotification with a non-null Error counts as a failure. Any
            // other notification adds nothing to the report.
            if (notification as WorkflowPublishedNotification != null)
            {
                WorkflowPublishedNotification publishNotification = notification as WorkflowPublishedNotification;
                if (publishNotification != null && publishNotification.Error != null)
                {
                    if (!failed)
                    {
                        // A blank line separates the failure section from a list of unpublishable
                        // workflows written earlier.
                        if (report.Length > 0)
                        {
                            report.AppendLine();
                        }
                        report.AppendLine(WER.FormatErrorMessage(WFErr.PublishAllReport_FailedToPublishCanvases));
                        failed = true;
                    }
                    report.AppendLine(string.Format("    - {0}", workflowAction.WorkflowName));
                }
            }

            // The summary is shown by whichever callback empties the list. A report holding either
            // section is shown; otherwise the success message is shown.
            if (pendingNotifications.Count == 0)
            {
                if (report.Length > 0)
                {
                    QueueNotificationAction.Report(new MessageBoxNotification(report.ToString(),
                        Resources.PublishAllReport_Title));
                }
                else
                {
                    QueueNotificationAction.Report(new MessageBoxNotification(Resources.MultiPublishSuccess,
                        Resources.PublishAllReport_Title));
                }
            }
        }
        #endregion
    }
}
