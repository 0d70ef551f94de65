/*
 * Runs the workflow open in the designer on a workflow server, after checking that the published
 * copy matches what is on the canvas. Execute takes the workflow from the current document or a
 * selected control and looks up its published copy once, caching the result. It may offer to open
 * the newest published version, then either reruns with saved options or shows RunWorkflowDialog.
 * Saved run options live in WFSettings debug options under "server;id" keys, one for each
 * published id and one for each canvas. A changed or out-of-date design is validated and may be
 * published before one instance starts on an entry, or one on each child of a folder.
 */
namespace Obnevio.Workflow.Actions
{
    using Obnevio.Connection;
    using Obnevio.Project;
    using Obnevio.UI;
    using Obnevio.Workflow.ComponentModel;
    using Obnevio.Workflow.ComponentModel.AttachedProperties;
    using Obnevio.Workflow.Connection;
    using Obnevio.Workflow.Objects;
    using Obnevio.Workflow.Objects.Instances;
    using Obnevio.Workflow.Objects.Options;
    using Obnevio.Workflow.UI;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>
    /// Designer command that carries out a run; one instance caches the published-workflow lookup
    /// and the connection, so its members share that state during a single invocation.
    /// </summary>
    public class RunWorkflowAction :Obnevio.Workflow.DesignerAction
    {
        /// <summary>
        /// Defaults to true. When false, PublishWorkflow publishes only after the user accepts the
        /// validation form; if there are no warnings and the workflow can publish, it goes on
        /// without publishing.
        /// </summary>
        private bool publishWorkflow = true;
        /// <summary>
        /// When true, Execute first tries TryRunCurrentWorkflowWithoutDialog and skips
        /// RunWorkflowDialog if it finds saved options for a published workflow.
        /// </summary>
        private bool runCurrentWorkflow;
        private WorkflowConnection defaultConnection;
        /// <summary>
        /// Canvas metadata version recorded by the last GetRelativeVersionOfOpenWorkflow call.
        /// PromptToPublishWorkflow puts it in a message, so that call must come first, as it does
        /// in TryToPublish.
        /// </summary>
        private int openWorkflowVersion;

        /// <summary>
        /// Tri-state lookup flag. Null means the published workflow has not been looked up yet;
        /// true or false records the outcome, so OpenPublishedWorkflow queries the server at most
        /// once for each instance of this action.
        /// </summary>
        private bool? publishedWorkflowExists;
        /// <summary>
        /// Cached result of that lookup. It stays null when no workflow is open or when nothing is
        /// published under the root activity's display name.
        /// </summary>
        private PublishedWorkflow publishedWorkflow;

        /// <summary>
        /// Gets or sets whether the workflow should be published before running
        /// </summary>
        public bool PublishWorkflowBeforeRunning
        {
            get { return publishWorkflow; }
            set { publishWorkflow = value; }
        }

        /// <summary>
        /// Gets or sets whether the workflow should just try running using a saved option set if found
        /// </summary>
        public bool RunCurrentWorkflowAgain
        {
            get { return runCurrentWorkflow; }
            set { runCurrentWorkflow = value; }
        }

        /// <summary>
        /// Looks up the published workflow by the root activity's display name on first access and
        /// returns the cached copy afterwards, even after a publish. TryToPublish queries the
        /// database again itself after publishing.
        /// </summary>
        private PublishedWorkflow OpenPublishedWorkflow
        {
            get
            {
                if (publishedWorkflowExists == null)
                {
                    // With no open workflow or no root activity, the workflow counts as not
                    // published, and the connection is not touched.
                    if (OpenWorkflow == null || OpenWorkflow.RootActivity == null)
                    {
                        publishedWorkflowExists = false;
                    }
                    else
                    {
                        publishedWorkflow = WorkflowConnection.Database.GetPublishedWorkflow(OpenWorkflow.RootActivity.DisplayName, false);
                        publishedWorkflowExists = publishedWorkflow != null;
                    }
                }
                return publishedWorkflow;
            }
        }

        /// <summary>
        /// Creates the default connection on first read. Execute replaces it with a new one on
        /// every run, so the lookups within one invocation share a single connection.
        /// </summary>
        private WorkflowConnection WorkflowConnection
        {
            get
            {
                if (defaultConnection == null)
                {
                    defaultConnection = WorkflowConnection.CreateDefaultConnection();
                }
                return defaultConnection;
            }
            set
            {
                defaultConnection = value;
            }
        }
        
        /// <summary>
        /// The active designer document, or null when none is active. Most checks below use this
        /// null case to tell an open document apart from a selected control.
        /// </summary>
        private IWorkflowUIDocument WorkflowDoc
        {
            get { return Obnevio.Workflow.Designer.UI.DUIManager.Instance.CurrentDocument; }
        }

        /// <summary>
        /// Picks the workflow to run in this order: the active document's workflow, then the
        /// selected control's, then the workflow of a control that is selected but hidden;
        /// otherwise null.
        /// </summary>
        private IWorkflow OpenWorkflow
        {
            get
            {
                if (WorkflowDoc == null)
                {
                    if (Obnevio.Workflow.Designer.UI.DUIManager.Instance.SelectedWorkflowUIControl != null)
                    {
                        return Obnevio.Workflow.Designer.UI.DUIManager.Instance.SelectedWorkflowUIControl.Workflow;
                    }
                    else if (Obnevio.Workflow.Designer.UI.DUIManager.Instance.SelectedButNotVisibleWorkflowUIControl != null)
                    {
                        return Obnevio.Workflow.Designer.UI.DUIManager.Instance.SelectedButNotVisibleWorkflowUIControl.Workflow;
                    }
                    return null;

                }
                return WorkflowDoc.Workflow;
            }
        }

        /// <summary>
        /// Follows the same fallback order as OpenWorkflow, so the control and the workflow come
        /// from the same source.
        /// </summary>
        private IWorkflowUIControl WorkflowControl
        {
            get
            {
                if (WorkflowDoc == null)
                {
                    if (Obnevio.Workflow.Designer.UI.DUIManager.Instance.SelectedWorkflowUIControl != null)
                    {
                        return Obnevio.Workflow.Designer.UI.DUIManager.Instance.SelectedWorkflowUIControl;
                    }
                    else if (Obnevio.Workflow.Designer.UI.DUIManager.Instance.SelectedButNotVisibleWorkflowUIControl != null)
                    {
                        return Obnevio.Workflow.Designer.UI.DUIManager.Instance.SelectedButNotVisibleWorkflowUIControl;
                    }
                    return null;
                }
                return WorkflowDoc.WorkflowUIControl;
            }
        }

