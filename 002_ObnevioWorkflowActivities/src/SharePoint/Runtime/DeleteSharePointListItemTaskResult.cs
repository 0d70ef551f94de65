/*
 * Holds the outcome of deleting a list item as a single flag. It is written as one empty XML
 * element whose DeletedItem attribute carries the flag. Cloning is a memberwise copy, which copies
 * everything because the only field is a bool.
 */
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow;
using System;
using System.Xml;
using Obnevio.Workflow.Activities.SharePoint;
namespace Obnevio.Workflow.Activities.SharePoint.Runtime
{
	/// <summary>
	/// The result of deleting a list item.
	/// </summary>
	[MemberwiseSerializable]
	[PrimitiveSerializable]
	[Serializable]
	public class DeleteSharePointListItemTaskResult : ILfSerializable, ICloneable
	{
		#region Constants

		public const string XmlElementName = "DeleteSharePointListItemTaskResult";
		public const string XmlAttributeDeletedItem = "DeletedItem";

		#endregion Constants

		#region Members

		private bool deletedItem;

		#endregion Members

		#region Public Properties

			public bool DeletedItem
			{
				get { return deletedItem; }
				set { deletedItem = value; }
			}

		#endregion Public Properties

		#region Public Methods

		public DeleteSharePointListItemTaskResult Clone()
		{
			return (DeleteSharePointListItemTaskResult)this.MemberwiseClone();
		}

		object ICloneable.Clone()
		{
			return this.Clone();
		}

		#endregion Public Methods

		#region ILfSerializable members
		public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
		{
			if (reader.Name == XmlElementName)
			{
				// If the DeletedItem attribute is missing, the flag reads as false, so a bare
				// element gives DeletedItem false.
				this.deletedItem = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeDeletedItem, false);
				XmlUtility.ReadEmptyElement(reader);
			}
			else
			{
				// Any other element name is rejected through the unexpected-element error.
				XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName);
			}
		}

		public void WriteXml(XmlWriter writer, IServiceProvider provider)
		{
			writer.WriteStartElement(XmlElementName);
			// The flag is always written as an attribute, so ReadXml gets the stored value back
			// rather than its default.
			XmlUtility.WriteAttributeString(writer, XmlAttributeDeletedItem, this.DeletedItem);
			writer.WriteEndElement();
		}
		#endregion ILfSerializable members
	}
}
