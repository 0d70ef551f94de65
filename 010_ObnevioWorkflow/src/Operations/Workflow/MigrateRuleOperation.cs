/*
 * Migrates an uploaded rule file with `RuleMigrator` and returns the migrated XML to the caller as
 * a download, keeping a log for each run. The constructor fixes three file paths under the
 * `MigrationLogs:` root. `Initialize` requests a "Source" upload. `ProcessUploadedParameter`
 * copies that upload to the source path, and `IsReadyForExecute` waits until that copy exists.
 * `Execute` opens the log writer, hooks the migrator's events to handlers that write through
 * `LogMessage` and collect warnings and errors as alerts in `workflowResult`, then runs, saves and
 * queues the saved file for download.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.DataContracts.Migration;
using Obnevio.Workflow.ComponentModel.IO;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Migration.Migrators;

namespace Obnevio.Workflow.Operations.Workflow
{
    internal class MigrateRuleOperation : WcfOperationBase
    {
        /// <summary>
        /// Shared by every instance of this operation. `Interlocked.Increment` gives each
        /// constructor call a distinct number, so two operations built within the same second still
        /// get different file names.
        /// </summary>
        private static int ruleMigrationLogSeed = 0;

        private WFFileInfo logPath;
        private WFFileInfo sourceFilePath;
        private WFFileInfo savePath;
        private TextWriter logfile;
        private RuleMigrator migrator;
        private MigrationResultData resultData = new MigrationResultData();
        private MigrationWorkflowResultData workflowResult = new MigrationWorkflowResultData();

        public MigrateRuleOperation()
        {
            // The log, source and output names all use the same id and timestamp, so one run's
            // files pair up: for example, id 7 yields `Rule_7_<time>.log`, `Rule_7_<time>.old.xml`
            // and `Rule_7_<time>.xml`.
            int id = Interlocked.Increment(ref ruleMigrationLogSeed);
            string timeText = DateTime.Now.ToString("MMM-dd-yyyy HH-mm-ss");
            string logName = string.Format("Rule_{0}_{1}.log", id, timeText);
            string sourceName = string.Format("Rule_{0}_{1}.old.xml", id, timeText);
            string saveName = string.Format("Rule_{0}_{1}.xml", id, timeText);

            this.logPath = new WFFileInfo(string.Format("MigrationLogs:\\{0}", logName));
            this.sourceFilePath = new WFFileInfo(string.Format("MigrationLogs:\\{0}", sourceName));
            this.savePath = new WFFileInfo(string.Format("MigrationLogs:\\{0}", saveName));
            // All three paths sit in the same `MigrationLogs:` directory, so creating the log's
            // directory also covers the source and output files.
            WFDirectory.CreateDirectory(logPath.DirectoryName);
        }

        protected override KnownOperation Operation
        {
            get { return KnownOperation.MigrateRule; }
        }

        public override void Initialize(WcfOperationContext context)
        {
            PermissionChecker.CheckPermission(WorkflowServerActionTypes.UseClient);

            MissingParameterData fileSource = new MissingParameterData();
            fileSource.ParameterName = "Source";
            // `IsReadyForExecute` requires `PendingUploads` to be empty, so execution waits until
            // this "Source" entry has been cleared.
            context.PendingUploads.Add(fileSource);
            base.Initialize(context);
        }

        public override bool IsReadyForExecute(WcfOperationContext context)
        {
            // Both conditions must hold: no upload may still be pending, and the uploaded file
            // must already have been copied onto `sourceFilePath`.
            return context.PendingUploads.Count == 0
                && this.sourceFilePath != null
                && this.sourceFilePath.Exists;
        }

        public override WcfOperationResult Execute(WcfOperationContext context)
        {
            using (var logFileRef = this.logPath.GetWindowsFileReference())
            using (var sourceFileRef = this.sourceFilePath.GetWindowsFileReference())
            using (var saveFileRef = this.savePath.GetWindowsFileReference())
            {
                // The writer is opened in append mode and is assigned before any event is
                // subscribed. `LogMessage` writes to it, so the migrator's events should only fire
                // between here and the `finally` block.
                this.logfile = new StreamWriter(logFileRef.WindowsPath, true, Encoding.UTF8);
                try
                {
                    migrator = new RuleMigrator(sourceFileRef.WindowsPath);
                    // The handlers are attached before `Run` so that every read, write, message,
                    // warning and error raised during the migration reaches the log and the alert
                    // list.
                    migrator.Context.ReadingActivity += new EventHandler<Obnevio.EventArgs<String>>(ReadingActivity);
                    migrator.Context.WritingActivity += new EventHandler<Obnevio.EventArgs<String>>(WritingActivity);
                    migrator.Context.MessageRecorded += new EventHandler<Obnevio.EventArgs<String>>(Context_MessageRecorded);
                    migrator.Context.ErrorRecorded += new EventHandler<Obnevio.EventArgs<Exception>>(Context_ErrorRecorded);
                    migrator.Context.WarningRecorded += new EventHandler<Obnevio.EventArgs<Exception>>(Context_WarningRecorded);
                    migrator.Run();
                    migrator.Save(saveFileRef.WindowsPath);
                    // The download streams the file just written by `Save`. The same file's name
                    // goes back to the caller as `MigratedXmlFileId`.
                    context.PendingDownload = new BinaryFileDownload(new FileInfo(saveFileRef.WindowsPath));

                    this.resultData.AddWorkflowResult(this.workflowResult);
                    this.resultData.MigratedXmlFileId = this.savePath.Name;
                    this.resultData.MigrationLogFile = this.logPath.Name;
                    return WcfOperationResult.Create(resultData);
                }
                finally
                {
                    // Runs even when `Run` or `Save` throws, so the lines already written are
                    // flushed and the file handle is released.
                    if (this.logfile != null)
                    {
                        this.logfile.Dispose();
                    }
                }
            }
        }

        protected override void ProcessUploadedParameter(WcfOperationContext context, MissingParameterData data)
        {
            // The name is matched case-insensitively against the "Source" entry registered in
            // `Initialize`. Other parameters pass straight to the base class.
            if (string.Equals(data.ParameterName, "Source", StringComparison.OrdinalIgnoreCase))
            {
                var file = data.UploadData.GetUploadFilePath();
                using (var fileRef = sourceFilePath.GetWindowsFileReference())
                {
                    // Overwrite is enabled, so a repeated upload replaces the earlier copy at the
                    // source path.
                    File.Copy(file, fileRef.WindowsPath, true);
                }
            }

            base.ProcessUploadedParameter(context, data);
        }

        void Context_WarningRecorded(object sender, Obnevio.EventArgs<Exception> e)
        {
            // Built with the extra `true` argument, which the error handler below leaves out. Both
            // handlers add an alert and log the exception message.
            var record = new MigrationAlertData(e.Value, true);
            this.workflowResult.AddAlert(record);
            this.LogMessage(e.Value.Message);
        }

        void Context_ErrorRecorded(object sender, Obnevio.EventArgs<Exception> e)
        {
            var record = new MigrationAlertData(e.Value);
            this.workflowResult.AddAlert(record);
            this.LogMessage(e.Value.Message);
        }

        void Context_MessageRecorded(object sender, Obnevio.EventArgs<String> e)
        {
            this.LogMessage(e.Value);
        }

        void ReadingActivity(object sender, Obnevio.EventArgs<String> e)
        {
            var message = string.Format(CommonWorkflowStrings.Migration_Reading, e.Value);
            this.LogMessage(message);
        }

        void WritingActivity(object sender, Obnevio.EventArgs<String> e)
        {
            var message = string.Format(CommonWorkflowStrings.Migration_Migrating, e.Value);
            this.LogMessage(message);
        }

        private void LogMessage(string message)
        {
            // A null, empty or whitespace-only message writes a bare blank line with no timestamp.
            if (String.IsNullOrWhiteSpace(message))
            {
                this.logfile.WriteLine();
            }
            else
            {
                // Each line is prefixed with the local time in the default format, for example
                // "<time>: message".
                this.logfile.WriteLine(string.Format("{0}: {1}", DateTime.Now, message));
            }
        }
    }
}
