/*
 * Checks the token strings of a duration setting on a workflow activity. The instance Validate
 * takes the duration from whichever of three proxy types the validation context holds, and returns
 * without checking anything for any other proxy. It then passes the duration to the static
 * Validate with a plain "{0}" format. That overload checks either the days, hours and minutes
 * fields or the specified date-time field, depending on UseSpecificDateTime.
 */
using Obnevio.Workflow.ComponentModel;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.Activities.Delay;
using Obnevio.Workflow.Activities.Escalation;
using Obnevio.Workflow.Activities.Deadline;
using System;

namespace Obnevio.Workflow.Activities
{
    public class DurationValidator : TokenValidatorBase
    {
        public override bool RequiresProfile()
        {
            return false;
        }

        public override void Validate(ValidationContext context)
        {
            base.Validate(context);

            DurationInformation duration;
            if (context.Proxy is AlternativeRoutingTimerProxy)
            {
                duration = ((AlternativeRoutingTimerProxy)context.Proxy).TimeoutDuration;
            }
            else if (context.Proxy is DelayActivityProxy)
            {
                duration = ((DelayActivityProxy)context.Proxy).Duration;
            }
            else if (context.Proxy is TimerEventActivityProxy)
            {
                duration = ((TimerEventActivityProxy)context.Proxy).InitialWait;
            }
            else
            {
                return;
            }

            DurationValidator.Validate(this, context, duration, "{0}");
        }

        /// <summary>
        /// Callers pass a format with a {0} placeholder for the field's display name, plus an
        /// optional isTokenValid callback that is passed through to every ValidateTokenString call.
        /// </summary>
        public static void Validate(
            TokenValidatorBase validator,
            ValidationContext context,
            DurationInformation duration,
            string format,
            Func<string, ValidationContext, bool> isTokenValid = null)
        {
            // Example: with format "{0}" and UseSpecificDateTime false, three checks run, labeled
            // with Duration_Days2, Duration_Hours2 and Duration_Minutes2, and SpecifiedDateTime is
            // not checked.
            if (!duration.UseSpecificDateTime)
            {
                ValidateTokenString(validator, context, duration.Days, string.Format(format, CommonWorkflowStrings.Duration_Days2), isTokenValid);
                ValidateTokenString(validator, context, duration.Hours, string.Format(format, CommonWorkflowStrings.Duration_Hours2), isTokenValid);
                ValidateTokenString(validator, context, duration.Minutes, string.Format(format, CommonWorkflowStrings.Duration_Minutes2), isTokenValid);
            }
            else
            {
                ValidateTokenString(validator, context, duration.SpecifiedDateTime, string.Format(format, CommonWorkflowStrings.DateTime), isTokenValid);
            }
        }
    }
}
