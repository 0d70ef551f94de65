/*
 * Serializable runtime state for a script activity: the name of a queue used for callbacks and a
 * flag marking the script as long-running, which starts false.
 */
using System;

using Obnevio.RepositoryAccess;

using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Activities.Proxies;

namespace Obnevio.Workflow.Activities.Scripting
{
    [Serializable]
    public sealed class ScriptActivityRuntimeData
    {
        /// <summary>
        /// Each new instance gets a fresh queue name from QueueName.NewQueueName unless the setter
        /// replaces it.
        /// </summary>
        private QueueName callbackQueue = QueueName.NewQueueName();

        public QueueName CallbackQueue
        {
            get { return callbackQueue; }
            set { callbackQueue = value; }
        }

        private bool isLongRunning = false;

        public bool IsLongRunning
        {
            get { return isLongRunning; }
            set { isLongRunning = value; }
        }
    }
}
