using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Obnevio.Collections;
using Obnevio.ComponentModel;
using Obnevio.RepositoryAccess;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Properties;

namespace Obnevio.Workflow.Activities.AssignTemplate
{
  /// <summary>
  ///This class represents contains user options for Assigning a template to an entry.
  /// </summary>
  [Serializable]
  [PrimitiveSerializable]
  public class TemplateOptions : ILfSerializable, ICloneable, IEquatable<TemplateOptions>
  {
    /// <summary>
    /// Default XML element name.
    /// </summary>
    public const string XmlElementName = "Template";

    /// <summary>
    /// Action XML attribute name.
    /// </summary>
    public const string XmlAttributeAction = "Action";

    /// <summary>
    /// Template name XML element name.
    /// </summary>
    public const string XmlElementTemplateName = "Name";

    /// <summary>
    /// WhetherRemove XML attribute for fields when unassigning the template.
    /// </summary>
    public const string XmlElementRemoveFields = "RemoveFields";

    /// <summary>
    /// Whether to remove template fields when unassigning the template.
    /// </summary>
    private bool removeTemplateFields;

    /// <summary>
    /// Template name.
    /// </summary>
    private string templateName = string.Empty;

    /// <summary>
    /// Tells whether to assign a new template or remove an existing template.
    /// </summary>
    private AssignTemplateAction action;

    /// <summary>
    /// Gets or sets the template name option.
    /// </summary>
    /// <remarks>
    /// Literal String Value
    /// </remarks>
    public string TemplateName
    {
      // Starts as an empty string, not null; the property setter does accept null.
      get { return this.templateName; }
      set { this.templateName = value; }
    }

    /// <summary>
    /// Gets or sets the action for this template.
    /// </summary>
    public AssignTemplateAction Action
    {
      get { return this.action; }
      set { this.action = value; }
    }


    /// <summary>
    /// Gets or sets the value indicating whether to remove template fields when unassigning the template.
    /// </summary>
    public bool RemoveTemplateFields
    {
      get { return removeTemplateFields; }
      set { removeTemplateFields = value; }
    }

