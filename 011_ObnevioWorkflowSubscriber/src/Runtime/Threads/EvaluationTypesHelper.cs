/*
 * Bit flags naming which condition kinds an evaluation covers, a constant that combines all three,
 * and the states an evaluation worker passes through.
 */
using System;

namespace Obnevio.Workflow.Subscriber.Runtime.Threads
{
    [Flags]
    public enum EvaluationTypes
    {
        None = 0x00,
        StartingRules = 0x01,
        WaitConditions = 0x02,
        ParentConditions = 0x04
    };

    /// <summary>
    /// Helper class for EvaluationTypes
    /// </summary>
    public static class EvaluationTypesHelper
    {
        /// <summary>
        /// Equals 0x07.
        /// </summary>
        public const EvaluationTypes All = EvaluationTypes.StartingRules | EvaluationTypes.WaitConditions | EvaluationTypes.ParentConditions;
    }

    public enum EvaulationWorkerState
    {
        Idle,
        Busy,
        Completed,
        PendingDestruction,
    }
}
