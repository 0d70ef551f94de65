/*
 * Records which entry triggered a parent wait condition and when the record was made;
 * EvaluationTime is taken as the current UTC time at construction, and both values can be replaced
 * afterwards.
 */
using System;
using Obnevio.Workflow;
using Obnevio.Connection;
using System.Messaging;
using Obnevio.Serialization;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.Subscriber.Runtime
{
    /// <summary>
    /// Container item to cache  parent wait conditons
    /// </summary>
    internal class ParentConditionCacheItem
    {

        public ParentConditionCacheItem(int parentEntryId)
        {
            this.TriggerEntryId = parentEntryId;
            this.EvaluationTime = DateTimeOffset.UtcNow;
        }
        
        /// <summary>
        /// Time of evaluation
        /// </summary>
        public DateTimeOffset EvaluationTime { get; set; }

        /// <summary>
        /// Entry Id of trigger
        /// </summary>
        public int TriggerEntryId { get; set; }
    }
}
