namespace Obnevio.Workflow.Activities.ScheduleOcr.Runtime
{
	using System;
	using System.Xml;
	using Obnevio.Workflow.ComponentModel;
	using Obnevio.Workflow.Activities.DistributedProcessing.Runtime;
	using Obnevio.Workflow.Activities.DistributedProcessing;
	using Obnevio.Serialization;

	/// <summary>
	/// The task options for the ocr document task.
	/// </summary>
	public class ScheduleOcrTaskOptions : DpsMultiEntryTaskOptionsBase
	{
		/// <summary>
		/// The element name must be the same in ReadXml and WriteXml, and ElementName exposes it to
		/// the base class.
		/// </summary>
		private const string XmlElementName = "ScheduleOcrTaskOptions";

		private OcrSettingOptions ocrSettingOptions = new OcrSettingOptions();
		private AdditionalOcrOptions additionalOptions = new AdditionalOcrOptions();

		/// <summary>
		/// The element with the given element name.
		/// </summary>
		public override string ElementName
		{
			get { return ScheduleOcrTaskOptions.XmlElementName; }
		}

		/// <summary>
		/// Gets the OCR settings, instance of <see cref="Obnevio.Workflow.Activities.ScheduleOcr.OcrSettingOptions"/>.
		/// </summary>
		public OcrSettingOptions OcrSettingOptions
		{
			get
			{
				return ocrSettingOptions;
			}
			set
			{
				ocrSettingOptions = value;
			}
		}

		/// <summary>
		/// Gets the additional OCR options, instance of <see cref="Obnevio.Workflow.Activities.ScheduleOcr.AdditionalOcrOptions"/>.
		/// </summary>
		public AdditionalOcrOptions AdditionalOptions
		{
			get
			{
				return additionalOptions;
			}
			set
			{
				additionalOptions = value;
			}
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
		public override void ReadXml(System.Xml.XmlReader reader, Version version, IServiceProvider provider)
		{
			// Base attributes have to be read before ReadStartElement moves the reader off the
			// start tag.
			if (reader.Name == XmlElementName)
			{
				BaseReadXmlAttributes(reader, version, provider);
				reader.ReadStartElement(XmlElementName);

				// The order of base elements, OCR settings and then the optional additional
				// options must match WriteXml.
				BaseReadXmlElements(reader, version, provider);
				ocrSettingOptions.ReadXml(reader, version, provider);
				// The AdditionalOcrOptions element is optional, so XML written without it still
				// loads with default additional options.
				if (reader.Name == "AdditionalOcrOptions")
				{
					this.AdditionalOptions.ReadXml(reader, version, provider);
				}

				reader.ReadEndElement();
			}
			else
			{
				// Any other element name throws instead of being skipped.
				XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName);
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
		public override void WriteXml(System.Xml.XmlWriter writer, IServiceProvider provider)
		{
			writer.WriteStartElement(XmlElementName);

			BaseWriteXmlAttributes(writer, provider);
			BaseWriteXmlElements(writer, provider);
			ocrSettingOptions.WriteXml(writer, provider);
			// Always written, although ReadXml accepts it being absent.
			AdditionalOptions.WriteXml(writer, provider);

			writer.WriteEndElement();
		}

	}
}
