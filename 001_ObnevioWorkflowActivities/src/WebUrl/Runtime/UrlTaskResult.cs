/*
 * Holds one name/value pair that UrlTaskModule adds to its results: the token name and the
 * generated URL. It is stored as a UrlTaskResult element with a TokenName child followed by a
 * Value child.
 */
using Obnevio.Serialization;
using System;
using System.Xml;

namespace Obnevio.Workflow.Activities.WebUrl.Runtime {
	[Serializable]
	internal class UrlTaskResult: ILfSerializable {
		public const string XmlElementName = "UrlTaskResult";
		public const string XmlElementTokenName = "TokenName";
		public const string XmlElementValue = "Value";

		private string tokenName;
		private string tokenValue;

        public UrlTaskResult() {
        }

		public UrlTaskResult(string tokenName, string tokenValue) {
			this.tokenName = tokenName;
			this.tokenValue = tokenValue;
		}

		public string TokenName {
			get { return tokenName; }
			set { tokenName = value; }
		}

		public string TokenValue {
			get { return tokenValue; }
			set { tokenValue = value; }
		}
		
		public void ReadXml(XmlReader reader, Version version, IServiceProvider provider) {
			// If the reader is on any other element, nothing is read and the fields stay as they
			// were.
			if (reader.Name == XmlElementName) {
                reader.ReadStartElement(XmlElementName);
                // ReadElementContentAsString takes whichever element comes next, so values are
                // matched by position rather than by name; TokenName must come before Value.
                tokenName = reader.ReadElementContentAsString();
                tokenValue = reader.ReadElementContentAsString();
                reader.ReadEndElement();
			}
		}

		public void WriteXml(XmlWriter writer, IServiceProvider provider) {
            writer.WriteStartElement(XmlElementName);
            // The child order here defines the positions that ReadXml relies on.
            writer.WriteElementString(XmlElementTokenName, tokenName);
            writer.WriteElementString(XmlElementValue, tokenValue);
            writer.WriteEndElement();
		}
	}
}
