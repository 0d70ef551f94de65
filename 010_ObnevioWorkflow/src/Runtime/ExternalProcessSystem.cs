/*
 * Records each helper process under its process id, together with how it was started, and lets
 * callers list or end them. All dictionary access is under a lock on the dictionary itself. Exited
 * processes are dropped only when the list is read, and an entry is removed before its process is
 * killed.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using Obnevio.Workflow.ComponentModel.DataContracts;

namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// Keeps the helper processes that workflow tasks start (WorkflowProcess.Start), so that
    /// administrators can list the running ones and end one of them.
    /// </summary>
    [DisplayName("External processes")]
    public sealed class ExternalProcessSystem : Subsystem
    {
        /// <summary>
        /// Keyed by process id, so a new process that reuses an id overwrites the old entry.
        /// </summary>
        private readonly Dictionary<int, KeyValuePair<Process, ExternalProcessData>> processes = new Dictionary<int, KeyValuePair<Process, ExternalProcessData>>();

        public void AddProcess(Process process, ProcessStartInfo startInfo, string description)
        {
            ExternalProcessData data = new ExternalProcessData { ProcessId = process.Id, FileName = startInfo.FileName, Arguments = startInfo.Arguments, Description = description, StartTime = process.StartTime };
            lock (this.processes)
            {
                this.processes[process.Id] = new KeyValuePair<Process, ExternalProcessData>(process, data);
            }
        }

        public List<ExternalProcessData> GetAllRunningProcesses()
        {
            List<ExternalProcessData> running = new List<ExternalProcessData>();
            lock (this.processes)
            {
                // The keys are copied so that entries can be removed inside the loop.
                foreach (int id in new List<int>(this.processes.Keys))
                {
                    if (this.processes[id].Key.HasExited)
                        this.processes.Remove(id);
                    else
                        running.Add(this.processes[id].Value);
                }
            }
            return running;
        }

        /// <summary>Ends the process of the id; only processes that the server started are ended.</summary>
        public void KillProcess(int processId)
        {
            KeyValuePair<Process, ExternalProcessData> entry;
            lock (this.processes)
            {
                // An id that was never recorded, or was already removed, throws instead of ending
                // anything.
                if (!this.processes.TryGetValue(processId, out entry))
                    throw WER.NewArgumentOutOfRangeException("processId");
                this.processes.Remove(processId);
            }
            // The kill runs outside the lock, and a process that already exited is skipped.
            if (!entry.Key.HasExited)
                entry.Key.Kill();
        }
    }
}
