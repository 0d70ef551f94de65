namespace Obnevio.Workflow.Activities.ScheduleOcr.Runtime
{
	using System;
	using System.Xml;

	using Obnevio.Serialization;

	/// <summary>
	/// The results from the schedule OCR task.
	/// </summary>
	[Serializable]
	public class ScheduleOcrTaskResults : ILfSerializable
	{
		/// <summary>
		/// The XML attribute "GroupNumber".
		/// </summary>
		public const string XmlAttributeGroupNumber = "GroupNumber";

		/// <summary>
		/// The XML attribute "IsSuccess".
		/// </summary>
		public const string XmlAttributeIsSuccess = "IsSuccess";

		/// <summary>
		/// The XML attribute "JobNumber".
		/// </summary>
		public const string XmlAttributeJobNumber = "JobNumber";

		/// <summary>
		/// The XML element "ScheduleOcrTaskResults".
		/// </summary>
		public const string XmlElementName = "ScheduleOcrTaskResults";

		/// <summary>
		/// Results that were never set hold 0 for both numbers and false for IsSuccess.
		/// </summary>
		private int groupNumber;
		private bool isSuccess;
		private int jobNumber;

		/// <summary>
		/// Gets or sets the job group number of the scheduled job.
		/// </summary>
		public int GroupNumber
		{
			get { return this.groupNumber; }
			set { this.groupNumber = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the scheduling was successful.
		/// </summary>
		public bool IsSuccess
		{
			get { return this.isSuccess; }
			set { this.isSuccess = value; }
		}

		/// <summary>
		/// Gets or sets the job number of the scheduled job.
		/// </summary>
		public int JobNumber
		{
			get { return this.jobNumber; }
			set { this.jobNumber = value; }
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
				// All three attributes are read with no default, so each must be present in the
				// XML.
				this.isSuccess = reader.GetAttributeAsBoolean(XmlAttributeIsSuccess);
				this.jobNumber = reader.GetAttributeAsInt32(XmlAttributeJobNumber);
				this.groupNumber = reader.GetAttributeAsInt32(XmlAttributeGroupNumber);
				// The element has no child content; WriteXml writes attributes only.
				reader.ReadEmptyElement();
			}
			else
			{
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
			writer.WriteAttributeString(XmlAttributeIsSuccess, this.isSuccess);
			writer.WriteAttributeString(XmlAttributeJobNumber, this.jobNumber);
			writer.WriteAttributeString(XmlAttributeGroupNumber, this.groupNumber);
			writer.WriteEndElement();
		}
	}
}
