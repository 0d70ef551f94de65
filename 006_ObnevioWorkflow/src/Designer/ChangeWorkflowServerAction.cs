/*
 * Switches the designer to another workflow server by recording the registration and saved
 * settings, connecting through ConnectingToServerDialog, and turning the outcome into a
 * notification. Execute refuses while workflows are validating or running, then calls
 * ChangeWorkflowServer, which reports cancellation through an out flag and failure through its
 * returned exception. After a successful connection, the designer's default actions run unless
 * PerformDefaultActions was turned off.
 */
using System;
using System.Windows.Forms;
using Obnevio.Workflow.UI;
using Obnevio.Workflow.Designer.UI;

namespace Obnevio.Workflow.Designer
{
    public sealed class ChangeWorkflowServerAction : DesignerAction
    {
        private WorkflowServerRegistration registration;

        public ChangeWorkflowServerAction(WorkflowServerRegistration registration)
        {
            this.registration = registration;
            // Default actions run unless the caller sets this to false, while ShowError and
            // ServerValidationCheck stay false unless set.
            this.PerformDefaultActions = true;
        }

        public bool PerformDefaultActions { get; set; }
        public bool ServerValidationCheck { get; set; }
        public bool ShowError { get; set; }

        protected override DesignerNotification Execute()
        {
            try
            {
                // Changing servers is blocked during validation or a workflow run; the catch below
                // shows the thrown exception and Empty is returned.
                if (DUIManager.Instance.StatusManager.IsInStatusState(DUIStatusType.ValidatingWorkflows))
                {
                    throw WER.NewInvalidOperationException(550);
                }
                else if (DUIManager.Instance.StatusManager.IsInStatusState(DUIStatusType.RunningWorkflow))
                {
                    throw WER.NewInvalidOperationException(758);
                }

                bool cancel;
                Exception err = ChangeWorkflowServer(registration, out cancel);
                // A cancelled connection returns Empty; otherwise success gives a
                // WorkflowServerChangedNotification and failure gives an error notification.
                if (!cancel)
                {
                    if (err == null)
                    {
                        return new Notifications.WorkflowServerChangedNotification();
                    }
                    else
                    {
                        return DesignerNotification.ReportError(err);
                    }
                }
            }
            catch (Exception ex)
            {
                DUIManager.Instance.ShowException(ex);
            }

            return DesignerNotification.Empty;
        }

        private Exception ChangeWorkflowServer(WorkflowServerRegistration server, out bool cancel)
        {
            string serverStr = server.ToString();

            // Set the selected registration
            WorkflowApplication.Default.Registration = server;

            // The registration and settings change before the connection is tried, so they keep
            // the new server even when connecting fails or is cancelled.
            Designer.Properties.Settings.Default.WorkflowServer = serverStr;
            Designer.Properties.Settings.Default.WorkflowServerHasBeenSet = true;
            // The server string is added to the list only once, and Save is called here only when
            // the string is new.
            if (!Designer.Properties.Settings.Default.WorkflowServerList.Contains(serverStr))
            {
                Designer.Properties.Settings.Default.WorkflowServerList.Add(serverStr);
                Designer.Properties.Settings.Default.Save();
            }

            using (ConnectingToServerDialog dlg = new ConnectingToServerDialog())
            {
                dlg.ServerName = serverStr;
                dlg.CreateDefaultConnection = true;
                // Only Cancel counts as cancellation; any other dialog result goes on to the error
                // and version checks.
                cancel = dlg.ShowDialogRtl(DUIManager.Instance.Form) == DialogResult.Cancel;
                if (cancel)
                {
                    return null;
                }
                Version serverVersion = dlg.ServerVersion;
                Exception err = dlg.Error;
                if (err != null)
                {
                    if (ShowError)
                        ShortErrorDialog.ShowDialog(err, DUIManager.Instance.Form);

                    return err;
                }
                // A version mismatch only shows a warning, and the change still succeeds.
                if (ServerValidationCheck && !cancel)
                {
                    if (serverVersion != WorkflowConnectionVersions.CurrentVersion)
                    {
                        Obnevio.UI.RtlMessageBox.Show(DUIManager.Instance.Form, String.Format(Designer.Resources.ServerVersionMismatch, serverStr, serverVersion, WorkflowConnectionVersions.CurrentVersion), CommonWorkflowStrings.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }

            // BeginInvoke starts the default actions without waiting for them to finish.
            if (PerformDefaultActions)
                new Actions.DesignerActionList(DesignerApplication.Designer.DefaultActions).BeginInvoke(true);

            return null;
        }
    }
}
