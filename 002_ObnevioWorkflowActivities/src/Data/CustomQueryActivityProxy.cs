using System;
using System.Collections.Generic;
using System.ComponentModel;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.Common;
using Obnevio.Workflow.Activities.Data.UI;
using Obnevio.Project.Data;
using Obnevio.ComponentModel;
using Obnevio.UI.Properties;
using System.Globalization;

namespace Obnevio.Workflow.Activities.Data
{
	/// <summary>
	/// The proxy of <see cref="Obnevio.Workflow.Activities.Data.CustomQueryActivity"/>.
	/// </summary>
	[RegistryDesignerVisible(typeof(CustomQueryActivityProxy))]
	[CombinedPropertiesSummary(new string[]{DataActivityProxy.DataSourceInfoPropertyName, DataActivityProxy.CriteriaPropertyName, CustomQueryActivityProxy.ParametersPropertyName,
		DataActivityProxy.ResultSetSizePropertyName, DataActivityProxy.QueryOptionsPropertyName})]
	[SRDisplayName("CustomQueryActivity_Name")]
	[SRDescription("CustomQueryActivity_Desc")]
	[CommonWorkflowCategory("CategoryDatabase")]
	[SRBitmap("customQuery")]
	[HelpTopic("Custom Query")]
	[SRManagedToken("LookupActivity_ResultsFound", typeof(bool), true, MetaTypes = TokenMetaTypes.UnaryLogic)]
	[SRManagedToken("LookupActivity_RecordCount", typeof(int), true, MetaTypes = TokenMetaTypes.Count)]
	public class CustomQueryActivityProxy : DataActivityProxy, IManageTokens
	{
		/// <summary>
		/// Name of the Parameters property.
		/// </summary>
		private const string ParametersPropertyName = "Parameters";
		/// <summary>
		/// Initializes a new instance of the <see cref="CustomQueryActivityProxy"/> class.
		/// </summary>
		public CustomQueryActivityProxy()
			: base()
		{ }

		/// <summary>
		/// Publishes tokens for each column in lookup table to the precedent activities.
		/// </summary>
		/// <returns>A sequence of token objects.</returns>
		public IEnumerable<Token> GetManagedTokens(System.Globalization.CultureInfo cultureInfo)
		{
			List<Token> tokens = new List<Token>();

			if (this.Criteria != null && this.Criteria.Table != null)
			{
				Token newToken;

				foreach (Column column in Criteria.Table.Columns)
				{
					// One token is created per table column, named after this activity's SafeName
					// and the column name, with its meta type derived from the column type.
					newToken = new Token(base.SafeName, column.Name, column.Type, null, false);

					newToken.TypeFlags = Token.ConvertToStandardMetaType(column.Type);

					tokens.Add(newToken);
				}
			}

			return tokens;
		}

		/// <summary>
		/// Gets or sets the activity criteria used to retrieve information from the database.
		/// </summary>
		/// <value>Must not be null. The default value is a new Criteria.</value>
		[SortableAttribute(12)]
		[SRDisplayName("CustomQueryActivity_Criteria_Name")]
		[SRFormatSummary("QuerySummary", "CustomCriteriaQuery")]
		[EditControl(typeof(CustomQueryEditControl), false)]
		[PropertyDependency(DataSourceInfoPropertyName, PropertyDependencyRequirement.Set)]
		public override Criteria Criteria
		{
			get
			{
				return base.Criteria;
			}
			set
			{
				base.Criteria = value;
			}
		}

		/// <summary>
		/// Gets the input parameters that will be sent to the stored procedure or sql query. Their values are strings that may contain
		/// data tokens or typed text.
		/// </summary>
		[Browsable(false)]
		[SRListSummary("ParameterSummary", UseBullets = true,
			ValueSummaryAttributeType = typeof(FormatSummaryAttribute),
			ValueSummaryAttributeArgs = new Object[] { "{0} = {1}", "Name", "Value" })]
		public InputParameterCollection Parameters
		{
			get
			{
				// Parameters live inside Criteria, so replacing Criteria also replaces this
				// collection, and token renames in OnTokenRenamed update parameter values.
				return this.Criteria.CustomCriteriaParameters;
			}
		}

		#region ActivityDesignerBase

		/// <summary>
		/// Gets the value of a property of the specified name.
		/// </summary>
		public override object GetProperty(string name)
		{
			if (name == ParametersPropertyName)
				return this.Parameters;

			return base.GetProperty(name);
		}

		#endregion

		#region DataActivityDesigner

		/// <summary>
		/// Gets the type of query.
		/// </summary>
		protected override DataQueryType QueryType
		{
			get { return DataQueryType.Custom; }
		}

		/// <summary>
		/// Validates the specified property of the proxy. This method updates the validation errors associated with
		/// the passed-in property.
		/// </summary>
		/// <param name="propertyName">The name of property to validate. This is the same as the name of the Proxy's
		/// public property.</param>
		/// <param name="collection">A collection of validation errors associated with the passed-in property.</param>
		protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
		{
			// Criteria validation is replaced, not extended: the base table and column checks are
			// skipped because a custom query needs no criterion columns.
			if (propertyName == CriteriaPropertyName)
			{
				if (String.IsNullOrEmpty(this.Criteria.CustomCriteriaQuery))
				{
					collection.AddError(Resources.Validation_PropertyNotSet, Resources.CustomQueryActivity_Criteria_Name);
				}

				bool needToCheckParamName = false;
				// One error is reported no matter how many parameters are unnamed; the loop stops
				// at the first empty name.
				foreach (InputParameter param in this.Criteria.CustomCriteriaParameters)
				{
					if (String.IsNullOrEmpty(param.Name))
					{
						needToCheckParamName = true;
						break;
					}
				}

				if (needToCheckParamName)
					collection.AddError(Resources.Validation_ParameterNameNotSet, 1);
			}
			else
				base.ValidateProperty(propertyName, collection);
		}

		#endregion
	}
}
