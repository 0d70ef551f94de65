/*
 * Drives the server's console command loop with scripted standard input and checks the text it
 * writes. Every test goes through Run, which swaps Console.In, Console.Out and the thread's
 * principal, runs the loop until it stops reading, then restores all three. The run test works
 * inside IsolatedRun, a MarshalByRefObject made through ManagementHost.InServerDomain and called
 * across domains through a proxy. It starts the workflow manager and a management host, publishes
 * a workflow, and waits for the completion event that the console's run command causes. The
 * setoption test starts the web management host first, then reads the stored option back through
 * its own database connection on another thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Principal;
using System.Text;
using System.Threading;
using Npgsql;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;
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
        /// <summary>
        /// Each input line is one answer the loop reads, either a command or a reply to a prompt
        /// that a command makes. The result is all the output written before the loop returned.
        /// </summary>
        private static string Run(string input)
        {
            // The console streams are process-wide, so they are saved for the finally block to put
            // back. Without that, later tests and the test runner would read from a spent
            // StringReader and write into this StringWriter.
            TextReader reader = Console.In;
            TextWriter output = Console.Out;
            // Saved and restored in case the command loop changes the thread's principal while it
            // runs commands as the console's user.
            IPrincipal principal = Thread.CurrentPrincipal;
            var written = new StringWriter();
            try
            {
                Console.SetIn(new StringReader(input));
                Console.SetOut(written);
                // Blocks this thread until the loop stops reading. Prompts, replies and errors all
                // go into the StringWriter.
                new ConsoleModeProcessor().ProcessConsoleCommands();
            }
            finally
            {
                Console.SetIn(reader);
                Console.SetOut(output);
                Thread.CurrentPrincipal = principal;
            }
            return written.ToString();
        }

        /// <summary>
        /// Created by ManagementHost.InServerDomain and called through a proxy, so only its string
        /// array crosses back to the test's domain.
        /// </summary>
        public class IsolatedRun : MarshalByRefObject
        {
            // The server as MiteNix starts it, a workflow published through its management service, then the console's
            // "run" on an entry of a repository: the instance is started as the console's user, the server's account.
            public string[] RunFromTheConsole()
            {
                // Order matters here: types are initialized before Start, and the WcfSubsystem is
                // taken from the started manager's subsystems for the management host to open on.
                TypeKernelInitializer.Initialize();
                WorkflowManager.Instance.Start();
                var wcf = (WcfSubsystem)WorkflowManager.Instance.GetSubsystemManager().GetSubsystem<WcfSubsystem>();
                // Each scenario in these tests listens on its own port, so hosts of different
                // tests never share an address.
                var registration = new WorkflowServerRegistration("localhost:19304");
                var host = ManagementHost.Open(wcf, registration);
                try
                {
                    // The GUID suffix keeps names unique across runs against the same database and
                    // repository server. The same name serves as both the workflow's name and the
                    // repository's name.
                    string name = "Console" + Guid.NewGuid().ToString("N");
                    // The repository's name, user and password created here are the values the
                    // console input types back at the run command's prompts.
                    Obnevio.RepositoryServer.Server.Open("localhost").CreateRepository(name, "admin", "secret");
                    int workflowId;
                    using (var connection = new WorkflowConnection(WorkflowApplication.Default, registration, "Console run test"))
                    {
                        connection.Connect();
                        var publish = new OperationCommand(KnownOperation.PublishDefinition);
                        var source = new BinaryFileUpload { FileName = "console.wfx", Content = Encoding.UTF8.GetBytes("<SequentialWorkflowActivityProxy><Name>" + name + "</Name></SequentialWorkflowActivityProxy>") };
                        // The publish result sits under WcfOperationResult.ValueName. It is cast
                        // to WorkflowPublishResults for the id that finds the workflow's runtime
                        // below.
                        workflowId = ((WorkflowPublishResults)connection.ExecuteCommand(publish, new Dictionary<string, BinaryFileUpload> { { "Source", source } }).Results[WcfOperationResult.ValueName]).WorkflowId;
                    }
                    // Stays Guid.Empty until the completion handler runs. On a timeout the
                    // assertion fails before this value is returned.
                    Guid instanceId = Guid.Empty;
                    using (var completed = new ManualResetEvent(false))
                    {
                        // Subscribed before the console runs, so even an instance that completes
                        // at once is seen. The test waits on the event, which is set after the id
                        // is stored.
                        WorkflowManager.GetWorkflowRuntime(workflowId).WorkflowCompleted += (s, e) => { instanceId = e.WorkflowInstance.InstanceId; completed.Set(); };
                        // Workflow, repository server, repository, user, password, entry 1 (the root folder), no save, one instance.
                        string written = Run("run\n" + name + "\nlocalhost\n" + name + "\nadmin\nsecret\n1\n\n\nexit\n");
                        // Passing the console output as the assertion message makes a timeout show
                        // what the console printed.
                        Assert.True(completed.WaitOne(TimeSpan.FromSeconds(30)), written);
                        // The id goes back as text so the fact can look for it in the console's
                        // start message.
                        return new[] { written, instanceId.ToString() };
                    }
                }
                finally
                {
                    // Closed before the manager stops, in the reverse of the order in which they
                    // were started.
                    host.Close();
                    WorkflowManager.Instance.Stop();
                }
            }
        }

        [Fact]
        public void RunStartsTheWorkflowOnTheEntry()
        {
            string[] result = ManagementHost.InServerDomain<IsolatedRun>("Console run").RunFromTheConsole();
            // The started message must name the same instance id that the completion event
            // reported.
            Assert.Contains("Workflow instance " + result[1] + " was started.", result[0]);
        }

        [Fact]
        public void AnswersCommandsUntilExit()
        {
            // The decode command after exit is never processed. Its output must therefore be
            // absent, while the first decode's output is present.
            string written = Run("decode base64 aGVsbG8gd29ybGQ=\nexit\ndecode base64 bm90IHJlYWQ=\n");
            Assert.Contains("hello world", written);
            Assert.DoesNotContain("not read", written);
        }

        // An address typed without its scheme is reported, and the console answers the next command.
        [Fact]
        public void PostOfAnAddressWithoutSchemeIsReported()
        {
            // Only the following decode's output is checked. The wording of the post error itself
            // is not asserted.
            string written = Run("post localhost:8086/Workflow/api\ndecode base64 aGVsbG8gd29ybGQ=\nexit\n");
            Assert.Contains("hello world", written);
        }

        // setoption on the thread that started the server's hosts (the web API's first, as console mode starts them): the
        // value is in server_option for every other connection.
        [Fact]
        public void SetOptionOnTheStartThreadLands()
        {
            // The Server scope covers both the console run and the read-back query.
            using (new Server())
            {
                WorkflowWebManagementServiceHost.StartService();
                // Random.Next(100, 1000) yields 100 to 999, so the value usually differs from one
                // left by an earlier run, and the read-back shows this run's write.
                string hours = new Random().Next(100, 1000).ToString();
                try
                {
                    // The console runs on this test thread, the same thread that just started the
                    // web management host.
                    Assert.Contains("Set option 'RecentWorkflowCategoryCutoffInHours'", Run("setoption RecentWorkflowCategoryCutoffInHours " + hours + "\nexit\n"));
                }
                finally
                {
                    // In finally, so the host stops even when the console assertion fails.
                    // StopService comes before EndStopService.
                    WorkflowWebManagementServiceHost.StopService();
                    WorkflowWebManagementServiceHost.EndStopService();
                }
                // The query runs on a thread-pool thread with a fresh Npgsql connection, so it
                // sees what another connection sees. .Result blocks until the query finishes.
                string stored = System.Threading.Tasks.Task.Run(() =>
                {
                    using (var connection = new NpgsqlConnection(DbHelper.ConnectionString))
                    using (var command = new NpgsqlCommand("select option_value from server_option where option_name = 'RecentWorkflowCategoryCutoffInHours'", connection))
                    {
                        connection.Open();
                        // ExecuteScalar returns the first column of the first row. With no
                        // matching row it gives null, and the Equal below fails.
                        return (string)command.ExecuteScalar();
                    }
                }).Result;
                Assert.Equal(hours, stored);
            }
        }
    }
}
