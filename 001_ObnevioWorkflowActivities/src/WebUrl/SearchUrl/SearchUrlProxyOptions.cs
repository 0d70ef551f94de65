using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using System;
using System.Xml;

namespace Obnevio.Workflow.Activities.WebUrl.SearchUrl {
    /// <summary>
	/// Provides workflow functions with a summary attribute.
	/// </summary>
	public class SearchUrlProxyOptionsSummaryAttribute : SummaryGenerationAttribute {
		/// <summary>
        /// Returns the brief summary for the search url details for the proxy token.
		/// </summary>
		/// <param name="context">Provides information about the source activity related to the summary generation call.</param>
		/// <returns>A string indicating the action being taken by the Search URL activity for the proxy token.</returns>
		public override string GetSummary(ActivitySummaryContext context) {
			// Returns empty for any value that is not this proxy type.
			SearchUrlProxyOptions tokenProxy = context.Value as SearchUrlProxyOptions;
			if(tokenProxy != null) {
                // Any link type other than SearchName shows the query text.
                string search = (tokenProxy.LinkType == WebAccessLinkType.SearchName) ? tokenProxy.SearchName : tokenProxy.SearchQuery;
                return string.Format(Summaries.WebAccessSearchUrl_Format, tokenProxy.TokenName, tokenProxy.BaseUrl, tokenProxy.GetActionSummary(), search);
			} else {
				return string.Empty;
			}
		}
	}

    /// <summary>
    /// Implements a Search Url proxy token.
    /// </summary>
    [Serializable]
    [SearchUrlProxyOptionsSummary]
    public class SearchUrlProxyOptions: ITokenProxyOptions, ILfSerializable, ICloneable, IProxyToken, IEquatable<SearchUrlProxyOptions> {
        // Contains XML element and attribute names.
        public const string XmlAttributeId = "Id";
        public const string XmlAttributeLinkType = "LinkType";
        public const string XmlAttributeSearchName = "SearchName";
        public const string XmlAttributeSearchQuery = "SearchQuery";
        public const string XmlElementBaseUrl = "BaseUrl";
        public const string XmlElementName = "SearchUrlProxyOptions";
        public const string XmlElementTokenName = "TokenName";

        private Guid tokenId = Guid.NewGuid();
        private string baseUrl;
        private string searchName;
        private string searchQuery;
        private string tokenName;        
        /// <summary>
        /// Defaults to SearchName when created in code. ReadXml instead defaults a missing
        /// attribute to Default.
        /// </summary>
        private WebAccessLinkType linkType = WebAccessLinkType.SearchName;

        /// <summary>
        /// Gets or sets the base url value for the url token.
        /// </summary>
        public string BaseUrl {
            get { return baseUrl; }
            set { baseUrl = value; }
        }
        
        //------------ implemetation of IProxyToken
        bool IProxyToken.GlobalToken
        {
            get { return false; }
        }

