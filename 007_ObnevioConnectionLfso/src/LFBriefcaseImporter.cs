namespace Obnevio.Connection.Lfso
{
	/// <summary>
	/// An interface used to import Entries, Folders or Volumes into a Obnevio repository.
	/// </summary>
	public abstract class LFBriefcaseImporter : LFObject
	{
		/// <summary>
		/// Initialize the object
		/// </summary>
		/// <param name="importer">The underlying COM object</param>
		/// <param name="connection">The connection associated with this object</param>
		internal LFBriefcaseImporter(object importer, LFConnection connection) : base(importer, connection) { }

		#region Implementation

		/// <summary>
		/// Checks if the current operation can be canceled
		/// </summary>
		public abstract bool AllowCancel { get; }

		/// <summary>
		/// Gets and sets name of the Briefcase file. Needed for raw import only.
		/// </summary>
		public abstract string BriefcaseName { get; set; }

		/// <summary>
		/// Determines if the Briefcase should be streamed into the repository (true) or chunked (false).
		/// </summary>
		public abstract bool Stream { get; set; }

		/// <summary>
		/// Returns last error number (0x0 if none).
		/// </summary>
		public abstract int LastError { get; }

		/// <summary>
		/// True if the import process returned a log.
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
		/// Saves the log file.
		/// </summary>
		/// <param name="filename">Path name to save the log file.</param>
		public abstract void ExportLog(string filename);

		/// <summary>
		/// Sets or gets the folder conflict action. Determines whether to overwrite, 
		/// rename, or not import a briefcase folder if a Obnevio folder already 
		/// exists in the destination path.
		/// </summary>
		public abstract LFFolderConflictAction FolderConflictOption { get; set; }

		/// <summary>
		/// Determines whether to overwrite a Obnevio entry if another entry already 
		/// exists in the destination folder path. If you are replacing a document, 
		/// then you also can choose whether to replace all version of the document or 
		/// only the latest version.
		/// </summary>
		public abstract LFDocumentConflictAction DocumentConflictOption { get; set; }

		/// <summary>
		/// Begins the import process for the briefcase.
		/// </summary>
		/// <returns>Request object</returns>
		public abstract LFBriefcaseRequest Start();

		/// <summary>
		/// Cancels the import process.
		/// </summary>
		public abstract void Cancel();

		/// <summary>
		/// Responds to a ltWriteData request by indicating that the requested number of 
		/// bytes has been written to the server. This method must be called ONLY in response 
		/// to a type of ltWriteData. If more data is required, this method will return another 
		/// ltWriteData type. DataAmount member indicates the number of bytes remaining. Otherwise, 
		/// the operation continues. Applications should respond the type return which could be:
		/// ltTellLocation, ltSetMatchTemplates, ltFinishBriefcase request or if processing is complete FinishBriefcase.
		/// </summary>
		/// <param name="buffer">The number of bytes requested to import in the briefcase</param>
		/// <returns>Request object</returns>
		public abstract LFBriefcaseRequest WriteData(byte[] buffer);

		/// <summary>
		/// Sets the metadata fields the user selects for a folder or link(shortcut). 
		/// This method must be called ONLY in response to a type of ltSetMatchTemplates. If more data 
		/// is required, this method will return another ltSetMatchTemplates Or other types: 
		/// ltTellLocation, ltWriteData, ltFinishBriefcase request or if process is complete FinishBriefcase.
		/// </summary>
		/// <returns>Request object</returns>
		public abstract LFBriefcaseRequest SetMatchTemplates();

		/// <summary>
		/// Responds to a ltSeekLocation request by indicating that the process has completed. 
		/// This method must be called ONLY in response to a ltSeekLocation request. If more data 
		/// is required, this method will return another ltSetMatchTemplates or other types: 
		/// ltTellLocation, ltWriteData, ltFinishBriefcase request or if process is complete FinishBriefcase.
		/// </summary>
		/// <returns>Request object</returns>
		public abstract LFBriefcaseRequest FinishedSeek();

		/// <summary>
		/// Gets the location, in bytes, relative to the beginning of the briefcase. 
		/// Responds to a ltTellLocation request by indicating the requested location. This method 
		/// must be called ONLY in response to a ltTellLocation. If more data is required, this method 
		/// will return another ltTellLocation or other types: ltSetMatchTemplates, ltWriteData, 
		/// ltFinishBriefcase request or if process completes, FinishBriefcase.
		/// </summary>
		/// <param name="position">The location relative to the beginning of the briefcase</param>
		/// <returns>Request object</returns>
		/// <seealso cref="LFBriefcaseRequest.SeekOrigin"/>
		public abstract LFBriefcaseRequest TellLocation(long position);

		/// <summary>
		/// Used when connected to LFST. Responds to a ltWait request by indicating the process has completed. 
		/// This method must be called ONLY in response to a ltWait request.
		/// </summary>
		/// <returns>Request object</returns>
		public abstract LFBriefcaseRequest FinishedWait();

		/// <summary>
		/// Sets the password for a briefcase.
		/// </summary>
		/// <param name="password">The password here must be a UTF-8 encoded string</param>
		public abstract void SetPassword(string password);

		/// <summary>
		/// Returns a briefcase request object with the next request after the password was set.
		/// </summary>
		/// <returns>Request object</returns>
		public abstract LFBriefcaseRequest FinishedPassword();

		#endregion
	}
}
