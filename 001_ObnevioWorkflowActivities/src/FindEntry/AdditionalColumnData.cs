/*
 * Holds one extra column value for an entry as a column type plus a boxed value, and stores it as
 * a single Item element. The element's attributes carry the column, the value as invariant-culture
 * text and a short type code. WriteXml picks the code from the value's runtime type through
 * GetTypeString, and ReadXml uses the code to parse the text back into the matching .NET type. A
 * null or DBNull value is replaced with the column's default value before writing.
 */
namespace Obnevio.Workflow.Activities.FindEntry;

using Obnevio.Connection.Lfso;
using Obnevio.Serialization;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Xml;

/// <summary>
/// Represents a row column name and value for an additional column found on an entry.
/// </summary>
[Serializable]
public class AdditionalColumnData : Obnevio.Serialization.ILfSerializable
{
    /// <summary>
    /// Each value is written as an Item element with only these three attributes, for example a
    /// Column for CreateDate, the date text as Value and DT as Type.
    /// </summary>
    private const string XmlElementDataItem = "Item";
    private const string XmlAttributeColumn = "Column";
    private const string XmlAttributeValue = "Value";
    private const string XmlAttributeType = "Type";

    private LFColumnType column;
    private object? value;

    public AdditionalColumnData()
    {

    }

    public AdditionalColumnData(LFColumnType column, object? value)
    {
        this.column = column;
        this.value = value;
    }

    public object? Value
    {
        get
        {
            return this.value;
        }
        set
        {
            this.value = value;
        }
    }

    public LFColumnType Column
    {
        get
        {
            return this.column;
        }
        set
        {
            this.column = value;
        }
    }

    public void ReadXml(XmlReader reader, Version? version, IServiceProvider provider)
    {
        if (reader.Name == XmlElementDataItem)
        {
            // Name is passed as the default column type.
            this.Column = reader.GetAttributeAsEnum<LFColumnType>(XmlAttributeColumn, LFColumnType.Name);
            string? type = reader.GetAttribute(XmlAttributeType);
            // The type code chooses the parser. ES is read as a string just like S, and an unknown
            // or missing code also falls back to a string.
            switch (type)
            {
                case "S":
                case "ES":
                    this.Value = reader.GetAttributeAsString(XmlAttributeValue, string.Empty);
                    break;
                case "B":
                    this.Value = reader.GetAttributeAsBoolean(XmlAttributeValue, false);
                    break;
                case "D":
                    this.Value = reader.GetAttributeAsDecimal(XmlAttributeValue, 0m);
                    break;
                case "I":
                    this.Value = reader.GetAttributeAsInt32(XmlAttributeValue, 0);
                    break;
                case "G":
                    this.Value = reader.GetAttributeAsGuid(XmlAttributeValue, Guid.Empty);
                    break;
                case "DT":
                    // Dates are parsed with the invariant culture, and AssumeLocal treats text
                    // without a time zone as local time.
                    this.Value = reader.GetAttributeAsInvariantDateTime(XmlAttributeValue, DateTimeStyles.AssumeLocal);
                    break;
                case "L":
                    this.Value = reader.GetAttributeAsInt64(XmlAttributeValue, 0L);
                    break;
                default:
                    this.Value = reader.GetAttributeAsString(XmlAttributeValue, string.Empty);
                    break;
            }
            // All the data sits in attributes, so one Read moves past the Item element to the next
            // node for the caller.
            reader.Read();
        }
        else
        {
            reader.ThrowUnexpectedElementError(XmlElementDataItem);
        }
    }

    public void WriteXml(XmlWriter writer, IServiceProvider provider)
    {
        // Replacing a missing value with the column default also changes Value on this instance,
        // so later reads of the property see the default instead of null.
        if (this.Value == null || Convert.IsDBNull(this.Value))
        {
            this.Value = EntryListingColumnsUtil.GetDefaultColumnValue(this.Column);
        }
        writer.WriteStartElement(XmlElementDataItem);
        writer.WriteAttributeString(XmlAttributeColumn, this.Column);
        // The invariant culture keeps numbers and dates independent of regional settings and
        // matches the invariant parsing in ReadXml.
        writer.WriteAttributeString(XmlAttributeValue, Convert.ToString(this.Value, CultureInfo.InvariantCulture));
        writer.WriteAttributeString(XmlAttributeType, GetTypeString(this.Column, this.Value));
        writer.WriteEndElement();
    }

    /// <summary>
    /// Maps the value's runtime type to one of the codes ReadXml understands: S, B, D, I, L, G or
    /// DT. Identity references, enums and geography data get S, so they read back as plain strings
    /// rather than their original types; any other type reaches the assert and also gets S.
    /// </summary>
    private static string GetTypeString(LFColumnType columnType, object? value)
    {
        if (value == null || Convert.IsDBNull(value))
        {
            value = EntryListingColumnsUtil.GetDefaultColumnValue(columnType);
        }

        if (value is string)
        {
            return "S";
        }
        else if (value is bool)
        {
            return "B";
        }
        else if (value is decimal)
        {
            return "D";
        }
        else if (value is int)
        {
            return "I";
        }
        else if (value is long)
        {
            return "L";
        }
        else if (value is Guid)
        {
            return "G";
        }
        else if (value is DateTime)
        {
            return "DT";
        }
        else if (value is System.Security.Principal.IdentityReference)
        {
            return "S";
        }
        else if (value is Enum)
        {
            return "S";
        }
        else if (value is Obnevio.Workflow.Activities.Geolocation.GeographyData)
        {
            return "S";
        }

        Debug.Assert(false, $"The additional column type '{value.GetType().FullName}' was not explicitly discovered.");
        return "S";
    }

}
