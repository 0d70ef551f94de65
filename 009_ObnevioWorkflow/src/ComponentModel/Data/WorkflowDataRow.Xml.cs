using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace Obnevio.Workflow.ComponentModel.Data;

/// <summary>
/// A row as XML: &lt;Row&gt; holding one element per column, named by the column and holding its
/// value as invariant text; a null value is an empty element marked Null="true".
/// </summary>
public partial class WorkflowDataRow
{
    private const string NullAttribute = "Null";

    /// <summary>
    /// Reads the row the reader is on, each value as the type its column has, and moves past it;
    /// when the reader is not on a row, the row marks the end of the rows.
    /// </summary>
    internal WorkflowDataRow(XmlReader reader, Dictionary<string, Type> typeMap, Dictionary<string, TokenMetaTypes> metaTypeMap)
    {
        reader.MoveToContent();
        if (reader.NodeType != XmlNodeType.Element || reader.Name != XmlElementName)
        {
            this.RowType = WorkflowDataRowType.Eof;
            return;
        }
        this.RowType = WorkflowDataRowType.Row;
        bool isEmpty = reader.IsEmptyElement;
        reader.ReadStartElement();
        if (isEmpty)
            return;
        while (reader.NodeType == XmlNodeType.Element)
        {
            string name = XmlConvert.DecodeName(reader.LocalName);
            bool isNull = reader.GetAttribute(NullAttribute) == "true";
            string text = reader.ReadElementContentAsString();
            Type type;
            typeMap.TryGetValue(name, out type);
            this[name] = isNull ? null : FromText(text, type);
        }
        reader.ReadEndElement();
    }

    /// <summary>Writes the row, and records the size of each value in the results.</summary>
    public void WriteXml(XmlWriter writer, IServiceProvider provider, AdditionalDataResults results)
    {
        writer.WriteStartElement(XmlElementName);
        foreach (KeyValuePair<string, object> column in this)
        {
            string text = ToText(column.Value);
            writer.WriteStartElement(XmlConvert.EncodeLocalName(column.Key));
            if (column.Value == null)
                writer.WriteAttributeString(NullAttribute, "true");
            else
                writer.WriteString(text);
            writer.WriteEndElement();
            if (results != null)
                results.SetColumnsSizes(column.Key, column.Value, text);
        }
        writer.WriteEndElement();
    }

    private static string ToText(object value)
    {
        if (value == null)
            return null;
        if (value is byte[])
            return Convert.ToBase64String((byte[])value);
        if (value is DateTime)
            return XmlConvert.ToString((DateTime)value, XmlDateTimeSerializationMode.RoundtripKind);
        if (value is bool)
            return XmlConvert.ToString((bool)value);
        IFormattable formattable = value as IFormattable;
        return formattable != null ? formattable.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
    }

    private static object FromText(string text, Type type)
    {
        if (type == null || type == typeof(string) || type == typeof(object))
            return text;
        if (type == typeof(byte[]))
            return Convert.FromBase64String(text);
        if (type == typeof(Guid))
            return new Guid(text);
        if (type == typeof(DateTime))
            return XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.RoundtripKind);
        if (type == typeof(TimeSpan))
            return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
        if (type == typeof(bool))
            return XmlConvert.ToBoolean(text);
        return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }
}
