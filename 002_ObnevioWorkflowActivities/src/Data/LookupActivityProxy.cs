/*
 * Designer proxy for the Query Data activity, whose query type is Select. Besides the two tokens
 * declared by attributes on the class, it claims one token per column of the table named in its
 * criteria, so each column of the queried table is offered as a token.
 */
using System;
using System.Collections.Generic;

using Obnevio.ComponentModel;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.Common;
using Obnevio.UI.Properties;
using Obnevio.Project.Data;

namespace Obnevio.Workflow.Activities.Data
{
    /// <summary>
    /// Provides the proxy for Lookup.
    /// </summary>
    [RegistryDesignerVisible(typeof(LookupActivityProxy))]
    [HelpTopic("Query Data")]
    [CommonWorkflowCategory("CategoryDatabase")]
    [SRDescription("LookupActivity_Desc")]
    [SRBitmap("lookup")]
    [SRManagedToken("LookupActivity_ResultsFound", typeof(bool), true, MetaTypes = TokenMetaTypes.TableFound | TokenMetaTypes.Terminator)]
    [SRManagedToken("LookupActivity_RecordCount", typeof(int), true, MetaTypes = TokenMetaTypes.Integer)]
    [SRDisplayName("LookupActivity_Name")]
    [CombinedPropertiesSummary("DataSourceInfo", "Criteria", "Criterions", "ResultSetSize", "QueryOptions")]
    public class LookupActivityProxy : DataActivityProxy, IManageTokens
    {
        public LookupActivityProxy() { }

        /// <summary>
        /// Gets or sets the criteria used to find the record.
        /// </summary>
        /// <value>The criteria.</value>
        [SortableAttribute(12)]
        [SRDisplayName("Criteria_Name")]
        [SRInstructions("Criteria_Inst")]
        [PropertyDependency("DataSourceInfo", PropertyDependencyRequirement.Set)]
        [EditControl(typeof(CriteriaEditControl81), new object[] { true })]
        [CriteriaSummary()]
        public override Criteria Criteria
        {
            get { return base.Criteria; }
            set { base.Criteria = value; }
        }

        #region IManageTokens Members
        public IEnumerable<Token> GetManagedTokens(System.Globalization.CultureInfo cultureInfo)
        {
            var tokens = new List<Token>();
            // Without criteria or a table, no column tokens are claimed and the returned list is
            // empty.
            if (Criteria != null && Criteria.Table != null)
            {
                foreach (Column column in Criteria.Table.Columns)
                {
                    // The token name is the column name under this activity's safe name. For
                    // example, columns Id and Name give two tokens, each typed with the column's
                    // type and given a meta type converted from that type.
                    Token claimedToken = new Token(this.SafeName, column.Name, column.Type, null, false);
                    claimedToken.TypeFlags = Token.ConvertToStandardMetaType(column.Type);
                    tokens.Add(claimedToken);
                }

            }
            return tokens;
        }
        #endregion

        protected override DataQueryType QueryType
        {
            get { return DataQueryType.Select; }
        }
    }
}
