/*
 * Abstract base for activities that edit documents through IDocumentEditingTaskService. The sealed
 * ExecuteTask hands off to OnExecuteTask, which finds the service, asks the subclass for task
 * options, checks the OnBeforeExecuteTask hook and runs the task. A queued result keeps the
 * activity executing under a task token; any other result is processed at once. GetInputFile
 * copies the input document into a working directory, and SetFileBookmark publishes the result
 * file along with its FileName and Extension tokens.
 */
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.IO;
using Obnevio.Workflow.Activities.DocumentEditing.Runtime;
using System;
using System.Collections.Generic;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;

namespace Obnevio.Workflow.Activities.DocumentEditing
{
    public abstract class DocumentEditingActivity : TaskActivityBase
    {
        #region Fields
        /// <summary>
        /// The const OptionsPropertyName is a compile-time constant, so it is already available to
        /// this static initializer even though it is declared later.
        /// </summary>
        public static DependencyProperty OptionsProperty = DependencyProperty.Register(OptionsPropertyName, typeof(object), typeof(DocumentEditingActivity), new PropertyMetadata(DependencyPropertyOptions.Metadata));
        public const string OptionsPropertyName = "Options";
        public static DependencyProperty RuntimeDataProperty;
        public const string RuntimeDataPropertyName = "RuntimeData";
        #endregion

