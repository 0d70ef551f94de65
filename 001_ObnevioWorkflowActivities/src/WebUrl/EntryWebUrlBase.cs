/*
 * Turns a repository entry id into a web URL. It looks the entry up through the given connection,
 * decides whether the entry is a document, folder or shortcut, and hands the id to one of four
 * abstract formatters that subclasses supply. The result is the base URL, a slash and the
 * subclass's relative part. Shortcuts are followed to the entry they reference, and any other kind
 * of entry yields an empty string.
 */
using System;

using Obnevio.Connection.Lfso;
namespace Obnevio.Workflow.Activities.WebUrl
{
    [Serializable]
    [Obnevio.ComponentModel.PrimitiveSerializable]
    [Obnevio.ComponentModel.MemberwiseSerializable]
    public abstract class EntryWebUrlBase
    {
        #region Fields

        private string formatedBaseUrl = string.Empty;

        #endregion

        #region Constructors

        public EntryWebUrlBase()
        {
        }

        public EntryWebUrlBase(string baseUrl)
        {
            if (!string.IsNullOrEmpty(baseUrl))
            {
                formatedBaseUrl = baseUrl.TrimEnd(new char[] { '/' });
                formatedBaseUrl = formatedBaseUrl.Trim();
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The setter stores the value without the trimming the constructor applies.
        /// </summary>
        public string FormatedBaseUrl
        {
            get { return formatedBaseUrl; }
            set { formatedBaseUrl = value; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Needs a connection with a Repository. The entry is looked up on every call, so the URL
        /// follows the entry's type and content at that moment.
        /// </summary>
        public string GenerateEntryWebUrl(LFConnection connection, int entryId)
        {
            ILFEntry entry = connection.Repository.GetEntryById(entryId);
            return InternalGenerateEntryWebUrl(entry);
        }

        #endregion

        #region Protected Methods

        protected abstract string FormatedPartDocUrl(int docId);
        protected abstract string FormatedPartDocMetadataUrl(int docId);
        protected abstract string FormatedPartEDocUrl(int docId);
        protected abstract string FormatedPartFolderUrl(int folderId);

        #endregion
        #region Private Methods

        /// <summary>
        /// Type tests run in the order document, folder, shortcut. A shortcut recurses on its
        /// target, so a chain of shortcuts resolves to the first entry that is not a shortcut.
        /// </summary>
        private string InternalGenerateEntryWebUrl(ILFEntry entry)
        {
            ILFDocument document = entry as ILFDocument;
            if (document != null)
            {
                return GenerateDocEntryWebUrl(document);
            }

            ILFFolder folder = entry as ILFFolder;
            if (folder != null)
            {
                return GenerateFolderEntryWebUrl(folder);
            }

            ILFShortcut shortcut = entry as ILFShortcut;
            if (shortcut != null)
            {
                // replace the shortcut instance with referenced entry
                ILFEntry refEntry = shortcut.EntryReferenced;
                return InternalGenerateEntryWebUrl(refEntry);
            }

            return string.Empty;
        }

        private string GenerateDocEntryWebUrl(ILFDocument document)
        {
            string entryUrl = string.Empty;

            // Priority order: an attached electronic file wins, then page images, and only a
            // document with neither gets the metadata URL.
            LFElectFile eFile = document.ElectFile;
            if (!eFile.IsEmpty)
            {
                return string.Format("{0}/{1}", formatedBaseUrl, FormatedPartEDocUrl(document.ID));
            }

            LFDocumentPageStats pageStats = document.PageStats;
            if (pageStats.PageCount > 0)
            {
                if (string.IsNullOrEmpty(entryUrl))
                {
                    entryUrl = string.Format("{0}/{1}", formatedBaseUrl, FormatedPartDocUrl(document.ID));
                }
                else
                {
                    entryUrl += string.Format(";{0}/{1}", formatedBaseUrl, FormatedPartDocUrl(document.ID));
                }
            }
            else
            {
                entryUrl += string.Format("{0}/{1}", formatedBaseUrl, FormatedPartDocMetadataUrl(document.ID));
            }

            return entryUrl;
        }

        private string GenerateFolderEntryWebUrl(ILFFolder folder)
        {
            return string.Format("{0}/{1}", formatedBaseUrl, FormatedPartFolderUrl(folder.ID));
        }

        #endregion
    }
}