    /// <summary>
    /// Determines whether the specified <see cref="TemplateOptions"/> instance is equal to the current
    /// <see cref="TemplateOptions"/> object.
    /// </summary>
    /// <param name="other">Another <see cref="TemplateOptions"/> to compare to.</param>
    /// <returns>
    /// <c>true</c> if the specified <see cref="TemplateOptions"/> is equal to the current instance ;
    /// otherwise, <c>false</c>.
    /// </returns>
    public virtual bool Equals(TemplateOptions other)
    {
      if(other == null) { return false; }

      // string.Equals is case-sensitive and ordinal, so template names that differ only in case
      // are not equal.
      if(action != other.action ||
          !string.Equals(templateName, other.templateName) ||
          RemoveTemplateFields != other.RemoveTemplateFields)
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Clones this <see cref="TemplateOptions" />.
    /// </summary>
    /// <returns>A copy of this <see cref="TemplateOptions" /> object.</returns>
    /// NOTE: This method method creates a copy, but does not 'Deep Copy' the inner 
    /// elements of this object. For a deep copy of an object, please use .
    /// the Extension method CopyObject
    public virtual TemplateOptions Clone()
    {
      // Only value-type and string members here, so a shallow copy is a full copy for this class;
      // subclasses holding collections must override Clone and replace them.
      return (TemplateOptions)this.MemberwiseClone();
    }

    #region ILfSerializable Members
    /// <summary>
    /// Reads in this node from the XML.
    /// </summary>
    /// <param name="reader">The reader to use when reading the XML for this node.</param>
    /// <param name="version">The version of the serialized data.
    /// If the version is from a previous release, return false so new instance of the object is loaded from defaults.</param>
    /// <param name="provider">A service container for objects that are required when reading the XML.</param>
    public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
    {
      if(reader.Name == XmlElementName)
      {
        // A missing RemoveFields attribute reads as false. The attributes are read before Read()
        // moves the reader off the element that holds them.
        this.RemoveTemplateFields = Serialization.XmlUtility.GetAttributeAsBoolean(reader, XmlElementRemoveFields, false);
        // Action has no fallback given here; how a missing or unknown attribute is handled is left
        // to GetAttributeAsEnum.
        this.Action = Serialization.XmlUtility.GetAttributeAsEnum<AssignTemplateAction>(reader, XmlAttributeAction);
        reader.Read();
        // Assumes the Name element comes first, matching WriteXml; ReadElementContentAsString also
        // moves the reader past it.
        this.TemplateName = reader.ReadElementContentAsString();
        // This hook runs after the name and before the closing tag, so subclass elements must
        // follow Name when read, just as they are written.
        ReadXmlElements(reader, version, provider);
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
      Serialization.XmlUtility.WriteAttributeString(writer, XmlElementRemoveFields, RemoveTemplateFields);
      Serialization.XmlUtility.WriteAttributeString(writer, XmlAttributeAction, this.Action);
      writer.WriteElementString(XmlElementTemplateName, this.TemplateName);
      WriteXmlElements(writer, provider);
      writer.WriteEndElement();
    }
    #endregion

    /// <summary>
    /// Writes the XML elements of this class.
    /// </summary>
    /// <param name="writer">The writer to use when writing the XML for this node.</param>
    /// <param name="provider">A service container for objects that are required when writing the XML.</param>
    protected virtual void WriteXmlElements(XmlWriter writer, IServiceProvider provider)
    {
      // The base class writes no extra elements; the override writes the RequiredFields element.
      return;
    }

    /// <summary>
    /// Reads the XML elements of this class.
    /// </summary>
    /// <param name="reader">The reader to use when reading the XML for this node.</param>
    /// <param name="version">The version of the serialized data.
    /// If the version is from a previous release, return false so new instance of the object is loaded from defaults.</param>
    /// <param name="provider">A service container for objects that are required when reading the XML.</param>
    protected virtual void ReadXmlElements(XmlReader reader, Version version, IServiceProvider provider)
    {
      return;
    }

    /// <summary>
    /// Clones this instance.
    /// </summary>
    /// <returns>A copy of this <see cref="ICloneable"/> object.</returns>
    /// NOTE: This method method creates a copy, but does not 'Deep Copy' the inner 
    /// elements of this object. For a deep copy of an object, please use .
    /// the Extension method CopyObject
    object ICloneable.Clone()
    {
      return this.Clone();
    }
  }
  /// <summary>
  /// This class represents contains user options for Assigning a template to an entry.
  /// </summary>
  [TemplateProxyOptionsSummary]
  public class TemplateProxyOptions : TemplateOptions
  {
    /// <summary>
    /// Required Fields XML element name.
    /// </summary>
    public const string XmlElementRequiredFields = "RequiredFields";

    /// <summary>
    /// Required Field XML element name.
    /// </summary>
    public const string XmlElementRequiredField = "Field";

    /// <summary>
    /// Required fields for this template.
    /// </summary>
    private List<string> requiredFields = new List<string>();

    /// <summary>
    /// Gets or sets required fields for this template.
    /// </summary>
    public IList<string> RequiredFields
    {
      // The returned list is the live list, so callers who change it change these options without
      // any change notice.
      get { return this.requiredFields; }
      // The setter copies the input, so later changes to the caller's list have no effect; a null
      // value makes the List constructor throw.
      set { this.requiredFields = new List<string>(value); }
    }

    /// <summary>
    /// Determines whether the specified <see cref="TemplateOptions"/> instance is equal to the current
    /// <see cref="TemplateOptions"/> object.
    /// </summary>
    /// <param name="other">Another <see cref="TemplateOptions"/> to compare to.</param>
    /// <returns>
    /// <c>true</c> if the specified <see cref="TemplateOptions"/> is equal to the current instance ;
    /// otherwise, <c>false</c>.
    /// </returns>
    public override bool Equals(TemplateOptions other)
    {
      // The base check already handles null and the shared members, so only the subclass data is
      // left to compare.
      if(!base.Equals(other)) { return false; }
      // A plain TemplateOptions never equals a TemplateProxyOptions here, even though the base
      // comparison may pass the other way round, so equality is not symmetric across the two
      // types.
      if(!(other is TemplateProxyOptions)) { return false; }
      TemplateProxyOptions o = (TemplateProxyOptions)other;
      if(!requiredFields.HasSameContents(o.requiredFields, true)) { return false; }
      return true;
    }

    /// <summary>
    /// Clones this <see cref="TemplateProxyOptions" />.
    /// </summary>
    /// <returns>A copy of this <see cref="TemplateOptions" /> object.</returns>
    public override TemplateOptions Clone()
    {
      TemplateProxyOptions newObj = (TemplateProxyOptions)base.Clone();
      // The base MemberwiseClone would share the list, so a new copy is made.
      newObj.requiredFields = new List<string>(this.requiredFields);
      return newObj;
    }

    // ToTemplateOptions is only used when an external system needs access to the underlying TemplateOptions
    /// <summary>
    /// Creates a corresponding <see cref="TemplateOptions"/> from this instance.
    /// </summary>
    /// <returns>The corresponding <see cref="TemplateOptions"/> instance.</returns>
    public TemplateOptions ToTemplateOptions()
    {
      // The required field list is dropped; the runtime options carry only action, name and the
      // remove flag.
      TemplateOptions options = new TemplateOptions();
      options.Action = Action;
      options.TemplateName = TemplateName;
      options.RemoveTemplateFields = RemoveTemplateFields;
      return options;
    }

    /// <summary>
    /// Writes the XML elements of this class.
    /// </summary>
    /// <param name="writer">The writer to use when writing the XML for this node.</param>
    /// <param name="provider">A service container for objects that are required when writing the XML.</param>
    protected override void WriteXmlElements(XmlWriter writer, IServiceProvider provider)
    {
      // Always writes the wrapper, even when the list is empty, so ReadXmlElements sees a
      // consistent shape.
      writer.WriteStartElement(XmlElementRequiredFields);
      foreach(string fieldName in this.requiredFields)
      {
        writer.WriteElementString(XmlElementRequiredField, fieldName);
      }
      writer.WriteEndElement();
    }

    /// <summary>
    /// Reads the XML elements of this class.
    /// </summary>
    /// <param name="reader">The reader to use when reading the XML for this node.</param>
    /// <param name="version">The version of the serialized data.
    /// If the version is from a previous release, return false so new instance of the object is loaded from defaults.</param>
    /// <param name="provider">A service container for objects that are required when reading the XML.</param>
    protected override void ReadXmlElements(XmlReader reader, Version version, IServiceProvider provider)
    {
      // Cleared before the check, so a missing RequiredFields element yields an empty list instead
      // of leaving stale names.
      requiredFields.Clear();
      if(reader.Name == XmlElementRequiredFields)
      {
        bool isElementEmpty = reader.IsEmptyElement;
        reader.Read();
        if(!isElementEmpty)
        {
          do
          {
            // Each child is read as text regardless of its element name;
            // ReadElementContentAsString moves the reader forward each time.
            requiredFields.Add(reader.ReadElementContentAsString());
          } while(reader.Name != XmlElementRequiredFields && reader.NodeType != XmlNodeType.None);

          reader.ReadEndElement();
        }
      }
    }
  }

  /// <summary>
  /// An attribute that causes an activity's summary to include user-defined options
  /// on a <see cref="TemplateProxyOptions" />.
  /// </summary>
  public class TemplateProxyOptionsSummaryAttribute : SummaryGenerationAttribute
  {
    /// <summary>
    /// Gets the summary.
    /// </summary>
    /// <param name="context">The context.</param>
    /// <returns></returns>
    public override string GetSummary(ActivitySummaryContext context)
    {
      TemplateProxyOptions options = context.Value as TemplateProxyOptions;
      if(options != null)
      {
        StringBuilder sb = new StringBuilder();
        // Apply adds no template line, so its summary shows only the remove-fields line below.
        if(options.Action == AssignTemplateAction.AssignByName)
        {
          string templateSummary = string.Format(Summaries.AssignTemplateActivity_Summary, options.TemplateName);
          sb.AppendSummaryLine(templateSummary);
        }
        else if(options.Action == AssignTemplateAction.Remove)
        {
          string templateSummaryRemove = Summaries.AssignTemplateActivity_Summary_Remove;
          sb.AppendSummaryLine(templateSummaryRemove);
        }

        // The remove-fields line is shown only on the proxy, and for AssignByName and Remove, not
        // for Apply.
        if(context.Activity is AssignTemplateActivityProxy && options.Action != AssignTemplateAction.Apply)
        {
          sb.AppendPropertySummary(Summaries.AssignTemplateActivity_Summary_RemoveFieldsAlso,
            options.RemoveTemplateFields? CommonWorkflowStrings.True : CommonWorkflowStrings.False);
        }
        return sb.ToString();
      }
      // A value that is not TemplateProxyOptions, including null, gives an empty summary.
      return string.Empty;
    }
  }
}
