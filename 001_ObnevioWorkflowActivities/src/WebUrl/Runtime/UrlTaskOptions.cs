/*
 * Describes one URL token for the task: its name, base URL, database id, link type and option,
 * search text, and a nested profile and entry. UrlTaskModule sends SearchQuery and SearchName link
 * types to search-URL generation and all others to entry-URL generation. The settings are stored
 * in one URLOptions element: scalar values as attributes, then the profile and entry as child
 * elements.
 */
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Runtime;
using System;
using System.Xml;
using Obnevio.Workflow.Activities.WebUrl.Runtime;

namespace Obnevio.Workflow.Activities.WebUrl.Runtime {
	[Serializable]
	internal class UrlTaskOptions: ILfSerializable {
		public const string XmlElementName = "URLOptions";
		public const string XmlAttributeId = "Id";
		public const string XmlAttributeName = "Name";
		public const string XmlAttributeURL = "URL";
		public const string XmlAttributeType = "Type";
		public const string XmlAttributeTypeOption = "TypeOption";
		public const string XmlAttributeSearch = "Search";

        private string search = string.Empty;
        public string Search {
            get { return search; }
            set { search = value; }
        }

		private ObnevioTaskProfile taskProfile = new ObnevioTaskProfile();
		public ObnevioTaskProfile Profile {
			get { return taskProfile; }
			set { taskProfile = value; }
		}

		private ObnevioTaskEntry taskEntry = new ObnevioTaskEntry();
		public ObnevioTaskEntry Entry {
			get { return taskEntry; }
			set { taskEntry = value; }
		}

        /// <summary>
        /// In UrlTaskModule, a negative id, such as this default of -1, builds a web access URL.
        /// Any other value builds a web link URL for that database id.
        /// </summary>
        private int databaseId = -1;
        public int DatabaseId {
            get { return databaseId; }
            set { databaseId = value; }
        }

		private string baseUrl;
		public string BaseUrl {
			get { return baseUrl; }
			set { baseUrl = value; }
		}

		private string tokenName;
		public string TokenName {
			get { return tokenName; }
			set { tokenName = value; }
		}
        
        private WebAccessLinkType linkType;
        public WebAccessLinkType LinkType {
            get { return linkType; }
            set { linkType = value; }
        }

        private WebAccessLinkOption linkOption;
        public WebAccessLinkOption LinkOption {
            get { return linkOption; }
            set { linkOption = value; }
        }

		public void ReadXml(XmlReader reader, Version version, IServiceProvider provider) {
			if (reader.Name == XmlElementName) {
				// All attributes are read while the reader is still on the start tag, because
				// ReadStartElement moves past it.
				databaseId = XmlUtility.GetAttributeAsInt32(reader, XmlAttributeId);
				// XmlReader.GetAttribute returns null for a missing attribute, so BaseUrl and
				// TokenName can come back null. Search, LinkType and LinkOption fall back to
				// empty, Default and None.
				baseUrl = reader.GetAttribute(XmlAttributeURL);
				tokenName = reader.GetAttribute(XmlAttributeName);
                this.Search = XmlUtility.GetAttributeAsString(reader, XmlAttributeSearch, string.Empty);
                this.LinkType = XmlUtility.GetAttributeAsEnum<WebAccessLinkType>(reader, XmlAttributeType, WebAccessLinkType.Default);
                this.LinkOption = XmlUtility.GetAttributeAsEnum<WebAccessLinkOption>(reader, XmlAttributeTypeOption, WebAccessLinkOption.None);

				reader.ReadStartElement(XmlElementName);
				// Read the profile and entry
                taskProfile.ReadXml(reader, version, provider);
				// The entry is read after the profile, which is the same order WriteXml uses.
				// Swapping either side breaks the round trip.
				taskEntry.ReadXml(reader, version, provider);
				reader.ReadEndElement();
			} else {
				// Throws if the reader is not positioned on a URLOptions element.
				XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, true);
			}
		}

		public void WriteXml(XmlWriter writer, IServiceProvider provider) {
			writer.WriteStartElement(XmlElementName);
			XmlUtility.WriteAttributeString(writer, XmlAttributeId, databaseId);
            writer.WriteAttributeString(XmlAttributeURL, baseUrl);
            writer.WriteAttributeString(XmlAttributeName, tokenName);
            writer.WriteAttributeString(XmlAttributeSearch, Search);
            XmlUtility.WriteAttributeString(writer, XmlAttributeType, LinkType);
            XmlUtility.WriteAttributeString(writer, XmlAttributeTypeOption, LinkOption);
            // The profile child must be written before the entry child, because ReadXml reads them
            // in that order.
            taskProfile.WriteXml(writer, provider);
			taskEntry.WriteXml(writer, provider);
			writer.WriteEndElement();
		}
	}
}
