using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.Activities.DownloadEntry;  
using LFSO90Lib;
using DocumentProcessor90;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Workflow.Zip;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.IO;

namespace Obnevio.Workflow.DocumentProcessor
{
    /// <summary>
    /// Describes an entry to be exported via the Download Entry activity 
    /// </summary>
    [Serializable]
    [PrimitiveSerializableAttribute]
    [MemberwiseSerializableAttribute]
    public class DownloadEntryVolume
    {
        //member variables
        private bool exceedSizeLimit = false;
        private bool cancelExport = false;
        private string destinationDirectory = null;
        private EntryInformation82 entryInfo;
        private ConnectionProfile connectionProfile;
        private ExportedEntryOptions options;
        private string windowsFileDirectory = null;
        private WFVolumeWriter volumeWriter;

        /// <summary>
        /// The file extension for this type of file.
        /// </summary>
        public const string TxtExtension = ".txt";

        // Entry flag set when a document has an electronic file
        private const int EdocFlag = 16;

        // Used to indicate that a document or folder should not be exported 
        // because it exceeded a size filter

        /// <summary>
        /// Set to true if the entry exceeded a size limit set on the activity. 
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool ExceedSizeLimit
        {
            get
            {
                return this.exceedSizeLimit;
            }
            set
            {
                this.exceedSizeLimit = value;
            }
        }

        /// <summary>
        /// Gets or sets the flag to indicate if the volume export is asked to cancel. 
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool Cancel
        {
            get
            {
                return this.cancelExport;
            }
            set
            {
                this.cancelExport = value;
            }
        }

        /// <summary>
        /// Gets or sets the directory to export the entry to.
        /// </summary>
        public string DestinationDirectory
        {
            get
            {
                return this.destinationDirectory;
            }
            set
            {
                this.destinationDirectory = value;
            }
        }

        /// <summary>
        /// Gets or sets the entry information.
        /// </summary>
        public EntryInformation82 EntryInformation
        {
            get
            {
                return this.entryInfo;
            }
            set
            {
                this.entryInfo = value;
            }
        }

        /// <summary>
        /// Gets or sets the connection profile.
        /// </summary>
        public ConnectionProfile ConnectionProfile
        {
            get
            {
                return this.connectionProfile;
            }
            set
            {
                this.connectionProfile = value;
            }
        }

        /// <summary>
        /// Gets or sets the export options.
        /// </summary>
        public ExportedEntryOptions Options
        {
            get
            {
                return this.options;
            }
            set
            {
                this.options = value;
            }
        }

        /// <summary>
        /// Gets or sets the windows file system directory for remote and relative file paths options.
        /// </summary>
        public string WindowsFileDirectory
        {
            get
            {
                return this.windowsFileDirectory;
            }
            set
            {
                this.windowsFileDirectory = value;
            }
        }

        /// <summary>
        /// Constructs a new DownloadEntryVolume object. 
        /// </summary>
        public DownloadEntryVolume()
        {
        }

        /// <summary>
        /// Constructs a new DownloadEntryVolume object.
        /// </summary>
        /// <param name="destinationDirectory">The directory to download the entry to</param>
        /// <param name="options">The options to use when downloading the entry</param>
        /// <param name="profile">The connection to export the entry from</param>
        /// <param name="entryInfo">The prefetched entry information</param>
        public DownloadEntryVolume(string destinationDirectory, ExportedEntryOptions options, ConnectionProfile profile, EntryInformation82 entryInfo)
        {
            this.destinationDirectory = destinationDirectory;
            this.options = options;
            this.connectionProfile = profile;
            this.entryInfo = entryInfo;
        }

        /// <summary>
        /// Exports the options entry to the specified directory.  
        /// The destination directory should already exist.  
        /// </summary>
        public virtual void ExportEntry()
        {
            bool linkedEntry = false;

            //get the entry to export
            ILFEntry entry = null;

            ConnectionInfo connectionInfo = connectionProfile.ToConnectionInfo();
            connectionInfo.Version = LfsoVersion.Lfso90;
            TraceMessage("Server = {0} Repository = {1} User = {2} InstanceId = {3}.", connectionInfo.Server, connectionInfo.Repository, connectionInfo.User, connectionInfo.InstanceId);
            LFConnection connection = LFConnection.OpenConnection(connectionInfo, connectionInfo.Version);
            try
            {
                ILFDatabase database = (ILFDatabase) ((LFObject)connection.Repository).BackingObject;

                // The writer is created before the entry is fetched so the finally block can
                // always dispose it, even if the lookup fails.
                volumeWriter = WFVolume.CreateWriter(options.VolumeFile, destinationDirectory, WFVolumePathType.RelativeToDestination);
                
                TraceMessage("Retrieving entry with id = {0}.", entryInfo.Id);
                entry = database.GetEntryByID(entryInfo.Id);
                // Shortcuts can point at shortcuts, so the chain is followed until a real entry is
                // reached. linkedEntry records that the final object came from a shortcut.
                while (entry.IsShortcut)
                {
                    entry = ((ILFShortcut)entry).EntryReferenced;
                    linkedEntry = true;
                }

                //if the entry is a document then export the document
                if (entry.EntryType == Entry_Type.ETDocument)
                {
                    // The volume is tagged with the root entry's type, document or folder, taken
                    // after shortcuts are resolved.
                    volumeWriter.AdditionalProperty = LFEntryType.LFEntryTypeDocument.ToString();
                    ExportDocumentEntry((ILFDocument)entry);
                }

                //if the entry is a folder export the entire tree
                else if (entry.EntryType == Entry_Type.ETSubfolder
                    || entry.EntryType == Entry_Type.ETProject)
                {
                    volumeWriter.AdditionalProperty = LFEntryType.LFEntryTypeFolder.ToString();
                    ExportFolderEntry((ILFFolder)entry);
                }
            }
            finally
            {
                if (linkedEntry
                    && entry != null)
                {
                    // Only an entry reached by following a shortcut is released here, and the loop
                    // runs until its COM reference count reaches zero. An entry fetched directly
                    // by ID is just dropped, so its lifetime is left to the runtime.
                    do
                    {
                    } while (System.Runtime.InteropServices.Marshal.IsComObject(entry) && System.Runtime.InteropServices.Marshal.ReleaseComObject(entry) > 0);
                }
                else
                {
                    entry = null;
                }

                if (volumeWriter != null)
                {
                    volumeWriter.Dispose();
                    volumeWriter = null;
                }

                if (connection != null)
                {
                    // TerminateOnClose is set before Dispose so that disposing the connection also
                    // ends the repository session it opened.
                    connection.TerminateOnClose = true;
                }

                if (connection != null)
                {
                    connection.Dispose();
                }
            }
        }

