using System;
using Obnevio.ComponentModel;
using Obnevio.Workflow.Activities.WebUrl.SearchUrl;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.WebUrl {
	/// <summary>
	/// Contains configurable options for a URL Target
	/// </summary>
	[Serializable]
	[PrimitiveSerializable]
	public class UrlOptions : MultipleEntryTarget {
		private int databaseId = -1;
		private string search = string.Empty;
    	private string baseUrl;
		private Guid entryProfileId;
		private WebAccessLinkOption linkOption;
		private WebAccessLinkType linkType;
		private string tokenName;

		/// <summary>
		/// Default constructor of URLOptions
		/// </summary>
		public UrlOptions() {
		}

		/// <summary>
		/// Constructs a targeted url option
		/// </summary>
		public UrlOptions(EntryWebUrlProxy proxyOptions, Guid profileId, string propertyName) {
			tokenName = proxyOptions.TokenName;
            baseUrl = proxyOptions.BaseUrl;
			this.entryProfileId = profileId;
            databaseId = proxyOptions.AdditionalProperty;
            linkType = proxyOptions.LinkType;
            linkOption = proxyOptions.LinkOption;
			this.PropertyName = propertyName;
			TargetType = MultipleEntryTargetType.Entry;
		}

        /// <summary>
		/// Constructs a targeted url option
		/// </summary>
		public UrlOptions(SearchUrlProxyOptions proxyOptions, Guid profileId) {
            tokenName = proxyOptions.TokenName;
            baseUrl = proxyOptions.BaseUrl;
            this.entryProfileId = profileId;
            linkType = proxyOptions.LinkType;
            if (linkType == WebAccessLinkType.SearchName) {
                search = proxyOptions.SearchName;
            } else if (linkType == WebAccessLinkType.SearchQuery) {
                search = proxyOptions.SearchQuery;
            }
		}

        /// <summary>
        /// Gets or sets the url's _Url_WebAccessUrlBase value
        /// </summary>
        public string BaseUrl {
            get { return baseUrl; }
            set { baseUrl = value; }
        }

        /// <summary>
        /// Gets whether or not the url is a web access url
        /// </summary>
        public bool IsWebAccessURL {
            // Treats 0 as a viewer link. IsWebLinkURL is its exact complement.
            get { return ( databaseId <= 0); }
        }

        /// <summary>
        /// Gets whether or not the url is a web link url
        /// </summary>
        public bool IsWebLinkURL {
            get { return (databaseId > 0); }
        }
        
        /// <summary>
        /// Gets or sets the url text portion
        /// </summary>
		public WebAccessLinkOption LinkOption {
            get { return linkOption; }
            set { linkOption = value; }
        }

        /// <summary>
        /// Gets or sets the url label portion (For web access url descriptive text)
        /// </summary>
        public WebAccessLinkType LinkType {
            get { return linkType; }
            set { linkType = value; }
        }

        /// <summary>
        /// Gets or sets the profile id used to view the entry url
        /// </summary>
		public Guid ProfileId {
			get { return entryProfileId; }
			set { entryProfileId = value; }
		}

        /// <summary>
        /// Gets or sets the search for the url
        /// </summary>
        public string Search {
            get { return search; }
            set { search = value; }
        }

        /// <summary>
        /// Gets or sets the text of the token
        /// </summary>
		public string TokenName {
			get { return tokenName; }
			set { tokenName = value; }
		}

        /// <summary>
        /// Gets or sets the web link database id
        /// </summary>
        public int WebLinkDatabaseId {
            get { return databaseId; }
            set { this.databaseId = value; }
        }

		/// <summary>
		/// Performs a clone on UrlOptions.
		/// </summary>
		/// <returns>Cloned UrlOptions.</returns>
		public override MultipleEntryTarget Clone() {
			// Delegates to the base clone, so no field of this class is copied explicitly here.
			return base.Clone();
		}
	}
}