        /// <summary>
        /// Checks the name and works out whether the workflow is published. It then reconciles the
        /// design with the newest published copy, and either reruns with saved options or opens the
        /// run dialog. Every path returns an empty notification; errors are shown in a dialog and
        /// not passed on.
        /// </summary>
        protected override DesignerNotification Execute()
        {
            try
            {
                // Commits any value still being edited in the properties grid, so the run uses the
                // latest design.
                if (Obnevio.Workflow.Designer.UI.DUIManager.Instance.PropertiesViewer != null)
                {
                    Obnevio.Workflow.Designer.UI.DUIManager.Instance.PropertiesViewer.SaveCurrentValue();
                }

                // Published workflows are looked up by display name, so a blank name on an open
                // document stops the run with an error before anything else happens.
                if (WorkflowDoc != null && string.IsNullOrWhiteSpace(OpenWorkflow.RootActivity.DisplayName))
                {
                    RtlMessageBox.ShowError(Obnevio.Workflow.Designer.UI.DUIManager.Instance.Form, Obnevio.Workflow.Designer.Resources.RunCurrentWorkflow_BadWorkflowName, CommonWorkflowStrings.Error);
                    return DesignerNotification.Empty;
                }

                // A new default connection for each run also changes what the WorkflowConnection
                // property returns. The published-workflow cache is separate and is not reset
                // here.
                this.WorkflowConnection = WorkflowConnection.CreateDefaultConnection();
                // The form is built for a validation on run with SkipValidation set.
                // WorkflowValidator.Validate fills it further on, just before each decision to
                // publish.
                ValidationFormOptions options = new ValidationFormOptions(true, ValidationFormType.ValidationOnRun);
                options.SkipValidation = true;
                ValidationForm form = null;

                // Without a document, where a control is selected instead, the workflow is treated
                // as published and no validation form exists. Later code uses the form only inside
                // the same WorkflowDoc check.
                bool hasBeenPublished = true;
                if (WorkflowDoc != null)
                {
                    // In a normal run this is the first read of OpenPublishedWorkflow, so it
                    // performs the server lookup and caches the result.
                    hasBeenPublished = this.HasBeenPublished(OpenWorkflow.RootActivity.DisplayName);
                    options.PreviouslyUnpublished = !hasBeenPublished;
                    form = new ValidationForm(WorkflowControl, options);
                }

                // A published workflow is first reconciled with the newest published copy. If that
                // copy is missing or the user declines, the run stops here.
                if (hasBeenPublished)
                {
                    if (!this.TryToLoadMostRecentWorkflow())
                        return DesignerNotification.Empty;
                }

                // Saved options are reused only for published workflows; a false result falls
                // through to the dialog.
                if (this.RunCurrentWorkflowAgain && hasBeenPublished)
                {
                    if (this.TryRunCurrentWorkflowWithoutDialog(form)) return DesignerNotification.Empty;
                }

                this.OpenRunWorkflowDialog(form, hasBeenPublished);

                return DesignerNotification.Empty;
            }
            catch (WfsoObjectNotFoundException err)
            {
                // The server no longer has an object this run referred to, so the options saved
                // for this published id are removed. The next attempt to run again then falls back
                // to the canvas options or to the dialog.
                if (OpenWorkflow != null && OpenPublishedWorkflow != null)
                {
                    string key = GetRunWorkflowXmlKey(WorkflowConnection.ServerId, OpenPublishedWorkflow.Id.ToString());
                    if (WFSettings.Current.DebugOptions.ContainsSetting(key))
                    {
                        WFSettings.Current.DebugOptions.Remove(key);
                    }
                }
                ShortErrorDialog.ShowDialog(err, Obnevio.Workflow.Designer.UI.DUIManager.Instance.Form);
                return DesignerNotification.Empty;
            }
            catch (Exception err)
            {
                ShortErrorDialog.ShowDialog(err, Obnevio.Workflow.Designer.UI.DUIManager.Instance.Form);
                return DesignerNotification.Empty;
            }
        }

