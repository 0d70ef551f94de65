/*
 * Builds the relative part of Web Access links for documents, electronic files and folders,
 * choosing a page and its parameters from the configured link type and link option. The base class
 * calls one of the four overrides once it knows what kind of entry it has, then prefixes the
 * result with its base URL and a slash. Only the repository name, link type and link option stored
 * on the instance shape the output, so they must be set before a URL is generated. Three private
 * helpers turn a link option into the text for the mode or type parameter.
 */
using System;
using System.Globalization;

using Obnevio.Connection.Lfso;

namespace Obnevio.Workflow.Activities.WebUrl
{
    /// <summary>
    /// Relative URL builder for Web Access; the repository name goes into the db parameter exactly
    /// as stored, with no escaping by string.Format.
    /// </summary>
    [Serializable]
    [Obnevio.ComponentModel.PrimitiveSerializable]
    [Obnevio.ComponentModel.MemberwiseSerializable]
    public class EntryWebAccessUrl: EntryWebUrlBase
    {
        #region Fields

        /// <summary>
        /// Entry page with a view fragment: repository Repo, id 42 and view pages give
        /// index.aspx?db=Repo#id=42;view=pages.
        /// </summary>
        private const string partUrlFormat = @"index.aspx?db={0}#id={1};view={2}";
        /// <summary>
        /// Same page with an action fragment instead of a view, used for check in and check out,
        /// for example index.aspx?db=Repo#id=42;action=Checkout.
        /// </summary>
        private const string IndexActionURL = @"index.aspx?db={0}#id={1};action={2}";
        /// <summary>
        /// Electronic file page; callers may append &amp;mode=... to choose the download or
        /// checkout behaviour.
        /// </summary>
        private const string edocPartUrlFormat = @"ElectronicFile.aspx?db={0}&id={1}";

        /// <summary>
        /// Empty by default, so a parameterless instance produces db= with no value until
        /// RepositoryName is set.
        /// </summary>
        private string repositoryName = string.Empty;
        private WebAccessLinkType linkType;
        private WebAccessLinkOption linkOption;

        #endregion

        #region Constructors

        public EntryWebAccessUrl()
        {
        }

        /// <summary>
        /// The base constructor normalizes the base URL; the repository name is stored as given.
        /// </summary>
        public EntryWebAccessUrl(string repository, string baseUrl)
            :base(baseUrl)
        {
            repositoryName = repository;            
        }

        #endregion

        #region Public Properties

        public string RepositoryName
        {
            get { return repositoryName; }
            set { repositoryName = value; }
        }

        public WebAccessLinkType LinkType
        {
            get { return linkType; }
            set { linkType = value; }
        }

        public WebAccessLinkOption LinkOption
        {
            get { return linkOption; }
            set { linkOption = value; }
        }

        #endregion

        #region Override Base Implementation

        /// <summary>
        /// Used for documents that have pages but no electronic file. ViewMetadata adds a type
        /// segment, so ViewTags gives index.aspx?db=Repo#id=42;view=metadata;type=Tags. Check in
        /// and check out become action fragments, and any other link type opens the pages view.
        /// </summary>
        protected override string FormatedPartDocUrl(int docId)
        {
            switch (linkType)
            {
                case WebAccessLinkType.ViewMetadata:
                    string type = string.Format(";type={0}", RetrieveMetadataOptionValue(linkOption));
                    return string.Format(partUrlFormat, repositoryName, docId.ToString(CultureInfo.InvariantCulture), @"metadata") + type;

                case WebAccessLinkType.CheckinDocument:
                    return string.Format(IndexActionURL, repositoryName, docId.ToString(CultureInfo.InvariantCulture), @"Checkin");

                case WebAccessLinkType.CheckoutDocument:
                    return string.Format(IndexActionURL, repositoryName, docId.ToString(CultureInfo.InvariantCulture), @"Checkout");

                default:
                    return string.Format(partUrlFormat, repositoryName, docId.ToString(CultureInfo.InvariantCulture), @"pages");
            }
        }

        /// <summary>
        /// Used for documents with neither an electronic file nor pages. It matches
        /// FormatedPartDocUrl except that unlisted link types fall back to the metadata view, since
        /// there are no pages to show.
        /// </summary>
        protected override string FormatedPartDocMetadataUrl(int docId)
        {
            switch (linkType)
            {
                case WebAccessLinkType.ViewMetadata:
                    string type = string.Format(";type={0}", RetrieveMetadataOptionValue(linkOption));
                    return string.Format(partUrlFormat, repositoryName, docId.ToString(CultureInfo.InvariantCulture), @"metadata") + type;

                case WebAccessLinkType.CheckinDocument:
                    return string.Format(IndexActionURL, repositoryName, docId.ToString(CultureInfo.InvariantCulture), @"Checkin");

                case WebAccessLinkType.CheckoutDocument:
                    return string.Format(IndexActionURL, repositoryName, docId.ToString(CultureInfo.InvariantCulture), @"Checkout");

                default:
                    return string.Format(partUrlFormat, repositoryName, docId.ToString(CultureInfo.InvariantCulture), @"metadata");
            }
        }

