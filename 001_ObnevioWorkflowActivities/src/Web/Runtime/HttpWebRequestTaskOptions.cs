namespace Obnevio.Workflow.Activities.Web.Runtime
{
  using Obnevio.Serialization;
  using Obnevio.Workflow.Activities.Web.WebForm;
  using Obnevio.Workflow.ComponentModel;
  using Obnevio.Workflow.ComponentModel.Objects;
  using System;
  using System.Xml;

  /// <summary>
  /// Provides options for the HTTP Web Request Task
  /// </summary>
  public class HttpWebRequestTaskOptions : ITaskOptionsSerialize
  {
    /// <summary>
    /// Defines the FileDirectory option attribute
    /// </summary>
    public const string XmlAttributeFileDirectory = "FileDirectory";

    /// <summary>
    /// Defines the InputCookies option attribute
    /// </summary>
    public const string XmlAttributeInputCookies = "InputCookies";

    /// <summary>
    /// Defines the HasForm option attribute
    /// </summary>
    public const string XmlAttributeHasForm = "HasForm";

    /// <summary>
    /// Defines the configuration element name
    /// </summary>
    public const string XmlElementName = "HttpWebRequestTaskOptions";

    /// <summary>
    /// Defines the ServerName option element
    /// </summary>
    public const string XmlElementServerName = "ServerName";

    private HttpWebRequestProxyOptions proxyOptions = new HttpWebRequestProxyOptions();
    private FormDataOptions formData = new FormDataOptions();
    private string fileDirectory;
    private bool hasForm;
    private string serverName;
    private WebServiceProperties webService;
    private CookiePlate requestCookies;

    /// <summary>
    /// Gets the element name for the current instance.
    /// </summary>
    public string ElementName
    {
      get { return HttpWebRequestTaskOptions.XmlElementName; }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this HTTP request have form data.
    /// </summary>
    public bool HasForm
    {
      get { return this.hasForm; }
      set { this.hasForm = value; }
    }

    /// <summary>
    /// Gets or sets the form data used for HTTP request.
    /// </summary>
    public FormDataOptions FormData
    {
      get { return this.formData; }
      set { this.formData = value; }
    }

    /// <summary>
    /// Gets or sets the file directory for the content.
    /// </summary>
    public string FileDirectory
    {
      get { return this.fileDirectory; }
      set { this.fileDirectory = value; }
    }

    /// <summary>
    /// Gets or sets the request cookie plate.
    /// </summary>
    public CookiePlate RequestCookies
    {
      get { return this.requestCookies; }
      set { this.requestCookies = value; }
    }

    /// <summary>
    /// Gets or sets the proxy options to be used when sending the request.
    /// </summary>
    public HttpWebRequestProxyOptions ProxyOptions
    {
      get { return this.proxyOptions; }
      set { this.proxyOptions = value; }
    }

    /// <summary>
    /// Gets or sets the name of the server that the request will be sent to.
    /// </summary>
    public string ServerName
    {
      get { return this.serverName; }
      set { this.serverName = value; }
    }

    /// <summary>
    /// Read-only here; it is only set through SetWebService and is not written to or read from XML.
    /// </summary>
    internal WebServiceProperties WebService
    {
      get { return this.webService; }
    }

    /// <summary>
    /// Generates an object from its XML representation.
    /// </summary>
    /// <param name="reader">The XmlReader stream from which the object is deserialized.</param>
    /// <param name="version">The expected version of the XML file being deserialized.</param>
    /// <param name="provider">A provider that supplies supporting services to aid with serializing.</param>
    public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
    {
      // Reading is order-dependent: attributes, then ServerName, proxy options, form data and an
      // optional CookiePlate, matching the order WriteXml uses. Changing one side without the
      // other breaks existing files.
      if (reader.Name == XmlElementName)
      {
        this.fileDirectory = reader.GetAttribute(XmlAttributeFileDirectory);
        this.hasForm = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeHasForm);
        // Attributes must be read before ReadStartElement moves the reader past the start tag.
        reader.ReadStartElement(XmlElementName);
        // Reads the ServerName element by position; its name is not checked.
        this.serverName = reader.ReadElementContentAsString();
        this.proxyOptions.ReadXml(reader, version, provider);
        this.formData.ReadXml(reader, version, provider);
        // The cookie plate is optional: it is read only when the next element carries its type
        // name, otherwise requestCookies keeps its current value.
        if (reader.Name == typeof(CookiePlate).Name)
        {
          this.requestCookies = new CookiePlate();
          this.requestCookies.ReadXml(reader, version, provider);
        }
        // Assumes nothing follows the cookie plate; any other trailing element makes this throw.
        reader.ReadEndElement();
      }
      else
      {
        XmlUtility.ThrowUnexpectedElementError(reader, HttpWebRequestTaskOptions.XmlElementName, false);
      }
    }

    /// <summary>
    /// Converts an object into its XML representation.
    /// </summary>
    /// <param name="writer">The XmlWriter stream to which the object is serialized.</param>
    /// <param name="provider">A provider that supplies supporting services to aid with serializing</param>
    public void WriteXml(XmlWriter writer, IServiceProvider provider)
    {
      writer.WriteStartElement(HttpWebRequestTaskOptions.XmlElementName);
      writer.WriteAttributeString(XmlAttributeFileDirectory, this.fileDirectory);
      XmlUtility.WriteAttributeString(writer, XmlAttributeHasForm, this.hasForm);
      writer.WriteElementString(XmlElementServerName, this.ServerName);
      this.proxyOptions.WriteXml(writer, provider);
      this.formData.WriteXml(writer, provider);
      // Written only when present, which ReadXml handles by checking the element name.
      if (this.requestCookies != null)
      {
        this.requestCookies.WriteXml(writer, provider);
      }
      writer.WriteEndElement(); //HttpWebRequestTaskOptions
    }

    internal void SetWebService(WebServiceProperties webService)
    {
      this.webService = webService;
    }
  }
}
