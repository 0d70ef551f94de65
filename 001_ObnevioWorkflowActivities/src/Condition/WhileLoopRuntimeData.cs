/*
 * Per-run state of a repeating activity: the current iteration count, and a flag recording whether
 * the invalid-limit warning has already been shown. It is marked [Serializable].
 */
using System;
using Obnevio.Workflow;

namespace Obnevio.Workflow.Activities.Condition
{
    [Serializable]
    public class WhileLoopRuntimeData
    {
        private int iteration;
        private bool invalidLimitWarningShown;

        public int Iteration
        {
            get { return this.iteration; }
            set { this.iteration = value; }
        }

        public bool InvalidLimitWarningShown
        {
            get { return this.invalidLimitWarningShown; }
            set { this.invalidLimitWarningShown = value; }
        }
    }
}
