using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Workflow.ComponentModel;
using System.Xml;
using Obnevio.DistributedProcessing.Common;
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.UI.Properties;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.Activities.Common;
using Obnevio.Workflow.Activities.Data.UI;
using Obnevio.Project.Data;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.Data
{
	#region DataActivityProxy

	/// <summary>
	/// The base proxy class for all data activities.
	/// </summary>
	[DefaultProperty("DataSourceId")]
	[Designer(typeof(DataActivityValidator), typeof(LFValidatorBase))]
	[ProxyFor(typeof(DataActivity))]
	[DesignerVisible(false)]
	public abstract class DataActivityProxy : ActivityProxyEx, IAttachedPropertyActivity<WorkflowDataSource>, ISupportDataTokens, ITokenRenamedTarget
	{
		/// <summary>Name of the DataSourceId property.</summary>
		public const string DataSourceIdPropertyName = "DataSourceId";
		/// <summary>Name of the DataSourceInfo property.</summary>
		public const string DataSourceInfoPropertyName = "DataSourceInfo";
		/// <summary>Name of the Criteria property.</summary>
		public const string CriteriaPropertyName = "Criteria";
		/// <summary>Name of the ResultSetSize property.</summary>
		public const string ResultSetSizePropertyName = "ResultSetSize";
		/// <summary>Name of the QueryOptions property</summary>
		public const string QueryOptionsPropertyName = "QueryOptions";

		/// <summary>XML element name for the id of the WorkflowLookupTable indicating which table this activity is executing on.</summary>
		public const string XmlElementDataSourceId = "DataSourceId";
		/// <summary>Name of the Criterions property.</summary>
		protected const string CriterionsPropertyName = "Criterions";

		/// <summary>
		/// Defaults are set in the constructor, so Criteria, ResultSetSize and QueryOptions are
		/// never null until a caller assigns null through a setter or SetProperty.
		/// </summary>
		ResultSetSize resultSetSize;
		string dataSourceId;
		Criteria criteria;
		DataSourceDesigner designer;
		QueryOptionsData queryOptions;
		bool dataSourceSet = false;
		WeakReference workflowUndoManager;

		/// <summary>
		/// Gets the type of query.
		/// </summary>
		protected abstract DataQueryType QueryType
		{
			get;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DataActivityProxy" /> class.
		/// </summary>
		public DataActivityProxy()
		{
			this.resultSetSize = new ResultSetSize();
			// An unset source is stored as the empty-Guid string rather than null, so
			// DataSourceInfo looks up that string and Publish falls back to it when no source
			// matches.
			this.dataSourceId = Guid.Empty.ToString();
			this.criteria = new Criteria();
			this.queryOptions = new QueryOptionsData();
			// The designer keeps a reference to this proxy; its cached DataSource is cleared in
			// OnPropertyChanged whenever DataSourceId changes.
			this.designer = new DataSourceDesigner(this);
		}

		/// <summary>
		///  Gets or sets criteria by which rows in the data source are matched and subsequently processed.
		/// </summary>
		/// <value>
		/// By default, a new Criteria.
		/// </value>
		[SortableAttribute(12)]
		[SRDisplayName("Criteria_Name")]
		[CriteriaSummary]
		[PropertyDependency(DataSourceInfoPropertyName, PropertyDependencyRequirement.Set)]
		[EditControl(typeof(CriteriaEditControl81), false)]
		public virtual Criteria Criteria
		{
			get { return this.criteria; }
			set
			{
				// Reference comparison only: reassigning the same instance raises no change, and
				// edits made inside the current Criteria object are not reported by this setter.
				if (this.criteria != value)
				{
					Criteria oldValue = this.criteria;
					this.criteria = value;
					this.OnPropertyChanged(CriteriaPropertyName, oldValue, value);
				}
			}
		}

		/// <summary>
		/// Gets the criterions in Criteria object, for mult-layer Criteria summary in the designer
		/// </summary>
		[Browsable(false)]
		[ListSummary(UseBullets = true,
			ValueSummaryAttributeType = typeof(FormatSummaryAttribute), 
			ValueSummaryAttributeArgs = new Object[] { "{0} = {1}", "Column", "Value" })]
		public virtual IList<Criterion> Criterions
		{
			// The Criteria object itself is returned as the list, so the summary shows the live
			// criterions rather than a copy.
			get
			{
				return this.criteria;
			}
		}


		/// <summary>
		/// Gets or sets the id of data source on which row data will be processed.
		/// </summary>
		/// <value>The unique id of the WorkflowLookupTable.</value>
		[SortableAttribute(11)]
		[SRDisplayName("DataSourceName_Name")]
		[EditControl(typeof(DataSourceEditControl81), false)]
		public virtual string DataSourceId
		{
			get { return this.dataSourceId; }
			set
			{
				if (this.dataSourceId != value)
				{
					string oldValue = this.dataSourceId;
					this.dataSourceId = value;
					this.OnPropertyChanged(DataSourceIdPropertyName, oldValue, value);
					// The root summary is refreshed after OnPropertyChanged, so it is built after
					// the designer cache has been cleared and Criteria refreshed.
					this.RefreshRootSummary();
				}
			}
		}

		/// <summary>
		/// Gets or sets the range of rows in the data store to fetch.
		/// </summary>
		/// <value>
		/// If ResultSetSize does not contain valid value, the activity will report a validation error.
		/// </value>
		[SortableAttribute(13)]
		[SRDisplayName("DataSetSizeInfo_Name")]
		[SRFormatSummary("RowsReturnSummary")]
		[EditControl(typeof(ResultSetSizeEditControl), false)]
		public virtual ResultSetSize ResultSetSize
		{
			get { return this.resultSetSize; }
			set
			{
				if (this.resultSetSize != value)
				{
					ResultSetSize oldValue = this.resultSetSize;
					this.resultSetSize = value;
					this.OnPropertyChanged(ResultSetSizePropertyName, oldValue, value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the query options that bundles all the settings related to how queries are run.
		/// </summary>
		/// <value>
		/// If QueryOptions does not contain valid value, the activity will report a validation error.
		/// </value>
		[SortableAttribute(20)]
		[SRDisplayName("QueryOptions_Name")]
		[SRFormatSummary("QueryOptionsSummary")]
		[EditControl(typeof(QueryOptionsEditControl), false)]
		public virtual QueryOptionsData QueryOptions
		{
			get
			{
				return this.queryOptions;
			}
			set
			{
				if (this.queryOptions != value)
				{
					QueryOptionsData oldValue = this.queryOptions;
					this.queryOptions = value;
					this.OnPropertyChanged(QueryOptionsPropertyName, oldValue, value);
				}
			}
		}

		#region BindingSource

		/// <summary>
		/// Gets the result file used to pass lookup result to precedent and proceeding activities in the workflow. It is generated from 
		/// user-selected DataSource and Criteria.
		/// </summary>
		[BindingSource(true)]
		[Browsable(false)]
		[SRDisplayName("ResultInfo_Name")]
		public virtual WorkflowFileData ResultFile
		{
			get { return null; }
		}

		#endregion

		#region Published Properties

		/// <summary>
		/// Gets the settings of data source to which WorkflowLookupTable belongs.
		/// All WorkflowLookupTables that reference the same DataSource will share the 
		/// same setting. Some of the DataSource settings are overridden at the table level.
		/// </summary>
		[Browsable(false)]
		public WorkflowDataSource DataSourceInfo
		{
			get
			{
				// Returns null when the root activity does not hold attached properties or has no
				// data-source collection, so callers must handle a missing source.
				IAttachedPropertyContainer container = this.RootActivity as IAttachedPropertyContainer;
				if (container != null)
				{
					WorkflowDataSourceCollection dataSources = AttachedPropertyUtils.GetDataSources(container, true);
					if (dataSources != null)
						return dataSources.GetProperty(this.dataSourceId);
				}
				return null;
			}
		}

		/// <summary>
		/// Gets the DataSourceDesigner that queries data source.
		/// </summary>
		/// <value>The database designer.</value>
		[Browsable(false)]
		public DataSourceDesigner Designer
		{
			get { return this.designer; }
		}
		#endregion

		/// <summary>
		/// Gets whether DataSourceInfo is set and non-null
		/// </summary>
		protected bool DataSourceSet
		{
			// Set only by ValidateProperty for DataSourceId, so it reflects the last validation
			// and stays false until a source with a name and a positive Id has been validated.
			get { return dataSourceSet; }
		}


		#region IAttachedPropertyActivity<WorkflowDataSource> Members

		string IAttachedPropertyActivity<WorkflowDataSource>.AttachedPropertyId
		{
			get { return this.DataSourceId; }
			set { this.DataSourceId = value; }
		}

		#endregion

		/// <summary>
		/// Gets whether the activity should be published with the <see cref="ResultSetSizePropertyName"/> property.
		/// </summary>
		protected virtual bool PublishResultSetSize
		{
			get { return true; }
		}

		/// <summary>
		/// Gets whether the activity should be published with the <see cref="QueryOptionsPropertyName"/> property.
		/// </summary>
		protected virtual bool PublishQueryOptions
		{
			get { return true; }
		}

		/// <summary>
		/// Gets the undo manager for this activity; null if Initialize has not been called or Uninitialize has been called.
		/// </summary>
		protected IUndo<UndoOperation> UndoManager
		{
			get
			{
				// Held weakly so this proxy does not keep the workflow's undo manager alive; null
				// after Uninitialize or once the manager has been collected.
				if (this.workflowUndoManager != null
					&& this.workflowUndoManager.IsAlive)
					return (IUndo<UndoOperation>)this.workflowUndoManager.Target;
				return null;
			}
		}

		#region Protected/private method

		/// <summary>
		/// Gets the value of a property of the specified name.
		/// </summary>
		public override object GetProperty(string name)
		{
			if (name == DataSourceInfoPropertyName)
				return DataSourceInfo;
			else if (name == DataSourceIdPropertyName)
				return DataSourceId;
			else if (name == CriteriaPropertyName)
				return Criteria;
			else if (name == DataActivityProxy.CriterionsPropertyName)
				return Criterions;
			else if (name == ResultSetSizePropertyName)
				return ResultSetSize;
			else if (name == QueryOptionsPropertyName)
				return QueryOptions;

			return base.GetProperty(name);
		}

		/// <summary>
		/// Sets the value of a property of the specified name.
		/// </summary>
		public override bool SetProperty(string name, object value)
		{
			if (name == DataSourceIdPropertyName)
			{
				this.DataSourceId = (string)value;
				return true;
			}
			else if (name == CriteriaPropertyName)
			{
				this.Criteria = (Criteria)value;
				return true;
			}
			else if (name == ResultSetSizePropertyName)
			{
				// ResultSetSize and QueryOptions fall through to base.SetProperty, and its result
				// is returned, unlike DataSourceId and Criteria, which return true directly.
				this.ResultSetSize = (ResultSetSize)value;
			}
			else if (name == QueryOptionsPropertyName)
			{
				this.QueryOptions = (QueryOptionsData)value;
			}
			return base.SetProperty(name, value);
		}

		/// <summary>
		/// Gets all basic property names for this proxy.
		/// </summary>
		/// <returns>ReadOnlyCollection of string objects.</returns>
		public override System.Collections.ObjectModel.ReadOnlyCollection<string> GetPropertyNames()
		{
			// The order matches the order in which WriteProperties and ReadProperties handle these
			// values.
			return new List<string>(base.GetPropertyNames())
			{
				DataActivityProxy.DataSourceIdPropertyName,
				CriteriaPropertyName,
				ResultSetSizePropertyName,
				QueryOptionsPropertyName
			}.AsReadOnly();
		}


		List<DataToken> ISupportDataTokens.GetTokens(IActivityProxyEx activity, ActivityBindingProxy binding, System.Globalization.CultureInfo cultureInfo)
		{
			List<DataToken> dataTokenList = new List<DataToken>();

			// With no table chosen, the list is empty rather than null.
			if (criteria != null && criteria.Table != null)
			{
				DataToken newDataToken;

				foreach (Column column in criteria.Table.Columns)
				{
					newDataToken = new DataToken(column.Name, column.Type);

					dataTokenList.Add(newDataToken);
				}
			}

			return dataTokenList;
		}

		/// <summary>
		/// Initializes the instance from the specified workflow object.
		/// </summary>
		/// <param name="workflow">The workflow.</param>
		public override void Initialize(IWorkflow workflow)
		{
			base.Initialize(workflow);
			// Stored as a WeakReference; see UndoManager.
			this.workflowUndoManager = new WeakReference(workflow.UndoManager);
		}

		/// <summary>
		/// Uninitializes the activity after execution is completed or cancelled.
		/// </summary>
		/// <param name="workflow">The workflow.</param>
		public override void Uninitialize(IWorkflow workflow)
		{
			base.Uninitialize(workflow);
			this.workflowUndoManager = null;
		}


		/// <summary>
		/// Publishes all properties of the proxy to runtime.
		/// </summary>
		/// <param name="publisher">publisher used to publish proxy to to the runtime.</param>
		public override void Publish(IWorkflowProxyPublisher publisher)
		{
			RegistryDesignerVisibleAttribute registryDesignerVisible = AttributeHelper.GetAttribute<RegistryDesignerVisibleAttribute>(this);
			// Publishing is refused only when the attribute is present and marked non-publishable;
			// proxies without the attribute are published.
			if (registryDesignerVisible != null && !registryDesignerVisible.Publishable)
				throw WER.NewInvalidOperationException(WER.CannotPublishActivity,
					AttributeHelper.GetDisplayName(this));

			base.Publish(publisher);

			DataSourceData dataSource = null;
			WorkflowDataSource wfDataSource = this.DataSourceInfo;
			if (wfDataSource != null)
			{
				// The source's internal id is published when the source resolves; otherwise the
				// raw dataSourceId string is sent with an empty name.
				dataSource = new DataSourceData(wfDataSource.Name, wfDataSource.InternalId, this.QueryType);
			}
			else
			{
				dataSource = new DataSourceData(string.Empty, this.dataSourceId, this.QueryType);
			}

			publisher.AssignToProperty(this, "DataSource", dataSource);
			this.PublishCriteria(publisher, CriteriaPropertyName, this.Criteria);
			if (this.PublishResultSetSize)
			{
				publisher.AssignToProperty(this, ResultSetSizePropertyName, this.ResultSetSize);
			}
			if (this.PublishQueryOptions)
			{
				publisher.AssignToProperty(this, QueryOptionsPropertyName, this.QueryOptions);
			}
		}


		/// <summary>
		/// Handles the TokenRenamed event of a proxy.
		/// </summary>
		/// <param name="oldName">The old token name.</param>
		/// <param name="newName">The new token name.</param>
		/// <param name="part">A constant specifying the part of the token that changed.</param>
		/// <param name="data">The data.</param>
		public virtual void OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
		{
			bool refreshSummary = false;
			// Updating Criteria
			Criteria newCriteria = this.criteria.Clone();

			foreach (Criterion criterion in newCriteria)
			{
				string newValue;
				if (ActivityTokenUtil.UpdateNameOfTokens(criterion.Value, oldName, newName, part, data, out newValue))
				{
					criterion.Value = newValue;
					refreshSummary = true;
				}
			}

			// Parameters for Custom Query
			foreach (InputParameter input in newCriteria.CustomCriteriaParameters)
			{
				string newValue;
				if (ActivityTokenUtil.UpdateNameOfTokens(input.Value, oldName, newName, part, data, out newValue))
				{
					input.Value = newValue;
					refreshSummary = true;
				}
			}

			// This assignment bypasses the Criteria setter, so no property-changed notification is
			// raised; only a refresh is sent.
			if (refreshSummary)
			{
				this.criteria = newCriteria;
				base.NotifyPropertyRefresh(CriteriaPropertyName, false, false, true);
			}


			{
				// refreshSummary is carried over from the Criteria pass, so a criteria-only rename
				// also triggers the description summary refresh below.
				string newValue;
				// Updating ResultSetSize
				if (ActivityTokenUtil.UpdateNameOfTokens(this.ResultSetSize.CountWithTokens, oldName, newName, part, data, out newValue))
				{
					// ResultSetSize and QueryOptions are edited in place, not cloned, unlike
					// Criteria.
					this.ResultSetSize.CountWithTokens = newValue;

					base.NotifyPropertyRefresh(ResultSetSizePropertyName, false, false, true);
					refreshSummary = true;
				}

				// Updating ActivityTimeout in queryOptions
				if (ActivityTokenUtil.UpdateNameOfTokens(this.QueryOptions.ActivityTimeoutInSeconds, oldName, newName, part, data, out newValue))
				{
					this.QueryOptions.ActivityTimeoutInSeconds = newValue;

					base.NotifyPropertyRefresh(QueryOptionsPropertyName, false, false, true);
					refreshSummary = true;
				}

				if (refreshSummary)
					this.Description.RefreshSummary();
			}


		}

		/// <summary>
		/// Publishes criteria to the property specified if it contains publishable criterions.
		/// </summary>
		/// <param name="publisher">The publisher.</param>
		/// <param name="propertyName">Name of the property.</param>
		/// <param name="value">The value.</param>
		protected virtual void PublishCriteria(IWorkflowProxyPublisher publisher, string propertyName, Criteria value)
		{
			if (publisher != null
				&& value != null
				&& !String.IsNullOrEmpty(propertyName))
			{
				// Filtering a clone leaves the designer's Criteria unchanged; only the published
				// XML loses the non-publishable criterions.
				Criteria clonedValue = value.Clone();
				for (int i = 0; i < clonedValue.Count; ++i)
				{
					if (!this.IsCriterionPublishable(clonedValue[i], propertyName))
					{
						clonedValue.RemoveAt(i);
						// After RemoveAt the next item moves down to index i, so i is stepped back
						// to test it next.
						--i;
					}
				}
				publisher.AssignToProperty(this, propertyName, clonedValue.SaveXml());
			}
		}

		/// <summary>
		/// Gets whether the criterion should be published. The base class's implementation returns true; override if you want to change
		/// this behavior.
		/// </summary>
		/// <param name="criterion">The criterion.</param>
		/// <param name="propertyName">Name of the property that contains the criterion.</param>
		/// <returns>true if <paramref name="criterion"/> is publishable; otherwise, false.</returns>
		protected virtual bool IsCriterionPublishable(Criterion criterion, string propertyName)
		{
			return true;
		}

		/// <summary>
		/// Reads the xml properties of proxy from the specified reader.
		/// </summary>
		/// <param name="reader">The XmlReader.</param>
		protected override void ReadProperties(XmlReader reader)
		{
			base.ReadProperties(reader);
			// Elements are read in the order WriteProperties writes them: DataSourceId, Criteria,
			// ResultSetSize when PublishResultSetSize is true, then QueryOptions.
			this.DataSourceId = reader.ReadElementString(DataActivityProxy.XmlElementDataSourceId);

			this.Criteria.ReadXml(reader, null, null);
			if (this.PublishResultSetSize)
			{
				this.ResultSetSize.ReadXml(reader, null, null);
			}

			// QueryOptions is read only when its element is next in the reader, so saved XML
			// without it still loads with the default options.
			if (reader.Name == QueryOptionsPropertyName)
			{
				this.QueryOptions.ReadXml(reader, null, null);
			}
		}

		/// <summary>
		/// Writes the xml properties of proxy to the specified writer.
		/// </summary>
		/// <param name="writer">The XmlWriter.</param>
		protected override void WriteProperties(XmlWriter writer)
		{
			base.WriteProperties(writer);
			writer.WriteElementString("DataSourceId", this.dataSourceId);
			this.Criteria.WriteXml(writer, null);
			// Subclasses that return false from PublishResultSetSize neither write nor read
			// ResultSetSize, so the saved layout depends on that override.
			if (this.PublishResultSetSize)
			{
				this.ResultSetSize.WriteXml(writer, null);
			}
			this.QueryOptions.WriteXml(writer, null);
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
			base.ValidateProperty(propertyName, collection);

			#region DataSourceId
			if (propertyName == DataSourceIdPropertyName)
			{
				if (this.RootActivity != null)
				{
					WorkflowDataSource dataSource = this.DataSourceInfo;

					// A source with an empty name is reported as not set, the same as a missing
					// source.
					if (dataSource == null || String.IsNullOrEmpty(dataSource.Name))
					{
						string displayName = AttributeHelper.GetDisplayName(this.GetType().GetProperty(DataActivityProxy.DataSourceIdPropertyName));
						collection.AddError(Resources.Validation_PropertyNotSet, displayName);
						this.dataSourceSet = false;
					}
					else if (dataSource.Id <= 0)
					{
						collection.AddError(WER.FormatErrorMessage(WFErr.DataSourceNotFound, dataSource.Name));
					}
					else
					{
						this.dataSourceSet = true;
					}

					// Criteria validation depends on the chosen source's table, so it is
					// revalidated whenever the source is validated.
					this.RefreshPropertyValidationErrors(CriteriaPropertyName);
				}
			}
			#endregion

			#region INVALID_SQLCHAR_CLAUSE_IN_CRITERIA

			else if (propertyName == CriteriaPropertyName)
			{
				HashSet<string> columnNameList = new HashSet<string>();

				if (this.Criteria.Table == null || String.IsNullOrEmpty(this.Criteria.Table.Name))
				{
					string displayName = AttributeHelper.GetDisplayName(this.GetType().GetProperty(CriteriaPropertyName));
					collection.AddError(Resources.Validation_PropertyNotSet, displayName);
				}
				else
				{
					foreach (Column column in this.Criteria.Table.Columns)
					{
						columnNameList.Add(column.Name);
					}
				}

				// With no table the column set is empty, so every criterion is also reported as a
				// missing column in addition to the not-set error.
				foreach (Criterion criterion in this.Criteria)
				{
					if (!columnNameList.Contains(criterion.Column.Name))
					{
						collection.AddError(Resources.Validation_ColumnNotFoundInTable, 1, criterion.Column.Name);
					}
				}
			}

			#endregion

			#region INVALID_ResultSetSize

			else if (propertyName == ResultSetSizePropertyName)
			{
				if (this.resultSetSize.Rows == ResultSetSizeType.CountDefinedByUser)
				{
					if (String.IsNullOrEmpty(this.resultSetSize.CountWithTokens))
					{
						collection.AddError(Resources.Validation_PropertyNotSet, CommonWorkflowStrings.Rows);
					}
					else
					{
						int tmp;
						// Values that contain tokens are resolved later, so only literal text must
						// parse as an integer; for example "25" passes and "abc" fails.
						if (!TokenParser.HasTokens(this.resultSetSize.CountWithTokens)
							&& !Int32.TryParse(this.resultSetSize.CountWithTokens, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out tmp))
						{
							string errorMsg = WER.FormatErrorMessage(WFErr.InvalidNumber, this.resultSetSize.CountWithTokens,
								CommonWorkflowStrings.Rows);

							collection.AddError(errorMsg);
						}
					}
				}
			}
			#endregion

			#region INVALID_QueryOptions
			else if (propertyName == DataActivityProxy.QueryOptionsPropertyName)
			{
				if (this.queryOptions.TimeoutOption == QueryTimeoutOption.ActivitySpecified)
				{
					// Validate ActivityTimeout
					if (String.IsNullOrEmpty(this.queryOptions.ActivityTimeoutInSeconds))
					{
						collection.AddError(Resources.Validation_PropertyNotSet, CommonWorkflowStrings.Timeout);
					}
					else
					{
						int tmp;
						if (!TokenParser.HasTokens(this.queryOptions.ActivityTimeoutInSeconds)
							&& !Int32.TryParse(this.queryOptions.ActivityTimeoutInSeconds, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out tmp))
						{
							string errorMsg = WER.FormatErrorMessage(WFErr.InvalidNumber, this.queryOptions.ActivityTimeoutInSeconds,
								CommonWorkflowStrings.Timeout);
							collection.AddError(errorMsg);
						}
					}
				}
			}
			#endregion
		}

		/// <summary>
		/// Called after the value of a property of the proxy is changed.
		/// </summary>
		protected override void OnPropertyChanged(string property, object oldValue, object newValue)
		{
			if (property == DataSourceIdPropertyName)
			{
				base.OnPropertyChanged(property, oldValue, newValue);
				// The designer's cached source is dropped so it does not keep querying the
				// previous source; Criteria is then refreshed because its columns come from that
				// source.
				this.designer.DataSource = null;
				base.NotifyPropertyRefresh(CriteriaPropertyName, false, true, true);
			}
			else
				base.OnPropertyChanged(property, oldValue, newValue);
		}

		#endregion
	}

	#endregion
}
