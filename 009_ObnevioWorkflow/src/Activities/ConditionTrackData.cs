/*
 * Holds a serializable, read-only record of one condition's boolean result together with its name
 * and a trace string.
 */
using System;

namespace Obnevio.Workflow.Activities
{
    [Serializable]
    public class ConditionTrackData
    {
        bool result;
        public ConditionTrackData(bool result, string name, string trace)
        {
            this.result = result;
            this.name = name;
            this.trace = trace;
        }
        public bool Result { get { return result; } }

        string name;
        public string Name { get { return name; } }

        string trace;
        public string Trace { get { return trace; } }

    }
}
