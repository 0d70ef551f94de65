/*
 * Keeps the ordered list of extra columns, stored as integer column type values, to be returned
 * for a found entry. The list serializes as an ExtraColumns element with one ExtraColumn child per
 * value. SummaryValues turns the list into bulleted display names for the summary text.
 */
namespace Obnevio.Workflow.Activities.FindEntry;

using Obnevio.ComponentModel;
using Obnevio.Connection.Lfso;
using Obnevio.Serialization;
using Obnevio.Workflow;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

/// <summary>
/// Contains options for data that should be found on the found entry.
/// </summary>
[Serializable]
[PrimitiveSerializable]
[MemberwiseSerializable]
[SRFormatSummary("AdditionalPropertiesSummaryFormat", new string[] { nameof(AdditionalColumnOptions.SummaryValues) })]
public class AdditionalColumnOptions : ICloneable, IEquatable<AdditionalColumnOptions>, ILfSerializable
{
    public const string XmlElementName = "ExtraColumns";
    private const string SummaryValuesPropertyName = nameof(AdditionalColumnOptions.SummaryValues);
    private const string XmlElementExtraColumn = "ExtraColumn";

    private List<int> columns = new List<int>();

       // Returns 0 rather than throwing when Columns has been set to null.
       public int Count
    {
        get
        {
            if (this.columns == null)
            {
                return 0;
            }
            return this.columns.Count;
        }
    }

    /// <summary>
    /// Additional Columns that the options will include in the FindEntry activity.
    /// </summary>
    public List<int> Columns
    {
        get
        {
            return this.columns;
        }
        set
        {
            this.columns = value!;
        }
    }
    public string SummaryValues
    {
        get
        {
            // Each stored int is unboxed as an LFColumnType, so each entry becomes one bullet line
            // with that enum's display name.
            IEnumerable<LFColumnType> lFColumnTypes = this.columns!.Cast<LFColumnType>();
            StringBuilder summaryProperties = new StringBuilder();
            foreach (LFColumnType column in lFColumnTypes)
            {
                summaryProperties.AppendBulletLine(AttributeHelper.GetEnumDisplayName(column), false);
            }
            return summaryProperties.ToString();
        }
        // The setter ignores assignments, and the text is rebuilt from the current columns on
        // every read.
        set { }
    }

    public AdditionalColumnOptions Clone()
    {
        AdditionalColumnOptions clone = (AdditionalColumnOptions)this.MemberwiseClone();
        // Copies the list so that adding or removing columns on the clone does not change the
        // original.
        clone.columns = new List<int>(this.columns);

        return clone;
    }

    object ICloneable.Clone()
    {
        return this.Clone();
    }

    // Order matters: columns [3, 5] and [5, 3] have the same count but differ at index 0, so they
    // are not equal.
    public bool Equals(AdditionalColumnOptions other)
    {
        if (this.columns.Count != other.columns.Count)
        {
            return false;
        }

        for (int i = 0; i < other.Columns.Count; i++)
        {
            if (this.columns[i] != other.columns[i])
            {
                return false;
            }
        }

        return true;
    }

    public void ReadXml(XmlReader reader, Version? version, IServiceProvider provider)
    {
        if (reader.Name == XmlElementName)
        {
            // The list read from the element replaces the existing list rather than adding to it.
            this.Columns = reader.ReadStringListAsInt(XmlElementName, version, provider, true);
        }
        else
        {
            reader.ThrowUnexpectedElementError(XmlElementName);
        }
    }

    public void WriteXml(System.Xml.XmlWriter writer, System.IServiceProvider provider)
    {
        writer.WriteStringList(this.Columns, XmlElementName, XmlElementExtraColumn, provider);
    }
}
