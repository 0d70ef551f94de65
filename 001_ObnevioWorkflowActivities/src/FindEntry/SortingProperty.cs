/*
 * Describes one sort key, which is either a standard column or a named field, together with
 * whether it sorts ascending. The property type decides which member is meaningful, and the
 * constructors, Equals, the XML methods and GetPropertyName all switch on it. GetPropertyName
 * gives the display name that SortingOptions uses to match properties and to build summaries.
 */
namespace Obnevio.Workflow.Activities.FindEntry;

using Obnevio.ComponentModel;
using Obnevio.Connection.Lfso;
using Obnevio.Serialization;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities.RetrieveFieldValue;
using System;
using System.Collections.Generic;
using System.Xml;

[Serializable]
[PrimitiveSerializable]
[MemberwiseSerializable]
public class SortingProperty : ICloneable, ILfSerializable, IEquatable<SortingProperty>
{
    public const string XmlElementName = "SortingProperty";
    private const string XmlAttributeType = "Type";
    private const string XmlAttributeAscending = "Ascending";
    private const string XmlAdditionalCol = "Column";

    /// <summary>
    /// Dictionary for determining the value of the sorting order when given a bool
    /// </summary>
    public static readonly Dictionary<bool, string> SortingText = new Dictionary<bool, string>()
{
    { true, Resources.SortingAscending },
    { false, Resources.SortingDescending },
};

    private SortingPropertyType propertyType;
    private LFColumnType column;
    private FieldNameInformation? field;
    private bool sortAscending;

    /// <summary>
    /// The value must be an LFColumnType for Column or a FieldNameInformation for Field, or the
    /// cast throws. The field is cloned so that later changes to the caller's object do not reach
    /// this property. A new property always sorts ascending.
    /// </summary>
    public SortingProperty(SortingPropertyType propertyType, object value)
    {
        this.sortAscending = true;
        this.propertyType = propertyType;
        switch (this.propertyType)
        {
            case SortingPropertyType.Column:
                this.column = (LFColumnType)value;
                this.field = null;
                break;
            case SortingPropertyType.Field:
                this.column = LFColumnType.lfUnknown;
                this.field = ((FieldNameInformation)value).Clone();
                break;
            default:
                this.column = LFColumnType.lfUnknown;
                this.field = null;
                break;
        }
    }

    /// <summary>
    /// Used before ReadXml: type None, no column or field, sorting ascending.
    /// </summary>
    public SortingProperty()
    {
        this.sortAscending = true;
        this.propertyType = SortingPropertyType.None;
        this.column = LFColumnType.lfUnknown;
        this.field = null;
    }

    public SortingPropertyType PropertyType
    {
        get
        {
            return this.propertyType;
        }
        set
        {
            this.propertyType = value!;
        }
    }

    public bool SortAscending
    {
        get
        {
            return this.sortAscending;
        }
        set
        {
            this.sortAscending = value!;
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
            this.column = value!;
        }
    }

    public FieldNameInformation? Field
    {
        get
        {
            return this.field;
        }
        set
        {
            this.field = value!;
        }
    }

    public SortingProperty Clone()
    {
        // The field is the only reference member, so it alone needs its own clone.
        var clone = (SortingProperty)this.MemberwiseClone();
        if (this.field != null)
        {
            clone.field = this.field.Clone();
        }
        return clone;
    }

    object ICloneable.Clone()
    {
        return this.Clone();
    }

    public bool Equals(SortingProperty other)
    {
        if (this.propertyType != other.propertyType)
        {
            return false;
        }

        if (this.sortAscending != other.sortAscending)
        {
            return false;
        }

        // Once type and direction match, only the member that the type selects is compared; for
        // Field the field names are compared as strings.
        var arePropertiesEqual = false;
        switch (this.propertyType)
        {
            case SortingPropertyType.Column:
                arePropertiesEqual = this.column == other.column;
                break;
            case SortingPropertyType.Field:
                arePropertiesEqual = this.field?.Field == other.field?.Field;
                break;
        }

        if (!arePropertiesEqual)
        {
            return false;
        }

        return true;
    }

    public void ReadXml(XmlReader reader, Version? version, IServiceProvider provider)
    {
        if (reader.Name == XmlElementName)
        {
            // An empty element keeps the constructor defaults.
            if (reader.IsEmptyElement)
            {
                reader.ReadEmptyElement();
                return;
            }

            // Both attributes must be read while the reader is still on the start element, before
            // Read moves it to the children.
            this.propertyType = reader.GetAttributeAsEnum<SortingPropertyType>(XmlAttributeType);
            this.sortAscending = reader.GetAttributeAsBoolean(XmlAttributeAscending);
            switch (this.propertyType)
            {
                case SortingPropertyType.Column:
                    reader.Read();
                    if (reader.Name == XmlAdditionalCol)
                    {
                        // The column is stored as its integer value, matching the int that
                        // WriteXml writes.
                        this.column = (LFColumnType)reader.ReadElementContentAsInt();
                    }
                    else
                    {
                        // The type is reset to None before the unexpected-element error is raised.
                        this.propertyType = SortingPropertyType.None;
                        reader.ThrowUnexpectedElementError(XmlAdditionalCol);
                    }

                    // Consumes the closing SortingProperty tag after the Column child.
                    reader.ReadEndElement();
                    break;
                case SortingPropertyType.Field:
                    reader.Read();
                    this.field = new FieldNameInformation();
                    // FieldNameInformation reads its own child element before the closing tag is
                    // consumed below.
                    this.field.ReadXml(reader, version, provider);

                    reader.ReadEndElement();
                    break;
            }
        }
        else
        {
            reader.ThrowUnexpectedElementError(XmlElementName);
        }
    }

    public void WriteXml(System.Xml.XmlWriter writer, System.IServiceProvider provider)
    {
        writer.WriteStartElement(XmlElementName);
        // Example: a CreateDate column sorted descending is written with the Type and Ascending
        // attributes and a Column child holding the enum's integer value.
        writer.WriteAttributeString(XmlAttributeType, this.propertyType);
        writer.WriteAttributeString(XmlAttributeAscending, this.sortAscending);

        switch (this.propertyType)
        {
            case SortingPropertyType.Column:
                writer.WriteStartElement(XmlAdditionalCol);
                writer.WriteValue((int)this.column);
                writer.WriteEndElement();
                break;
            case SortingPropertyType.Field:
                this.field.WriteXml(writer, provider);
                break;
        }

        writer.WriteEndElement();
    }

    public string GetPropertyName()
    {
        // Starts with the property type's display name, which remains the result when the type is
        // neither Column nor Field.
        string value = AttributeHelper.GetEnumDisplayName(this.propertyType);
        switch (this.propertyType)
        {
            case SortingPropertyType.Column:
                value = AttributeHelper.GetEnumDisplayName(this.column);
                break;
            case SortingPropertyType.Field:
                value = this.Field!.Field;
                break;
        }
        return value;
    }

    public string GetSummary()
    {
        try
        {
            // Produces the property name, a colon and the resource text for ascending or
            // descending, for example the Name column's display name followed by the ascending
            // text.
            return string.Format("{0} : {1}", this.GetPropertyName(), SortingText[this.sortAscending]);
        }
        catch (KeyNotFoundException)
        {
            return this.GetPropertyName();
        }
    }
}
