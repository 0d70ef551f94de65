/*
 * Design-time validation for the auto-reply activity: it warns when an enabled auto-reply reaches
 * an external audience with a blank external message that is not set to overwrite, naming the
 * assigned account if AssignTo is a valid address or a default target otherwise, and then checks
 * the dates, both messages and the account as token strings.
 */
using Obnevio.Workflow.Activities.Exchange.Runtime;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities;

namespace Obnevio.Workflow.Activities.Exchange.UI
{
    public class CreateAutoReplyValidator : TokenValidatorBase
    {
        public override void Validate(ValidationContext context)
        {
            base.Validate(context);
            CreateAutoReplyActivityProxy proxy = context.Proxy as CreateAutoReplyActivityProxy;
            if (proxy != null)
            {
                CreateAutoReplyOptions options = proxy.Options;
                if (options.AutoReplyState != OutOfOfficeState.Disabled &&
                    options.ExternalAudience != OutOfOfficeExternalAudience.None &&
                    !options.OverwriteMessage &&
                    string.IsNullOrWhiteSpace(options.ExternalReply))
                {
                    string msg = ActivityWarnings.AutoReply_EmptyExternal_Warning;
                    string targetMail;
                    // An AssignTo that IsValidEmail rejects falls back to the generic target text.
                    if (!CreateAutoReplyOptions.IsValidEmail(proxy.AssignTo))
                    {
                        targetMail = Obnevio.Workflow.Resources.AutoReply_Default_Target;
                    }
                    else
                    {
                        targetMail = string.Format(Obnevio.Workflow.Resources.AutoReply_Account_Target, proxy.AssignTo);
                    }
                    string warning = string.Format(msg, targetMail);
                    AddError(new MetadataValidationError(warning, proxy), context);
                }

                // These token checks run whether or not the warning above was added.
                ValidateTokenString(context, options.StartDateTime, ActivityWarnings.Start_DateTime);
                ValidateTokenString(context, options.EndDateTime, ActivityWarnings.End_DateTime);
                ValidateTokenString(context, options.InternalReply, ActivityWarnings.Internal_Message);
                ValidateTokenString(context, options.ExternalReply, ActivityWarnings.External_Message);

                ValidateTokenString(context, options.SmtpAddress, ActivityWarnings.Account);
            }
        }
    }
}
