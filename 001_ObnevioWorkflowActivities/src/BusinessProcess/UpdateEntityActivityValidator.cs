using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow;
using System.ComponentModel.Design;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.ComponentModel.Compiler;
using System.Windows.Forms;
using Obnevio.Workflow.ComponentModel.BusinessProcess;

namespace Obnevio.Workflow.Activities.BusinessProcess
{
    /// <summary>
    /// Describes the design-time validation for activity proxies of type <see cref="UpdateEntityActivityProxy"/>.
    /// </summary>
    public class UpdateEntityActivityValidator : TokenValidatorBase
    {
        /// <summary>
        /// Validates the proxy whenever a validation is requested.
        /// </summary>
        /// <param name="context">Contextual information about the get validation request</param>
        public override void Validate(ValidationContext context)
        {
            base.Validate(context);
            UpdateEntityActivityProxy proxy = context.Proxy as UpdateEntityActivityProxy;
            // No options means nothing to check beyond the base validation.
            if (proxy == null || proxy.Options == null)
            {
                return;
            }

            UpdateEntityProxyOptions options = proxy.Options;
            // Token strings are checked only for the features that are turned on; a disabled
            // status or name is not validated.
            if (options.SetStatus)
            {
                this.ValidateTokenString(context, options.Status, ActivityWarnings.UpdateEntityActivity_Status);
            }
            
            if (options.UpdateProcessName)
            {
                this.ValidateTokenString(context, options.ProcessName, ActivityWarnings.UpdateEntityActivity_InstanceName);
            }
        }
    }
}
