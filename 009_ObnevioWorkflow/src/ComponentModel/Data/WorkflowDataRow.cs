using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;

namespace Obnevio.Workflow.ComponentModel.Data;

/// <summary>
/// Represents a row of data in a <see cref="WorkflowDataTable"/>, similar to a <see cref="DataRow"/>.
/// </summary>
[Serializable]
public partial class WorkflowDataRow : Dictionary<string, object>
{
    /// <summary>
    /// The xml element name for this object.
    /// </summary>
    public const string XmlElementName = "Row";

    /// <summary>
    /// Initializes a new instance of the <see cref="WorkflowDataRow"/> class.
    /// </summary>
    public WorkflowDataRow()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="WorkflowDataRow"/> class.
    /// </summary>
    /// <param name="rowType">The type of the row.</param>
    public WorkflowDataRow(WorkflowDataRowType rowType)
    {
        this.RowType = rowType;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="WorkflowDataRow"/> class.
    /// </summary>
    /// <param name="reader">The XmlReader containing the contents of the row.</param>
    internal WorkflowDataRow(XmlReader reader)
    {
        // Rows built from XML attributes are always marked as attribute rows, and every value is
        // kept as a string.
        this.RowType = WorkflowDataRowType.Attributes;
        for (int i = 0; i < reader.AttributeCount; i++)
        {
            reader.MoveToAttribute(i);
            string name = reader.Name;
            string val = reader.Value;
            // A repeated attribute name overwrites the earlier value.
            this[name] = val;
        }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="WorkflowDataRow"/> class.
    /// </summary>
    /// <param name="info">The serialization data of the object.</param>
    /// <param name="context">The context of the serialization.</param>
    protected WorkflowDataRow(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }

    /// <summary>
    /// Gets or sets the type of this row.
    /// </summary>
    public WorkflowDataRowType RowType { get; set; }
}
