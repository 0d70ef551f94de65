using System;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>The root activity that resolves the bindings of its activities' conditions for task evaluation.</summary>
    public interface IConditionBindResolver
    {
    }

    /// <summary>A condition that cannot be evaluated yet, or (<see cref="CanNeverBeEvaluated"/>) ever.</summary>
    public class CannotBeEvaluatedException : Exception
    {
        public CannotBeEvaluatedException(string message, bool canNeverBeEvaluated) : base(message)
        {
            CanNeverBeEvaluated = canNeverBeEvaluated;
        }

        public bool CanNeverBeEvaluated { get; private set; }
    }
}
