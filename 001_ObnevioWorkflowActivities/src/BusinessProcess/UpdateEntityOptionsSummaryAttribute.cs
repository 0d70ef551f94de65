/*
 * Builds a bulleted summary of an update's status and new process name, adding each line only when
 * its set flag is on.
 */
using System.Text;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.BusinessProcess
{
    public class UpdateEntityOptionsSummaryAttribute : SummaryGenerationAttribute
    {
        #region SummaryGenerationAttribute methods

        public override string GetSummary(ActivitySummaryContext context)
        {
            UpdateEntityOptionsBase options = context.Value as UpdateEntityOptionsBase;

            if (options != null)
            {
                StringBuilder sb = new StringBuilder();
                
                if (options.SetStatus)
                {                    
                    sb.AppendBulletLine(Summaries.UpdateEntityProxyOptions_Status, options.Status);
                }
                
                if (options.UpdateProcessName)
                {
                    sb.AppendBulletLine(Summaries.UpdateEntityProxyOptions_ProcessName, options.ProcessName);
                }

                // This is an empty string when neither flag is set; a value that is not update
                // options also gives an empty string.
                return sb.ToString();                
            }

            return string.Empty;
        }

        #endregion
    }
}
