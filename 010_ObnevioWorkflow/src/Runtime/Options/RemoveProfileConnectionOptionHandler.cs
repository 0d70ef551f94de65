using Obnevio.Connection;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Runtime.Options
{
    /// <summary>
    /// Connection Manager has a property to remove the profile connection. 
    /// In addition, there is an option to remove system profile connection.
    /// The property should always be updated with the incoming option
    /// </summary>
    internal class RemoveProfileConnectionOptionHandler : IOptionHandler
    {
        /// <summary>
        /// True sets the flag and false clears it to null rather than false. A non-bool value
        /// leaves the current setting in place.
        /// </summary>
        public void NotifyOptionValueChanged(WorkflowServerOptionType optionType, object newValue)
        {
            if (optionType == WorkflowServerOptionType.RemoveProfileConnection)
            {
                if (newValue is bool)
                {
                    if ((bool) newValue)
                    {
                        ConnectionManager.RemoveProfileConnection = true;
                    }
                    else
                    {
                        ConnectionManager.RemoveProfileConnection = null;
                    }
                }
            }
        }
    }
}
