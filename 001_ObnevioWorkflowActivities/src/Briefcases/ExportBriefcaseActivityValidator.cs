/*
 * Validator for the export activity that adds no checks of its own and defers entirely to the base
 * validator.
 */
using Obnevio.Workflow.Activities.Briefcases.UI;

namespace Obnevio.Workflow.Activities.Briefcases
{
    public class ExportBriefcaseActivityValidator : LFValidatorBase
    {
        public override void Validate(ValidationContext context)
        {
            base.Validate(context);
        }
    }
}
