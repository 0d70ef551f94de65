using System;
using Obnevio.ComponentModel;

#pragma warning disable 1591 // Hide documentation warnings

namespace Obnevio.Workflow.Activities.WebUrl.SearchUrl {
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class WebAccessSearchUrl {
        /// <summary>
        /// The slots are the repository, the search key ("search" or "searchname") and the search
        /// text.
        /// </summary>
        private const string searchUrlFormat = "index.aspx?db={0}#view=search;{1}={2}";
        private string formattedBaseUrl = string.Empty;
        private WebAccessLinkType linkType = WebAccessLinkType.SearchName;
        private string repositoryName = string.Empty;

        public WebAccessSearchUrl(string repository, string baseUrl) {
            repositoryName = repository;
            // A null or empty base URL leaves formattedBaseUrl empty, so the result starts with
            // "/index.aspx".
            if (!String.IsNullOrEmpty(baseUrl)) {
                // Trailing slashes are removed so the "/" added in GenerateSearchWebUrl does not
                // double. Trim runs after this, so a slash followed by a space stays in place.
                formattedBaseUrl = baseUrl.TrimEnd('/');
                formattedBaseUrl = formattedBaseUrl.Trim();
            }
        }

        public string FormattedBaseUrl
        {
            get { return formattedBaseUrl; }
            set { formattedBaseUrl = value; }
        }

        public WebAccessLinkType LinkType
        {
            get { return linkType; }
            set { linkType = value; }
        }

        public string RepositoryName
        {
            get { return repositoryName; }
            set { repositoryName = value; }
        }

        public string GenerateSearchWebUrl(string search) {
            return string.Format("{0}/{1}", formattedBaseUrl, FormattedSearchUrl(search));
        }

        private string FormattedSearchUrl(string search) {
            // Default and every other link type give an empty suffix, so the result is just the
            // base URL followed by "/".
            switch (linkType) {
                case WebAccessLinkType.SearchQuery:
                    return string.Format(searchUrlFormat, repositoryName, "search", search);
                case WebAccessLinkType.SearchName:
                    return string.Format(searchUrlFormat, repositoryName, "searchname", search);
            }
            return string.Empty;
        }
    }
}
