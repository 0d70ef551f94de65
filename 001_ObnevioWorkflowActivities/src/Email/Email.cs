namespace Obnevio.Workflow.Activities.Email
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Net.Mail;
  using System.Xml;

  using Obnevio.Collections;
  using Obnevio.ComponentModel;
  using Obnevio.Connection.Lfso;
  using Obnevio.Serialization;
  using Obnevio.Workflow.Activities.Email.UI;
  using Obnevio.Workflow.Activities.DownloadEntry;
  using Obnevio.Workflow.ComponentModel;

  /// <summary>
  /// Properties listed in the combined summary appear in the designer summary in this order.
  /// </summary>
  [Serializable]
  [EditControl(typeof(EmailEditControl), UseDefaultEditControl = false)]
  [TypeConverter(typeof(SortableTypeConverter))]
  [PrimitiveSerializable]
  [MemberwiseSerializable]
  [CombinedPropertiesSummary(
    "ToAddresses",
    "CCAddresses",
    "BCCAddresses",
    "Subject",
    "AttachmentNames",
    "Body",
    "Priority",
    "AdvancedOptions")]
  /// <summary>
  /// A class that holds the properties of email.
  /// </summary>
  public class Email : ICloneable, Obnevio.Serialization.ILfSerializable, IEquatable<Email>
  {
    /// <summary>
    /// The XML element name for <see cref="Email"/>.
    /// </summary>
    public const string XmlElementName = "Email";

    #region Fields

    private EmailDeliveryNotificationOption deliveryReceipts;
    private System.Net.Mail.MailPriority mailPriority;
    private string emailServerReference;
    private bool? useBodyLengthLimit;
    private bool textOnlyBodyFormat;

    /// <summary>
    /// Address lists start empty rather than null, so validation and serialization can iterate them
    /// without checks.
    /// </summary>
    private List<string> toAddresses = new List<string>();
    private List<string> ccAddresses = new List<string>();
    private List<string> bccAddresses = new List<string>();

    private string fromAddress = string.Empty;
    private string replyTo = string.Empty;
    private string emailSubject = string.Empty;
    private string emailBody = string.Empty;

    private ExportedEntryProxyCollection attachments = new ExportedEntryProxyCollection();

    #endregion // Fields

    #region Events

    /// <summary>
    /// An event that is raised when a value on the Email is changed.
    /// </summary>
    public event EventHandler ValueChanged;

    #endregion // Events

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="Email"/> class.
    /// </summary>
    public Email()
    {
    }

    #endregion // Constructors

    #region Properties

    [SRModifyExistingAttributeSummary("To", typeof(EmailAddressListSummaryAttribute), UseCommonWorkflowResources = true)]
    /// <summary>
    /// Gets or sets the To addresses for this email.
    /// </summary>
    /// <remarks>
    /// This can be a list of email addresses. You can type the names directly or use tokens.
    /// </remarks>
    public List<string> ToAddresses
    {
      get
      {
        return this.toAddresses;
      }

      set
      {
        // Reference comparison: putting the same list back, even after editing it in place, raises
        // no ValueChanged.
        if (this.toAddresses != value)
        {
          this.toAddresses = value;
          this.OnValueChanged();
        }
      }
    }

    [SRModifyExistingAttributeSummary("CC", typeof(EmailAddressListSummaryAttribute), UseCommonWorkflowResources = true)]
    /// <summary>
    /// Gets or sets the CC addresses for this email.
    /// </summary>
    /// <remarks>
    /// This can be a list of email address. You can type the names directly or use tokens.
    /// </remarks>
    public List<string> CCAddresses
    {
      get
      {
        return this.ccAddresses;
      }

      set
      {
        if (this.ccAddresses != value)
        {
          this.ccAddresses = value;
          this.OnValueChanged();
        }
      }
    }

    [SRModifyExistingAttributeSummary("BCC", typeof(EmailAddressListSummaryAttribute), UseCommonWorkflowResources = true)]
    /// <summary>
    /// Gets or sets the BCC addresses for this email.
    /// </summary>
    /// <remarks>
    /// This can be alist of email addresses. You can type the names directly or use tokens.
    /// </remarks>
    public List<string> BCCAddresses
    {
      get
      {
        return this.bccAddresses;
      }

      set
      {
        if (this.bccAddresses != value)
        {
          this.bccAddresses = value;
          this.OnValueChanged();
        }
      }
    }

    /// <summary>
    /// Gets or sets the From username or email address for this email
    /// </summary>
    /// <remarks>
    /// This is limited to 256 characters.
    /// </remarks>
    /// <value>
    /// From username or email address for this email.
    /// </value>
    public string FromAddress
    {
      get
      {
        return this.fromAddress;
      }

      set
      {
        if (this.fromAddress != value)
        {
          this.fromAddress = value;
          this.OnValueChanged();
        }
      }
    }

    /// <summary>
    /// Gets or sets the email address to reply to.
    /// </summary>
    /// <remarks>
    /// This can be an email address. You can type the names directly or use tokens.
    /// </remarks>
    /// <value>
    /// An email address to reply to, or an empty string to use the user information of the workflow or workflow trigger.
    /// </value>    
    public string ReplyTo
    {
      get
      {
        return this.replyTo;
      }

      set
      {
        if (this.replyTo != value)
        {
          this.replyTo = value;
          this.OnValueChanged();
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the body of the email is to be sent as plain text.
    /// </summary>
    /// <value>
    /// <c>true</c> if plain text method; otherwise, <c>false</c>. The default value is <c>false</c>.
    /// </value>
    public bool TextOnlyBodyFormat
    {
      get
      {
        return this.textOnlyBodyFormat;
      }

      set
      {
        if (this.textOnlyBodyFormat != value)
        {
          this.textOnlyBodyFormat = value;
          this.OnValueChanged();
        }
      }
    }

    [SRFormatSummary("Subject", UseCommonWorkflowResources = true)]
    /// <summary>
    /// Gets or sets the subject for this email.
    /// </summary>
    /// <remarks>
    /// You can type the subject directly or use tokens.
    /// </remarks>
    public string Subject
    {
      get
      {
        return this.emailSubject;
      }

      set
      {
        if (this.emailSubject != value)
        {
          this.emailSubject = value;
          this.OnValueChanged();
        }
      }
    }

    /// <summary>
    /// Gets or sets the email delivery and read receipt options.
    /// </summary>
    public EmailDeliveryNotificationOption DeliveryReceipts
    {
      get
      {
        return this.deliveryReceipts;
      }

      set
      {
        if (this.deliveryReceipts != value)
        {
          this.deliveryReceipts = value;
          this.OnValueChanged();
        }
      }
    }

    [SRFormatSummary("Body", UseCommonWorkflowResources = true)]
    /// <summary>
    /// Gets or sets the body text for this email.
    /// </summary>
    /// <remarks>
    /// You can type the body text directly or use tokens.
    /// </remarks>
    public string Body
    {
      get
      {
        return this.emailBody;
      }

      set
      {
        if (this.emailBody != value)
        {
          this.emailBody = value;
          this.OnValueChanged();
        }
      }
    }

    /// <summary>
    /// Gets or sets the priority of this email.
    /// </summary>
    public System.Net.Mail.MailPriority Priority
    {
      get
      {
        return this.mailPriority;
      }

      set
      {
        if (this.mailPriority != value)
        {
          this.mailPriority = value;
          this.OnValueChanged();
        }
      }
    }

    /// <summary>
    /// Gets or sets the SMTP server reference for this email.
    /// </summary>
    /// <remarks>
    /// An email message is sent from the repository configuration default
    /// unless specified to use a different server.
    /// </remarks>
    public string ServerReference
    {
      get
      {
        return this.emailServerReference;
      }

      set
      {
        if (this.emailServerReference != value)
        {
          this.emailServerReference = value;
          this.OnValueChanged();
        }
      }
    }

    /// <summary>
    /// Gets or sets if the email server has a body text size limit. Values greater than
    /// the size limit will be truncated on send. True if email server size limit is respected.
    /// False if the default text size is set to 0.
    /// </summary>
    public bool? UseBodyLengthLimit
    {
      get
      {
        return this.useBodyLengthLimit;
      }

      set
      {
        // Unlike the other setters, this one never raises ValueChanged.
        this.useBodyLengthLimit = value;
      }
    }

    /// <summary>
    /// Gets or sets the collection of attachments to send with the email.
    /// </summary>
    public ExportedEntryProxyCollection Attachments    
    {
      get
      {
        return this.attachments;
      }

      set
      {
        // Null is ignored so Attachments and AdvancedOptions can always dereference the
        // collection.
        if (this.attachments != value && value != null)
        {
          this.attachments = value;
          this.OnValueChanged();
        }
      }
    }

    [AdvancedOptionsSummary]
    /// <summary>
    /// Gets or sets the advanced options for email attachments.
    /// </summary>
    public ExportedEntryCollectionOptions AdvancedOptions
    {
      // Options belong to the attachment collection, so replacing Attachments also replaces these
      // options.
      get
      {
        return this.attachments.Options;
      }
    }

    [SRListSummary("Attachments", UseBullets = true, UseCommonWorkflowResources = true)]
    public IEnumerable<string> AttachmentNames
    {
      get
      {
        // Builds "Name [type]" lines; files outside the repository are all labeled as plain files.
        List<string> summaries = new List<string>();
        foreach (ExportedEntryProxy exportedEntry in this.attachments.ExportedEntries)
        {
          string type = string.Empty;
          if (exportedEntry.TypeOfAttachment == AttachmentType.Entry)
          {
            if (exportedEntry.Type == LFEntryType.Document)
            {
              // Any document export style other than Copy is shown as a shortcut; folders follow
              // the same rule with CopyDocuments.
              if (exportedEntry.Options.DocumentExportOption == DocumentExportStyle.Copy)
              {
                type = CommonWorkflowStrings.ObnevioDocument;
              }
              else
              {
                type = CommonWorkflowStrings.ObnevioDocumentShortcut;
              }
            }
            else if (exportedEntry.Type == LFEntryType.Folder)
            {
              if (exportedEntry.Options.FolderExportOption == FolderExportStyle.CopyDocuments)
              {
                type = CommonWorkflowStrings.ObnevioFolder;
              }
              else
              {
                type = CommonWorkflowStrings.ObnevioFolderShortcut;
              }
            }
          }
          else
          {
            type = CommonWorkflowStrings.File;
          }

          summaries.Add(string.Format("{0} [{1}]", exportedEntry.DisplayName, type));
        }

        return summaries;
      }
    }

    #endregion // Properties

    #region Public Methods

    /// <summary>
    /// Address lists are compared with HasSameContents; DeliveryReceipts is not part of equality.
    /// GetHashCode is not overridden.
    /// </summary>
    public bool Equals(Email other)
    {
      if (other == null)
      {
        return false;
      }

      if (!this.toAddresses.HasSameContents(other.toAddresses, true))
      {
        return false;
      }

      if (!this.ccAddresses.HasSameContents(other.ccAddresses, true))
      {
        return false;
      }

      if (!this.bccAddresses.HasSameContents(other.bccAddresses, true))
      {
        return false;
      }

      if (!string.Equals(this.fromAddress, other.fromAddress))
      {
        return false;
      }

      if (!string.Equals(this.replyTo, other.replyTo))
      {
        return false;
      }

      if (!string.Equals(this.emailSubject, other.emailSubject))
      {
        return false;
      }

      if (!string.Equals(this.emailBody, other.emailBody))
      {
        return false;
      }

      if (!string.Equals(this.emailServerReference, other.emailServerReference))
      {
        return false;
      }

      if (this.mailPriority != other.mailPriority)
      {
        return false;
      }

      if (this.useBodyLengthLimit != other.useBodyLengthLimit)
      {
        return false;
      }

      if (!this.attachments.Equals(other.Attachments))
      {
        return false;
      }

      if (this.textOnlyBodyFormat != other.textOnlyBodyFormat)
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Creates a new object that is a copy of the current instance.
    /// </summary>
    /// <returns>
    /// A new object that is a copy of this instance.
    /// </returns>
    public Email Clone()
    {
      // MemberwiseClone copies scalars and strings; the lists and attachments are rebuilt so edits
      // to the clone do not reach this instance. ValueChanged subscribers are copied too.
      Email clone = (Email)this.MemberwiseClone();

      clone.toAddresses = new List<string>();
      clone.toAddresses.AddRange(this.toAddresses);

      clone.ccAddresses = new List<string>();
      clone.ccAddresses.AddRange(this.ccAddresses);

      clone.bccAddresses = new List<string>();
      clone.bccAddresses.AddRange(this.bccAddresses);

      clone.attachments = (this.attachments != null ? this.attachments.Clone() : null);

      return clone;
    }

    /// <summary>
    /// Creates a new object that is a copy of the current instance.
    /// </summary>
    /// <returns>
    /// A new object that is a copy of this instance.
    /// </returns>
    object ICloneable.Clone()
    {
      return this.Clone();
    }

    /// <summary>
    /// Returns a <see cref="System.String">String</see> that represents the current
    /// <see cref="Email">Email</see> object.
    /// </summary>
    /// <returns>
    /// A <see cref="System.String">String</see> that represents the current
    /// <see cref="Email">Email</see> object.
    /// </returns>
    public override string ToString()
    {
      return this.Subject;
    }

    /// <summary>
    /// Deserializes this object from the specified <see cref="System.Xml.XmlReader"/>.
    /// </summary>
    /// <param name="reader">A <see cref="System.Xml.XmlReader"/> that contains the XML to deserialize.</param>
    /// <param name="version">The <see cref="System.Version"/> of the Workflow runtime.</param>
    /// <param name="provider">A <see cref="IServiceProvider"/> object that can be used by this type to retrieve external services.</param>
    public void ReadXml(XmlReader reader, Version version = null, IServiceProvider provider = null)
    {
      // Any other element name leaves this object unchanged and does not move the reader.
      if (string.Equals(reader.Name, XmlElementName, StringComparison.OrdinalIgnoreCase))
      {
        this.deliveryReceipts = XmlUtility.GetAttributeAsEnum<EmailDeliveryNotificationOption>(reader, "DeliveryReceipts", EmailDeliveryNotificationOption.None);
        this.textOnlyBodyFormat = XmlUtility.GetAttributeAsBoolean(reader, "TextOnlyBodyFormat", false);

        // The order below must match WriteXml exactly, because elements are read by position, not
        // by name.
        reader.Read(); // Read into the Email element

        // Address lists are cleared first, so a missing address element yields an empty list,
        // never one left over from before.
        this.ReadAddresses(reader, "ToAddresses", this.toAddresses);
        this.ReadAddresses(reader, "CcAddresses", this.ccAddresses);
        this.ReadAddresses(reader, "BccAddresses", this.bccAddresses);

        this.fromAddress = reader.ReadElementContentAsString();

        this.replyTo = reader.ReadElementContentAsString();

        this.emailSubject = reader.ReadElementContentAsString();

        this.emailBody = reader.ReadElementContentAsString();

        // Convert <LF> to <CRLF> to avoid the email body being trimmed during desktop export
        if (this.emailBody.Contains("\n") && !this.emailBody.Contains(System.Environment.NewLine))
        {
          this.emailBody = this.emailBody.Replace("\n", System.Environment.NewLine);
        }

        this.mailPriority = XmlUtility.ReadElementContentAsEnum<System.Net.Mail.MailPriority>(reader, "Priority", System.Net.Mail.MailPriority.Normal);

        this.emailServerReference = reader.ReadElementContentAsString();

        this.useBodyLengthLimit = XmlUtility.ReadElementContentAsNullableBool(reader);

        // Attachments read their own element, which must come last, just before the Email end tag.
        this.attachments.ReadXml(reader, version, provider);

        reader.ReadEndElement();
      }
    }

    /// <summary>
    /// Serializes this object into the <see cref="System.Xml.XmlWriter"/> given.
    /// </summary>
    /// <param name="writer">A <see cref="System.Xml.XmlWriter" /> stream to which you want to serialize.</param>
    /// <param name="provider">A <see cref="IServiceProvider"/> object that can be used by this type to retrieve external services.</param>
    public void WriteXml(XmlWriter writer, IServiceProvider provider = null)
    {
      writer.WriteStartElement(XmlElementName);

      // These are attributes, so they must be written before any child element.
      XmlUtility.WriteAttributeString(writer, "TextOnlyBodyFormat", this.textOnlyBodyFormat);
      XmlUtility.WriteAttributeString(writer, "DeliveryReceipts", this.deliveryReceipts);

      this.WriteAddresses(writer, "ToAddresses", this.toAddresses);
      this.WriteAddresses(writer, "CcAddresses", this.ccAddresses);
      this.WriteAddresses(writer, "BccAddresses", this.bccAddresses);

      writer.WriteElementString("FromAddress", this.fromAddress);

      writer.WriteElementString("ReplyTo", this.replyTo);

      writer.WriteElementString("Subject", this.emailSubject);

      writer.WriteElementString("Body", this.emailBody);

      XmlUtility.WriteElementString(writer, "Priority", this.mailPriority);

      writer.WriteElementString("ServerReference", this.emailServerReference);

      // A null value is handed to XmlUtility, which is responsible for a form the nullable reader
      // can read back.
      XmlUtility.WriteElementString(writer, "UseBodyLengthLimit", this.useBodyLengthLimit);

      this.attachments.WriteXml(writer, provider);

      writer.WriteEndElement();
    }

    /// <summary>
    /// Raises <see cref="E:ValueChanged"/> when a value on the Email is modified.
    /// </summary>
    protected virtual void OnValueChanged()
    {
      if (this.ValueChanged != null)
      {
        this.ValueChanged(this, EventArgs.Empty);
      }
    }

    #endregion // Public Methods

    #region Private Methods

    private void ReadAddresses(XmlReader reader, string elementName, List<string> list)
    {
      // Reads each child's text regardless of its element name, stopping at this list's end tag or
      // at any non-element node.
      list.Clear();

      if (string.Equals(reader.Name, elementName, StringComparison.OrdinalIgnoreCase))
      {
        // An empty element like <ToAddresses/> has no end tag, so ReadEndElement must be skipped.
        bool empty = reader.IsEmptyElement;

        reader.Read(); // Read into the elementName element

        if (!empty)
        {
          do
          {
            list.Add(reader.ReadElementContentAsString());
          }
          while (string.Equals(reader.Name, elementName, StringComparison.OrdinalIgnoreCase) == false
                && reader.NodeType == XmlNodeType.Element);

          reader.ReadEndElement();
        }
      }
    }

    private void WriteAddresses(XmlWriter writer, string elementName, List<string> list)
    {
      // Always written, even when empty, so the reader finds every list in a fixed position.
      writer.WriteStartElement(elementName);
      foreach (string address in list)
      {
        writer.WriteElementString("Add", address);
      }

      writer.WriteEndElement(); // elementName
    }
    #endregion // Private Methods
  }
}
