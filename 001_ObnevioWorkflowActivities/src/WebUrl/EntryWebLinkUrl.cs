/*
 * Builds WebLink URL parts keyed by a numeric database id: every document form points at the
 * DocView page and folders point at the Browse page, whatever the link settings.
 */
using System;
using System.Globalization;

namespace Obnevio.Workflow.Activities.WebUrl
{
    [Serializable]
    [Obnevio.ComponentModel.PrimitiveSerializable]
    [Obnevio.ComponentModel.MemberwiseSerializable]
    public class EntryWebLinkUrl : EntryWebUrlBase
    {
        #region Fields

        /// <summary>
        /// Filled as page, database id, id parameter name and entry id, so DocView, 3, id, 42 give
        /// DocView.aspx?dbid=3&amp;id=42.
        /// </summary>
        private const string partUrlFormat = "{0}.aspx?dbid={1}&{2}={3}";
        /// <summary>
        /// Stays 0 after the parameterless constructor until DatabaseId is set.
        /// </summary>
        private int databaseId;

        #endregion

        #region Constructors

        public EntryWebLinkUrl()
        {

        }

        public EntryWebLinkUrl(string baseUrl, int databaseId)
            : base(baseUrl)
        {
            this.databaseId = databaseId;
        }

        #endregion

        #region Public Properties

        public int DatabaseId
        {
            get { return databaseId; }
            set { databaseId = value; }
        }

        #endregion

        #region Override Base Implementation

        protected override string FormatedPartDocUrl(int docId)
        {
            return string.Format(partUrlFormat, "DocView", databaseId.ToString(CultureInfo.InvariantCulture), "id", docId.ToString());
        }

        protected override string FormatedPartDocMetadataUrl(int docId)
        {
            return string.Format(partUrlFormat, "DocView", databaseId.ToString(CultureInfo.InvariantCulture), "id", docId.ToString());
        }

        protected override string FormatedPartEDocUrl(int docId)
        {
            return string.Format(partUrlFormat, "DocView", databaseId.ToString(CultureInfo.InvariantCulture), "id", docId.ToString());
        }

        protected override string FormatedPartFolderUrl(int folderId)
        {
            // Folders use startid instead of id, for example Browse.aspx?dbid=3&startid=7.
            return string.Format(partUrlFormat, "Browse", databaseId.ToString(CultureInfo.InvariantCulture), "startid", folderId.ToString());
        }

        #endregion
    }
}
