/*
 * Builds the designer summary text for multi-entry DPS activities. It starts with the base DPS
 * summary and, when the target list produces text, adds a bulleted list of the target entries and
 * an optional line saying subfolders are included.
 */
using Obnevio.Workflow.Activities.DistributedProcessing;
using Obnevio.Workflow.Activities.DistributedProcessing.UI;
using Obnevio.Workflow.ComponentModel;
using System;

namespace Obnevio.Workflow.Activities.DistributedProcessing
{
    public class DpsMultiEntrySummaryAttributeBase : DpsSummaryAttributeBase
    {
        #region Methods
        /// <summary>
        /// Gets the summary.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        public override string GetSummary(ActivitySummaryContext context)
        {
            // The list attribute formats the Targets collection one bullet per item, using the
            // DpsMultiEntryBase_TargetSummary resource. Null items are summarized through
            // EntryInformationSummaryAttribute, which is constructed with the single argument
            // false.
            SRListSummaryAttribute attribute = new SRListSummaryAttribute("DpsMultiEntryBase_TargetSummary");
            attribute.UseBullets = true;
            attribute.NullValueSummaryAttributeType = typeof(Obnevio.Workflow.Activities.Proxies.EntryInformationSummaryAttribute);
            attribute.NullValueSummaryAttributeArgs = new object[] { false };

            // The direct cast means context.Activity must be a DpsMultiEntryProxyBase here; any
            // other activity type throws InvalidCastException before the later type check is
            // reached.
            string value = attribute.GetSummary(new ActivitySummaryContext(context.Activity, "TargetDocumentOptions", ((DpsMultiEntryProxyBase)context.Activity).TargetDocumentOptions.Targets, context.Options));
            // An empty or null list summary leaves only the base summary, so the subfolder line is
            // never shown without a target list.
            if (!string.IsNullOrEmpty(value))
            {
                if (context.Activity is DpsMultiEntryProxyBase)
                {
                    DpsMultiEntryProxyBase proxy = (DpsMultiEntryProxyBase)context.Activity;
                    if (proxy.TargetDocumentOptions.IncludeEntriesInSubFolders)
                    {
                        value += Environment.NewLine + Obnevio.Workflow.Summaries.DpsMultiEntryBase_IncludeSubfolders;
                    }
                }

                // The order is the base summary, a newline, and then the target list with its
                // optional subfolder line.
                return base.GetSummary(context) + Environment.NewLine + value;
            }
            return base.GetSummary(context);
        }
        #endregion
    }
}