        /// <summary>
        /// Used for documents with an electronic file, and the only override where the link option
        /// can change the target page.
        /// </summary>
        protected override string FormatedPartEDocUrl(int docId)
        {
            WebAccessLinkType linkType = this.linkType;

            switch (linkType)
            {
                case WebAccessLinkType.ViewMetadata:
                    string type = string.Format(";type={0}", RetrieveMetadataOptionValue(linkOption));
                    return string.Format(partUrlFormat, repositoryName, docId.ToString(CultureInfo.InvariantCulture), @"metadata") + type;

                case WebAccessLinkType.CheckinDocument:
                    return string.Format(IndexActionURL, repositoryName, docId.ToString(CultureInfo.InvariantCulture), @"Checkin");

                case WebAccessLinkType.CheckoutDocument:
                    // Checkout with option Checkout or None keeps the Web Access action fragment.
                    // Any other option switches to the electronic file page with a mode, so
                    // OfficePlugin on id 42 gives
                    // ElectronicFile.aspx?db=Repo&id=42&mode=OfficePlugin.
                    if (linkOption == WebAccessLinkOption.Checkout || linkOption == WebAccessLinkOption.None)
                    {
                        return string.Format(IndexActionURL, repositoryName, docId.ToString(CultureInfo.InvariantCulture), @"Checkout");
                    }
                    else
                    {
                        string action = string.Format("&mode={0}", GetCheckoutAction(linkOption));
                        return string.Format(edocPartUrlFormat, repositoryName, docId.ToString(CultureInfo.InvariantCulture)) + action;
                    }
                                       
                case WebAccessLinkType.DownloadEdoc:                   
                    // With option None the break drops to the plain electronic file URL below;
                    // otherwise a mode is added, so Export gives
                    // ElectronicFile.aspx?db=Repo&id=42&mode=Export.
                    if (linkOption != WebAccessLinkOption.None)
                    {
                        string action = string.Format("&mode={0}", GetDownloadAction(linkOption));
                        return string.Format(edocPartUrlFormat, repositoryName, docId.ToString(CultureInfo.InvariantCulture)) + action;                     
                    }
                    break;

                // ViewEntry sends electronic documents to the pages view instead of the file page;
                // link types not listed here end at the plain file URL.
                case WebAccessLinkType.ViewEntry:
                    // view entry pages 
                    return string.Format(partUrlFormat, repositoryName, docId.ToString(CultureInfo.InvariantCulture), @"pages");
            }

            // View
            return string.Format(edocPartUrlFormat, repositoryName, docId.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Folders support only the metadata and folder views. ViewFolder with ViewAsRoot opens the
        /// folder as a new root, and every other combination, including unrelated link types, ends
        /// at the browse view.
        /// </summary>
        protected override string FormatedPartFolderUrl(int folderId)
        {
            switch (linkType)
            {
                case WebAccessLinkType.ViewMetadata:
                    string type = string.Format(";type={0}", RetrieveMetadataOptionValue(linkOption));
                    return string.Format(partUrlFormat, repositoryName, folderId.ToString(CultureInfo.InvariantCulture), @"metadata") + type;

                case WebAccessLinkType.ViewFolder:
                    switch (linkOption)
                    {
                        case WebAccessLinkOption.ViewInBrowser:
                            return string.Format(partUrlFormat, repositoryName, folderId.ToString(CultureInfo.InvariantCulture), @"browse");

                        case WebAccessLinkOption.ViewAsRoot:
                            return string.Format(partUrlFormat, repositoryName, folderId.ToString(CultureInfo.InvariantCulture), @"newroot");
                    }
                    break;
            }

            // default: view folder in browser
            return string.Format(partUrlFormat, repositoryName, folderId.ToString(CultureInfo.InvariantCulture), @"browse");
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// Maps a checkout option to its mode value. It is reached only for options other than
        /// Checkout and None, and Export or any unlisted option becomes Checkout.
        /// </summary>
        private string GetCheckoutAction(WebAccessLinkOption webAccessLinkOption)
        {
            switch (webAccessLinkOption)
            {
                case WebAccessLinkOption.CheckoutExport:
                    return @"Checkout-Export";

                case WebAccessLinkOption.Checkout:
                    return @"Checkout";

                case WebAccessLinkOption.OfficePluginCheckout:
                    return @"OfficePlugin-Checkout";

                case WebAccessLinkOption.OfficePlugin:
                    return @"OfficePlugin";

                case WebAccessLinkOption.Export:
                default:
                    return @"Checkout";
            }
        }

        /// <summary>
        /// Maps a download option to its mode value; Export and any option not listed become
        /// Export.
        /// </summary>
        private string GetDownloadAction(WebAccessLinkOption webAccessLinkOption)
        {
            switch (webAccessLinkOption)
            {
                case WebAccessLinkOption.Checkout:
                    return @"Checkout";

                case WebAccessLinkOption.CheckoutExport:
                    return @"Checkout-Export";

                case WebAccessLinkOption.OfficePlugin:
                    return @"OfficePlugin";

                case WebAccessLinkOption.OfficePluginCheckout:
                    return @"OfficePlugin-Checkout";

                case WebAccessLinkOption.Export:
                default:
                    return @"Export";
            }
        }

        /// <summary>
        /// Maps a metadata option to the type segment. ViewFields and any unlisted option give
        /// Fields, so a ViewMetadata link always carries a type.
        /// </summary>
        private string RetrieveMetadataOptionValue(WebAccessLinkOption webAccessLinkOption)
        {
            switch (webAccessLinkOption)
            {
                case WebAccessLinkOption.ViewTags:
                    return @"Tags";

                case WebAccessLinkOption.ViewLinkGroups:
                    return @"LinkGroup";

                case WebAccessLinkOption.ViewLinks:
                    return @"Links";

                case WebAccessLinkOption.ViewVersionControl:
                    return @"VersionControl";

                case WebAccessLinkOption.ViewDigitalSignatures:
                    return @"DigitalSignatures";

                case WebAccessLinkOption.ViewFields:  
                default:
                    return @"Fields";
            }
        }        

        #endregion
    }
}
