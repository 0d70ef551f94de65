namespace Obnevio.Workflow.Activities.DistributedProcessing
{
	using System;
	using System.Xml;
	using Obnevio.Collections;
	using Obnevio.ComponentModel;
	using Obnevio.Serialization;
	using Obnevio.Workflow.ComponentModel;

	/// <summary>
	/// Represents a collection of <see cref="TargetDocument"/> items.
	/// </summary>
	[Serializable]
	[PrimitiveSerializable]
	[MemberwiseSerializable()]
	[CombinedPropertiesSummary("Targets")]
	public class TargetDocumentOptions : ILfSerializable, ICloneable, IEquatable<TargetDocumentOptions>
	{
		#region XML constants
		/// <summary>
		/// The XML attribute "IncludeEntriesInSubFolders".
		/// </summary>
		public const string XmlAttributeIncludeEntriesInSubFolders = "IncludeEntriesInSubFolders";

		/// <summary>
		/// The XML element "TargetDocumentOptions".
		/// </summary>
		public const string XmlElementName = "TargetDocumentOptions";

		/// <summary>
		/// The XML element "Targets".
		/// </summary>
		public const string XmlElementTargets = "Targets";
		#endregion XML constants

		#region Private
		/// <summary>
		/// New options default to including subfolders, which matches the default ReadXml uses when
		/// the attribute is missing.
		/// </summary>
		private bool includeEntriesInSubFolders = true;
		private ActivityBindingProxyCollection targets = new ActivityBindingProxyCollection();
		#endregion Private

		#region Constructors

		/// <summary>
		/// Create a new instance of <see cref="TargetDocumentOptions"/>.
		/// </summary>
		public TargetDocumentOptions()
		{
		}

		/// <summary>
		/// Gets or sets a value indicating whether to import text for files in subfolder.
		/// </summary>
		public bool IncludeEntriesInSubFolders
		{
			get
			{
				return includeEntriesInSubFolders;
			}
			set
			{
				includeEntriesInSubFolders = value;
			}
		}

		/// <summary>
		/// Gets or sets a collection of source document bindings.
		/// </summary>
		public ActivityBindingProxyCollection Targets
		{
			get
			{ return targets; }
			set
			{ targets = value; }
		}
		#endregion Constructors

		/// <summary>
		/// Returns a copy of this bindings. Implemented as a deep-copy.
		/// </summary>
		public TargetDocumentOptions Clone()
		{
			// MemberwiseClone copies the bool; Targets is then replaced so the clone shares no
			// binding with the source.
			TargetDocumentOptions clone = (TargetDocumentOptions)this.MemberwiseClone();
			clone.Targets = new ActivityBindingProxyCollection();
			foreach (ActivityBindingProxy binding in this.Targets)
			{
				if (binding != null)
				{
					clone.Targets.Add(binding.Clone());
				}
				else
				{
					// Null entries are kept so the clone has the same count and positions as the
					// source.
					clone.Targets.Add(binding);
				}
			}

			return clone;
		}

		/// <summary>
		/// Determines whether the specified TargetDocument is equal to this instance.
		/// </summary>
		/// <param name="other">The other TargetDocument.</param>
		/// <returns>true if equal, otherwise false.</returns>
		public bool Equals(TargetDocumentOptions other)
		{
			// A null other throws NullReferenceException; callers must pass a non-null instance.
			return this.Targets.HasSameContents(other.Targets)
				&& this.IncludeEntriesInSubFolders == other.IncludeEntriesInSubFolders;
		}

		/// <summary>
		/// Returns a copy of this bindings. Implemented as a deep-copy.
		/// </summary>
		object ICloneable.Clone()
		{
			return this.Clone();
		}

		/// <summary>
		/// Deserializes this object from XML.
		/// </summary>
		/// <param name="reader">
		/// The XML reader from which to read this object's data from. The
		/// reader should already be positioned at the element where this
		/// object should read in its data.
		/// </param>
		/// <param name="version">
		/// The version of serialization that was used to write the XML.
		/// </param>
		/// <param name="provider">An IServiceProvider to provide services to the serializable object.</param>
		public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
		{
			// Input not positioned at TargetDocumentOptions is ignored without advancing the
			// reader, leaving all fields unchanged.
			if (reader.IsStartElement(XmlElementName))
			{
				// A missing attribute reads as true, the same as the field default.
				includeEntriesInSubFolders = reader.GetAttributeAsBoolean(XmlAttributeIncludeEntriesInSubFolders, true);
				reader.ReadStartElement(XmlElementName);

				if (reader.Name == XmlElementTargets)
				{
					// The empty flag must be read before Read moves past the element; an empty
					// Targets has no end tag to consume.
					bool isEmptyElement = reader.IsEmptyElement;
					reader.Read();	// read to target's elements

					if (!isEmptyElement)
					{
						// Bindings are added to the current collection rather than a new one, so
						// reading into an object that already has targets adds to them.
						do
						{
							ActivityBindingProxy binding = reader.ReadNullableObject<ActivityBindingProxy>(version, provider, "BindingPath");
							targets.Add(binding);
						}
						while (reader.Name != XmlElementTargets && reader.NodeType != XmlNodeType.None);

						// Consumes the closing Targets tag the loop stopped on.
						reader.ReadEndElement();
					}
				}
				reader.ReadEndElement();
			}
		}

		/// <summary>
		/// Serializes this object to XML.
		/// </summary>
		/// <param name="writer">
		/// The XML writer to which this object needs to write its data. The
		/// writer should already be positioned where this object should write
		/// its own elements.
		/// </param>
		/// <param name="provider">An IServiceProvider to provide services to the serializable object.</param>
		public void WriteXml(XmlWriter writer, IServiceProvider provider)
		{
			writer.WriteStartElement(XmlElementName);
			writer.WriteAttributeString(XmlAttributeIncludeEntriesInSubFolders, includeEntriesInSubFolders);
			writer.WriteStartElement(XmlElementTargets);
			foreach (ActivityBindingProxy binding in targets)
			{
				// Null bindings are written as well, so ReadXml restores the list with its nulls
				// in place.
				writer.WriteNullableObject(provider, binding, "BindingPath");
			}
			writer.WriteEndElement();
			writer.WriteEndElement();
		}
	}
}
