using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.IO;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Runtime.Systems.Tasks;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml;

namespace Obnevio.Workflow.Activities
{
   
    /// <summary>
    /// Runs a task in a separate helper process. Options, errors and environment data travel
    /// through temporary files, and the exit code decides whether the task is retried.
    /// </summary>
    public abstract class CallExternalProcessTaskExecutor : TaskExecutorBase<ITaskOptionsSerialize>
    {
        /// <summary>
        /// Holds the temporary files for one run. The Windows references live only until CleanUp,
        /// but the file objects stay usable afterwards for deletion and error reading.
        /// </summary>
        public class FileContext
        {
            public WindowsFileRef OptionsRef { get; set; }
            public WindowsFileRef ErrorRef { get; set; }
            public WindowsFileRef EnvOptionsRef { get; set; }

            public WFFileInfo OptionsFile { get; set; }
            public WFFileInfo ErrorFile { get; set; }
            public WFFileInfo EnvOptionsFile { get; set; }

            /// <summary>
            /// Passed to TaskResult.SetResult by the default SetResult.
            /// </summary>
            public Object Tag { get; set; }
        }

        protected abstract string ProcessorPath { get; }
        protected abstract int RetryExitCode { get; }

        protected abstract string CreateCommand(ITaskOptionsSerialize options, WFFileInfo optionsFile, WFFileInfo errorFile, FileContext context);
        protected abstract void InitializeTaskFiles(TaskExecutorContext status, ITaskOptionsSerialize options, FileContext context);

        /// <summary>
        /// Used as a string.Format pattern with the workflow id as argument {0}, so any other
        /// placeholder index throws a FormatException.
        /// </summary>
        protected virtual string StartExecuteStatus { get { return string.Empty; } }
        protected virtual string CompleteExecuteStatus { get { return string.Empty; } }

        protected virtual string OptionsFilePostfix { get { return "options"; } }
        protected virtual string ErrorFilePostfix { get { return "error"; } }
        protected virtual bool UseErrorFile { get { return true; } }
        protected virtual int WaitCompleteDuration { get { return 1000; } }
        protected virtual String TaskDescription { get { return string.Empty; } }

