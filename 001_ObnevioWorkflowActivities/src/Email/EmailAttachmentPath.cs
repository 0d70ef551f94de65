using System;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Connection.Lfso;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.Email
{
	[Serializable]
	[PrimitiveSerializable]
	[MemberwiseSerializable]
	public class EmailAttachmentPath : ICloneable, ILfSerializable
	{
		public const string XmlElementName = "Attachment";
		private EmailAttachmentType attachmentType;
		private string fullWorkflowPath;
		private string attachmentName;
		private string filePropertyName;
		private LFEntryType expectedType = LFEntryType.None;

		/// <summary>
		/// Initializes a new instance of the <see cref="EmailAttachmentPath"/> class.
		/// </summary>
		public EmailAttachmentPath()
		{
		}

		/// <summary>
		/// Gets or sets the full workflow path.
		/// </summary>
		/// <value>The full workflow path.</value>
		public string FullWorkflowPath
		{
			get { return fullWorkflowPath; }
			set { fullWorkflowPath = value; }
		}

        /// <summary>
        /// Gets or sets the file property name.
        /// </summary>
        /// <value>The file property name.</value>
        public string FilePropertyName
        {
            get { return filePropertyName; }
            set { filePropertyName = value; }
        }

        /// <summary>
        /// Gets or sets the name of the attachment.
        /// Used for <see cref="EmailAttachmentType.File"/>.
        /// </summary>
        /// <value>The name of the attachment.</value>
        public string AttachmentName
        {
            get { return attachmentName; }
            set { attachmentName = value; }
        }

        /// <summary>
        /// Gets or sets the type of the attachment.
        /// </summary>
        /// <value>The type of the attachment.</value>
        public EmailAttachmentType AttachmentType
        {
            get { return attachmentType; }
            set { attachmentType = value; }
		}

		/// <summary>
		/// Gets or sets the type of the expected.
		/// </summary>
		/// <value>The type of the expected.</value>
		public LFEntryType ExpectedType
		{
			get { return expectedType; }
			set { expectedType = value; }
		}

        /// <summary>
        /// Clones the EmailAttachmentPath.
        /// </summary>
        /// <returns>A clone of this instance.</returns>
        public EmailAttachmentPath Clone()
        {
            // A shallow copy is enough because all fields are strings or enums.
            return (EmailAttachmentPath)MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

		/// <exclude/>
		public void WriteXml(System.Xml.XmlWriter writer, IServiceProvider provider)
		{
			writer.WriteStartElement(XmlElementName);
            if (FilePropertyName != null)
                writer.WriteAttributeString("FilePropertyName", FilePropertyName);
            if (AttachmentName != null)
                writer.WriteAttributeString("AttachmentName", AttachmentName);
            // Child elements are written in the order Path, Type, ExpectedType, which ReadXml
            // depends on.
            writer.WriteElementString("Path", fullWorkflowPath);
			XmlUtility.WriteElementString(writer, "Type", attachmentType);
			XmlUtility.WriteElementString(writer, "ExpectedType", expectedType);
			writer.WriteEndElement();
		}

		/// <exclude/>
		public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
		{
			if (reader.Name == XmlElementName)
			{
                // Attributes must be read before moving past the start element; a missing
                // attribute gives null, matching WriteXml, which omits null values.
                FilePropertyName = reader.GetAttribute("FilePropertyName");
                AttachmentName = reader.GetAttribute("AttachmentName");
				reader.Read(); // proceed
				// Elements are read strictly in written order, so reordering them in WriteXml
				// breaks reading.
				fullWorkflowPath = reader.ReadElementContentAsString();
				attachmentType = XmlUtility.ReadElementContentAsEnum<EmailAttachmentType>(reader);
				expectedType = XmlUtility.ReadElementContentAsEnum<LFEntryType>(reader);
				reader.ReadEndElement();
			}
		}
	}
}
