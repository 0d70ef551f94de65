/*
 * Abstract base for filter conditions that test a string; Enabled holds the on/off state, and each
 * subclass decides how EvaluteAgainst judges a value.
 */
using System.Runtime.InteropServices;

namespace Obnevio.Workflow.BusinessProcess.Filters
{
    [ComVisible(false)]
    public abstract class ConditionBase
    {
        protected ConditionBase()
        {
        }

        public bool Enabled { get; set; }

        public abstract bool EvaluteAgainst(string value, bool ignoreCase);
    }
}