        string IProxyToken.Name
        {
            get { return TokenName; }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the SearchUrl activity should create a URL to search for an entry name or query. Valid values are WebAccessLinkType.SearchName and WebAccessLinkType.SearchQuery.
        /// </summary>
        public WebAccessLinkType LinkType {
            get { return linkType; }
            set { linkType = value; }
        }

        /// <summary>
        /// Gets a value indicating the type of meta data for the token.
        /// </summary>
        public TokenMetaTypes MetaTypes {
            get { return TokenMetaTypes.UriNode | TokenMetaTypes.Action; }
        }

        /// <summary>
        /// Gets or sets a value indicating the search name to be used when linking to the search
        /// </summary>
        public string SearchName {
            get { return searchName; }
            set { searchName = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating the search that is used to link to the search
        /// </summary>
        public string SearchQuery {
            get { return searchQuery; }
            set { searchQuery = value; }
        }
       
        /// <summary>
        /// Gets the unique id for this proxy token.
        /// </summary>
        public Guid TokenId {
            get { return tokenId; }
            set { tokenId = value; }
        }
  
        /// <summary>
        /// Gets or sets the text of the token.
        /// </summary>
        public string TokenName {
            get { return tokenName; }
            set { tokenName = value; }
        }

        /// <summary>
        /// Clones a proxy token.
        /// </summary>
        /// <returns>SearchUrlProxyOptions</returns>
        public SearchUrlProxyOptions Clone() {
            // Shallow copy. All fields are strings, a Guid or an enum, so the copy shares no
            // mutable state and keeps the same TokenId.
            return (SearchUrlProxyOptions)this.MemberwiseClone();
        }

        /// <summary>
        /// Check if two tokens refer to the same token definition
        /// </summary>
        /// <param name="other">proxy to compare</param>
        /// <returns>true if the given token refers to this same token</returns>
        public bool Equals(SearchUrlProxyOptions other) {
            // TokenId is deliberately not compared. Two proxies with different ids but the same
            // settings are equal.
            if (other == null)
                return false;

            return (this.TokenName == other.TokenName &&
                    this.BaseUrl == other.BaseUrl &&
                    this.SearchName == other.SearchName &&
                    this.SearchQuery == other.SearchQuery &&
                    this.linkType == other.linkType);
        }

        /// <summary>
        /// Retrieves a string that describes the _Web Url options.
        /// </summary>
        public string GetActionSummary() {
            // Returns empty for link types other than the two search kinds.
            if(this.LinkType == WebAccessLinkType.SearchName) {
			    return LinkType.ToString(false, false, false);
            } else {
                if (this.LinkType == WebAccessLinkType.SearchQuery) {
                    string searchQueryText = LinkType.ToString(false, false, false);
                    string queryText = Summaries.WebAccessUrl_SearchQuery;
                    return string.Format("{0} ({1})", searchQueryText, queryText);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns a summary of the proxy.
        /// </summary>
        /// <returns></returns>
        public string[] GetSummary() {
            return new string[] {
                this.BaseUrl,
                GetActionSummary()
            };
        }

        object ICloneable.Clone() {
            return this.Clone();
        }

        /// <summary>
		/// Read the XML file specified using the XmlReader
		/// </summary>
		/// <param name="reader">XML Reader object</param>
        /// <param name="version">Version of the object being read.</param>
		/// <param name="provider">The provider from which the task type can be retrieved.</param>
		public void ReadXml(XmlReader reader, Version version, IServiceProvider provider) {
			if (reader.Name == XmlElementName) {
				// Ensure a id exists for this token
				tokenId = XmlUtility.GetAttributeAsGuid(reader, XmlAttributeId, Guid.Empty);
                // Older or hand-written XML without an Id gets a fresh id, so every loaded token
                // has a non-empty id.
                if (tokenId == Guid.Empty) {
                    tokenId = Guid.NewGuid();
                }
                
                //Initialize options unique to SearchUrlProxyOptions
				this.SearchName = XmlUtility.GetAttributeAsString(reader, XmlAttributeSearchName, string.Empty);
                this.SearchQuery = XmlUtility.GetAttributeAsString(reader, XmlAttributeSearchQuery, string.Empty);
                this.LinkType = XmlUtility.GetAttributeAsEnum<WebAccessLinkType>(reader, XmlAttributeLinkType, WebAccessLinkType.Default);

                // Read to the next element.
				reader.Read();

				// Get the target token name.
				this.TokenName = reader.ReadElementContentAsString();
				// Get the base url
				this.BaseUrl = reader.ReadElementContentAsString();
				
				// Read the end of the element
				reader.ReadEndElement();
			}
		}

        /// <summary>
        /// Write the XML file using the XmlWriter.
        /// </summary>
        /// <param name="writer">XML Writer object.</param>
        /// <param name="provider">The provider from which the type can be retrieved.</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider) {
            writer.WriteStartElement(XmlElementName);
            writer.WriteAttributeString(XmlAttributeSearchName, SearchName);
            writer.WriteAttributeString(XmlAttributeSearchQuery, SearchQuery);
            XmlUtility.WriteAttributeString(writer, XmlAttributeId, tokenId);
            XmlUtility.WriteAttributeString(writer, XmlAttributeLinkType, LinkType);
            writer.WriteElementString(XmlElementTokenName, this.TokenName);
            writer.WriteElementString(XmlElementBaseUrl, this.BaseUrl);
            writer.WriteEndElement();
        }
    }
}
