/*
 * Contract for conditions that a queue subscribes to on repository entries. Conditions are created
 * from condition XML, linked to entries, cancelled, notified when satisfied or when an entry is
 * deleted, and retrieved per entry.
 */
namespace Obnevio.Workflow.ComponentModel
{
    using Obnevio.Workflow.Common;
    using Obnevio.Workflow.ComponentModel.DataContracts;
    using Obnevio.Workflow.Database;
    using System;
    using System.Collections.Generic;

    public interface ISubscriberConditionService
    {
        void Create(Guid queueId, int entryId, string repository, string conditionXml, int conditionHint, string activityName);

        long Create(Guid queueId, string conditionXml, string activityName, int primaryEntryId, Obnevio.Workflow.Runtime.SubscriberConditionType conditionType);

        /// <summary>
        /// Only the primary entry is required; the referenced and parent entries are nullable.
        /// </summary>
        void LinkEntriesToCondition(long conditionId, string repository, int primaryEntry, int? referencedEntry, int? parentEntry);

        void Cancel(long conditionId);

        bool NotifyConditionSatisfied(long conditionId, object data);

        bool NotifyEntryDeleted(int entryId, string repository, object data);

        IEnumerable<SubscriberCondition> RetrieveConditions(int entryId, string repository);

    }
}
