using Obnevio.Connection;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Runtime.Options
{
    /// <summary>
    /// Connection Manager has a property to remove the system profile connection
    /// Whenever the incoming option is updated, it should take care of everything
    /// </summary>
    internal class RemoveCommonProfilesOptionHandler : IOptionHandler
    {
        /// <summary>
        /// Only a bool value is copied into the flag. Any other type leaves the current setting
        /// unchanged.
        /// </summary>
        public void NotifyOptionValueChanged(WorkflowServerOptionType optionType, object newValue)
        {
            if (optionType == WorkflowServerOptionType.RemoveSystemProfiles)
            {
                if (newValue is bool)
                {
                    ConnectionManager.RemoveSystemProfiles = (bool)newValue;
                }
            }
        }
    }
}
