using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Obnevio.Collections;
using Obnevio.ComponentModel;
using Obnevio.RepositoryAccess;
using Obnevio.Serialization;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities.Common;
using Obnevio.Workflow.ComponentModel;
using Resources = Obnevio.Workflow.Resources;

namespace Obnevio.Workflow.Activities.AssignTemplate
{
  /// <summary>
  /// Represents the user options for the AssignTemplateActivityProxy.
  /// </summary>
  [Serializable]
  [MemberwiseSerializable]
  [PrimitiveSerializable]
  public sealed class AssignTemplateProxyOptions : ILfSerializable, IEquatable<AssignTemplateProxyOptions>
  {
    /// <summary>
    /// Default element containing the activity options.
    /// </summary>
    public const string XmlElementName = "Options";

    /// <summary>
    /// Element containing the options for routing.
    /// </summary>
    public const string XmlElementNameRouting = "TemplateOptions";

    /// <summary>
    /// Whether or not to Override the Default Template Field setting for blank fields
    /// Element name.
    /// </summary>
    public const string XmlElementOverrideDefaultForBlank = "OverrideDefaultForBlank";

    /// <summary>
    /// Fields XML element name.
    /// </summary>
    public const string XmlElementFields = "Fields";

    /// <summary>
    /// Never null after construction, so Equals and Clone can call into it without a check; only
    /// the Template setter can replace it, and it does not reject null.
    /// </summary>
    private TemplateProxyOptions templateOptions = new TemplateProxyOptions();

    /// <summary>
    /// Defaults to true for new options, but ReadXml forces it to false when the element is absent,
    /// so the value after a load depends on whether the saved data carries the element.
    /// </summary>
    private bool overrideDefaultForBlank = true;

    private List<FieldValue> fields = new List<FieldValue>();

    /// <summary>
    /// Determines whether the specified <see cref="AssignTemplateProxyOptions"/> instance is equal to the current
    /// <see cref="AssignTemplateProxyOptions"/> object.
    /// </summary>
    /// <param name="other">Another <see cref="AssignTemplateProxyOptions"/> to compare to.</param>
    /// <returns><c>true</c> if the specified <see cref="AssignTemplateProxyOptions"/> is equal to the current instance ; 
    /// otherwise, <c>false</c>.</returns>
    public bool Equals(AssignTemplateProxyOptions other)
    {
      // Only template options and fields are compared; OverrideDefaultForBlank is left out, so two
      // options differing only in that flag compare as equal.
      if (other == null)
        return false;

      if (!templateOptions.Equals(other.templateOptions))
        return false;

      // Field order and duplicates are decided by HasSameContents using each FieldValue's own
      // Equals, not by reference.
      if (!fields.HasSameContents(other.fields, useEqualComparer: true))
        return false;

      return true;
    }

    /// <summary>
    /// Gets or sets the template options.
    /// </summary>
    /// <value>The template options.</value>
    public TemplateProxyOptions Template
    {
      get { return templateOptions; }
      set { templateOptions = value; }
    }

    /// <summary>
    /// Gets or sets the collection of <see cref="FieldValue"/> values this activity sets.
    /// </summary>
    /// <value>The collection of <see cref="FieldValue"/> this activity sets.</value>
    public List<FieldValue> FieldData
    {
      get { return fields; }
      set { fields = value; }
    }

    /// <summary>
    /// Whether or not to Override the Default Template Field setting for blank fields.
    /// </summary>
    /// <value> 
    /// true: Override the Default Template Field setting for blank fields;
    /// false: Do not override the Default Template Field setting for blank fields.
    /// </value>
    public bool OverrideDefaultForBlank
    {
      get { return overrideDefaultForBlank; }
      set { overrideDefaultForBlank = value; }
    }

    /// <summary>
    /// Creates a deep copy of this <see cref="AssignTemplateProxyOptions"/> object.
    /// </summary>
    /// <returns>A copy of this <see cref="AssignTemplateProxyOptions"/> object.</returns>
    public AssignTemplateProxyOptions Clone()
    {
      // MemberwiseClone copies the bool by value; the template and the list are then replaced so
      // the clone shares no mutable state with this instance.
      AssignTemplateProxyOptions clone = (AssignTemplateProxyOptions)MemberwiseClone();
      clone.templateOptions = (TemplateProxyOptions)this.templateOptions.Clone();
      // Assigning through the property sets the same field that the loop below appends to.
      clone.FieldData = new List<FieldValue>();
      foreach (FieldValue value in this.fields)
      {
        clone.fields.Add(value.Clone());
      }
      return clone;
    }
    /// <summary>
    /// Reads in this node from the XML.
    /// </summary>
    /// <param name="reader">The reader to use when reading the XML for this node.</param>
    /// <param name="version">The version of the serialized data.
    /// If the version is from a previous release, return false so new instance of the object is loaded from defaults.</param>
    /// <param name="provider">A service container for objects that are required when reading the XML.</param>
    public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
    {
      ReadXml(reader, version, provider, XmlElementName);
    }

