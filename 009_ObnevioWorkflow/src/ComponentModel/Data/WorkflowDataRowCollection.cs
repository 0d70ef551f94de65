using System;
using System.Collections.Generic;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.Workflow.Activities;

namespace Obnevio.Workflow.ComponentModel.Data;

/// <summary>
/// Provides serialization functionality to a table of rows.
/// </summary>
public class WorkflowDataRowCollection : List<WorkflowDataRow>, ILfSerializable
{
    /// <summary>
    /// The Xml element name of the object.
    /// </summary>
    public const string XmlElementName = "Rows";

    private WorkflowDataTable table;
    private AdditionalDataResults additionalDataResults = new AdditionalDataResults();

    internal WorkflowDataRowCollection(WorkflowDataTable table)
    {
        this.table = table;
    }

    /// <summary>
    /// Gets the additional data details for rows in this table.
    /// </summary>
    public AdditionalDataResults AdditionalDataResults
    {
        get
        {
            return this.additionalDataResults;
        }
    }

    /// <summary>
    /// Creates a new row of data, and populates it with values.
    /// </summary>
    /// <param name="columns">An <see cref="WorkflowDataColumnCollection"/> containing column details.</param>
    /// <param name="value">Object array containing the values to put in the row.</param>
    /// <returns>A <see cref="WorkflowDataRow"/> containing the value from array object.</returns>
    public static WorkflowDataRow CreateRow(WorkflowDataColumnCollection columns, object[] value)
    {
        WorkflowDataRow row = new WorkflowDataRow();
        // Extra values or extra columns are ignored; the row holds min(values, columns) entries,
        // for example 2 values for 3 columns gives 2 entries.
        for (int i = 0; i < value.Length && i < columns.Count; i++)
        {
            row[columns[i].Name] = value[i];
        }

        return row;
    }

    /// <summary>
    /// Adds a new row of data to a <see cref="WorkflowDataRow" />, and populates it
    /// with values.
    /// </summary>
    /// <param name="values">An object array containing the values to put in the row.</param>
    /// <returns>A <see cref="WorkflowDataRow"/>.</returns>
    public WorkflowDataRow AddDataRow(params object[] values)
    {
        WorkflowDataRow row = CreateRow(this.table.Columns, values);
        this.Add(row);
        return row;
    }

    /// <summary>
    /// Populates object from Xml.
    /// </summary>
    /// <param name="reader">The Xml reader.</param>
    /// <param name="version">The version of the document.</param>
    /// <param name="provider">The service provider.</param>
    public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
    {
        if (reader.Name == XmlElementName)
        {
            // Both maps are built from the table's columns once per read, so the columns must be
            // loaded before the rows.
            Dictionary<string, Type> typeMap = new Dictionary<string, Type>();
            Dictionary<string, TokenMetaTypes> metaTypeMap = new Dictionary<string, TokenMetaTypes>();
            foreach (WorkflowDataColumn column in this.table.Columns)
            {
                typeMap[column.Name] = column.ColumnType;
                metaTypeMap[column.Name] = column.MetaType;
            }

            bool isEmpty = reader.IsEmptyElement;
            reader.Read();
            if (!isEmpty)
            {
                do
                {
                    WorkflowDataRow row = new WorkflowDataRow(reader, typeMap, metaTypeMap);
                    this.Add(row);
                }
                while (reader.Name != XmlElementName && reader.NodeType == XmlNodeType.Element);
                reader.ReadEndElement();
            }
        }
    }

    /// <summary>
    /// Writes object as Xml.
    /// </summary>
    /// <param name="writer">The Xml writer to write to.</param>
    /// <param name="provider">The service provider.</param>
    public void WriteXml(XmlWriter writer, IServiceProvider provider)
    {
        Dictionary<string, Type> typeMap = new Dictionary<string, Type>();
        foreach (WorkflowDataColumn column in this.table.Columns)
        {
            typeMap[column.Name] = column.ColumnType;
        }

        writer.WriteStartElement(XmlElementName);

        foreach (WorkflowDataRow row in this)
        {
            // Each row write updates the shared column-size statistics.
            row.WriteXml(writer, provider, this.additionalDataResults);
        }

        writer.WriteEndElement();
    }
}
