using Obnevio.Connection;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Runtime.Options
{
    /// <summary>
    /// Boolean to determine whether the DLLs should be created with specifically SSL
    /// Important for BPMS
    /// </summary>
    internal class UseSSLOptionHandler : IOptionHandler
    {
        public void NotifyOptionValueChanged(WorkflowServerOptionType optionType, object newValue)
        {
            if (optionType == WorkflowServerOptionType.UseSSL)
            {
                if (newValue is bool)
                {
                    //If the value is true, we should create the APIs ONLY with SSL
                    if ((bool)newValue)
                    {
                        ConnectionManager.CreateWithSSL = true;
                    }
                    else
                    {
                        // Null rather than false means SSL is not enforced either way.
                        ConnectionManager.CreateWithSSL = null; //Create each DLL either way.
                    }
                }
            }
        }
    }
}
