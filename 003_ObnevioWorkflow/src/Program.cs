/*
 * Command-line entry point for an external helper process. One-argument calls of the form
 * Name:path either compress a log into a zip or print facts about a zipped log, and three-argument
 * extract calls copy one entry out of a zip. Any other call picks an IProcess by its processor
 * argument, applies connection redirects from an optional envopt file, and runs it on the option
 * file. The result is reported through the exit code and, on failure, an optional XML error file.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Xml;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.ZipFiles.Runtime;
using Obnevio.Workflow.ComponentModel.IO;
using Obnevio.Workflow.Data;
using Obnevio.Workflow.DocumentProcessor;
using Obnevio.Workflow.Pdf;
using Obnevio.Workflow.Zip;
using Obnevio.Serialization;
using Obnevio.Connection;

namespace Obnevio.Workflow
{
    class Program
    {
        /// <summary>
        /// Main returns void, so when DoProcess returns normally the exit code is whatever it left
        /// in Environment.ExitCode: 0 for success or an early return, -1 for failure, -2 for a
        /// retry request and -3 for an unknown processor.
        /// </summary>
        static void Main(string[] args)
        {
            DoProcess(args);
        }
        /// <summary>
        /// Processes the processor command line arguments and calls the IProcess to be executed.
        /// </summary>
        /// <param name="args"></param>
        static void DoProcess(string[] args)
        {
            // see if this call is to compress the log
            if (args.Length == 1
                && args[0].Contains("CompressLog"))
            {
                // Any failure in this command is swallowed, and the process still ends with exit
                // code 0.
                try
                {
                    // Everything after the first colon is the path, so a drive letter survives:
                    // CompressLog:C:\logs\run.log yields C:\logs\run.log.
                    string errorLog = args[0].Substring(args[0].IndexOf(':') + 1);
                    CompressToZipArchive(errorLog);
                }
                catch
                {
                }
                return;
            }

            // see if this call is to fetch the error log
            if (args.Length == 1
                && args[0].Contains("GetErrorLog"))
            {
                // If the archive or its .log entry cannot be read, nothing is written to the
                // console and the exit code stays 0.
                try
                {
                    string archiveFullName = args[0].Substring(args[0].IndexOf(':') + 1);
                    WriteErrorLogToConsole(archiveFullName);
                }
                catch
                {
                }
                return;
            }

            // see if this call is to extract the error log
            if (args.Length == 3
                && (args[0].Contains("ErrorLogExtract")
                    || args[0].Contains("SubscriberTraceFileExtract")))
            {
                try
                {
                    string zipArchiveFullName = args[0].Substring(args[0].IndexOf(':') + 1);
                    string zipEntryName = args[1];
                    string path = args[2];
                    // Windows argument parsing turns a quoted directory ending in a backslash,
                    // such as "C:\out\", into C:\out" with a stray quote, so the quote is dropped
                    // before the path is combined with the entry name.
                    if (path.EndsWith("\""))
                    {
                        path = path.Substring(0, path.Length -1);
                    }
                    Extract(zipArchiveFullName, zipEntryName, path);
                }
                catch { }
                return;
            }

            // Fewer than three arguments match no command and end the process quietly with exit
            // code 0.
            if (args.Length < 3)
            {
                return;
            }

            ExternalCommandBuilder builder = new ExternalCommandBuilder(args);

            string processor = builder.GetArg("processor");
            ExternalProcessorProcess procType;
            // Matching ignores case, so downloadentry selects DownloadEntry; a name that does not
            // parse skips everything and sets exit code -3.
            if (Enum.TryParse(processor, true, out procType))
            {
                IProcess processExecutor = null;
                switch (procType)
                {
                    case ExternalProcessorProcess.DownloadEntry:
                        {
                            processExecutor = new DownloadEntryExporter();
                            break;
                        }
                    case ExternalProcessorProcess.ZipFiles:
                        {
                            processExecutor = new ZipFileHandler();
                            break;
                        }
                    case ExternalProcessorProcess.PDFFields:
                        {
                            processExecutor = new ProcessPDF();
                            break;
                        }
                    case ExternalProcessorProcess.Data:
                        {
                            processExecutor = new DataExecutor();
                            break;
                        }
                    default:
                        {
                            // This is reached outside any try block, so the exception ends the
                            // process instead of producing an error file.
                            throw new ArgumentNullException(procType.ToString());
                        }
                }

                string optionBinaryFile = builder.GetArg("option");
                string errorBinaryFile = builder.GetArg("error");

                // Not being used.
                string traceExternalFile = builder.GetArg("trace");

                string envOptBinaryFile = builder.GetArg("envopt");
                // Redirects are applied before Execute so they are in place when the processor
                // runs; any failure reading or applying them is ignored, and the processor runs
                // anyway, possibly with only some redirects set.
                try
                {
                    if (!String.IsNullOrEmpty(envOptBinaryFile))
                    {
                        CallProcessEnviornmentOptions redirect = new CallProcessEnviornmentOptions();
                        string contents = File.ReadAllText(envOptBinaryFile);
                        redirect.LoadXml(contents, null, null);

                        foreach (var item in redirect.ConnectionRedirects)
                        {
                            ConnectionManager.SetRedirection(item);
                        }

                        foreach (var item in redirect.RedirectMaps)
                        {
                            ConnectionManager.SetRedirection(item.Key, item.Value);
                        }
                    }
                }
                catch
                { }

                try
                {
                    processExecutor.Execute(optionBinaryFile);
                    // The exporter swallows a repository error on its retry list and only sets
                    // ShouldRetry, so a normal return can ask for a retry too.
                    if (processExecutor.ShouldRetry)
                    {
                        // Exit code -2 marks a retry request; a plain success leaves it at 0.
                        Environment.ExitCode = -2;
                    }
                }
                catch (Exception e)
                {
                    // Replacing e means the message and full text written below come from the
                    // LFSOException wrapper.
                    if (LFSOException.IsLFSOException(e))
                    {
                        // write lfso code
                        e = new LFSOException(e);
                    }

                    // Written as an error element holding message and fullmessage, the latter from
                    // e.ToString(); without an error argument the failure shows only in the exit
                    // code.
                    if (!String.IsNullOrEmpty(errorBinaryFile))
                    {
                        // write error message to error binary file
                        XmlWriterSettings errorSettings = new XmlWriterSettings();
                        errorSettings.CheckCharacters = false;
                        errorSettings.Indent = true;
                        using (XmlWriter writer = XmlWriter.Create(errorBinaryFile, errorSettings))
                        {
                            writer.WriteStartElement("error");
                            writer.WriteElementString("message", e.Message);
                            writer.WriteElementString("fullmessage", e.ToString());
                            writer.WriteEndElement();
                        }
                    }

                    // A retry request still wins over failure, giving -2 instead of -1 when the
                    // processor set ShouldRetry before throwing.
                    if (processExecutor != null && processExecutor.ShouldRetry)
                    {
                        Environment.ExitCode = -2;
                    }
                    else
                    {
                        Environment.ExitCode = -1;
                    }
                }
            }
            else
            {
                Environment.ExitCode = -3;
            }
        }

        /// <summary>
        /// Prints archive creation ticks, entry last-write ticks, entry name and entry length, with
        /// both times in UTC and the length as the uncompressed size. The entry looked up is the
        /// archive's own name with a .log extension, so run.zip must hold run.log; if it does not,
        /// GetEntry returns null and the next lines throw.
        /// </summary>
        private static void WriteErrorLogToConsole(string errorLogArchiveFullName)
        {
            FileInfo errorLogArchiveFileInfo = new FileInfo(errorLogArchiveFullName);
            using (ZipArchive errorLogArchive = ZipFile.OpenRead(errorLogArchiveFullName))
            {
                ZipArchiveEntry entry = errorLogArchive.GetEntry(System.IO.Path.ChangeExtension(errorLogArchiveFileInfo.Name, "log"));
                var archiveCreationTimeUtcTicks = errorLogArchiveFileInfo.CreationTimeUtc.Ticks;
                var entryLastWriteTtimeUtcTicks = entry.LastWriteTime.ToUniversalTime().Ticks;
                string entryName = entry.Name;
                var entryLength = entry.Length;
                Console.Write($"{archiveCreationTimeUtcTicks},{entryLastWriteTtimeUtcTicks},{entryName},{entryLength}");
            }
        }

        /// <summary>
        /// C:\logs\run.log is written into C:\logs\run.zip under the entry name run.log, and
        /// AddFile creates the archive when it does not exist yet. AddFile records failures in the
        /// builder's Error instead of throwing, so this method reports none.
        /// </summary>
        private static void CompressToZipArchive(string fullName)
        {
            string zipArchive = System.IO.Path.ChangeExtension(fullName, "zip");
            var builder = new ZipFileBuilder(zipArchive);
            builder.AddFile(new FileInfo(fullName));
        }

        /// <summary>
        /// The entry is extracted under its own name. An existing file is overwritten.
        /// </summary>
        private static void Extract(string zipArchiveFullName, string zipEntryName, string destDirFullName)
        {
            using (ZipArchive errorLogArchive = ZipFile.OpenRead(zipArchiveFullName))
            {
                ZipArchiveEntry entry = errorLogArchive.GetEntry(zipEntryName);
                // Only the entry's file name is used, so an entry stored as logs/run.log lands
                // directly in the destination directory; a missing entry makes GetEntry return
                // null and this line throw.
                string destinationFileFullName = System.IO.Path.Combine(destDirFullName, entry.Name);
                entry.ExtractToFile(destinationFileFullName, true);
            }
        }
    }
}