    /// <summary>
    /// Reads in this node from the XML.
    /// </summary>
    /// <param name="reader">The reader to use when reading the XML for this node.</param>
    /// <param name="version">The version of the serialized data.
    /// If the version is from a previous release, return false so new instance of the object is loaded from defaults.</param>
    /// <param name="provider">A service container for objects that are required when reading the XML.</param>
    /// <param name="xmlElementName">The name given to the XML element to use when reading/writing to cache or the FDL.</param>
    public void ReadXml(XmlReader reader, Version version, IServiceProvider provider, string xmlElementName)
    {
      // If the reader is not on the expected element nothing is consumed and the current values
      // stay as they are.
      if (reader.Name == xmlElementName)
      {
        // This moves to the first child, and the child order must match WriteXml: the
        // blank-override flag, then Template, then Fields.
        reader.Read(); // Read Activity Options element

        // Don't break, if OverrideDefaultForBlank element is missing, Template.Action fends for us.
        if (reader.Name == XmlElementOverrideDefaultForBlank)
        {
          overrideDefaultForBlank = XmlUtility.ReadElementContentAsBoolean(
              reader, XmlElementOverrideDefaultForBlank, false);
        }
        else
        {
          // Keep backwards compatibility when upgrading to webclient activity, default to false.
          overrideDefaultForBlank = false;
        }

        // The provider is not passed on; the template reader checks for its own element name and
        // leaves the reader untouched when that element is absent.
        this.templateOptions.ReadXml(reader, version, null);

        //Deserialize Custom Activity Options
        if (reader.Name == XmlElementFields)
        {
          // IsEmptyElement has to be read before Read(), because afterwards the reader is already
          // on the next node; an empty <Fields/> has no end tag to consume.
          bool fieldElementIsEmpty = reader.IsEmptyElement;

          reader.Read();
          if (!fieldElementIsEmpty)
          {
            // Loaded fields are appended, so reading into an instance that already holds fields
            // keeps the old ones too. The loop stops at the closing Fields tag or at the end of
            // input.
            do
            {
              FieldValue fieldValue = new FieldValue();
              fieldValue.ReadXml(reader, version, provider);
              fields.Add(fieldValue);
            } while (reader.Name != XmlElementFields && reader.NodeType != XmlNodeType.None);
            reader.ReadEndElement();
          }
        }

        // Consumes the closing tag of the outer options element so the caller resumes after it.
        reader.ReadEndElement();
      }
    }

    /// <summary>
    /// Writes this node to the XML.
    /// </summary>
    /// <param name="writer">The writer to use when writing the XML for this node.</param>
    /// <param name="provider">A service container for objects that are required when writing the XML.</param>
    public void WriteXml(XmlWriter writer, IServiceProvider provider)
    {
      WriteXml(writer, provider, XmlElementName);
    }

    /// <summary>
    /// Writes this node to the XML.
    /// </summary>
    /// <param name="writer">The writer to use when writing the XML for this node.</param>
    /// <param name="provider">A service container for objects that are required when writing the XML.</param>
    /// <param name="xmlElementName">The name given to the XML element to use when reading/writing to cache or the FDL.</param>
    public void WriteXml(XmlWriter writer, IServiceProvider provider, string xmlElementName)
    {
      // The element order written here is the order ReadXml expects.
      writer.WriteStartElement(xmlElementName);

      //Do not remove even if Version is 0
      XmlUtility.WriteElementString(writer, XmlElementOverrideDefaultForBlank, OverrideDefaultForBlank);

      this.templateOptions.WriteXml(writer, provider);

      //Serialize Custom Activity Options
      writer.WriteStartElement(XmlElementFields);
      // An empty list still writes a Fields element, which ReadXml takes as an empty element or as
      // one with a start and end tag.
      foreach (FieldValue value in FieldData)
      {
        value.WriteXml(writer, provider);
      }
      writer.WriteEndElement();

      writer.WriteEndElement();
    }

    // ToActivityOptions is only used when an external system needs access to the underlying AssignTemplateOptions
    internal AssignTemplateOptions ToActivityOptions()
    {
      // Builds a fresh runtime copy: Template is converted without the required field list, and
      // each field becomes an AssignFieldActivityData.
      AssignTemplateOptions options = new AssignTemplateOptions();
      options.OverrideDefaultForBlank = OverrideDefaultForBlank;
      options.Template = this.templateOptions.ToTemplateOptions();
      foreach (FieldValue fieldValue in fields)
      {
        options.FieldData.Add(fieldValue.ToAssignFieldActivityData());
      }
      return options;
    }
  }
}