        /// <summary>
        /// For use by derived classes to update the activity status bar.
        /// </summary>
        /// <param name="status">The entry being exported.</param>
        /// <param name="progress">The percent progress for exporting the current entry.</param>
        /// <param name="totalProgress">The percent progress for exporting the current document.</param>
        protected virtual void UpdateStatus(string status, int progress, int totalProgress)
        {
        }

        /// <summary>
        /// For use by derived classes to trace messages to wayback.
        /// </summary>
        /// <param name="message">The message to trace.</param>
        /// <param name="formatArgs">Arguments to replace in the format string.</param>
        protected virtual void TraceMessage(string message, params object[] formatArgs)
        {
        }

        /// <summary>
        /// Exports a document entry to the directory 
        /// </summary>
        /// <param name="document">The document to export.</param>
        private void ExportDocumentEntry(ILFDocument document)
        {
            //export the document with the name specified in the options. 
            WFVolumeCache volumeCache = ExportDocument(document, options.Name, string.Empty, destinationDirectory);
            if (options.ZipDocument)
            {
                ZipVolumeCache(volumeCache, destinationDirectory, options.Name, string.Empty);
            }
            // Checked after zipping, so a zip that ends up too big is also discarded and replaced
            // by a shortcut.
            if (volumeCache.IsSizeExceeded)
            {
                volumeCache.Clear();
                CreateShortcutForEntry((ILFEntry)document, options.Name, string.Empty, destinationDirectory, volumeCache, true, string.Empty);
            }
            // Commit runs on every path, so the document is written either as content, a zip, or a
            // shortcut.
            volumeCache.Commit();
        }

        /// <summary>
        /// Exports the document using the specified export style and export properties
        /// </summary>
        /// <param name="document">The document to export</param>
        /// <param name="name">The name of the document without the extension</param>
        /// <param name="relativePath">The optional relative path of the document in the volume</param>
        /// <param name="destinationDirectory">the destination file system directory</param>
        /// <returns>WFVolumeCache containing the exported document</returns>
        private WFVolumeCache ExportDocument(ILFDocument document, string name, string relativePath, string destinationDirectory)
        {
            WFVolumeCache documentCache = null;
            // Zipping always uses an unbounded cache, so nothing is turned into a shortcut while
            // the content is gathered. The size test only happens after the zip is built, in
            // ExportDocumentEntry. Otherwise the document size filter wins over the entry size
            // limit when both are on.
            if (options.ZipDocument || ((!options.UseDocumentSizeFilter) && (!options.LimitEntrySize)))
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
            //create a .lfe file instead of exporting the document 
            if (options.DocumentExportOption == DocumentExportStyle.Shortcut)
            {
                CreateShortcutForEntry((ILFEntry)document, name, relativePath, destinationDirectory, documentCache, false);
            }

                //export the document 
            else if (options.DocumentExportOption == DocumentExportStyle.Content)
            {
                //if no document content filters are specified use the default of exporting elect file of first
                //page image file
                bool useDefaults = !options.IncludeImages &&
                    !options.IncludeText &&
                    !options.IncludeEdocFile;

                // This also writes to the shared options. When none of the content flags are set,
                // every document in the run gets a PDF image. The shortcut extension later on is
                // also taken from ImageFormat.
                if (useDefaults)
                    options.ImageFormat = ImageExportFormat.Pdf;

                //Make sure that options are set correctly for export
                if (!options.ApplyAnnotations)
                {
                    //if annotations are not applied, then apply redactions as blackouts.
                    options.ApplyAnnotations = true;
                    // This writes to the shared options object, so every later document in the
                    // same export also sees ApplyAnnotations true with only Blackout selected.
                    options.AnnotationsToApply = AnnotationExportOptions.Blackout;
                }

                //if the edoc is present and linked to the document exports the edoc without the original file name.  
                ILFElectFile edoc = document.ElectFile;
                if (!edoc.IsEmpty)
                {
                    if (useDefaults || options.IncludeEdocFile)
                    {
                        // Clearing useDefaults once the electronic file has been chosen by default
                        // means the default PDF image below is skipped. A document with an
                        // electronic file then gets only that file.
                        useDefaults = false;
                        bool cacheTooBig = ExportElectFile(edoc, relativePath, name, destinationDirectory, documentCache);
                        // cacheTooBig covers a file rejected before it was written. IsSizeExceeded
                        // covers one that was added and pushed the cache over its limit. Either
                        // way, everything is discarded and replaced by a shortcut that carries the
                        // real extension.
                        if (cacheTooBig || documentCache.IsSizeExceeded)
                        {
                            documentCache.Clear();
                            CreateShortcutForEntry((ILFEntry)document, name, relativePath, destinationDirectory, documentCache, true, edoc.Extension);
                            return documentCache;
                        }
                    }
                }

                //if the document isn't too big export the document text with the annotations of the contents exported
                if (options.IncludeText)
                {
                    try
                    {
                        ExportTxtFile(document, name, relativePath, destinationDirectory, documentCache);
                    }
                    catch (Exception e)
                    {
                        WfLog.HandleActivityError(e);
                    }
                    // A failed text export is only logged. The document still goes on to the image
                    // step with whatever is already in its cache.
                    if (!options.ZipDocument && documentCache.IsSizeExceeded)
                    {
                        documentCache.Clear();
                        CreateShortcutForEntry((ILFEntry)document, name, relativePath, destinationDirectory, documentCache, true, string.Empty);
                        return documentCache;
                    }
                }

                //export an image
                if (options.IncludeImages ||
                    useDefaults)
                {
                    ExportImage(document, name, relativePath, destinationDirectory, documentCache);
                    if (!options.ZipDocument && documentCache.IsSizeExceeded)
                    {
                        documentCache.Clear();
                        string extension = GetImageFileExtension(options.ImageFormat);
                        CreateShortcutForEntry((ILFEntry)document, name, relativePath, destinationDirectory, documentCache, true, extension);
                        return documentCache;
                    }
                }
                // If no filter produced a file (no text, no images, an empty electronic file), the
                // document is still shown by a no-content shortcut. Tag is set only when real
                // content was added.
                if (documentCache.CacheFileCount == 0)
                {
                    AttachEntryNothingToExport((ILFEntry)document, name, relativePath, destinationDirectory, documentCache);
                    return documentCache;
                }
                else
                {
                    documentCache.Tag = (ILFEntry)document;
                }
            }

            return documentCache;
        }

