namespace Obnevio.Workflow.Activities.ScheduleOcr
{
	using System;
	using System.Xml;
	using Obnevio.ComponentModel;
	using Obnevio.Serialization;
	using Obnevio.Workflow.ComponentModel;

	/// <summary>
	/// Represents the schedule ocr option parameter on the workflow proxy.
	/// </summary>
	[Serializable]
	[PrimitiveSerializable]
	[MemberwiseSerializable]
	public class ScheduleOcrProxyOptions : ICloneable, ILfSerializable, IEquatable<ScheduleOcrProxyOptions>
	{
		#region XML constants
		/// <summary>
		/// The XML element "ScheduleOcrProxyOptions".
		/// </summary>
		public const string XmlElementName = "ScheduleOcrProxyOptions";
		#endregion XML constants

		/// <summary>
		/// Both option objects are created up front, so ReadXml can fill them in place and Clone
		/// and Equals never see null.
		/// </summary>
		private OcrSettingOptions ocrSettingOptions = new OcrSettingOptions();
		private AdditionalOcrOptions additionalOptions = new AdditionalOcrOptions();

		/// <summary>
		/// Create a new instance of <see cref="ScheduleOcrProxyOptions"/>.
		/// </summary>
		public ScheduleOcrProxyOptions()
		{
		}

		/// <summary>
		/// Gets a value indicating the OCR Settings, an instance of <see cref="Obnevio.Workflow.Activities.ScheduleOcr.OcrSettingOptions"/>.
		/// </summary>
		public OcrSettingOptions OcrSettingOptions
		{
			get
			{
				return ocrSettingOptions;
			}
			set
			{
				this.ocrSettingOptions = value;
			}
		}

		/// <summary>
		/// Gets a value indicating the OCR Settings, an instance of <see cref="Obnevio.Workflow.Activities.ScheduleOcr.AdditionalOcrOptions"/>.
		/// </summary>
		public AdditionalOcrOptions AdditionalOptions
		{
			get
			{
				return additionalOptions;
			}
			set
			{
				this.additionalOptions = value;
			}
		}

		/// <summary>
		/// Returns a copy of this object. Implemented as a deep-copy.
		/// </summary>
		public ScheduleOcrProxyOptions Clone()
		{
			ScheduleOcrProxyOptions result = (ScheduleOcrProxyOptions)this.MemberwiseClone();
			// Both parts are cloned so the copy shares no mutable state with the source.
			result.ocrSettingOptions = ocrSettingOptions.Clone();
			result.AdditionalOptions = this.AdditionalOptions.Clone();
			return result;
		}

		/// <summary>
		/// Determines whether the specified <see cref="Obnevio.Workflow.Activities.ScheduleOcr.ScheduleOcrProxyOptions"/>
		/// is equal to this instance.
		/// </summary>
		/// <param name="other">The other <see cref="Obnevio.Workflow.Activities.ScheduleOcr.ScheduleOcrProxyOptions"/> to compare.</param>
		/// <returns>
		/// <s>true</s> if the specified <see cref="Obnevio.Workflow.Activities.ScheduleOcr.ScheduleOcrProxyOptions"/> is equal to this
		/// instance; otherwise, <s>false</s>.
		/// </returns>
		public bool Equals(ScheduleOcrProxyOptions other)
		{
			// A null other throws NullReferenceException.
			return this.ocrSettingOptions.Equals(other.ocrSettingOptions)
				&& this.AdditionalOptions.Equals(other.AdditionalOptions);
		}

		/// <summary>
		/// Returns a copy of this object. Implemented as a deep-copy.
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
			if (reader.Name == XmlElementName)
			{
				reader.ReadStartElement(XmlElementName);

				this.ocrSettingOptions.ReadXml(reader, version, provider);
				// Unlike the task options reader, AdditionalOcrOptions is required here and read
				// with no name check.
				this.AdditionalOptions.ReadXml(reader, version, provider);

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
		public void WriteXml(XmlWriter writer, IServiceProvider provider)
		{
			writer.WriteStartElement(XmlElementName);
			this.ocrSettingOptions.WriteXml(writer, provider);
			this.AdditionalOptions.WriteXml(writer, provider);
			writer.WriteEndElement();
		}
	}
}
