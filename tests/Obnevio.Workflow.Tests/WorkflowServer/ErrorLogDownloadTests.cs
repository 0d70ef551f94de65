using System;
using System.IO;
using System.Text;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Operations;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Tests.Runtime;
using Xunit;

namespace Obnevio.Workflow.Tests.WorkflowServer
{
    // The diagnostics' error-log download through the management API: a log of the server's Logs\Errors folder that its
    // log processing has zipped is extracted by the external processor, and the download holds the log's text although
    // the extracted copy is deleted before the download is sent.
    public class ErrorLogDownloadTests
    {
        [Fact]
        public void AZippedErrorLogIsDownloaded()
        {
            string logs = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");
            // A dated error log, as the server names them.
            string name = "error." + Guid.NewGuid().ToString("N") + ".log";
            string log = Path.Combine(Directory.CreateDirectory(Path.Combine(logs, "Errors")).FullName, name);
            File.WriteAllText(log, "an error of the server\n");
            new LogFileProcessor(logs).ProcessLogs(true, false);
            Assert.False(File.Exists(log));
            try
            {
                var wcf = new WcfSubsystem(new DefaultCommunicationFactory(), new CustomCommunicationFactory());
                wcf.Create("wcfOperations");
                using (new Server(wcf))
                {
                    var registration = new WorkflowServerRegistration("localhost:19302");
                    var host = ManagementHost.Open(wcf, registration);
                    try
                    {
                        using (var connection = new WorkflowConnection(WorkflowApplication.Default, registration, "Error log test"))
                        {
                            connection.Connect();
                            var data = new ItemData(KnownTransfer.ErrorLog);
                            data.SetParameter("Name", name);
                            TransferData download = connection.Transfer(data);
                            Assert.Equal(name, download.FileName);
                            Assert.Equal("an error of the server\n", Encoding.UTF8.GetString(download.Content));
                        }
                    }
                    finally
                    {
                        host.Close();
                    }
                }
            }
            finally
            {
                File.Delete(Path.ChangeExtension(log, "zip"));
            }
        }
    }
}
