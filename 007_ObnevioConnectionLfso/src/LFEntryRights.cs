namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Sets the rights for a particular user on a repository entry.
    /// </summary>
    public enum LFEntryRights
    {
        /// <summary>
        /// Allows the user to go to the document's directory and view the document's information in the Browser Window.
        /// </summary>
        Browse =			0x00000001,
        /// <summary>
        /// Allows the user to read the document or folder contents using the viewer window.
        /// </summary>
        Read  =				0x00000002,
        /// <summary>
        /// Allows the user to change document contents.
        /// </summary>
        WriteContent = 	    0x00000004,
        /// <summary>
        /// Allows the user to add pages to a document when adding new scanned documents to the repository or adding 
        /// new rows of data to an otl using the import module or when a document is being annotated in the viewer window.
        /// </summary>
        AddPage =			0x00000008,
        /// <summary>
        /// Allows the user to rename documents or folders.
        /// </summary>
        Rename =			0x00000010,
        /// <summary>
        /// Allows the user to remove pages from a document when scanning or importing documents or adding rows to an otl using the import module.
        /// This right affects the beginning of an electronic document's stream (they are deleted). The user must have
        /// executed the session before using the delete key.
        /// </summary>
        RemovePage =		0x00000020,
        /// <summary>
        /// Allows the user to make a document unchangeable after it has been created.
        /// </summary>
        Freeze =	 		0x00000040,
        /// <summary>
        /// Allows the user to annotate electronic documents with non-redactable annotations.
        /// </summary>
        Annotate =			0x00000080,
        /// <summary>
        /// Allows the user to see redactions made with redact type annotations or annotations made with the redact flag set 
        /// called redactions.
        /// </summary>
        SeeThroughRedactions =0x00000100,
        /// <summary>
        /// Allows the user to see annotations on electronic documents that have annotations associated with them.
        /// This does not affect redactions.
        /// </summary>
        SeeAnnotations =	0x00000200,
        /// <summary>
        /// Allows the user to set the review cycle information of an entry, including the last reviewed date, either from the folder or
        /// document properties dialog's records tab or the from retention information dialog's records tab.
        /// </summary>
        SetReviewDate =		0x00000400,
        /// <summary>
        /// Allows the user to change a document's field values, creation date, and revision counter.
        /// </summary>
        WriteMetadata = 	0x00000800,
        /// <summary>
        /// Allows the user to create a new folder entry in the repository from the client.
        /// </summary>
        CreateFolder =		0x00001000,
        /// <summary>
        /// Allows the user to create a new document entry in this folder.
        /// </summary>
        CreateDocument =	0x00002000,
        /// <summary>
        /// Allows the user to set the event date on a folder or document, either from the folder or document properties dialog's records
        /// tab or the from retention information dialog's records tab.
        /// </summary>
        SetEventDate =		0x00004000,
        /// <summary>
        /// Allows the user to close or cutoff any folder or document having retention rules from the RtenMan client.
        /// </summary>
        Close =				0x00008000,
        /// <summary>
        /// Allows the user to delete records or reviewable documents.  This right also allows disposition information to be changed by a user.
        /// It also allows a user to perform a referral.
        /// </summary>
        Delete =			0x00010000,
        /// <summary>
        /// Allows the user to read the ACE list of the document or folder
        /// </summary>
        ReadPermissions =	0x00020000,
        /// <summary>
        /// Allows the user to change permissions on the document or folder.
        /// </summary>
        ChangePermissions = 0x00040000,
        /// <summary>
        /// Allows the user to take ownership of the folder or document. This right is not exposed via the client UI and only exists for
        /// administrative functionalities.
        /// </summary>
        TakeOwnership =		0x00080000,
        /// <summary>
        /// The full control of the folder or document and all its rights. There is no UCF equivalent.
        /// </summary>
        FullControl =		0x000FFFFF
    }
}
