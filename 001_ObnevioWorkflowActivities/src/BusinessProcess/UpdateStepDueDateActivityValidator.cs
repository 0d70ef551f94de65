using System.Workflow.ComponentModel;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.BusinessProcess;
using Obnevio.Workflow.Common;

namespace Obnevio.Workflow.Activities.BusinessProcess
{
    /// <summary>
    /// Validator for Update Due Date activity proxy.
    /// </summary>
    class UpdateStepDueDateActivityValidator : TokenValidatorBase
    {
        /// <summary>
        /// Validates the due date options of the proxy.
        /// </summary>
        /// <param name="context">ValidationContext providing parameters to validate.</param>
        public override void Validate(ValidationContext context)
        {
            base.Validate(context);

            // Only applies to the due date proxy; any other proxy, or one with no options, is left
            // to the base validation.
            UpdateStepDueDateActivityProxy proxy = context.Proxy as UpdateStepDueDateActivityProxy;
            if (proxy == null || proxy.Options == null)
            {
                return;
            }

            UpdateStepDueDateOptions options = proxy.Options;
 
            if (options.DueDate.Enabled)
            {
                // The inner "{0}" stays in the text, so the duration validator can put in the name
                // of each part, for example "Due Date - Days".
                Obnevio.Workflow.Activities.DurationValidator.Validate(this, context, options.DueDate.DueDate, string.Format("{0} - {1}", Resources.EntityStepActivity_DueDate, "{0}"));
            }
        }              
    }
}
