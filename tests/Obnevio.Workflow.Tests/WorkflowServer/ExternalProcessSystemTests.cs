/*
 * Checks that ExternalProcessSystem lists a process handed to it, with its description, and ends
 * it by id. The process then leaves the list, and a second kill of the same id throws
 * ArgumentOutOfRangeException.
 */
using System;
using System.Diagnostics;
using Obnevio.Workflow.Runtime;
using Xunit;

namespace Obnevio.Workflow.Tests.WorkflowServer
{
    // Administrators list the helper processes that tasks started and end one of them; other processes are not theirs to end.
    public class ExternalProcessSystemTests
    {
        [Fact]
        public void StartedProcessIsListedThenKilledAndUnknownIdsAreRefused()
        {
            var system = new ExternalProcessSystem();
            // A real child process alive for 30 seconds, long enough to be listed and killed.
            // Without a shell, sleep is looked up on the path.
            var info = new ProcessStartInfo("sleep", "30") { UseShellExecute = false };
            using (Process process = Process.Start(info))
            {
                system.AddProcess(process, info, "OCR task");
                Assert.Contains(system.GetAllRunningProcesses(), p => p.ProcessId == process.Id && p.Description == "OCR task");

                system.KillProcess(process.Id);
                Assert.True(process.WaitForExit(10000));
                Assert.Empty(system.GetAllRunningProcesses());
                // Once killed, the id is no longer known to the system.
                Assert.Throws<ArgumentOutOfRangeException>(() => system.KillProcess(process.Id));
            }
        }
    }
}
