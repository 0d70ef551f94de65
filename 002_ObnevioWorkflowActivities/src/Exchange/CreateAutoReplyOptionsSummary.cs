using System.CodeDom;
using System.Drawing.Design;
using System.Resources;
using System.Text;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;
using System.Workflow.ComponentModel.Serialization;
using Obnevio.Serialization;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities.Exchange;
using Obnevio.Workflow.Activities.Exchange.Runtime;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Exchange
{
    /// <summary>Generates a summary for the <see cref="CreateAutoReplyOptions"/> class.</summary>
    public class CreateAutoReplyOptionsSummary : SummaryGenerationAttribute
    {
        /// <summary>Generates a summary of the given context.</summary>
        /// <param name="context">The context of the <see cref="CreateAutoReplyOptions"/> to generate a summary for.</param>
        /// <returns>The generated summary.</returns>
        public override string GetSummary(ActivitySummaryContext context)
        {
            StringBuilder sb = new StringBuilder();
            // The cast assumes this attribute is only applied where the context value is a
            // CreateAutoReplyOptions; any other value throws InvalidCastException.
            CreateAutoReplyOptions options = (CreateAutoReplyOptions)context.Value;
            // The summary text comes entirely from the options object; the builder only adds the
            // summary line formatting.
            sb.AppendSummaryLine(options.GetSummary());
            return sb.ToString();
        }
    }
}
