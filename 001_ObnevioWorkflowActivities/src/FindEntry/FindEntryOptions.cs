/*
 * Holds the search path, extra columns and field options for a find-entry step, and round-trips
 * them through XML and cloning. ReadXml acts only when the reader is on the FindEntryOptions
 * element. It then reads the optional ExtraColumns and FieldOptions children, in that order,
 * followed by the search path. WriteXml emits the same sequence and skips any part that is null.
 * Clone gives the copy its own clone of each of the three parts.
 */
using Obnevio.Serialization;
using System;
using System.Security.Permissions;
using System.Xml;
using Obnevio.Workflow.Activities.RetrieveFieldValue;

namespace Obnevio.Workflow.Activities.FindEntry
{
	[Serializable]
	[Obnevio.ComponentModel.PrimitiveSerializable]
	[Obnevio.ComponentModel.MemberwiseSerializable]
	public sealed class FindEntryOptions : ILfSerializable, ICloneable
	{
		public const string XmlElementName = "FindEntryOptions";

		private FindEntryPathInformation searchInformation = new FindEntryPathInformation();
		public FindEntryPathInformation SearchInformation
		{
			get
			{
				return searchInformation;
			}
			set
			{
				searchInformation = value;
			}
		}

		private AdditionalColumnOptions extraColumns = new AdditionalColumnOptions();
		public AdditionalColumnOptions ExtraColumns
		{
			get
			{
				return extraColumns;
			}
			set
			{
				extraColumns = value;
			}
		}

		private RetrieveFieldValue.UI.FieldsOptions fieldOptions = new RetrieveFieldValue.UI.FieldsOptions();
		public RetrieveFieldValue.UI.FieldsOptions FieldOptions
		{
			get
			{
				return fieldOptions;
			}
			set
			{
				fieldOptions = value;
			}
		}

		public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
		{
			if (reader.Name == FindEntryOptions.XmlElementName)
			{
				reader.ReadStartElement(FindEntryOptions.XmlElementName);
				// Children are matched by name in the same fixed order WriteXml uses. A child that
				// is absent leaves the current object for that part in place.
				if (reader.Name == "ExtraColumns")
				{
					extraColumns = new AdditionalColumnOptions();
					extraColumns.ReadXml(reader, version, provider);
				}
				if (reader.Name == "FieldOptions")
                {
					FieldOptions = new RetrieveFieldValue.UI.FieldsOptions();
					FieldOptions.ReadXml(reader, version, provider);
                }
				// The search path is read without a name check here.
				// FindEntryPathInformation.ReadXml checks for its own EntryPath element and does
				// nothing if the reader is elsewhere, which leaves the fresh default instance.
				SearchInformation = new FindEntryPathInformation();
				searchInformation.ReadXml(reader, version, provider);
				reader.ReadEndElement();
			}
		}

		public void WriteXml(XmlWriter writer, IServiceProvider provider)
		{
			writer.WriteStartElement(FindEntryOptions.XmlElementName);
			if (this.ExtraColumns != null)
			{
				extraColumns.WriteXml(writer, provider);
			}
			FieldOptions?.WriteXml(writer, provider);
			if (this.SearchInformation != null)
			{
				searchInformation.WriteXml(writer, provider);
			}
			writer.WriteEndElement();
		}

		public FindEntryOptions Clone()
		{
			// MemberwiseClone copies only the references, so each part is replaced with its own
			// clone. All three parts must be non-null when this is called.
			FindEntryOptions clone = (FindEntryOptions)this.MemberwiseClone();
			clone.SearchInformation = searchInformation.Clone();
			clone.ExtraColumns = extraColumns.Clone();
			clone.FieldOptions = FieldOptions.Clone();
			return clone;
		}

		object ICloneable.Clone()
		{
			return this.Clone();
		}
	}
}
