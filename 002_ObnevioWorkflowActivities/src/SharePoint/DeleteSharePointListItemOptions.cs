using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;
using System;
using System.Xml;

namespace Obnevio.Workflow.Activities.SharePoint
{
	/// <summary>
	/// Holds no settings yet. The XML form is an empty Options element, kept so the saved format
	/// stays stable if settings are added.
	/// </summary>
	[PrimitiveSerializable]
	[MemberwiseSerializable]
	[Serializable]
	public sealed class DeleteSharePointListItemOptions : ILfSerializable, ICloneable
	{
        /// <summary>
        /// The name of the XML element corresponding to the type which contains this object's settings.
        /// </summary>
        /// <remarks>
        /// This is a constant field.
        /// </remarks>
        public const String XmlElementName = "Options";

		object ICloneable.Clone()
		{
			return this.Clone();
		}

		public DeleteSharePointListItemOptions Clone()
		{
			// A shallow copy is enough because the class has no fields.
			return (DeleteSharePointListItemOptions)this.MemberwiseClone();
		}

		public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
		{
			// The reader must be positioned on the Options element. Any other element raises an
			// unexpected-element error.
			if (reader.Name == XmlElementName)
			{
				XmlUtility.ReadEmptyElement(reader);
			}
			else
			{
				XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName);
			}
		}

		public void WriteXml(XmlWriter writer, IServiceProvider provider)
		{
			writer.WriteStartElement(XmlElementName);

			writer.WriteEndElement();
		}
	}
}
