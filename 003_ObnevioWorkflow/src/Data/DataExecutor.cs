/*
 * Makes an in-process data executor, constructed with new DataTaskOptions, usable as an IProcess.
 */
using Obnevio.Workflow.Activities.Data.Runtime;

namespace Obnevio.Workflow.Data
{
    public class DataExecutor : InProcessDataExecutor, IProcess
    {
        public DataExecutor() : base(new DataTaskOptions()) { }
    }
}
