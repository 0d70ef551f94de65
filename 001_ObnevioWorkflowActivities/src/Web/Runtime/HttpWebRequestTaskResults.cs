namespace Obnevio.Workflow.Activities.Web.Runtime
{
  using Obnevio.Serialization;
  using Obnevio.Workflow.ComponentModel;
  using System;
  using System.Xml;

  /// <summary>
  /// Provides the results of the last processing done in WebUI
  /// </summary>
  [Serializable]
  public class HttpWebRequestTaskResults : ILfSerializable
  {
    /// <summary>
    /// Defines the ContentFile results attribute
    /// </summary>
    public const string XmlAttributeContentFile = "ContentFile";

    /// <summary>
    /// Defines the ContentLength results attribute
    /// </summary>
    public const string XmlAttributeContentLength = "ContentLength";

    /// <summary>
    /// Defines the Cookies results attribute
    /// </summary>
    public const string XmlAttributeCookies = "Cookies";

    /// <summary>
    /// Defines the IsSuccess results attribute
    /// </summary>
    public const string XmlAttributeIsSuccess = "IsSuccess";

    /// <summary>
    /// Defines the ResponseDescription results attribute
    /// </summary>
    public const string XmlAttributeResponseDescription = "ResponseDescription";

    /// <summary>
    /// Defines the ResponseStatus results attribute
    /// </summary>
    public const string XmlAttributeResponseStatus = "ResponseStatus";

    /// <summary>
    /// Defines the configuration element name
    /// </summary>
    public const string XmlElementName = "HttpWebRequestTaskResults";

    private string contentFile;
    private long contentLength;
    private bool isSuccess;
    private string responseDescription;
    private HttpHeaderCollection responseHeaders = new HttpHeaderCollection();
    private int responseStatus;
    private FileBookmark bookmark;
    private CookiePlate responseCookies;

    /// <summary>
    /// Gets or sets the content file directory where downloaded file store.
    /// </summary>
    public string ContentFile
    {
      get { return this.contentFile; }
      set { this.contentFile = value; }
    }

    /// <summary>
    /// Gets or sets the content length of the request.
    /// </summary>
    public long ContentLength
    {
      get { return this.contentLength; }
      set { this.contentLength = value; }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the HTTP request was successful.
    /// </summary>
    public bool IsSuccess
    {
      get { return this.isSuccess; }
      set { this.isSuccess = value; }
    }

    /// <summary>
    /// Gets or sets the response description.
    /// </summary>
    public string ResponseDescription
    {
      get { return this.responseDescription; }
      set { this.responseDescription = value; }
    }

    /// <summary>
    /// Gets or sets the response headers for the current HTTP request.
    /// </summary>
    public HttpHeaderCollection ResponseHeaders
    {
      get { return this.responseHeaders; }
      set { this.responseHeaders = value; }
    }

    /// <summary>
    /// Gets or sets the response status.
    /// </summary>
    public int ResponseStatus
    {
      get { return this.responseStatus; }
      set { this.responseStatus = value; }
    }

    /// <summary>
    /// Gets or sets the file bookmark.
    /// </summary>
    public FileBookmark Bookmark
    {
      get { return this.bookmark; }
      set { this.bookmark = value; }
    }

    /// <summary>
    /// Gets or sets the response cookies.
    /// </summary>
    public CookiePlate ResponseCookies
    {
      get { return this.responseCookies; }
      set { this.responseCookies = value; }
    }

    /// <summary>
    /// Generates an object from its XML representation.
    /// </summary>
    /// <param name="reader">The XmlReader stream from which the object is deserialized.</param>
    /// <param name="version">The expected version of the XML file being deserialized.</param>
    /// <param name="provider">A provider that supplies supporting services to aid with serializing.</param>
    public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
    {
      // Reading order must match WriteXml: attributes, headers, then an optional FileBookmark and
      // an optional CookiePlate, in that order. A plate placed before a bookmark would not be
      // read.
      if (reader.Name == HttpWebRequestTaskResults.XmlElementName)
      {
        this.contentLength = XmlUtility.GetAttributeAsInt64(reader, XmlAttributeContentLength);
        this.responseStatus = XmlUtility.GetAttributeAsInt32(reader, XmlAttributeResponseStatus);
        // A missing description becomes an empty string rather than null.
        this.responseDescription = XmlUtility.GetAttributeAsString(reader, XmlAttributeResponseDescription, string.Empty);
        this.isSuccess = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeIsSuccess);
        // A missing ContentFile attribute leaves contentFile null.
        this.contentFile = reader.GetAttribute(XmlAttributeContentFile);
        // Attributes are read before this call, because it moves the reader past the start tag.
        reader.ReadStartElement();
        // A fresh collection is created so headers from an earlier read are not merged with the
        // ones being read.
        this.responseHeaders = new HttpHeaderCollection();
        this.responseHeaders.ReadXml(reader, version, provider);
        // Optional elements are detected by their type names; when absent the bookmark and cookie
        // fields keep their previous values.
        if (reader.Name == typeof(FileBookmark).Name)
        {
          this.bookmark = new FileBookmark();
          this.bookmark.ReadXml(reader, provider);
        }
        if (reader.Name == typeof(CookiePlate).Name)
        {
          this.responseCookies = new CookiePlate();
          this.responseCookies.ReadXml(reader, version, provider);
        }
        // Expects the closing tag right after the optional elements; any other element here
        // throws.
        reader.ReadEndElement();
      }
      else
      {
        XmlUtility.ThrowUnexpectedElementError(reader, HttpWebRequestTaskResults.XmlElementName, false);
      }
    }

    /// <summary>
    /// Converts an object into its XML representation.
    /// </summary>
    /// <param name="writer">The XmlWriter stream to which the object is serialized.</param>
    /// <param name="provider">A provider that supplies supporting services to aid with serializing</param>
    public void WriteXml(XmlWriter writer, IServiceProvider provider)
    {
      writer.WriteStartElement(HttpWebRequestTaskResults.XmlElementName);
      XmlUtility.WriteAttributeString(writer, XmlAttributeContentLength, this.contentLength);
      XmlUtility.WriteAttributeString(writer, XmlAttributeResponseStatus, this.responseStatus);
      writer.WriteAttributeString(XmlAttributeResponseDescription, this.responseDescription);
      XmlUtility.WriteAttributeString(writer, XmlAttributeIsSuccess, this.isSuccess);
      writer.WriteAttributeString(XmlAttributeContentFile, this.contentFile);
      // Headers are always written, since ReadXml always reads them; the field must not be set to
      // null before writing.
      this.responseHeaders.WriteXml(writer, provider);
      // The bookmark and cookies are written only when set, and their order here must stay
      // bookmark first to match ReadXml.
      if (this.bookmark != null)
      {
        this.bookmark.WriteXml(writer, provider);
      }
      if (this.responseCookies != null)
      {
        this.responseCookies.WriteXml(writer, provider);
      }
      writer.WriteEndElement(); //HttpWebRequestTaskResults
    }
  }
}
