/*
 * Holds console-mode settings: the workflow server name and connection version, defaulting to
 * localhost and RepositoryAccess102.
 */
using System;
using Obnevio.Connection;

namespace Obnevio.Workflow.Subscriber.Runtime
{
    public class ConsoleModeData
    {
        public ConsoleModeData()
        {
            WorkflowServer = "localhost";
            Version = LfsoVersion.RepositoryAccess102;
        }

        public string WorkflowServer { get; set; }
        public Obnevio.Connection.LfsoVersion Version { get; set; }

    }
}