        /// <summary>
        /// This method creates a new process that runs the external processor module. The task's options are 
        /// passed through files, so that they do not appear on the process command line.
        /// </summary>
        protected override ITaskResult Execute(ITaskOptionsSerialize options, TaskExecutorContext status)
        {
            // Retry starts false and is only set to true by ProcessResult.
            TaskResult result = new TaskResult();
            result.Retry = false;

            FileContext fileContext = new FileContext();
            try
            {
                if (status != null)
                {
                    // Every use of status here sits behind this null check, except the cancel
                    // check in the wait loop and the trace calls in the catch and finally blocks.
                    status.Status = string.Format(StartExecuteStatus, status.WorkflowId);
                    WfLog.TraceVerbose(status.Status, status.WorkflowId);
                }

                // get the key and stash temp files
                InitializeTaskFiles(status, options, fileContext);

                // The references are taken before anything is written, so that the error file can
                // still be read by its Windows path after CleanUp has disposed them.
                fileContext.OptionsRef = fileContext.OptionsFile == null ? null : fileContext.OptionsFile.GetWindowsFileReference();
                fileContext.ErrorRef = fileContext.ErrorFile == null ? null : fileContext.ErrorFile.GetWindowsFileReference();
                fileContext.EnvOptionsRef = fileContext.EnvOptionsFile == null ? null : fileContext.EnvOptionsFile.GetWindowsFileReference();

                //options are passed by file, so that security variables do not go through the process command line
                // save the task's options as an xml file, with a key in the file name.
                try
                {
                    if (fileContext.OptionsFile != null)
                    {
                        using (Stream stream = fileContext.OptionsFile.OpenWrite())
                        {
                            XmlWriterSettings setting = new XmlWriterSettings();
                            setting.Indent = true;
                            setting.CheckCharacters = false;

                            using (XmlWriter writer = XmlWriter.Create(stream, setting))
                            {
                                // ProcessOptions may rewrite the options (for example by turning
                                // StoragePath into a Windows path), so it must run before
                                // WriteXml.
                                ProcessOptions(options, fileContext);
                                options.WriteXml(writer, null);
                            }
                        }
                    }

                    if (fileContext.EnvOptionsFile != null)
                    {
                        using (Stream stream = fileContext.EnvOptionsFile.OpenWrite())
                        {
                            XmlWriterSettings setting = new XmlWriterSettings();
                            setting.Indent = true;
                            setting.CheckCharacters = false;
                            using (XmlWriter writer = XmlWriter.Create(stream, setting))
                            {
                                WriteEnvironmentOptions(writer);
                            }
                        }
                    }

                    // create a process that will run the processor module
                    #region create process

                    // this is the command we will run
                    string command = CreateCommand(options, fileContext.OptionsFile, fileContext.ErrorFile, fileContext);

                    // set up the process that will run the command
                    ProcessStartInfo processInfo = new ProcessStartInfo(ProcessorPath, command) { CreateNoWindow = true, WindowStyle = ProcessWindowStyle.Hidden };

                    // start the process
                    Process process = WorkflowProcess.Start(processInfo, TaskDescription);

                    // wait for the process to complete, or to be cancelled
                    if (process != null)
                    {
                        // Polls every WaitCompleteDuration milliseconds so a cancel is noticed. On
                        // cancel the loop ends and the process is killed, so ProcessResult reads
                        // ExitCode only after it has exited, and the task is run again.
                        do
                        {
                        } while (!process.WaitForExit(WaitCompleteDuration) && !status.IsCanceled);
                        if (!process.HasExited)
                        {
                            result.Retry = true;
                            try
                            {
                                process.Kill();
                            }
                            catch (InvalidOperationException)
                            {
                                // the process exited before it could be killed
                            }
                            process.WaitForExit();
                        }
                    }

                    // process the result, recording an error if the process failed
                    ProcessResult(process, result, fileContext);


                    #endregion
                }
                finally
                {
                    // Disposes the Windows file references even if writing the files or starting
                    // the process throws.
                    CleanUp(fileContext);
                }

                if (status != null)
                {
                    status.Status = string.Format(CompleteExecuteStatus, status.WorkflowId);
                    WfLog.TraceVerbose(status.Status, status.WorkflowId);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one from the helper files, becomes a critical error on
                // the result instead of being rethrown.
                result.CriticalError = ex;
                WfLog.HandleException(ex);
                status.TraceMessage(ex.ToString());
            }
            finally
            {
                // clean up our temp file


                if (fileContext.OptionsFile != null)
                    fileContext.OptionsFile.MarkForDeletionSafe();

                if (fileContext.EnvOptionsFile!= null)
                    fileContext.EnvOptionsFile.MarkForDeletionSafe();

                // A leftover error file means the helper reported a failure. Its content always
                // ends as the critical error: the message and trace from an error element if there
                // is one, otherwise the raw file text.
                if (fileContext.ErrorFile != null && fileContext.ErrorFile.Exists)
                {
                    // see if we had an error getting the return profile
                    try
                    {
                        // The raw text is read first so it can be logged and used as the message
                        // when the XML has no error element or does not parse.
                        StringBuilder errorBuilder = new StringBuilder(File.ReadAllText(fileContext.ErrorRef.WindowsPath));
                        WfLog.TraceActivity(errorBuilder.ToString());
                        XmlReaderSettings setting = new XmlReaderSettings();
                        setting.IgnoreWhitespace = true;
                        setting.CheckCharacters = false;
                        using (XmlReader reader = XmlReader.Create(fileContext.ErrorRef.WindowsPath, setting))
                        {
                            if (reader.ReadToFollowing("error"))
                            {
                                reader.ReadStartElement("error");
                                InvalidOperationException ex = new InvalidOperationException(reader.ReadElementContentAsString());
                                // Expects the error element to hold two child elements, the
                                // message and then the trace.
                                ex.Data["Trace"] = reader.ReadElementContentAsString();
                                throw ex;
                            }
                        }
                        // Reached only when no error element was found; this throw is caught just
                        // below like the others.
                        throw new InvalidOperationException(errorBuilder.ToString());
                    }
                    catch (Exception cex)
                    {
                        //Catch invalid xml. Not always complete.
                        result.CriticalError = cex;
                    }
                    // The error file is marked for deletion only after it has been read.
                    fileContext.ErrorFile.MarkForDeletionSafe();
                    if (result.CriticalError != null)
                        status.TraceMessage(result.CriticalError.Message);
                }
            }

            return result;
        }

        protected virtual void WriteEnvironmentOptions(XmlWriter writer)
        {
            // Gathers every connection redirect across all keys into one flat list, so the helper
            // process gets the same connection mapping as this process.
            CallProcessEnviornmentOptions opts = new CallProcessEnviornmentOptions();
            opts.RedirectMaps = Obnevio.Connection.ConnectionManager.GetRedirectMaps();
            List<Obnevio.Connection.ConnectionRedirect> redirects = new List<Obnevio.Connection.ConnectionRedirect>();
            foreach (KeyValuePair<string, List<Obnevio.Connection.ConnectionRedirect>> row in Obnevio.Connection.ConnectionManager.GetAllRedirections())
            {
                foreach (Obnevio.Connection.ConnectionRedirect redirect in row.Value)
                {
                    redirects.Add(redirect);
                }
            }
            opts.ConnectionRedirects = redirects;
            opts.WriteXml(writer, null);
        }

        protected virtual void ProcessOptions(ITaskOptionsSerialize options, FileContext context)
        {
            
        }

        /// <summary>
        /// Sets the task result and requests a retry if the process could not be started or asked for one.
        /// </summary>
        /// <param name="process"></param>
        /// <param name="result"></param>
        /// <param name="context"></param>
        protected virtual void ProcessResult(Process process, TaskResult result, FileContext context)
        {
            SetResult(process, result, context);
            // A process that could not be started, or that exited with RetryExitCode, asks for a
            // retry. A null process therefore never reaches the ExitCode read.
            // The exit code is compared as the low byte that Unix keeps of it (-2 arrives as 254);
            // on Windows that is the code itself.
            if (process == null || (sbyte)process.ExitCode == RetryExitCode)
                result.Retry = true;
        }

        protected virtual void SetResult(Process process, TaskResult result, FileContext context)
        {
            result.SetResult(context.Tag);
        }

        protected virtual void CleanUp(FileContext context)
        {
            if (context.OptionsRef!= null)
                context.OptionsRef.Dispose();
            if (context.EnvOptionsRef != null)
                context.EnvOptionsRef.Dispose();
            if (context.ErrorRef != null)
                context.ErrorRef.Dispose();
        }
    }

