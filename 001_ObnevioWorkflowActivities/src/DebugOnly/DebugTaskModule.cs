/*
 * Runs the debug task by blocking its thread for a fixed wait and adding nothing to the results
 * list.
 */
using System.Collections.Generic;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.DebugOnly
{
    public sealed class DebugTaskModule : ObnevioTaskModuleImpl<DebugTaskOptions>
    {
        #region IObnevioTaskModule Implementation

        protected override void OnExecute(List<object> results)
        {
            // 600000 ms is 600 s, which is ten minutes.
            int waitTime = 600000;  //10 minutes
            System.Threading.Thread.Sleep(waitTime);
        }

        #endregion
    }
}
