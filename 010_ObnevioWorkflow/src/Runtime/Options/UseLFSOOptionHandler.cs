using Obnevio.Connection;
using Obnevio.Workflow.ComponentModel;
using System;

namespace Obnevio.Workflow.Runtime.Options
{
    /// <summary>
    /// Handler for the boolean value of whether Workflow Server uses LFSO or LFSO.V3
    /// </summary>
    internal class UseLFSOOptionHandler : IOptionHandler
    {
        /// <summary>
        /// This handles every option type, not just its own. Whatever value arrives is converted,
        /// so an unrelated option can change the default version. Failed conversions are logged and
        /// leave the version unchanged.
        /// </summary>
        public void NotifyOptionValueChanged(WorkflowServerOptionType optionType, object newValue)
        {
            try
            {
                ConnectionInfo.DefaultLFSOVersion = (Convert.ToBoolean(newValue) ? LfsoVersion.Lfso90 : LfsoVersion.RepositoryAccess104);
            }
            catch (Exception e)
            {
                WfLog.HandleException(e);
            }
        }
    }
}
