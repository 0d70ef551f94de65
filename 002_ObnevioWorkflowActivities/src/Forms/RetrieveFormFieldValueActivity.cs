/*
 * Asks a forms task service to read field values from a form submission and publishes them as
 * workflow tokens or bound XML files. ExecuteTask builds task options from a clone of Options,
 * resolving the submission and instance id tokens, attaches the web service definition chosen by
 * Options.WebServiceId, and runs the task. If the service reports Executed, the direct results are
 * handled at once; otherwise the activity stays Executing. ProcessResults, an override of the base
 * class, copies submission metadata and per-field values into tokens. It binds collection fields
 * to XML files in the directory that CreateTaskOptions creates under the activity's qualified
 * name.
 */
using Obnevio.Workflow.Activities.Forms.Runtime;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.IO;
using Obnevio.Workflow.ComponentModel.Objects;
using Obnevio.Serialization;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Forms
{
    public class RetrieveFormFieldValueActivity : TaskActivityBase
    {
        /// <summary>
        /// Name under which the Options dependency property is registered.
        /// </summary>
        public static string OptionsPropertyName = "Options";
        /// <summary>
        /// Registers Options with this activity as owner, so each activity instance keeps its own
        /// options value through GetValue and SetValue.
        /// </summary>
        public static DependencyProperty OptionsProperty = DependencyProperty.Register(OptionsPropertyName, typeof(RetrieveFormFieldValueOptions), typeof(RetrieveFormFieldValueActivity), new PropertyMetadata(DependencyPropertyOptions.Metadata));

        /// <summary>
        /// The twenty WorkflowFileData properties read the dependency properties declared on
        /// WorkflowFileData. ProcessResults looks a bound name up with WorkflowFileData as the
        /// owner type, so a field's BoundPropertyName must match one of these registrations.
        /// </summary>
        public WorkflowFileData WorkflowFileData0
        {
            get { return (WorkflowFileData)(GetValue(WorkflowFileData.WorkflowFileData0Property)); }
            set { SetValue(WorkflowFileData.WorkflowFileData0Property, value); }
        }

        public WorkflowFileData WorkflowFileData1
        {
            get { return (WorkflowFileData)(GetValue(WorkflowFileData.WorkflowFileData1Property)); }
            set { SetValue(WorkflowFileData.WorkflowFileData1Property, value); }
        }

        public WorkflowFileData WorkflowFileData2
        {
            get { return (WorkflowFileData)(GetValue(WorkflowFileData.WorkflowFileData2Property)); }
            set { SetValue(WorkflowFileData.WorkflowFileData2Property, value); }
        }

        public WorkflowFileData WorkflowFileData3
        {
            get { return (WorkflowFileData)(GetValue(WorkflowFileData.WorkflowFileData3Property)); }
            set { SetValue(WorkflowFileData.WorkflowFileData3Property, value); }
        }

        public WorkflowFileData WorkflowFileData4
        {
            get { return (WorkflowFileData)(GetValue(WorkflowFileData.WorkflowFileData4Property)); }
            set { SetValue(WorkflowFileData.WorkflowFileData4Property, value); }
        }

        public WorkflowFileData WorkflowFileData5
        {
            get { return (WorkflowFileData)(GetValue(WorkflowFileData.WorkflowFileData5Property)); }
            set { SetValue(WorkflowFileData.WorkflowFileData5Property, value); }
        }

        public WorkflowFileData WorkflowFileData6
        {
            get { return (WorkflowFileData)(GetValue(WorkflowFileData.WorkflowFileData6Property)); }
            set { SetValue(WorkflowFileData.WorkflowFileData6Property, value); }
        }

        public WorkflowFileData WorkflowFileData7
        {
            get { return (WorkflowFileData)(GetValue(WorkflowFileData.WorkflowFileData7Property)); }
            set { SetValue(WorkflowFileData.WorkflowFileData7Property, value); }
        }

        public WorkflowFileData WorkflowFileData8
        {
            get { return (WorkflowFileData)(GetValue(WorkflowFileData.WorkflowFileData8Property)); }
            set { SetValue(WorkflowFileData.WorkflowFileData8Property, value); }
        }

        public WorkflowFileData WorkflowFileData9
        {
            get { return (WorkflowFileData)(GetValue(WorkflowFileData.WorkflowFileData9Property)); }
            set { SetValue(WorkflowFileData.WorkflowFileData9Property, value); }
        }

        public WorkflowFileData WorkflowFileData10
        {
            get { return (WorkflowFileData)(GetValue(WorkflowFileData.WorkflowFileData10Property)); }
            set { SetValue(WorkflowFileData.WorkflowFileData10Property, value); }
        }

        public WorkflowFileData WorkflowFileData11
        {
            get { return (WorkflowFileData)(GetValue(WorkflowFileData.WorkflowFileData11Property)); }
            set { SetValue(WorkflowFileData.WorkflowFileData11Property, value); }
        }

        public WorkflowFileData WorkflowFileData12
        {
            get { return (WorkflowFileData)(GetValue(WorkflowFileData.WorkflowFileData12Property)); }
            set { SetValue(WorkflowFileData.WorkflowFileData12Property, value); }
        }

        public WorkflowFileData WorkflowFileData13
        {
            get { return (WorkflowFileData)(GetValue(WorkflowFileData.WorkflowFileData13Property)); }
            set { SetValue(WorkflowFileData.WorkflowFileData13Property, value); }
        }

        public WorkflowFileData WorkflowFileData14
        {
            get { return (WorkflowFileData)(GetValue(WorkflowFileData.WorkflowFileData14Property)); }
            set { SetValue(WorkflowFileData.WorkflowFileData14Property, value); }
        }

        public WorkflowFileData WorkflowFileData15
        {
            get { return (WorkflowFileData)(GetValue(WorkflowFileData.WorkflowFileData15Property)); }
            set { SetValue(WorkflowFileData.WorkflowFileData15Property, value); }
        }

        public WorkflowFileData WorkflowFileData16
        {
            get { return (WorkflowFileData)(GetValue(WorkflowFileData.WorkflowFileData16Property)); }
            set { SetValue(WorkflowFileData.WorkflowFileData16Property, value); }
        }

        public WorkflowFileData WorkflowFileData17
        {
            get { return (WorkflowFileData)(GetValue(WorkflowFileData.WorkflowFileData17Property)); }
            set { SetValue(WorkflowFileData.WorkflowFileData17Property, value); }
        }

        public WorkflowFileData WorkflowFileData18
        {
            get { return (WorkflowFileData)(GetValue(WorkflowFileData.WorkflowFileData18Property)); }
            set { SetValue(WorkflowFileData.WorkflowFileData18Property, value); }
        }

        public WorkflowFileData WorkflowFileData19
        {
            get { return (WorkflowFileData)(GetValue(WorkflowFileData.WorkflowFileData19Property)); }
            set { SetValue(WorkflowFileData.WorkflowFileData19Property, value); }
        }

        /// <summary>
        /// Gets or sets the options of the activity.
        /// </summary>
        public RetrieveFormFieldValueOptions Options
        {
            get { return (RetrieveFormFieldValueOptions)GetValue(RetrieveFormFieldValueActivity.OptionsProperty); }
            set { SetValue(RetrieveFormFieldValueActivity.OptionsProperty, value); }
        }

        protected override System.Workflow.ComponentModel.ActivityExecutionStatus ExecuteTask(System.Workflow.ComponentModel.ActivityExecutionContext executionContext)
        {
            // Without the service, a warning is tracked and the activity closes without calling
            // ProcessResults, so no tokens are set.
            IFormsTaskService taskService = ActivityUtils.GetService<IFormsTaskService>(executionContext);
            if (taskService == null)
            {
                this.TrackWarning(WER.NewInvalidOperationException(WFErr.FailedToFindService, "IFormsTaskService"));
                Unsubscribe(executionContext, this);
                return ActivityExecutionStatus.Closed;
            }
            ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);
            // CreateTaskOptions returns null when no instance id resolves; it has already tracked
            // the matching warning.
            RetrieveFormFieldsTaskOptions taskOptions = CreateTaskOptions(executionContext, tokenService);
            if (taskOptions == null)
            {
                Unsubscribe(executionContext, this);
                // ProcessResults still runs, so every token is assigned. The values are the empty
                // defaults it starts from unless the results report success.
                ProcessResults(executionContext, new TaskResults { DirectlyExecuted = true, CriticalError = new Exception(Resources.NotStartedByForms) });
                return ActivityExecutionStatus.Closed;
            }

            // The web service is found among the workflow's attached web service properties by the
            // id stored in Options.
            var aps = ActivityUtils.GetAttachedPropertyContainer(executionContext, WorkflowWebServiceCollection.WorkflowWebServiceCollectionProperty);
            WorkflowWebService wsap = (WorkflowWebService)aps.GetProperty(this.Options.WebServiceId);
            String wsName = wsap.Name;
            taskOptions.ServerName = wsName;

            // The service reference definition is looked up by name. An empty one throws instead
            // of closing, so the activity faults rather than being skipped.
            String wsXmlDefinitionForUser = Obnevio.Workflow.ServerApplication.GetOptions().GetExternalObjectXml(wsap.Name, WorkflowExternalObjectType.ServiceReference, true);
            if (string.IsNullOrWhiteSpace(wsXmlDefinitionForUser))
            {
                throw WER.NewInvalidOperationException(662, wsap.Name);
            }
            var wsProperties = new WebServiceProperties();
            wsProperties.LoadXml(wsXmlDefinitionForUser, "WebService", null, null, true);

            var executeOptions = CreateExecuteOptions(executionContext);
            // A web service set to run activities as tasks forbids direct execution.
            executeOptions.NeverExecuteDirectly = wsProperties.RunActivitiesAsTasks;
            taskOptions.SetWebService(wsProperties);
            var results = taskService.Execute(executeOptions, taskOptions);
            // The token of the started task is kept on the activity.
            this.TaskToken = results.TaskToken;

            // Only an Executed status carries direct results to process now; any other status
            // leaves the activity Executing until the task reports back.
            if (results.Status == ExecuteTaskStatus.Executed)
            {
                return ProcessTaskDirectlyExecutedEvent(executionContext, results.DirectExecuteResults);
            }
            return ActivityExecutionStatus.Executing;
        }

        protected override void ProcessResults(ActivityExecutionContext executionContext, TaskResults results)
        {
            var tokenService = ActivityUtils.GetTokenService(executionContext);
            // Every value starts empty, or at DateTime.MinValue, so the tokens below are written
            // even when the results hold no data.
            String submission = string.Empty;
            RetrieveFormFieldsTaskResults taskResult = null;
            var attributeResults = new Dictionary<string, FormAttributeValueResult>();
            String initiator = string.Empty, submitter = string.Empty, action = string.Empty, comment = string.Empty, timeZone = string.Empty;
            DateTime creationDate = DateTime.MinValue;
            DateTime startDate = DateTime.MinValue;
            if (results.SuccessWithResults)
            {
                // Only the first result object is read.
                taskResult = (RetrieveFormFieldsTaskResults)results.ResultObjects[0];
                submission = taskResult.Submission;
                // Results are keyed by attribute name; with duplicate names the later result
                // replaces the earlier one.
                foreach (var result in taskResult.Results)
                {
                    attributeResults[result.AttributeName] = result;
                }
                initiator = taskResult.Initiator;
                submitter = taskResult.Submitter;
                action = taskResult.Action;
                comment = taskResult.Comment;
                timeZone = taskResult.BPTimeZone;
                // The text is parsed with the invariant culture and treated as UTC, then shifted
                // to server local time. A failed parse leaves DateTime.MinValue from TryParse, and
                // that value is stored unchanged.
                if (DateTime.TryParse(taskResult.CreationDate, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out creationDate))
                {
                    creationDate = creationDate.ToLocalTime();
                }
                if (DateTime.TryParse(taskResult.StartDate, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out startDate))
                {
                    startDate = startDate.ToLocalTime();
                }
            }
            tokenService.SetTokenValue(CommonWorkflowTokens.ResourceManager, executionContext.Activity, "FormsInitiatorToken", initiator);
            tokenService.SetTokenValue(CommonWorkflowTokens.ResourceManager, executionContext.Activity, "FormsSubmitterToken", submitter);
            tokenService.SetTokenValue(CommonWorkflowTokens.ResourceManager, executionContext.Activity, "FormsActionToken", action);
            tokenService.SetTokenValue(CommonWorkflowTokens.ResourceManager, executionContext.Activity, "FormsCommentToken", comment);
            tokenService.SetTokenValue(CommonWorkflowTokens.ResourceManager, executionContext.Activity, "FormsCreationDateToken", creationDate);
            tokenService.SetTokenValue(CommonWorkflowTokens.ResourceManager, executionContext.Activity, "FormsStartDateToken", startDate);
            tokenService.SetTokenValue(CommonWorkflowTokens.ResourceManager, executionContext.Activity, "FormsTimeZoneActivity", timeZone);
            // Unlike the metadata tokens above, the submission token is registered through this
            // assembly's own resources.
            tokenService.SetTokenValue(Resources.ResourceManager, executionContext.Activity, "RetrieveFormFieldValueActivity_SubmissionToken", submission);
            // The loop walks the configured fields, not the returned results, so each configured
            // field gets a value even when the service returned nothing for it.
            foreach (var field in this.Options.Fields)
            {
                // Collection fields are not written as tokens. A field bound to a property gets a
                // WorkflowFileData pointing at "<QualifiedName>\<AttributeId>.xml", for example
                // "retrieve1\7.xml", resolved against the activity.
                if (field.FieldType.IsCollectionAttribute())
                {
                    // A collection field with no bound property name is left without any output.
                    if (!string.IsNullOrEmpty(field.BoundPropertyName))
                    {
                        string fileName = string.Format("{0}\\{1}.xml", this.QualifiedName, field.AttributeId);
                        var wf = new WFFileInfo(fileName, executionContext.Activity);
                        WorkflowFileData wfd = new WorkflowFileData(wf.FullName, WorkflowFileFlags.ExplicitlySpecified | WorkflowFileFlags.IsXmlFile);
                        DependencyProperty depProp = DependencyProperty.FromName(field.BoundPropertyName, typeof(WorkflowFileData));
                        SetValue(depProp, wfd);
                    }
                }
                else
                {
                    // The lookup uses the field's formatted attribute name. A missing entry
                    // becomes an empty Text result, so the token is still set, to an empty value.
                    if (!attributeResults.TryGetValue(field.FormattedAttributeName, out FormAttributeValueResult result))
                    {
                        result = new FormAttributeValueResult(field.FormattedAttributeName, new string[0], FormFieldType.Text);
                    }
                    // A field configured as a checkbox is always written as a checkbox, whatever
                    // type the service reported.
                    if (field.FieldType == FormFieldType.Checkbox && result.Type != FormFieldType.Checkbox)
                    {
                        result.Type = FormFieldType.Checkbox;
                    }
                    result.SetTokenValue(tokenService, executionContext, field);
                }
            }
        }

        /// <summary>
        /// Gives the base class the forms task service from the execution context.
        /// </summary>
        protected override ITaskServiceBase GetTaskService(ActivityExecutionContext context)
        {
            return context.GetService<IFormsTaskService>();
        }

        private RetrieveFormFieldsTaskOptions CreateTaskOptions(ActivityExecutionContext executionContext, ITokenService tokenService)
        {
            // Placeholder token used as the default instance id. If the text is still this after
            // resolution, the token had no value.
            const string instanceIdNotStarted = "%(FormsBPInstanceID)";

            var taskOptions = new RetrieveFormFieldsTaskOptions();
            // The ids are rewritten on a clone, so the activity's own Options keep the values the
            // user entered.
            taskOptions.ProxyOptions = this.Options.Clone();
            // A configured choice to use the starting submission, or an empty id, falls back to
            // the submission id token of the workflow start.
            if (taskOptions.ProxyOptions.SubmissionOptions.UseStartingSubmissionId == true ||
                string.IsNullOrEmpty(taskOptions.ProxyOptions.SubmissionOptions.SubmissionId))
            {
                taskOptions.ProxyOptions.SubmissionOptions.SubmissionId = "%(FormsSubmissionID)";
            }
            if (taskOptions.ProxyOptions.SubmissionOptions.UseStartingInstanceId == true ||
                string.IsNullOrEmpty(taskOptions.ProxyOptions.SubmissionOptions.InstanceId))
            {
                taskOptions.ProxyOptions.SubmissionOptions.InstanceId = instanceIdNotStarted;
            }
            // The per-activity directory is created when absent; its full path is handed to the
            // task as the place for files.
            var directory = new WFDirectoryInfo(this.QualifiedName, executionContext.Activity);
            if (!directory.Exists)
            {
                directory.Create();
            }
            taskOptions.FileDirectory = directory.FullName;

            // One options object resolves both ids in turn; only its Text changes between the two
            // calls.
            var resolveOptions = new ResolveTokenOptions { ContextActivity = executionContext.Activity, Flags = ResolveTokenOptions.SpecialOptions.None, ResolveMethod = ResolveTokenMethod.Default, Text = taskOptions.ProxyOptions.SubmissionOptions.SubmissionId };
            ResolveTokenResults resolveResults = tokenService.ResolveTokens(resolveOptions);
            taskOptions.ProxyOptions.SubmissionOptions.SubmissionId = resolveResults.ResultText;
            resolveOptions.Text = taskOptions.ProxyOptions.SubmissionOptions.InstanceId;
            resolveResults = tokenService.ResolveTokens(resolveOptions);
            taskOptions.ProxyOptions.SubmissionOptions.InstanceId = resolveResults.ResultText;

            //Check if we should skip running this activity. When the instance ID is not specified, it assumes this workflow was started by Forms and the instance ID is expected to be set in the start fields
            //But this workflow was not started by Forms, so we should skip running this activity.
            if (string.IsNullOrEmpty(taskOptions.ProxyOptions.SubmissionOptions.InstanceId) ||
                taskOptions.ProxyOptions.SubmissionOptions.InstanceId == instanceIdNotStarted)
            {
                // The warning depends on the root. A SequentialWorkflow whose "$AppType" parameter
                // is missing or not "Forms" (case-insensitive) reports that Forms did not start
                // it. Any other case, including a root that is not a SequentialWorkflow, reports a
                // missing instance id. Either way the task is not run.
                var sequentialWorkflow = ActivityUtils.GetRootActivity(executionContext.Activity) as SequentialWorkflow;
                if (sequentialWorkflow != null &&
                    (!sequentialWorkflow.WorkflowParameters.Parameters.TryGetValue("$AppType", out object appValue) ||
                    !string.Equals(Convert.ToString(appValue), "Forms", StringComparison.OrdinalIgnoreCase)))
                {
                    String msg = Resources.NotStartedByForms;
                    this.TrackWarning(msg);
                }
                else
                {
                    String msg = Resources.InstanceIDNotSpecified;
                    this.TrackWarning(msg);
                }
                return null;
            }
            return taskOptions;
        }
    }
}
