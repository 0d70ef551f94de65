/*
 * Holds two per-node scripting flags and round-trips them as attributes of one empty
 * AdvancedScriptingOptions XML element. ReadXml and WriteXml share the attribute-name constants,
 * so renaming a constant changes the stored format. Clone and Equals both cover exactly the two
 * backing fields.
 */
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using System;
using System.Xml;

namespace Obnevio.Workflow.Runtime.Scripting
{
	[MemberwiseSerializableAttribute]
    [PrimitiveSerializableAttribute]
	[Serializable]
	public class AdvancedScriptingOptions : ICloneable, IEquatable<AdvancedScriptingOptions>, ILfSerializable
	{
		public const string XmlElementName = "AdvancedScriptingOptions";
		/// <summary>
		/// The stored attribute name is ReportErrorsAsWarnings, not the property name, and existing
		/// XML depends on this exact string.
		/// </summary>
		const string XmlAttributeReportScriptErrorsAsWarnings = "ReportErrorsAsWarnings";
		const string XmlAttributeCheckForRetryableErrors = "CheckForRetryableErrors";

		bool? reportScriptErrorsAsWarnings;
		///<summary>Script errors are reported as warnings.</summary>
		public bool? ReportScriptErrorsAsWarnings
		{
			get { return reportScriptErrorsAsWarnings; }
			set { reportScriptErrorsAsWarnings = value; }
		}

		/// <summary>
		/// Defaults to true, and ReadXml passes the same true as the fallback when it reads this
		/// attribute.
		/// </summary>
		bool checkForRetryableErrors = true;
		///<summary>The run time will use the retry settings for the node to check for transient errors.</summary>
		public bool CheckForRetryableErrors
		{
			get { return this.checkForRetryableErrors; }
			set { this.checkForRetryableErrors = value; }
		}

		///<summary>Returns a field wise copy of this object</summary>
		public AdvancedScriptingOptions Clone()
		{
			// Both fields are value types (a nullable bool and a bool), so the shallow copy shares
			// no state with the original.
			return (AdvancedScriptingOptions)this.MemberwiseClone();
		}

		object ICloneable.Clone()
		{
			return this.Clone();
		}

		///<summary>Checks whether this object and the provided 'other' AdvancedScriptingOptions have the same member values</summary>
		public bool Equals(AdvancedScriptingOptions other)
		{
			// Nullable comparison: null equals null, but null differs from false, so an unset
			// value and an explicit false compare unequal.
			if (other.reportScriptErrorsAsWarnings != this.reportScriptErrorsAsWarnings)
				return false;
			if (other.checkForRetryableErrors != this.checkForRetryableErrors)
				return false;

			return true;
		}

		public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
		{
			if (reader.Name == XmlElementName)
			{
				this.reportScriptErrorsAsWarnings = XmlUtility.GetAttributeAsNullableBoolean(reader, XmlAttributeReportScriptErrorsAsWarnings);
				// The default of true matches the field initializer, so reading and a freshly
				// constructed object agree when the attribute is absent.
				this.checkForRetryableErrors = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeCheckForRetryableErrors, true);
				// Both attributes are read before this call, while the reader is still positioned
				// on the element.
				XmlUtility.ReadEmptyElement(reader, XmlElementName);
			}
			else
			{
				XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
			}
		}

		public void WriteXml(XmlWriter writer, IServiceProvider provider)
		{
			writer.WriteStartElement(XmlElementName);
            Obnevio.Serialization.XmlUtility.WriteAttributeString(writer, XmlAttributeReportScriptErrorsAsWarnings, reportScriptErrorsAsWarnings);
            Obnevio.Serialization.XmlUtility.WriteAttributeString(writer, XmlAttributeCheckForRetryableErrors, checkForRetryableErrors);
			writer.WriteEndElement();
		}
	}
}