        private bool ExportElectFile(ILFElectFile edoc, string relativePath, string name, string destinationDirectory, WFVolumeCache cache)
        {
            bool isTooBig = false;
            if (!cancelExport)
            {
                ILFElectFileReadStream read = edoc.ReadStream;
                long fileSize = read.DataLength;
                // When the folder is zipped, the per-file limit is ignored here. A too-large
                // result is caught later, when the whole zip is sized.
                isTooBig = !cache.CanIncludeFile(fileSize) && !options.ZipFolder;
                if (!isTooBig)
                {
                    // export the elect file
                    string actualEdocExtension = edoc.Extension;
                    // The stored extension may come without a dot, e.g. "pdf" becomes ".pdf". A
                    // null extension stays null, so the temp file name is only the GUID.
                    if (actualEdocExtension != null && !actualEdocExtension.StartsWith("."))
                    {
                        actualEdocExtension = "." + actualEdocExtension;
                    }
                    // Each temp file gets a new GUID name in the destination directory, so files
                    // from different entries cannot collide before the volume writer renames them.
                    string tempFileName = Guid.NewGuid() + actualEdocExtension;
                    string tempCacheFile = Path.Combine(destinationDirectory, tempFileName);
                    read.Export(tempCacheFile);
                    volumeWriter.AddFile(cache, tempCacheFile, WFVolumePathType.RelativeToDestination, relativePath, name, actualEdocExtension);
                }
            }
            return isTooBig;
        }

        /// <summary>
        /// Exports the image as text into directory into a file under the name
        /// </summary>
        /// <param name="document">The document whose text is to be exported</param>
        /// <param name="name">The name to call the file upon export</param>
        /// <param name="relativePath">The relative path of the file in the volume</param>
        /// <param name="destinationDirectory">The string containing the path of the directory the file is to be exported to</param>
        /// <param name="documentCache">The document's cache to add the file to</param>
        /// <returns>Whether exporting the file was successful or was canceled</returns>
        private bool ExportTxtFile(ILFDocument document, string name, string relativePath, string destinationDirectory, WFVolumeCache documentCache)
        {
            if (!cancelExport)
            {
                ILFDocumentPages pages = document.Pages;

                //Create a page filter to avoid exporting pages that are not on the filter
                PageFilter pageFilter = null;
                if (options.UsePageRangeFilter && !string.IsNullOrEmpty(options.PageRangeFilter))
                {
                    pageFilter = new PageFilter(options.PageRangeFilter);
                }

                //Mark pages that have text to be exported and also belong to the optional text page filter 
                for (int i = 1; i <= pages.Count; i++)
                {
                    // Pages are indexed from 1. A page is marked only when it passes the range
                    // filter and has text, so blank pages never reach the exporter.
                    if (pageFilter == null || pageFilter.IsInFilter(i))
                    {
                        ILFPage page = pages[i];
                        if (page.TextSize > 0)
                        {
                            pages.MarkPageByIndex(i);
                        }
                    }
                }


                //The pages must have text to export so there must be some marked pages at this point
                if (pages.MarkedPageCount > 0)
                {
                    DocumentExporter exporter = new DocumentExporterClass();

                    exporter.Format = Document_Format.DF_TXT;

                    exporter.AddSourcePages(pages);
                    exporter.Annotate = options.ApplyAnnotations &&
                        (options.AnnotationsToApply & AnnotationExportOptions.AsDisplayed) == AnnotationExportOptions.AsDisplayed;
                    exporter.BlackoutRedactions = options.ApplyAnnotations &&
                        (options.AnnotationsToApply & AnnotationExportOptions.Blackout) == AnnotationExportOptions.Blackout;
                    // Redactions are indicated only when annotations are drawn and not blacked
                    // out. With both AsDisplayed and Blackout set, blackout wins.
                    exporter.IndicateRedactions = (exporter.Annotate) && !exporter.BlackoutRedactions;

                    //create the export file 
                    string cacheTempDocumentName = Guid.NewGuid() + TxtExtension;
                    string tempCacheFile = Path.Combine(destinationDirectory, cacheTempDocumentName);

                    try
                    {
                        //export the document pages to a text file
                        exporter.ExportToFile(tempCacheFile);
                        volumeWriter.AddFile(documentCache, tempCacheFile, WFVolumePathType.RelativeToDestination, relativePath, name, TxtExtension);
                    }
                    catch (System.Runtime.InteropServices.COMException ex)
                    {
                        //if exception is ERR_NO_PAGES_TO_EXPORT don't throw
                        if (ex.ErrorCode != unchecked((int)0xFFFBF7C3))
                            throw;
                    }

                    //Abort if the text file made the cache larger than what's allowed
                    return (options.ZipDocument || !documentCache.IsSizeExceeded);
                }
            }
             
            return true;
        }

