/*
 * Converts an uploaded .wfx workflow file with WfxMigrator and returns the migrated file as a
 * download, together with a summary of alerts. The constructor fixes three per-instance file names
 * in the MigrationLogs folder. Initialize registers a pending "Source" upload, and
 * ProcessUploadedParameter copies that upload to the source path. IsReadyForExecute waits until
 * the upload is done and the file exists. Execute runs the migrator with its events wired to
 * handlers that write to the shared logfile and collect alerts into workflowResult, so those
 * handlers depend on state that exists only while Execute runs.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Threading;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Compiler;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.DataContracts.Migration;
using Obnevio.Workflow.ComponentModel.IO;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Migration.Activities;
using Obnevio.Workflow.Migration.Migrators;
using MiteNix;

namespace Obnevio.Workflow.Operations.Workflow
{
    class MigrateWfxOperation : BaseMigrationOperation
    {
        /// <summary>
        /// All three paths are fixed in the constructor and share one folder, so each instance
        /// works on its own set of files.
        /// </summary>
        WFFileInfo logPath;
        WFFileInfo sourceFilePath;
        WFFileInfo savePath;
        /// <summary>
        /// Assigned and disposed inside Execute. LogMessage writes through it, so handlers can log
        /// only while Execute's using block is open.
        /// </summary>
        TextWriter logfile;
        WfxMigrator migrator;
        MigrationResultData resultData = new MigrationResultData();
        /// <summary>
        /// Receives every alert raised by the event handlers. It is added to resultData once, after
        /// the migration finishes.
        /// </summary>
        MigrationWorkflowResultData workflowResult = new MigrationWorkflowResultData();
        /// <summary>
        /// A static counter shared by all instances and advanced atomically in the constructor.
        /// </summary>
        static int wfxMigrationLogSeed = 0;
        public MigrateWfxOperation()
        {
            // The seed keeps the names distinct when two operations start within the same second.
            // For example, seed 3 gives a log named "Wfx_3_<timestamp>.log".
            int seed = Interlocked.Increment(ref wfxMigrationLogSeed);
            DateTime migrationTime = DateTime.Now;
            string logName = string.Format("Wfx_{0}_{1}.log", seed, migrationTime.ToString("MMM-dd-yyyy HH-mm-ss"));
            string sourceFileName = string.Format("Wfx_{0}_{1}.old.wfx", seed, migrationTime.ToString("MMM-dd-yyyy HH-mm-ss"));
            // The ".old.wfx" file holds the uploaded input, while this plain ".wfx" name becomes
            // savePath and receives the migrated output.
            string oldFileName = string.Format("Wfx_{0}_{1}.wfx", seed, migrationTime.ToString("MMM-dd-yyyy HH-mm-ss"));

            logPath = new WFFileInfo(string.Format("MigrationLogs:\\{0}", logName));
            sourceFilePath = new WFFileInfo(string.Format("MigrationLogs:\\{0}", sourceFileName));
            savePath = new WFFileInfo(string.Format("MigrationLogs:\\{0}", oldFileName));
            // Creates the folder for the log path, which also holds the source and save files.
            WFDirectory.CreateDirectory(logPath.DirectoryName);
        }

        protected override KnownOperation Operation
        {
            get { return KnownOperation.MigrateWfx; }
        }

        public override void Initialize(WcfOperationContext context)
        {
            // Requires ManageSystemActions before the upload request is registered.
            PermissionChecker.CheckPermission(WorkflowServerActionTypes.ManageSystemActions);
            MissingParameterData data = new MissingParameterData();
            data.ParameterName = "Source";
            // While this entry is pending, IsReadyForExecute returns false.
            context.PendingUploads.Add(data);
            base.Initialize(context);
        }

        public override bool IsReadyForExecute(WcfOperationContext context)
        {
            // Execution needs both conditions: no pending uploads, and the copied source file
            // present on disk.
            return context.PendingUploads.Count == 0 && sourceFilePath != null && sourceFilePath.Exists;
        }

        public override WcfOperationResult Execute(WcfOperationContext context)
        {
            using (var logPathFileRef = logPath.GetWindowsFileReference())
            using (var sourceFilePathFileRef = sourceFilePath.GetWindowsFileReference())
            using (var saveFilePathFileRef = savePath.GetWindowsFileReference())
            {
                // Opens the log in append mode with UTF-8 encoding.
                logfile = new StreamWriter(logPathFileRef.WindowsPath, true, System.Text.Encoding.UTF8);
                using (logfile)
                {
                    migrator = new WfxMigrator(sourceFilePathFileRef.WindowsPath);
                    // Custom activity definitions and base subscriptions are set on the context
                    // before the handlers below are attached and before Run.
                    SetupCustomActivityMigrationDefinitions(migrator.Context);
                    SubscriberToEvents(migrator.Context);
                    migrator.Context.ReadingActivity += new EventHandler<Obnevio.EventArgs<string>>(ReadingActivity);
                    migrator.Context.FinishedReadingActivity += new EventHandler<Obnevio.EventArgs<ActivityMigrationReport>>(Context_FinishedReadingActivity);
                    migrator.Context.WritingActivity += new EventHandler<Obnevio.EventArgs<string>>(WritingActivity);
                    migrator.Context.MessageRecorded += new EventHandler<Obnevio.EventArgs<string>>(Context_MessageRecorded);
                    migrator.Context.ErrorRecorded += new EventHandler<Obnevio.EventArgs<Exception>>(Context_ErrorRecorded);
                    migrator.Context.WarningRecorded += new EventHandler<Obnevio.EventArgs<Exception>>(Context_WarningRecorded);
                    // Run reads and converts the workflow, and Save writes the result to the save
                    // path. The events they raise go to the handlers below.
                    migrator.Run();
                    migrator.Save(saveFilePathFileRef.WindowsPath);

                    // The download points at the saved migrated file, not at the uploaded source.
                    context.PendingDownload = new BinaryFileDownload(new FileInfo(saveFilePathFileRef.WindowsPath));
                    workflowResult.WorkflowName = migrator.Context.WorkflowName;
                    resultData.AddWorkflowResult(workflowResult);
                    // Only file names are returned, not full paths.
                    resultData.MigratedXmlFileId = savePath.Name;
                    resultData.MigrationLogFile = logPath.Name;
                    return WcfOperationResult.Create(resultData);
                }
            }
        }

        protected override void ProcessUploadedParameter(WcfOperationContext context, MissingParameterData data)
        {
            // Matches "Source" case-insensitively. Any other parameter goes to the base
            // implementation untouched.
            if (string.Equals(data.ParameterName, "Source", StringComparison.OrdinalIgnoreCase))
            {
                // Copy the uploaded .wfx file
                string uploadSourcePath = data.UploadData.GetUploadFilePath();
                using (var sourceFilePathFileRef = sourceFilePath.GetWindowsFileReference())
                {
                    // Overwrites the file, so a repeated upload replaces the earlier copy.
                    File.Copy(uploadSourcePath, sourceFilePathFileRef.WindowsPath, true);
                }
            }

            base.ProcessUploadedParameter(context, data);
        }

        private void Context_WarningRecorded(object sender, Obnevio.EventArgs<Exception> e)
        {
            // A warning alert differs from an error alert only by the true passed as the second
            // argument.
            MigrationAlertData alert = new MigrationAlertData(e.Value, true);
            workflowResult.AddAlert(alert);
            LogMessage(e.Value.Message);
        }

        private void Context_ErrorRecorded(object sender, Obnevio.EventArgs<Exception> e)
        {
            MigrationAlertData alert = new MigrationAlertData(e.Value);
            workflowResult.AddAlert(alert);
            LogMessage(e.Value.Message);
        }

        private void Context_MessageRecorded(object sender, Obnevio.EventArgs<string> e)
        {
            LogMessage(e.Value);
        }

        private void ReadingActivity(object sender, Obnevio.EventArgs<string> e)
        {
            string message = string.Format(Obnevio.Workflow.CommonWorkflowStrings.Migration_Reading, e.Value);
            LogMessage(message);
        }

        private void WritingActivity(object sender, Obnevio.EventArgs<string> e)
        {
            string message = string.Format(Obnevio.Workflow.CommonWorkflowStrings.Migration_Migrating, e.Value);
            LogMessage(message);
        }

        private void LogMessage(string message)
        {
            // A null or whitespace message writes a blank line. Any other message is prefixed with
            // the local time.
            if (string.IsNullOrWhiteSpace(message))
            {
                logfile.WriteLine();
            }
            else
            {
                logfile.WriteLine(string.Format("{0}: {1}", DateTime.Now, message));
            }
        }

        private void Context_FinishedReadingActivity(object sender, Obnevio.EventArgs<ActivityMigrationReport> e)
        {
            // Each flag is tested on its own, so one report can add several alerts.
            if (e.Value.Flags.HasFlag(ActivityMigrationFlags.UnknownActivity))
            {
                string message = string.Format(Obnevio.Workflow.CommonWorkflowStrings.Migration_UnknownCustomActivity,
                                               e.Value.ActivityName,
                                               "Workflow 10.4",
                                               e.Value.OriginalTypeName);

                MigrationAlertData alert = new MigrationAlertData(MigrationAlertDataFlags.CustomActivity, message, e.Value.OriginalTypeName);
                workflowResult.AddAlert(alert);
            }

            if (e.Value.Flags.HasFlag(ActivityMigrationFlags.UpdatedActivity))
            {
                string message = string.Format(Obnevio.Workflow.CommonWorkflowStrings.Migration_KnownCustomActivity,
                                               e.Value.ActivityName,
                                               e.Value.OriginalTypeName,
                                               e.Value.NewTypeName);

                MigrationAlertData alert = new MigrationAlertData(MigrationAlertDataFlags.UpdatedActivity, message, e.Value.OriginalTypeName);
                workflowResult.AddAlert(alert);
            }

            if (e.Value.Flags.HasFlag(ActivityMigrationFlags.ActivityWithUnknownAssembly))
            {
                string message = string.Format(Obnevio.Workflow.CommonWorkflowStrings.Migration_DefaultMigrator,
                                               e.Value.ActivityName,
                                               e.Value.OriginalTypeName);

                MigrationAlertData alert = new MigrationAlertData(MigrationAlertDataFlags.ActivityWithUnknownAssembly, message, e.Value.OriginalTypeName);
                workflowResult.AddAlert(alert);
            }

            if (e.Value.Flags.HasFlag(ActivityMigrationFlags.ScriptActivity))
            {
                string message = string.Format(Obnevio.Workflow.CommonWorkflowStrings.Migration_ScriptActivity,
                                               e.Value.ActivityName);

                MigrationAlertData alert = new MigrationAlertData(MigrationAlertDataFlags.ScriptActivity, message, e.Value.ActivityName);
                workflowResult.AddAlert(alert);
            }

            // Entered when the flag is set or the dictionary has entries, and adds one alert per
            // obsolete property, keyed by the property name. If the flag is set but the dictionary
            // is empty, no alert is added.
            if (e.Value.Flags.HasFlag(ActivityMigrationFlags.ObsoletePropertiesFound) || e.Value.ObsoleteProperties.Count > 0)
            {
                foreach (KeyValuePair<string, string> kv in e.Value.ObsoleteProperties)
                {
                    string message = string.Format(CommonWorkflowStrings.Migration_ObsoletePropertyMessage,
                                                   e.Value.ActivityName,
                                                   kv.Key,
                                                   kv.Value);

                    MigrationAlertData alert = new MigrationAlertData(MigrationAlertDataFlags.ObsoletePropertiesFound, message, kv.Key);
                    workflowResult.AddAlert(alert);
                }
            }
        }
    }
}