        #region Properties
        /// <summary>
        /// Determines the file that is written to (and read from).
        /// </summary>
        public WorkflowFileData FilePath
        {
            // Read-only; the value comes from the WorkflowFileDataProperty defined on
            // WorkflowFileData and is set elsewhere on the activity.
            get { return (WorkflowFileData)this.GetValue(WorkflowFileData.WorkflowFileDataProperty); }
        }
        public WorkflowFileData ResultFile
        {
            get { return ((WorkflowFileData)GetValue(WorkflowFileData.ResultFileDataProperty)); }
            set { SetValue(WorkflowFileData.ResultFileDataProperty, value); }
        }
        /// <summary>
        /// Gets or sets the options base.
        /// </summary>
        /// <value>The options base.</value>
        public object OptionsBase
        {
            // Typed as object, so each subclass casts it to its own options type.
            get { return (object)this.GetValue(OptionsProperty); }
            set { this.SetValue(OptionsProperty, value); }
        }
        /// <summary>
        /// Gets or sets the runtime data base.
        /// </summary>
        /// <value>The runtime data base.</value>
        protected object RuntimeDataBase
        {
            get { return this.GetValue(RuntimeDataProperty); }
            set { this.SetValue(RuntimeDataProperty, value); }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Sealed, so subclasses change execution by overriding OnExecuteTask instead.
        /// </summary>
        protected sealed override ActivityExecutionStatus ExecuteTask(ActivityExecutionContext executionContext)
        {
            return this.OnExecuteTask(executionContext);
        }
        /// <summary>
        /// Gets the task service.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        protected override ITaskServiceBase GetTaskService(ActivityExecutionContext context)
        {
            return ActivityUtils.GetService<IDocumentEditingTaskService>(context);
        }
        /// <summary>
        /// Called when [execute task].
        /// </summary>
        /// <param name="executionContext">The execution context.</param>
        protected virtual ActivityExecutionStatus OnExecuteTask(ActivityExecutionContext executionContext)
        {
            ActivityExecutionStatus ret = ActivityExecutionStatus.Executing;
            Runtime.IDocumentEditingTaskService taskService = ActivityUtils.GetTaskService<Runtime.IDocumentEditingTaskService>(executionContext);
            // When the service is missing, the activity records a warning, unsubscribes and closes
            // instead of throwing, so the workflow continues.
            if (taskService == null)
            {
                base.TrackWarning(WER.NewInvalidOperationException(WFErr.FailedToFindService, new object[] { "IDocumentEditingTaskService" }));



                base.Unsubscribe(executionContext, this);
                return ActivityExecutionStatus.Closed;
            }
            IDocumentTaskOptions options = GetTaskOptions(executionContext);
            // Null options, or a hook that returns false, close the activity without running the
            // task.
            if ((options != null) && (taskService != null) && OnBeforeExecuteTask(options))
            {
                ExecuteTaskOptions runOptions = CreateExecuteOptions(executionContext);

                ExecuteTaskResult result = taskService.Execute(runOptions, options);
                // For a queued task the token is kept so completion can be matched later, and the
                // activity stays Executing. Any other status is treated as a direct run, and its
                // results decide the returned status.
                if (result.Status == ExecuteTaskStatus.Queued)
                {
                    this.TaskToken = result.TaskToken;
                    ret = ActivityExecutionStatus.Executing;
                }
                else
                {
                    return this.ProcessTaskDirectlyExecutedEvent(executionContext, result.DirectExecuteResults);
                }
            }
            else
            {
                ret = ActivityExecutionStatus.Closed;
            }
            return ret;
        }
        /// <summary>
        /// Gets the task options.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        protected abstract IDocumentTaskOptions GetTaskOptions(ActivityExecutionContext context);
        protected override ExecuteTaskOptions CreateExecuteOptions(ActivityExecutionContext context)
        {
            ExecuteTaskOptions ret = base.CreateExecuteOptions(context);
            // A server-wide option decides NeverExecuteDirectly for every document-editing
            // activity and overrides what the base options set.
            ret.NeverExecuteDirectly = (bool)ServerApplication.GetOptions().GetServerOption(WorkflowServerOptionType.RunDocumentEditingActivitiesAsTasks);
            return ret;
        }
        /// <summary>
        /// Called when [before execute task].
        /// </summary>
        /// <param name="options">The options.</param>
        /// <returns></returns>
        protected virtual bool OnBeforeExecuteTask(IDocumentTaskOptions options)
        {
            // The default hook lets every task run; subclasses return false to skip execution.
            return true;
        }
        /// <summary>
        /// Gets the input file.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="optionData">The option data.</param>
        /// <param name="required">if set to <c>true</c> [required].</param>
        /// <param name="myDirectory">My directory.</param>
        /// <returns></returns>
        protected virtual WorkflowFileData GetInputFile(ActivityExecutionContext context, WorkflowFileData optionData, bool required, WFDirectoryInfo myDirectory)
        {
            // The activity's own FilePath takes priority, and optionData is used only when
            // FilePath is null. If both are null, the next line throws NullReferenceException.
            WorkflowFileData filePath = this.FilePath;
            if (filePath == null)
            {
                filePath = optionData;
            }
            // Works on a copy, so the path and flag changes at the end do not alter the activity's
            // property or the caller's optionData.
            filePath = new WorkflowFileData(filePath.WorkflowPath, filePath.Flags);
            WFFileInfo sourceFile = null;
            string finalPath;
            // There are three kinds of source: an attachment, a native path whose tokens are
            // resolved, and a plain workflow path. Each one ends as a copy inside myDirectory.
            if (filePath.HasFlag(WorkflowFileFlags.IsAttachment))
            {
                finalPath = WorkflowFileUtil.GetAttachmentPath(context, filePath.WorkflowPath);
                sourceFile = new WFFileInfo(finalPath);
                sourceFile = sourceFile.CopyTo(myDirectory, true);
                finalPath = sourceFile.FullName;
            }
            else if (filePath.HasFlag(WorkflowFileFlags.IsNative))
            {
                ITokenService tokenService = ActivityUtils.GetTokenService(context);
                string classPath = filePath.WorkflowPath;
                classPath = tokenService.ResolveTokens(context.Activity, filePath.WorkflowPath, ResolveTokenMethod.None, false).ResultText;
                System.IO.FileInfo myFileInfo = new System.IO.FileInfo(classPath);
                // Only the file name of the resolved path is kept. For example, a resolved
                // C:\in\a.docx becomes myDirectory\a.docx.
                finalPath = System.IO.Path.Combine(myDirectory.FullName, myFileInfo.Name);
                sourceFile = new WFFileInfo(finalPath);
                using (WindowsFileRef winMyFile = myDirectory.GetWindowsFileReference())
                {
                    System.IO.DirectoryInfo myClassDirectory = new System.IO.DirectoryInfo(winMyFile.WindowsPath);
                    // The working directory is created on demand before copying, and an existing
                    // file of the same name is overwritten.
                    if (!myClassDirectory.Exists)
                    {
                        myClassDirectory.Create();
                    }
                    string classFile = System.IO.Path.Combine(myClassDirectory.FullName, myFileInfo.Name);
                    myFileInfo.CopyTo(classFile, true);
                }
            }
            else
            {
                // Any other flag combination is treated as a plain workflow path and copied into
                // the working directory with overwrite.
                sourceFile = new WFFileInfo(filePath.WorkflowPath);
                sourceFile = sourceFile.CopyTo(myDirectory, true);
                finalPath = sourceFile.FullName;
            }
            // The returned data points at the local copy, and its flags are reset to Path, so
            // later steps treat it as an ordinary path whatever the source was.
            filePath.WorkflowPath = finalPath;
            filePath.Flags = WorkflowFileFlags.Path;
            return filePath;
        }



        /// <summary>
        /// Sets the file bookmark.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="bookmark">The bookmark.</param>
        /// <param name="tokenService">The token service.</param>
        /// <returns></returns>
        protected virtual ITokenService SetFileBookmark(ActivityExecutionContext context, FileBookmark bookmark, ITokenService tokenService)
        {
            // The token service is fetched only when the caller passes none; it is returned so the
            // caller can reuse it.
            if (tokenService == null)
            {
                tokenService = ActivityUtils.GetTokenService(context);
            }
            this.ResultFile = bookmark;
            // A null bookmark, or a null FileName or Extension, sets the token to an empty string,
            // so these tokens are never left null.
            if (bookmark == null)
            {
                tokenService.SetTokenValue(this, "FileName", string.Empty);
                tokenService.SetTokenValue(this, "Extension", string.Empty);
            }
            else
            {
                tokenService.SetTokenValue(this, "FileName", bookmark.FileName ?? string.Empty);
                tokenService.SetTokenValue(this, "Extension", bookmark.Extension ?? string.Empty);
            }
            return tokenService;
        }
        #endregion
    }
}
