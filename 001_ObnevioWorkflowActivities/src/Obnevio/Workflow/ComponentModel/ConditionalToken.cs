using System;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>A token value that is worked out each time the token is read (its text is the result of <see cref="Evaluate"/>).</summary>
    [Serializable]
    public abstract class ConditionalToken
    {
        public abstract bool Evaluate();

        public override string ToString()
        {
            return Evaluate().ToString();
        }
    }
}
