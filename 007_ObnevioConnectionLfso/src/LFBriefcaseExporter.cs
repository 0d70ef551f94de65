using System.IO;
using System.Linq;

namespace Obnevio.Connection.Lfso
{
	/// <summary>
	/// An interface used to export the contents of the repository into a briefcase.
	/// </summary>
	public abstract class LFBriefcaseExporter : LFObject
	{
		/// <summary>
		/// Initialize the object
		/// </summary>
		/// <param name="backingObject">The underlying COM object</param>
		/// <param name="connection">The connection associated with this object</param>
		internal LFBriefcaseExporter(object backingObject, LFConnection connection) : base(backingObject, connection) { }

		#region Implementation

		/// <summary>
		/// True to exclude annotations from the export. Default value is False.
		/// </summary>
		public abstract bool ExcludeAnnotations { get; set; }

		/// <summary>
		/// True to exclude electronic files from the export. Default value is False.
		/// </summary>
		public abstract bool ExcludeElectFiles { get; set; }

		/// <summary>
		/// True to exclude documents from the export. Default value is False.
		/// </summary>
		public abstract bool ExcludeDocuments { get; set; }

		/// <summary>
		/// True to exclude page images from the export. Default value is False.
		/// </summary>
		public abstract bool ExcludeImages { get; set; }

		/// <summary>
		/// True to exclude OCR text from the export. Default value is False.
		/// </summary>
		public abstract bool ExcludeText { get; set; }

		/// <summary>
		/// True to exclude shortcuts from the export. Default value is False.
		/// </summary>
		public abstract bool ExcludeShortcuts { get; set; }

		/// <summary>
		/// True to exclude thumbnails from the export. Default value is False.
		/// </summary>
		public abstract bool ExcludeThumbnails { get; set; }

		/// <summary>
		/// True to exclude usernames from the export. Default value is False.
		/// </summary>
		public abstract bool ExcludeUsernames { get; set; }

		/// <summary>
		/// Indicates whether the AccessRecords should be exported.
		/// </summary>
		public abstract bool IncludeAuditData { get; set; }

		/// <summary>
		/// Indicates whether to include document signatures.
		/// </summary>
		public abstract bool IncludeDocumentSignatures { get; set; }

		/// <summary>
		/// Determines whether to include the parent folder of the entries that
		/// you are adding to this briefcase. When importing this briefcase, the server 
		/// will create (if there is not already an existing folder with the same path as 
		/// the parent folder) or recreate (if there is already an existing folder with the 
		/// same path as the parent folder) the parent folder as a copy of the source parent folder 
		/// with the same ACL, metadata, etc. The server will import the F/D into this new parent 
		/// folder instead of the destination folder specified when importing the briefcase.
		/// </summary>
		public abstract bool IncludeFolderTree { get; set; }

		/// <summary>
		/// Indicates whether to include the Records Management data.
		/// </summary>
		public abstract bool IncludeRMData { get; set; }

		/// <summary>
		/// Indicates whether to include document version history. When
		/// Repository.WorkingWithVersions is turned OFF, amounts to the same as 
		/// setting ExportBriefcaseExporter.ExcludeDocuments to true.
		/// </summary>
		public abstract bool IncludeVersionHistory { get; set; }

		/// <summary>
		/// Indicates whether the subfolders of the F/Ds you add to the briefcase should be recursed.
		/// </summary>
		public abstract bool RecurseSubfolders { get; set; }

		/// <summary>
		/// True to redact the document for export when there are redaction annotations on the document. 
		/// Redaction annotations are only applicable to ET, PDF, TIF, and Text (Unicode, ASCII, RTF) files. 
		/// When TRUE, any ET, PDF, TIF, or Text (Unicode, ASCII, RTF) document that contains a redaction 
		/// annotation will be redaction applied and rendered as a TIF in the briefcase.
		/// </summary>
		public abstract bool RedactFiles { get; set; }

		/// <summary>
		/// Adds an entry to the list of those that should be exported in the briefcase.
		/// </summary>
		/// <param name="entry">The entry that is to be added</param>
		public abstract void AddEntry(ILFEntry entry);

		/// <summary>
		/// Adds a folder to the list of those that should be exported in the briefcase.
		/// </summary>
		/// <param name="folder">The folder that is to be added</param>
		public abstract void AddFolder(ILFFolder folder);

		/// <summary>
		/// Adds a password to the list of passwords to be used to encrypt
		/// this briefcase. Users must enter one of the specified passwords
		/// to import this briefcase.
		/// </summary>
		/// <param name="password">Password to be added</param>
		public abstract void AddPassword(string password);

		/// <summary>
		/// Adds a certificate SHA1 thumbprint to the list of server signing the briefcase will be signed by.
		/// </summary>
		/// <param name="thumbprint">The SHA-1 thumbprint of the server signing certificate.</param>
		public abstract void AddServerSigningThumbprint(string thumbprint);

		/// <summary>
		/// Adds a volume to the list of those that should be exported in the briefcase.
		/// </summary>
		/// <param name="volume">The volume that is to be added</param>
		public abstract void AddVolume(LFVolume volume);

		/// <summary>
		/// True if the export process returned a log.
		/// </summary>
		public abstract bool HasLog { get; }

		/// <summary>
		/// Number of warnings encountered in this log.
		/// </summary>
		public abstract int WarningCount { get; }

		/// <summary>
		/// Path to the briefcase log file.
		/// </summary>
		public abstract string LogFileName { get; }

		/// <summary>
		/// Saves the log file if one was generated.
		/// </summary>
		/// <param name="filename">Path name to save the log file.</param>
		public abstract void ExportLog(string filename);

		/// <summary>
		/// Exports all of the entries added to the briefcase exporter into the outStream.
		/// </summary>
		/// <param name="exportStream">Stream to be populated with briefcase data</param>
		/// <param name="cancelHandler">Optional parameter that can be used to cancel the export</param>
		public abstract void Export(Stream exportStream, System.ComponentModel.CancelEventHandler cancelHandler);

		/// <summary>
		/// Exports all of the entries added to the briefcase exporter into the outFile.
		/// </summary>
		/// <param name="fileName">File to be populated with briefcase data</param>
		public void Export(string fileName)
		{
			// Passing null means no cancellation hook. The stream overload documents its handler
			// as optional, so this export always runs to completion or failure.
			Export(fileName, null);
		}

		/// <summary>
		/// Exports all of the entries added to the briefcase exporter into the outFile.
		/// </summary>
		/// <param name="fileName">File to be populated with briefcase data</param>
		/// <param name="cancelHandler">Optional parameter that can be used to cancel the export</param>
		public void Export(string fileName, System.ComponentModel.CancelEventHandler cancelHandler)
		{
			// FileMode.Create truncates an existing file at this path, or creates a new one,
			// before any export data is written. If Export throws or is cancelled, the earlier
			// briefcase is already gone and a partial file is left behind. The using block still
			// disposes the stream on failure, so the file handle is always released.
			// FileShare.Read | FileShare.Delete lets other processes read, delete or rename the
			// file while the export writes to it. The stream is opened ReadWrite, so the stream
			// overload receives a stream that can be both read and written. If the file cannot be
			// opened because of a bad path, missing rights or a conflicting share, FileStream
			// throws before Export is ever called.
			using (var outStream = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read | FileShare.Delete))
				Export(outStream, cancelHandler);
		}

		#endregion
	}
}
