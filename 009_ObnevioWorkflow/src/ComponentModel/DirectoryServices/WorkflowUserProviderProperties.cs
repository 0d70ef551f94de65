using System;
using System.Collections.Generic;
using System.Xml;
using Obnevio.Serialization;

namespace Obnevio.Workflow.ComponentModel.DirectoryServices;

/// <summary>
/// Represents a collection of <see cref="WorkflowUserProperty"/>.
/// </summary>
public class WorkflowUserProviderProperties : ILfSerializable, ICloneable
{
    /// <summary>
    /// The xml element name for this object.
    /// </summary>
    public const string XmlElementName = "ProviderProperties";
    /// <summary>
    /// Holds at most one property per well-known type; a later property with the same type replaces
    /// the earlier one, both on read and on clone.
    /// </summary>
    private Dictionary<WellKnownPropertyType, WorkflowUserProperty> propertyMap
        = new Dictionary<WellKnownPropertyType, WorkflowUserProperty>();
    /// <summary>
    /// Keeps properties flagged as additional in insertion order, and duplicates are kept.
    /// </summary>
    private List<WorkflowUserProperty> addlProperties = new List<WorkflowUserProperty>();

    /// <summary>
    /// The user property that represents the account name for this provider.
    /// This will be serialized as a property with <see cref="WorkflowUserProperty.PropertyName"/> of <see cref="WellKnownProperty.AccountName"/>.
    /// </summary>
    public WorkflowUserProperty AccountNameProperty
    {
        get
        {
            // The indexer throws KeyNotFoundException when no Account property was ever set or
            // read, so a freshly constructed instance fails here.
            return this.propertyMap[WellKnownPropertyType.Account];
        }

        set
        {
            this.propertyMap[WellKnownPropertyType.Account] = value;
        }
    }

    /// <summary>
    /// The user property that represents the display name for this provider.
    /// This will be serialized as a property with <see cref="WorkflowUserProperty.PropertyName"/> of <see cref="WellKnownProperty.DisplayName"/>.
    /// </summary>
    public WorkflowUserProperty DisplayNameProperty
    {
        get
        {
            return this.propertyMap[WellKnownPropertyType.DisplayName];
        }

        set
        {
            this.propertyMap[WellKnownPropertyType.DisplayName] = value;
        }
    }

    /// <summary>
    /// The user property that represents the id for this provider.
    /// This will be serialized as a property with <see cref="WorkflowUserProperty.PropertyName"/> of <see cref="WellKnownProperty.Id"/>.
    /// </summary>
    public WorkflowUserProperty IdProperty
    {
        get
        {
            return this.propertyMap[WellKnownPropertyType.Id];
        }

        set
        {
            this.propertyMap[WellKnownPropertyType.Id] = value;
        }
    }

    /// <summary>
    /// The user property that represents the email for this provider.
    /// This will be serialized as a property with <see cref="WorkflowUserProperty.PropertyName"/> of <see cref="WellKnownProperty.Email"/>.
    /// </summary>
    public WorkflowUserProperty EmailProperty
    {
        get
        {
            return this.propertyMap[WellKnownPropertyType.Email];
        }

        set
        {
            this.propertyMap[WellKnownPropertyType.Email] = value;
        }
    }

    /// <summary>
    /// The user property that represents the folder for this provider.
    /// This will be serialized as a property with <see cref="WorkflowUserProperty.PropertyName"/> of <see cref="WellKnownProperty.Folder"/>.
    /// </summary>
    public WorkflowUserProperty FolderProperty
    {
        get
        {
            return this.propertyMap[WellKnownPropertyType.Folder];
        }

        set
        {
            this.propertyMap[WellKnownPropertyType.Folder] = value;
        }
    }

    /// <summary>
    /// The user property that represents the manager for this provider.
    /// This will be serialized as a property with <see cref="WorkflowUserProperty.PropertyName"/> of <see cref="WellKnownProperty.Manager"/>.
    /// </summary>
    public WorkflowUserProperty ManagerProperty
    {
        get
        {
            return this.propertyMap[WellKnownPropertyType.Manager];
        }

        set
        {
            this.propertyMap[WellKnownPropertyType.Manager] = value;
        }
    }

    /// <summary>
    /// The additional user properties to serialize for this provider.
    /// </summary>
    public List<WorkflowUserProperty> AdditionalProperties
    {
        get
        {
            return this.addlProperties;
        }

        set
        {
            this.addlProperties = value;
        }
    }

    /// <summary>
    /// Gets a collection of all the properties to serialize for this provider.
    /// </summary>
    /// <returns>A list of <see cref="WorkflowUserProperty"/>.</returns>
    public IEnumerable<WorkflowUserProperty> GetAllProperties()
    {
        // Well-known properties come first in dictionary enumeration order, then the additional
        // ones, so the written XML follows that order.
        List<WorkflowUserProperty> properties = new List<WorkflowUserProperty>(this.propertyMap.Values);
        properties.AddRange(this.addlProperties);
        // A snapshot is returned; adding to the result is impossible, and later changes to this
        // instance are not reflected in it.
        return properties.AsReadOnly();
    }

    /// <inheritdoc />
    public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
    {
        if (reader.Name == XmlElementName)
        {
            // Must be captured before Read, because after Read the reader sits on the next node.
            bool isEmpty = reader.IsEmptyElement;
            reader.Read();
            if (!isEmpty)
            {
                // Assumes at least one child; the loop continues only while the reader stands on a
                // ProviderProperty element, so any other element ends it.
                do
                {
                    WorkflowUserProperty userProp = new WorkflowUserProperty();
                    // Each property read is expected to leave the reader on the next sibling or
                    // the closing tag.
                    userProp.ReadXml(reader, version, provider);

                    if (userProp.IsAdditionalProperty)
                    {
                        this.addlProperties.Add(userProp);
                    }
                    else
                    {
                        // Replaces rather than adds, so a repeated well-known type keeps only the
                        // last one read.
                        this.propertyMap[userProp.PropertyType] = userProp;
                    }
                }
                while (reader.Name == "ProviderProperty");

                // Consumes the closing ProviderProperties tag; for an empty element Read has
                // already moved past it.
                reader.ReadEndElement();
            }
        }
        else
        {
            // The reader is left where it is when the element name does not match.
            XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
        }
    }

    /// <inheritdoc />
    public void WriteXml(XmlWriter writer, IServiceProvider provider)
    {
        writer.WriteStartElement(XmlElementName);
        foreach (WorkflowUserProperty prop in this.GetAllProperties())
        {
            prop.WriteXml(writer, provider);
        }

        writer.WriteEndElement();
    }

    /// <summary>
    /// Creates a deep copy of this.
    /// </summary>
    /// <returns>The clone of this.</returns>
    public WorkflowUserProviderProperties Clone()
    {
        // Each property is cloned through its own Clone and sorted again by IsAdditionalProperty,
        // so the copy shares no property instances with this one.
        WorkflowUserProviderProperties clonedVersion = new WorkflowUserProviderProperties();
        foreach (WorkflowUserProperty prop in this.GetAllProperties())
        {
            WorkflowUserProperty clonedProp = prop.Clone();
            if (clonedProp.IsAdditionalProperty)
            {
                clonedVersion.addlProperties.Add(clonedProp);
            }
            else
            {
                clonedVersion.propertyMap[clonedProp.PropertyType] = clonedProp;
            }
        }

        return clonedVersion;
    }

    object ICloneable.Clone()
    {
        return this.Clone();
    }
}
