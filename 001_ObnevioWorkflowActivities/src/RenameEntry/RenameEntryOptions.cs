namespace Obnevio.Workflow.Activities.RenameEntry
{
	using System;
	using System.Security.Permissions;
	using System.Xml;
	using Obnevio.Workflow;
	using Obnevio.Serialization;
	using Obnevio.ComponentModel;

	/// <summary>
	/// Defines a class that contains options for the RenameEntryActivity.
	/// </summary>
	[PrimitiveSerializable]
	[MemberwiseSerializable]
	[Serializable]
	public class RenameEntryOptions : ILfSerializable
	{

		#region Xml Create Names

		public const string XmlElementName = "Options";

		public const string XmlElementNewName = "NewName";

		#endregion

		#region Attributes

		private string newName;

		#endregion

		#region Properties
		/// <summary>
		/// Gets and sets the new name to apply to the entry.
		/// </summary>
		public string NewName
		{
			get
			{
				return this.newName;
			}
			set
			{
				this.newName = value;
			}
		}
		#endregion

		#region ILfSerializable Members

		/// <summary>
		/// Deserializes a Rename Entry task options from an XmlReader.
		/// </summary>
		/// <param name="reader">The XmlReader to read from</param>
		public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
		{
			// Expects Options with a NewName child as its first element; any other root raises an
			// error.
			if (reader.Name == XmlElementName)
			{
				reader.Read();
				this.newName = reader.ReadElementContentAsString();
				reader.ReadEndElement();
			}
			else
			{
				reader.ThrowUnexpectedElementError(XmlElementName);
			}
		}

		/// <summary>
		/// Serializes a Rename Entry task options object to an XmlWriter.
		/// </summary>
		/// <param name="writer">The XmlWriter to write to</param>
		public void WriteXml(XmlWriter writer, IServiceProvider provider)
		{
			writer.WriteStartElement(XmlElementName);

			writer.WriteElementString(RenameEntryOptions.XmlElementNewName, this.newName);

			writer.WriteEndElement();
		}

		/// <summary>
		/// Creates a clone of this instance.
		/// </summary>
		/// <returns>A RenameEntryOptions instance with the same value as this instance.</returns>
		public RenameEntryOptions Clone()
		{
			// The shallow copy is enough while the only field is a string.
			return (RenameEntryOptions)this.MemberwiseClone();
		}

		#endregion
	}
}
