using System;
using System.Collections.Generic;
using System.Workflow.ComponentModel.Serialization;
using System.Xml;

using Obnevio.Collections;
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.AssignTemplate
{
  /// <summary>
  /// Represents the user options for the AssignTemplateActivityProxy.
  /// </summary>
  [Serializable]
  [MemberwiseSerializable]
  [PrimitiveSerializable]
  [System.ComponentModel.Design.Serialization.DesignerSerializer(typeof(ObnevioMarkupSerializer), typeof(WorkflowMarkupSerializer))]
  public sealed class AssignTemplateOptions : ILfSerializable
  {
    /// <summary>
    /// Default element containing the activity options.
    /// </summary>
    public const string XmlElementName = "Options";

    /// <summary>
    /// Element containing the options for routing.
    /// </summary>
    public const string XmlElementFields = "Fields";

    /// <summary>
    /// Whether or not to Override the Default Template Field setting for blank fields
    /// Element name.
    /// </summary>
    public const string XmlAttributeOverrideDefaultForBlank = "OverrideDefaultForBlank";

    /// <summary>
    /// Runtime form: a plain TemplateOptions with no required field list, unlike the proxy options.
    /// </summary>
    private TemplateOptions templateOptions = new TemplateOptions();

    /// <summary>
    /// Whether or not to Override the Default Template Field setting for blank fields.
    /// </summary>
    private bool overrideDefaultForBlank;

    /// <summary>
    /// Gets or sets the template options.
    /// </summary>
    /// <value>The template options.</value>
    public TemplateOptions Template
    {
      get { return templateOptions; }
      set { templateOptions = value; }
    }

    private List<AssignFieldActivityData> fields = new List<AssignFieldActivityData>();

    /// <summary>
    /// Gets or sets the collection of <see cref="AssignFieldActivityData"/> values this activity sets.
    /// </summary>
    /// <value>The collection of <see cref="AssignFieldActivityData"/> this activity sets.</value>
    public List<AssignFieldActivityData> FieldData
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
      set { overrideDefaultForBlank = value;}
    }

    /// <summary>
    /// Creates a deep copy of this <see cref="AssignTemplateOptions"/> object.
    /// </summary>
    /// <returns>A copy of this <see cref="AssignTemplateOptions"/> object.</returns>
    public AssignTemplateOptions Clone()
    {
      AssignTemplateOptions clone = (AssignTemplateOptions)MemberwiseClone();
      // TemplateOptions.Clone is a full copy for the base type because it holds only strings, an
      // enum and a bool.
      clone.templateOptions = this.templateOptions.Clone();
      clone.FieldData = new List<AssignFieldActivityData>();
      foreach (AssignFieldActivityData value in this.fields)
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
      if (reader.Name == XmlElementName)
      {
        // Don't break, if OverrideDefaultForBlank attribute is missing, Template.Action fends for us.
        overrideDefaultForBlank = Serialization.XmlUtility.GetAttributeAsBoolean(
          reader, XmlAttributeOverrideDefaultForBlank, false);

        // The attribute has to be read before this Read(), which moves the reader off the Options
        // element.
        reader.Read(); // Read Activity Options element

        this.templateOptions.ReadXml(reader, version, null);

        //Deserialize Custom Activity Options
        if (reader.Name == XmlElementFields)
        {
          bool fieldElementIsEmpty = reader.IsEmptyElement;

          reader.Read();
          if (!fieldElementIsEmpty)
          {
            do
            {
              AssignFieldActivityData fieldValue = new AssignFieldActivityData();
              fieldValue.ReadXml(reader, version, provider);
              // Appends to the existing list, so reading twice into the same instance duplicates
              // the fields.
              fields.Add(fieldValue);
            } while (reader.Name != XmlElementFields && reader.NodeType != XmlNodeType.None);
            reader.ReadEndElement();
          }
        }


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
      writer.WriteStartElement(XmlElementName);

      //Do not remove even if Version is 0
      Serialization.XmlUtility.WriteAttributeString(writer, XmlAttributeOverrideDefaultForBlank, OverrideDefaultForBlank);

      this.templateOptions.WriteXml(writer, provider);

      //Serialize Custom Activity Options
      writer.WriteStartElement(XmlElementFields);
      foreach (AssignFieldActivityData value in FieldData)
      {
        value.WriteXml(writer, provider);
      }
      writer.WriteEndElement();

      writer.WriteEndElement();
    }
  }
}
