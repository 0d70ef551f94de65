/*
 * Validates an entity step's settings in the designer. After the base checks, it checks the
 * token-bearing texts of the step's options, the due-date duration, each participant's custom name
 * and role, and the reporting id. Each field is checked only when the option that uses it is
 * active. For example, the step name is checked only when the activity name is not used in its
 * place. Instruction and resolution texts also get a filter delegate that accepts a token only if
 * it is among the tokens available to this activity. Participants whose role is not a process role
 * of the root activity are reported at warning level.
 */
using System;
using System.Collections.Generic;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.Activities.BusinessProcess.UI;

namespace Obnevio.Workflow.Activities.BusinessProcess
{
    public class EntityStepActivityValidator : TokenValidatorBase
    {
        public override void Validate(ValidationContext context)
        {
            // The base checks run first, so they still apply when the proxy is not an entity step
            // proxy or has no options and the method returns early below.
            base.Validate(context);
            EntityStepActivityProxy proxy = context.Proxy as EntityStepActivityProxy;
            if (proxy == null || proxy.Options == null)
                return;

            EntityStepProxyOptions options = proxy.Options;
            // When the activity name serves as the step name, the stored StepName text is not
            // used, so it is not checked either.
            if (!options.ReportingOptions.UseActivityNameAsStepName)
                this.ValidateTokenString(context, options.ReportingOptions.StepName, Resources.EntityStepActivity_StepName);

            if (!string.IsNullOrEmpty(options.Instructions.Instructions))
                this.ValidateTokenString(context, options.Instructions.Instructions, Resources.EntityStepActivity_Instructions, IsAllowedInstructionToken);

            if (!string.IsNullOrEmpty(options.Instructions.Resolution))
            {
                // The label tells which resolution text failed: with a due date it uses the
                // "resolution before" summary, without one the plain resolution summary, each
                // shown after the instructions label.
                string displayName = string.Format("{0} - {1}", Resources.EntityStepActivity_Instructions,
                    options.DueDate.Enabled ? Summaries.EntityStepActivity_ResolutionBefore : Summaries.EntityStepActivity_Resolution);
                this.ValidateTokenString(context, options.Instructions.Resolution, displayName, IsAllowedResolutionToken);
            }

            // The overdue resolution is checked only when a due date is enabled, so text left
            // there with due dates turned off raises nothing.
            if (options.DueDate.Enabled && !string.IsNullOrEmpty(options.Instructions.OverDueResolution))
            {
                string displayName = string.Format("{0} - {1}", Resources.EntityStepActivity_Instructions,
                    Summaries.EntityStepActivity_ResolutionAfter);
                this.ValidateTokenString(context, options.Instructions.OverDueResolution, displayName, IsAllowedResolutionToken);
            }

            if (options.DueDate.Enabled)
                DurationValidator.Validate(this, context, options.DueDate.DueDate,
                    string.Format("{0} - {1}", Resources.EntityStepActivity_DueDate, "{0}"));

            // Built once before the loop, so the root activity's roles are gathered once per
            // validation rather than once per participant.
            HashSet<string> availableRoleNames = this.GetAvailableRoleNames(context);

            foreach (BusinessProcessParticipantProxy participant in options.Participants)
            {
                // Only participants looked up by name have their CustomTrusteeName checked; the
                // label pairs the participants heading with the role name.
                if (participant.Method == ParticipantLookupMethod.ByName)
                {
                    string displayName = string.Format("{0} - {1}", Resources.EntityStepActivity_Participants, participant.RoleName);
                    this.ValidateTokenString(context, participant.CustomTrusteeName, displayName);
                }

                // Every participant, whatever its lookup method, is checked against the role set;
                // the HashSet uses the default string comparer, so role names must match case
                // exactly.
                if (!availableRoleNames.Contains(participant.RoleName))
                    this.AddError(string.Format(ActivityWarnings.Validation_RoleDoesNotExist, participant.RoleName), context.Proxy, 
                        ErrorLevel.Warning, false);
            }

            // Only a fixed reporting id, one not regenerated on publish, is checked for tokens.
            if (!options.ReportingOptions.RegenerateReportingIdWhenPublished)
                this.ValidateTokenString(context, options.ReportingOptions.ReportingId, Resources.EntityStepActivity_ReportingId);
        }

        /// <summary>
        /// Collects the names of the process roles attached to the root activity. If the root
        /// activity is not an IAttachedPropertyContainer, the set stays empty and every participant
        /// gets the missing-role warning.
        /// </summary>
        private HashSet<string> GetAvailableRoleNames(ValidationContext context)
        {
            HashSet<string> roleNames = new HashSet<string>();
            IAttachedPropertyContainer attachedPropertyHandler = context.Proxy.RootActivity as IAttachedPropertyContainer;
            if (attachedPropertyHandler != null)
            {
                WorkflowProcessRoleCollection processroles = AttachedPropertyUtils.GetProcessRoles(attachedPropertyHandler, true);
                AttachedPropertyCollectionDesigner designer = attachedPropertyHandler.CreateDesigner(processroles);
                foreach (IAttachedProperty property in designer.Collection)
                {
                    // The explicit cast throws if the designer's collection holds an item that is
                    // not a WorkflowProcessRole.
                    WorkflowProcessRole processRole = (WorkflowProcessRole)property;
                    roleNames.Add(processRole.Name);
                }
            }
            return roleNames;
        }

        /// <summary>
        /// Token filter for the instructions text. The token must be among this activity's own
        /// available tokens, without children. A token belonging to this step itself passes only if
        /// IncludeSelfToken accepts it with true.
        /// </summary>
        private bool IsAllowedInstructionToken(string tokenName, ValidationContext context)
        {
            Token token;
            if (!this.IsAvailableToken(tokenName, context, false, out token))
                return false;

            if (token.ActivityName == context.Proxy.SafeName &&
                !EntityStepInstructionsEditControl.IncludeSelfToken(token, true))
                return false;
            return true;
        }

        /// <summary>
        /// Filter for resolution texts. It differs from IsAllowedInstructionToken in two ways: it
        /// also searches child activities' tokens, and it passes false to IncludeSelfToken.
        /// </summary>
        private bool IsAllowedResolutionToken(string tokenName, ValidationContext context)
        {
            Token token;
            if (!this.IsAvailableToken(tokenName, context, true, out token))
                return false;

            // A token counts as this step's own when its ActivityName equals the proxy's SafeName.
            if (token.ActivityName == context.Proxy.SafeName &&
                !EntityStepInstructionsEditControl.IncludeSelfToken(token, false))
                return false;
            return true;
        }

        /// <summary>
        /// Searches every token of every TokenData the token service returns and stops at the first
        /// one whose FullName matches, ignoring case.
        /// </summary>
        private bool IsAvailableToken(string tokenName, ValidationContext context, bool includeChildren, out Token token)
        {
            IProxyTokenService tokenService = context.Proxy.GetTokenService();
            TokenCollection allTokens = tokenService.RetrieveActivityTokens(context.Proxy, includeChildren);
            foreach (TokenData tokenData in allTokens)
            {
                foreach (Token t in tokenData.GetAllTokens())
                {
                    if (string.Equals(t.FullName, tokenName, StringComparison.OrdinalIgnoreCase))
                    {
                        token = t;
                        return true;
                    }
                }
            }
            // The out parameter must be assigned on every path, so it is null whenever no token
            // matches.
            token = null;
            return false;
        }
    }
}
