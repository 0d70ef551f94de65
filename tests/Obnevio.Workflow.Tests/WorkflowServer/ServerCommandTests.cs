/*
 * Drives the administrator's server commands over a live management connection. A shared helper
 * starts a server with the WCF subsystem plus any extra subsystems a test needs, opens the
 * management host and a connection, runs the test's calls, and then closes the host. The timer
 * tests keep their TimerSystem outside that helper so it can always be stopped.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Operations;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Tests.Runtime;
using Xunit;

namespace Obnevio.Workflow.Tests.WorkflowServer
{
    // The administrator's server commands through the management API: a shell command, ending a process the server
    // started for a task, running a timer now.
    public class ServerCommandTests
    {
        /// <summary>
        /// Wraps the test's calls in a full setup: a server, a management host on port 19305 and a
        /// connected client. The host is closed in finally before the server is disposed.
        /// </summary>
        private static void Call(Action<WorkflowConnection> calls, params Subsystem[] systems)
        {
            var wcf = new WcfSubsystem(new DefaultCommunicationFactory(), new CustomCommunicationFactory());
            wcf.Create("wcfOperations");
            // The WCF subsystem is placed first, followed by the caller's subsystems, so that
            // every server here has the management transport.
            using (new Server(new Subsystem[] { wcf }.Concat(systems).ToArray()))
            {
                var registration = new WorkflowServerRegistration("localhost:19305");
                var host = ManagementHost.Open(wcf, registration);
                try
                {
                    using (var connection = new WorkflowConnection(WorkflowApplication.Default, registration, "Server command test"))
                    {
                        connection.Connect();
                        calls(connection);
                    }
                }
                finally
                {
                    host.Close();
                }
            }
        }

        [Fact]
        public void AShellCommandRunsAsTheServersAccountAndAnswersItsOutputAndExitCode()
        {
            Call(connection =>
            {
                var shell = new OperationCommand(KnownOperation.ExecuteShellCommand);
                // The script prints the user name, writes a line to standard error and exits with
                // code 3. This checks the exit code, the standard output and the error output all
                // at once.
                shell.SetParameter("Value", "id -un; echo problem >&2; exit 3");
                // The command's value pairs the exit code (Key) with the captured output (Value).
                // The expected text shows standard output followed by standard error.
                var answer = (KeyValuePair<int, string>)connection.ExecuteCommand(shell).Value;
                Assert.Equal(3, answer.Key);
                Assert.Equal(Environment.UserName + "\nproblem\n", answer.Value);
            });
        }

        [Fact]
        public void AProcessATaskStartedIsListedAndEnded()
        {
            Call(connection =>
            {
                // The process is started through WorkflowProcess with a description, and the
                // ExternalProcessSystem passed to Call is what lists it. Assert.Single fails if
                // any other process is listed.
                using (Process process = WorkflowProcess.Start(new ProcessStartInfo("sleep", "30"), "Zip task"))
                {
                    ExternalProcessData listed = Assert.Single(connection.TransferItems<ExternalProcessData>(new ItemData(KnownTransfer.RunningProcessInfo)));
                    Assert.Equal("Zip task", listed.Description);
                    var kill = new OperationCommand(KnownOperation.KillProcess);
                    kill.SetParameter(ParameterSet.IdParameter, listed.ProcessId);
                    connection.ExecuteCommand(kill);
                    // sleep 30 would run for 30 seconds, so an exit within 10 seconds shows that
                    // the kill command ended it.
                    Assert.True(process.WaitForExit(10000));
                }
            }, new ExternalProcessSystem());
        }

        [Fact]
        public void ATimerRunsWhenTriggered()
        {
            // Created outside Call so that the finally block can call NotifyStopping even when
            // Call throws.
            var timers = new TimerSystem();
            try
            {
                Call(connection =>
                {
                    var all = new ItemData(KnownTransfer.WorkflowServerTimerData);
                    WorkflowServerTimerData emails = connection.TransferItems<WorkflowServerTimerData>(all).Single(t => t.TimerType == WorkflowServerTimerType.TerminationEmails);
                    // The server skips a run within 55 seconds of the timer's last one, which an earlier test run on this database may have made.
                    TimeSpan skipped = (emails.LastRun ?? DateTime.MinValue).AddSeconds(56) - DateTime.UtcNow;
                    // For example, a LastRun 10 seconds ago gives 56 − 10 = 46 seconds of waiting.
                    // A null LastRun becomes DateTime.MinValue, which gives a negative span and no
                    // wait.
                    if (skipped > TimeSpan.Zero)
                        Thread.Sleep(skipped);
                    // Set one second back, so a LastRun written within the second before the
                    // trigger still passes the check below.
                    DateTime before = DateTime.UtcNow.AddSeconds(-1);
                    var trigger = new OperationCommand(KnownOperation.TriggerTimer);
                    trigger.SetParameter(ParameterSet.IdParameter, emails.TimerId);
                    connection.ExecuteCommand(trigger);
                    var one = new ItemData(KnownTransfer.WorkflowServerTimerData);
                    one.SetParameter(ParameterSet.IdParameter, emails.TimerId);
                    // The timer is read again by its id alone, and its LastRun must not be earlier
                    // than the trigger.
                    Assert.True(connection.TransferItems<WorkflowServerTimerData>(one).Single().LastRun >= before);
                }, timers);
            }
            finally
            {
                timers.NotifyStopping();
            }
        }

        // An older console gets the timer types it does not know as Unknown; the server's own timers keep their types.
        [Fact]
        public void AnOlderConsolesTimerListLeavesTheServersTimerTypes()
        {
            var timers = new TimerSystem();
            try
            {
                // This test has no WCF subsystem or connection; it asks the TimerSystem directly.
                using (new Server(timers))
                {
                    // Asked on behalf of client version LF10_2, the list must not show
                    // TerminationEmails. Asked with no version, it must show exactly one such
                    // timer.
                    Assert.DoesNotContain(timers.GetAllTimers(WcfClientVersion.LF10_2), t => t.TimerType == WorkflowServerTimerType.TerminationEmails);
                    Assert.Single(timers.GetAllTimers(), t => t.TimerType == WorkflowServerTimerType.TerminationEmails);
                }
            }
            finally
            {
                timers.NotifyStopping();
            }
        }
    }
}
