/*
 * Holds the settings for one run of the web URL task: a list of per-URL options and one set of
 * mobile options. Both are stored in a WebUrlTaskOptions XML element and read back from it, and
 * the element names UrlTaskModule as the module that runs them. In the XML, an optional
 * MobileOptions child comes first, followed by zero or more URLOptions children.
 */
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using System;
using System.Collections.Generic;
using System.Xml;

namespace Obnevio.Workflow.Activities.WebUrl.Runtime {
	/// <summary>
	/// Options to use when running the web url task module
	/// </summary>
	[Serializable]
	internal class ActivityTaskOptions: IObnevioTaskOptions, ITaskOptionsSerialize {
		public const string XmlElementName = "WebUrlTaskOptions";

		public ObnevioTaskProfile Profile {
			get { return null; }
		}

		public string ElementName {
			get { return XmlElementName; }
		}

        private List<UrlTaskOptions> urls = new List<UrlTaskOptions>();
        public List<UrlTaskOptions> URLs {
            get { return urls; }
        }

        private MobileOptions mobileOptions = new MobileOptions();
        public MobileOptions MobileOptions {
            get { return mobileOptions; }
            set { mobileOptions = value; }
        }

		public void ReadXml(XmlReader reader, Version version, IServiceProvider provider) {
			if (reader.Name == XmlElementName) {
				reader.ReadStartElement();
                
                // MobileOptions is read only when it is the first child; if it is absent, the
                // current mobileOptions object is kept as it is.
                if(reader.Name == "MobileOptions")
                    mobileOptions.ReadXml(reader, version, provider);

                // The list is cleared first so that reading into a used instance replaces its URLs
                // instead of adding to them.
                urls.Clear();
                // Each UrlTaskOptions.ReadXml consumes its whole element, so the loop ends at the
                // first sibling with any other name, normally the closing tag.
                while (reader.Name == UrlTaskOptions.XmlElementName) {
                    UrlTaskOptions newOptions = new UrlTaskOptions();
                    newOptions.ReadXml(reader, null, provider);
                    urls.Add(newOptions);
                }

                
                reader.ReadEndElement();
			} else {
				XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, true);
			}
		}

		public void WriteXml(XmlWriter writer, IServiceProvider provider) {
			writer.WriteStartElement(XmlElementName);
            // The write order, mobile options then URLs, matches the order ReadXml expects.
            mobileOptions.WriteXml(writer, provider);
            foreach (UrlTaskOptions url in URLs) {
                url.WriteXml(writer, provider);
            }
            writer.WriteEndElement();
		}

		public Type GetModule() {
			return typeof(UrlTaskModule);
		}
	}
}
