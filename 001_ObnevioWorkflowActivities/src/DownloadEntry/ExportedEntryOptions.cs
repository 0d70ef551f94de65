/*
 * Holds the settings for exporting one entry. Most on/off choices are bits in a single
 * ExportedEntryFlags field, exposed as boolean properties through HasFlag and SetFlag; strings,
 * sizes, enums, the PDF password and the watermark settings have their own fields. Two XML layouts
 * are supported: WriteXml and ReadXml use an "Options" element with one child per property, while
 * SaveOptions and LoadOptions use an "EntryOptions" element that stores every flag bit in one
 * Flags child. Each reader takes children in the exact order its writer emits them and checks
 * names only for a few optional elements, so a change to one side's order must be repeated on the
 * other. Equals compares every stored setting, and Clone gives the copy its own password and
 * watermark objects.
 */
using System;
using System.Xml;
using System.IO;
using System.Security.Cryptography;
using Obnevio.ComponentModel;
using Obnevio.Serialization;

using Obnevio.Workflow.Activities.DownloadEntry;

namespace Obnevio.Workflow.Activities.DownloadEntry
{
    /// <summary>
    /// Xml version of export property.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class ExportedEntryOptions : ICloneable, ILfSerializable, IEquatable<ExportedEntryOptions>
    {
        /// <summary>
        /// The options XML element name.
        /// </summary>
        public const string XmlElementName = "Options";

        /// <summary>
        /// The export options XML element name.
        /// </summary>
        public const string OptionsElementName = "EntryOptions";

        /// <summary>
        /// Element names used by both XML layouts for the trailing optional elements, so that each
        /// writer and reader refers to the same spelling. The readers compare them with a
        /// case-sensitive ==.
        /// </summary>
        private const string XmlElementDefaultWatermark = "DefaultWatermark";
        private const string XmlElementCustomizeWatermark = "CustomizeWatermark";
        private const string XmlElementUsePdfSuperCompression = "PdfSuperCompression";

        /// <summary>
        /// Written as the Version attribute of the EntryOptions element by SaveOptions.
        /// </summary>
        private const int XmlVersion = 0;

        #region Member

        /// <summary>
        /// Starts as the token string built in the constructor, not as null. Read and written by
        /// both XML layouts and compared ordinally in Equals.
        /// </summary>
        private string name;
        private string volumeFileName = String.Empty;
        private DocumentExportStyle documentExportStyle;
        private FolderExportStyle folderExportStyle;
        private ImageExportFormat imageFormat;
        /// <summary>
        /// The default selects redactions only. It is stored separately from the ApplyAnnotations
        /// flag, which decides whether annotations are applied at all.
        /// </summary>
        private AnnotationExportOptions annotationsToApply = AnnotationExportOptions.Redactions;
        /// <summary>
        /// A null value means no password object. WriteXml then omits the PdfPassword elements,
        /// SaveOptions writes an empty Password element, and Equals treats two null passwords as
        /// equal.
        /// </summary>
        private Obnevio.SecureString pdfPassword = null;

        private string includeFilter = String.Empty;
        /// <summary>
        /// This is the only watermark choice kept in its own field rather than in flags. The Flags
        /// element written by SaveOptions therefore does not carry it, and it has its own
        /// CustomizeWatermark element.
        /// </summary>
        private bool includeCustomizeWaterMark = false;
        private int documentSizeFilter = 51200;

        private string outputPath = String.Empty;
        private string excludeFilter = String.Empty;
        private DocumentExportType documentTypeFilter;
        private string pageRangeFilter = String.Empty;
        /// <summary>
        /// Backs every flag-based boolean property. A new instance starts with IncludeImages,
        /// ApplyAnnotations and IncludeEdocFile set, so FlagIsNone is false until those bits are
        /// cleared.
        /// </summary>
        private ExportedEntryFlags flags = ExportedEntryFlags.IncludeImages | ExportedEntryFlags.ApplyAnnotations | ExportedEntryFlags.IncludeEdocFile;

        /// <summary>
        /// Created eagerly because WriteXml, SaveOptions and Equals call methods on this object
        /// without a null check. The read methods also fill this existing instance rather than
        /// creating a new one.
        /// </summary>
        private WatermarkExportOptions watermarkExportProperty = new WatermarkExportOptions();
        /// <summary>
        /// This value is independent of the LimitEntrySize flag. The number is stored and
        /// serialized whether or not the flag is set.
        /// </summary>
        private int entrySizeLimit = 51200;

        #endregion

        /// <summary>
        /// Create an instance for ExportedEntryOptions.
        /// </summary>
        public ExportedEntryOptions()
        {
            // Sets the default name to the token string produced from the attached-entry-name
            // token. Both XML readers overwrite it with the Name element.
            name = Obnevio.TokenParser.CreateToken(Obnevio.Workflow.CommonWorkflowTokens.AttachedEntryNameToken);
        }

        /// <summary>
        /// Get or set file name.
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Gets or sets the client computer filename of the PDF being exported.
        /// </summary>
        public string VolumeFile
        {
            get { return volumeFileName; }
            set { volumeFileName = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether RenderAnnotationsAsImage.
        /// </summary>
        public bool RenderAnnotationsAsImage
        {
            get
            {
                // Stored as a flag bit, but WriteXml writes it as an attribute of the Options
                // element rather than as a child element.
                return HasFlag(ExportedEntryFlags.RenderAnnotationsAsImage);
            }
            set
            {
                SetFlag(ExportedEntryFlags.RenderAnnotationsAsImage, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether LimitEntrySize.
        /// </summary>
        public bool LimitEntrySize
        {
            get
            {
                // Only the on/off switch lives in flags; the limit itself is held in
                // entrySizeLimit.
                return HasFlag(ExportedEntryFlags.LimitEntrySize);
            }

            set
            {
                SetFlag(ExportedEntryFlags.LimitEntrySize, value);
            }
        }
        /// <summary>
        /// Get or set entry size limit.
        /// </summary>
        public int EntrySizeLimit
        {
            get { return entrySizeLimit; }
            set { entrySizeLimit = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether ReplaceBigEntriesWithShortcut.
        /// </summary>
        public bool ReplaceBigEntriesWithShortcut
        {
            get
            {
                return HasFlag(ExportedEntryFlags.ReplaceWithShortcut);
            }

            set
            {
                SetFlag(ExportedEntryFlags.ReplaceWithShortcut, value);
            }
        }

        /// <summary>
        /// Gets or sets option for exporting document.
        /// </summary>
        public DocumentExportStyle DocumentExportOption
        {
            get
            {
                return documentExportStyle;
            }

            set
            {
                documentExportStyle = value;
            }
        }

        /// <summary>
        /// Gets or sets option for exporting folder.
        /// </summary>
        public FolderExportStyle FolderExportOption
        {
            get
            {
                return folderExportStyle;
            }

            set
            {
                folderExportStyle = value;
            }
        }

        /// <summary>
        /// Gets or sets value for ziping folder.
        /// </summary>
        public bool ZipFolder
        {
            get
            {
                return HasFlag(ExportedEntryFlags.ZipFolder);
            }

            set
            {
                SetFlag(ExportedEntryFlags.ZipFolder, value);
            }
        }

        /// <summary>
        /// Gets or sets value for including images.
        /// </summary>
        public bool IncludeImages
        {
            get
            {
                return HasFlag(ExportedEntryFlags.IncludeImages);
            }

            set
            {
                SetFlag(ExportedEntryFlags.IncludeImages, value);
            }
        }

        /// <summary>
        /// Gets or sets format for exporting images.
        /// </summary>
        public ImageExportFormat ImageFormat
        {
            get
            {
                return imageFormat;
            }

            set
            {
                imageFormat = value;
            }
        }

        /// <summary>
        /// Gets or sets annotations to apply.
        /// </summary>
        public AnnotationExportOptions AnnotationsToApply
        {
            get
            {
                return annotationsToApply;
            }

            set
            {
                annotationsToApply = value;
            }
        }

        /// <summary>
        /// Gets or sets value for applying annotations.
        /// </summary>
        public bool ApplyAnnotations
        {
            get
            {
                return HasFlag(ExportedEntryFlags.ApplyAnnotations);
            }

            set
            {
                SetFlag(ExportedEntryFlags.ApplyAnnotations, value);
            }
        }

        /// <summary>
        /// Gets or sets value for using PDF password.
        /// </summary>
        public bool UsePDFPassword
        {
            get
            {
                // The getter and setter map onto the EncrytPDF bit. That bit is independent of
                // whether pdfPassword holds a value, so each can be set without the other.
                return HasFlag(ExportedEntryFlags.EncrytPDF);
            }

            set
            {
                SetFlag(ExportedEntryFlags.EncrytPDF, value);
            }
        }

        /// <summary>
        /// Gets or sets password for PDF.
        /// </summary>
        public Obnevio.SecureString PDFPassword
        {
            get
            {
                return pdfPassword;
            }

            set
            {
                pdfPassword = value;
            }
        }

        /// <summary>
        /// Get or set the cipher of pdf password
        /// </summary>
        public string PDFPasswordCipher
        {
            get
            {
                // Returns null when there is no password object, so callers get null rather than
                // an exception.
                if (this.pdfPassword == null)
                {
                    return null;
                }
                return this.pdfPassword.Cipher;
            }
            set
            {
                // A null or empty cipher leaves the current password unchanged. It does not clear
                // the password, so setting "" keeps any password already set.
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }
                // Replaces the password with a new SecureString built from the cipher text. Any
                // previous password object is discarded, not updated.
                this.pdfPassword = new SecureString(value, true);
            }
        }

        /// <summary>
        /// Gets or sets value for including text.
        /// </summary>
        public bool IncludeText
        {
            get
            {
                return HasFlag(ExportedEntryFlags.IncludeText);
            }

            set
            {
                SetFlag(ExportedEntryFlags.IncludeText, value);
            }
        }

        /// <summary>
        /// Gets or sets value for including edoc.
        /// </summary>
        public bool IncludeEdocFile
        {
            get
            {
                return HasFlag(ExportedEntryFlags.IncludeEdocFile);
            }

            set
            {
                SetFlag(ExportedEntryFlags.IncludeEdocFile, value);
            }
        }

        /// <summary>
        /// Gets or sets value for using document type filter.
        /// </summary>
        public bool UseDocumentTypeFilter
        {
            get
            {
                return HasFlag(ExportedEntryFlags.FilterType);
            }

            set
            {
                SetFlag(ExportedEntryFlags.FilterType, value);
            }
        }

        /// <summary>
        /// Gets or sets document type filter.
        /// </summary>
        public DocumentExportType DocumentTypeFilter
        {
            get
            {
                return documentTypeFilter;
            }

            set
            {
                documentTypeFilter = value;
            }
        }

        /// <summary>
        /// Gets or sets value if use including export.
        /// </summary>
        public bool UseIncludeFilter
        {
            get
            {
                return HasFlag(ExportedEntryFlags.UseIncludeFilter);
            }

            set
            {
                SetFlag(ExportedEntryFlags.UseIncludeFilter, value);
            }
        }

        /// <summary>
        /// Gets or sets value for includeFilter string.
        /// </summary>
        public string IncludeFilter
        {
            get
            {
                return includeFilter;
            }

            set
            {
                includeFilter = value;
            }
        }

        /// <summary>
        /// Gets or sets value to use excluding option for exporting.
        /// </summary>
        public bool UseExcludeFilter
        {
            get
            {
                return HasFlag(ExportedEntryFlags.UseExcludeFilter);
            }

            set
            {
                SetFlag(ExportedEntryFlags.UseExcludeFilter, value);
            }
        }

        /// <summary>
        /// Gets or sets value for excludeFilter string.
        /// </summary>
        public string ExcludeFilter
        {
            get
            {
                return excludeFilter;
            }

            set
            {
                excludeFilter = value;
            }
        }

        /// <summary>
        /// Gets or sets value fro including subfolders.
        /// </summary>
        public bool IncludeSubfolders
        {
            get
            {
                return HasFlag(ExportedEntryFlags.IncludeSubfolders);
            }

            set
            {
                SetFlag(ExportedEntryFlags.IncludeSubfolders, value);
            }
        }

        /// <summary>
        /// Gets or sets value for zipping document.
        /// </summary>
        public bool ZipDocument
        {
            get
            {
                return HasFlag(ExportedEntryFlags.ZipDocument);
            }

            set
            {
                SetFlag(ExportedEntryFlags.ZipDocument, value);
            }
        }

        /// <summary>
        /// Gets or sets value for using page range filters.
        /// </summary>
        public bool UsePageRangeFilter
        {
            get
            {
                return HasFlag(ExportedEntryFlags.UsePageRangeFilter);
            }

            set
            {
                SetFlag(ExportedEntryFlags.UsePageRangeFilter, value);
            }
        }

        /// <summary>
        /// Gets or sets value for page range filter string.
        /// </summary>
        public string PageRangeFilter
        {
            get
            {
                return pageRangeFilter;
            }

            set
            {
                pageRangeFilter = value;
            }
        }

        /// <summary>
        /// Gets or sets value for using document size filter.
        /// </summary>
        public bool UseDocumentSizeFilter
        {
            get
            {
                return HasFlag(ExportedEntryFlags.UseDocSizeFilter);
            }

            set
            {
                SetFlag(ExportedEntryFlags.UseDocSizeFilter, value);
            }
        }

        /// <summary>
        /// Gets or sets value for document size filter.
        /// </summary>
        public int DocumentSizeFilter
        {
            get
            {
                return documentSizeFilter;
            }

            set
            {
                documentSizeFilter = value;
            }
        }

        /// <summary>
        /// Gets or sets value for exporting with shortcuts.
        /// </summary>
        public bool NoContentShortcuts
        {
            get
            {
                return HasFlag(ExportedEntryFlags.NoContentWithShortcut);
            }

            set
            {
                SetFlag(ExportedEntryFlags.NoContentWithShortcut, value);
            }
        }

        /// <summary>
        /// Gets or sets value for folder path.
        /// </summary>
        public string OutputPath
        {
            get
            {
                return outputPath;
            }

            set
            {
                outputPath = value;
            }
        }

        /// <summary>
        /// Gets or sets include default watermark option.
        /// </summary>
        public bool IncludeDefaultWaterMark
        {
            get
            {
                return HasFlag(ExportedEntryFlags.DefaultWaterMark);
            }

            set
            {
                SetFlag(ExportedEntryFlags.DefaultWaterMark, value);
            }
        }

        /// <summary>
        /// Gets or sets value for use customize watermarks.
        /// </summary>
        public bool IncludeCustomizeWaterMark
        {
            get
            {
                // Backed by the separate includeCustomizeWaterMark field, unlike the neighbouring
                // watermark and compression options, which are flag bits.
                return includeCustomizeWaterMark;
            }

            set
            {
                includeCustomizeWaterMark = value;
            }
        }

        /// <summary>
        /// Gets or sets WatermarkExportProperty.
        /// </summary>
        public WatermarkExportOptions WatermarkExportProperty
        {
            get
            {
                return watermarkExportProperty;
            }

            set
            {
                watermarkExportProperty = value;
            }
        }

        /// <summary>
        /// Gets or sets value for using Pdf Super Compression.
        /// </summary>
        public bool UsePdfSuperCompression
        {
            get
            {
                // Stored in flags, so SaveOptions persists it twice: inside the Flags element and
                // in its own PdfSuperCompression element.
                return HasFlag(ExportedEntryFlags.PdfSuperCompression);
            }

            set
            {
                SetFlag(ExportedEntryFlags.PdfSuperCompression, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether FlagIsNone.
        /// </summary>
        public bool FlagIsNone
        {
            // True only when every bit is cleared, for example after SetFlagNone. A freshly
            // constructed object returns false because of its three default bits.
            get { return flags == ExportedEntryFlags.None; }
        }

        #region Public Functions

        /// <summary>
        /// Creates a deep-copy clone of this property. This is an explicit implementation, and is the same as calling the Clone method.
        /// </summary>
        /// <returns>A copy of the property.</returns>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// Determines whether the specified ExportedEntryOptions is equal to the current ExportedEntryOptions.
        /// </summary>
        /// <param name="other">The ExportedEntryOptions to compare with the current ExportedEntryOptions.</param>
        /// <returns>True if the specified ExportedEntryOptions is equal to the current ExportedEntryOptions; false otherwise.</returns>
        public bool Equals(ExportedEntryOptions other)
        {
            if (other == null)
            {
                return false;
            }

            // Comparing the whole flags value first settles every flag-based boolean property at
            // once, so a difference in any of them ends the check here.
            if (flags != other.flags)
            {
                return false;
            }

            // The static String.Equals compares ordinally and treats two null strings as equal, so
            // null names do not throw.
            if (!String.Equals(name, other.name))
            {
                return false;
            }

            if (entrySizeLimit != other.entrySizeLimit ||
                documentSizeFilter != other.documentSizeFilter)
            {
                return false;
            }

            if (documentExportStyle != other.documentExportStyle ||
                folderExportStyle != other.folderExportStyle)
            {
                return false;
            }

            if (imageFormat != other.imageFormat ||
                annotationsToApply != other.annotationsToApply)
            {
                return false;
            }

            if (documentTypeFilter != other.documentTypeFilter)
            {
                return false;
            }

            // The XOR is true when exactly one side has a password. For example, this.pdfPassword
            // set and other.pdfPassword null gives false ^ true = true, so the method returns
            // false.
            if (((pdfPassword == null) ^ (other.pdfPassword == null)))
            {
                return false;
            }

            // Reached only when both passwords are null or both are set. The null guard skips the
            // content comparison for the both-null case.
            if (pdfPassword != null && !pdfPassword.Equals(other.pdfPassword))
            {
                return false;
            }

            if (!String.Equals(includeFilter, other.includeFilter) ||
                !String.Equals(excludeFilter, other.excludeFilter))
            {
                return false;
            }

            if (!String.Equals(pageRangeFilter, other.pageRangeFilter) ||
                !String.Equals(volumeFileName, other.volumeFileName))
            {
                return false;
            }

            if (!String.Equals(outputPath, other.outputPath))
            {
                return false;
            }

            if (this.IncludeDefaultWaterMark != other.IncludeDefaultWaterMark)
            {
                return false;
            }

            // Needs its own check because this option is not part of flags.
            if (this.IncludeCustomizeWaterMark !=
                other.IncludeCustomizeWaterMark)
            {
                return false;
            }

            // Calls Equals on this instance's watermark options, so it requires
            // WatermarkExportProperty to be non-null on this side.
            if (!this.WatermarkExportProperty.Equals(
                other.WatermarkExportProperty))
            {
                return false;
            }

            if (this.UsePdfSuperCompression != other.UsePdfSuperCompression)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Deserializes the ExportedEntryOptions in the XML node.
        /// </summary>
        /// <param name="reader">
        /// The XmlReader from which the object is read.
        /// </param>
        /// <param name="version">
        /// Serialized object version from the service where the object was
        /// serialized.
        /// </param>
        /// <param name="provider">
        /// IServiceProvider for getting services.
        /// </param>
        public void ReadXml(
            XmlReader reader,
            Version version,
            IServiceProvider provider)
        {
            // The element name is matched case-insensitively. If the reader is on any other node,
            // nothing is consumed and the object keeps its current values.
            if (String.Equals(
                reader.Name,
                XmlElementName,
                StringComparison.OrdinalIgnoreCase))
            {
                // Read before moving off the start element, because attributes are reachable only
                // while the reader is positioned on their element. The value goes through the
                // property, so it sets or clears the RenderAnnotationsAsImage bit.
                RenderAnnotationsAsImage =
                    XmlUtility.GetAttributeAsBoolean(
                    reader,
                    "RenderAnnotationsAsImage",
                    false);
                // Moves from the Options start tag to its first child. Every later read assumes
                // the children follow the order WriteXml uses.
                reader.Read();

                // The first child is taken as the name without checking its element name.
                this.name = reader.ReadElementContentAsString();

                // VolumeFile is optional and matched case-sensitively. When it is absent,
                // volumeFileName keeps its current value, which is the empty string on a new
                // object.
                if (reader.Name == "VolumeFile")
                {
                    this.volumeFileName = reader.ReadElementContentAsString();
                }

                // Boolean children written as flag properties are assigned through those
                // properties, so each one sets or clears its bit in flags rather than replacing
                // the whole value.
                this.LimitEntrySize = reader.ReadElementContentAsBoolean();
                // The ReadElementContentAs methods read whichever element is current and do not
                // check its name. They throw if the content cannot be converted, so a missing or
                // reordered element breaks the rest of the read.
                this.entrySizeLimit = reader.ReadElementContentAsInt();
                this.ReplaceBigEntriesWithShortcut = reader.ReadElementContentAsBoolean();

                this.documentExportStyle =
                    XmlUtility.ReadElementContentAsEnum
                    <DocumentExportStyle>(reader);

                this.folderExportStyle =
                    XmlUtility.ReadElementContentAsEnum
                    <FolderExportStyle>(reader);

                this.ZipFolder = reader.ReadElementContentAsBoolean();

                this.IncludeImages = reader.ReadElementContentAsBoolean();

                this.imageFormat =
                    XmlUtility.ReadElementContentAsEnum
                    <ImageExportFormat>(reader);

                this.annotationsToApply =
                    XmlUtility.ReadElementContentAsEnum
                    <AnnotationExportOptions>(reader);

                this.ApplyAnnotations = reader.ReadElementContentAsBoolean();

                // The UsePDFPassword flag comes before the optional password body and is restored
                // even when no password element follows.
                this.UsePDFPassword = reader.ReadElementContentAsBoolean();

                // The password block is present only when the writer had a password object. When
                // it is absent, the reader moves straight on to IncludeText and leaves pdfPassword
                // as it was.
                if (String.Equals(
                    "PdfPassword",
                    reader.Name,
                    StringComparison.OrdinalIgnoreCase))
                {
                    // Save the empty state
                    bool isEmpty = reader.IsEmptyElement;
                    // Moves past the PdfPassword start tag. If that element is empty, this single
                    // Read already consumes it.
                    reader.Read();
                    if (!isEmpty)
                    {
                        // A non-empty element holds the serialized SecureString, which fills a
                        // fresh instance. ReadEndElement then expects the PdfPassword end tag.
                        this.pdfPassword = new SecureString();
                        this.pdfPassword.ReadXml(reader);
                        reader.ReadEndElement();
                    }

                    // Property PDFPasswordCipher, we skip this since we prefer
                    // binary xml serialization
                    reader.ReadElementContentAsString();
                }

                // From here to NoContentShortcuts every element is required and read by position.
                // For example, the writer names one of them IncludeSubFolders while the property
                // is IncludeSubfolders, and this makes no difference to the reader.
                this.IncludeText = reader.ReadElementContentAsBoolean();
                this.IncludeEdocFile = reader.ReadElementContentAsBoolean();

                this.UseDocumentTypeFilter = reader.ReadElementContentAsBoolean();

                this.documentTypeFilter =
                    XmlUtility.ReadElementContentAsEnum
                    <DocumentExportType>(reader);

                this.UseIncludeFilter = reader.ReadElementContentAsBoolean();
                this.includeFilter = reader.ReadElementContentAsString();

                this.UseExcludeFilter = reader.ReadElementContentAsBoolean();
                this.excludeFilter = reader.ReadElementContentAsString();

                this.IncludeSubfolders = reader.ReadElementContentAsBoolean();

                this.ZipDocument = reader.ReadElementContentAsBoolean();

                this.UsePageRangeFilter = reader.ReadElementContentAsBoolean();
                this.pageRangeFilter = reader.ReadElementContentAsString();

                this.UseDocumentSizeFilter = reader.ReadElementContentAsBoolean();
                // Assigned through the property, which stores the value in documentSizeFilter
                // without any range check.
                this.DocumentSizeFilter = reader.ReadElementContentAsInt();

                this.NoContentShortcuts = reader.ReadElementContentAsBoolean();

                // Unlike the optional elements that follow, the output path is matched
                // case-insensitively.
                if (String.Equals(
                    reader.Name,
                    "Path",
                    StringComparison.OrdinalIgnoreCase))
                {
                    this.OutputPath = reader.ReadElementContentAsString();
                }

                // These trailing elements are optional, so data that lacks them still loads. Any
                // element that is missing leaves the matching current value in place.
                if (reader.Name == XmlElementDefaultWatermark)
                {
                    this.IncludeDefaultWaterMark = reader.ReadElementContentAsBoolean();
                }

                if (reader.Name == XmlElementCustomizeWatermark)
                {
                    this.IncludeCustomizeWaterMark = reader.ReadElementContentAsBoolean();
                }

                if (reader.Name == XmlElementUsePdfSuperCompression)
                {
                    this.UsePdfSuperCompression = reader.ReadElementContentAsBoolean();
                }

                if (reader.Name == "WatermarkExportOptions")
                {
                    // The watermark options read themselves from this element with the same
                    // version and provider.
                    this.WatermarkExportProperty.ReadXml(
                        reader,
                        version,
                        provider);
                }

                // Consumes the Options end tag, so every child must have been read before this
                // point.
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Serializes the ExportedEntryOptions object to the provided XmlTextWriter.
        /// </summary>
        /// <param name="writer">
        /// The XmlTextWriter object to which the ExportedEntryOptions is written.
        /// </param>
        /// <param name="provider">
        /// IServiceProvider for getting services.
        /// </param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            // Children are written in the order ReadXml consumes them. Adding, removing or
            // reordering an element here needs the same change in ReadXml.
            writer.WriteStartElement(XmlElementName);

            // Written as an attribute, which XmlWriter allows only before the first child element
            // is written.
            XmlUtility.WriteAttributeString(
                writer,
                "RenderAnnotationsAsImage",
                RenderAnnotationsAsImage);

            writer.WriteElementString("Name", this.name);

            writer.WriteElementString("VolumeFile", this.volumeFileName);

            XmlUtility.WriteElementString(
                writer,
                "LimitEntrySize",
                this.LimitEntrySize);

            XmlUtility.WriteElementString(
                writer,
                "EntrySizeLimit",
                this.entrySizeLimit);

            XmlUtility.WriteElementString(
                writer,
                "ReplaceBigEntriesWithShortcut",
                this.ReplaceBigEntriesWithShortcut);

            XmlUtility.WriteElementString(
                writer,
                "DocumentExportOption",
                this.DocumentExportOption);

            XmlUtility.WriteElementString(
                writer,
                "FolderExportOption",
                this.FolderExportOption);

            XmlUtility.WriteElementString(
                writer,
                "ZipFolder",
                this.ZipFolder);

            XmlUtility.WriteElementString(
                writer,
                "IncludeImages",
                this.IncludeImages);

            XmlUtility.WriteElementString(
                writer,
                "ImageFormat",
                this.imageFormat);

            XmlUtility.WriteElementString(
                writer,
                "AnnotationsToApply",
                this.annotationsToApply);

            XmlUtility.WriteElementString(
                writer,
                "ApplyAnnotations",
                this.ApplyAnnotations);

            XmlUtility.WriteElementString(
                writer,
                "UsePDFPassword",
                this.UsePDFPassword);

            // The password pair is skipped when there is no password object, and ReadXml's name
            // check on PdfPassword handles that case.
            if (pdfPassword != null)
            {
                writer.WriteStartElement("PdfPassword");
                this.pdfPassword.WriteXml(writer);
                writer.WriteEndElement();

                // The cipher text is written for whoever reads this XML; ReadXml reads this
                // element and discards it.
                writer.WriteElementString(
                    "PdfPasswordCipher",
                    this.PDFPasswordCipher);
            }

            XmlUtility.WriteElementString(
                writer,
                "IncludeText",
                this.IncludeText);

            XmlUtility.WriteElementString(
                writer,
                "IncludeEdocFile",
                this.IncludeEdocFile);

            XmlUtility.WriteElementString(
                writer,
                "UseDocumentTypeFilter",
                this.UseDocumentTypeFilter);

            XmlUtility.WriteElementString(
                writer,
                "DocumentTypeFilter",
                this.documentTypeFilter);

            XmlUtility.WriteElementString(
                writer,
                "UseIncludeFilter",
                this.UseIncludeFilter);

            writer.WriteElementString("IncludeFilter", this.includeFilter);

            XmlUtility.WriteElementString(
                writer,
                "UseExcludeFilter",
                this.UseExcludeFilter);

            writer.WriteElementString("ExcludeFilter", this.ExcludeFilter);

            XmlUtility.WriteElementString(
                writer,
                "IncludeSubFolders",
                this.IncludeSubfolders);

            XmlUtility.WriteElementString(
                writer,
                "ZipDocument",
                this.ZipDocument);

            XmlUtility.WriteElementString(
                writer,
                "UsePageRangeFilter",
                this.UsePageRangeFilter);

            writer.WriteElementString("PageRangeFilter", this.pageRangeFilter);

            XmlUtility.WriteElementString(
                writer,
                "UseDocumentSizeFilter",
                this.UseDocumentSizeFilter);

            XmlUtility.WriteElementString(
                writer,
                "DocumentSizeFilter",
                this.documentSizeFilter);

            XmlUtility.WriteElementString(
                writer,
                "NoContentShortcuts",
                this.NoContentShortcuts);

            // The output path is always written, so ReadXml's optional Path check always finds it
            // in data from this writer.
            writer.WriteElementString("Path", this.OutputPath);

            XmlUtility.WriteElementString(
                writer,
                XmlElementDefaultWatermark,
                IncludeDefaultWaterMark);

            XmlUtility.WriteElementString(
                writer,
                XmlElementCustomizeWatermark,
                IncludeCustomizeWaterMark);

            XmlUtility.WriteElementString(
                writer,
                XmlElementUsePdfSuperCompression,
                UsePdfSuperCompression);

            // Requires a non-null WatermarkExportProperty. It writes its own element, which
            // ReadXml detects by the name WatermarkExportOptions.
            WatermarkExportProperty.WriteXml(writer, provider);

            writer.WriteEndElement();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Determines if the specified flag is set.
        /// </summary>
        /// <param name="flag">The flag to determine if it is set.</param>
        /// <returns>True if the flag is set, false otherwise.</returns>
        public bool HasFlag(ExportedEntryFlags flag)
        {
            // Returns true only when every bit in the given mask is set. For example, with flags =
            // IncludeImages | ApplyAnnotations, HasFlag(IncludeImages) is true, while
            // HasFlag(IncludeImages | ZipFolder) is false. A zero mask always gives true.
            return ((flags & flag) == flag);
        }

        /// <summary>
        /// Sets or unsets the state of the specified flag.
        /// </summary>
        /// <param name="flag">The flag to set or unset.</param>
        /// <param name="isSet">True to set the flag, false to unset.</param>
        public void SetFlag(ExportedEntryFlags flag, bool isSet)
        {
            if (isSet)
            {
                // OR adds the bits without touching the others; setting a bit that is already set
                // changes nothing.
                flags |= flag;
            }
            else
            {
                // AND with the complement clears only the given bits. For example, clearing
                // ApplyAnnotations from IncludeImages | ApplyAnnotations leaves IncludeImages.
                flags &= ~flag;
            }
        }

        /// <summary>
        /// Sets all flags to false.
        /// </summary>
        public void SetFlagNone()
        {
            // Clears every flag-based boolean at once, including the defaults from the field
            // initializer. Fields stored outside flags, such as includeCustomizeWaterMark, are not
            // affected.
            flags = ExportedEntryFlags.None;
        }

        /// <summary>
        /// Creates a deep-copy clone of this options.
        /// </summary>
        /// <returns>A deep-copy of the options object.</returns>
        public ExportedEntryOptions Clone()
        {
            // The shallow copy already carries flags, the strings and the enum values. Strings are
            // immutable, so sharing them between copies is harmless.
            var clone = (ExportedEntryOptions)this.MemberwiseClone();
            // The password and watermark objects are mutable and shared after MemberwiseClone, so
            // each is replaced with its own clone. Changing one of them on the copy then leaves
            // the original alone.
            clone.pdfPassword = (pdfPassword != null) ? pdfPassword.Clone() : null;
            clone.WatermarkExportProperty = WatermarkExportProperty == null ?
                null : WatermarkExportProperty.Clone();
            return clone;
        }

        /// <summary>
        /// Saves the options to the specified XmlWriter.
        /// </summary>
        /// <param name="writer">The XmlWriter with which to save.</param>
        public void SaveOptions(XmlWriter writer)
        {
            // Writes a second layout under a different element name, with shorter child names and
            // all flag bits in one Flags element. LoadOptions must read it in the same order.
            writer.WriteStartElement(OptionsElementName);

            XmlUtility.WriteAttributeString(writer, "Version", XmlVersion);

            writer.WriteElementString("Name", name);
            writer.WriteElementString("VolumeFile", volumeFileName);

            // The size limit is written under the name Size. The LimitEntrySize switch itself
            // travels inside the Flags element.
            XmlUtility.WriteElementString(writer, "Size", entrySizeLimit);

            XmlUtility.WriteElementString(
                writer,
                "DocumentExportStyle",
                documentExportStyle);

            XmlUtility.WriteElementString(
                writer,
                "FolderExportStyle",
                folderExportStyle);

            XmlUtility.WriteElementString(
                writer,
                "ImageFormat",
                imageFormat);

            XmlUtility.WriteElementString(
                writer,
                "Annotations",
                annotationsToApply);

            writer.WriteElementString("IncludeFilter", includeFilter);
            writer.WriteElementString("ExcludeFilter", excludeFilter);
            writer.WriteElementString("PageRange", pageRangeFilter);

            XmlUtility.WriteElementString(
                writer,
                "DocumentSize",
                documentSizeFilter);

            // All flag-based booleans are stored here together. LoadOptions restores them with
            // Enum.Parse on the element text.
            XmlUtility.WriteElementString(writer, "Flags", flags);

            XmlUtility.WriteElementString(
                writer,
                "DocumentTypeFilter",
                documentTypeFilter);

            // Unlike WriteXml, this layout always writes the Password element, empty when there is
            // no password. LoadOptions relies on that to tell the two cases apart.
            writer.WriteStartElement("Password");
            if (pdfPassword != null)
            {
                pdfPassword.WriteXml(writer);
            }

            writer.WriteEndElement();

            writer.WriteElementString("Path", outputPath);

            // DefaultWatermark and PdfSuperCompression are flag bits, so they are written here on
            // top of the Flags element. CustomizeWatermark is the only one of the three not
            // covered by Flags.
            XmlUtility.WriteElementString(
                writer,
                XmlElementDefaultWatermark,
                IncludeDefaultWaterMark);

            XmlUtility.WriteElementString(
                writer,
                XmlElementCustomizeWatermark,
                IncludeCustomizeWaterMark);

            XmlUtility.WriteElementString(
                writer,
                XmlElementUsePdfSuperCompression,
                UsePdfSuperCompression);

            // Passes no service provider to the watermark writer, and LoadOptions likewise passes
            // no version or provider back when reading it.
            WatermarkExportProperty.WriteXml(writer, null);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads XML from the reader and sets the options.
        /// </summary>
        /// <param name="reader">The reader from which to read data.</param>
        public void LoadOptions(XmlReader reader)
        {
            // Unlike ReadXml, this check is case-sensitive. On any other node the method reads
            // nothing.
            if (reader.Name == OptionsElementName)
            {
                reader.Read();

                // Every element from Name through DocumentTypeFilter is required and read in the
                // order SaveOptions writes it. VolumeFile is mandatory here, unlike in ReadXml.
                name = reader.ReadElementContentAsString();
                volumeFileName = reader.ReadElementContentAsString();
                entrySizeLimit = reader.ReadElementContentAsInt();

                documentExportStyle =
                    XmlUtility.ReadElementContentAsEnum
                    <DocumentExportStyle>(reader);

                folderExportStyle =
                    XmlUtility.ReadElementContentAsEnum
                    <FolderExportStyle>(reader);

                imageFormat =
                    XmlUtility.ReadElementContentAsEnum
                    <ImageExportFormat>(reader);

                annotationsToApply =
                    XmlUtility.ReadElementContentAsEnum
                    <AnnotationExportOptions>(reader);

                includeFilter = reader.ReadElementContentAsString();
                excludeFilter = reader.ReadElementContentAsString();
                pageRangeFilter = reader.ReadElementContentAsString();
                documentSizeFilter = reader.ReadElementContentAsInt();

                // The whole flags value is replaced in one assignment, undoing any earlier SetFlag
                // calls. The DefaultWatermark and PdfSuperCompression elements read below then set
                // their bits again from their own values.
                flags = ReadEnum<ExportedEntryFlags>(reader);

                documentTypeFilter =
                    XmlUtility.ReadElementContentAsEnum
                    <DocumentExportType>(reader);

                // Only an empty element named Password means no password. Any other node here,
                // including a non-empty Password element, is treated as holding a serialized
                // SecureString.
                if (String.Equals(
                    reader.Name,
                    "Password",
                    StringComparison.OrdinalIgnoreCase) &&
                    reader.IsEmptyElement)
                {
                    pdfPassword = null;
                    // A single Read steps over the empty element.
                    reader.Read();
                }
                else
                {
                    // Steps into the Password element so SecureString.ReadXml starts at its
                    // content. ReadEndElement then consumes the Password end tag.
                    reader.Read();
                    pdfPassword = new SecureString();
                    pdfPassword.ReadXml(reader);
                    reader.ReadEndElement();
                }

                // The remaining elements are optional and checked case-sensitively. When one is
                // missing, its current value stays as it was.
                if (reader.Name == "Path")
                {
                    outputPath = reader.ReadElementContentAsString();
                }

                if (reader.Name == XmlElementDefaultWatermark)
                {
                    IncludeDefaultWaterMark = reader.ReadElementContentAsBoolean();
                }

                if (reader.Name == XmlElementCustomizeWatermark)
                {
                    IncludeCustomizeWaterMark = reader.ReadElementContentAsBoolean();
                }

                if (reader.Name == XmlElementUsePdfSuperCompression)
                {
                    UsePdfSuperCompression = reader.ReadElementContentAsBoolean();
                }

                if (reader.Name == "WatermarkExportOptions")
                {
                    WatermarkExportProperty.ReadXml(reader, null, null);
                }

                // Consumes the EntryOptions end tag, which requires that every child was read
                // first.
                reader.ReadEndElement();
            }
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Helper function to read the specified Enum.
        /// </summary>
        /// <typeparam name="T">Specifies the Enum type.</typeparam>
        /// <param name="reader">The XML reader.</param>
        /// <returns>T.</returns>
        private static T ReadEnum<T>(XmlReader reader)
        {
            // Enum.Parse accepts a single member name, comma-separated names for combined flags,
            // or a numeric string. It throws an ArgumentException for empty or unknown text, and
            // also when T is not an enum type.
            return (T)Enum.Parse(
                typeof(T),
                reader.ReadElementContentAsString());
        }
        #endregion
    }
}
