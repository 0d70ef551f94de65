/*
 * Runs a workflow step that submits an item description to a task service and, on completion,
 * publishes the produced file and several tokens. ExecuteTask gets the task and token services,
 * builds task options from a clone of Options through CreateTaskOptions and its helpers (file
 * tokens and server attachments become AttachmentList entries, other values become resolved
 * strings), ensures a per-activity output directory, and submits the task, storing the returned
 * TaskToken. The activity then stays Executing or handles directly returned results.
 * ProcessResults sets ResultFile from the first CreateICalItemTaskResult and writes ItemType,
 * list, Subject and File Name tokens before calling the base.
 */
using Obnevio.Workflow.Activities.Exchange.Runtime;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.IO;
using Obnevio.Workflow.UI.FieldControls;
using System;
using System.Collections.Generic;
using System.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Exchange
{
    public class CreateICalItemActivity : TaskActivityBase
    {
        public static string OptionsPropertyName = "Options";
        /// <summary>
        /// OptionsPropertyName names this registration; ExecuteTask submits a clone of the stored
        /// options, while ProcessResults reads the stored, designed values again.
        /// </summary>
        public static DependencyProperty OptionsProperty = DependencyProperty.Register(OptionsPropertyName, typeof(CreateExchangeItemOptions), typeof(CreateICalItemActivity), new PropertyMetadata(DependencyPropertyOptions.Metadata));

        public CreateExchangeItemOptions Options
        {
            get
            {
                return (CreateExchangeItemOptions)(base.GetValue(OptionsProperty));
            }
            set
            {
                base.SetValue(OptionsProperty, value);
            }
        }

        /// <summary>
        /// Uses WorkflowFileData.WorkflowFileDataProperty, a property registered by another type,
        /// instead of one of this class; ProcessResults fills it from the task result.
        /// </summary>
        public FileBookmark ResultFile
        {
            get { return (FileBookmark)this.GetValue(WorkflowFileData.WorkflowFileDataProperty); }
            set { this.SetValue(WorkflowFileData.WorkflowFileDataProperty, value); }
        }

        /// <summary>
        /// Initiates the execution of the Calendar/Contact/Task activity.
        /// </summary>
        protected override ActivityExecutionStatus ExecuteTask(ActivityExecutionContext executionContext)
        {
            // Get the Exchange task service
            IExchangeActivityTaskService service = ActivityUtils.GetService<IExchangeActivityTaskService>(executionContext);

            // Get the token service
            ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);

            // Validate that service is available
            if (service == null || tokenService == null)
            {
                // A missing service makes the run impossible: a warning names it (the task service
                // is checked first, so only it is named when both are absent), and the activity
                // unsubscribes and closes without throwing.
                TrackWarning(WER.NewInvalidOperationException(WFErr.FailedToFindService, service == null ? "IExchangeActivityTaskService" : "ITokenService"));
                Unsubscribe(executionContext, this);
                return ActivityExecutionStatus.Closed;
            }

            // Schedule the async execution of the task
            CreateICalItemTaskOptions taskOptions = CreateTaskOptions(executionContext, tokenService);
            ExecuteTaskOptions options = CreateExecuteOptions(executionContext);

            // Output goes to a directory keyed by QualifiedName, created on demand, whose FullName
            // becomes the task's FileDirectory.
            WFDirectoryInfo dir = new WFDirectoryInfo(QualifiedName, executionContext.Activity);
            if (!dir.Exists)
            {
                dir.Create();
            }
            taskOptions.FileDirectory = dir.FullName;

            // TaskToken is stored before branching, so it is kept whether the task is pending or
            // already done.
            var result = service.Execute(options, taskOptions);
            this.TaskToken = result.TaskToken;

            // If the task was reported as directly executed, then there was no need to register a call back.
            if (result.Status == ExecuteTaskStatus.Executing)
            {
                return ActivityExecutionStatus.Executing;
            }
            else
            {
                // An inline run returns its results at once; processing them here decides the
                // activity's status.
                return ProcessTaskDirectlyExecutedEvent(executionContext, result.DirectExecuteResults);
            }
        }

        /// <summary>
        /// Every field in use of the cloned ExchangeItem is prepared by type; fields that are null
        /// or have null Values are skipped. File and server-attachment fields keep their Values and
        /// append bookmarks to one shared AttachmentList in field order, while every other field
        /// has its Values replaced by resolved strings.
        /// </summary>
        private CreateICalItemTaskOptions CreateTaskOptions(ActivityExecutionContext executionContext, ITokenService tokenService)
        {
            var options = new CreateICalItemTaskOptions();
            options.ProxyOptions = Options.Clone();
            options.AttachmentList = new List<FileBookmark>();
            var fields = options.ProxyOptions.ExchangeItem.GetFieldsInUse();
            foreach (var option in fields)
            {
                if (option != null && option.Values != null)
                {
                    if (option.FieldType == ExchangeItemFieldType.MultipleFile)
                    {
                        options.AttachmentList.AddRange(GetResolvedTokensAsFileBookmarks(executionContext, tokenService, option));
                    }
                    else if (option.FieldType == ExchangeItemFieldType.MultipleServerAttachments)
                    {
                        options.AttachmentList.AddRange(GetServerAttachments(executionContext, option));
                    }
                    else
                    {
                        option.Values = GetResolvedTokens(executionContext, tokenService, option.Values).ToArray();
                    }
                }
            }
            return options;
        }

        /// <summary>
        /// Reads InvariantData, not the Values the caller checked. Each entry is parsed as a
        /// WorkflowServerObjectField whose InternalId becomes a WorkflowFileData flagged
        /// IsServerAttachment; the bookmark made from it gets the attachment path and name derived
        /// from that file's WorkflowPath.
        /// </summary>
        private IEnumerable<FileBookmark> GetServerAttachments(ActivityExecutionContext executionContext, ExchangeItemFieldData item)
        {
            var bookmarks = new List<FileBookmark>();
            for (int i = 0; i < item.InvariantData.Length; i++)
            {
                try
                {
                    WorkflowServerObjectField field = new WorkflowServerObjectField(item.InvariantData[i]);
                    WorkflowFileData file = new WorkflowFileData(field.InternalId, WorkflowFileFlags.IsServerAttachment);
                    var bookmark = file.ConvertToBookmark(executionContext);

                    string attachmentPath = WorkflowFileDataExtensions.GetAttachmentPath(executionContext, file.WorkflowPath);
                    string attachmentName = WorkflowFileDataExtensions.GetAttachmentName(executionContext, file.WorkflowPath);

                    bookmark.WorkflowPath = attachmentPath;
                    bookmark.FileName = attachmentName;
                    bookmarks.Add(bookmark);
                }
                catch (Exception ex)
                {
                    // A failing entry is only warned about and skipped; the other entries still
                    // become bookmarks.
                    TrackWarning(ex);
                }
            }
            return bookmarks;
        }

        /// <summary>
        /// Gets file bookmarks resolved from tokens.
        /// </summary>
        /// <param name="executionContext"></param>
        /// <param name="tokenService"></param>
        /// <param name="item">An ExchangeItemFieldData that is a WorkflowFile.</param>
        /// <returns></returns>
        private List<FileBookmark> GetResolvedTokensAsFileBookmarks(ActivityExecutionContext executionContext, ITokenService tokenService, ExchangeItemFieldData item)
        {
            // A valid token adds every file it yields, so one value can add several bookmarks or
            // none; an invalid one adds a warning with the field's display name and raw value, and
            // the loop continues.
            var bookmarks = new List<FileBookmark>();
            for (int i = 0; i < item.Values.Length; i++)
            {
                List<WorkflowFileData> retrievedFiles = new List<WorkflowFileData>();
                bool tokenValid = WorkflowFileDataExtensions.RetrieveFilesFromToken(executionContext, tokenService, item.Values[i], retrievedFiles);
                if (tokenValid)
                {
                    bookmarks.AddRange(retrievedFiles.ConvertToBookmarks(executionContext));
                }
                else
                {
                    string message = string.Format(ActivityWarnings.ICalendar_PropertyNotFile, item.GetDisplayName(), item.Values[i]);
                    TrackWarning(message);
                }
            }
            return bookmarks;
        }

        /// <summary>
        /// Gets tokens and resolves them.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="tokenService"></param>
        /// <param name="values"></param>
        /// <returns></returns>
        private List<string> GetResolvedTokens(ActivityExecutionContext context, ITokenService tokenService, string[] values)
        {
            // One options object is reused, with Text set per value. Results of all inputs are
            // appended to one list in input order, then converted with Convert.ToString, which
            // turns a null value into an empty string.
            ResolveTokenOptions options = new ResolveTokenOptions();
            options.ContextActivity = context.Activity;
            List<object> results = new List<object>();
            for (int i = 0; i < values.Length; i++)
            {
                options.Text = values[i];
                options.ResolveMethod = ResolveTokenMethod.BroadestScope;
                ResolveTokenResults tokenResults = tokenService.ResolveTokens(options);
                tokenResults.AddResultValuesToList(results, true);
            }
            List<string> valuesList = new List<string>();
            foreach (var item in results) valuesList.Add(System.Convert.ToString(item));
            return valuesList;
        }

        /// <summary>
        /// ResultFile is set only for a successful result containing a CreateICalItemTaskResult;
        /// the tokens are written whether or not the task succeeded, and the base runs last.
        /// </summary>
        protected override void ProcessResults(ActivityExecutionContext executionContext, TaskResults results)
        {
            ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);
            if (results.SuccessWithResults)
            {
                var result = results.GetFirstResult<CreateICalItemTaskResult>();
                if (result != null)
                {
                    this.ResultFile = result.FileBookmark;
                }
            }

            // Set the ExchangeItem.ItemType token
            tokenService.SetTokenValue(this, Obnevio.Workflow.Resources.ExchangeItem_TokenName_ItemType, this.Options.ExchangeItem.ItemType);

            // Set every smtp field with the list type as a token
            if (this.Options.ExchangeItem != null)
            {
                // Fields here come from the designed Options rather than the clone sent to the
                // task, so their token text is resolved again now.
                foreach (var item in this.Options.ExchangeItem.GetFieldsInUse())
                {
                    if (item.FieldType == ExchangeItemFieldType.MultipleSmtp)
                    {
                        // MultipleSmtp fields become list tokens named after the field; null
                        // Values give an empty list, and resolution gets a shallow copy of the
                        // array.
                        var tokenValues = GetResolvedTokens(executionContext, tokenService, item.Values == null ? new string[0] : item.Values.Clone() as string[]);
                        tokenService.SetTokenValue(this, item.FieldName.ToString(), tokenValues);
                    }
                    if (item.FieldName == ExchangeItemField.ICalSummary)
                    {
                        // Only the first value counts; missing or empty Values give an empty
                        // string, which is still resolved and published as Subject.
                        var subject = item.Values != null && item.Values.Length > 0 ? item.Values[0] : string.Empty;
                        subject = tokenService.ResolveTokens(executionContext.Activity, subject);
                        tokenService.SetTokenValue(this, "Subject", subject);
                    }

                    if (item.FieldName == ExchangeItemField.ICalFileName)
                    {
                        // Same first-value rule, published as the File Name token.
                        var fileName = item.Values != null && item.Values.Length > 0 ? item.Values[0] : string.Empty;
                        fileName = tokenService.ResolveTokens(executionContext.Activity, fileName);
                        tokenService.SetTokenValue(this, "File Name", fileName);
                    }
                }
            }
            // Call the base ProcessResults
            base.ProcessResults(executionContext, results);
        }

        /// <summary>
        /// Same service type ExecuteTask uses, taken straight from the context.
        /// </summary>
        protected override ITaskServiceBase GetTaskService(ActivityExecutionContext context)
        {
            return context.GetService<IExchangeActivityTaskService>();
        }
    }
}
