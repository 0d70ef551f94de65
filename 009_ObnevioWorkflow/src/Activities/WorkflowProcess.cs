using System.Diagnostics;

namespace Obnevio.Workflow.Activities
{
    /// <summary>
    /// Starts the helper processes that run workflow tasks outside the engine, hidden and without the
    /// shell, and traces which task each one runs for.
    /// </summary>
    public static class WorkflowProcess
    {
        /// <summary>Gives the started process, or null when no process was started.</summary>
        public static Process Start(ProcessStartInfo startInfo, string description)
        {
            startInfo.UseShellExecute = false;
            Process process = Process.Start(startInfo);
            if (process != null)
            {
                WfLog.TraceVerbose("Started process {0} ({1} {2}) for {3}", process.Id, startInfo.FileName, startInfo.Arguments, description);
                Runtime.ExternalProcessSystem processes = ServerApplication.GetSystem<Runtime.ExternalProcessSystem>();
                if (processes != null)
                    processes.AddProcess(process, startInfo, description);
            }
            return process;
        }
    }
}
