using System.Collections.Generic;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.ForEach;

namespace Obnevio.Workflow.Activities.ForEach
{
    /// <summary>
    /// Validates a ForEachValue component
    /// </summary>
    public class ForEachValueValidator : TokenValidatorBase
    {
        /// <summary>
        /// Connection not required to validate.
        /// </summary>
        /// <returns>A value indicating that the component does not require any profile connection.</returns>
        public override bool RequiresProfile()
        {
            return false;
        }

        /// <summary>
        /// Validates the specified context.
        /// </summary>
        /// <param name="context">The context to validate.</param>
        public override void Validate(ValidationContext context)
        {
            base.Validate(context);

            ForEachValueActivityProxy proxy = context.Proxy as ForEachValueActivityProxy;
            if (proxy == null)
            {
                return;
            }

            // The cast throws if Collection is not a List of strings, and a null collection throws
            // too.
            foreach (string s in (List<string>)proxy.Collection)
            {
                ValidateTokenString(context, s, Resources.ForEachValueActivity_Tokens_Name, null);
            }
        }
    }
}
