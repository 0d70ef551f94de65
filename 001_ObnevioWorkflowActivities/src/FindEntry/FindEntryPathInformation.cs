using Obnevio.Serialization;
using System;
using System.Security.Permissions;
using System.Xml;

namespace Obnevio.Workflow.Activities.FindEntry
{
	[Serializable]
	[Obnevio.ComponentModel.PrimitiveSerializable]
	[Obnevio.ComponentModel.MemberwiseSerializable]
	public class FindEntryPathInformation : ICloneable, ILfSerializable
	{
		#region Xml Element and Attribute names

		/// <summary>
		/// The xml element name for this class.
		/// </summary>
		public const string XmlElementName = "EntryPath";

		/// <summary>
		/// The xml attribute name for whether find by id was used.
		/// </summary>
		public const string XmlAttributeById = "ById";

		/// <summary>
		/// The xml attribute name for whether to resolve a shortcut.
		/// </summary>
		public const string XmlAttributeResolveShortcut = "ResolveShortcut";

		/// <summary>
		/// The xml element name for the search path.
		/// </summary>
		public const string XmlElementSearchPath = "SearchPath";
		#endregion

		/// <summary>
		/// The constructor that initializes with default values.
		/// </summary>
		public FindEntryPathInformation()
		{
		}

		/// <summary>
		/// Whether to resolve a shortcut.
		/// </summary>
		private bool resolveShortcut;
		/// <summary>
		/// This field is never assigned by the code shown, so ResolveShortcutWasSet always returns
		/// false.
		/// </summary>
		private bool resolveShortcutWasSet;

		/// <summary>
		/// The file path if not using find by id.
		/// </summary>
		private string path = string.Empty;


		/// <summary>
		/// Gets or sets the file path if not using find by id.
		/// </summary>
		public string Path { get => path; set => path = value; }

		/// <summary>
		/// The file entry if using find by id.
		/// </summary>
		private string entryID = 0.ToString();
		public string EntryID { get => entryID; set => entryID = value; }

		private bool findById = true;
		/// <summary>
		/// Whether to use find by id.
		/// </summary>
		public bool FindById { get => findById; set => findById = value; }

		/// <summary>
		/// Whether to resolve a shortcut.
		/// </summary>
		public bool ResolveShortcut { get => resolveShortcut; set => resolveShortcut = value; }

		/// <summary>
		/// Whether resolve shortcut was set (for backwards compatibility).
		/// </summary>
		internal bool ResolveShortcutWasSet
		{
			get
			{
				return resolveShortcutWasSet;
			}
		}

		/// <summary>
		/// Used to serialize this object.
		/// </summary>
		public void WriteXml(XmlWriter writer, IServiceProvider provider)
		{
			writer.WriteStartElement(FindEntryPathInformation.XmlElementName);
			this.WriteXmlAttributes(writer);
			this.WriteXmlElements(writer);
			writer.WriteEndElement();
		}

		/// <summary>
		/// Reads the XmlNode and restores our state.
		/// </summary>
		public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
		{
			if (reader.Name == FindEntryPathInformation.XmlElementName)
			{
				this.ReadXmlAttributes(reader, version);
				reader.ReadStartElement(FindEntryPathInformation.XmlElementName);
				this.ReadXmlElements(reader, version);
				reader.ReadEndElement();
			}
		}

		/// <summary>
		/// Reads the members of this class from the attributes.
		/// </summary>
		/// <param name="reader">The Xml read to use.</param>
		/// <param name="version">The serializing version.</param>
		protected virtual void ReadXmlAttributes(XmlReader reader, Version version)
		{
			// If ById is missing, path mode is used on read, while a new instance defaults to find
			// by id.
			this.findById = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeById, false);
			// The attribute must be read before ReadStartElement moves the reader past the
			// element's attributes.
			this.resolveShortcut = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeResolveShortcut);
		}

		/// <summary>
		/// Reads the members of this class from the child elements.
		/// </summary>
		/// <param name="reader">The Xml read to use.</param>
		/// <param name="version">The serializing version.</param>
		protected virtual void ReadXmlElements(XmlReader reader, Version version)
		{
			// There is one SearchPath element. findById, read from the attributes just before,
			// decides whether its text becomes the ID or the path.
			var tempStriinng = reader.ReadElementContentAsString();
			if (findById)
			{
				entryID = tempStriinng;
			}
			else
			{
				path = tempStriinng;
			}
		}

		/// <summary>
		/// Writes the members of this class as attributes.
		/// </summary>
		/// <param name="writer">The xml writer to use.</param>
		protected virtual void WriteXmlAttributes(XmlWriter writer)
		{
			XmlUtility.WriteAttributeString(writer, FindEntryPathInformation.XmlAttributeById, findById);
			XmlUtility.WriteAttributeString(writer, FindEntryPathInformation.XmlAttributeResolveShortcut, resolveShortcut);
		}

		/// <summary>
		/// Writes the members of this class as child elements.
		/// </summary>
		/// <param name="writer">The Xml writer to use.</param>
		protected virtual void WriteXmlElements(XmlWriter writer)
		{
			// Only the active value is saved. The other of ID and path is lost on a save and
			// reload.
			writer.WriteElementString(FindEntryPathInformation.XmlElementSearchPath, findById ? entryID : path);
		}
		/// <summary>
		/// Clones the current instance.
		/// </summary>
		/// <returns>The cloned instance.</returns>
		public virtual FindEntryPathInformation Clone()
		{
			// A shallow copy is enough because every field is a bool or a string.
			return (FindEntryPathInformation)this.MemberwiseClone();
		}
		object ICloneable.Clone()
		{
			return this.Clone();
		}
	}
}
