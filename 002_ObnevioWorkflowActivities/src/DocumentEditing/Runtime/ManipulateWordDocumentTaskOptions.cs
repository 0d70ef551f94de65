/*
 * Carries the inputs of a Word manipulation task: the input document, output directory,
 * manipulation items and save settings. It serializes them as one XML element. WriteXml and
 * ReadXml use the same order: FileDirectory and Debugging attributes, then the nullable input
 * document, then the manipulation options, then the save options. Both methods must keep that
 * order for round-tripping to work.
 */
using System;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Runtime.DocumentEditing;

namespace Obnevio.Workflow.Activities.DocumentEditing.Runtime
{

  [Serializable()]
  public class ManipulateWordDocumentTaskOptions : IDocumentTaskOptions, ITaskOptionsSerialize
  {
    public const string XmlElementName = "ManipulateWordDocumentTaskOptions";
    public const string XmlAttributeFileDirectory = "FileDirectory";
    public const string XmlAttributeDebugging = "Debugging";
    private WorkflowFileData inputDocument;
    private bool isDebugging;
    private string fileDirectory;
    /// <summary>
    /// Both option objects start non-null, so ReadXml can fill them in place and callers can
    /// dereference them without checks.
    /// </summary>
    private ManipulationOptions manipulationOptions = new ManipulationOptions();
    private SaveDocumentOptions saveOptions = new SaveDocumentOptions();

    /// <summary>
    /// MailMergeTaskModule reports warnings based on SaveOptions.ReportSerializationWarnings, not
    /// on this flag.
    /// </summary>
    public bool IsDebugging
    {
      get { return isDebugging; }
      set { isDebugging = value; }
    }

    public string FileDirectory
    {
      get { return fileDirectory; }
      set { fileDirectory = value; }
    }

    public WorkflowFileData InputDocument
    {
      get { return inputDocument; }
      set
      {
        inputDocument = value;
      }
    }

    public string ElementName
    {
      get { return XmlElementName; }
    }

    public ManipulationOptions ManipulationOptions
    {
      get { return manipulationOptions; }
      set { manipulationOptions = value; }
    }

    public SaveDocumentOptions SaveOptions
    {
      get { return saveOptions; }
      set { saveOptions = value; }
    }

    public void WriteXml(XmlWriter writer, IServiceProvider provider)
    {
      writer.WriteStartElement(XmlElementName);
      writer.WriteAttributeString(XmlAttributeFileDirectory, FileDirectory);
      XmlUtility.WriteAttributeString(writer, XmlAttributeDebugging, IsDebugging);
      XmlUtility.WriteNullableObject(writer, provider, InputDocument, "WorkflowFileData");
      ManipulationOptions.WriteXml(writer, provider);
      SaveOptions.WriteXml(writer, provider);
      writer.WriteEndElement();
    }

    /// <summary>
    /// Attributes are read before ReadStartElement, because that call moves past the start tag. A
    /// missing Debugging attribute reads as false. Any other element name is reported through
    /// ThrowUnexpectedElementError.
    /// </summary>
    public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
    {
      if (reader.Name == XmlElementName)
      {
        FileDirectory = reader.GetAttribute(XmlAttributeFileDirectory);
        IsDebugging = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeDebugging, false);
        reader.ReadStartElement(XmlElementName);
        InputDocument = XmlUtility.ReadNullableObject<WorkflowFileData>(reader, version, provider, "WorkflowFileData");
        ManipulationOptions.ReadXml(reader, version, provider);
        SaveOptions.ReadXml(reader, version, provider);
        reader.ReadEndElement();
      }
      else
      {
        XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
      }
    }
  }
}
