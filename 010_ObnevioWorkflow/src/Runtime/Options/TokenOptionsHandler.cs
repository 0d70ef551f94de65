/*
 * Routes two token options to static flags on WorkflowTokenManager: one turns on double forward
 * slash escape processing, the other URL scheme escape protection.
 */
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Runtime.Options
{
    /// <summary>
    /// Implements the <see cref="IOptionHandler"/> to listen to changes to the option values for tokens
    /// </summary>
    internal class TokenOptionsHandler : IOptionHandler
    {
        public void NotifyOptionValueChanged(WorkflowServerOptionType optionType, object newValue)
        {
            if (optionType == WorkflowServerOptionType.ProcessDoubleSlashEscapesInTokens && (newValue is bool))
            {
                Activities.WorkflowTokenManager.PerformDoubleForwardSlashEscapeProcessing = (bool)newValue;
                // Returning here stops the double-slash option from reaching the URI scheme check
                // below; other option types change nothing.
                return;
            }

            if (optionType == WorkflowServerOptionType.ProcessUriSchemeProtectionInTokens)
            {
                Activities.WorkflowTokenManager.PerformUrlSchemeEscapeProtection = (bool)newValue;
            }
        }
    }
}
