/*
 * Extends the base data-activity validation for the update proxy. For each update column, it
 * checks the value's token string with IsTokenValid and reports errors under the UpdateColumns
 * display name.
 */
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Data
{
    public class UpdateDataActivityValidator : DataActivityValidator
    {
        public override void Validate(ValidationContext context)
        {
            base.Validate(context);

            // For any other proxy type, only the base checks run.
            UpdateDataActivityProxy proxy = context.Proxy as UpdateDataActivityProxy;
            if (proxy == null)
                return;

            foreach (Project.Data.Criterion crit in proxy.UpdateColumns)
            {
                ValidateTokenString(context, crit.Value, Resources.UpdateDataActivity_UpdateColumns_Name, IsTokenValid);
            }

        }
    }
}
