/*
 * Exports one repository entry, either a document or a folder tree, into a volume written under a
 * destination directory, following shortcuts to reach the real entry. ExportEntry opens a
 * connection and creates the volume writer in a field; every helper below writes through that
 * writer, so the helpers only work while ExportEntry is running. Document content (electronic
 * file, text, PDF or images) goes into GUID-named files in the destination directory, and each
 * file is registered in a volume cache. When a cache grows past its size limit, its files are
 * cleared and replaced by a small .lfe reference file whose attributes say why it was replaced and
 * whether it is attached. Optional zipping folds a cache's files into one zip file, and the Cancel
 * flag is checked before each file is written.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;
using System.Xml.Serialization;
using System.Text;
using System.IO;

using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.RepositoryAccess;
using Obnevio.DocumentServices;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.IO;
using Obnevio.Workflow.Activities.DownloadEntry;
using Obnevio.Workflow.Zip;

namespace Obnevio.Workflow.DocumentProcessor
{
    /// <summary>
    /// The two Obnevio serialization attributes and Serializable let an instance be stored with its
    /// settings. Runtime flags are kept out of the XML form by the XmlIgnore properties below.
    /// </summary>
    [Obnevio.ComponentModel.PrimitiveSerializable]
    [Obnevio.ComponentModel.MemberwiseSerializable]
    [Serializable]
    public class DownloadEntryVolumeRA
    {
        #region Constants

        /// <summary>
        /// Used both as the suffix of the generated text file name and as the extension recorded
        /// for its volume entry.
        /// </summary>
        public const string TxtExtension = ".txt";

        #endregion

        #region Members

        /// <summary>
        /// Set through Cancel. Each export step reads it before writing a file, so setting it stops
        /// further output. Files already added to a cache stay there.
        /// </summary>
        bool cancelExport = false;
        ConnectionProfile connectionProfile = null;
        string destinationDirectory = null;
        EntryInformation82 entryInfo = null;
        bool exceedSizeLimit = false;
        ExportedEntryOptions options = null;
        /// <summary>
        /// Exists only during ExportEntry: it is created there and disposed and set to null in its
        /// finally block. Any method that adds files dereferences it, so calling those methods
        /// outside ExportEntry fails.
        /// </summary>
        WFVolumeWriter volumeWriter = null;
        string windowsFileDirectory = null;

        #endregion

        #region Construction

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor. Callers using this constructor
        /// must set ConnectionProfile, Options and EntryInformation before ExportEntry, because
        /// that method dereferences all three.
        /// </summary>
        public DownloadEntryVolumeRA()
        {
        }

        /// <summary>
        /// WindowsFileDirectory is not set by this constructor and stays null unless its property
        /// is assigned.
        /// </summary>
        public DownloadEntryVolumeRA(string destinationDirectory, ExportedEntryOptions options, ConnectionProfile profile, EntryInformation82 entryInfo)
        {
            this.destinationDirectory = destinationDirectory;
            this.options = options;
            connectionProfile = profile;
            this.entryInfo = entryInfo;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// XmlIgnore keeps this runtime flag out of XmlSerializer output, so it is not carried with
        /// the persisted settings.
        /// </summary>
        [XmlIgnore]
        public bool ExceedSizeLimit
        {
            set
            {
                exceedSizeLimit = value;
            }
            get
            {
                return exceedSizeLimit;
            }
        }

        /// <summary>
        /// Excluded from XML serialization like ExceedSizeLimit, so a deserialized instance always
        /// starts with cancelExport false.
        /// </summary>
        [XmlIgnore]
        public bool Cancel
        {
            set
            {
                cancelExport = value;
            }
            get
            {
                return this.cancelExport;
            }
        }

        public string DestinationDirectory
        {
            set
            {
                this.destinationDirectory = value;
            }
            get
            {
                return this.destinationDirectory;
            }
        }

        public EntryInformation82 EntryInformation
        {
            set
            {
                this.entryInfo = value;
            }
            get
            {
                return this.entryInfo;
            }
        }

        public ConnectionProfile ConnectionProfile
        {
            set
            {
                this.connectionProfile = value;
            }
            get
            {
                return this.connectionProfile;
            }
        }

        public ExportedEntryOptions Options
        {
            set
            {
                this.options = value;
            }
            get
            {
                return this.options;
            }
        }

        public string WindowsFileDirectory
        {
            set
            {
                this.windowsFileDirectory = value;
            }

            get
            {
                return this.windowsFileDirectory;
            }
        }

        /// <summary>
        /// Runs one complete export. It opens the connection, creates the writer, resolves the
        /// entry, dispatches on its type and then always cleans up. An exception from any step
        /// still disposes the writer and marks the connection for termination before it propagates.
        /// Entries that are neither documents nor folders or projects produce no volume content.
        /// </summary>
        public virtual void ExportEntry()
        {
            EntryInfo entryInfo = null;
            // Only the member-level entryInfo is the requested entry. The local declared above
            // holds the resolved repository entry, which can differ after shortcuts are followed.
            ConnectionInfo connectionInfo = connectionProfile.ToConnectionInfo();

            // The connection version is pinned to the Repository Access SDK, whatever the profile
            // says, since the export works on its Session.
            connectionInfo.Version = LfsoVersion.LatestSDK;

            // TraceMessage is a no-op here, so this line only has an effect when a subclass
            // overrides it.
            TraceMessage("Server = {0} Repository = {1} User = {2} InstanceId = {3}.", connectionInfo.Server, connectionInfo.Repository, connectionInfo.User, connectionInfo.InstanceId);
            // The connection is opened with the version just forced above, not with the profile's
            // own version.
            using (LFConnection connection = LFConnection.OpenConnection(connectionInfo, connectionInfo.Version))
            {
                try
                {
                    // The session comes from the connection's backing object and is disposed when
                    // this block ends, before the finally block below runs.
                    using (Session session = connection.BackingObject as Session)
                    {
                        // The volume file and all content files are placed under
                        // destinationDirectory, with Windows path semantics for recorded paths.
                        volumeWriter = WFVolume.CreateWriter(options.VolumeFile, this.destinationDirectory, WFVolumePathType.Windows);

                        //Retrieve root folder information
                        TraceMessage("Retrieving entry with id = {0}.", this.entryInfo.Id);
                        // The requested Id may name a shortcut, so the info fetched here is not
                        // yet final.
                        entryInfo = RepositoryAccess.Entry.GetEntryInfo(this.entryInfo.Id, session);

                        // Shortcuts can point to other shortcuts, so the loop keeps fetching each
                        // TargetId until the entry is something else. For example, shortcut 10
                        // pointing to shortcut 11, which points to document 12, ends with the info
                        // for 12.
                        while(entryInfo.EntryType == RepositoryAccess.EntryType.Shortcut)
                        {
                            int targetId = (((RepositoryAccess.ShortcutInfo)entryInfo).TargetId);
                            entryInfo = RepositoryAccess.Entry.GetEntryInfo(targetId, session);
                        }
                        // The writer's AdditionalProperty records the entry type name, Document or
                        // Folder, before any content is added.
                        if (entryInfo.EntryType == RepositoryAccess.EntryType.Document)
                        {
                            volumeWriter.AdditionalProperty = Obnevio.Connection.Lfso.LFEntryType.Document.ToString();
                            ExportDocumentEntry((DocumentInfo)entryInfo);
                        }
                        else if ((entryInfo.EntryType == RepositoryAccess.EntryType.Project) || (entryInfo.EntryType == RepositoryAccess.EntryType.Folder))
                        {
                            // A project entry is recorded and exported as a folder.
                            volumeWriter.AdditionalProperty = Obnevio.Connection.Lfso.LFEntryType.Folder.ToString();
                            ExportFolderEntry((FolderInfo)entryInfo);
                        }
                    }
                }
                finally
                {
                    // Cleanup order matters. The writer is disposed first, while the connection is
                    // still open, and TerminateOnClose is set before the enclosing using statement
                    // closes the connection.
                    entryInfo = null;
                    if (volumeWriter != null)
                    {
                        volumeWriter.Dispose();
                        volumeWriter = null;
                    }
                    if (connection != null)
                    {
                        // Setting this before disposal makes closing the connection also terminate
                        // it, rather than leaving it for reuse.
                        connection.TerminateOnClose = true;
                    }
                }
            }
        }

        /// <summary>
        /// An overridable progress hook. The base class ignores every call.
        /// </summary>
        protected virtual void UpdateStatus(string status, int progress, int totalProgress)
        {
            //do nothing
        }

        /// <summary>
        /// An overridable trace hook. The base class discards the message and its format arguments,
        /// so no formatting happens unless a subclass does it.
        /// </summary>
        protected virtual void TraceMessage(string message, params object[] formatArgs)
        {
            //do nothing
        }
        #endregion
        #region Private methods

        /// <summary>
        /// Maps a horizontal and vertical choice to one of nine watermark positions. For example,
        /// Left with Bottom gives BottomLeft, and Right with Center gives CenterRight. Any value
        /// not listed in the switches, in either axis, leaves the starting value Center.
        /// </summary>
        static WatermarkPosition CalcWatermarkPosition(Activities.DownloadEntry.HorizontalPosition hPosition, Activities.DownloadEntry.VerticalPosition vPosition)
        {
            WatermarkPosition position = WatermarkPosition.Center;
            Activities.DownloadEntry.HorizontalPosition horizontal = hPosition;
            // The outer switch picks the column and each inner switch picks the row. A horizontal
            // value with no case falls through without changing position.
            switch (horizontal)
            {
                case Obnevio.Workflow.Activities.DownloadEntry.HorizontalPosition.Center:
                    Activities.DownloadEntry.VerticalPosition vertical = vPosition;
                    switch (vertical)
                    {
                        case Obnevio.Workflow.Activities.DownloadEntry.VerticalPosition.Center:
                            position = WatermarkPosition.Center;
                            break;
                        case Obnevio.Workflow.Activities.DownloadEntry.VerticalPosition.Top:
                            position = WatermarkPosition.TopCenter;
                            break;
                        case Obnevio.Workflow.Activities.DownloadEntry.VerticalPosition.Bottom:
                            position = WatermarkPosition.BottomCenter;
                            break;
                        default:
                            break;
                    }
                    break;
                case Obnevio.Workflow.Activities.DownloadEntry.HorizontalPosition.Left:
                    Activities.DownloadEntry.VerticalPosition vertical2 = vPosition;
                    switch (vertical2)
                    {
                        case Obnevio.Workflow.Activities.DownloadEntry.VerticalPosition.Center:
                            position = WatermarkPosition.CenterLeft;
                            break;
                        case Obnevio.Workflow.Activities.DownloadEntry.VerticalPosition.Top:
                            position = WatermarkPosition.TopLeft;
                            break;
                        case Obnevio.Workflow.Activities.DownloadEntry.VerticalPosition.Bottom:
                            position = WatermarkPosition.BottomLeft;
                            break;
                        default:
                            break;
                    }
                    break;
                case Obnevio.Workflow.Activities.DownloadEntry.HorizontalPosition.Right:
                    Activities.DownloadEntry.VerticalPosition vertical3 = vPosition;
                    switch (vertical3)
                    {
                        case Obnevio.Workflow.Activities.DownloadEntry.VerticalPosition.Center:
                            position = WatermarkPosition.CenterRight;
                            break;
                        case Obnevio.Workflow.Activities.DownloadEntry.VerticalPosition.Top:
                            position = WatermarkPosition.TopRight;
                            break;
                        case Obnevio.Workflow.Activities.DownloadEntry.VerticalPosition.Bottom:
                            position = WatermarkPosition.BottomRight;
                            break;
                        default:
                            break;
                    }
                    break;
            }
            return position;
        }

        /// <summary>
        /// Adds one watermark specification per tag watermark on the document. A document with no
        /// tag watermarks adds none.
        /// </summary>
        static private void AddDefaultWaterMark(DocumentInfo document, DocumentExporter docExporter)
        {
            ReadOnlyCollection<TagWatermark> tagWatermarks = document.GetTagWatermarks();
            foreach (TagWatermark tagWatermark in tagWatermarks)
            {
                docExporter.Watermarks.Add(CreateWatermarkSpecification(tagWatermark));
            }
        }

        /// <summary>
        /// Always adds exactly one specification, built from the configured watermark options.
        /// </summary>
        static private void AddCustomizeWaterMark(WatermarkExportOptions options, DocumentExporter docExporter)
        {
            docExporter.Watermarks.Add(CreateWatermarkSpecification(options));
        }

        /// <summary>
        /// Copies only text, position, size and rotation from the tag watermark.
        /// </summary>
        static private WatermarkSpecification CreateWatermarkSpecification(TagWatermark tagWatermark)
        {
            WatermarkSpecification waterMarkSpec = new WatermarkSpecification();

            waterMarkSpec.Position = tagWatermark.WatermarkPosition;
            waterMarkSpec.Span = tagWatermark.WatermarkTextSize;
            waterMarkSpec.Angle = tagWatermark.WatermarkRotation;

            // Tag watermarks carry no header or footer, so these are set to empty text with a zero
            // scale.
            waterMarkSpec.HeaderText = string.Empty;
            waterMarkSpec.HeaderScale = 0;
            waterMarkSpec.FooterText = string.Empty;
            waterMarkSpec.FooterScale = 0;

            waterMarkSpec.Text = tagWatermark.WatermarkText;

            return waterMarkSpec;
        }

        /// <summary>
        /// Builds a specification from user options. Position is derived from the two axis choices,
        /// and each numeric option is converted from decimal to int.
        /// </summary>
        static private WatermarkSpecification CreateWatermarkSpecification(WatermarkExportOptions options)
        {
            WatermarkSpecification waterMarkSpec = new WatermarkSpecification();

            waterMarkSpec.Position = CalcWatermarkPosition(options.HorizontalPosition, options.VerticalPosition);
            // Decimal.ToInt32 truncates toward zero, so a scale of 12.9 becomes 12. A value
            // outside the Int32 range throws OverflowException.
            waterMarkSpec.Span = Decimal.ToInt32(options.WatermarkScale);
            waterMarkSpec.Angle = Decimal.ToInt32(options.WatermarkRotation);

            waterMarkSpec.HeaderText = options.HeaderText;
            waterMarkSpec.HeaderScale = Decimal.ToInt32(options.HeaderScale);
            waterMarkSpec.FooterText = options.FooterText;
            waterMarkSpec.FooterScale = Decimal.ToInt32(options.FooterScale);

            waterMarkSpec.Text = options.WatermarkText;

            return waterMarkSpec;
        }

        /// <summary>
        /// Writes a small XML reference file that identifies the entry by repository name and id,
        /// and returns it. Shortcut and no-content markers are made from this file.
        /// </summary>
        static private FileInfo CreateLFEFile(RepositoryAccess.EntryInfo entry, string destinationDirectory)
        {
            // A new GUID per call gives each reference file its own name in the shared destination
            // directory.
            string lfeFilePath = Path.Combine(destinationDirectory, Guid.NewGuid().ToString() + ".lfe");
            FileInfo lfeFile = new FileInfo(lfeFilePath);
            int id = entry.Id;
            string repo = entry.Session.Repository.Name;

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = Encoding.UTF8;
            settings.Indent = true;
            // With CheckCharacters off, the writer does not reject characters outside the XML
            // character range in the repository name.
            settings.CheckCharacters = false;

            // OpenWrite creates the file, or opens an existing one without truncating it.
            using (Stream writeTo = lfeFile.OpenWrite())
            {
                using (XmlWriter writer = XmlWriter.Create(writeTo, settings))
                {
                    writer.WriteStartDocument();

                    // The file's shape is obnevio, then repository with a name attribute, then an
                    // empty entry element with an id attribute.
                    writer.WriteStartElement("obnevio");
                    writer.WriteStartElement("repository");
                    writer.WriteAttributeString("name", repo);
                    writer.WriteStartElement("entry");
                    writer.WriteAttributeString("id", id.ToString());
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndElement();

                    writer.WriteEndDocument();
                }
            }
            return lfeFile;
        }

        /// <summary>
        /// Adds the files of one cache to the zip builder and collects in filesToKeep those that
        /// must stay in the cache after zipping. A file flagged as too big or as having no content
        /// is a reference file. It is kept, and it goes into the zip only when its attach attribute
        /// is true.
        /// </summary>
        static private void ZipCache(WFVolumeCache cache, ZipFileBuilder builder, List<WFVolumeFile> filesToKeep)
        {
            string val;
            bool isDeleted;
            bool hasNoContent;
            bool attach;
            string name;

            // Each file is handled on its own inside the try, so one failing file is reported and
            // the loop moves on to the next.
            foreach (WFVolumeFile file in cache.VolumeFiles)
            {
                try
                {
                    // A missing attribute gives a value that does not equal "true", so it counts
                    // as false. The comparison ignores case, so "True" also matches.
                    val = file.GetAttributeValue(WFVolumeFile.BigAttribute);
                    isDeleted = String.Equals(val, "true", StringComparison.OrdinalIgnoreCase);

                    val = file.GetAttributeValue(WFVolumeFile.NoContentAttribute);
                    hasNoContent = String.Equals(val, "true", StringComparison.OrdinalIgnoreCase);

                    val = file.GetAttributeValue(WFVolumeFile.AttachAttribute);
                    attach = String.Equals(val, "true", StringComparison.OrdinalIgnoreCase);

                    // make sure extension is set for edoc file volume files
                    name = file.Name;
                    // A null name is passed on unchanged. A name such as "Report" with extension
                    // ".pdf" becomes "Report.pdf", while "Report.pdf" is left as it is.
                    if (name != null)
                    {
                        if (!name.EndsWith(file.Extension))
                            name += file.Extension;
                    }

                    //If file has no content or is too big, to be deleted. Only zip original lfe file
                    if (isDeleted || hasNoContent)
                    {
                        // An attached reference file is copied into the zip. Its own attach value
                        // is then set to false, so the kept entry no longer carries attach=true.
                        if (attach)
                        {
                            builder.AddFile(file.File, file.RelativePath, name);
                            SetAttachAttrToFalse(file.Attributes);
                        }
                        // Big or no-content files are kept whether or not they are attached, so
                        // ZipVolumeCache's Clear leaves them in the cache.
                        filesToKeep.Add(file);
                    }
                    else
                        builder.AddFile(file.File, file.RelativePath, name);
                }
                catch (Exception ex)
                {
                    // The exception is reported and not rethrown. A file that fails before it
                    // reaches the builder is neither zipped nor kept.
                    Obnevio.ExceptionHandler.DiagnosticException(ex);
                }
            }
        }

        /// <summary>
        /// The array holds name and value pairs, one after another. The loop steps by two and stops
        /// before a trailing name that has no value. For example, with [BigAttribute, "true",
        /// AttachAttribute, "true"], the match comes at index 2 and index 3 becomes "false". Only
        /// the first match is changed.
        /// </summary>
        private static void SetAttachAttrToFalse(string[] attributes)
        {
            // walk the attr name/value pairs looking for our name
            // then set the value to false.
            for (int i = 0; i < attributes.Length - 1; i += 2)
            {
                if (attributes[i] == WFVolumeFile.AttachAttribute)
                {
                    attributes[i + 1] = "false";
                    break;
                }
            }
        }

        /// <summary>
        /// Exports a document that was requested directly. The order is: fill a cache, optionally
        /// zip it, replace it with a big shortcut if it is still too large, then commit.
        /// </summary>
        private void ExportDocumentEntry(DocumentInfo document)
        {
            // Export the document temporarily to the current volume cache.
            WFVolumeCache cache = ExportDocument(document, options.Name, string.Empty, destinationDirectory);

            // If the documententry is to be zipped, then zip all these files up.
            if (options.ZipDocument)
            {
                // Zipping runs before the size check, so the check below applies to the cache as
                // it is after zipping.
                ZipVolumeCache(cache, destinationDirectory, options.Name, string.Empty);
            }

            // When the cache is over its limit, its files are dropped and one .lfe marker takes
            // their place. The empty actual-extension value is still recorded as an attribute.
            if (cache.IsSizeExceeded)
            {
                cache.Clear();
                CreateShortcutForEntry(document, options.Name, string.Empty, destinationDirectory, cache, true, string.Empty);
            }

            // Commit runs after every change this method makes to the cache.
            cache.Commit();
        }

        /// <summary>
        /// Fills a new cache with one document's output and returns it. Every caller receives a
        /// cache, even when the result is only a shortcut, a too-big marker or a no-content marker.
        /// The content steps are electronic file, then text, then images. The first step that
        /// pushes the cache over its limit clears it, adds a too-big shortcut and returns at once.
        /// </summary>
        private WFVolumeCache ExportDocument(DocumentInfo document, string name, string relativePath, string destinationDirectory)
        {
            WFVolumeCache documentCache = null;
            // Zipping, or having neither filter enabled, gives a cache made without a size
            // argument. Otherwise the document size filter takes precedence over the entry size
            // limit. For example, with ZipDocument false and both UseDocumentSizeFilter and
            // LimitEntrySize true, DocumentSizeFilter is used.
            if (options.ZipDocument || (!options.UseDocumentSizeFilter && !options.LimitEntrySize))
            {
                documentCache = volumeWriter.CreateVolumeCache();
            }
            else if (options.UseDocumentSizeFilter)
            {
                documentCache = volumeWriter.CreateVolumeCache(options.DocumentSizeFilter);
            }
            else
            {
                documentCache = volumeWriter.CreateVolumeCache(options.EntrySizeLimit);
            }

            // With a style other than Shortcut or ExportContents, the cache is returned empty and
            // Tag is not set.
            if (options.DocumentExportOption == DocumentExportStyle.Shortcut)
            {
                CreateShortcutForEntry(document, name, relativePath, destinationDirectory, documentCache, false);
            }
            else if (options.DocumentExportOption == DocumentExportStyle.ExportContents)
            {
                // When no content kind is selected, images are exported as PDF. The assignment
                // changes the shared options object, so the PDF format also applies to later
                // documents in a folder export.
                bool exportImages = !options.IncludeImages && !options.IncludeText && !options.IncludeEdocFile;
                if (exportImages)
                {
                    options.ImageFormat = ImageExportFormat.Pdf;
                }

                // Turning annotations on with only Redactions selected means redactions are always
                // blacked out when annotations were off. This change also persists on the shared
                // options.
                if (!options.ApplyAnnotations)
                {
                    options.ApplyAnnotations = true;
                    options.AnnotationsToApply = AnnotationExportOptions.Redactions;
                }

                if (document.IsElectronicDocument)
                {
                    // For electronic documents, "nothing selected" means export the native file,
                    // not a PDF. exportImages is therefore reset, and images are only produced
                    // when IncludeImages is set.
                    if (exportImages || options.IncludeEdocFile)
                    {
                        // Resetting the flag here stops the image step below from producing the
                        // default PDF for an electronic document.
                        exportImages = false;

                        bool exceedSizeLimit = ExportElectFile(document, relativePath, name, destinationDirectory, documentCache);
                        // This check does not skip when ZipDocument is set, unlike the text and
                        // image checks. The marker records the document's own extension as the
                        // actual extension.
                        if (exceedSizeLimit || documentCache.IsSizeExceeded)
                        {
                            documentCache.Clear();
                            CreateShortcutForEntry(document, name, relativePath, destinationDirectory, documentCache, true, document.Extension);
                            return documentCache;
                        }
                    }
                }

                // The text file is checked against the size limit on its own, before images are
                // exported.
                if (options.IncludeText)
                {
                    try
                    {
                        ExportTxtFile(document, name, relativePath, destinationDirectory, documentCache);
                    }
                    catch (Exception ex)
                    {
                        // A text export failure is logged and not rethrown, so image export still
                        // runs for the same document.
                        WfLog.HandleActivityError(ex);
                    }
                    // When the document is zipped, the size check is left to the caller, which
                    // tests the zipped cache instead.
                    if (!options.ZipDocument && documentCache.IsSizeExceeded)
                    {
                        documentCache.Clear();
                        CreateShortcutForEntry(document, name, relativePath, destinationDirectory, documentCache, true, string.Empty);
                        return documentCache;
                    }

                }

                // When there is no option chosen, we use Pdf to export the content
                if (options.IncludeImages || exportImages)
                {
                    // The too-big marker records the extension the image output would have had,
                    // for example ".tif" for either TIFF option.
                    ExportImage(document, name, relativePath, destinationDirectory, documentCache);
                    if (!options.ZipDocument && documentCache.IsSizeExceeded)
                    {
                        documentCache.Clear();
                        // The extension is taken from options.ImageFormat, which may have been
                        // forced to Pdf above.
                        string newExtention = GetImageFileExtension(options.ImageFormat);
                        CreateShortcutForEntry(document, name, relativePath, destinationDirectory, documentCache, true, newExtention);
                        return documentCache;
                    }
                }

                // No content was produced, for example an imported document whose pages were all
                // filtered out. A no-content .lfe marker is added instead, and Tag is left unset.
                if (documentCache.CacheFileCount == 0)
                {
                    AttachEntryNothingToExport(document, name, relativePath, destinationDirectory, documentCache);
                    return documentCache;
                }
                // Tag is set to the document only after real content has been added to the cache.
                documentCache.Tag = document;
            }
            return documentCache;
        }

        /// <summary>
        /// Copies the native file of an electronic document into the destination directory and
        /// registers it. Returns true when the file is too large for the cache and was not written.
        /// Returns false when the file was added or the export is cancelled.
        /// </summary>
        private bool ExportElectFile(DocumentInfo edoc, string relativePath, string name, string destinationDirectory, WFVolumeCache cache)
        {
            bool exceedSizeLimit = false;
            if (!cancelExport)
            {
                string mimeType;
                using (ObnevioReadStream lrs = edoc.ReadEdoc(out mimeType))
                {
                    long len = 0;
                    try
                    {
                        // Some streams cannot report their length. The exception is swallowed and
                        // the length stays 0, so the file is treated as fitting.
                        len = lrs.Length;
                    }
                    catch { }
                    // When the whole folder is zipped, the per-file limit is ignored and the file
                    // is always written. The zipped result is checked later.
                    exceedSizeLimit = (cache.CanIncludeFile(len) == false) && !options.ZipFolder;

                    if (!exceedSizeLimit)
                    {
                        // The extension is normalised to start with a dot, so "pdf" becomes
                        // ".pdf". A null extension stays null and gives a file name made of the
                        // GUID alone.
                        string fileExt = edoc.Extension;
                        if (fileExt != null)
                        {
                            if (!fileExt.StartsWith("."))
                                fileExt = "." + fileExt;
                        }

                        // A GUID file name avoids clashes between documents with the same name.
                        // The entry name shown in the volume is passed separately as name.
                        string filename = System.Guid.NewGuid().ToString() + fileExt;
                        string destFilePath = System.IO.Path.Combine(destinationDirectory, filename);
                        using (Stream outStream = System.IO.File.Create(destFilePath))
                        {
                            lrs.CopyTo(outStream);
                        }

                        // The file is added under the caller's relative path and entry name, with
                        // the normalised extension.
                        volumeWriter.AddFile(cache, destFilePath, WFVolumePathType.Windows, relativePath, name, fileExt);
                    }
                }
            }
            return exceedSizeLimit;
        }

        /// <summary>
        /// Exports the text of the selected pages as one .txt file. Returns true when nothing was
        /// exported, when zipping applies, or when the cache is still within its limit.
        /// </summary>
        private bool ExportTxtFile(DocumentInfo document, string name, string relativePath, string destinationDirectory, WFVolumeCache documentCache)
        {
            if (!cancelExport)
            {
                PageSet allTxtPages = new PageSet();
                PageFilter pageFilter = null;

                // The page range filter only applies when it is enabled and its text is not empty.
                // Otherwise every page is a candidate.
                if ((options.UsePageRangeFilter) && (!string.IsNullOrEmpty(options.PageRangeFilter)))
                {
                    pageFilter = new PageFilter(options.PageRangeFilter);
                }

                // only include pages where there is text
                for (int i = 1; i <= document.PageCount; i++)
                {
                    // Pages are numbered from 1. For example, if the filter admits pages 2 to 4
                    // and page 3 has no text data, the set holds pages 2 and 4.
                    if ((pageFilter == null) || pageFilter.IsInFilter(i))
                    {
                        PageInfo pageInfo = document.GetPageInfo(i);
                        if (pageInfo.TextDataSize > 0)
                            allTxtPages.AddPage(i);
                    }
                }

                // If no page has text, no file is created and the method returns true.
                if (allTxtPages.RangeCount > 0)
                {
                    // create the exporter
                    DocumentExporter docExporter = new DocumentExporter();
                    // export the text files into a single file
                    docExporter.PageFormat = DocumentPageFormat.Txt;
                    // Apply annotations and/or redactions if enabled
                    bool applyAnnotations = options.ApplyAnnotations && (((int)options.AnnotationsToApply & 0x02) == 0x02);
                    // Bit 0x01 of AnnotationsToApply drives redaction blackout and bit 0x02 drives
                    // annotation rendering, each only while ApplyAnnotations is true.
                    bool applyRedactions = options.ApplyAnnotations && (((int)options.AnnotationsToApply & 0x01) == 0x01);
                    docExporter.IncludeAnnotations = applyAnnotations;
                    docExporter.BlackoutRedactions = applyRedactions;

                    // All selected pages go into this single file, named with a GUID plus
                    // TxtExtension.
                    string filename = Guid.NewGuid().ToString() + TxtExtension;
                    string destFilePath = Path.Combine(destinationDirectory, filename);
                    try
                    {
                        using (System.IO.Stream fileStream = System.IO.File.Create(destFilePath))
                        {
                            // The file is created before the export. If the export fails with the
                            // COM error handled below, the created file is not added to the cache.
                            docExporter.ExportPages(document, allTxtPages, fileStream);
                        }

                        volumeWriter.AddFile(documentCache, destFilePath, WFVolumePathType.Windows, relativePath, name, TxtExtension);
                    }
                    catch (System.Runtime.InteropServices.COMException ex)
                    {
                        // DSRVR_E_TEXT_TOO_BIG
                        if (ex.ErrorCode != -2147219395)
                        {
                            // Any COM error code other than the one listed is rethrown. Other
                            // exception types pass through untouched.
                            throw;
                        }
                    }
                    // This is also reached after the swallowed COM error, so the result then
                    // reflects only the cache's existing size.
                    return options.ZipDocument || !documentCache.IsSizeExceeded;
                }
            }
            return true;
        }

        /// <summary>
        /// Uses the configured format to choose between one PDF and image files. Formats that have
        /// no page type, including Pdf and unknown values, go to the PDF path.
        /// </summary>
        private bool ExportImage(DocumentInfo document, string name, string relativePath, string destinationDirectory, WFVolumeCache documentCache)
        {
            DocumentPageFormat? imageType = GetImageType(options.ImageFormat);

            string extension = GetImageFileExtension(options.ImageFormat);
            // A null page type marks the PDF path. GetImageFileExtension then gives ".pdf" for the
            // same formats.
            if (!imageType.HasValue)
            {
                //export as pdf 
                return ExportPDFFile(document, name, relativePath, extension, destinationDirectory, documentCache);
            }
            else
            {
                //export as image

                return ExportImageFile(document, imageType.Value, name, relativePath, extension, destinationDirectory, documentCache);
            }
        }

        /// <summary>
        /// Writes the chosen pages as one PDF, encrypted when a password is set. Returns true when
        /// the file was added, and false when the export is cancelled or no page qualifies.
        /// </summary>
        private bool ExportPDFFile(DocumentInfo document, string name, string relativePath, string extension, string destinationDirectory, WFVolumeCache documentCache)
        {
            if (!cancelExport)
            {
                DocumentExporter docExporter = new DocumentExporter();
                PageSet allImagePages = new PageSet();

                bool encryptFile = false;
                // Every PDF is multi-page and allows printing. Annotation rendering as an image
                // may be added below.
                PdfExportOptions pdfExportOptions = PdfExportOptions.CreateMultiPagePdf | PdfExportOptions.AllowPrinting;

                // Watermarks are added before pages are chosen, so they apply to every exported
                // page.
                ProcessWaterMark(document, docExporter);

                bool pageExists = true;

                if (options != null)
                {
                    // With a filter, only admitted pages that have image data are exported.
                    // Without one, all pages are used, including pages without images.
                    if ((options.UsePageRangeFilter) && (!string.IsNullOrEmpty(options.PageRangeFilter)))
                    {
                        PageFilter pageFilter = new PageFilter(options.PageRangeFilter);

                        for (int i = 1; i <= document.PageCount; i++)
                        {
                            if (pageFilter.IsInFilter(i))
                            {
                                PageInfo pageInfo = document.GetPageInfo(i);
                                if (pageInfo.ImageDataSize > 0)
                                    allImagePages.AddPage(i);
                            }
                        }
                    }
                    else
                        allImagePages = document.AllPages;
                        
                    // An empty page set skips file creation, so the document gets no PDF.
                    pageExists = allImagePages.GetTotalPageCount() > 0;

                    bool applyAnnotations = options.ApplyAnnotations && (((int)options.AnnotationsToApply & 0x02) == 0x02);
                    bool applyRedactions = options.ApplyAnnotations && (((int)options.AnnotationsToApply & 0x01) == 0x01);
                    if (applyRedactions)
                    {
                        docExporter.BlackoutRedactions = true;
                    }

                    if (applyAnnotations)
                    {
                        docExporter.IncludeAnnotations = true;
                        if (options.RenderAnnotationsAsImage)
                        {
                            pdfExportOptions |= PdfExportOptions.RenderAnnotationsAsImage;
                        }
                    }

                    // Encryption needs both the flag and a non-null password. If the password is
                    // null, the PDF is written without encryption.
                    if (options.UsePDFPassword && (options.PDFPassword != null))
                        encryptFile = true;

                }

                // The file name is a GUID plus the format's extension, normally ".pdf".
                if (pageExists)
                {
                    string filename = System.Guid.NewGuid().ToString() + extension;
                    string destFilePath = System.IO.Path.Combine(destinationDirectory, filename);

                    using (System.IO.Stream fileStream = System.IO.File.Create(destFilePath))
                    {
                        // Super compression is only set up on the unencrypted path. Encrypted PDFs
                        // are written without the compression helper.
                        if (encryptFile == false)
                        {
                            ProcessPdfCompression(docExporter);

                            docExporter.ExportPdf(document, allImagePages, pdfExportOptions, fileStream);
                        }
                        else
                        {
                            // The stored password is decrypted only at this point and passed
                            // straight to the exporter, with RC4 128-bit encryption.
                            docExporter.ExportEncryptedPdf(document, allImagePages, pdfExportOptions,
                                options.PDFPassword.Decrypt(), PdfEncryption.StandardRc4128, fileStream);
                        }
                    }

                    volumeWriter.AddFile(documentCache, destFilePath, WFVolumePathType.Windows, relativePath, name, extension);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Chooses between one file and one file per page. A document with no image pages returns
        /// true without adding anything, which can leave the cache empty so that the caller adds a
        /// no-content marker.
        /// </summary>
        private bool ExportImageFile(DocumentInfo document, DocumentPageFormat imageType, string name, string relativePath,
            string extension, string destinationDirectory, WFVolumeCache documentCache)
        {
            RepositoryAccess.DocumentStatistics documentStats = document.GetStatistics();
            // The count comes from document statistics, not from the page filter, so a filter can
            // still leave no pages later.
            if (documentStats.ImagePageCount == 0)
                return true;

            // Both TIFF options map to the Tiff page type, so either one gives a single file
            // holding all pages. PNG or JPEG with three image pages gives three files, and with
            // one image page gives one file.
            if (imageType == DocumentPageFormat.Tiff || documentStats.ImagePageCount == 1)
            {
                return ExportOneImageFile(document, imageType, name, relativePath, extension, destinationDirectory, documentCache);
            }
            else
            {
                return ExportMultiImageFiles(document, imageType, name, relativePath, extension, destinationDirectory, documentCache);
            }
        }

        /// <summary>
        /// Exports the chosen pages as one file in the given page format. Page selection works as
        /// in ExportPDFFile. Returns true only when a file was added.
        /// </summary>
        private bool ExportOneImageFile(DocumentInfo document, DocumentPageFormat imageType, string name,
            string relativePath, string extension, string destinationDirectory, WFVolumeCache documentCache)
        {
            if (!cancelExport)
            {
                bool pageExists = true;
                //The code is to check if there is at least one image page to export
                //If no image page, we do not export it.
                PageSet allImagePages = new PageSet();

                // Pages are only filtered for image data when a range filter is active. Otherwise
                // all pages are passed to the exporter.
                if ((options.UsePageRangeFilter) && (!string.IsNullOrEmpty(options.PageRangeFilter)))
                {
                    PageFilter pageFilter = new PageFilter(options.PageRangeFilter);

                    for (int i = 1; i <= document.PageCount; i++)
                    {
                        if (pageFilter.IsInFilter(i))
                        {
                            PageInfo pageInfo = document.GetPageInfo(i);
                            if (pageInfo.ImageDataSize > 0)
                                allImagePages.AddPage(i);
                        }
                    }
                }
                else
                    allImagePages = document.AllPages;

                // When no page qualifies, nothing is written and the method returns false.
                pageExists = allImagePages.GetTotalPageCount() > 0;

                //Export Image If There is at least 1 image page to export.
                if (pageExists)
                {
                    DocumentExporter docExporter = new DocumentExporter();

                    bool applyAnnotations = options.ApplyAnnotations && (((int)options.AnnotationsToApply & 0x02) == 0x02);
                    bool applyRedactions = options.ApplyAnnotations && (((int)options.AnnotationsToApply & 0x01) == 0x01);
                    docExporter.IncludeAnnotations = applyAnnotations;
                    docExporter.BlackoutRedactions = applyRedactions;

                    docExporter.PageFormat = imageType;
                    ProcessWaterMark(document, docExporter);


                    string filename = System.Guid.NewGuid().ToString() + extension;
                    string destFilePath = System.IO.Path.Combine(destinationDirectory, filename);
                    using (System.IO.Stream fileStream = System.IO.File.Create(destFilePath))
                    {
                        docExporter.ExportPages(document, allImagePages, fileStream);
                    }

                    volumeWriter.AddFile(documentCache, destFilePath, WFVolumePathType.Windows, relativePath, name, extension);
                    return true;
                    
                }
            }
            return false;
        }

        /// <summary>
        /// Writes one file per exported page. Each file is named after the entry with a localized
        /// page word and a running number. The method stops early once the cache exceeds its limit,
        /// unless documents are zipped. Returns true if at least one page was written.
        /// </summary>
        private bool ExportMultiImageFiles(DocumentInfo document, DocumentPageFormat imageType, string name, string relativePath, string extension, string destinationDirectory,
            WFVolumeCache documentCache)
        {
            if (!cancelExport)
            {
                int numPagesInDoc = document.PageCount;
                PageFilter pageFilter = null;
                if ((options.UsePageRangeFilter) && (!string.IsNullOrEmpty(options.PageRangeFilter)))
                {
                    pageFilter = new PageFilter(options.PageRangeFilter);
                }

                string localizedLfPage = CommonWorkflowStrings.ObnevioPage;
                bool imageExists = false;

                //first page is 1
                int pageIndex = 1;
                // pageIndex counts exported pages, not document page numbers. If pages 2 and 5 are
                // the only ones with image data, their entries end in 1 and 2.
                PageSet exportPageSet = new PageSet();
                DocumentExporter docExporter = new DocumentExporter();

                //Apply Redaction and/or Annotations
                bool applyAnnotations = options.ApplyAnnotations && (((int)options.AnnotationsToApply & 0x02) == 0x02);
                bool applyRedactions = options.ApplyAnnotations && (((int)options.AnnotationsToApply & 0x01) == 0x01);
                docExporter.IncludeAnnotations = applyAnnotations;
                docExporter.BlackoutRedactions = applyRedactions;

                docExporter.PageFormat = imageType;
                ProcessWaterMark(document, docExporter);

                // The size condition is tested before each page, so the page that pushes the cache
                // over its limit is still added. Nothing is added after it.
                for (int i = 1; (options.ZipDocument || (!documentCache.IsSizeExceeded)) && i <= numPagesInDoc; i++)
                {
                    if ((pageFilter == null) || pageFilter.IsInFilter(i))
                    {
                        PageInfo pageInfo = document.GetPageInfo(i);
                        if (pageInfo.ImageDataSize > 0)
                        {
                            exportPageSet.AddPage(i);

                            // With name "Invoice", the second exported page gets the entry name
                            // "Invoice, " followed by the localized page word and "2".
                            string newEntryName = string.Format("{0}, {1} {2}", name, localizedLfPage, pageIndex++);
                            string filename = System.Guid.NewGuid().ToString() + extension;
                            string destFilePath = System.IO.Path.Combine(destinationDirectory, filename);
                            using (System.IO.Stream fileStream = System.IO.File.Create(destFilePath))
                            {
                                docExporter.ExportPage(document, i, fileStream);
                            }

                            volumeWriter.AddFile(documentCache, destFilePath, WFVolumePathType.Windows, relativePath, newEntryName, extension);
                            imageExists = true;
                        }
                    }
                }
                // A cancel set during the loop does not stop it, because cancelExport is only
                // checked once at the top.
                return imageExists;
            }
            return false;
        }

        /// <summary>
        /// Adds default tag watermarks, a custom watermark, both or neither to the exporter. Both
        /// branches take the intensity from the same options property, so enabling both gives one
        /// intensity.
        /// </summary>
        private void ProcessWaterMark(DocumentInfo document, DocumentExporter docExporter)
        {
            if (this.Options.IncludeDefaultWaterMark)
            {
                AddDefaultWaterMark(document, docExporter);
                // Even the default tag watermarks use the intensity from WatermarkExportProperty,
                // so that property must be set whenever either watermark option is on.
                docExporter.WatermarkIntensity = Decimal.ToInt32(this.Options.WatermarkExportProperty.Intensity);
            }
            // This is not an else branch, so a custom watermark is added on top of any default
            // ones.
            if (this.Options.IncludeCustomizeWaterMark)
            {
                AddCustomizeWaterMark(this.Options.WatermarkExportProperty, docExporter);
                docExporter.WatermarkIntensity = Decimal.ToInt32(this.Options.WatermarkExportProperty.Intensity);
            }
        }

        /// <summary>
        /// Called only from the unencrypted PDF path, just before ExportPdf.
        /// </summary>
        private void ProcessPdfCompression(DocumentExporter docExporter)
        {
            if (this.Options.UsePdfSuperCompression)
            {
                docExporter.SetImageDecompositionHelper(new Obnevio.PdfServices.PdfCompressionEngine());
            }
        }

        /// <summary>
        /// Exports a folder that was requested directly. The steps are: make a root cache, fill it
        /// with a shortcut or with the folder's contents, optionally zip, replace it with a too-big
        /// marker if needed, then commit.
        /// </summary>
        private void ExportFolderEntry(FolderInfo folder)
        {
            WFVolumeCache rootCache = null;
            // Unlike document caches, the folder cache ignores the document size filter and uses
            // only the entry size limit.
            if (options.LimitEntrySize)
            {
                rootCache = volumeWriter.CreateVolumeCache(options.EntrySizeLimit);
            }
            else
            {
                rootCache = volumeWriter.CreateVolumeCache();
            }

            // In Shortcut style the folder becomes one .lfe reference with no content, flagged as
            // not too big and therefore attached.
            if (options.FolderExportOption == FolderExportStyle.Shortcut)
            {
                CreateShortcutForEntry(folder, options.Name, string.Empty, destinationDirectory, rootCache, false);
            }
            else
            {
                // export all folder contents into the cache
                ExportFolder(folder, string.Empty, options.Name, rootCache);
            }
            // Zipping the whole folder runs before the size check, so a zipped folder is tested by
            // the size of its zip.
            if (options.ZipFolder)
            {
                ZipVolumeCache(rootCache, destinationDirectory, options.Name, string.Empty);
            }
            // Too-big handling clears everything gathered, including sub-caches added by
            // ExportFolder, and leaves one marker for the folder.
            if (rootCache.IsSizeExceeded)
            {
                rootCache.Clear();
                CreateShortcutForEntry(folder, options.Name, string.Empty, destinationDirectory, rootCache, true, string.Empty);
            }

            // The root cache is committed once, after all its content and any replacement are in
            // place.
            rootCache.Commit();
        }

        /// <summary>
        /// Walks one folder's listing and adds a sub-cache to the given cache for each document
        /// that passes the filters. When asked to, it recurses into subfolders with the same cache.
        /// The walk stops on cancel, or once the cache is over its limit unless the folder is
        /// zipped.
        /// </summary>
        private void ExportFolder(FolderInfo folder, string relativePath, string name, WFVolumeCache cache)
        {
            Session session = folder.Session;

            // open up the folder's contents
            EntryListingSettings listingSettings = new EntryListingSettings();
            FolderListing listing = folder.OpenFolderListing(listingSettings, 2);

            // Each level appends its own name, so with root name "Root" and subfolder "Sub",
            // documents in Sub get the relative path "Root\Sub" on Windows.
            relativePath = Path.Combine(relativePath, name);

            // Listing rows are numbered from 1. The cancel and size conditions are tested before
            // each row, so the document that exceeds the limit is the last one added.
            for (int i = 1; i <= listing.RowCount && !cancelExport
                && (options.ZipFolder || !cache.IsSizeExceeded); i++)
            {

                // The listing only supplies ids. Full entry info is fetched per row, with the same
                // session as the folder.
                int entryId = (int)listing.GetDatum(i, SystemColumn.ID);
                Obnevio.RepositoryAccess.EntryInfo entryInfo = Obnevio.RepositoryAccess.Entry.GetEntryInfo(entryId, session);
                Obnevio.RepositoryAccess.ShortcutInfo shortcutInfo;
                // Only shortcuts to documents are resolved here. A shortcut to a folder stays a
                // shortcut and is skipped, because it matches neither type check below.
                if (entryInfo.EntryType == Obnevio.RepositoryAccess.EntryType.Shortcut)
                {
                    shortcutInfo = (Obnevio.RepositoryAccess.ShortcutInfo)entryInfo;
                    if (shortcutInfo.TargetType == Obnevio.RepositoryAccess.EntryType.Document)
                    {
                        Obnevio.RepositoryAccess.EntryInfo entryInfo1 = Obnevio.RepositoryAccess.Entry.GetEntryInfo(shortcutInfo.TargetId, session);
                        entryInfo = entryInfo1;
                    }
                }
                // The name is taken after shortcut resolution, so a document reached through a
                // shortcut is filtered and named by the target's name.
                string entryName = entryInfo.Name;

                if (entryInfo.EntryType == EntryType.Document)
                {
                    // An include filter that does not match the name skips the document. The
                    // helper is rebuilt for every row.
                    if (options.UseIncludeFilter && !String.IsNullOrEmpty(options.IncludeFilter))
                    {
                        FilterHelper includeFilterHelper = new FilterHelper(options.IncludeFilter);

                        if (!includeFilterHelper.MatchesFilter(entryName))
                        {
                            continue;
                        }
                    }

                    // The exclude filter is applied after the include filter, so a name matching
                    // both is skipped.
                    if (options.UseExcludeFilter && !String.IsNullOrEmpty(options.ExcludeFilter))
                    {
                        FilterHelper excludeFilterHelper = new FilterHelper(options.ExcludeFilter);

                        if (excludeFilterHelper.MatchesFilter(entryName))
                        {
                            continue;
                        }
                    }

                    // OnlyElectronicDocuments skips imported documents, and OnlyImportedDocuments
                    // skips electronic ones. Any other filter value lets every document through.
                    if (options.UseDocumentTypeFilter)
                    {
                        bool isEDoc = entryInfo is DocumentInfo && ((DocumentInfo)entryInfo).IsElectronicDocument;

                        if (((options.DocumentTypeFilter == DocumentExportType.OnlyElectronicDocuments)
                            && !isEDoc)
                            ||
                            ((options.DocumentTypeFilter == DocumentExportType.OnlyImportedDocuments)
                            && isEDoc))
                        {
                            continue;
                        }
                    }


                    // Each document gets its own cache, with its own size limit, so its result can
                    // be checked and replaced before it joins the folder's cache.
                    WFVolumeCache tempCache = ExportDocument((DocumentInfo)entryInfo, entryName, relativePath, destinationDirectory);
                    //mark the temp cache as non-empty so we know it is a valid entry
                    tempCache.Tag = entryInfo;

                    // Zipping the document here happens before the fit test, so the parent is
                    // checked against the zip's size.
                    if (options.ZipDocument)
                    {
                        ZipVolumeCache(tempCache, destinationDirectory, entryName, relativePath);
                    }
                    // The document is replaced by a too-big marker when its own cache is over its
                    // limit or its size would not fit in the parent. Tag is then cleared to record
                    // the replacement.
                    if (tempCache.Tag != null)
                    {
                        if (tempCache.IsSizeExceeded ||
                            cache.CanIncludeFile(tempCache.CacheSize) == false)
                        {
                            tempCache.Clear();
                            CreateShortcutForEntry(entryInfo, entryName, relativePath, destinationDirectory, tempCache, true, string.Empty);
                            tempCache.Tag = null;
                        }
                    }
                    // The temp cache is added in every case, whether it holds content, a shortcut,
                    // a too-big marker or a no-content marker.
                    cache.AddSubCache(tempCache);
                }
                // Subfolders are only walked in Maintain style with IncludeSubfolders. Their
                // documents go into this same cache under a longer relative path.
                if (options.FolderExportOption == FolderExportStyle.Maintain && options.IncludeSubfolders && entryInfo.EntryType == EntryType.Folder)
                {

                    ExportFolder((FolderInfo)entryInfo, relativePath, entryName, cache);
                }
            }
        }

        /// <summary>
        /// Adds a .lfe marker for a document that produced no files. NoContent is set to true,
        /// attach is set from the NoContentShortcuts option, and the actual extension is recorded
        /// as empty. During zipping, such a marker is always kept in the cache and only goes into
        /// the zip when attached.
        /// </summary>
        private void AttachEntryNothingToExport(EntryInfo entry, string name, string relativePath, string directory, WFVolumeCache cache)
        {
            if (cancelExport)
            {
                return;
            }
            FileInfo origFile = CreateLFEFile(entry, destinationDirectory);
            List<string> attributePairList = new List<string>();
            attributePairList.Add(WFVolumeFile.NoContentAttribute);
            attributePairList.Add(true.ToString().ToLowerInvariant());
            attributePairList.Add(WFVolumeFile.AttachAttribute);
            attributePairList.Add(options.NoContentShortcuts.ToString().ToLowerInvariant());
            attributePairList.Add(WFVolumeFile.ActualExtAttribute);
            attributePairList.Add(string.Empty);

            // The attribute array alternates names and values, the layout that
            // SetAttachAttrToFalse walks.
            volumeWriter.AddFile(cache, origFile, relativePath, name, ".lfe", attributePairList.ToArray());
        }

        /// <summary>
        /// Overload for shortcuts that record no actual extension. Passing null leaves the
        /// ActualExt attribute pair out entirely.
        /// </summary>
        private void CreateShortcutForEntry(EntryInfo entry, string name, string relativePath,
                                            string destinationDirectory, WFVolumeCache cache, bool wasTooBig)
        {
            CreateShortcutForEntry(entry, name, relativePath, destinationDirectory, cache, wasTooBig, null);
        }

        /// <summary>
        /// Adds a .lfe reference for an entry to the cache, with Big set to wasTooBig. For example,
        /// a too-big PDF export with ReplaceBigEntriesWithShortcut false gives [BigAttribute,
        /// "true", AttachAttribute, "false", ActualExtAttribute, ".pdf"].
        /// </summary>
        private void CreateShortcutForEntry(EntryInfo entry, string name, string relativePath,
                                            string destinationDirectory, WFVolumeCache cache, bool wasTooBig, string actualExtension)
        {
            if (cancelExport)
            {
                return;
            }

            FileInfo origFile = CreateLFEFile(entry, destinationDirectory);
            List<string> attributePairList = new List<string>();

            attributePairList.Add(WFVolumeFile.BigAttribute);
            attributePairList.Add(wasTooBig.ToString().ToLowerInvariant());

            attributePairList.Add(WFVolumeFile.AttachAttribute);

            // Ordinary shortcuts are always attached. Too-big replacements are attached only when
            // ReplaceBigEntriesWithShortcut is on.
            bool attach = true;
            if (wasTooBig)
            {
                attach = options.ReplaceBigEntriesWithShortcut;
            }
            attributePairList.Add(attach.ToString().ToLowerInvariant());

            // An empty string still adds the pair with an empty value. Only null omits it.
            if (actualExtension != null)
            {
                attributePairList.Add(WFVolumeFile.ActualExtAttribute);
                attributePairList.Add(actualExtension);
            }

            // Boolean values are lowercased because bool.ToString gives "True" and "False".
            volumeWriter.AddFile(cache, origFile, relativePath, name, ".lfe", attributePairList.ToArray());
        }

        /// <summary>
        /// Gives the file extension for each export format. Any format not listed gets ".pdf",
        /// which matches the PDF path chosen by GetImageType.
        /// </summary>
        private string GetImageFileExtension(ImageExportFormat type)
        {
            string imageFileExtension = String.Empty;
            switch (type)
            {
                case ImageExportFormat.Png:
                    imageFileExtension = ".png";
                    break;
                case ImageExportFormat.Jpeg:
                    imageFileExtension = ".jpg";
                    break;
                case ImageExportFormat.MultiPageTiff:
                case ImageExportFormat.SinglePageTiff:
                    imageFileExtension = ".tif";
                    break;
                // Pdf shares the default case, so an unknown format behaves exactly like Pdf.
                case ImageExportFormat.Pdf:
                default:
                    imageFileExtension = ".pdf";
                    break;
            }
            return imageFileExtension;
        }

        /// <summary>
        /// Returns null for Pdf and any unknown format, which makes ExportImage use the PDF path.
        /// Both TIFF options return the same Tiff type.
        /// </summary>
        private DocumentPageFormat? GetImageType(ImageExportFormat type)
        {
            DocumentPageFormat? format;
            switch (type)
            {
                case ImageExportFormat.Jpeg:
                    format = DocumentPageFormat.Jpeg;
                    break;
                case ImageExportFormat.MultiPageTiff:
                case ImageExportFormat.SinglePageTiff:
                    format = DocumentPageFormat.Tiff;
                    break;
                case ImageExportFormat.Png:
                    format = DocumentPageFormat.Png;
                    break;
                case ImageExportFormat.Pdf:
                default:
                    // Export to pdf
                    format = null;
                    break;
            }
            return format;
        }

        /// <summary>
        /// Replaces a cache's files with one zip file, named by a GUID in the directory and
        /// registered under the given path and name with ".zip". Big and no-content reference files
        /// remain in the cache next to the zip. The builder is disposed before the cache is cleared
        /// and the zip is added, so the archive is complete by then.
        /// </summary>
        private void ZipVolumeCache(WFVolumeCache cache, string directory, string name, string path)
        {
            // The GUID name lets several zips, one per document, share the destination directory.
            string zipPath = Path.Combine(directory, Guid.NewGuid().ToString() + ".zip");

            // it is possible for a file to be over size and have been deleted
            List<WFVolumeFile> filesToKeep = new List<WFVolumeFile>();

            // first put all the files in the cache into a zip file
            using (ZipFileBuilder fileBuilder = new ZipFileBuilder(zipPath))
            {
                // zip up each file in the current cache
                ZipCache(cache, fileBuilder, filesToKeep);

                // Only one level of sub-caches is read. That matches ExportFolder, where
                // sub-caches are per-document caches and subfolders reuse the parent cache.
                foreach (WFVolumeCache subCache in cache.SubCaches)
                {
                    // zip up each file in the sub caches
                    ZipCache(subCache, fileBuilder, filesToKeep);
                }
            }
            //clear cache
            cache.Clear(filesToKeep);

            // create wfvolume file wrapper for zip file
            volumeWriter.AddFile(cache, zipPath, WFVolumePathType.Windows, path, name, ".zip");

        }

        #endregion
    }
}
