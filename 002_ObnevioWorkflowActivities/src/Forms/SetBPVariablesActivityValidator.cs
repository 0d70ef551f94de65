/*
 * Compile-time validator for the set-business-process-variables proxy. After the base checks, it
 * validates the tokens in the advanced query when that query is enabled, passing IsTokenValid as a
 * check that accepts DB.NULL. It then validates and synchronizes the selected form fields. A proxy
 * of any other type is skipped after the base validation.
 */
using System;
using System.Workflow.ComponentModel.Compiler;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Forms
{
    public class SetBPVariablesActivityValidator : FormsValidatorBase
    {
        public override void Validate(ValidationContext context)
        {
            base.Validate(context);

            var activity = context.Proxy as SetBPVariablesActivityProxy;
            IContainFieldValidationErrors fieldsHolder = activity;
            if (activity == null)
            {
                return;
            }

            // validate the adv. query
            if (activity.Query.Enabled)
            {
                this.ValidateTokenString(context, activity.Query.Value, Resources.StartFormProcessActivityProxy_Query, IsTokenValid);
            }

            // Validate and synchronize the form fields
            this.ValidateAndSynchronizeFormFields(context, activity, fieldsHolder);
        }
        /// <summary>
        /// Accepts only DB.NULL, in any letter case.
        /// </summary>
        protected bool IsTokenValid(string item1, ValidationContext context)
        {
            // Null tokens are accepted.
            return string.Equals(item1, "DB.NULL", StringComparison.OrdinalIgnoreCase);
        }
    }
}
