using System;
using System.Collections.ObjectModel;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.InvokeWorkflow
{
    /// <summary>
    /// Validator for the InvokeWorkflowActivity.
    /// </summary>
    public class InvokeWorkflowValidator : TokenValidatorBase
    {
        /// <summary>
        /// Validates the specified context.
        /// </summary>
        /// <param name="context">The context.</param>
        public override void Validate(ValidationContext context)
        {
            base.Validate(context);

            // make sure the proxy is valid
            InvokeWorkflowActivityProxy proxy = context.Proxy as InvokeWorkflowActivityProxy;
            if (proxy == null)
            {
                return;
            }

            // When no workflow is chosen, only the base token checks run.
            if (proxy.Workflow != null)
            {
                base.SetAction(context.Form, MetadataType.Workflow, proxy.Workflow.WorkflowName);

                // If user wants to invoke a particular workflow on the current server, we don't need
                // to validate the workflow since we already know if the workflow exists or not (we are
                // authoring it!)
                // The exception to this is versions prior to 8.1, where UseCurrentServer would mean the server
                // on which the runtime was being performed - often not the authoring server, so we still need
                // validation in those scenarios.
                string serverName = proxy.WorkflowServerName.SpecificServerName;
                if (string.IsNullOrEmpty(serverName) || proxy.WorkflowServerName.UseCurrentServer)
                {
                    serverName = proxy.CurrentWorkflowServer;
                }

                // A call that picks the current server is checked only when it invokes a workflow
                // other than the root one, matched by name without regard to case.
                if (!proxy.WorkflowServerName.UseCurrentServer || !((IActivityProxyEx)proxy.RootActivity).SafeName.Equals(proxy.Workflow.WorkflowName, StringComparison.OrdinalIgnoreCase))
                {
                    object returnValue = ValidationCacheHelper.GetWorkflow(proxy.Workflow.WorkflowName, proxy.Workflow.WorkflowId, serverName, context.Proxy, context.Cache);

                    // Errors come from the shared cache, so a workflow is looked up only once for
                    // each validation pass.
                    if (returnValue is MetadataValidationError)
                    {
                        this.AddError((MetadataValidationError)returnValue, context);
                    }
                }

                if (proxy.Workflow.Parameters != null)
                {
                    ReadOnlyCollection<IWorkflowParameter> parameters = proxy.Workflow.Parameters.ExtractInputParameters(true, true);

                    foreach (IWorkflowParameter param in parameters)
                    {
                        // Every token string of every input parameter is checked and labelled with
                        // the parameter's token name.
                        foreach (string tokenString in param.Value)
                        {
                            this.ValidateTokenString(context, tokenString, string.Format(ActivityWarnings.InvokeWorkflow_ParameterValue, param.TokenName), null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Requireses the profile.
        /// </summary>
        /// <returns></returns>
        public override bool RequiresProfile()
        {
            return false;
        }
    }
}
