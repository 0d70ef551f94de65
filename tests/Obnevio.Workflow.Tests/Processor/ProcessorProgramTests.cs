/*
 * Starts the processor program as a separate process through LogFileProcessor and checks its log
 * commands: compressing a log, extracting an archived entry and printing an entry's details. It
 * also checks the exit codes for an unknown processor and for a missing option file. Each test
 * gets its own folder holding a ten-byte server.log, made in the constructor and removed in
 * Dispose, which xUnit calls after every test.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Runtime;
using Xunit;

namespace Obnevio.Workflow.Tests.Processor
{
    // The external processor program (003), started the way the server starts it (010's LogFileProcessor),
    // on logs and option files the tests make.
    public class ProcessorProgramTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance per test, so each test gets its own GUID-named folder.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "processor-" + Guid.NewGuid().ToString("N"));

        public ProcessorProgramTests()
        {
            Directory.CreateDirectory(dir);
            // "error one\n" is nine characters plus the newline, the 10 bytes the tests expect to
            // find in the archive.
            File.WriteAllText(Path.Combine(dir, "server.log"), "error one\n");
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// The exit code is cast to sbyte so a code seen only in its low byte still reads as
        /// negative: 253 becomes -3 and 255 becomes -1, while -3 and -1 stay as they are.
        /// </summary>
        static int Run(string commandLine)
        {
            using (Process process = LogFileProcessor.RunLogProcessorTask(commandLine, true))
                return (sbyte)process.ExitCode;
        }

        [Fact]
        public void CompressLogWritesTheLogIntoAZipBesideIt()
        {
            // The archive lands beside the log, named after it with a .zip extension.
            Assert.Equal(0, Run(string.Format("\"CompressLog:{0}\"", Path.Combine(dir, "server.log"))));
            using (ZipArchive zip = ZipFile.OpenRead(Path.Combine(dir, "server.zip")))
                Assert.Equal(10, zip.GetEntry("server.log").Length);
        }

        [Fact]
        public void ErrorLogExtractWritesTheEntryIntoTheFolder()
        {
            // The extract and print tests first build the archive the same way and ignore that
            // run's exit code.
            Run(string.Format("\"CompressLog:{0}\"", Path.Combine(dir, "server.log")));
            string target = Directory.CreateDirectory(Path.Combine(dir, "out")).FullName;
            Run(string.Format(@"""ErrorLogExtract:{0}"" ""{1}"" ""{2}""", Path.Combine(dir, "server.zip"), "server.log", target));
            Assert.Equal("error one\n", File.ReadAllText(Path.Combine(target, "server.log")));
        }

        [Fact]
        public void GetErrorLogPrintsTheEntryOfTheArchive()
        {
            Run(string.Format("\"CompressLog:{0}\"", Path.Combine(dir, "server.log")));
            // This run bypasses Run because its standard output must be read, and
            // RedirectStandardOutput requires UseShellExecute to be false.
            var start = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Obnevio.Workflow.Activities.83.Processor.exe"),
                string.Format("\"GetErrorLog:{0}\"", Path.Combine(dir, "server.zip"))) { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process process = Process.Start(start))
            {
                // ReadToEnd returns once the process closes its output; the third and fourth
                // comma-separated fields are the entry name and its 10-byte length.
                string[] fields = process.StandardOutput.ReadToEnd().Split(',');
                Assert.Equal(new[] { "server.log", "10" }, new[] { fields[2], fields[3] });
            }
        }

        [Fact]
        public void ProcessorRunsExitWithMinusThreeForAnUnknownProcessorAndMinusOneWithTheErrorOnFailure()
        {
            string error = Path.Combine(dir, "run.error");
            Assert.Equal(-3, Run(ExternalCommandBuilder.CreateCommand("processor", "Nothing", ExternalCommandKey.OptionFile, "x", ExternalCommandKey.ErrorFile, error)));
            // An unknown processor name gives -3 without writing the error file.
            Assert.False(File.Exists(error));

            Assert.Equal(-1, Run(ExternalCommandBuilder.CreateCommand("processor", ExternalProcessorProcess.ZipFiles.ToString(),
                ExternalCommandKey.OptionFile, Path.Combine(dir, "missing.ZipFiles"), ExternalCommandKey.ErrorFile, error)));
            // For a missing option file the exit code is -1, and the error file names the file
            // that was not found.
            Assert.Contains("missing.ZipFiles", File.ReadAllText(error));
        }
    }
}
