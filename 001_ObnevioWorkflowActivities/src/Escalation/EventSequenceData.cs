/*
 * Serializable holder for the per-run queue name that EventSequenceActivity stores in RuntimeData.
 * That name is used when subscribing, looking up the queue and deleting it.
 */
using System;

using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.Activities.Escalation
{
    [Serializable]
    internal class EventSequenceData
    {
        QueueName queueName;

        public EventSequenceData()
        {
        }

        public QueueName QueueName
        {
            get
            {
                return queueName;
            }
            set
            {
                queueName = value;
            }
        }

    } // class EventSequenceData
}