        /// <summary>
        /// Attempts to run with another set of options if available in the cache, bypassing the RunDialog.
        /// </summary>
        /// <returns>True if it ran with another set of options otherwise false and the RunDialog should be opened to properly run.</returns>
        private bool TryRunCurrentWorkflowWithoutDialog(ValidationForm form)
        {
            // Queried directly rather than through OpenPublishedWorkflow, so the result reflects
            // the server at this moment.
            PublishedWorkflow workflow = WorkflowConnection.Database.GetPublishedWorkflow(OpenWorkflow.RootActivity.DisplayName, false);
            bool hasOption = false;
            RunWorkflowOptions options = new RunWorkflowOptions();
            if (workflow != null)
            {
                // For example, server id "srv1" and published id 42 give the key "srv1;42"; the
                // canvas key for document key "K7" is "srv1;CanvasK7".
                string xmlKey = GetRunWorkflowXmlKey(WorkflowConnection.ServerId, workflow.Id.ToString());
                string canvasKey = WorkflowDoc == null ? null : GetRunWorkflowXmlKey(WorkflowConnection.ServerId, "Canvas" + WorkflowDoc.Key);
                // Options saved under the published id take precedence over options saved under
                // the canvas key.
                if (WFSettings.Current.DebugOptions.ContainsSetting(xmlKey))
                {
                    options.ReadXml((string)WFSettings.Current.DebugOptions[xmlKey]);
                    hasOption = true;
                }
                else if(!string.IsNullOrEmpty(canvasKey) && WFSettings.Current.DebugOptions.ContainsSetting(canvasKey))
                {
                    options.ReadXml((string)WFSettings.Current.DebugOptions[canvasKey]);
                    // Options taken from the canvas key are set to the current display name,
                    // because RunWorkflow looks the workflow up by that name.
                    options.WorkflowName = WorkflowDoc.Workflow.RootActivity.DisplayName;
                    hasOption = true;
                }
                else
                {
                    return false; //should open the RunDialog
                }
            }
            else
            {
                return false;
            }

            //If the workflow is saved locally but unpublished/older/different or has been modified since saving should prompt to publish before running.
            if (WorkflowDoc != null)
            {
                // A modified document is validated and offered for publishing before the rerun. So
                // is a saved file whose canvas version differs from the cached published copy.
                if (WorkflowDoc.Modified || (this.IsWorkflowSavedLocally() && this.GetRelativeVersionOfOpenWorkflow(publishedWorkflow) != RelativeVersion.Same))
                {
                    if (hasOption)
                    {
                        bool validateDesign = ShouldValidateDesign();
                        // Unlike the dialog path, an exception from validation here is not caught,
                        // so it reaches Execute's general handler.
                        WorkflowValidator.Validate(WorkflowDoc.Workflow.RootActivity, form, true, validateDesign);
                        bool hasWarnings = (WorkflowDoc.Workflow.HasWarnings() || form.HasWarnings());

                        // False means the user cancelled or publishing failed. Returning true
                        // still stops Execute from opening the dialog, so nothing runs.
                        if (!TryToPublish(form, true, hasWarnings, ref workflow))
                            return true;
                    }
                }
            }

            if (hasOption)
            {
                // Runs with the loaded options through the action's default connection.
                this.RunWorkflow(options, WorkflowConnection);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Shows RunWorkflowDialog with the open workflow's name, input parameters and published id
        /// filled in, and answers its requests through the handlers below. On OK it saves the
        /// chosen options; on Run it may validate and publish the design, then starts it.
        /// </summary>
        private void OpenRunWorkflowDialog(ValidationForm form, bool hasBeenPublished)
        {
            using (RunWorkflowDialog dialog = new RunWorkflowDialog())
            {
                // While it is open, the dialog asks this action for entry ids, connection
                // profiles, saved options and the state of the current workflow through these
                // events.
                dialog.BrowseForEntryEvent += this.HandleOnBrowseForEntry;
                dialog.NeedConnectionProfileEvent += this.HandleNeedConnectionProfileEvent;
                dialog.NeedWorkflowOptionsEvent += this.HandleNeedWorkflowOptionsEvent;
                dialog.GetCurrentworkflowInfoEvent += this.HandleGetCurrentWorkflowEvent;

                // Maps each input parameter's name to its design-time values; the map is passed to
                // GetXml when the options are saved.
                Dictionary<string, string[]> oldValues = new Dictionary<string, string[]>();
                // Only a sequential canvas gets a preselected workflow, parameters and id; any
                // other workflow opens the dialog with its defaults.
                if (OpenWorkflow is SequentialWorkflowCanvas)
                {
                    dialog.InitiallySelectedWorkflow = OpenWorkflow.RootActivity.DisplayName;

                    if (OpenWorkflow.RootActivity is IParameterizedWorkflow && ((IParameterizedWorkflow)OpenWorkflow.RootActivity).Parameters != null)
                    {
                        List<Obnevio.Workflow.Objects.InstanceParameter> instanceParams = new List<Obnevio.Workflow.Objects.InstanceParameter>();
                        foreach (IWorkflowParameter param in ((IParameterizedWorkflow)OpenWorkflow.RootActivity).Parameters)
                        {
                            // Only In and InOut parameters are offered as starting values.
                            if (param.Style == ParameterStyle.InOut || param.Style == ParameterStyle.In)
                            {
                                oldValues[param.Name] = param.Value;
                                object value;
                                // A multivalued parameter passes its whole array. A single-valued
                                // one passes its first element, so {"a","b"} becomes "a", and a
                                // null or empty array becomes an empty string.
                                if(param.IsMultivalued)
                                {
                                    value = param.Value;
                                }
                                else
                                {
                                    value = (param.Value == null || param.Value.Length == 0) ? string.Empty : param.Value[0];
                                }
                                Obnevio.Workflow.Objects.InstanceParameter instanceParam = new Obnevio.Workflow.Objects.InstanceParameter(param.TokenName, value);
                                instanceParams.Add(instanceParam);  
                            }
                        }
                        dialog.InstanceParameters = instanceParams;
                    }
                    else
                    {
                        dialog.InstanceParameters = new List<Obnevio.Workflow.Objects.InstanceParameter>(new List<Obnevio.Workflow.Objects.InstanceParameter>());
                    }


                    // Id 0 tells the dialog that nothing published is selected.
                    // HandleNeedWorkflowOptionsEvent then skips the id key and uses the canvas
                    // key.
                    if (hasBeenPublished)
                    {
                        PublishedWorkflow publishedWorkflow = OpenPublishedWorkflow;
                        dialog.SelectedWorkflowId = publishedWorkflow == null ? 0 : publishedWorkflow.Id;
                    }
                    else
                    {
                        dialog.SelectedWorkflowId = 0;
                    }
                }

                if (dialog.ShowDialog(Obnevio.Workflow.Designer.UI.DUIManager.Instance.Form) == DialogResult.OK)
                {
                    // The selected id is used as text, so an unpublished selection of 0 gives a
                    // key such as "srv1;0".
                    string id = dialog.SelectedWorkflowId.ToString();
                    if (!string.IsNullOrWhiteSpace(id))
                    {
                        // Options are saved under the selected id and also, with a document open,
                        // under the canvas key, replacing earlier values. This happens on OK even
                        // when Run was not clicked.
                        SaveRunWorkflowData(dialog.Connection.ServerId, id, dialog.Options.GetXml(oldValues));

                        if (WorkflowDoc != null)
                        {
                            SaveRunWorkflowData(dialog.Connection.ServerId, "Canvas" + WorkflowDoc.Key, dialog.Options.GetXml(oldValues));
                        }
                    }

                    if (dialog.RunClicked)
                    {
                        PublishedWorkflow workflow = OpenPublishedWorkflow;
                        bool mustUpdate = false;

                        if (WorkflowDoc != null)
                        {
                            // The design must be published first in three cases: nothing published
                            // was chosen, the document has edits, or the saved file's canvas
                            // version differs from the published copy.
                            if (dialog.SelectedWorkflowId == 0 || WorkflowDoc.Modified || (this.IsWorkflowSavedLocally() && this.GetRelativeVersionOfOpenWorkflow(workflow) != RelativeVersion.Same))
                            {
                                mustUpdate = true;
                            }

                            bool validateDesign = ShouldValidateDesign();
                            try
                            {
                                // Exceptions from validation are ignored here, so the run still
                                // goes on to the warnings check.
                                WorkflowValidator.Validate(WorkflowDoc.Workflow.RootActivity, form, true, validateDesign);
                            }
                            catch { }
                            bool hasWarnings = (WorkflowDoc.Workflow.HasWarnings() || form.HasWarnings());

                            // When a publish is needed, TryToPublish asks the user; a cancel or a
                            // failure ends the method without starting anything.
                            if (mustUpdate)
                            {
                                if (!TryToPublish(form, hasBeenPublished, hasWarnings, ref workflow))
                                    return;

                                // Options saved under the selected id, such as "srv1;0" for an
                                // unpublished canvas, are copied to the new published id, such as
                                // "srv1;42", so a later rerun finds them.
                                string xmlKey = GetRunWorkflowXmlKey(this.WorkflowConnection.ServerId, workflow.Id.ToString());
                                if (WFSettings.Current.DebugOptions.ContainsSetting(GetRunWorkflowXmlKey(WorkflowConnection.ServerId, dialog.SelectedWorkflowId.ToString())))
                                {
                                    string key = GetRunWorkflowXmlKey(this.WorkflowConnection.ServerId, dialog.SelectedWorkflowId.ToString());
                                    WFSettings.Current.DebugOptions[xmlKey] = WFSettings.Current.DebugOptions[key];
                                }
                            }
                            else if (!mustUpdate && hasWarnings)
                            {
                                // Nothing needs publishing but warnings exist, so the user must
                                // accept the validation form before the run starts.
                                if (form.ShowDialogRtl(Obnevio.Workflow.Designer.UI.DUIManager.Instance.Form) != DialogResult.OK)
                                    return;
                            }
                        }

                        // Runs with the dialog's options through the action's default connection,
                        // not the dialog's connection.
                        RunWorkflow(dialog.Options, WorkflowConnection);
                    }
                }
            }
        }

        /// <summary>
        /// Asks whether to publish. On Yes or OK it publishes and replaces publishedWorkflow with a
        /// new lookup. It returns false on Cancel, on a failed publish, or when the workflow still
        /// cannot be found. No returns true and leaves publishedWorkflow unchanged, so the run goes
        /// ahead with the existing published copy.
        /// </summary>
        private bool TryToPublish(ValidationForm form, bool hasBeenPublished, bool hasWarnings, ref PublishedWorkflow publishedWorkflow)
        {

            // This call also records openWorkflowVersion, which the prompt text may include.
            var relativeVersionOfOpenWorkflow = GetRelativeVersionOfOpenWorkflow(publishedWorkflow);
            var button = PromptToPublishWorkflow(hasBeenPublished, relativeVersionOfOpenWorkflow);

            if (button == DialogResult.Yes || button == DialogResult.OK)
            {
                if (!this.PublishWorkflow(hasWarnings, form))
                    return false;

                if (OpenWorkflow != null)
                {
                    publishedWorkflow = this.WorkflowConnection.Database.GetPublishedWorkflow(OpenWorkflow.RootActivity.DisplayName, false);
                }

                if (publishedWorkflow == null)
                    return false;
            }
            else if (button == DialogResult.Cancel)
            {
                return false;
            }

            return true;

        }

        /// <summary>
        /// Chooses the prompt by whether the file is saved locally and by how its canvas version
        /// compares with the published copy. A saved file that is Newer or Older gets a
        /// file-specific YesNoCancel prompt. Otherwise published workflows get YesNoCancel, and
        /// unpublished ones get OKCancel, which offers no way to run without publishing.
        /// </summary>
        private DialogResult PromptToPublishWorkflow(bool hasBeenPublished, RelativeVersion relativeVersionOfOpenWorkflow)
        {
            // An Unpublished comparison overrides the caller's flag, so the wording for an
            // unpublished workflow is used.
            if (relativeVersionOfOpenWorkflow == RelativeVersion.Unpublished)
                hasBeenPublished = false;

            if (this.IsWorkflowSavedLocally())
            {
                if (relativeVersionOfOpenWorkflow == RelativeVersion.Newer)
                {
                    return RtlMessageBox.Show(Obnevio.Workflow.Designer.UI.DUIManager.Instance.Form, string.Format(Obnevio.Workflow.Designer.Resources.PublishWorkflowOnSaveNewerWfx, WorkflowDoc.Workflow.RootActivity.DisplayName), Obnevio.Workflow.Designer.Resources.Command_PublishWorkflow_Text,
                        MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                }
                else if (relativeVersionOfOpenWorkflow == RelativeVersion.Older)
                {
                    return RtlMessageBox.Show(Obnevio.Workflow.Designer.UI.DUIManager.Instance.Form, string.Format(Obnevio.Workflow.Designer.Resources.PublishWorkflowOnSaveOlderWfx, WorkflowDoc.Workflow.RootActivity.DisplayName), Obnevio.Workflow.Designer.Resources.Command_PublishWorkflow_Text,
                        MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                }
            }

            // The older-version warning below is reached only for files not saved locally, because
            // a saved Older file returned above. It also depends on the NotifyPublishOldWorkflow
            // setting.
            if (hasBeenPublished)
            {
                if (relativeVersionOfOpenWorkflow == RelativeVersion.Older && ConnectionManager.NotifyPublishOldWorkflow == true)
                {
                    // The message shows the version of the cached publishedWorkflow field
                    // alongside the canvas version stored in openWorkflowVersion.
                    return RtlMessageBox.Show(Obnevio.Workflow.Designer.UI.DUIManager.Instance.Form, string.Format(Obnevio.Workflow.Designer.Resources.PublishWorkflowDifferentVersion, publishedWorkflow.Version, WorkflowDoc.Workflow.RootActivity.DisplayName, openWorkflowVersion), Obnevio.Workflow.Designer.Resources.Command_PublishWorkflow_Text,
                        MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation);
                }

                return RtlMessageBox.Show(Obnevio.Workflow.Designer.UI.DUIManager.Instance.Form, string.Format(Obnevio.Workflow.Designer.Resources.PublishWorkflowOnSave, WorkflowDoc.Workflow.RootActivity.DisplayName), Obnevio.Workflow.Designer.Resources.Command_PublishWorkflow_Text,
                    MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            }
            else
            {
                return RtlMessageBox.Show(Obnevio.Workflow.Designer.UI.DUIManager.Instance.Form, string.Format(Obnevio.Workflow.Designer.Resources.PublishWorkflowOnSaveUnpublished, WorkflowDoc.Workflow.RootActivity.DisplayName), Obnevio.Workflow.Designer.Resources.Command_PublishWorkflow_Text,
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
            }
        }

        /// <summary>
        /// Publishes the open document with no further prompts when publishing before a run is on,
        /// the workflow can publish and there are no warnings; otherwise it shows the validation
        /// form first. Callers reach it only with a document open. Returns false when the direct
        /// publish fails or the user dismisses the form.
        /// </summary>
        private bool PublishWorkflow(bool hasWarnings, ValidationForm form)
        {
            if (this.PublishWorkflowBeforeRunning && WorkflowDoc != null && WorkflowDoc.Workflow.CanPublish() && !hasWarnings)
            {
                // These flags turn off the publish action's own prompts and mark the publish as
                // started from a run.
                Obnevio.Workflow.Designer.PublishWorkflowActionFlags options = Obnevio.Workflow.Designer.PublishWorkflowActionFlags.UpdateWithoutPrompt | Obnevio.Workflow.Designer.PublishWorkflowActionFlags.HideRulePrompt | Obnevio.Workflow.Designer.PublishWorkflowActionFlags.HideResultPrompt |
            Obnevio.Workflow.Designer.PublishWorkflowActionFlags.WasPublishedFromRunWorkflow;

                DesignerNotification notification = new Obnevio.Workflow.Designer.PublishWorkflowAction(WorkflowDoc, options).Invoke();
                // A notification that carries an error or has the Failed type counts as a failure
                // and stops the run.
                if (notification.Error != null || notification.Type == DesignerNotificationType.Failed)
                {
                    return false;
                }
            }
            //Open the validation form if we also have warnings from the flowchart even if the canvas doesn't think it has warnings
            else if (!WorkflowDoc.Workflow.CanPublish() | hasWarnings)
            {
                // Once the user accepts the form, the workflow is published only if it can now
                // publish, and true is returned either way. TryToPublish then queries the server
                // again to see what is published.
                if (form.ShowDialogRtl(Obnevio.Workflow.Designer.UI.DUIManager.Instance.Form) == DialogResult.OK)
                {
                    if (WorkflowDoc.Workflow.CanPublish())
                    {
                        Obnevio.Workflow.Designer.PublishWorkflowActionFlags options = Obnevio.Workflow.Designer.PublishWorkflowActionFlags.UpdateWithoutPrompt | Obnevio.Workflow.Designer.PublishWorkflowActionFlags.HideRulePrompt | Obnevio.Workflow.Designer.PublishWorkflowActionFlags.HideResultPrompt |
                Obnevio.Workflow.Designer.PublishWorkflowActionFlags.WasPublishedFromRunWorkflow;

                        new Obnevio.Workflow.Designer.PublishWorkflowAction(WorkflowDoc, options).Invoke();
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }

            // Reached when publishing before a run is off, the workflow can publish and there are
            // no warnings; nothing is published.
            return true;
        }

        /// <summary>
        /// Builds the start request from the options: it looks up the workflow by name, adds a
        /// debugging flag, and creates an initiator and a starting entry only from complete values.
        /// A run on a folder's contents is tried first; anything else starts a single instance.
        /// </summary>
        private void RunWorkflow(RunWorkflowOptions options, WorkflowConnection workflowConnection)
        {
            ConnectionProfileManager connectionManager = new ConnectionProfileManager();
            PublishedWorkflow publishedWorkflow = null;
            // Looked up by the name stored in the options rather than by the open canvas, so the
            // options decide which published workflow runs.
            publishedWorkflow = workflowConnection.Database.GetPublishedWorkflow(options.WorkflowName);

            if (options.DebugMode)
            {
                // Debug mode is passed as an extra instance parameter, $DebuggingEnabled, with the
                // value true.
                options.Parameters.Add(new Obnevio.Workflow.Objects.InstanceParameter("$DebuggingEnabled", true));
            }

            Initiator initiator = null;
            // An initiator needs both a name and a SID; if either is blank, no initiator is sent.
            if (!string.IsNullOrWhiteSpace(options.InitiatorName) && !string.IsNullOrWhiteSpace(options.InitiatorSID))
            {
                initiator = new Initiator(options.InitiatorName, options.InitiatorSID);
            }

            StartingEntry startingEntry = null;
            int startingEntryId;
            // A starting entry is built only when the saved id parses as an integer, so "abc" or a
            // blank id starts the workflow with no entry.
            if (!string.IsNullOrEmpty(options.StartingEntryId) && int.TryParse(options.StartingEntryId, out startingEntryId))
            {
                startingEntry = new StartingEntry(startingEntryId,
                                                    options.StartingEntryFullPath,
                                                    options.StartingEntryGuid,
                                                    options.StartingEntryRepositoryName,
                                                    options.StartingEntryServerName);
            }

            // RunWorkflowOnFolderContents returns false when the entry is not a folder, so control
            // falls through to a single run on that entry.
            if (options.RunOnEachDocument && startingEntry != null && this.RunWorkflowOnFolderContents(options, publishedWorkflow, initiator, startingEntry))
            {
                return;
            }

            this.RunWorkflowOnEntry(options, publishedWorkflow, initiator, startingEntry);
        }

        /// <summary>
        /// Starts one instance, first refreshing the starting entry's path from its repository. If
        /// asked, it opens the new instance's details once the instance appears.
        /// </summary>
        private void RunWorkflowOnEntry(RunWorkflowOptions options, PublishedWorkflow workflow, Initiator initiator, StartingEntry startingEntry)
        {
            // Tells the user the run is starting, naming the workflow and the entry's path, or no
            // path when there is no entry.
            using (MessageBoxPrompt prompt = new MessageBoxPrompt("RunWorkflowPrompt", "Run Workflow", DialogResult.OK, true, MessageBoxIcon.Asterisk, MessageBoxButtons.OK, MessageBoxDefaultButton.Button1))
            {
                prompt.Show(Obnevio.Workflow.Designer.UI.DUIManager.Instance.Form, string.Format(CommonWorkflowStrings.RunWorkflowDialog_StartingWorkflow, workflow.Name, startingEntry == null ? string.Empty : startingEntry.FullPath), string.Empty);
            }

            // The entry is read again only when both the server and the repository are known.
            // GetConnectionProfile supplies the connection and throws if no profile matches.
            if (startingEntry != null && !string.IsNullOrEmpty(startingEntry.Server) && !string.IsNullOrEmpty(startingEntry.Repository))
            {
                using (Obnevio.Connection.Lfso.LFConnection connection = Obnevio.Connection.Lfso.LFConnection.OpenConnection(this.GetConnectionProfile(startingEntry.Server, startingEntry.Repository).ToConnectionInfo()))
                {
                    Obnevio.Connection.Lfso.LFDatabase repo = connection.Repository;
                    Obnevio.Connection.Lfso.ILFEntry entry;
                    try
                    {
                        entry = repo.GetEntryById(startingEntry.Id);
                    }
                    catch (Exception err)
                    {
                        // A not-found error becomes a message that names the entry id; any other
                        // error is rethrown unchanged.
                        if (Obnevio.Connection.LFSOException.IsLFSOException(err) && new Obnevio.Connection.LFSOException(err).ErrorCode == (int)CrErrorEnum.LFCR_E_ENTRY_NOT_FOUND)
                        {
                            throw new Exception(string.Format(Obnevio.Workflow.Designer.Resources.RunWorkflow_SpecificStartingEntryDoesntExist, startingEntry.Id));
                        }
                        else
                        {
                            throw;
                        }
                    }

                    // A null entry ends the method quietly, without starting anything.
                    if (entry == null)
                    {
                        return;
                    }

                    // Only the full path is refreshed; the id, GUID, repository and server keep
                    // their saved values.
                    startingEntry = new StartingEntry(startingEntry.Id, entry.FullPath, startingEntry.EntryGuid, startingEntry.Repository, startingEntry.Server);
                }
            }

            WorkflowCreationOptions workflowCreationOptions = new WorkflowCreationOptions();
            // Each start gets a new instance GUID.
            workflowCreationOptions.WorkflowInstanceId = Guid.NewGuid();

            // Starting needs edit rights on the published workflow; without them an exception goes
            // to Execute's handler.
            if (!workflow.GetEffectiveRights().CanEdit)
            {
                throw new Exception(Obnevio.Workflow.Designer.Resources.UserDoesNotHavePermission);
            }

            Obnevio.Workflow.ComponentModel.DataContracts.StartWorkflowResultData results = workflow.StartWorkflowDirectly(Obnevio.Workflow.Designer.Resources.RunWorkflowRuleName, startingEntry, initiator, workflowCreationOptions, options.Parameters);
            // A start that reports an error message is turned into an exception.
            if (!string.IsNullOrEmpty(results.ErrorMessage))
            {
                throw new Exception(results.ErrorMessage);
            }

            WorkflowInstance instance;
            // Details open only when viewing was requested and the instance appears before the
            // user stops waiting.
            if (options.ViewInstances && this.WaitForInstanceToAppear(workflow, results.InstanceId, out instance))
            {
                Obnevio.Workflow.Designer.SearchManager.Instance.OpenDetails(instance, startingEntry);
            }
        }

        /// <summary>
        /// Starts one instance per entry listed in the folder, following a shortcut to its target
        /// first. It returns false only when the entry is not a folder, so the caller then runs on
        /// the entry itself. An empty folder shows a warning and counts as handled. It throws when
        /// the server reports an error for an entry's start.
        /// </summary>
        private bool RunWorkflowOnFolderContents(RunWorkflowOptions options, PublishedWorkflow workflow, Initiator initiator, StartingEntry startingEntry)
        {
            // The profile is found before any connection opens, so a missing match throws before
            // anything is listed.
            ConnectionProfile connectionProfile = this.GetConnectionProfile(startingEntry.Server, startingEntry.Repository);

            WorkflowCreationOptions workflowCreationOptions = new WorkflowCreationOptions();
            using (Obnevio.Connection.Lfso.LFConnection connection = Obnevio.Connection.Lfso.LFConnection.OpenConnection(connectionProfile.ToConnectionInfo()))
            {
                Obnevio.Connection.Lfso.LFDatabase repo = connection.Repository;
                Obnevio.Connection.Lfso.ILFEntry folder;
                try
                {
                    folder = repo.GetEntryById(startingEntry.Id);
                }
                catch (Exception err)
                {
                    if (Obnevio.Connection.LFSOException.IsLFSOException(err) && new Obnevio.Connection.LFSOException(err).ErrorCode == (int)CrErrorEnum.LFCR_E_ENTRY_NOT_FOUND)
                    {
                        throw new Exception(string.Format(Obnevio.Workflow.Designer.Resources.RunWorkflow_SpecificStartingEntryDoesntExist, startingEntry.Id));
                    }
                    else
                    {
                        throw;
                    }
                }
                // A shortcut is replaced by its target, so a shortcut to a folder runs on that
                // folder's children.
                if (folder is Obnevio.Connection.Lfso.ILFShortcut)
                {
                    folder = ((Obnevio.Connection.Lfso.ILFShortcut)folder).EntryReferenced;
                }

                if (folder is Obnevio.Connection.Lfso.ILFFolder)
                {
                    Obnevio.Connection.Lfso.LFEntryListing listing = null;
                    try
                    {
                        // Only the Id column is requested, with the All filter. Each child is
                        // loaded again by id below to get its path, GUID and connection names.
                        Obnevio.Connection.Lfso.LFEntryListingParams listingParams = repo.CreateEntryListingParams();
                        listingParams.AddStandardColumn(Obnevio.Connection.Lfso.LFColumnType.Id);
                        listingParams.EntryFilter = Obnevio.Connection.Lfso.LFEntryFilter.All;
                        listing = (((Obnevio.Connection.Lfso.ILFFolder)folder).GetEntryListing(listingParams, 100));

                        // This early return still runs the finally block, so the listing is
                        // disposed.
                        if (listing.RowCount == 0)
                        {
                            RtlMessageBox.Show(Obnevio.Workflow.Designer.UI.DUIManager.Instance.Form, string.Format(Obnevio.Workflow.Designer.Resources.RunWorkflow_FolderHasNoEntries, folder.Name),
                                CommonWorkflowStrings.Warning, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            return true;
                        }

                        using (MessageBoxPrompt prompt = new MessageBoxPrompt("RunWorkflowPrompt", Obnevio.Workflow.Designer.Resources.Command_RunWorkflow, DialogResult.OK, true, MessageBoxIcon.Asterisk, MessageBoxButtons.OK, MessageBoxDefaultButton.Button1))
                        {
                            prompt.Show(Obnevio.Workflow.Designer.UI.DUIManager.Instance.Form, string.Format(CommonWorkflowStrings.RunWorkflowDialog_StartingWorkflowOnMultiple, workflow.Name, listing.RowCount), string.Empty);
                        }

                        List<Guid> instanceIds = new List<Guid>();
                        List<StartingEntry> startingEntries = new List<StartingEntry>();
                        // Listing rows are read from 1 to RowCount inclusive.
                        for (int i = 1; i <= listing.RowCount; i++)
                        {
                            int entryId = (int)listing.GetDatumByColType(i, Obnevio.Connection.Lfso.LFColumnType.Id);
                            Obnevio.Connection.Lfso.ILFEntry entry = repo.GetEntryById(entryId);
                            // Each child's StartingEntry carries that entry's own GUID and the
                            // repository and server names of its connection.
                            StartingEntry newStartingEntry = new StartingEntry(entry.ID, entry.FullPath, new Guid(entry.EntryGUID), entry.Connection.DatabaseName, entry.Connection.ServerName);
                            // The same creation options object is reused, so its instance id is
                            // replaced before every start.
                            workflowCreationOptions.WorkflowInstanceId = Guid.NewGuid();
                            Obnevio.Workflow.ComponentModel.DataContracts.StartWorkflowResultData results = workflow.StartWorkflowDirectly(Obnevio.Workflow.Designer.Resources.RunWorkflowRuleName, newStartingEntry, initiator, workflowCreationOptions, options.Parameters);
                            // The first failed start throws and stops the loop; nothing here
                            // undoes the instances already started for earlier children.
                            if (!string.IsNullOrEmpty(results.ErrorMessage))
                            {
                                throw new Exception(results.ErrorMessage);
                            }
                            instanceIds.Add(results.InstanceId);
                            startingEntries.Add(newStartingEntry);
                        }

                        SearchFilterOptions filterOptions = new SearchFilterOptions();
                        filterOptions.WorkflowName = workflow.Name;
                        filterOptions.WorkflowVersion = workflow.Version;

                        if (options.ViewInstances)
                        {
                            // Details open for at most 25 instances, and each one waits on its
                            // own. Cancelling one timeout moves on to the next instance.
                            for (int i = 0; i < instanceIds.Count && i < 25; i++)
                            {
                                WorkflowInstance instance;
                                if (this.WaitForInstanceToAppear(workflow, instanceIds[i], out instance))
                                {
                                    Obnevio.Workflow.Designer.SearchManager.Instance.OpenDetails(instance, startingEntries[i]); 
                                }
                            }
                        }
                    }
                    finally
                    {
                        if (listing != null)
                        {
                            listing.Dispose();
                        }
                    }

                    return true;
                }

                // The entry is not a folder or a shortcut to one, so the caller runs on the entry
                // itself.
                return false;
            }
        }

        /// <summary>
        /// Polls the published workflow every 100 ms until the instance is visible, blocking the
        /// calling thread and showing a wait cursor. After each 10 seconds without it, the user can
        /// keep waiting, where OK starts a new 10-second window, or stop, which returns false with
        /// instance still null. For example, an instance that appears after 2.5 s takes about 25
        /// polls and returns true with no prompt.
        /// </summary>
        private bool WaitForInstanceToAppear(PublishedWorkflow publishedWorkflow, Guid instanceId, out WorkflowInstance instance)
        {
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                TimeSpan span = TimeSpan.FromSeconds(10);
                DateTime lastDateTime = DateTime.UtcNow;
                instance = publishedWorkflow.GetWorkflowInstance(instanceId, false);
                while (instance == null)
                {
                    System.Threading.Thread.Sleep(100);
                    instance = publishedWorkflow.GetWorkflowInstance(instanceId, false);
                    if (DateTime.UtcNow - lastDateTime > span)
                    {
                        if (RtlMessageBox.Show(Obnevio.Workflow.Designer.UI.DUIManager.Instance.Form, Obnevio.Workflow.Designer.Resources.TimeoutReachedPrompt, CommonWorkflowStrings.Warning, 
                            MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.OK)
                        {
                            lastDateTime = DateTime.UtcNow;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            finally
            {
                // The cursor is restored on every exit, including when the lookup throws.
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Finds a profile whose server and repository match case-insensitively, ignoring any
        /// ":port" suffix on the server. It searches the open workflow's attached profiles first,
        /// then system profiles, then user profiles, and returns the first match; with no match it
        /// throws UnableToFindConnectionProfile. For example, "Srv01:8080" with repository "Main"
        /// matches a profile for "srv01" and "main".
        /// </summary>
        private ConnectionProfile GetConnectionProfile(string server, string repo)
        {
            server = this.GetServerStringWithoutPortBinding(server);

            if (OpenWorkflow.RootActivity != null)
            {
                var attachedProperties = OpenWorkflow.RootActivity as IAttachedPropertyContainer;
                if (attachedProperties != null)
                {
                    WorkflowConnectionProfileCollection profiles = AttachedPropertyUtils.GetProfiles(attachedProperties, false);
                    if (profiles != null)
                    {
                        foreach (WorkflowConnectionProfile profile in profiles)
                        {
                            // Each attached profile is resolved with null arguments before the
                            // comparison, and its port is removed inline in the same way.
                            ConnectionProfile conn = profile.GetProfile(null, null);
                            int portIndex = conn.Server.IndexOf(':');
                            if (string.Equals(conn.Server.Substring(0, portIndex == -1 ? conn.Server.Length : portIndex), server, StringComparison.OrdinalIgnoreCase) &&
                                string.Equals(conn.Repository, repo, StringComparison.OrdinalIgnoreCase))
                            {
                                return conn;
                            }
                        }
                    }
                }
            }

            ConnectionProfileManager connectionManager = new ConnectionProfileManager();
            foreach (ConnectionProfile connProfile in connectionManager.SystemProfiles)
            {
                if (string.Equals(this.GetServerStringWithoutPortBinding(connProfile.Server), server, StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(connProfile.Repository, repo, StringComparison.OrdinalIgnoreCase))
                {
                    return connProfile;
                }
            }

            foreach (ConnectionProfile connProfile in connectionManager.UserProfiles)
            {
                if (string.Equals(this.GetServerStringWithoutPortBinding(connProfile.Server), server, StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(connProfile.Repository, repo, StringComparison.OrdinalIgnoreCase))
                {
                    return connProfile;
                }
            }

            throw WER.NewException(WFErr.UnableToFindConnectionProfile, new object[] { server, repo });
        }

        /// <summary>
        /// Cuts at the first colon, so "srv01:8080" becomes "srv01"; a name without a colon is
        /// returned whole.
        /// </summary>
        private string GetServerStringWithoutPortBinding(string initialString)
        {
            int portIndex = initialString.IndexOf(':');
            return initialString.Substring(0, portIndex == -1 ? initialString.Length : portIndex);
        }

        /// <summary>
        /// Any exception from the lookup, including the not-found one, is reported as false.
        /// </summary>
        private bool ConnectionProfileExists(string server, string repo)
        {
            try
            {
                return this.GetConnectionProfile(server, repo) != null;
            }
            catch
            {
                return false;
            }
        }

        #region Event Handlers

        /// <summary>
        /// A cancelled browser or a result that is not a number becomes entry id 0.
        /// </summary>
        private void HandleOnBrowseForEntry(object sender, RunWorkflowDialog.BrowseForEntryEventArgs e)
        {
            IWin32Window parent = sender as IWin32Window;
            int selectedEntryId;
            if (!int.TryParse(ActivityActions.ShowEntryBrowser(e.ConnectionProfile, null, parent, null, true), out selectedEntryId))
            {
                selectedEntryId = 0;
            }
            e.EntryId = selectedEntryId;
        }

        /// <summary>
        /// Supplies saved options for the workflow selected in the dialog. It prefers the published
        /// id's key and uses the canvas key for id "0" or when nothing is saved under the id. If
        /// the starting entry names a server and repository with no matching connection profile, it
        /// reports not handled, although e.Options has already been filled.
        /// </summary>
        private void HandleNeedWorkflowOptionsEvent(object sender, RunWorkflowDialog.NeedWorkflowOptionsEventArgs e)
        {
            string key = GetRunWorkflowXmlKey(e.WorkflowServerId, e.WorkflowId);
            // The canvas key uses the action's default server id, while the first key uses the
            // server id passed in by the dialog.
            string canvasKey = WorkflowDoc == null ? null : GetRunWorkflowXmlKey(WorkflowConnection.ServerId, "Canvas" + WorkflowDoc.Key);

            if (e.WorkflowId != "0" && WFSettings.Current.DebugOptions.ContainsSetting(key))
            {
                e.Options = new RunWorkflowOptions();
                e.Options.ReadXml((string)WFSettings.Current.DebugOptions[key]);
                if (!string.IsNullOrWhiteSpace(e.Options.StartingEntryServerName) && !this.ConnectionProfileExists(e.Options.StartingEntryServerName, e.Options.StartingEntryRepositoryName))
                {
                    e.Handled = false;
                    return;
                }
                e.Handled = true;
                return;
            }
            else if (!string.IsNullOrEmpty(canvasKey) && WFSettings.Current.DebugOptions.ContainsSetting(canvasKey))
            {
                e.Options = new RunWorkflowOptions();
                e.Options.ReadXml((string)WFSettings.Current.DebugOptions[canvasKey]);
                if (!string.IsNullOrWhiteSpace(e.Options.StartingEntryServerName) && !this.ConnectionProfileExists(e.Options.StartingEntryServerName, e.Options.StartingEntryRepositoryName))
                {
                    e.Handled = false;
                    return;
                }
                // Options from the canvas key are set to the open workflow's current display name.
                e.Options.WorkflowName = this.OpenWorkflow.RootActivity.DisplayName;
                e.Handled = true;
                return;
            }
            e.Handled = false;
        }

        /// <summary>
        /// Picks the connection profile from the open workflow's attached profiles. With none it
        /// sets an error; with one it uses it directly. With several it either opens a chooser or,
        /// when no chooser is wanted, reports handled without setting a profile. A workflow that is
        /// not an attached-property container gets Handled false.
        /// </summary>
        private void HandleNeedConnectionProfileEvent(object sender, RunWorkflowDialog.NeedConnectionProfileEventArgs e)
        {
            ChooseConnectionProfileDialog dialog = null;
            try
            {
                IWin32Window parent = sender as IWin32Window;

                using (new ConnectionProfileManager())
                {
                    IAttachedPropertyContainer activity = null;
                    if (this.OpenWorkflow != null && this.OpenWorkflow.RootActivity != null)
                    {
                        activity = this.OpenWorkflow.RootActivity as IAttachedPropertyContainer;
                    }

                    if (activity != null)
                    {
                        // A workflow that never had a profile collection has no profile either.
                        WorkflowConnectionProfileCollection profiles = AttachedPropertyUtils.GetProfiles(activity, false) ?? new WorkflowConnectionProfileCollection();
                        if (profiles != null)
                        {
                            if (profiles.Count == 0)
                            {
                                e.Handled = false;
                                e.Error = Obnevio.Workflow.Designer.Resources.WorkflowHasNoConnectionProfile;
                                return;
                            }
                            if (profiles.Count == 1)
                            {
                                e.ConnectionProfile = profiles[0].GetProfile(null, null);
                                e.Handled = true;
                                return;
                            }
                            if (profiles.Count > 1 && e.ShowProfileSelector)
                            {
                                dialog = new ChooseConnectionProfileDialog(OpenWorkflow.RootActivity, true);
                            }
                            else if (profiles.Count > 1 && !e.ShowProfileSelector)
                            {
                                e.Handled = true;
                                return;
                            }
                        }
                    }
                }

                // Only a chooser confirmed with OK supplies a profile; cancelling leaves the event
                // unhandled.
                if (dialog != null && dialog.ShowDialog(parent) == DialogResult.OK)
                {
                    e.ConnectionProfile = dialog.SelectedConnectionProfile;
                    e.Handled = true;
                    return;
                }

                e.Handled = false;
            }
            finally
            {
                // The chooser is disposed on every exit, including the early returns inside the
                // try.
                if (dialog != null)
                {
                    dialog.Dispose();
                }
            }
        }

        /// <summary>
        /// Reports null when no document or no workflow is open; otherwise it passes the workflow's
        /// modified state, the document's published state and the display name.
        /// </summary>
        private void HandleGetCurrentWorkflowEvent(object sender, RunWorkflowDialog.GetCurrentworkflowInfoEventArgs e)
        {
            if (WorkflowDoc == null || WorkflowDoc.Workflow == null)
            {
                e.CurrentWorkflowInfo = null;
                return;
            }

            e.CurrentWorkflowInfo = new RunWorkflowDialog.CurrentlyOpenWorkflowInfo();
            e.CurrentWorkflowInfo.HasBeenModified = WorkflowDoc.Workflow.Modified;
            e.CurrentWorkflowInfo.HasBeenPublished = this.WorkflowDoc.HasBeenPublished;
            e.CurrentWorkflowInfo.WorkflowDisplayName = this.WorkflowDoc.Workflow.RootActivity.DisplayName;
        }

        #endregion

        /// <summary>
        /// Builds the settings key as "server;id"; for example, "srv1" and "42" give "srv1;42".
        /// Canvas keys use "Canvas" followed by the document key as the id.
        /// </summary>
        public static string GetRunWorkflowXmlKey(string wfServerName, string id)
        {
            return string.Format("{0};{1}", wfServerName, id);
        }

        /// <summary>
        /// Replaces any value already stored under the key.
        /// </summary>
        private void SaveRunWorkflowData(string wfServerId, string secondaryId, string data)
        {
            string key = GetRunWorkflowXmlKey(wfServerId, secondaryId);
            WFSettings.Current.DebugOptions[key] = data;
        }

        /// <summary>
        /// Answers from the cached OpenPublishedWorkflow lookup, which uses the open workflow's
        /// root display name.
        /// </summary>
        private bool HasBeenPublished(string displayName)
        {
            return OpenPublishedWorkflow != null;
        }

        /// <summary>
        /// Compares the server object id and version recorded on the canvas with the published
        /// copy. A null copy gives Unpublished. A matching id with a higher or equal version gives
        /// Newer or Same, and a different id gives DifferentWorkflow. A matching id with a lower
        /// version, or a root without canvas metadata, gives Older; for example, metadata id 12
        /// version 3 against published id 12 version 5 gives Older. Missing metadata items are read
        /// as 0.
        /// </summary>
        private RelativeVersion GetRelativeVersionOfOpenWorkflow(PublishedWorkflow workflow)
        {

            if (workflow != null)
            {
                var proxy = OpenWorkflow.RootActivity as ISupportCanvasMetadata;
                if (proxy != null)
                {
                    var metadata = proxy.MetadataStore;
                    int metadataVersion = metadata.GetMetadataItem<int>(CanvasMetadataItem.ServerObjectVersion, 0);
                    int metadataId = metadata.GetMetadataItem<int>(CanvasMetadataItem.ServerObjectId, 0);
                    // Recorded as a side effect for the message in PromptToPublishWorkflow.
                    openWorkflowVersion = metadataVersion;

                    if (metadataVersion > workflow.Version && metadataId == workflow.Id)
                    {
                        return RelativeVersion.Newer;
                    }
                    else if (metadataVersion == workflow.Version && metadataId == workflow.Id)
                    {
                        return RelativeVersion.Same;
                    }
                    else if (metadataId != workflow.Id)
                    {
                        return RelativeVersion.DifferentWorkflow;
                    }
                }
            }
            else
            {
                return RelativeVersion.Unpublished;
            }
            return RelativeVersion.Older;
        }

        /// <summary>
        /// How the open canvas relates to its published copy, as decided by
        /// GetRelativeVersionOfOpenWorkflow.
        /// </summary>
        enum RelativeVersion
        {
            Newer,    
            Older,     
            Same,      
            NoFileOpen,
            Unpublished,
            DifferentWorkflow
        }

        /// <summary>
        /// True only for a document whose file path is set and exists on disk; an unsaved or
        /// deleted file counts as not saved.
        /// </summary>
        private bool IsWorkflowSavedLocally()
        {
            return WorkflowDoc != null && !string.IsNullOrWhiteSpace(WorkflowDoc.FilePath) && File.Exists(WorkflowDoc.FilePath);
        }

        /// <summary>
        /// Checks the open design against the newest published copy before running. For a locally
        /// saved file, a Newer canvas passes silently. Older, Same and DifferentWorkflow ask
        /// whether to open the published copy: Yes opens it and continues, No warns and stops.
        /// Without a local file, only the server object id is compared.
        /// </summary>
        private bool TryToLoadMostRecentWorkflow()
        {
            PublishedWorkflow foundWorkflow = OpenPublishedWorkflow;
            // No published copy under the display name is an error and stops the run.
            if (foundWorkflow == null)
            {
                ShortErrorDialog.ShowDialog(new Exception(string.Format(Obnevio.Workflow.Designer.Resources.WorkflowNotFound, this.OpenWorkflow.RootActivity.DisplayName)), Obnevio.Workflow.Designer.UI.DUIManager.Instance.Form);
                return false;
            }

            if (IsWorkflowSavedLocally())
            {
                var relativeVersion = GetRelativeVersionOfOpenWorkflow(foundWorkflow);

                // Only Newer passes here, because Unpublished cannot occur once a workflow has
                // been found; a newer canvas meets the publish prompt later in the run.
                if (relativeVersion != RelativeVersion.Older && relativeVersion != RelativeVersion.DifferentWorkflow && relativeVersion != RelativeVersion.Same)
                    return true;

                DialogResult result;

                if (relativeVersion == RelativeVersion.Older)
                {
                    result = RtlMessageBox.Show(Obnevio.Workflow.Designer.UI.DUIManager.Instance.Form, string.Format(Obnevio.Workflow.Designer.Resources.RunWorkflow_PromptToLoadNewestWorkflow, foundWorkflow.Name), CommonWorkflowStrings.Warning,
                        MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
                }
                else if (relativeVersion == RelativeVersion.Same)
                {
                    result = RtlMessageBox.Show(Obnevio.Workflow.Designer.UI.DUIManager.Instance.Form, string.Format(Obnevio.Workflow.Designer.Resources.RunWorkflow_PromptToLoadNewestWorkflowFromSame, foundWorkflow.Name), CommonWorkflowStrings.Warning,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
                }
                else
                {
                    result = RtlMessageBox.Show(Obnevio.Workflow.Designer.UI.DUIManager.Instance.Form, string.Format(Obnevio.Workflow.Designer.Resources.RunWorkflow_PromptToLoadNewestWorkflowFromDifferent, foundWorkflow.Name), CommonWorkflowStrings.Warning,
                        MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
                }

                if (result == DialogResult.Yes)
                {
                    // The published copy is opened in the canvas, and the run continues.
                    OpenWorkflowAction.OpenWorkflowInCanvas(foundWorkflow);
                    return true;
                }
                else if (result == DialogResult.No)
                {
                    RtlMessageBox.Show(Obnevio.Workflow.Designer.UI.DUIManager.Instance.Form, Obnevio.Workflow.Designer.Resources.RunWorkflow_MustPublishByHandWarning, CommonWorkflowStrings.Warning, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return false;
                }
                return false;
            }
            else
            {
                var design = this.OpenWorkflow;
                if (design != null)
                {
                    var proxy = design.RootActivity as ISupportCanvasMetadata;
                    if (proxy != null)
                    {
                        var metadata = proxy.MetadataStore;
                        // A missing id is read as 0, so a canvas that has metadata but no recorded
                        // id fails this check unless the published id is 0.
                        int metadataId = metadata.GetMetadataItem<int>(CanvasMetadataItem.ServerObjectId, 0);

                        if (foundWorkflow != null && foundWorkflow.Id != metadataId)//the open or embedded workflow is not from the current published relationship
                        {
                            RtlMessageBox.Show(Obnevio.Workflow.Designer.UI.DUIManager.Instance.Form, Obnevio.Workflow.Designer.Resources.RunWorkflow_MustPublishByHandWarning, CommonWorkflowStrings.Warning, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            return false;
                        }
                    }
                }
                // A design without canvas metadata, or one whose id matches, lets the run
                // continue.
                return true;
            }
        }

        /// <summary>
        /// Design validation is requested only when the root activity has canvas metadata with the
        /// ValidateDesign attribute; the result is passed to WorkflowValidator.Validate.
        /// </summary>
        private bool ShouldValidateDesign()
        {
            var proxy = this.OpenWorkflow.RootActivity as ISupportCanvasMetadata;
            return proxy != null && proxy.MetadataStore.HasAttribute(CanvasAttributeFlag.ValidateDesign);
        }
    }
}
