using System;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.Workflow.Activities;

namespace Obnevio.Workflow.ComponentModel.Data;

/// <summary>
/// Represents an <see cref="ILfSerializable"/> version of <see cref="DataColumn"/>.
/// </summary>
public class WorkflowDataColumn : ILfSerializable
{
    /// <summary>
    /// The xml element name for this object.
    /// </summary>
    public const string XmlElementName = "Column";

    /// <summary>
    /// The xml attribute name for the name of the column.
    /// </summary>
    public const string XmlAttributeName = "Name";

    /// <summary>
    /// The xml attribute name for the column type.
    /// </summary>
    public const string XmlAttributeColumnType = "ColumnType";

    /// <summary>
    /// The xml attribute name for the metatype.
    /// </summary>
    public const string XmlAttributeMetaType = "MetaType";

    /// <summary>
    /// The xml attribute name for the display name of the column.
    /// </summary>
    public const string XmlAttributeDisplayName = "DisplayName";

    private string name;
    private Type columnType;
    private string displayName;
    private TokenMetaTypes metaType;

    /// <summary>
    /// Initializes a new instance of the <see cref="WorkflowDataColumn"/> class.
    /// </summary>
    public WorkflowDataColumn()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="WorkflowDataColumn"/> class with displayName = name.
    /// </summary>
    /// <param name="name">Name of column.</param>
    /// <param name="columnType">The type of column.</param>
    public WorkflowDataColumn(string name, Type columnType)
    {
        this.name = name;
        this.columnType = columnType;
        this.metaType = TokenMetaTypes.Empty;
        this.displayName = name;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="WorkflowDataColumn"/> class.
    /// </summary>
    /// <param name="name">Name of column.</param>
    /// <param name="columnType">The type of column.</param>
    /// <param name="displayName">Display name of column.</param>
    public WorkflowDataColumn(string name, Type columnType, string displayName)
    {
        this.name = name;
        this.columnType = columnType;
        this.displayName = displayName;
        this.metaType = TokenMetaTypes.Empty;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="WorkflowDataColumn"/> class.
    /// </summary>
    /// <param name="name">Name of column.</param>
    /// <param name="columnType">The type of column.</param>
    /// <param name="displayName">Display name of column.</param>
    /// <param name="metaType">The type of column.</param>
    public WorkflowDataColumn(string name, Type columnType, string displayName, TokenMetaTypes metaType)
    {
        this.name = name;
        this.columnType = columnType;
        this.displayName = displayName;
        this.metaType = metaType;
    }

    /// <summary>
    /// Gets or sets the name of the column.
    /// </summary>
    /// <value>The name of the column.</value>
    public string Name
    {
        get
        {
            return this.name;
        }

        set
        {
            this.name = value;
        }
    }

    /// <summary>
    /// Gets or sets the type of the column.
    /// </summary>
    /// <value>The type of the column.</value>
    public Type ColumnType
    {
        get
        {
            return this.columnType;
        }

        set
        {
            this.columnType = value;
        }
    }

    /// <summary>
    /// Gets or sets the display name of the column.
    /// </summary>
    /// <value>The display name of the column.</value>
    public string DisplayName
    {
        get
        {
            return this.displayName;
        }

        set
        {
            this.displayName = value;
        }
    }

    /// <summary>
    /// Gets or sets the meta type of the column.
    /// </summary>
    public TokenMetaTypes MetaType
    {
        get
        {
            return this.metaType;
        }

        set
        {
            this.metaType = value;
        }
    }

    /// <inheritdoc />
    public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
    {
        if (reader.Name == XmlElementName)
        {
            this.name = reader.GetAttribute(XmlAttributeName);
            string typeName = reader.GetAttribute(XmlAttributeColumnType);
            // Type names that cannot be resolved become object instead of throwing, so column
            // types from unloaded assemblies still read.
            this.columnType = Type.GetType(typeName, false);
            if (this.columnType == null)
            {
                this.columnType = typeof(object);
            }

            // A missing or unknown MetaType attribute gives Empty.
            this.metaType = XmlUtility.GetAttributeAsEnum<TokenMetaTypes>(reader, XmlAttributeMetaType, TokenMetaTypes.Empty);
            this.displayName = reader.GetAttribute(XmlAttributeDisplayName);
            XmlUtility.ReadEmptyElement(reader, null);
        }
    }

    /// <inheritdoc />
    public void WriteXml(XmlWriter writer, IServiceProvider provider)
    {
        writer.WriteStartElement(XmlElementName);
        writer.WriteAttributeString(XmlAttributeName, this.name);
        // System types are written by full name only; any other type needs its assembly-qualified
        // name for Type.GetType to resolve it when read back.
        string columnTypeString = this.columnType.FullName.StartsWith("System.", StringComparison.Ordinal) ? this.columnType.FullName : this.columnType.AssemblyQualifiedName;
        writer.WriteAttributeString(XmlAttributeColumnType, columnTypeString);
        XmlUtility.WriteAttributeString(writer, XmlAttributeMetaType, this.metaType);
        writer.WriteAttributeString(XmlAttributeDisplayName, this.displayName);
        writer.WriteEndElement();
    }
}
