using System;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using System.Workflow.ComponentModel.Serialization;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.IO;

namespace Obnevio.Workflow.Activities.Email
{
	/// <summary>
	/// Represents the options for sending attachments in email activities.
	/// </summary>
	/// <includesource/>
	[DesignerSerializer(typeof(ObnevioMarkupSerializer), typeof(WorkflowMarkupSerializer))]
	[Serializable]
	[PrimitiveSerializable]
	[MemberwiseSerializable]
	public class EmailAttachmentOptions : ICloneable, ILfSerializable
	{
		public const string XmlElementName = "AttachmentOptions";

		private List<EmailAttachmentPath> attachments = new List<EmailAttachmentPath>();
		/// <summary>
		/// -1 is the default cutoff, also used when the XML attribute is missing.
		/// </summary>
		private int attachmentSizeCutoff = -1;
		private bool notifyAboutCutFiles;
		private bool notifyAboutFilesWithNoContent;

		/// <summary>
		/// Gets or sets the attachments.
		/// </summary>
		/// <value>The attachments.</value>
		public List<EmailAttachmentPath> Attachments
		{
			get { return attachments; }
			set { attachments = value; }
		}

		/// <summary>
		/// Gets or sets the attachment size cutoff.
		/// Specifies the maximum allowable size, in bytes, for all attachments.
		/// </summary>
		/// <value>The attachment size cutoff.</value>
		public int AttachmentSizeCutoff
		{
			get { return attachmentSizeCutoff; }
			set { attachmentSizeCutoff = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether to notify about files that were cut from their size.
		/// </summary>
		/// <value><c>true</c> if notify about cut files; otherwise, <c>false</c>.</value>
		public bool NotifyAboutCutFiles
		{
			get { return notifyAboutCutFiles; }
			set { notifyAboutCutFiles = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether to notify about files with no content.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if notify about files with no content; otherwise, <c>false</c>.
		/// </value>
		public bool NotifyAboutFilesWithNoContent
		{
			get { return notifyAboutFilesWithNoContent; }
			set { notifyAboutFilesWithNoContent = value; }
		}

		/// <summary>
		/// Clones this instance.
		/// </summary>
		/// <returns>A clone of this object.</returns>
		public EmailAttachmentOptions Clone()
		{
			var clone = (EmailAttachmentOptions)MemberwiseClone();
			// The list is rebuilt with cloned entries because the memberwise copy would share the
			// list and the entries with the original.
			clone.attachments = new List<EmailAttachmentPath>();
			foreach (var attachment in attachments)
			{
				clone.attachments.Add(attachment.Clone());
			}
			return clone;
		}
		object ICloneable.Clone()
		{
			return Clone();
		}
		#region ILfSerializable Members

		/// <exclude/>
		public void WriteXml(XmlWriter writer, IServiceProvider provider)
		{
			// the attributes
			writer.WriteStartElement(XmlElementName);
			XmlUtility.WriteAttributeString(writer, "Cutoff", attachmentSizeCutoff);
			XmlUtility.WriteAttributeString(writer, "NotifyCut", notifyAboutCutFiles);
			XmlUtility.WriteAttributeString(writer, "NotifyNoContent", notifyAboutFilesWithNoContent);

			// the attachments
			foreach (var attachment in attachments)
			{
				attachment.WriteXml(writer, provider);
			}

			// finish off
			writer.WriteEndElement();
		}
		/// <exclude/>
		public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
		{
			if (reader.Name == XmlElementName)
			{
				attachmentSizeCutoff = XmlUtility.GetAttributeAsInt32(reader, "Cutoff", -1);
				notifyAboutCutFiles = XmlUtility.GetAttributeAsBoolean(reader, "NotifyCut", false);
				notifyAboutFilesWithNoContent = XmlUtility.GetAttributeAsBoolean(reader, "NotifyNoContent", false);
				
				// Reading replaces the current list rather than adding to it.
				attachments.Clear();
				bool empty = reader.IsEmptyElement;
				reader.Read();
				if (!empty)
				{
					// Items are read until the closing AttachmentOptions element, so a non-empty
					// element must contain at least one Attachment element.
					do
					{
						var item = new EmailAttachmentPath();
						item.ReadXml(reader, version, provider);
						attachments.Add(item);
					}
					while (reader.Name != XmlElementName);
					reader.ReadEndElement();
				}
			}
		}

        #endregion
	}
}
