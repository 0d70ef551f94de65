/*
 * Keeps two lists of sort properties for the Find Entry activity: the priority list, in the order
 * sorting is applied, and the list of properties available to choose from, which starts as five
 * standard columns. UpdateSortingPriorityList keeps the priority list within the available list by
 * matching display names from SortingProperty.GetPropertyName. Clone and Equals work item by item
 * through SortingProperty. ReadXml and WriteXml nest a SortList and an AvailableList element, each
 * holding SortingProperty elements, inside a SortingOptions element.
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

[Serializable]
[PrimitiveSerializable]
[MemberwiseSerializable]
[SRFormatSummary("SortingPropertiesSummaryFormat", new string[] { nameof(SortingOptions.SummaryValues) })]
public class SortingOptions : ICloneable, IEquatable<SortingOptions>, ILfSerializable
{
    public const string XmlElementName = "SortingOptions";
    private const string SummaryValuesPropertyName = nameof(SortingOptions.SummaryValues);
    private const string XmlElementSortPriorityList = "SortList";
    private const string XmlElementAvailablePropertyList = "AvailableList";

    // Starts empty; only the available list gets defaults, in the constructor.
    private List<SortingProperty> sortPriorityList = new List<SortingProperty>();
    private List<SortingProperty>? availablePropertyList;

    /// <summary>
    /// Initialize a new instance of the SortingOptions
    /// </summary>
    public SortingOptions()
    {
        // Filling the available list here means that an instance read from XML without an
        // AvailableList keeps these five defaults.
        this.availablePropertyList = CreateDefaultColumn();
    }

    /// <summary>
    /// Gets the number of priority
    /// </summary>
    public int Count
    {
        get
        {
            // Returns 0 when SortPriorityList has been set to null.
            if (this.SortPriorityList == null)
            {
                return 0;
            }
            return this.SortPriorityList.Count;
        }
    }

    public string SummaryValues 
    {
        get
        {
            StringBuilder summaryProperties = new StringBuilder();
            // Writes one bullet line per priority entry, in priority order, showing each
            // property's display name.
            foreach (SortingProperty sortingProperty in this.sortPriorityList!)
            {
                summaryProperties.AppendBulletLine(sortingProperty.GetPropertyName(), false);
            }
            return summaryProperties.ToString();
        }
    }
    /// <summary>
    /// List of properties in SortPriorityList
    /// </summary>
    public List<SortingProperty> SortPriorityList
    {
        get
        {
            return this.sortPriorityList;
        }
        set
        {
            this.sortPriorityList = value!;
        }
    }

    /// <summary>
    /// List of properties in AvailablePropertyList
    /// </summary>
    public List<SortingProperty>? AvailablePropertyList
    {
        get
        {
            return this.availablePropertyList;
        }
        set
        {
            this.availablePropertyList = value;
        }
    }

    /// <summary>
    /// Create a new default sorting property column (column 1 and 2)
    /// </summary>
    public static List<SortingProperty> CreateDefaultColumn()
    {
        // Builds new objects on every call, so callers can change the returned list without
        // affecting other instances.
        List<SortingProperty> availableSortingProperties = new List<SortingProperty>();

        availableSortingProperties.Add(new SortingProperty(SortingPropertyType.Column, LFColumnType.Name));
        availableSortingProperties.Add(new SortingProperty(SortingPropertyType.Column, LFColumnType.CreateDate));
        availableSortingProperties.Add(new SortingProperty(SortingPropertyType.Column, LFColumnType.CreatorName));
        availableSortingProperties.Add(new SortingProperty(SortingPropertyType.Column, LFColumnType.LastDate));
        availableSortingProperties.Add(new SortingProperty(SortingPropertyType.Column, LFColumnType.ModifierName));

        return availableSortingProperties;
    }

    /// <summary>
    /// Checks to see if the following sorting property exist in the list
    /// </summary>
    /// <param name="key">sorting property object</param>
    /// <param name="list">list of sorting properties</param>
    /// <returns>true if it exists,false if not.</returns>
    public static bool PropertyExistInList(SortingProperty key, IList<SortingProperty> list)
    {
        // Matches by display name only, so sort direction is ignored: an ascending and a
        // descending Name property count as the same.
        return list.Any(item => (item.GetPropertyName() == key.GetPropertyName()));
    }

    /// <summary>
    /// Make sure all properties in the SortingPriorityList exist within the available property list
    /// </summary>
    /// <returns>number of items removed</returns>
    public int UpdateSortingPriorityList()
    {
        // Removes each priority entry whose display name is missing from the available list and
        // returns how many were removed. Example: the priority list Name, then a field named
        // Amount, checked against the default available list, loses the field and returns 1.
        return this.sortPriorityList!.RemoveAll(it => !PropertyExistInList(it, this.availablePropertyList!));
    }

    public SortingOptions Clone()
    {
        // The memberwise copy would share both lists, so each one is replaced with a new list of
        // cloned properties.
        SortingOptions clone = (SortingOptions)this.MemberwiseClone();

        clone.SortPriorityList = new List<SortingProperty>();
        foreach (SortingProperty sortingProperty in this.SortPriorityList)
        {
            clone.SortPriorityList.Add(sortingProperty.Clone());
        }

        clone.AvailablePropertyList = new List<SortingProperty>();
        foreach (SortingProperty sortingProperty in this.AvailablePropertyList!)
        {
            clone.AvailablePropertyList.Add(sortingProperty.Clone());
        }

        return clone;
    }

    object ICloneable.Clone()
    {
        return this.Clone();
    }

    public bool Equals(SortingOptions other)
    {
        // Both lists must match in length and then item by item at the same index, so the same
        // properties in a different order are not equal.
        if (this.SortPriorityList.Count != other.SortPriorityList.Count)
        {
            return false;
        }

        if (this.AvailablePropertyList.Count != other.AvailablePropertyList.Count)
        {
            return false;
        }

        if (other.SortPriorityList.Where((t, i) => !this.SortPriorityList[i].Equals(t)).Any())
        {
            return false;
        }

        if (other.AvailablePropertyList.Where((t, i) => !this.AvailablePropertyList[i].Equals(t)).Any())
        {
            return false;
        }

        return true;
    }

    public void ReadXml(XmlReader reader, Version? version, IServiceProvider provider)
    {
        if (reader.Name == XmlElementName)
        {
            // An empty SortingOptions element leaves both lists as they are; for a new instance
            // that means an empty priority list and the five default available properties.
            if (reader.IsEmptyElement)
            {
                reader.ReadEmptyElement();
                return;
            }

            reader.Read();

            if (reader.Name == XmlElementSortPriorityList)
            {
                // The list is cleared first, so entries from the XML replace what was there
                // instead of extending it.
                this.SortPriorityList.Clear();
                if (!reader.IsEmptyElement)
                {
                    reader.Read();
                    // Each SortingProperty.ReadXml call consumes one property element. The loop
                    // stops when the reader reaches the closing SortList tag or the end of input.
                    do
                    {
                        SortingProperty property = new SortingProperty();

                        property.ReadXml(reader, version, provider);

                        this.SortPriorityList.Add(property);
                    }
                    while (reader.Name != XmlElementSortPriorityList && reader.NodeType != XmlNodeType.None);

                    reader.ReadEndElement();
                }
                else
                {
                    reader.ReadEmptyElement();
                }
            }

            // Either list element may be absent, and a missing AvailableList keeps the current
            // available properties.
            if (reader.Name == XmlElementAvailablePropertyList)
            {
                this.AvailablePropertyList!.Clear();
                if (!reader.IsEmptyElement)
                {
                    reader.Read();
                    do
                    {
                        SortingProperty property = new SortingProperty();

                        property.ReadXml(reader, version, provider);

                        this.AvailablePropertyList.Add(property);
                    }
                    while (reader.Name != XmlElementAvailablePropertyList && reader.NodeType != XmlNodeType.None);

                    reader.ReadEndElement();
                }
                else
                {
                    reader.ReadEmptyElement();
                }
            }

            // Consumes the closing SortingOptions tag.
            reader.ReadEndElement();
        }
        else
        {
            reader.ThrowUnexpectedElementError(XmlElementName);
        }
    }

    public void WriteXml(System.Xml.XmlWriter writer, System.IServiceProvider provider)
    {
        writer.WriteStartElement(XmlElementName);

        // Both lists are written even when they are empty. In that case the writer produces an
        // empty element, which ReadXml handles through its IsEmptyElement branches.
        writer.WriteStartElement(XmlElementSortPriorityList);
        foreach (SortingProperty property in this.SortPriorityList)
        {
            property.WriteXml(writer, provider);
        }
        writer.WriteEndElement();

        writer.WriteStartElement(XmlElementAvailablePropertyList);
        foreach (SortingProperty property in this.AvailablePropertyList!)
        {
            property.WriteXml(writer, provider);
        }
        writer.WriteEndElement();

        writer.WriteEndElement();
    }
}
