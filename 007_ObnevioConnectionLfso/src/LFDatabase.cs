/*
 * Defines the abstract base for a repository database. Subclasses supply the server-specific
 * lookups, creation and query operations, and this class builds shared behavior on top of them.
 * The Try wrappers call a lookup, turn specific not-found or invalid-input server errors into a
 * false result, and otherwise record the input in the exception's Data before rethrowing.
 * ShowFolderBrowser runs a folder dialog and resolves the chosen entry through TryGetEntryById.
 * The records-management methods work only when the connection's backing object is a Repository
 * Access session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Security.AccessControl;
using System.Security.Principal;

using Obnevio.Workflow;
using Obnevio.Workflow.UI;

namespace Obnevio.Connection.Lfso
{
	/// <summary>
	/// Base class for representing a Obnevio LFSO IDatabase interface.
	/// </summary>
	public abstract class LFDatabase : LFObject
	{
		#region Constructors
		/// <summary>
		/// Adds no state of its own; the backing object and connection are handed unchanged to
		/// LFObject, and Connection is later read by SupportsAdvancedActiviites and RecordsSession.
		/// </summary>
		protected LFDatabase(object backingObject, LFConnection connection) : base(backingObject, connection) { }
		#endregion // Constructors

        #region Properties
        /// <summary>
        /// Gets the database GUID (different from the repository ID that is used by the server protocol)
        /// </summary>
        public abstract string GUID { get; }

        /// <summary>
        /// Gets the server part of the server name
        /// </summary>
        public abstract string ServerName { get; }

        /// <summary>
        /// Gets the database part of the server name
        /// </summary>
        public abstract string DatabaseName { get; }

        /// <summary>
        /// Gets an interface that represents the root folder (\) in an Obnevio database
        /// </summary>
        public abstract ILFFolder RootFolder { get; }

        /// <summary>
        /// Gets database options used to configure operations in the database
        /// </summary>
        public abstract LFDatabaseOptions Options { get; }
        #endregion

        /// <summary>
        /// Validates is the <see cref="LFDatabase"/> supports advanced activity data
        /// </summary>
        public virtual bool SupportsAdvancedActiviites
        {
            get
            {
                // Reads the connection's cached server information rather than querying the
                // server, so the answer reflects whatever version was cached for this connection.
                LFServerInformation server = this.Connection.CachedServerInformation;
                // Any major version of 9 or higher passes; with major 8 the minor must be at least
                // 2. Traced: 8.2 gives true, 8.1 gives false, 9.0 and 10.0 give true, and 7.5
                // fails both tests and gives false.
                if (server.Version.Major >= 9 || (server.Version.Major >= 8 && server.Version.Minor >= 2))
                    return true;
                return false;
            }
        }

		#region Methods

		/// <summary>
		/// Either sets the stamp and returns true or throws; no path returns false. A null name
		/// throws an argument-null error, and an invalid-name server error becomes a StampNotFound
		/// workflow error carrying the stamp name.
		/// </summary>
		public virtual bool TryGetPublicStampByName(string stampName, out LFCommonStamp stamp)
		{
			stamp = null;
			if (null == stampName)
				throw WER.NewArgumentNullException("stampName");

			try
			{
				stamp = GetPublicStampByName(stampName);
				return true;
			}
			catch (Exception ex)
			{
				// The stamp name is attached to the exception before either throw, so callers
				// logging the error can see which name failed; the bare throw keeps the original
				// stack trace.
				ex.Data["StampName"] = stampName;
				if (LFSOException.IsCRException(ex, CrErrorEnum.LFCR_E_INVALID_NAME))
					throw WER.NewException(WFErr.StampNotFound, stampName);
				throw;
			}
		}

		/// <summary>
		/// Returns false in two cases: GetEntryByPath returns null, or it throws an LFSO error
		/// whose code is 9001. A null path throws before any lookup, and every other exception is
		/// rethrown with the path in its Data.
		/// </summary>
		public virtual bool TryGetEntryByPath(string path, out ILFEntry entry)
		{
			entry = null;
			if (null == path)
				throw WER.NewArgumentNullException("path");
			try
			{
				entry = GetEntryByPath(path);
				return (null != entry);
			}
			catch (Exception ex)
			{
				ex.Data["Path"] = path;
				if (LFSOException.IsLFSOException(ex))
				{
					// The raw exception is wrapped only to read its numeric ErrorCode; the wrapper
					// itself is never thrown.
					LFSOException lex = new LFSOException(ex);
					if (lex.ErrorCode == 9001)
					{	// documented behavior: no exception if the entry is not found
						return false;
					}
				}
				throw;
			}
		}

        /// <summary>
        /// Fetches the full link-type collection on every call and scans it in order, returning the
        /// first type whose source and target names both match ignoring case. For example, source
        /// "Invoice" matches a SourceName of "INVOICE". With no match, linkType is null and the
        /// result is false.
        /// </summary>
        public virtual bool TryGetLinkType(string source, string target, out LFLinkType linkType)
        {
            foreach (LFLinkType tmpLinkType in GetAllLinkTypes())
            {
                if(String.Equals(tmpLinkType.SourceName, source, StringComparison.OrdinalIgnoreCase) 
                    && String.Equals(tmpLinkType.TargetName, target, StringComparison.OrdinalIgnoreCase))
                {
                    linkType = tmpLinkType;
                    return true;
                }
            }
            linkType = null;
            return false;
        }

		/// <summary>
		/// Ids of zero or below return false without calling the server, so a caller passing 0 or
		/// -1 never triggers a lookup or an exception.
		/// </summary>
		public virtual bool TryGetEntryById(int entryId, out ILFEntry entry)
		{
			entry = null;
			if (entryId <= 0)
				return false;
			try
			{
				entry = GetEntryById(entryId);
				return (null != entry);
			}
			catch (Exception ex)
			{
				ex.Data["Id"] = entryId;
				if (LFSOException.IsLFSOException(ex))
				{
					LFSOException lex = new LFSOException(ex);
					if (lex.ErrorCode == 9001)
					{	// documented behavior: no exception if the entry is not found
						return false;
					}
				}
				throw;
			}
		}

        /// <summary>
        /// Unlike the id and path variants, a null or empty GUID throws instead of returning false,
        /// and the not-found case is recognized through the named entry-not-found error code rather
        /// than 9001.
        /// </summary>
        public virtual bool TryGetEntryByGuid(string entryGuid, out ILFEntry entry)
		{
            entry = null;
            if (String.IsNullOrEmpty(entryGuid))
                throw WER.NewArgumentNullException("entryGuid");
			try
			{
                entry = GetEntryByGuid(entryGuid);
                return (null != entry);
			}
			catch (Exception ex)
			{
                ex.Data["Guid"] = entryGuid;
				if (LFSOException.IsLFSOException(ex))
				{
					LFSOException lex = new LFSOException(ex);
					if (lex.ErrorCode == (int)CrErrorEnum.LFCR_E_ENTRY_NOT_FOUND)
                    {
                        return false;
                    }
				}
				throw;
			}
		}

        /// <summary>
        /// A blank or whitespace SID returns false without a lookup. An invalid SID or a
        /// trustee-not-found error also returns false; only other errors get the SID recorded in
        /// Data and are rethrown.
        /// </summary>
        public bool TryResolveTrusteeBySID(string securityIdentifier, out ILFSecurableTrustee trustee)
        {
            trustee = null;
            if (String.IsNullOrWhiteSpace(securityIdentifier))
                return false;
            try
            {
                trustee = GetTrusteeBySID(securityIdentifier);
                return true;
            }
            catch (Exception ex)
            {
                if (LFSOException.IsCRException(ex, CrErrorEnum.LFCR_E_INVALID_SID) || LFSOException.IsCRException(ex, CrErrorEnum.LFCR_E_TRUSTEE_NOT_FOUND))
                    return false;
                ex.Data["SID"] = securityIdentifier;
                throw;
            }
        }

        /// <summary>
        /// Only the invalid-SID error is mapped to false here; every other failure is rethrown with
        /// the account name in Data.
        /// </summary>
        public bool TryResolveTrusteeByName(string accountName, out ILFSecurableTrustee trustee)
        {
            trustee = null;
            if (String.IsNullOrWhiteSpace(accountName))
                return false;
            try
            {
                trustee = GetTrusteeByName(accountName);
                return true;
            }
            catch (Exception ex)
            {
                if (LFSOException.IsCRException(ex, CrErrorEnum.LFCR_E_INVALID_SID))
                    return false;
                ex.Data["AccountName"] = accountName;
                throw;
            }
        }

		/// <summary>
		/// Never lets an exception escape: any failure while building or showing the dialog is
		/// stored in results.Error and the partly filled results are returned. Null options mean no
		/// parent window, no initial path, no help topic and FoldersOnly treated as false.
		/// </summary>
		public virtual FolderBrowserResults ShowFolderBrowser(FolderBrowserOptions options)
		{
			FolderBrowserResults results = new FolderBrowserResults();

			try
			{
				string initialPath = null;
				using (LfFolderBrowserDialog f = new LfFolderBrowserDialog())
				{
					IWin32Window parentWindow = null;
					if (null != options)
					{
						parentWindow = options.ParentWindow;
						f.RightToLeft = options.RightToLeft;

						initialPath = options.InitialPath;
						if (null != options.HelpTopic)
							f.HelpTopic = options.HelpTopic;
					}

					f.ConfigureDialog(this, initialPath, null != options && options.FoldersOnly);

					// Preset to the initial path so a cancelled dialog, or a selection that cannot
					// be resolved, still reports the starting path.
					results.SelectedPath = initialPath;

					results.Result = f.ShowDialogRtl(parentWindow);
					if (results.Result == DialogResult.OK)
					{
						results.SelectedEntryId = f.SelectedEntryId;
                        // A one-element array serves as the out target for TryGetEntryById.
                        ILFEntry[] tmpEntry = new ILFEntry[1];
                        // If the selected id is zero or below or the entry is not found,
                        // SelectedEntryId is still set but SelectedPath and SelectedEntry keep
                        // their earlier values.
                        if (this.TryGetEntryById(f.SelectedEntryId,out tmpEntry[0]))
						{
							results.SelectedPath = tmpEntry[0].FullPath;
							results.SelectedEntry = tmpEntry[0];
							if (String.IsNullOrEmpty(results.SelectedPath))
								results.SelectedPath = "\\";       // loaded databases may return the empty string
						}
					}
					// Compared ignoring case, so an initial "\Docs" and a selected "\docs" count
					// as the same. Two null paths also compare equal, so a cancelled dialog with
					// no initial path reports true.
					results.SameAsInitialPath = String.Equals(initialPath, results.SelectedPath, StringComparison.OrdinalIgnoreCase);
				}
			}
			catch (Exception ex)
			{
				results.Error = ex;
			}

			return results;
		}

        /// <summary>
        /// The base implementation returns null for any input; subclasses override it to build
        /// activities from activity data.
        /// </summary>
        public virtual LFActivity GetActivityFromData (LFActivityData activityData)
        {
            return null;
        }

        /// <summary>
        /// Given a security identifier, resolve all groups that this user is a member of.
        /// </summary>
        /// <param name="securityIdentifier">the security identifier of the trustee</param>
        /// <returns>security identifiers of the groups that the trustee belongs to</returns>
        public virtual string[] GetAllGroupIdentifiers(string securityIdentifier)
        {
            // A failure to resolve the user's own SID propagates to the caller. Each group name is
            // resolved separately, and a group that fails is reported as a diagnostic and skipped,
            // so the result can hold fewer SIDs than GroupNames. Duplicates are not removed.
            ILFSecurableTrustee tmpTrustee = this.GetTrusteeBySID(securityIdentifier);
            List<string> tmpGroups = new List<string>();

            foreach (string tmpGroupName in tmpTrustee.GroupNames)
            {
                try
                {
                    ILFSecurableTrustee tmpGrp = this.GetTrusteeByName(tmpGroupName);
                    tmpGroups.Add(tmpGrp.SID);
                }
                catch (Exception ex)
                {
                    ex.Data["GroupName"] = tmpGroupName;
                    Obnevio.ExceptionHandler.DiagnosticException(ex);
                }
            }

            return tmpGroups.ToArray();
        }

        /// <summary>
        /// The entry is looked up, deleted and then disposed in that order; an exception from the
        /// lookup or the delete propagates to the caller.
        /// </summary>
        public virtual void DeleteEntryById(int entryId)
        {
            ILFEntry tmpEntry = this.GetEntryById(entryId);
            tmpEntry.Delete();
            tmpEntry.Dispose();
        }
        #endregion

        #region Description helpers

        /// <summary>
        /// The base implementation throws not-implemented; subclasses that can render a PDF
        /// override it.
        /// </summary>
        public virtual long ExportDocumentAsPDF(ILFDocument document, Stream stream)
        {
            throw WER.NewNotImplementedException();
        }

        #endregion

        #region Abstract methods

        /// <summary>
        /// The server-specific contract. The Try wrappers above depend on GetEntryById,
        /// GetEntryByPath, GetEntryByGuid, GetPublicStampByName, GetTrusteeBySID, GetTrusteeByName
        /// and GetAllLinkTypes, and their false results rely on the error codes these methods
        /// raise.
        /// </summary>
        public abstract LFQueryResult RunQuery(string queryCommand);
        public abstract ILFSecurableTrustee LookupDomainAccount(string accountName);
		public abstract ILFSecurableTrustee GetTrustee(int trusteeId);
        public abstract ILFSecurableTrustee GetTrustee(string name);
        public abstract ILFSecurableTrustee GetTrusteeBySID(string sid);
        public abstract ILFSecurableTrustee GetTrusteeByName(string name);
		public abstract LFVolume GetVolumeByID(int id);
		public abstract LFVolume GetVolumeByName(string name);
		public abstract LFCollection<LFTemplateField> GetAllTemplateFields();
		public abstract LFCollection<LFTemplate> GetAllTemplates();
		public abstract LFCollection<object> GetAllExtensions();
		public abstract LFCollection<ILFSecurableTrustee> GetAllGroups();
		public abstract LFCollection<LFTag> GetAllTags();
		public abstract LFCollection<LFVolume> GetAllVolumes();
		public abstract LFCollection<LFVolume> GetWritableVolumes();
		public abstract LFCollection<LFCommonStamp> GetAllPublicStamps();
		public abstract LFCommonStamp GetPublicStampByName(string name);
		public abstract LFCommonStamp GetPublicStampById(int id);
		public abstract LFCollection<LFCommonStamp> GetAllPersonalStamps();
		public abstract LFCollection<LFLinkType> GetAllLinkTypes();
		public abstract LFLinkType GetLinkTypeById(int id);
		public abstract LFTemplate GetTemplateByID(int id);
		public abstract LFTemplate GetTemplateByName(string name);
        public abstract LFTemplateField GetTemplateFieldByName(string name);
		public abstract LFTag GetTagByID(int id);
		public abstract LFTag GetTagByName(string name);
        public abstract ILFEntry GetEntryByGuid(string guid);
		public abstract ILFEntry GetEntryById(int id);
		public abstract ILFEntry GetEntryByPath(string path);
		public abstract LFCollection<ILFSecurableTrustee> GetAllUsers();
		public abstract ILFEntry CreateNewEntry(LFEntryType entryType);
		public abstract LFEntryLink CreateEntryLink();
		/// <summary>
		/// Virtual with a throwing default, so subclasses that do not support single-entry listings
		/// need not override it.
		/// </summary>
		public virtual LFEntryListing GetSingleEntryListing(int entryId, LFEntryListingParams options) { throw new NotSupportedException(); }
		public abstract LFActivityStream GetActivities(long startSequenceNumber, long endSequenceNumber);
        public abstract LFActivityStream GetActivitiesByGUID(string entryGuid, bool ascending);
		public abstract LFNotificationManager GetNotificationManager();
        public abstract System.Collections.Generic.IEnumerable<ILFEntry> RunSearch(LFSearchOptions options, LFSearchProgress progress);
		public abstract LFSearchResultListing RunSearchListing(LFSearchOptions searchOptions, LFSearchProgress searchProgress, LFSearchListingParams parameters);
		public abstract LFBriefcaseExporter CreateBriefcaseExporter();
		public abstract LFSecuredLDAPAccountCollection GetAllSecuredLDAPAccounts();
		public abstract LFSecuredDomainAccountCollection GetSecuredDomainAccounts();

		public abstract LFEntryListingParams CreateEntryListingParams();
		public abstract LFSearchListingParams CreateSearchListingParams();
		public abstract LFCertificateStore GetCertificateStore();

        public abstract byte[] GetDocumentManifestById(int documentId);
        public abstract byte[] GetDocumentManifestByIdAndSignatureList(int documentId, IEnumerable<LFDocumentSignature> targetSignatures);

        public abstract LFTemplateField CreateNewTemplateField();
        public abstract LFCommonStamp CreateNewCommonStamp();
        public abstract LFJournal CreateJournal();

        public abstract LFBusinessProcessDatabase GetBusinessProcessDatabase();
        public abstract int GetNotificationPort();

        /// <summary>
        /// These defaults throw NotSupportedException; only subclasses that support entry access
        /// rules override them.
        /// </summary>
        public virtual LFAccountReference CreateAccountReference(string trusteeName) { throw new NotSupportedException(); }
        public virtual LFEntryAccessRule CreateEntryAccessRule(LFAccountReference account, LFAccessRight entryRights,
                                                                LFEntryAceScope scope, AccessControlType type) { throw new NotSupportedException(); }
        public virtual LFEntryAccessRule CreateEntryAccessRule(NTAccount account, LFAccessRight entryRights,
                                                                LFEntryAceScope scope, AccessControlType type) { throw new NotSupportedException(); }
        #endregion // Abstract methods

        #region Records management

        /// <summary>The Repository Access session of the connection; the COM libraries have no records management.</summary>
        private Obnevio.RepositoryAccess.Session RecordsSession
        {
            get
            {
                // A null connection and a backing object of another type both lead to the same
                // not-supported error. Every records-management method reads this property first,
                // so on such a database each of them fails before contacting the server.
                Obnevio.RepositoryAccess.Session session = this.Connection == null ? null : this.Connection.BackingObject as Obnevio.RepositoryAccess.Session;
                if (session == null)
                    throw WER.NewNotSupportedException(Obnevio.Workflow.WorkflowMessages.RecordsManagementMethodsAreNotSupported);
                return session;
            }
        }

        public IEnumerable<RepositoryAccess91.LFEventRA> GetAllRecordEvents()
        {
            // Each definition object is wrapped, and ToList enumerates the sequence at once, so
            // the session is queried during this call rather than when the caller iterates.
            return Obnevio.RepositoryAccess.Records.RecordsDefinitions.GetAllEvents(this.RecordsSession).Select(e => new RepositoryAccess91.LFEventRA(e)).ToList();
        }

        public RepositoryAccess91.LFEventRA GetRecordEvent(int id)
        {
            // Wraps the single event returned for the id; what happens for an unknown id is
            // decided by GetEvent.
            return new RepositoryAccess91.LFEventRA(Obnevio.RepositoryAccess.Records.RecordsDefinitions.GetEvent(this.RecordsSession, id));
        }

        public IEnumerable<RepositoryAccess91.LFCycleRA> GetAllCycles()
        {
            // Like the events, the cycles are read and wrapped before returning, and the result is
            // a list.
            return Obnevio.RepositoryAccess.Records.RecordsDefinitions.GetAllCycles(this.RecordsSession).Select(c => new RepositoryAccess91.LFCycleRA(c)).ToList();
        }

        public IEnumerable<RepositoryAccess91.LFRecordLocationRA> GetAllRecordLocations()
        {
            // Record locations are fetched and wrapped into a list during the call.
            return Obnevio.RepositoryAccess.Records.RecordsDefinitions.GetAllLocations(this.RecordsSession).Select(l => new RepositoryAccess91.LFRecordLocationRA(l)).ToList();
        }

        public IEnumerable<RepositoryAccess91.LFCutoffInstructionRA> GetAllCutoffInstructions()
        {
            // Cutoff instructions are fetched and wrapped into a list during the call.
            return Obnevio.RepositoryAccess.Records.RecordsDefinitions.GetAllCutoffInstructions(this.RecordsSession).Select(c => new RepositoryAccess91.LFCutoffInstructionRA(c)).ToList();
        }

        public RepositoryAccess91.LFCutoffInstructionRA GetCutoffInstructionById(int id)
        {
            // Wraps the single cutoff instruction fetched for the id.
            return new RepositoryAccess91.LFCutoffInstructionRA(Obnevio.RepositoryAccess.Records.RecordsDefinitions.GetCutoffInstruction(this.RecordsSession, id));
        }

        public RepositoryAccess91.LFRetentionScheduleRA[] GetAllRetentionSchedules()
        {
            // Returns an array rather than a list, but the schedules are likewise read and wrapped
            // during the call.
            return Obnevio.RepositoryAccess.Records.RecordsDefinitions.GetAllSchedules(this.RecordsSession).Select(r => new RepositoryAccess91.LFRetentionScheduleRA(r)).ToArray();
        }

        public RepositoryAccess91.LFRetentionScheduleRA GetRetentionScheduleById(int id)
        {
            // Wraps the single retention schedule fetched for the id.
            return new RepositoryAccess91.LFRetentionScheduleRA(Obnevio.RepositoryAccess.Records.RecordsDefinitions.GetSchedule(this.RecordsSession, id));
        }

        #endregion // Records management
    }
}
