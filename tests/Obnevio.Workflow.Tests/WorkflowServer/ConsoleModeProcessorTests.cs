using System;
using System.IO;
using Npgsql;
using Obnevio.Workflow.Database;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Runtime.Services;
using Obnevio.Workflow.Tests.Runtime;
using Xunit;

namespace Obnevio.Workflow.Tests.WorkflowServer
{
    // The server's console (MiteNix.exe -console) answers commands until exit.
    public class ConsoleModeProcessorTests
    {
        private static string Run(string input)
        {
            TextReader reader = Console.In;
            TextWriter output = Console.Out;
            var written = new StringWriter();
            try
            {
                Console.SetIn(new StringReader(input));
                Console.SetOut(written);
                new ConsoleModeProcessor().ProcessConsoleCommands();
            }
            finally
            {
                Console.SetIn(reader);
                Console.SetOut(output);
            }
            return written.ToString();
        }

        [Fact]
        public void AnswersCommandsUntilExit()
        {
            string written = Run("decode base64 aGVsbG8gd29ybGQ=\nexit\ndecode base64 bm90IHJlYWQ=\n");
            Assert.Contains("hello world", written);
            Assert.DoesNotContain("not read", written);
        }

        // setoption on the thread that started the server's hosts (the web API's first, as console mode starts them): the
        // value is in server_option for every other connection.
        [Fact]
        public void SetOptionOnTheStartThreadLands()
        {
            using (new Server())
            {
                WorkflowWebManagementServiceHost.StartService();
                string hours = new Random().Next(100, 1000).ToString();
                try
                {
                    Assert.Contains("Set option 'RecentWorkflowCategoryCutoffInHours'", Run("setoption RecentWorkflowCategoryCutoffInHours " + hours + "\nexit\n"));
                }
                finally
                {
                    WorkflowWebManagementServiceHost.StopService();
                    WorkflowWebManagementServiceHost.EndStopService();
                }
                string stored = System.Threading.Tasks.Task.Run(() =>
                {
                    using (var connection = new NpgsqlConnection(DbHelper.ConnectionString))
                    using (var command = new NpgsqlCommand("select option_value from server_option where option_name = 'RecentWorkflowCategoryCutoffInHours'", connection))
                    {
                        connection.Open();
                        return (string)command.ExecuteScalar();
                    }
                }).Result;
                Assert.Equal(hours, stored);
            }
        }
    }
}
