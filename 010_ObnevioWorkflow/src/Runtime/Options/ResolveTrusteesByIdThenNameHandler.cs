using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DirectoryServices;

namespace Obnevio.Workflow.Runtime.Options
{
    /// <summary>
    /// Implements the <see cref="IOptionHandler"/> to listen to changes to the option value for ResolveTrusteesByIdThenName
    /// </summary>
    internal class ResolveTrusteesByIdThenNameHandler : IOptionHandler
    {
        public void NotifyOptionValueChanged(WorkflowServerOptionType optionType, object newValue)
        {
            if (optionType == WorkflowServerOptionType.ResolveTrusteesByIdThenName)
            {   
                // This is a direct cast, so a null or non-bool value throws instead of being
                // ignored.
                WorkflowUserProvider.ResolveTrusteesByIDThenName = (bool)newValue;
            }
        }
    }
}
