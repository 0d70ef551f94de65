using Obnevio.Workflow.ComponentModel;
using Microsoft.Win32;

namespace Obnevio.Workflow.Runtime.Options
{
    /// <summary>
    /// Implements the <see cref="IOptionHandler"/> to listen to changes to the option values for Web Workflow.
    /// </summary>
    internal class WebWorkflowOptionHandler : IOptionHandler
    {
        /// <summary>
        /// The URL is written to the local machine registry, which requires write access there. Any
        /// failure, including a denied access, is logged with the new value attached and does not
        /// propagate.
        /// </summary>
        public void NotifyOptionValueChanged(WorkflowServerOptionType optionType, object newValue)
        {
            try
            {
                if (optionType == WorkflowServerOptionType.WebWorkflowUriBase)
                {
                    RegistryKey registryKey = Registry.LocalMachine.CreateSubKey("Software\\Obnevio\\Workflow\\Server");
                    if (registryKey != null)
                    {
                        // saving the url for web form task to use
                        registryKey.SetValue("WorkflowWebUrl", newValue);

                        // must close it after modifying
                        registryKey.Close();
                    }
                }
            }
            catch (System.Exception e)
            {
                e.Data["WebWorkflowUrl"] = newValue;
                WfLog.HandleException(e);
            }
        }
    }
}
