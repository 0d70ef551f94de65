using System;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Serialization;

namespace Obnevio.Workflow.ComponentModel.DirectoryServices;

/// <summary>
/// Represents a serializable version of a <see cref="WorkflowUserProvider"/>. To get the associated <see cref="WorkflowUserProvider"/>
/// with its configuration, use the <see cref="WorkflowUserProviderHelper.GetWorkflowUserProviderFromProxy"/>
/// method.
/// </summary>
[MemberwiseSerializable]
[PrimitiveSerializable]
[Serializable]
public class WorkflowUserProviderProxy : ILfSerializable, ICloneable
{
    /// <summary>
    /// The Xml element name for this object.
    /// </summary>
    public const string XmlElementName = "UserProviderProxy";

    /// <summary>
    /// The Xml attribute name for the display.
    /// </summary>
    public const string XmlAttributeDisplay = "Display";

    /// <summary>
    /// The Xml attribute name for the qualified name of the provider param.
    /// </summary>
    public const string XmlAttributeParam = "Param";

    /// <summary>
    /// The Xml attribute name for the qualified name.
    /// </summary>
    public const string XmlAttributeQualifiedName = "QualifiedName";

    /// <summary>
    /// All three values are written as attributes; a null value leaves that attribute out, and
    /// reading it back gives null.
    /// </summary>
    private string qualifiedName;
    private string display;
    private string providerParam;

    /// <summary>
    /// Initializes a new instance of the <see cref="WorkflowUserProviderProxy" /> class.
    /// </summary>
    public WorkflowUserProviderProxy()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="WorkflowUserProviderProxy" /> class.
    /// </summary>
    /// <param name="qualifiedName">Fully qualified name of the provider serialized by this instance.</param>
    /// <param name="display">The string to display.</param>
    public WorkflowUserProviderProxy(string qualifiedName, string display)
    {
        this.qualifiedName = qualifiedName;
        this.display = display;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="WorkflowUserProviderProxy" /> class.
    /// </summary>
    /// <param name="qualifiedName">Fully qualified name of the provider serialized by this instance.</param>
    /// <param name="display">The string to display.</param>
    /// <param name="providerParam">Param configuration for the provider.</param>
    public WorkflowUserProviderProxy(string qualifiedName, string display, string providerParam)
        : this(qualifiedName, display)
    {
        this.providerParam = providerParam;
    }

    /// <summary>
    /// Gets or sets fully qualified name of the provider serialized by this instance.
    /// </summary>
    public string QualifiedName
    {
        get
        {
            return this.qualifiedName;
        }

        set
        {
            this.qualifiedName = value;
        }
    }

    /// <summary>
    /// Gets or sets string to display.
    /// </summary>
    /// <value>The string to display.</value>
    public string Display
    {
        get
        {
            return this.display;
        }

        set
        {
            this.display = value;
        }
    }

    /// <summary>
    /// Gets or sets param configuration for the provider.
    /// </summary>
    public string ProviderParam
    {
        get
        {
            return this.providerParam;
        }

        set
        {
            this.providerParam = value;
        }
    }

    /// <summary>
    /// Creates a <see cref="WorkflowUserProviderProxy"/> from a <see cref="WorkflowUserProvider"/>
    /// that contains the <see cref="WorkflowUserProvider.ProviderQualifiedName"/>, the
    /// <see cref="WorkflowUserProvider.ToString"/> result as display and the <see cref="WorkflowUserProvider.ProviderParam"/>.
    /// </summary>
    /// <param name="provider">The <see cref="WorkflowUserProvider"/> to create the proxy from.</param>
    /// <returns>The <see cref="WorkflowUserProviderProxy"/> created from the supplied provider.</returns>
    public static WorkflowUserProviderProxy FromProvider(WorkflowUserProvider provider)
    {
        // The display text is fixed at creation time from the provider's ToString, and later
        // changes to the provider are not picked up.
        return new WorkflowUserProviderProxy(provider.ProviderQualifiedName, provider.ToString(), provider.ProviderParam);
    }

    /// <summary>
    /// Formats the value of the current instance using the specified format.
    /// </summary>
    /// <returns>If the display string is not empty, the display; otherwise the qualified name.</returns>
    public override string ToString()
    {
        // An empty display string falls back to the qualified name, so an empty string and null
        // behave the same here.
        if (!string.IsNullOrEmpty(this.display))
        {
            return this.display;
        }

        return this.qualifiedName;
    }

    /// <summary>
    /// Creates a deep copy of this.
    /// </summary>
    /// <returns>The clone of this.</returns>
    public WorkflowUserProviderProxy Clone()
    {
        // A shallow copy is enough because every field is an immutable string.
        return (WorkflowUserProviderProxy)this.MemberwiseClone();
    }

    object ICloneable.Clone()
    {
        return this.Clone();
    }

    /// <summary>
    /// Generates a <see cref="XmlWriter"/> form of this object.
    /// </summary>
    /// <param name="writer">An a <see cref="XmlWriter"/> object that specifies where to write the Xml form of itself.</param>
    /// <param name="provider">An object that specifies context (not currrently used, pass null).</param>
    public void WriteXml(XmlWriter writer, IServiceProvider provider)
    {
        writer.WriteStartElement(XmlElementName);
        writer.WriteAttributeString(XmlAttributeDisplay, this.display);
        writer.WriteAttributeString(XmlAttributeParam, this.providerParam);
        writer.WriteAttributeString(XmlAttributeQualifiedName, this.qualifiedName);
        writer.WriteEndElement();
    }

    /// <summary>
    /// Reads in the object state from its <see cref="XmlReader"/> format.
    /// </summary>
    /// <param name="reader">An a <see cref="XmlReader"/> object that specifies where to read the Xml form of itself from.</param>
    /// <param name="version">The schema version of the Xml object.</param>
    /// <param name="provider">An object that specifies context (not currrently used, pass null).</param>
    public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
    {
        // Any other element name is silently ignored and the reader is not advanced.
        if (reader.Name == XmlElementName)
        {
            this.display = reader.GetAttribute(XmlAttributeDisplay);
            this.providerParam = reader.GetAttribute(XmlAttributeParam);
            this.qualifiedName = reader.GetAttribute(XmlAttributeQualifiedName);
            // Expects the element to have no content; all state comes from attributes.
            XmlUtility.ReadEmptyElement(reader, null);
        }
    }
}
