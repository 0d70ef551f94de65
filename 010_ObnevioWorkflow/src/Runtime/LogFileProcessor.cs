/*
 * Cleans up a log folder tree. It lists log files by a name filter and folds GUID-prefixed
 * overflow logs into the dated log of the same kind. It then compresses finished logs through an
 * external processor executable and deletes expired logs and zips. ProcessLogs drives the
 * sequence, and merging must come before compression because it rewrites the shared file list that
 * compression then walks. The active-log name set is shared by every name test: its names are
 * skipped by the main merge, compression and deletion loops. A name whose text before the first
 * dot, plus .log, is in the set counts as a dated log. Separate passes handle the SubscriberLogs
 * and MigrationLogs folders.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using Obnevio.Workflow.ComponentModel.IO;
using Obnevio.Workflow.Configuration;

namespace Obnevio.Workflow.Runtime
{
    class LogFileProcessor
    {
        /// <summary>
        /// Set only by the parameterless constructor and shared by all instances;
        /// RunLogProcessorTask reads it to find the processor executable and falls back to the
        /// domain base when it is empty.
        /// </summary>
        static string applicationBase; //path value to where service gets stored.

        readonly DirectoryInfo directoryToProcess;
        string fileFilter = "*.log";
        bool mergeLogs = true;
        /// <summary>
        /// MaxValue makes every file written before now count as expired, so unless a caller sets
        /// an earlier cutoff, deletion removes every eligible file whatever its age.
        /// </summary>
        DateTime expirationTime = DateTime.MaxValue;
        /// <summary>
        /// Length of a GUID in its hyphenated 8-4-4-4-12 form, the prefix that marks an overflow
        /// log.
        /// </summary>
        const int GuidStringLength = 36;
        /// <summary>
        /// Compared ignoring case, so 'Service.log' and 'service.log' both match; callers can add
        /// names through ActiveLogNames, which changes both the active and the dated-log tests.
        /// </summary>
        readonly HashSet<string> activeLogNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "activity errors.log",
            "communication.log",
            "subscriber_error.log",
            "error.log",
            "service.log",
            "subscriber service.log"
        };

        public LogFileProcessor()
        {
            try
            {
                // Without an entry assembly the directory stays null and ProcessLogs later returns
                // at once; a failure here is logged and leaves the same state.
                if (Assembly.GetEntryAssembly() != null)
                {
                    applicationBase = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
                    this.directoryToProcess = new DirectoryInfo(applicationBase + Path.DirectorySeparatorChar + "Logs");
                }
            }
            catch (Exception ex)
            {
                WfLog.HandleExceptionNoEvent(ex);
            }
        }

        public LogFileProcessor(string directory)
        {
            // The directory need not exist yet; ProcessLogs checks that before touching it.
            this.directoryToProcess = new DirectoryInfo(directory);
        }

        public bool MergeOverflowLogs
        {
            get { return this.mergeLogs; }
            set { this.mergeLogs = value; }
        }

        public DateTime LogExpirationTime
        {
            get { return this.expirationTime; }
            set { this.expirationTime = value; }
        }

        public string FileFilter
        {
            get { return this.fileFilter; }
            set { this.fileFilter = value; }
        }

        /// <summary>
        /// Specify the names of actively used log files, such as 'Service.log'.
        /// </summary>
        public HashSet<string> ActiveLogNames
        {
            get { return this.activeLogNames; }
        }

        public void ProcessLogs(bool compressLogs, bool deleteLogs = true)
        {
            try
            {
                if (this.directoryToProcess == null)
                {
                    WfLog.Trace("Logs folder not specified");
                    return;
                }

                if (!this.directoryToProcess.Exists)
                {
                    WfLog.Trace(string.Format("Logs folder does not exist: {0}", this.directoryToProcess.FullName));
                    return;
                }

                // The list is read once and passed to merge and then to compression; MergeLogFiles
                // may rebuild it in place to hold only dated logs, so swapping the two calls would
                // compress files that are then merged away.
                if (compressLogs)
                {
                    List<FileInfo> logsToProcess = new List<FileInfo>(this.directoryToProcess.GetFiles(this.FileFilter, SearchOption.AllDirectories));

                    // An empty list still goes through both steps, since CompressLogs also scans
                    // the SubscriberLogs folder whatever this list holds.
                    if (logsToProcess.Count == 0)
                    {
                        WfLog.Trace("No log files found to process.");
                    }

                    MergeLogFiles(logsToProcess);

                    CompressLogs(logsToProcess);
                }

                if (deleteLogs)
                {
                    // Listed again after compression, because compression deletes originals and
                    // creates zips, so the earlier list would name files that are gone.
                    List<FileInfo> logsToDelete = new List<FileInfo>(this.directoryToProcess.GetFiles(this.FileFilter, SearchOption.AllDirectories));
                    if (logsToDelete.Count > 0)
                    {
                        WfLog.Trace(string.Format("Processing {0} logs for deletion in {1}.", logsToDelete.Count, this.directoryToProcess.FullName));
                    }

                    // Zips made by compression are added so expired ones go with the logs;
                    // DeleteLogs still filters them by name and parent folder.
                    logsToDelete.AddRange(this.directoryToProcess.GetFiles("*.zip", SearchOption.AllDirectories));
                    DeleteLogs(logsToDelete);
                }
            }
            catch (Exception ex)
            {
                WfLog.HandleExceptionNoEvent(ex);
            }
        }

        void DeleteLogs(List<FileInfo> logs)
        {
            foreach (FileInfo logFile in logs)
            {
                try
                {
                    if (IsActiveLog(logFile.Name)) //skip any active log file
                        continue;

                    // With active logs already skipped, this only lets through names that match
                    // the dated pattern; overflow logs and other files are kept.
                    if (!(IsActiveLog(logFile.Name) || IsDatedLog(logFile.Name))) // skip any unknown log file
                        continue;

                    string parentDirName = logFile.Directory.Name.ToLowerInvariant();

                    bool deleteLog = false;

                    // Only files whose immediate parent folder is named logs, trace or errors, in
                    // any case, may be deleted; the same file in another folder is kept.
                    switch (parentDirName)
                    {
                        case "logs":
                        case "trace":
                        case "errors":
                            deleteLog = true;
                            break;
                    }

                    if (deleteLog && logFile.LastWriteTimeUtc < this.LogExpirationTime)
                    {
                        logFile.Delete();
                    }
                }
                catch (Exception ex)
                {
                    // A failure on one file is traced and the loop moves on to the next.
                    WfLog.Trace(ex);
                }
            }

            // Subscriber trace logs are in a different folder hierarchy 
            DeleteSubscriberTraceLogs();

            // Migration logs are in a different folder hierarchy 
            DeleteMigrationLogs();
        }

        /// <summary>
        /// Walks exactly two folder levels below SubscriberLogs and deletes expired files there
        /// that pass the trace-log name test; files at other depths are not touched, and each
        /// failed delete is traced on its own so the rest continue.
        /// </summary>
        private void DeleteSubscriberTraceLogs()
        {
            try
            {
                WFDirectoryInfo traceLogsDirInfo = new WFDirectoryInfo("SubscriberLogs");

                if (traceLogsDirInfo.Exists)
                {
                    {
                        // Traversal for each DB and each Subscription
                        foreach (WFDirectoryInfo subsOrDbsDirInfo in traceLogsDirInfo.GetDirectories())
                        {
                            foreach (WFDirectoryInfo subInOrDbInDirInfo in subsOrDbsDirInfo.GetDirectories())
                            {
                                foreach (WFFileInfo logFile in subInOrDbInDirInfo.GetFiles())
                                {
                                    if (logFile.LastModifiedTimeUtc < this.LogExpirationTime && IsValidSubscriberTraceLog(logFile))
                                    {
                                        try
                                        {
                                            logFile.Delete();
                                        }
                                        catch (Exception ex)
                                        {
                                            WfLog.Trace(ex);
                                        }
                                    }
                                }
                            }
                        }
                    };
                }
            }
            catch (Exception ex)
            {
                WfLog.Trace(ex);
            }
        }

        /// <summary>
        /// Trace logs are any .zip or .xml files with filenames like TaskIdInDb_TraceSubChunkId.
        /// </summary>
        bool IsValidSubscriberTraceLog(WFFileInfo logFile)
        {
            // The extension match ignores case; a name with two underscores splits into three
            // parts and fails, so '1_2_3.zip' is rejected, as is 'a_2.xml' because 'a' does not
            // parse.
            string logFileExtension = logFile.Extension;
            if (string.Equals(logFileExtension, ".zip", StringComparison.OrdinalIgnoreCase) || string.Equals(logFileExtension, ".xml", StringComparison.OrdinalIgnoreCase)) // only allow .zip or .xml files
            {
                string logName = logFile.Name;
                if (logName != null && logName.Contains("_"))
                {
                    string[] nameSplit = Path.GetFileNameWithoutExtension(logName).Split(new char[] { '_' });
                    // Both name parts, taken without the extension, must parse as long, so
                    // "12_34.zip" passes.
                    if (nameSplit.Length == 2 && long.TryParse(nameSplit[0], NumberStyles.Any, CultureInfo.InvariantCulture, out long taskIdInDb) && long.TryParse(nameSplit[1], NumberStyles.Any, CultureInfo.InvariantCulture, out var traceSubChunkId))
                        {
                            return true;
                        }    
                }
            }

            return false;
        }

        private void DeleteMigrationLogs()
        {
            try
            {
                WFDirectoryInfo migrationLogsDirInfo = new WFDirectoryInfo("MigrationLogs");

                if (migrationLogsDirInfo.Exists)
                {
                    {
                        // Traversal for each migration log folder
                        {
                            // Only files directly inside MigrationLogs are checked; its subfolders
                            // are not searched.
                            foreach (WFFileInfo logFile in migrationLogsDirInfo.GetFiles())
                            {
                                if (logFile.LastModifiedTimeUtc < this.LogExpirationTime && IsValidMigrationLog(logFile))
                                {
                                    try
                                    {
                                        logFile.Delete();
                                    }
                                    catch (Exception ex)
                                    {
                                        WfLog.Trace(ex);
                                    }
                                }
                            }
                        }

                    };
                }
            }
            catch (Exception ex)
            {
                WfLog.Trace(ex);
            }
        }

        /// <summary>
        /// Migration logs are any .wfx, .wfi, .xml, .log files with filenames like RuleName_Timestamp.ext, WfxInfo_Timestamp.ext, or WfiInfo_Timestamp.ext.
        /// </summary>
        bool IsValidMigrationLog(WFFileInfo logFile)
        {
            string logFileExtension = logFile.Extension;
            if (string.Equals(logFileExtension, ".wfx", StringComparison.OrdinalIgnoreCase) || string.Equals(logFileExtension, ".wfi", StringComparison.OrdinalIgnoreCase) || string.Equals(logFileExtension, ".xml", StringComparison.OrdinalIgnoreCase) || string.Equals(logFileExtension, ".log", StringComparison.OrdinalIgnoreCase)) // only allow these files
            {
               string logName = logFile.Name;
                // Only the name prefix is tested, ignoring case; the underscore and timestamp are
                // not checked, so 'RuleX.log' passes.
                if ((logName != null && logName.StartsWith("Rule", StringComparison.OrdinalIgnoreCase)) || logName.StartsWith("Wfx", StringComparison.OrdinalIgnoreCase) || logName.StartsWith("Wfi", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Compresses every listed non-active log, then handles the second-level folders under
        /// SubscriberLogs, which are not part of the list.
        /// </summary>
        void CompressLogs(List<FileInfo> logs)
        {
            foreach (FileInfo file in logs)
            {
                if (IsActiveLog(file.Name)) //skip any active log file
                    continue;

                CompressLog(file);
            }

            //iterate each subscription or database folder to find stale folders containing subscriber trace logs
            WFDirectoryInfo subscriberLogDirectoryInfo = new WFDirectoryInfo("SubscriberLogs");
            foreach (WFDirectoryInfo subParentDirInfo in subscriberLogDirectoryInfo.GetDirectories())
            {
                foreach (WFDirectoryInfo subInParentDirInfo in subParentDirInfo.GetDirectories()) //EACH ANY SUB OR DB
                {
                    // The newest modification time in the folder is found first so the newest file
                    // is left uncompressed: with files at t1 < t2 only the t1 file is compressed,
                    // and files tied with the newest time are also left.
                    DateTime lastMoveLogTimeUtcForDir = DateTime.MinValue;
                    foreach (WFFileInfo file in subInParentDirInfo.GetFiles())
                    {
                        if (lastMoveLogTimeUtcForDir < file.LastModifiedTimeUtc)
                        {
                            lastMoveLogTimeUtcForDir = file.LastModifiedTimeUtc;
                        }
                    }

                    foreach (WFFileInfo file in subInParentDirInfo.GetFiles())
                    {
                        // Files already ending in exactly '.zip' are skipped, so a compressed
                        // trace log is not compressed again.
                        if (file.Extension != ".zip" && file.LastModifiedTimeUtc < lastMoveLogTimeUtcForDir)
                        {
                            // The WF file reference is turned into a Windows path so the same
                            // CompressLog used for the main list can handle it.
                            CompressLog(new FileInfo(file.GetWindowsFileReference().WindowsPath));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When merging is on, the list is rebuilt to hold only each category's dated logs; active
        /// logs and files that are neither overflow nor dated drop out and so are not compressed
        /// later. When merging is off, the list is left as it was.
        /// </summary>
        void MergeLogFiles(List<FileInfo> logs)
        {
            if (this.MergeOverflowLogs)
            {
                Dictionary<string, LogCategory> categories = new Dictionary<string, LogCategory>();
                List<FileInfo> nonMatchingLogs = new List<FileInfo>();
                foreach (FileInfo file in logs)
                {
                    string name = file.Name;

                    if (IsActiveLog(name)) //skip any active log file
                        continue;

                    string normalized;
                    bool isDated = false;

                    // The overflow test runs before the dated test, and both run after the active
                    // skip, since 'service.log' itself would also pass IsDatedLog.
                    if (IsOverFlowLog(name))
                    {
                        // Drops the GUID prefix: a 36-character GUID followed by 'service.log'
                        // normalizes to 'service.log'.
                        normalized = name.Substring(LogFileProcessor.GuidStringLength);
                    }
                    else if (IsDatedLog(name))
                    {
                        //find the name pattern: Service.log.2022-06-29
                        int dotLocation = name.IndexOf('.');
                        // 'Service.log.X' gives 'Service' and then 'Service.log', so it groups
                        // with overflow logs whose suffix is 'Service.log'.
                        normalized = name.Substring(0, dotLocation);
                        normalized += ".log";
                        isDated = true;
                    }
                    else
                    {
                        nonMatchingLogs.Add(file);
                        continue;
                    }

                    LogCategory category;
                    if (!categories.TryGetValue(normalized, out category))
                    {
                        category = new LogCategory(normalized);
                        categories[normalized] = category;
                    }

                    if (isDated)
                    {
                        category.DatedLogs.Add(file);
                    }
                    else
                    {
                        category.OverflowLogs.Add(file);
                    }
                }

                logs.Clear();
                foreach (var category in categories)
                {
                    // A category with overflow logs but no dated log gets a new dated file name in
                    // the first overflow log's folder; the append in MergeLogs creates that file.
                    if (category.Value.DatedLogs.Count == 0 && category.Value.OverflowLogs.Count > 0)
                    {
                        string dateLog = string.Format("{0}.{1}", category.Key, DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                        dateLog = string.Format("{0} {1}", dateLog, ".log");
                        dateLog = Path.Combine(category.Value.OverflowLogs[0].DirectoryName, dateLog);
                        category.Value.DatedLogs.Add(new FileInfo(dateLog));
                    }

                    foreach (FileInfo sourceLog in category.Value.OverflowLogs)
                    {
                        // Every overflow log of a category is appended to its first dated log, in
                        // list order; any other dated logs in the category are left as they are.
                        MergeLogs(sourceLog, category.Value.DatedLogs[0]);
                    }

                    //add back reference
                    logs.AddRange(category.Value.DatedLogs);
                }
            }
        }

        /// <summary>
        /// Copies the whole source onto the end of the destination and deletes the source only
        /// after the copy finishes, so a failed merge leaves the source for a later run.
        /// </summary>
        private void MergeLogs(FileInfo sourceLog, FileInfo destinationLog)
        {
            try
            {
                // Sharing read, write and delete lets the source be opened while another writer
                // still holds it open.
                using (FileStream reader = new FileStream(sourceLog.FullName, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Write | FileShare.Delete))
                {
                    using (FileStream writer = new FileStream(destinationLog.FullName, FileMode.Append, FileAccess.Write, FileShare.Delete))
                    {
                        reader.CopyTo(writer);
                    }
                }

                sourceLog.Delete();
            }
            catch (Exception ex)
            {
                //best effort to merge logs. Trace exception without interrupting the others.
                ex.Data["SourceLog"] = sourceLog.FullName;
                ex.Data["DestinationLog"] = destinationLog.FullName;
                WfLog.Trace(ex);
            }
        }

        protected virtual bool IsActiveLog(string name)
        {
            // Exact name match against the shared set, ignoring case; subclasses may override the
            // rule.
            return this.activeLogNames.Contains(name);
        }

        protected virtual bool IsOverFlowLog(string name)
        {
            Guid result;

            // Needs more than 36 characters, so a bare GUID with nothing after it is not an
            // overflow log, and the first 36 characters must parse as a GUID.
            return !string.IsNullOrEmpty(name) && name.Length > LogFileProcessor.GuidStringLength && Guid.TryParse(name.Substring(0, LogFileProcessor.GuidStringLength), out result);
        }

        /// <summary>
        /// Find the name pattern: Service.log.2022-06-29
        /// </summary>
        protected virtual bool IsDatedLog(string name)
        {
            if (!string.IsNullOrEmpty(name))
            {
                // Uses the first dot, so 'Service.log' itself and 'Service.log.zip' also match;
                // callers skip active names first.
                int dotLocation = name.IndexOf('.');
                if (dotLocation != -1 )
                {
                    string activeLogName = name.Substring(0, dotLocation) + ".log";
                    return this.activeLogNames.Contains(activeLogName);
                }
            }

            return false;
        }

        /// <summary>
        /// Starts the processor executable from the application base with no visible window; with
        /// waitForExit the caller blocks until it ends, otherwise the running process is returned
        /// for the caller to handle.
        /// </summary>
        public static Process RunLogProcessorTask(string commandLine, bool waitForExit = true)
        {
            string baseFolder = LogFileProcessor.applicationBase;
            if (string.IsNullOrEmpty(LogFileProcessor.applicationBase))
            {
                baseFolder = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
            }
            string processorExe = Path.Combine(baseFolder, "Obnevio.Workflow.Activities.83.Processor.exe");
            WfLog.Trace(processorExe);
            WfLog.Trace(commandLine);
            Process process = Process.Start(new ProcessStartInfo(processorExe, commandLine) { CreateNoWindow = true, WindowStyle = ProcessWindowStyle.Hidden });
            if (waitForExit)
            {
                process.WaitForExit();
            }
            return process;
        }

        /// <summary>
        /// Success is judged only by a zip with the same base name existing after the processor
        /// exits, and only then is the original deleted; the zip path is returned even when
        /// compression failed, and null only when an exception escapes.
        /// </summary>
        protected virtual string CompressLog(FileInfo file)
        {
            try
            {
                string fileFullName = file.FullName;
                RunLogProcessorTask(string.Format("\"CompressLog:{0}\"", fileFullName), true);
                // ChangeExtension replaces only the last extension, so 'service.log' yields
                // 'service.zip'.
                string zippedLog = Path.ChangeExtension(fileFullName, "zip");
                if (File.Exists(zippedLog))
                {
                    try
                    {
                        WfLog.Trace(string.Format("Compressed log file: {0}", fileFullName));
                        file.Delete();
                    }
                    catch (Exception ex)
                    {
                        ex.Data["File"] = fileFullName;
                        WfLog.HandleException(ex);
                    }
                }
                else
                {
                    WfLog.Trace(string.Format("Log compression failed: {0}", fileFullName));
                }

                return zippedLog;
            }
            catch (Exception ex)
            {
                WfLog.HandleException(ex);
            }

            return null;
        }

        /// <summary>
        /// Groups the overflow and dated logs that share one normalized name, which CategoryType
        /// holds.
        /// </summary>
        private class LogCategory
        {
            public LogCategory(string categoryType)
            {
                this.CategoryType = categoryType;
                this.OverflowLogs = new List<FileInfo>();
                this.DatedLogs = new List<FileInfo>();
            }

            public List<FileInfo> OverflowLogs { get; set; }

            public List<FileInfo> DatedLogs { get; set; }

            public string CategoryType { get; set; }
        }
    }
}
