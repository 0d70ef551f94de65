/*
 * Builds the designer summary text for a data activity proxy's criteria. It picks a resource
 * format string by the proxy's kind (lookup, insert or update), by whether any criteria terms
 * exist and, for lookups, by the row-limit mode. When a table is chosen, the format string is
 * filled with the table name, with the row count placed first when the limit is a fixed number.
 * Without a table, each kind falls back to its own "none" text.
 */
using System;
using System.Text;

using Obnevio.Workflow.Activities.Common;
using Obnevio.Workflow.ComponentModel;
using Obnevio.UI.Properties;

namespace Obnevio.Workflow.Activities.Data
{
    public class CriteriaSummaryAttribute : SummaryGenerationAttribute
    {
        public override string GetSummary(ActivitySummaryContext context)
        {
            if (context.Activity is DataActivityProxy)
            {
                DataActivityProxy proxy = (DataActivityProxy)context.Activity;
                if (proxy.Criteria != null && proxy.Criteria.Table != null)
                {
                    // A count above zero selects the "Limited" or "WithCondition" variant, which
                    // mentions the filter.
                    bool hasCriteria = proxy.Criteria.Count > 0;
                    String tableName = proxy.Criteria.Table.Name;
                    string subSummary = string.Empty;
                    if (proxy is LookupActivityProxy)
                    {
                        if (proxy.ResultSetSize.Rows == Common.ResultSetSizeType.FirstRowOnly)
                        {
                            subSummary = hasCriteria
                                ? Summaries.QueryFirstRowLimited
                                : Summaries.QueryFirstRow;
                        }
                        else if (proxy.ResultSetSize.Rows == Common.ResultSetSizeType.AllRows)
                        {
                            subSummary = hasCriteria
                                ? Summaries.QueryAllRowsLimited
                                : Summaries.QueryAllRows;
                        }
                        else
                        {
                            // Reached for any row mode other than first row or all rows, which
                            // includes ReturnThisManyRows.
                            subSummary = hasCriteria
                                ? Summaries.QueryNRowsLimited
                                : Summaries.QueryNRows;
                        }
                    }
                    else if (proxy is InsertDataActivityProxy)
                    {
                        subSummary = Summaries.InsertDataSummary;
                    }
                    else if (proxy is UpdateDataActivityProxy)
                    {
                        subSummary = hasCriteria
                            ? Summaries.UpdateDataWithConditionSummary
                            : Summaries.UpdateDataSummary;
                    }

                    // The row-count placeholder only exists in the N-rows strings, so the count
                    // goes in as {0} and the table as {1}. For example, count "5" and table Orders
                    // fill both placeholders. Every other mode passes the table alone as {0}.
                    if (proxy.ResultSetSize.Rows == ResultSetSizeType.ReturnThisManyRows)
                    {
                        return String.Format(subSummary, proxy.ResultSetSize.CountWithTokens, tableName);
                    }
                    return String.Format(subSummary, tableName);
                }
                else if (proxy is LookupActivityProxy)
                {
                    // A lookup with no table gets two summary lines: the no-criteria text and the
                    // row-limit setting.
                    StringBuilder s = new StringBuilder();
                    s.AppendSummaryLine(Summaries.QueryCriteriaNone);
                    s.AppendSummaryLine(Summaries.RowsReturnSummary, proxy.ResultSetSize);
                    return s.ToString();
                }
                else if (proxy is InsertDataActivityProxy)
                {
                    return Resources.InsertDataNone;
                }
                else if (proxy is UpdateDataActivityProxy)
                {
                    return Resources.UpdateCriteriaNone;
                }

                // Data proxies of any other kind get no criteria summary.
                return string.Empty;
            }
            return string.Empty;
        }
    }
}
