/*
 * Holds the designer data of a web URL activity, made up of entry-bound URLs, search URLs and
 * mobile options, and copies or persists it. Clone makes a deep copy by cloning every item.
 * WriteXml writes an Options element holding the mobile options, an Items list and a SearchUrls
 * list in that order, and ReadXml reads the same layout back. ReadXml also assigns fresh token ids
 * to entries whose ids collide.
 */
using Obnevio.Serialization;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.WebUrl;
using Obnevio.Workflow.Activities.WebUrl.SearchUrl;
using Obnevio.Workflow.ComponentModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Obnevio.Workflow.Activities.WebUrl
{
    [Serializable]
    public class WebUrlProxyOptions : ILfSerializable, ICloneable
    {
        public const string XmlElementItems = "Items";
        public const string XmlElementName = "Options";
        public const string XmlAttributeMobileHost = "MobileHost";
        public const string XmlElementSearchUrls = "SearchUrls";

        public WebUrlProxyOptions()
        {
        }

        public List<SearchUrlProxyOptions> SearchWebUrls
        {
            get { return this.searchWebUrls; }
            set { this.searchWebUrls = value; }
        }

        public List<EntryWebUrlProxy> WebUrls
        {
            get { return this.webUrls; }
            set { this.webUrls = value; }
        }

        public MobileOptions MobileOptions
        {
            get { return this.mobileOptions; }
            set { this.mobileOptions = value; }
        }

        public WebUrlProxyOptions Clone()
        {
            WebUrlProxyOptions clone = new WebUrlProxyOptions();
            // Deep copy: the mobile options and every list item are cloned into the new instance's
            // own lists.
            clone.MobileOptions = this.MobileOptions.Clone();
            foreach (EntryWebUrlProxy webUrl in this.WebUrls)
            {
                clone.WebUrls.Add(webUrl.Clone());
            }
            foreach (SearchUrlProxyOptions searchURL in this.SearchWebUrls)
            {
                clone.SearchWebUrls.Add(searchURL.Clone());
            }
            return clone;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // Does nothing unless the reader is on the Options element; each section may be
            // absent, but the sections present must appear in the order WriteXml writes them.
            if (reader.Name == XmlElementName)
            {
                reader.Read();
                if (reader.Name == "MobileOptions")
                {
                    // Reads into the existing MobileOptions instance that the field initializer
                    // created.
                    this.mobileOptions.ReadXml(reader, version, provider);
                }
                if (reader.Name == WebUrlProxyOptions.XmlElementItems)
                {
                    // IsEmptyElement has to be captured before Read moves past the start tag; an
                    // empty Items element has no end tag, so ReadEndElement is called only for a
                    // non-empty list.
                    bool isEmpty = reader.IsEmptyElement;
                    this.WebUrls = new List<EntryWebUrlProxy>();
                    reader.Read();
                    if (!isEmpty)
                    {
                        do
                        {
                            EntryWebUrlProxy webURL = new EntryWebUrlProxy();
                            webURL.ReadXml(reader, version, provider);
                            this.WebUrls.Add(webURL);
                        }
                        while (reader.Name != XmlElementItems && reader.NodeType != XmlNodeType.None);
                        reader.ReadEndElement();
                    }

                    // Give a new token id to each entry whose token id is shared with another entry.
                    foreach (EntryWebUrlProxy info in this.WebUrls)
                    {
                        // Ids are reassigned in list order, so the last holder of a shared id
                        // keeps it. For example, with three entries sharing id A, the first two
                        // get new ids and the third keeps A.
                        if (this.WebUrls.Any(x => x.TokenId == info.TokenId && x != info))
                        {
                            info.TokenId = Guid.NewGuid();
                        }
                    }
                }
                if (reader.Name == WebUrlProxyOptions.XmlElementSearchUrls)
                {
                    bool isEmpty = reader.IsEmptyElement;
                    this.SearchWebUrls = new List<SearchUrlProxyOptions>();
                    reader.Read();
                    if (!isEmpty)
                    {
                        do
                        {
                            SearchUrlProxyOptions searchUrl = new SearchUrlProxyOptions();
                            searchUrl.ReadXml(reader, version, provider);
                            this.SearchWebUrls.Add(searchUrl);
                        }
                        while (reader.Name != XmlElementSearchUrls && reader.NodeType != XmlNodeType.None);
                        reader.ReadEndElement();
                    }
                }
                // Consumes the closing Options tag, leaving the reader after this block for the
                // caller.
                reader.ReadEndElement();
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            // Always writes both list elements, even when they are empty; ReadXml handles the
            // empty form through its IsEmptyElement checks.
            writer.WriteStartElement(XmlElementName);
            this.mobileOptions.WriteXml(writer, provider);
            writer.WriteStartElement(XmlElementItems);
            foreach (EntryWebUrlProxy webURL in this.WebUrls)
            {
                webURL.WriteXml(writer, provider);
            }
            writer.WriteEndElement();
            writer.WriteStartElement(XmlElementSearchUrls);
            foreach (SearchUrlProxyOptions searchURL in this.SearchWebUrls)
            {
                searchURL.WriteXml(writer, provider);
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// The lists and mobile options start non-null, so a new instance can be cloned, written or
        /// read into without further setup.
        /// </summary>
        private List<SearchUrlProxyOptions> searchWebUrls = new List<SearchUrlProxyOptions>();
        
        private List<EntryWebUrlProxy> webUrls = new List<EntryWebUrlProxy>();

        private MobileOptions mobileOptions = new MobileOptions();
    }
}
