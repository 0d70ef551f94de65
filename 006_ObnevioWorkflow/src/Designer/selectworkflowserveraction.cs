using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.Principal;

using Obnevio.Project;
using Obnevio.Workflow.Actions;
using Obnevio.Workflow.Designer.Properties;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Designer
{
    /// <summary>
    /// This actions is responsible to setting, changing and validating the publish server.
    /// </summary>
    public class SelectWorkflowServerAction : DesignerAction
    {
        #region Private Fields
        bool loadDefault;
        string importFileAfterLoad;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of SelectWorkflowServerAction.
        /// </summary>
        /// <param name="loadDefault">If true, connect to default publish server otherwise allow user to make a choice.</param>
        public SelectWorkflowServerAction(bool loadDefault)
        {
            this.loadDefault = loadDefault;
        }

        /// <summary>
        /// Initializes a new instance of SelectWorkflowServerAction.
        /// </summary>
        /// <param name="loadDefault">If true, connect to default publish server otherwise allow user to make a choice.</param>
        /// <param name="importFileAfterLoad">If not null, will trigger the import wizard after the publish server has changed</param>
        public SelectWorkflowServerAction(bool loadDefault, string importFileAfterLoad) :
            this(loadDefault)
        {
            this.importFileAfterLoad = importFileAfterLoad;
        }
        #endregion

        /// <summary>
        /// Show UI for user to choose a publish server and attempts to connect using the selected server.
        /// </summary>
        /// <returns></returns>
        protected override DesignerNotification Execute()
        {
            try
            {
                // Changing the server while busy or while an edit is pending is refused. The
                // exception is shown by the catch below, not passed to the caller.
                if (DUIManager.Instance.StatusManager.IsInStatusState(DUIStatusType.Busy))
                {
                    throw WER.NewInvalidOperationException(550);
                }

                if (DUIManager.Instance.StatusManager.IsInStatusState(DUIStatusType.PendingEdit))
                {
                    throw WER.NewInvalidOperationException(758);
                }

                // Used only when loadDefault is set and a server has been saved before. Otherwise
                // it is replaced by the dialog's choice or null.
                WorkflowServerRegistration selectedServer = new WorkflowServerRegistration(
                    DesignerApplication.Designer.WorkflowServerMachine);

                bool serverValidationCheck = false;
                if (!loadDefault || !Properties.Settings.Default.WorkflowServerHasBeenSet)
                {
                    using (ChooseWorkflowServerDialog dialog = new ChooseWorkflowServerDialog())
                    {
                        // Pre-select the current workflow server.
                        dialog.SelectedServer = WorkflowApplication.Default.Registration;

                        List<WorkflowServerRegistration> serverChoices = new List<WorkflowServerRegistration>();
                        // The choices are saved machine names followed by discovered servers.
                        // Discovery may still be running, in which case that list can be empty.
                        foreach (String machineName in Properties.Settings.Default.WorkflowServerList)
                        {
                            serverChoices.Add(new WorkflowServerRegistration(machineName));
                        }
                        foreach (WorkflowServerRegistration choice in DesignerApplication.Designer.DiscoveredWorkflowServers)
                        {
                            serverChoices.Add(choice);
                        }
                        dialog.SetServerChoices(serverChoices);
                        
                        // Testing a connection shows errors in place so the selection dialog stays
                        // open.
                        dialog.TestHandler += delegate(Object e, EventArgs a)
                        {
                            try
                            {
                                ShowConnectionTestProgress(dialog.SelectedServer.ToString());
                            }
                            catch (Exception ex)
                            {
                                DUIManager.Instance.ShowErrorBox(ex.Message);
                                BaseProject.ShowErrorMessage(ex, true);
                            }
                        };
                        
                        // Cancelling the dialog leaves this null, so no server change happens.
                        selectedServer = null;
                        if (DUIManager.Instance.ShowDialog(dialog) == DialogResult.OK)
                        {
                            selectedServer = dialog.SelectedServer;

                            //if the dialog was manually filled out or the default server was typed in
                            //to manually fill out the dialog (as opposed to having been auto-selected)
                            //we do a connection check and configuration module check
                            serverValidationCheck = true;
                        }
                    }
                }

                if (selectedServer != null)
                {
                    // We don't want to connect to the server again,
                    // if we're connected to this server
                    if (loadDefault ||
                        !DesignerApplication.Designer.IsConnected ||
                        !selectedServer.Equals(WorkflowApplication.Default.Registration) )
                    {
                        //set action info to do a connection check and configuration module check
                        ChangeWorkflowServerAction changeServerAction =
                        new ChangeWorkflowServerAction(selectedServer);
                        changeServerAction.ServerValidationCheck = serverValidationCheck;

                        // The callback is attached only when there is a file to import after the
                        // change.
                        if (!String.IsNullOrWhiteSpace(importFileAfterLoad))
                        {
                            changeServerAction.BeginInvoke(ServerChangedCallback, false);
                        }
                        else
                        {
                            changeServerAction.BeginInvoke();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DUIManager.Instance.ShowException(ex);
            }

            return DesignerNotification.Empty;
        }

        #region Private Methods
        private void ShowConnectionTestProgress(String serverName)
        {
            using (ConnectingToServerDialog dialog = new ConnectingToServerDialog())
            {
                dialog.ServerName = serverName;
                dialog.CreateDefaultConnection = false;
                // Cancelling the progress dialog ends the test quietly. A connection error is
                // rethrown to the test handler.
                if (dialog.ShowDialogRtl(DUIManager.Instance.Form) == DialogResult.Cancel)
                {
                    return;
                }

                if (dialog.Error != null)
                {
                    throw dialog.Error;
                }

                DUIManager.Instance.ShowMessageBox(Resources.PublisherConnectionSuccess,
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Callback to the server changed action. 
        /// Will trigger the import wizard if the last event was a successful server change.
        /// Will be cancelled if the last event was not a successful server change.
        /// </summary>
        /// <param name="action">The action being called back</param>
        /// <param name="notification">The notification the action returned (if successful: <see cref="DesignerNotification.Empty"/>)</param>
        private void ServerChangedCallback(DesignerAction action, DesignerNotification notification)
        {
            // A cancelled server change does not start the import wizard.
            if (!String.IsNullOrWhiteSpace(importFileAfterLoad) && notification.Type != DesignerNotificationType.Cancel)
            {
                DUIManager.Instance.Processor.QueueCommand(new Obnevio.Workflow.Actions.ShowImportWizardAction(importFileAfterLoad));
            }
        }
        #endregion
    }
}
