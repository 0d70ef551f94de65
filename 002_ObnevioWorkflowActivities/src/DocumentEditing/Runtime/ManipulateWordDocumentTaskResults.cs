/*
 * Carries the outcome of a Word document task: a file bookmark that is always present and an email
 * body token that may be absent. The XML form nests the bookmark, then the token when there is
 * one, inside a ManipulateWordDocumentTaskResults element.
 */
using System;
using Obnevio.Serialization;
using Obnevio.Workflow.Activities.Email;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.DocumentEditing.Runtime
{
  [Serializable]
  public class ManipulateWordDocumentTaskResults : ILfSerializable
  {
    public const string XmlElementName = "ManipulateWordDocumentTaskResults";

    private FileBookmark fileBookmark = new FileBookmark();

    /// <summary>
    /// Gets or sets the file bookmark
    /// </summary>
    public FileBookmark FileBookmark
    {
      get { return fileBookmark; }
      set { fileBookmark = value; }
    }

    /// <summary>
    /// Gets or sets the email token, if applicable.
    /// </summary>
    public EmailBodyToken EmailToken
    {
      get { return bodyToken; }
      set { bodyToken = value; }
    }


    #region ILfSerializable Members

    public void ReadXml(System.Xml.XmlReader reader, Version version, IServiceProvider provider)
    {
      if (reader.Name == XmlElementName)
      {
        reader.ReadStartElement(XmlElementName);
        fileBookmark.ReadXml(reader, version, provider);

        // The token is optional, so it is read only when the element after the bookmark is named
        // EmailBodyToken; otherwise bodyToken keeps its current value.
        if (reader.Name == "EmailBodyToken")
        {
          bodyToken = new EmailBodyToken();
          bodyToken.ReadXml(reader, version, provider);
        }

        reader.ReadEndElement();
      }
      else
      {
        reader.ThrowUnexpectedElementError(XmlElementName);
      }
    }

    public void WriteXml(System.Xml.XmlWriter writer, IServiceProvider provider)
    {
      writer.WriteStartElement(XmlElementName);
      fileBookmark.WriteXml(writer, provider);
      if (bodyToken != null)
      {
        bodyToken.WriteXml(writer, provider);
      }
      writer.WriteEndElement();
    }

    #endregion

    /// <summary>
    /// Null means there is no token, and WriteXml then writes only the bookmark.
    /// </summary>
    private Email.EmailBodyToken bodyToken;
  }
}