    public enum ExternalProcessorProcess
    {
        DownloadEntry,
        ZipFiles,
        PDFFields,
        Data,
    }

    public interface IExternalProcessOptions
    {
        string StoragePath { get; set; }
    }

    /// <summary>
    /// Runs the shared processor executable, choosing the operation by the value of Process.
    /// </summary>
    public abstract class CallActivityProcessorTaskExecutor : CallExternalProcessTaskExecutor
    {
        protected abstract ExternalProcessorProcess Process { get; }

        protected override String StartExecuteStatus
        {
            get
            {
                return string.Format("Started Process: {0}", Process);
            }
        }
        protected override String CompleteExecuteStatus
        {
            get
            {
                return string.Format("Finished Process: {0}", Process);
            }
        }

        protected override string ProcessorPath
        {
            get
            {
                // GetEntryAssembly can be null when hosted from unmanaged code; the executable is
                // then looked up beside this assembly instead.
                var assembly = System.Reflection.Assembly.GetEntryAssembly();
                if (assembly == null)
                {
                    assembly = System.Reflection.Assembly.GetExecutingAssembly();
                }
                return Path.Combine(Path.GetDirectoryName(assembly.Location), "Obnevio.Workflow.Activities.83.Processor.exe");
            }
        }

        protected override string OptionsFilePostfix
        {
            get
            {
                return this.Process.ToString();
            }
        }

