using System;
using System.Collections.Generic;
using System.Xml;
using Obnevio.Serialization;

namespace Obnevio.Workflow.ComponentModel.Data;

/// <summary>
/// Represents additional results to be persisted with the data.
/// </summary>
public class AdditionalDataResults : ILfSerializable
{
    /// <summary>
    /// The xml element name for this object.
    /// </summary>
    public const string XmlElementName = "AdditionalDataResults";

    /// <summary>
    /// The xml element name for holding the property columns.
    /// </summary>
    public const string XmlElementColumns = "Columns";

    /// <summary>
    /// The xml element name for a column.
    /// </summary>
    public const string XmlElementColumn = "Column";

    /// <summary>
    /// The xml attribute for the size
    /// </summary>
    public const string XmlAttributeSize = "Size";

    private Dictionary<string, long> columnSizes = new Dictionary<string, long>();

    /// <summary>
    /// Gets the sizes of the columns that were successfully inserted.
    /// </summary>
    /// <value>The column sizes.</value>
    public Dictionary<string, long> ColumnSizes
    {
        get
        {
            return this.columnSizes;
        }
    }

    /// <summary>
    /// Set the column sizes of a field to the greatest size.
    /// </summary>
    /// <param name="name">The column name.</param>
    /// <param name="value">The column value.</param>
    /// <param name="valueString">The string form of the column value.</param>
    public void SetColumnsSizes(string name, object value, string valueString)
    {
        if (!this.columnSizes.TryGetValue(name, out long currentBytes))
        {
            currentBytes = 0;
        }

        // Two bytes per character, matching UTF-16 storage; for example "abc" counts as 6.
        long newBytes = valueString != null ? valueString.Length * 2 : 0;
        if (value is byte[])
        {
            // For byte arrays the raw length replaces the string estimate.
            newBytes = ((byte[])value).Length;
        }

        // Null values never create or grow an entry, and sizes only ever grow, so each entry holds
        // the largest size seen.
        if (value != null && newBytes > currentBytes)
        {
            this.columnSizes[name] = newBytes;
        }
    }

    /// <inheritdoc />
    public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
    {
        if (reader.Name == XmlElementName)
        {
            reader.ReadStartElement(XmlElementName);
            // Checked on the Columns element after the outer start tag has been consumed.
            bool isEmpty = reader.IsEmptyElement;
            reader.ReadStartElement(XmlElementColumns);
            if (!isEmpty)
            {
                while (reader.Name == XmlElementColumn)
                {
                    // The size is read from the attribute before the content read moves the reader
                    // past the element.
                    long size = XmlUtility.GetAttributeAsInt64(reader, XmlAttributeSize);
                    string name = reader.ReadElementContentAsString();
                    // A repeated column name keeps the last size read.
                    this.columnSizes[name] = size;
                }

                reader.ReadEndElement();
            }

            reader.ReadEndElement();
        }
    }

    /// <inheritdoc />
    public void WriteXml(XmlWriter writer, IServiceProvider provider)
    {
        writer.WriteStartElement(XmlElementName);

        writer.WriteStartElement(XmlElementColumns);
        foreach (KeyValuePair<string, long> item in this.columnSizes)
        {
            writer.WriteStartElement(XmlElementColumn);
            XmlUtility.WriteAttributeString(writer, XmlAttributeSize, item.Value);
            writer.WriteValue(item.Key);
            writer.WriteEndElement();
        }

        writer.WriteEndElement();

        writer.WriteEndElement();
    }
}
