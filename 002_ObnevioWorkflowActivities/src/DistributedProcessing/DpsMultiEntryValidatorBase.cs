/*
 * Validator for multi-entry DPS activities. It adds no checks of its own and passes the whole
 * context to DpsValidatorBase.
 */
using Obnevio.Workflow.Activities.DistributedProcessing;

namespace Obnevio.Workflow.Activities.DistributedProcessing
{
    public class DpsMultiEntryValidatorBase : DpsValidatorBase
    {
        #region Methods
        /// <summary>
        /// Validates the specified context.
        /// </summary>
        /// <param name="context">The context.</param>
        public override void Validate(ValidationContext context)
        {
            base.Validate(context);
        }
        #endregion
    }


}