        /// <summary>
        /// Exports the image in the directory into a file under the name, using the image
        /// type specified. Currently, the options for image types are: Tiff, Jpeg, Png, and Pdf.
        /// </summary>
        /// <param name="document">The image whose text is to be exported</param>
        /// <param name="name">The name to call the file upon export</param>
        /// <param name="destinationDirectory">The string containing the path of the directory the file is to be exported to</param>
        /// <param name="documentCache">The document's cache to add the file to</param>
        /// <returns>Whether exporting the file was successful or was canceled</returns>
        private bool ExportImage(ILFDocument document, string name, string relativePath, string destinationDirectory, WFVolumeCache documentCache)
        {
            Document_Format? imageType = GetImageType(options.ImageFormat);
            string extension = GetImageFileExtension(options.ImageFormat);
            if (imageType == null)
                return ExportPDFFile(document, name, relativePath, extension, destinationDirectory, documentCache);

            return ExportImageFile(document, (Document_Format)imageType, name, relativePath, extension, destinationDirectory, documentCache);
        }

        private bool ExportPDFFile(ILFDocument document, string name, string relativePath, string extension, string destinationDirectory, WFVolumeCache documentCache)
        {
            if (!cancelExport)
            {
                //Create an ExportOptions object
                PdfExporter90.ExportOptions exportOptions = new PdfExporter90.ExportOptions();

				bool containsPages = true;
                if ((null != options))
                {
					// Filter pages based on the page range filter
					if (options.UsePageRangeFilter && !string.IsNullOrEmpty(options.PageRangeFilter))
					{
						//prefilter the pages to avoid items blank images as pages
						ILFDocumentPages pages = document.Pages;
						List<int> pagesToExport = new List<int>();
						PageFilter pageFilter = new PageFilter(options.PageRangeFilter);
						//Export the pages on the filter
						for (int i = 1; i <= pages.Count; i++)
						{
							if (pageFilter.IsInFilter(i))
							{
								ILFPage page = pages[i];
								if (page.ImageSize > 0)
									pagesToExport.Add(i);
							}
						}
						// With the range filter on, containsPages is false when no page in range
						// has an image. The method then returns false and adds no file.
						containsPages = pagesToExport.Count > 0;
						
						exportOptions.PagesToExport = pagesToExport;
					}
					else
					{
						//If pagerange is blank then prefitler the pages in case there are some blank pages
						ILFDocumentPageStats pageStats = document.PageStats;
						// Without a range filter, only the image count matters. A document with no
						// images at all exports no PDF.
						containsPages = pageStats.ImageCount > 0;
					}
					

					//Annotations / Redactions
					bool hasAnnotations = false;
					if ((options.ApplyAnnotations == true) &&
						(options.AnnotationsToApply & AnnotationExportOptions.AsDisplayed) == AnnotationExportOptions.AsDisplayed)
					{
						exportOptions.AnnotationOption = PdfExporter90.AnnotationOptions.AnnotationOptionsAll;
						hasAnnotations = true;
					}
					else
					{
						// This clears only the annotation layer bit and leaves the other layers
						// the exporter enables by default.
						exportOptions.Layers &= ~PdfExporter90.DocumentLayers.Annotations;
					}

					if ((options.ApplyAnnotations == true) &&
						(options.AnnotationsToApply & AnnotationExportOptions.Blackout) == AnnotationExportOptions.Blackout)
					{
						exportOptions.RedactionOption = PdfExporter90.RedactionOptions.RedactionOptionsBlackout;
					}
					else
					{
						//We must set the redaction option to mark
						//if we applied annotations because by setting the annotation option we
						//changed the redaction option too.  It may be that the case
						//that the there are no annotations but you should just do this stupid 
						//thing anyway.
						if (hasAnnotations)
						{
							// Setting AnnotationOption also changes RedactionOption, so Mark has
							// to be set again here. Otherwise the redaction handling chosen by the
							// annotation setting would be kept.
							exportOptions.RedactionOption = PdfExporter90.RedactionOptions.RedactionOptionsMark;
						}
						else
						{
							exportOptions.RedactionOption = PdfExporter90.RedactionOptions.RedactionOptionsNone;
						}
					}


					//Set the password if we're doing that

					if (options.UsePDFPassword &&
						null != options.PDFPassword)
					{
						PdfExporter90.EncryptionOptions encryptionOptions = new PdfExporter90.EncryptionOptions();

						// The stored password is decrypted only at the moment it is handed to the
						// exporter's encryption options.
						encryptionOptions.SetUserPassword(options.PDFPassword.Decrypt());

						exportOptions.SetEncryptionOptions(encryptionOptions);
					}
                }

				if (containsPages)
				{
					string tempCacheFile;
					string tempDocumentName = Guid.NewGuid() + extension;
					tempCacheFile = Path.Combine(destinationDirectory, tempDocumentName);

					//Specify a different temp file name 
					//which is important for doing multiple document exports concurrently
					string tempFile = System.IO.Path.GetTempFileName();
					exportOptions.TempFile = tempFile;

					//We need to explicitly request blank images if we need to support blank images
					//where there are no pages.
					exportOptions.CreateBlankImageOnEmptyPDF = true;

					//Create a PDF Exporter
					PdfExporter90.PdfExporter pdfExporter = new PdfExporter90.PdfExporter(exportOptions);

					try
					{

						//Call its export method
						pdfExporter.ExportPagesToFile(document, tempCacheFile);
					}
					finally
					{
						
						//cleanup the temp file if it got there
						try
						{
							//remove the temp file
							File.Delete(tempFile);
						}
						catch { }
					}
					// The PDF is added only if ExportPagesToFile did not throw. On failure, the
					// scratch file is still removed, but the exception goes to the caller.
					volumeWriter.AddFile(documentCache, tempCacheFile, WFVolumePathType.RelativeToDestination, relativePath, name, extension);
					return true;
				}
            }

            return false;

        }

