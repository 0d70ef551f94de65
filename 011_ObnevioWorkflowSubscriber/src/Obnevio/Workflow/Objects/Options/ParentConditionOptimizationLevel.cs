using System;

namespace Obnevio.Workflow.Objects.Options
{
    /// <summary>
    /// How the subscriber saves work on parent conditions: any level but None skips a folder's
    /// events that arrived before the folder's last evaluation.
    /// </summary>
    [Flags]
    public enum ParentConditionOptimizationLevel
    {
        /// <summary>Every event is evaluated.</summary>
        None = 0,
        /// <summary>An evaluation that satisfied a condition is not remembered.</summary>
        SkipRuleAfterMatch = 1,
    }
}
