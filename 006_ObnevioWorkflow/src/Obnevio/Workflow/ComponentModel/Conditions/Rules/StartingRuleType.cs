using Obnevio.Workflow.ComponentModel.DataContracts;

namespace Obnevio.Workflow.ComponentModel.Conditions.Rules
{
    /// <summary>
    /// What starts a starting rule's workflow: a business process's start, a repository event that
    /// satisfies the rule's condition, or a schedule. The numbers are the server's
    /// <see cref="WorkflowStartType"/> of the same kind; the wizard names the condition and schedule
    /// kinds Condition and Schedule.
    /// </summary>
    public enum StartingRuleType
    {
        Unknown = 0,
        BusinessProcess = WorkflowStartType.User,
        StartWorkflowCondition = WorkflowStartType.EventedActivity,
        StartWorkflowSchedule = WorkflowStartType.Scheduled,
        Condition = StartWorkflowCondition,
        Schedule = StartWorkflowSchedule,
    }

    /// <summary>The repository event a condition starting rule reacts to.</summary>
    public enum ConditionStartingRuleTrigger
    {
        Unknown = 0,
        Creation,
        Change,
        Move,
        Copy,
        Deletion,
        Annotation,
        Signature,
    }

    /// <summary>
    /// Which entry a condition starting rule starts its workflow on: the entry of the event
    /// (Default, the root entry), its folder or a move's or copy's destination folder (CurrentEntry),
    /// a move's or copy's source folder (CurrentFolder), or the entry a copy was made from
    /// (OriginalEntry).
    /// </summary>
    public enum ConditionStartingRuleTarget
    {
        Default = 0,
        RootEntry = Default,
        CurrentEntry,
        CurrentFolder,
        OriginalEntry,
    }
}
