/*
 * Holds an email body as paired HTML and plain-text versions, each either inline text or a file
 * path, plus an optional image folder. SetBody writes them into a MailMessage as two alternate
 * views. Before the HTML is encoded, SetInlineAttachments replaces local image paths with content
 * IDs and collects the matching linked resources for the HTML view. ReadXml and WriteXml persist
 * the same four fields under one element, with the two bodies as child elements in a fixed order.
 */
namespace Obnevio.Workflow.Activities.Email
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net.Mail;
    using System.Net.Mime;
    using System.Text;
    using System.Xml;
    using Obnevio.Serialization;
    using Obnevio.Workflow.ComponentModel.IO;

    using Path = Obnevio.Workflow.ComponentModel.IO.WFDirectory;

    /// <summary>
    /// Represents a EmailBody with token parsing functionality.
    /// </summary>
    [Serializable]
    public class EmailBodyToken : ILfSerializable
    {
        /// <summary>
        /// The xml element name.
        /// </summary>
        public const string XmlElementName = "EmailBodyToken";

        /// <summary>
        /// When bodyIsFile is true, htmlBody and textBody hold file paths that SetBody reads;
        /// otherwise they hold the body text itself.
        /// </summary>
        private string htmlBody;
        private string textBody;
        /// <summary>
        /// This is the folder whose files are embedded in the HTML view; a null or empty value
        /// skips embedding.
        /// </summary>
        private string imageDirectory;
        private bool bodyIsFile;

        /// <summary>
        /// Gets or sets the html body.
        /// </summary>
        public string HtmlBody
        {
            get
            {
                return this.htmlBody;
            }

            set
            {
                this.htmlBody = value;
            }
        }

        /// <summary>
        /// Gets or sets the text body.
        /// </summary>
        public string TextBody
        {
            get
            {
                return this.textBody;
            }

            set
            {
                this.textBody = value;
            }
        }

        /// <summary>
        /// Gets or sets the image directory.
        /// </summary>
        public string ImageDirectory
        {
            get
            {
                return this.imageDirectory;
            }

            set
            {
                this.imageDirectory = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the body is a file path.
        /// </summary>
        public bool BodyIsFile
        {
            get
            {
                return this.bodyIsFile;
            }

            set
            {
                this.bodyIsFile = value;
            }
        }

        /// <summary>
        /// Sets the Body of the message with support for HTML email.
        /// </summary>
        /// <param name="message">The email fortmat message which we will be sending out.</param>
        public void SetBody(MailMessage message)
        {
            // Both bodies are read through WFFile when they are paths. The resulting text must not
            // be null, because Encoding.GetBytes rejects null.
            var plainText = this.bodyIsFile ? WFFile.ReadAllText(this.TextBody) : this.TextBody;
            var html = this.bodyIsFile ? WFFile.ReadAllText(this.HtmlBody) : this.HtmlBody;

            // setup up the text-only version of the message
            byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            MemoryStream plainTextStream = new MemoryStream(plainTextBytes);
            AlternateView plainTextView = new AlternateView(
                plainTextStream, new ContentType("text/plain") { CharSet = "utf-8" });
            // The plain view is added before the HTML view. In a multipart/alternative message,
            // readers prefer the last part they can display, so HTML-capable clients show the HTML
            // version.
            message.AlternateViews.Add(plainTextView);

            // setup the html version of the message
            var linkedResources = new List<LinkedResource>();
            // Image paths are replaced before the HTML is encoded to bytes, because the view is
            // built from those bytes. The linked resources must match the content IDs written into
            // that text.
            html = SetInlineAttachments(message, html, linkedResources);
            byte[] htmlBytes = Encoding.UTF8.GetBytes(html);
            MemoryStream htmlStream = new MemoryStream(htmlBytes);
            AlternateView htmlView = new AlternateView(
                htmlStream, new ContentType("text/html") { CharSet = "utf-8" });
            foreach (LinkedResource linkedResource in linkedResources)
            {
                htmlView.LinkedResources.Add(linkedResource);
            }

            message.AlternateViews.Add(htmlView);
        }

        /// <inheritdoc/>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == EmailBodyToken.XmlElementName)
            {
                // A missing BodyIsFile attribute reads as true, and a missing ImageDirectory
                // attribute leaves imageDirectory null.
                this.bodyIsFile = XmlUtility.GetAttributeAsBoolean(reader, "BodyIsFile", true);
                this.imageDirectory = reader.GetAttribute("ImageDirectory");
                reader.ReadStartElement();
                // The two child elements are read by position, not by name: the first is taken as
                // HTML and the second as plain text, matching the order WriteXml uses.
                this.htmlBody = reader.ReadElementContentAsString();
                this.textBody = reader.ReadElementContentAsString();
                reader.ReadEndElement();
            }
            else
            {
                // Any other current element raises an error through XmlUtility instead of being
                // skipped.
                XmlUtility.ThrowUnexpectedElementError(reader, EmailBodyToken.XmlElementName, false);
            }
        }

        /// <inheritdoc/>
       public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(EmailBodyToken.XmlElementName);
            XmlUtility.WriteAttributeString(writer, "BodyIsFile", this.bodyIsFile);
            writer.WriteAttributeString("ImageDirectory", this.imageDirectory);
            writer.WriteElementString("Html", this.htmlBody);
            writer.WriteElementString("Text", this.textBody);
            writer.WriteEndElement();
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            // When bodyIsFile is true, this returns the text file's path, not its contents.
            return this.TextBody;
        }

        private string SetInlineAttachments(
            MailMessage message, string html, List<LinkedResource> linkedResources)
        {
            // Path is the alias for WFDirectory here, so this checks that the image folder exists.
            if (!string.IsNullOrEmpty(this.imageDirectory) && Path.Exists(this.imageDirectory))
            {
                var directoryInfo = new WFDirectoryInfo(this.imageDirectory);
                foreach (WFFileInfo fileInfo in directoryInfo.GetFiles())
                {
                    using (var fileRef = fileInfo.GetWindowsFileReference())
                    {
                        // create the LinkedResource (embedded image)
                        var filePath = fileRef.WindowsPath;
                        // A fresh GUID for each file on each call gives every embedded image a
                        // content ID that is unique within the message.
                        string contentId = Guid.NewGuid().ToString();

                        // replace image with cid
                        html = html.Replace(filePath, "cid:" + contentId);

                        LinkedResource inline = new LinkedResource(filePath, "image/jpeg");
                        inline.TransferEncoding = TransferEncoding.Base64;
                        // The ContentId must equal the GUID written into the HTML so that the cid
                        // reference resolves to this image.
                        inline.ContentId = contentId;
                        linkedResources.Add(inline);
                    }
                }
            }

            return html;
        }
    }
}
