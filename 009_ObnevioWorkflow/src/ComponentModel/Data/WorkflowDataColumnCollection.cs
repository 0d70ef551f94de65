using System;
using System.Collections.Generic;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.Workflow.Activities;

namespace Obnevio.Workflow.ComponentModel.Data;

/// <summary>
/// Represents a serializable <see cref="DataColumnCollection"/>.
/// </summary>
public class WorkflowDataColumnCollection : List<WorkflowDataColumn>, ILfSerializable
{
    /// <summary>
    /// The Xml element name of the object.
    /// </summary>
    public const string XmlElementName = "Columns";

    /// <summary>
    /// Initializes a new instance of the <see cref="WorkflowDataColumnCollection"/> class.
    /// </summary>
    public WorkflowDataColumnCollection()
    {
    }

    /// <summary>
    /// Adds a <see cref="WorkflowDataColumn"/> with a <see cref="WorkflowDataColumn.Name"/> and <see cref="WorkflowDataColumn.ColumnType"/>
    /// </summary>
    /// <param name="name">The column name.</param>
    /// <param name="columnType">The column type.</param>
    public void Add(string name, Type columnType)
    {
        this.Add(new WorkflowDataColumn(name, columnType, name));
    }

    /// <summary>
    /// Adds a <see cref="WorkflowDataColumn"/> with a <see cref="WorkflowDataColumn.Name"/>, <see cref="WorkflowDataColumn.ColumnType"/> and <see cref="WorkflowDataColumn.DisplayName"/>.
    /// </summary>
    /// <param name="name">The column name.</param>
    /// <param name="columnType">The column type.</param>
    /// <param name="displayName">The display name of the column.</param>
    public void Add(string name, Type columnType, string displayName)
    {
        this.Add(new WorkflowDataColumn(name, columnType, displayName));
    }

    /// <summary>
    /// Adds a <see cref="WorkflowDataColumn"/> with a <see cref="WorkflowDataColumn.Name"/>, <see cref="WorkflowDataColumn.ColumnType"/> and <see cref="WorkflowDataColumn.DisplayName"/>
    /// and <see cref="WorkflowDataColumn.MetaType"/>.
    /// </summary>
    /// <param name="name">The column name.</param>
    /// <param name="columnType">The column type.</param>
    /// <param name="displayName">The display name of the column.</param>
    /// <param name="metaType">The column metatype.</param>
    public void Add(string name, Type columnType, string displayName, TokenMetaTypes metaType)
    {
        this.Add(new WorkflowDataColumn(name, columnType, displayName, metaType));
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
            // Captured before Read because afterwards the reader has moved on.
            bool isEmpty = reader.IsEmptyElement;
            reader.Read();
            if (!isEmpty)
            {
                // Assumes at least one Column child; the loop stops at the closing Columns tag or
                // at any node that is not an element.
                do
                {
                    WorkflowDataColumn column = new WorkflowDataColumn();
                    column.ReadXml(reader, version, provider);
                    this.Add(column);
                }
                while (reader.Name != XmlElementName && reader.NodeType == XmlNodeType.Element);
                // For an empty Columns element no end tag is consumed, because Read has already
                // moved past it.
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
        writer.WriteStartElement(XmlElementName);
        foreach (WorkflowDataColumn column in this)
        {
            column.WriteXml(writer, provider);
        }

        writer.WriteEndElement();
    }
}
