/*
 * Builds the designer summary text for an invoke-workflow activity proxy. It names the target
 * workflow and server, adds the bound entry information when there is any, then adds one bullet
 * line per input parameter with its value. Any other activity type gets an empty summary.
 */
using System.Text;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow;
using System.Collections.ObjectModel;
using Obnevio.ComponentModel;

namespace Obnevio.Workflow.Activities.InvokeWorkflow
{
    /// <summary>
    /// Generates the Summary for the InvokeWorkflowActivity.
    /// </summary>
    public class InvokeWorkflowSummaryAttribute : SummaryGenerationAttribute
    {
        /// <summary>
        /// Gets the summary.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        public override string GetSummary(ActivitySummaryContext context)
        {
            if (context.Activity is InvokeWorkflowActivityProxy)
            {
                InvokeWorkflowActivityProxy proxy = (InvokeWorkflowActivityProxy)context.Activity;

                StringBuilder temp = new StringBuilder();

                //// get separate summaries so we can think about how to customize format
                ActivityBindingProxy binding = proxy.GetBinding("EntryInformation");
                // The current server is used when the proxy says so or when no specific server
                // name is given, so an empty name never appears in the summary.
                bool localOriginalServer = proxy.WorkflowServerName.UseCurrentServer || string.IsNullOrEmpty(proxy.WorkflowServerName.SpecificServerName);
                string serverName = localOriginalServer ? Workflow.Resources.CurrentWorkflowServer : proxy.WorkflowServerName.SpecificServerName;

                //// get the server for the calling workflow and the server that we are invoking on
                if (binding != null && !string.IsNullOrEmpty(binding.BoundActivity) && !string.IsNullOrEmpty(binding.BoundProperty))
                {
                    // A binding counts only when both the bound activity and the bound property
                    // are set; only then does the format get a third argument, the binding's own
                    // summary.
                    temp.AppendFormat(Workflow.Resources.InvokeWorkflowActivity_Summary, proxy.Workflow, serverName, binding.GetSummary());
                }
                else
                {
                    temp.AppendFormat(Workflow.Resources.InvokeWorkflowActivity_Summary2, proxy.Workflow, serverName);
                }

                // A missing workflow or parameter set gives null here, so the summary ends after
                // the header line.
                ReadOnlyCollection<IWorkflowParameter> parameters = proxy.Workflow != null && proxy.Workflow.Parameters != null ? proxy.Workflow.Parameters.ExtractInputParameters(true, true) : null;

                if (parameters != null && parameters.Count > 0)
                {
                    foreach (IWorkflowParameter param in parameters)
                    {
                        string parameterValues = param.Value.ToString(false, false);
                        temp.AppendBulletLine(Workflow.Summaries.InvokeWorkflow_ParameterFormat, param.Name, parameterValues);
                    }
                }

                return temp.ToString();
            }

            return string.Empty;
        }
    }
}