		private bool ExportImageFile(ILFDocument document, Document_Format imageType, string name, string relativePath, string extension, string destinationDirectory, WFVolumeCache documentCache)
		{
			ILFDocumentPageStats pageStats = document.PageStats;
			ILFDocumentPages pages = document.Pages;

			// With no images, true is returned and no file is added. If nothing else was exported,
			// this leads to the no-content shortcut.
			if (pageStats.ImageCount == 0)
				return true;

			else if (imageType == DocumentProcessor90.Document_Format.DF_TIFF_G4 ||
				imageType == DocumentProcessor90.Document_Format.DF_TIFF ||
				pageStats.ImageCount == 1)
			{
				return ExportOneImageFile(pages, imageType, name, relativePath, extension, destinationDirectory, documentCache);
			}
			else
				return ExportMultiImageFiles(pages, imageType, name, relativePath, extension, destinationDirectory, documentCache);
		}


        /// <summary>
        /// Exports the image and saves it with the name under the format specifed into the 
        /// destination directory
        /// </summary>
        /// <param name="pages">The pages of the documents </param>
        /// <param name="imageType">The file format of the exported result</param>
        /// <param name="name">The name of the exported result</param>
        /// <param name="destinationDirectory">The directory containing the exported result</param>
        /// <returns>Whether exporting the file was successful or was canceled</returns>
        private bool ExportOneImageFile(ILFDocumentPages pages, Document_Format imageType, string name, string relativePath, string extension, string destinationDirectory, WFVolumeCache documentCache)
        {
            //Make sure wasn't canceled in the middle of exporting the attachments
            if (!cancelExport)
            {
                bool containsPages = true;
                if (options.UsePageRangeFilter && !string.IsNullOrEmpty(options.PageRangeFilter))
                {
                    PageFilter pageFilter = new PageFilter(options.PageRangeFilter);

                    //Unmark all pages and prefilter the pages to avoid
                    //items that are not on the filter and also items 
                    //that are blank images because DCE gets mad
                    //at that when there are other pages being exported
                    //to the image.
                    pages.UnmarkAllPages();
                    for (int i = 1; i <= pages.Count; i++)
                    {
                        if (pageFilter.IsInFilter(i))
                        {
                            ILFPage page = pages[i];
                            if (page.ImageSize > 0)
                            {
                                pages.MarkPageByIndex(i);
                            }
                        }
                    }

                    //The pages must not be empty to export
                    containsPages = pages.MarkedPageCount > 0;
                }

                if (containsPages)
                {

                    DocumentExporter exporter = new DocumentExporterClass();
                    exporter.AddSourcePages(pages);
                    exporter.Annotate = options.ApplyAnnotations &&
                         (options.AnnotationsToApply & AnnotationExportOptions.AsDisplayed) == AnnotationExportOptions.AsDisplayed;
                    exporter.BlackoutRedactions = options.ApplyAnnotations &&
                        (options.AnnotationsToApply & AnnotationExportOptions.Blackout) == AnnotationExportOptions.Blackout;
                    exporter.IndicateRedactions = (exporter.Annotate) && !exporter.BlackoutRedactions;
                    exporter.Format = imageType;

                    //export the image pages to the image type selected
                    string fileName = Guid.NewGuid().ToString() + extension;
                    string tempFileName = Path.Combine(destinationDirectory, fileName);
                    exporter.ExportToFile(tempFileName);
                    volumeWriter.AddFile(documentCache, tempFileName, WFVolumePathType.RelativeToDestination, relativePath, name, extension);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Exports the image and saves it with the name under the format specifed into the 
        /// destination directory
        /// </summary>
        /// <param name="pages">The pages of the document</param>
        /// <param name="imageType">The file format of the exported result</param>
        /// <param name="name">The name of the exported result</param>
        /// <param name="destinationDirectory">The directory containing the exported result</param>
        /// <returns>Whether exporting the file was successful or was canceled</returns>
        private bool ExportMultiImageFiles(ILFDocumentPages pages, Document_Format imageType, string name, string relativePath, string extension, string destinationDirectory, WFVolumeCache documentCache)
        {
            //Make sure wasn't canceled in the middle of exporting the attachments
            if (!cancelExport)
            {
                int pagesToExport = pages.Count;

                //Create a page filter if there is a page range filter
                PageFilter pageFilter = null;
                if (options.UsePageRangeFilter && !string.IsNullOrEmpty(options.PageRangeFilter))
                {
                    pageFilter = new PageFilter(options.PageRangeFilter);
                }

                string pageText = CommonWorkflowStrings.ObnevioPage;
                bool  exportedFile = false;
                int pageNumber = 1;

                // Looping stops as soon as the cache goes over its limit, unless the document is
                // being zipped. The caller then replaces the partial result with a shortcut.
                for (int i = 1; i <= pagesToExport && (options.ZipDocument || !documentCache.IsSizeExceeded); i++)
                {
                    //page number with the filter applied
                    if (pageFilter == null || pageFilter.IsInFilter(i))
                    {
                        ILFPage page = pages[i];
                        if (page.ImageSize > 0)
                        {
                            DocumentExporter exporter = new DocumentExporterClass();
                            // Exactly one page is marked per pass and all marks are cleared after
                            // the export, so each output file holds a single page.
                            pages.MarkPageByIndex(i);
                            exporter.AddSourcePages(pages);
                            exporter.Annotate = options.ApplyAnnotations &&
                                (options.AnnotationsToApply & AnnotationExportOptions.AsDisplayed) == AnnotationExportOptions.AsDisplayed;
                            exporter.BlackoutRedactions = options.ApplyAnnotations &&
                                (options.AnnotationsToApply & AnnotationExportOptions.Blackout) == AnnotationExportOptions.Blackout;
                            exporter.IndicateRedactions = (exporter.Annotate) && !exporter.BlackoutRedactions;
                            exporter.Format = imageType;

                            //export the image page to the image type selected 
                            string name2 = string.Format("{0}, {1} {2}", name, pageText, pageNumber++);
                            string fileName = Guid.NewGuid().ToString() + extension;
                            string tempFileName = Path.Combine(destinationDirectory, fileName);
                            exporter.ExportToFile(tempFileName);
                            volumeWriter.AddFile(documentCache, tempFileName, WFVolumePathType.RelativeToDestination, relativePath, name2, extension);
                            pages.UnmarkAllPages();

                            exportedFile = true;
                        }
                    }
                }
                return exportedFile;
            }

            //canceled so return
            return false;
        }

        /// <summary>
        /// Exports a folder entry to the directory 
        /// </summary>
        /// <param name="folder">The folder to export.</param>
        private void ExportFolderEntry(ILFFolder folder)
        {
            WFVolumeCache folderCache = null;
            // Folders use only the entry size limit. The document size filter is applied per
            // document inside ExportDocument.
            if (options.LimitEntrySize)
            {
                folderCache = volumeWriter.CreateVolumeCache(options.EntrySizeLimit);
            }
            else
            {
                folderCache = volumeWriter.CreateVolumeCache();
            }
            if (options.FolderExportOption == FolderExportStyle.Shortcut)
            {
                CreateShortcutForEntry((ILFEntry)folder, options.Name, string.Empty, destinationDirectory, folderCache, false);
            }
            else
            {
                //export the folder contents with the name specified in the options. 
                ExportFolder(folder, string.Empty, options.Name, folderCache);
            }
            if (options.ZipFolder)
            {
                ZipVolumeCache(folderCache, destinationDirectory, options.Name, string.Empty);
            }
            // The folder result is sized after optional zipping. If it is over the limit, the
            // whole folder becomes a single shortcut.
            if (folderCache.IsSizeExceeded)
            {
                folderCache.Clear();
                CreateShortcutForEntry((ILFEntry)folder, options.Name, string.Empty, destinationDirectory, folderCache, true, string.Empty);
            }
            folderCache.Commit();
        }

        /// <summary>
        /// Exports folder to the folder's exported directory
        /// </summary>
        /// <param name="folder">The folder to export</param>
        /// <param name="name">The name to call the folder when exported</param>
        /// <param name="relativePath">The relative path of the folder's parent in the volume.</param>
        /// <param name="cache">The cache to add the exported entries to.</param>
        private void ExportFolder(ILFFolder folder, string relativePath, string name, WFVolumeCache cache)
        {
            LFEntryListingParams entryListProps = new LFEntryListingParamsClass();
            LFEntryListing entryListing = folder.GetEntryListing(entryListProps, 2);
            ILFDatabase database = folder.Database;

            // relativePath now includes this folder, e.g. "" plus "A" gives "A", and a child "B"
            // gives "A\B". Children and recursive calls build on it.
            relativePath = Path.Combine(relativePath, name);

            // The listing is walked from row 1. It stops on cancel or, unless zipping the folder,
            // once the folder cache is over its limit.
            for (int i = 1; i <= entryListing.RowCount && !cancelExport && (options.ZipFolder || !cache.IsSizeExceeded); i++)
            {
                //The entry id
                int entryID = (int)entryListing.get_DatumByColType(i, Column_Type.COLUMN_TYPE_ID);

                //The entry object
                ILFEntry entry = database.GetEntryByID(entryID);
                // Only shortcuts to documents are followed. Other shortcuts keep the shortcut
                // type, so neither the document nor the subfolder branch below handles them.
                if (entry.IsShortcut)
                {
                    ILFShortcut shortcut = (ILFShortcut)entry;
                    if (shortcut.EntryReferencedType == Entry_Type.ETDocument)
                    {
                        entry = shortcut.EntryReferenced;
                    }
                }

                string entryName = entry.Name;

                //if it's a document export the document 
                if (entry.EntryType == Entry_Type.ETDocument)
                {
                    FilterHelper Regfilter;

                    //include filter
                    if (options.UseIncludeFilter &&
                        !String.IsNullOrEmpty(options.IncludeFilter))
                    {
                        Regfilter = new FilterHelper(options.IncludeFilter);
                        // Include and exclude filters match only the entry name, and they apply
                        // only to documents. Subfolders are always walked when recursion is on.
                        if (!Regfilter.MatchesFilter(entryName))
                        {
                            continue;
                        }
                    }

                    //exclude filter
                    if (options.UseExcludeFilter &&
                        !String.IsNullOrEmpty(options.ExcludeFilter))
                    {
                        Regfilter = new FilterHelper(options.ExcludeFilter);
                        if (Regfilter.MatchesFilter(entryName))
                        {
                            continue;
                        }
                    }

                    //document type filter
                    if (options.UseDocumentTypeFilter)
                    {
                        // Bit 16 of the entry flags marks a document that has an electronic file.
                        // A document passes RequireElectronicFile only when the bit is set, and
                        // RequireScannedFile only when it is clear.
                        bool electFile = ((entry.Flags & EdocFlag) == EdocFlag);
                        if ((options.DocumentTypeFilter == DocumentExportType.RequireElectronicFile && !electFile) ||
                            (options.DocumentTypeFilter == DocumentExportType.RequireScannedFile && electFile != false))
                        {
                            continue;
                        }
                    }

                    //add a document to the exported folder 
                    WFVolumeCache documentCache = ExportDocument((ILFDocument)entry, entryName, relativePath, destinationDirectory);
                    // Tag is set to the entry for every document, including one already turned
                    // into a shortcut or a no-content shortcut.
                    documentCache.Tag = entry;
                    if (options.ZipDocument)
                    {
                        ZipVolumeCache(documentCache, destinationDirectory, entryName, relativePath);
                    }
                    if (documentCache.Tag != null)
                    {
                        // A document that fits its own cache is still replaced by a shortcut if
                        // its size would push the folder cache over the folder limit.
                        if (documentCache.IsSizeExceeded || !cache.CanIncludeFile(documentCache.CacheSize))
                        {
                            documentCache.Clear();
                            CreateShortcutForEntry(entry, entryName, relativePath, destinationDirectory, documentCache, true, string.Empty);
                            // A null Tag marks this sub-cache as a size-triggered shortcut rather
                            // than exported content.
                            documentCache.Tag = null;
                        }
                    }
                    cache.AddSubCache(documentCache);
                }

                if (options.FolderExportOption == FolderExportStyle.ContentsRecursive && options.IncludeSubfolders &&
                    entry.EntryType == Entry_Type.ETSubfolder)
                {
                    // The recursive call gets the path that already includes this folder, and
                    // appends the subfolder name itself.
                    ExportFolder((ILFFolder)entry, relativePath, entryName, cache);
                }
            }
        }

        /// <summary>
        /// Export a lfe file with an attachment.
        /// </summary>
        /// <param name="entry">The entry to export.</param>
        /// <param name="name">The name of the .lfe file.</param>
        /// <param name="directory">The directory to export the .lfe to.</param>
        private void AttachEntryNothingToExport(ILFEntry entry, string name, string relativePath, string directory, WFVolumeCache cache)
        {
            //exit if we are suppose to cancel
            if (cancelExport)
            {
                return;
            }

            // The .lfe file is written to the object's destination directory, not the directory
            // argument.
            FileInfo lfeFile = CreateLFEFile(entry, destinationDirectory);

            List<string> lfeAttributes = new List<string>();
            lfeAttributes.Add(WFVolumeFile.NoContentAttribute);
            // Attributes are a flat list of name and value pairs. The order must stay name, then
            // value, because SetAttachAttrToFalse reads them two at a time.
            lfeAttributes.Add(true.ToString().ToLowerInvariant());
            lfeAttributes.Add(WFVolumeFile.AttachAttribute);
            lfeAttributes.Add(this.options.NoContentShortcuts.ToString().ToLowerInvariant());
            lfeAttributes.Add(WFVolumeFile.ActualExtAttribute);
            // An empty actual extension is still written, so the attribute is present even though
            // there is no content extension.
            lfeAttributes.Add(string.Empty);

            volumeWriter.AddFile(cache, lfeFile, relativePath, name, ".lfe", lfeAttributes.ToArray());
        }

        private void CreateShortcutForEntry(ILFEntry entry, string name, string relativePath, string destinationDirectory, WFVolumeCache cache, bool wasTooBig)
        {
            this.CreateShortcutForEntry(entry, name, relativePath, destinationDirectory, cache, wasTooBig, null);
        }

        /// <summary>
        /// Export a lfe file
        /// </summary>
        /// <param name="name">The name of the .lfe file</param>
        /// <param name="destinationDirectory">The directory to export the .lfe to</param>
        /// <param name="wasTooBig">True if the corresponding entry was not exported since it exceeded a size filter</param>
        private void CreateShortcutForEntry(ILFEntry entry, string name, string relativePath, string destinationDirectory, WFVolumeCache cache, bool wasTooBig, string actualExtension)
        {
            if (!cancelExport)
            {
                FileInfo lfeFile = CreateLFEFile(entry, destinationDirectory);

                List<string> lfeAttributes = new List<string>();

                lfeAttributes.Add(WFVolumeFile.BigAttribute);
                lfeAttributes.Add(wasTooBig.ToString().ToLowerInvariant());
                lfeAttributes.Add(WFVolumeFile.AttachAttribute);
                bool attachLFE = true;
                if (wasTooBig)
                {
                    // For size-triggered shortcuts, ReplaceBigEntriesWithShortcut decides whether
                    // the .lfe is attached. A plain shortcut export always attaches it.
                    attachLFE = this.options.ReplaceBigEntriesWithShortcut;
                }
                lfeAttributes.Add(attachLFE.ToString().ToLowerInvariant());
                // A null actualExtension leaves out the attribute entirely. An empty string writes
                // it with an empty value.
                if (actualExtension != null)
                {
                    lfeAttributes.Add(WFVolumeFile.ActualExtAttribute);
                    lfeAttributes.Add(actualExtension);
                }

                volumeWriter.AddFile(cache, lfeFile, relativePath, name, ".lfe", lfeAttributes.ToArray());
            }
        }

        /// <summary>
        /// Creates a file in the specified file directory.  When exported the file name will include the specified destination directory
        /// </summary>
        /// <param name="entry">The entry to create a file for.</param>
        /// <param name="destinationDirectory">The file system location to create the file in</param>
        /// <returns>A FileInfo object for the created .lfe</returns>
        private static FileInfo CreateLFEFile(ILFEntry entry, string destinationDirectory)
        {
            // Every .lfe gets a new GUID name, so several shortcuts to the same entry never
            // overwrite each other.
            string fileName = Path.Combine(destinationDirectory, Guid.NewGuid() + ".lfe");
            FileInfo file = new FileInfo(fileName);
            int entryID = entry.ID;
            string repositoryName = entry.Database.Name;

            // OpenWrite does not truncate, but the new GUID name means the file is always new
            // here.
            using (Stream stream = file.OpenWrite())
            {
                // specify formatting settings for the .lfe file XML
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Encoding = System.Text.Encoding.UTF8;
                settings.Indent = true;

                // By default, XmlWriter will check for InvalidChars, but it's debatable which higher 
                // byte values are valid. Before the change, they were only checking for 0x00,0x1f
                // which is probably the desired behavior.
                settings.CheckCharacters = false;

                using (XmlWriter writer = XmlWriter.Create(stream, settings))
                {
                    writer.WriteStartDocument();

                    // The shortcut holds only the repository name and the entry ID. Opening it
                    // depends on resolving that ID in a repository of that name.
                    writer.WriteStartElement("obnevio");
                    writer.WriteStartElement("repository");
                    writer.WriteAttributeString("name", repositoryName);
                    writer.WriteStartElement("entry");
                    writer.WriteAttributeString("id", entryID.ToString());
                    writer.WriteEndElement();//entry
                    writer.WriteEndElement();//repository
                    writer.WriteEndElement();//obnevio

                    writer.WriteEndDocument();
                }
            }

            return file;
        }

        private string GetImageFileExtension(ImageExportFormat type)
        {
            string filetype = string.Empty;
            switch (type)
            {
                case ImageExportFormat.Png:
                    filetype = ".png";
                    break;
                case ImageExportFormat.Jpeg:
                    filetype = ".jpg";
                    break;
                case ImageExportFormat.Tiff:
                case ImageExportFormat.MultiPageTiff:
                    filetype = ".tif";
                    break;
                default:
                    // Pdf and any unlisted format both map to ".pdf", matching GetImageType
                    // returning null for them.
                    filetype = ".pdf";
                    break;
            }

            return filetype;
        }

        private Document_Format? GetImageType(ImageExportFormat type)
        {
            switch (type)
            {
                case ImageExportFormat.Jpeg:
                    return Document_Format.DF_Jpeg;
                case ImageExportFormat.Tiff:
                    // Tiff maps to the G4 variant and MultiPageTiff to the plain one. Both are
                    // written as one multi-page file by ExportImageFile.
                    return Document_Format.DF_TIFF_G4;
                case ImageExportFormat.MultiPageTiff:
                    return Document_Format.DF_TIFF;
                case ImageExportFormat.Png:
                    return Document_Format.DF_PNG;
                case ImageExportFormat.Pdf:
                    return null;
                default:
                    return null;
            }
        }

        private void ZipVolumeCache(WFVolumeCache cache, string directory, string name, string path)
        {
            string cacheTempZipFile = Guid.NewGuid().ToString() + ".zip";
            string tempCacheZipFile = Path.Combine(directory, cacheTempZipFile);
            List<WFVolumeFile> filesToKeep = new List<WFVolumeFile>();
            using (ZipFileBuilder builder = new ZipFileBuilder(tempCacheZipFile))
            {
                // Add the root cache
                ZipCache(cache, builder, filesToKeep);
                // Add the children caches
                foreach (WFVolumeCache subCache in cache.SubCaches)
                {
                    ZipCache(subCache, builder, filesToKeep);
                }
            }
            // After zipping, the cache is cleared except for the shortcut and no-content files
            // collected in filesToKeep. The zip is then added as the cache's single content file.
            cache.Clear(filesToKeep);
            // The zip is placed at the given path under the entry's name, so a zipped document or
            // folder takes the place of its content files.
            volumeWriter.AddFile(cache, tempCacheZipFile, WFVolumePathType.RelativeToDestination, path, name, ".zip");
        }

        private static void ZipCache(WFVolumeCache cache, ZipFileBuilder builder, List<WFVolumeFile> filesToKeep)
        {
            foreach (WFVolumeFile file in cache.VolumeFiles)
            {
                try
                {
                    string attrFlag = file.GetAttributeValue(WFVolumeFile.BigAttribute);
                    bool bigFile = string.Equals(attrFlag, "true", StringComparison.OrdinalIgnoreCase);
                    attrFlag = file.GetAttributeValue(WFVolumeFile.NoContentAttribute);
                    bool noContent = string.Equals(attrFlag, "true", StringComparison.OrdinalIgnoreCase);
                    attrFlag = file.GetAttributeValue(WFVolumeFile.AttachAttribute);
                    bool attach = string.Equals(attrFlag, "true", StringComparison.OrdinalIgnoreCase);
                    
                    // Add the extension manually since we passed in the actual extension
                    // as an attribute in some cases
                    string name = file.Name;
                    // Cached names may not carry the extension, since the actual extension was
                    // sometimes passed as an attribute. For example, "Report" with ".pdf" becomes
                    // "Report.pdf" inside the zip.
                    if (name != null && !name.EndsWith(file.Extension))
                    {
                        name += file.Extension;
                    }

                    // Shortcut and no-content entries are always kept outside the zip. If they are
                    // also marked for attachment, a copy goes into the zip, and attach is turned
                    // off so the kept copy is not attached a second time.
                    if (bigFile || noContent)
                    {
                        if (attach)
                        {
                            builder.AddFile(file.File, file.RelativePath, name);
                            SetAttachAttrToFalse(file.Attributes);
                        }
                        filesToKeep.Add(file);
                    }
                    else
                    {
                        builder.AddFile(file.File, file.RelativePath, name);
                    }
                }
                catch (Exception ex)
                {
                    // A file that throws here is logged and skipped. If it throws before being
                    // added to filesToKeep, the Clear that follows removes it from the cache.
                    ExceptionHandler.DiagnosticException(ex);
                }
            }           
        }

        private static void SetAttachAttrToFalse(string[] attributes)
        {
            // Attributes are walked as pairs, so only even indexes are names. The bound of
            // Length-1 keeps an odd trailing name from reading past the end.
            for (int i = 0; i < attributes.Length-1; i += 2)
            {
                if (attributes[i] == WFVolumeFile.AttachAttribute)
                {
                    attributes[i+1] = false.ToString().ToLowerInvariant();
                    return;
                }
            }
        }
    }
}