        /// <summary>
        /// Exit code -2 from the processor means the task should be retried.
        /// </summary>
        protected override int RetryExitCode { get { return -2; } }

        protected override string CreateCommand(ITaskOptionsSerialize options, WFFileInfo optionsFile, WFFileInfo errorFile, FileContext context)
        {
            // All three file objects must be set, or this throws. InitializeTaskFiles sets them
            // only when StoragePath is present.
            using(WindowsFileRef optionsRef = optionsFile.GetWindowsFileReference())
            using(WindowsFileRef errorRef = errorFile.GetWindowsFileReference())
            using (WindowsFileRef envOptionsRef = context.EnvOptionsFile.GetWindowsFileReference())
            {
                // Argument pairs as key then value, for example: processor "ZipFiles" option
                // "<path>" error "<path>" envopt "<path>".
                return ExternalCommandBuilder.CreateCommand(new[] { "processor", Process.ToString()
                    , ExternalCommandKey.OptionFile, optionsRef.WindowsPath
                    , ExternalCommandKey.ErrorFile, errorRef.WindowsPath
                    , ExternalCommandKey.EnvOptFile, envOptionsRef.WindowsPath
                });
            }
        }
        /// <summary>
        /// Does nothing unless the options carry a non-empty StoragePath, and then OptionsFile
        /// stays null.
        /// </summary>
        protected override void InitializeTaskFiles(TaskExecutorContext status, ITaskOptionsSerialize options, FileContext context)
        {
            IExternalProcessOptions actOpts = options as IExternalProcessOptions;
            if (actOpts != null)
            {
                String path = actOpts.StoragePath;
                if (!String.IsNullOrEmpty(path))
                {
                    WFDirectoryInfo pathInfo = new WFDirectoryInfo(path);
                    // A fresh GUID per run keeps the temporary files of runs in progress apart,
                    // for example "<guid>.ZipFiles", "<guid>.error" and "<guid>.envopt" at the
                    // storage root.
                    String key = Guid.NewGuid().ToString();
                    WFDirectoryInfo root = pathInfo.Root;
                    string optionsFile = Path.Combine(root.FullName, key + "." + OptionsFilePostfix);
                    string errorFile = Path.Combine(root.FullName, key + "." + ErrorFilePostfix);
                    string envOptionsFile = Path.Combine(root.FullName, key + ".envopt");

                    //options are passed by file, so that security variables do not go through the process command line
                    // save the task's options as an xml file, with a key in the file name.
                    context.OptionsFile = new WFFileInfo(optionsFile);
                    context.ErrorFile = new WFFileInfo(errorFile);
                    context.EnvOptionsFile = new WFFileInfo(envOptionsFile);
                }
            }
        }

        protected override void ProcessOptions(ITaskOptionsSerialize options, FileContext context)
        {
            IExternalProcessOptions actOpts = options as IExternalProcessOptions;
            if (actOpts != null)
            {
                // Replaces StoragePath with its Windows path so the helper process can resolve it
                // without the workflow path mapping.
                using (WindowsFileRef windowsRef = (new WFDirectoryInfo(actOpts.StoragePath).GetWindowsFileReference()))
                {
                    actOpts.StoragePath = windowsRef.WindowsPath;
                }
            }
            base.ProcessOptions(options, context);
        }
    }
}
