/*
 * Backs an update-data activity in the designer. It keeps a second set of criteria, the columns to
 * assign and their values, next to the inherited where criteria. Setting Criteria keeps both sets
 * on the same table by rebuilding UpdateColumns when the tables differ or are missing.
 * UpdateColumns is exposed through the generic property API (GetProperty, SetProperty,
 * GetPropertyNames). It is published as "ColumnCriteria", written to and read from XML after the
 * base properties, rewritten on token renames and validated against the table's columns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using Obnevio.Serialization;

using Obnevio.Collections;
using Obnevio.Project.Data;
using Obnevio.ComponentModel;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Data
{
    /// <summary>
    /// A proxy that represents an update data activity. 
    /// </summary>
    [SRBitmapAttribute("updateData")]
    [System.ComponentModel.Designer(typeof(UpdateDataActivityValidator), typeof(LFValidatorBase))]
    [CombinedPropertiesSummary("DataSourceInfo", "Criteria", "Criterions", "UpdateColumns",
                "QueryOptions")]
    [RegistryDesignerVisible(typeof(UpdateDataActivityProxy))]
    [SRDisplayName("UpdateDataActivity_Name")]
    [SRDescription("UpdateDataActivity_Desc")]
    [CommonWorkflowCategory("CategoryDatabase")]
    [HelpTopic("Update Data")]
    public class UpdateDataActivityProxy : DataActivityProxy
    {
        #region Properties

        /// <summary>
        /// Single key shared by property lookup, change and refresh notifications, and validation,
        /// so they all refer to the same property.
        /// </summary>
        private const string UpdateColumnsPropertyName = "UpdateColumns";

        /// <summary>
        /// Starts as an empty Criteria, so UpdateColumns is non-null until a caller assigns null.
        /// </summary>
        private Criteria updateColumns = new Criteria();

        
        /// <summary>
        /// Gets or sets the Where criteria. Columns to be updated must not be included in this criteria object.
        /// </summary>
        [SRDescription("UpdateDataActivity_Criteria_Desc")]
        [EditControl(typeof(CriteriaEditControl81), false)]
        [Obnevio.UI.Properties.PropertyDependency("DataSourceInfo",
            Obnevio.UI.Properties.PropertyDependencyRequirement.NotEmpty)]
        [CriteriaSummary()]
        [SRDisplayName("UpdateDataActivity_Criteria_Name")]
        [SRInstructions("UpdateDataActivity_Criteria_Inst")]
        [Sortable(13)]
        public override Criteria Criteria 
        {
            get
            {
                return base.Criteria;
            }
            set
            {
                base.Criteria = value;

                // Rebuilds only when the tables may differ: either side has no table, or the names
                // differ. For example, where criteria on Orders with update columns on Customers
                // are rebuilt, while Orders on both sides is left alone.
                if ((base.Criteria.Table == null) || (UpdateColumns.Table == null) || (base.Criteria.Table.Name != UpdateColumns.Table.Name))
                {
                    // Builds a new Criteria from the current one instead of mutating it, so the
                    // assignment below goes through the UpdateColumns setter and its change
                    // notification.
                    Criteria updateColumns = new Criteria(UpdateColumns);
                    // When the new where criteria has no table, no table is assigned here.
                    if (value.Table != null)
                    {
                        // Gives the update columns their own Table instance built from the where
                        // table, rather than sharing the reference.
                        updateColumns.Table = new Table(value.Table, true);
                    }

                    UpdateColumns = updateColumns;
                }
            }
        }

        /// <summary>
        /// Gets or sets the columns to update.
        /// </summary>
        [Sortable(14)]
        [SRDisplayName("UpdateDataActivity_UpdateColumns_Name")]
        [Obnevio.UI.Properties.PropertyDependency("Criteria",
            Obnevio.UI.Properties.PropertyDependencyRequirement.NotEmpty)]
        [SRListSummary("WithValuesSummary", UseBullets = true,
            ValueSummaryAttributeType = typeof(FormatSummaryAttribute), 
            ValueSummaryAttributeArgs = new object[] { "{0} = {1}", "Column", "Value" })]
        [SRInstructions("UpdateDataActivity_UpdateColumns_Inst")]
        [EditControl(typeof(UpdateDataEditControl), false)]
        public Criteria UpdateColumns
        {
            get
            {
                return updateColumns;
            }
            set
            {
                if (updateColumns != value)
                {
                    // The old value travels with the notification; an equal value raises nothing.
                    Criteria oldValue = updateColumns;
                    updateColumns = value;
                    OnPropertyChanged(UpdateColumnsPropertyName, oldValue, value);
                }
            }
        }

        
        /// <summary>
        /// Overridden only to hide it from browsing; get and set pass straight through to the base.
        /// </summary>
        [Browsable(false)]
        public override Obnevio.Workflow.Activities.Common.ResultSetSize ResultSetSize
        {
            get
            {
                return base.ResultSetSize;
            }
            set
            {
                base.ResultSetSize = value;
            }
        }

        /// <summary>
        /// Hidden and excluded as a binding source; the value still comes from the base.
        /// </summary>
        [BindingSource(false)]
        [Browsable(false)]
        public override WorkflowFileData ResultFile
        {
            get
            {
                return base.ResultFile;
            }
        }

        /// <summary>
        /// Tells the base class that this activity runs an update query.
        /// </summary>
        protected override DataQueryType QueryType
        {
            get { return DataQueryType.Update; }
        }

        /// <summary>
        /// The result set size is not published for this activity.
        /// </summary>
        protected override bool PublishResultSetSize
        {
            get
            {
                return false;
            }
        }
        #endregion // Properties

        #region Operations

        public override object GetProperty(string name)
        {
            // The comparison is exact and case-sensitive, as in SetProperty.
            if (name == UpdateColumnsPropertyName)
                return UpdateColumns;

            return base.GetProperty(name);
        }

        public override bool SetProperty(string name, object value)
        {
            if (name == UpdateColumnsPropertyName)
            {
                // A value that is not a Criteria throws InvalidCastException here; null passes the
                // cast.
                UpdateColumns = (Criteria)value;
                return true;
            }
            else if (name == "Table")
            {
                // Retargets the existing update columns in place, with no change event, and then
                // forces a refresh. Execution falls through, so the base still handles "Table" and
                // supplies the return value.
                if (updateColumns != null)
                    updateColumns.Table = (Table)value;

                NotifyPropertyRefresh(UpdateColumnsPropertyName, false, true, true);
            }
            return base.SetProperty(name, value);
        }

        public override System.Collections.ObjectModel.ReadOnlyCollection<string> GetPropertyNames()
        {
            // Copies the base names into a new list before appending, so the base collection is
            // untouched.
            List<string> names = new List<string>(base.GetPropertyNames());
            names.Add(UpdateColumnsPropertyName);
            return names.AsReadOnly();
        }

        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);

            // Runs after the base publishing, adding the update columns under their own
            // "ColumnCriteria" name.
            this.PublishCriteria(publisher, "ColumnCriteria", UpdateColumns);
        }

        public override void OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            base.OnTokenRenamed(oldName, newName, source, part, data);

            bool modified = false;

            // Works on a clone, so the live criteria changes only if at least one value was
            // rewritten. For example, if oldName appears in one of three values, only that
            // criterion changes and the clone is swapped in.
            Criteria updateColumns = this.updateColumns.Clone();
            string renamedToken;
            foreach (Criterion crit in updateColumns)
            {
                if (ActivityTokenUtil.UpdateNameOfTokens(crit.Value, oldName, newName, part, data, out renamedToken))
                {
                    crit.Value = renamedToken;
                    modified = true;
                }
            }

            if (modified)
            {
                // Assigns the field directly, bypassing the setter, so no property-changed event
                // fires; a refresh and a summary update are raised instead.
                this.updateColumns = updateColumns;
                NotifyPropertyRefresh(UpdateColumnsPropertyName, false, false, true);

                Description.RefreshSummary();
            }
        }
        #endregion // Operations

        #region Data

        /// <summary>
        /// This method reads the settings value for this FWE that have been saved out during a
        /// design time workflow save. These settings allow this activity to load appropriately
        /// on a client PC.
        /// </summary>
        protected override void ReadProperties(XmlReader reader)
        {
            // Update columns are read after the base properties, matching the order
            // WriteProperties uses; the XML is read into the existing instance.
            base.ReadProperties(reader);

            this.UpdateColumns.ReadXml(reader);
        }

        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);

            // The order must mirror ReadProperties, or the update columns would be read from the
            // wrong place.
            UpdateColumns.WriteXml(writer);
        }
        #endregion

        protected override void OnPropertyChanged(string property, object oldValue, object newValue)
        {
            base.OnPropertyChanged(property, oldValue, newValue);

            // A new data source invalidates the columns shown, so the update column list is
            // refreshed.
            if (property == "DataSourceId")
            {
                NotifyPropertyRefresh(UpdateColumnsPropertyName, false, true, true);
            }
        }

        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);

            if (propertyName == UpdateColumnsPropertyName)
            {
                // Used as a set of the table's column names; the values are ignored.
                Dictionary<string, object> columnNames = new Dictionary<string, object>();
                // With no table, or an empty list, columnNames stays empty. With no table and two
                // criterions, that gives one not-set error plus two not-found errors; an empty
                // list yields only its own error.
                if (UpdateColumns.Table == null || String.IsNullOrEmpty(UpdateColumns.Table.Name))
                {
                    collection.AddError(Obnevio.Workflow.Resources.Validation_PropertyNotSet, (int)PropertyErrorMessage.PropertyNotSet,
                            Resources.UpdateDataActivity_UpdateColumns_Name);
                }
                else if (UpdateColumns.Count == 0)
                {
                    collection.AddError(Obnevio.Workflow.Resources.Validation_MustSpecifyUpdateColumn, (int)PropertyErrorMessage.WhereColumnNotSpecified);
                }
                else
                {
                    foreach (Column col in UpdateColumns.Table.Columns)
                    {
                        columnNames[col.Name] = null;
                    }
                }

                // For example, with table columns Id and Name, a criterion on Email adds one error
                // naming Email.
                foreach (Criterion criteria in UpdateColumns)
                {
                    if (!columnNames.ContainsKey(criteria.Column.Name))
                    {
                        collection.AddError(Obnevio.Workflow.Resources.Validation_ColumnNotFoundInTable, (int)PropertyErrorMessage.DataColumnInvalid,
                            criteria.Column.Name);
                    }
                }

            }
        }

    }
}
