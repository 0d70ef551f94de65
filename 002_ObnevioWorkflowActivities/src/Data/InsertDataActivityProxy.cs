/*
 * Designer proxy for an activity that inserts a row into a database table, built on the shared
 * data proxy with its query type fixed to Insert. It re-exposes Criteria with insert-specific
 * labels, editor and summary. It hides the result-set and result-file properties, and publishes an
 * Identity token when the criteria ask for one. A private list-summary attribute renders the
 * criterion terms as bulleted "column = value" lines.
 */
using Obnevio.ComponentModel;
using Obnevio.Project.Data;
using Obnevio.UI.Properties;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace Obnevio.Workflow.Activities.Data
{
    /// <summary>
    /// Provides the proxy for Insert Data.
    /// </summary>
    [CommonWorkflowCategory("CategoryDatabase")]
    [HelpTopic("Insert Data")]
    [CombinedPropertiesSummary("DataSourceInfo", "Criteria", "Criterions", "QueryOptions")]
    [RegistryDesignerVisible(typeof(InsertDataActivityProxy))]
    [SRBitmap("insertData")]
    [SRDescription("InsertDataActivity_Desc")]
    [SRDisplayName("InsertDataActivity_Name")]
    public class InsertDataActivityProxy : DataActivityProxy, IManageTokens
    {
        #region Properties
        /// <summary>
        /// Gets or sets the value to be set in the database.
        /// </summary>
        [SortableAttribute(12)]
        [SRDisplayName("InsertDataActivity_Criteria_Name")]
        [SRInstructions("InsertDataActivity_Criteria_Inst")]
        [PropertyDependency("DataSourceInfo", PropertyDependencyRequirement.Set)]
        [EditControl(typeof(InsertDataEditControl))]
        [CriteriaSummary()]
        public override Criteria Criteria
        {
            get
            {
                // Overridden only so that the insert-specific attributes above apply; storage
                // stays in the base class.
                return base.Criteria;
            }
            set
            {
                base.Criteria = value;
            }
        }

        /// <summary>
        /// Gets the criterions.
        /// </summary>
        /// <value>The criterions.</value>
        [Browsable(false)] // Hiding this since the summary prints table^.
        [CriterionsSummary()]
        public override IList<Criterion> Criterions
        {
            get
            {
                return base.Criterions;
            }
        }

        /// <summary>
        /// Gets or sets the type of result set.
        /// </summary>
        /// <value>The type of result set.</value>
        [Browsable(false)]
        public override Workflow.Activities.Common.ResultSetSize ResultSetSize
        {
            get
            {
                // Hidden from the property grid, in line with PublishResultSetSize below returning
                // false for this activity.
                return base.ResultSetSize;
            }
            set
            {
                base.ResultSetSize = value;
            }
        }

        /// <summary>
        /// The result file is neither shown nor offered as a binding source for this activity.
        /// </summary>
        [Browsable(false)]
#pragma warning disable 0618
        [BindingSource(false)]
#pragma warning restore 0618
        public override WorkflowFileData ResultFile
        {
            get
            {
                return base.ResultFile;
            }
        }
        #endregion

        #region Constructor
        /// <summary>Constructs the activity.</summary>
        public InsertDataActivityProxy()
        {
        }
        #endregion

        #region Overriden Methods
        protected override DataQueryType QueryType
        {
            get { return DataQueryType.Insert; }
        }

        /// <summary>
        /// Tells the base class not to publish the result-set size for inserts.
        /// </summary>
        protected override bool PublishResultSetSize
        {
            get
            {
                return false;
            }
        }
        #endregion

        #region IManageTokens Members

        /// <summary>
        /// Managed tokens for this activity
        /// </summary>
        public IEnumerable<Token> GetManagedTokens(CultureInfo culture)
        {
            List<Token> managedTokens = new List<Token>();

            // Criteria is read without a null check here, so it must be set before tokens are
            // requested.
            if (Criteria.IsCreateIdentityTokenEnabled)
            {
                // Declares one int token named Identity under this activity's safe name, with the
                // Word meta type. When the option is off, the returned list is empty.
                Token newTokenDef = new Token(this.SafeName, "Identity", typeof(int), null, false);
                newTokenDef.TypeFlags = TokenMetaTypes.Word;
                managedTokens.Add(newTokenDef);
            }

            return managedTokens;
        }

        #endregion

        /// <summary>
        /// Formats each criterion through FormatSummaryAttribute with the pattern "{0} = {1}", fed
        /// from the term's Column and Value. For example, a term on Name with value Smith shows as
        /// "Name = Smith".
        /// </summary>
        private class CriterionsSummaryAttribute : ListSummaryAttribute
        {
            public CriterionsSummaryAttribute()
            {
                UseBullets = true;
                ValueSummaryAttributeType = typeof(FormatSummaryAttribute);
                ValueSummaryAttributeArgs = new Object[] { "{0} = {1}", "Column", "Value" };
            }
            protected override bool Filter(ActivitySummaryContext context, Object value)
            {
                /* Removing null terms from the summary, which are terms
                 * where the value could not be interpreted.*/
                if (value is Criterion)
                {
                    Criterion term = (Criterion)value;
                    // Returns true for a term whose Value is null or that lacks the Bind flag;
                    // those are the terms dropped. Any value that is not a criterion is left to
                    // the base filter.
                    return term.Value == null || !term.Flags.HasFlag(CriterionFlags.Bind);
                }
                return base.Filter(context, value);
            }
        }

    }
}
