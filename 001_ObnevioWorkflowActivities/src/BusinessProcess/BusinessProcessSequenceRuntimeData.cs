/*
 * Holds the per-run state of a business process root sequence: the created entity's ids, a start
 * time, and flags that show which task or child is outstanding. It is marked Serializable so it
 * can be stored with the activity's property values.
 */
using System;
using System.CodeDom;
using System.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.BusinessProcess
{

    [Serializable]
    public class BusinessProcessSequenceRuntimeData
    {
        /// <summary>
        /// Defaults to the UTC time at which the object was created.
        /// </summary>
        private DateTime startDate = DateTime.UtcNow;
        private long entityId;
        private long databaseId;
        private byte phase;
        /// <summary>
        /// True while the first child runs, so ProcessResults leaves closing to OnEvent.
        /// </summary>
        private bool childRunning;
        /// <summary>
        /// True while the completion update runs asynchronously, so OnEvent and Cancel wait for its
        /// result.
        /// </summary>
        private bool cancelTaskRunning;
        /// <summary>
        /// True from building the create request until its first successful result is handled.
        /// </summary>
        private bool initialTaskRun;
        public const Byte Initial_Phase = 1;
        public BusinessProcessSequenceRuntimeData()
        {
        }

        public DateTime StartDate
        {
            get
            {
                return this.startDate;
            }

            set
            {
                this.startDate = value;
            }
        }

        public long EntityId
        {
            get
            {
                return this.entityId;
            }

            set
            {
                this.entityId = value;
            }
        }

        public long DatabaseId
        {
            get
            {
                return this.databaseId;
            }

            set
            {
                this.databaseId = value;
            }
        }

        public byte Phase { get => phase; set => phase = value; }
        public bool InitialTaskRun { get => initialTaskRun; set => initialTaskRun = value; }
        public bool CancelTaskRunning { get => cancelTaskRunning; set => cancelTaskRunning = value; }
        public bool ChildRunning { get => childRunning; set => childRunning = value; }
    }
}
