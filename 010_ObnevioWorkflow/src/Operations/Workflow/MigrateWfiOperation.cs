/*
 * Migrates one uploaded .wfi workflow file and returns the migrated file plus a log. The
 * constructor reserves three uniquely named files under the MigrationLogs root: the log, a copy of
 * the uploaded source, and the migrated output. Initialize demands TotalControl permission and
 * registers a pending "Source" upload, and ProcessUploadedParameter copies that upload into the
 * source slot. IsReadyForExecute holds Execute back until the upload has arrived. Execute runs a
 * WfiMigrator whose events are logged and turned into alerts on a single workflow result, saves
 * the output, queues it for download and returns the result data.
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
using Obnevio.Workflow.Migration.Activities;
using Obnevio.Workflow.Migration.Migrators;
namespace Obnevio.Workflow.Operations.Workflow
{
  internal class MigrateWfiOperation : BaseMigrationOperation
  {
    /// <summary>
    /// Shared by every instance and bumped atomically, so operations built in the same second still
    /// get distinct file names, such as "Wfi_3_&lt;time&gt;.log" and "Wfi_4_&lt;time&gt;.log".
    /// </summary>
    private static int wfiMigrationLogSeed = 0;

    private WFFileInfo logPath;
    private WFFileInfo sourceFilePath;
    private WFFileInfo savePath;
    /// <summary>
    /// Opened in Execute and written by every event handler through LogMessage, so the handlers may
    /// only fire while Execute holds it open.
    /// </summary>
    private TextWriter logfile;

    private WfiMigrator migrator;

    private MigrationResultData resultData = new MigrationResultData();
    /// <summary>
    /// The one result that collects every alert raised during migration; it is added to resultData
    /// only after a successful save.
    /// </summary>
    private MigrationWorkflowResultData workflowResult = new MigrationWorkflowResultData();

    public MigrateWfiOperation()
    {
      var id = Interlocked.Increment(ref wfiMigrationLogSeed);
      var now = DateTime.Now;
      var logName = string.Format("Wfi_{0}_{1}.log", id, now.ToString("MMM-dd-yyyy HH-mm-ss"));
      var sourceName = string.Format("Wfi_{0}_{1}.old.wfi", id, now.ToString("MMM-dd-yyyy HH-mm-ss"));
      var saveName = string.Format("Wfi_{0}_{1}.wfi", id, now.ToString("MMM-dd-yyyy HH-mm-ss"));

      this.logPath = new WFFileInfo(string.Format("MigrationLogs:\\{0}", logName));
      this.sourceFilePath = new WFFileInfo(string.Format("MigrationLogs:\\{0}", sourceName));
      this.savePath = new WFFileInfo(string.Format("MigrationLogs:\\{0}", saveName));
      // All three files share one directory, so creating it once here covers the log, the source
      // copy and the output.
      WFDirectory.CreateDirectory(logPath.DirectoryName);
    }

    protected override KnownOperation Operation
    {
      get { return KnownOperation.MigrateWfi; }
    }

    public override void Initialize(WcfOperationContext context)
    {
      // Permission is checked before the upload is requested, so unauthorized callers never reach
      // the upload step.
      PermissionChecker.CheckPermission(WorkflowServerActionTypes.TotalControl);

      var missingData = new MissingParameterData();
      missingData.ParameterName = "Source";
      context.PendingUploads.Add(missingData);
      base.Initialize(context);
    }

    public override bool IsReadyForExecute(WcfOperationContext context)
    {
      // Execution waits for all three conditions: no pending uploads, a source path, and the
      // copied source file on disk.
      return context.PendingUploads.Count == 0
        && this.sourceFilePath != null
        && this.sourceFilePath.Exists;
    }

    public override WcfOperationResult Execute(WcfOperationContext context)
    {
      using (var log = this.logPath.GetWindowsFileReference())
      using (var sourceFile = this.sourceFilePath.GetWindowsFileReference())
      using (var saveTo = this.savePath.GetWindowsFileReference())
      {
        // Opened in append mode with UTF-8 before the migrator is created, so the handlers can
        // write from the start of the run.
        logfile = new StreamWriter(log.WindowsPath, true, Encoding.UTF8);

        try
        {
          migrator = new WfiMigrator(sourceFile.WindowsPath);
          // Custom definitions and every handler are attached before Run, because the events fire
          // during Run and Save.
          SetupCustomActivityMigrationDefinitions(migrator.Context);
          SubscriberToEvents(migrator.Context);
          migrator.Context.ReadingActivity += this.ReadingActivity;
          migrator.Context.FinishedReadingActivity += this.Context_FinishedReadingActivity;
          migrator.Context.WritingActivity += this.WritingActivity;
          migrator.Context.MessageRecorded += Context_MessageRecorded;
          migrator.Context.ErrorRecorded += Context_ErrorRecorded;
          migrator.Context.WarningRecorded += Context_WarningRecorded;

          migrator.Run();
          migrator.Save(saveTo.WindowsPath);


          // The migrated file is queued for download, while the result carries only the file names
          // of the output and the log.
          context.PendingDownload = new BinaryFileDownload(new FileInfo(saveTo.WindowsPath));

          workflowResult.WorkflowName = migrator.Context.WorkflowName;
          resultData.AddWorkflowResult(workflowResult);
          resultData.MigratedXmlFileId = this.savePath.Name;
          resultData.MigrationLogFile = this.logPath.Name;

          return WcfOperationResult.Create(resultData);
        }
        finally
        {
          // Need to release this log file handle, so that the RemoveOldLogs background thread running inside of the Designer Server can access the file.
          if (this.logfile !=null)
            this.logfile.Dispose();
        }
      }
    }

    protected override void ProcessUploadedParameter(WcfOperationContext context, MissingParameterData data)
    {
      if (string.Equals(data.ParameterName, "Source", StringComparison.OrdinalIgnoreCase))
      {
        // Overwrite is allowed, so a repeated Source upload replaces the earlier copy; other
        // parameter names are passed straight to the base class.
        string sourcePath = data.UploadData.GetUploadFilePath();
        using (var sourceFile = this.sourceFilePath.GetWindowsFileReference())
        {
          // Put source file into the source location (saved for download later).
          File.Copy(sourcePath, sourceFile.WindowsPath, true);
        }
      }

      base.ProcessUploadedParameter(context, data);
    }

    private void Context_WarningRecorded(object sender, Obnevio.EventArgs<Exception> e)
    {
      var warning = new MigrationAlertData(e.Value, true);
      this.workflowResult.AddAlert(warning);
      LogMessage(e.Value.Message);
    }

    private void Context_ErrorRecorded(object sender, Obnevio.EventArgs<Exception> e)
    {
      var error = new MigrationAlertData(e.Value);
      this.workflowResult.AddAlert(error);
      LogMessage(e.Value.Message);
    }

    private void Context_MessageRecorded(object sender, Obnevio.EventArgs<string> e)
    {
      LogMessage(e.Value);
    }

    private void ReadingActivity(object sender, Obnevio.EventArgs<string> e)
    {
      string msg = string.Format(CommonWorkflowStrings.Migration_Reading, e.Value);
      LogMessage(msg);
    }

    private void WritingActivity(object sender, Obnevio.EventArgs<string> e)
    {
      string msg = string.Format(CommonWorkflowStrings.Migration_Migrating, e.Value);
      LogMessage(msg);
    }

    private void LogMessage(string message)
    {
      string messageLine;
      // Blank or whitespace messages write an empty line instead of a timestamped one.
      if (String.IsNullOrWhiteSpace(message))
      {
        messageLine = string.Empty;
      }
      else
      {
        // Timestamps use the local clock formatted with the current culture, for example "<time>:
        // Reading X".
        messageLine = string.Format("{0}: {1}", DateTime.Now, message);
      }

      logfile.WriteLine(messageLine);
    }

    /// <summary>
    /// Each flag is tested on its own, so one activity report can add several alerts.
    /// </summary>
    private void Context_FinishedReadingActivity(object sender, Obnevio.EventArgs<ActivityMigrationReport> e)
    {
      if (e.Value.Flags.HasFlag(ActivityMigrationFlags.UnknownActivity))
      {
        string msg = string.Format(CommonWorkflowStrings.Migration_UnknownCustomActivity, e.Value.ActivityName, "Workflow 10.4", e.Value.OriginalTypeName);
        var warning = new MigrationAlertData(MigrationAlertDataFlags.UnknownActivityType, msg, e.Value.OriginalTypeName);
        workflowResult.AddAlert(warning);
      }
      if (e.Value.Flags.HasFlag(ActivityMigrationFlags.CustomActivityMigration))
      {
        string msg = string.Format(CommonWorkflowStrings.Migration_KnownCustomActivity, e.Value.ActivityName, e.Value.OriginalTypeName, e.Value.NewTypeName);
        var warning = new MigrationAlertData(MigrationAlertDataFlags.KnownCustomActivityType, msg, e.Value.OriginalTypeName);
        workflowResult.AddAlert(warning);
      }
      if (e.Value.Flags.HasFlag(ActivityMigrationFlags.DefaultMigrator))
      {
        string msg = string.Format(CommonWorkflowStrings.Migration_DefaultMigrator, e.Value.ActivityName, e.Value.OriginalTypeName);
        var warning = new MigrationAlertData(MigrationAlertDataFlags.DefaultMigrator, msg, e.Value.OriginalTypeName);
        workflowResult.AddAlert(warning);
      }
      if (e.Value.Flags.HasFlag(ActivityMigrationFlags.ScriptActivity))
      {
        string msg = string.Format(CommonWorkflowStrings.Migration_ScriptActivity, e.Value.ActivityName);
        var warning = new MigrationAlertData(MigrationAlertDataFlags.ScriptActivity, msg, e.Value.ActivityName);
        workflowResult.AddAlert(warning);
      }
      // One alert is added per obsolete-property entry, using the pair's key as the alert target;
      // if the flag is set but the collection is empty, no alert is added.
      if (e.Value.Flags.HasFlag(ActivityMigrationFlags.ObsoleteProperty) || e.Value.ObsoleteProperties.Count > 0)
      {
        // Provide individual alert for each property
        foreach (var pair in e.Value.ObsoleteProperties)
        {
          string msg = string.Format(CommonWorkflowStrings.Migration_ObsoletePropertyMessage, e.Value.ActivityName, pair.Key, pair.Value);
          var warning = new MigrationAlertData(MigrationAlertDataFlags.ObsoleteProperty, msg, pair.Key);
          workflowResult.AddAlert(warning);
        }
      }
    }
  }
}
