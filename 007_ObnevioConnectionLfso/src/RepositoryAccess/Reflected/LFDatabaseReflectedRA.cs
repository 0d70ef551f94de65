/*
 * Finds entries in a repository by loading its versioned classes at run time by name, rather than
 * by binding to them when compiling. The base object holds an LFReflectedSessionWrapperRA, which
 * Data reads back. The overridden BackingObject getter instead returns the session instance that
 * the wrapper holds, and this is the object passed to the reflected calls. Each GetEntryBy* method
 * builds the type name of the "Entry" class for Data.Version, picks the static GetEntryInfo
 * overload from the key type and the session's run-time type, invokes it, and wraps the result in
 * a BackedEntry. An exception raised inside the invoked method reaches callers as its own type
 * instead of as TargetInvocationException.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Obnevio.Connection.Lfso.Reflected
{
    internal class LFDatabaseReflectedRA : LFDatabase
    {
        /// <summary>
        /// The wrapper goes to the base as its backing object, and Data later reads it back from
        /// there.
        /// </summary>
        internal LFDatabaseReflectedRA(LFReflectedSessionWrapperRA wrapper, LFConnection connection)
            : base(wrapper, connection)
        {
        }

        public override LFEntryListing GetSingleEntryListing(Int32 entryId, LFEntryListingParams options)
        {
            throw new NotImplementedException();
        }

        public override String GUID
        {
            get { throw new NotImplementedException(); }
        }

        public override String ServerName
        {
            get { throw new NotImplementedException(); }
        }

        public override String DatabaseName
        {
            get { throw new NotImplementedException(); }
        }
        
        public override ILFFolder RootFolder
        {
            get { throw new NotImplementedException(); }
        }

        public override LFDatabaseOptions Options
        {
            get { throw new NotImplementedException(); }
        }

        private LFReflectedSessionWrapperRA Data
        {
            // This must read base.BackingObject, because the overridden BackingObject getter calls
            // Data itself, and reading through it here would recurse without end.
            get { return (LFReflectedSessionWrapperRA)base.BackingObject; }
        }

        public override LFQueryResult RunQuery(String queryCommand)
        {
            throw new NotImplementedException();
        }

        public override ILFSecurableTrustee LookupDomainAccount(String accountName)
        {
            throw new NotImplementedException();
        }

        public override ILFSecurableTrustee GetTrustee(Int32 trusteeId)
        {
            throw new NotImplementedException();
        }

        public override ILFSecurableTrustee GetTrustee(String name)
        {
            throw new NotImplementedException();
        }

        public override ILFSecurableTrustee GetTrusteeBySID(String sid)
        {
            throw new NotImplementedException();
        }

        public override ILFSecurableTrustee GetTrusteeByName(String name)
        {
            throw new NotImplementedException();
        }

        public override LFVolume GetVolumeByID(Int32 id)
        {
            throw new NotImplementedException();
        }

        public override LFVolume GetVolumeByName(String name)
        {
            throw new NotImplementedException();
        }

        public override LFCollection<LFTemplateField> GetAllTemplateFields()
        {
            throw new NotImplementedException();
        }

        public override LFCollection<LFTemplate> GetAllTemplates()
        {
            throw new NotImplementedException();
        }

        public override LFCollection<object> GetAllExtensions()
        {
            throw new NotImplementedException();
        }

        public override LFCollection<ILFSecurableTrustee> GetAllGroups()
        {
            throw new NotImplementedException();
        }

        public override LFCollection<LFTag> GetAllTags()
        {
            throw new NotImplementedException();
        }

        public override LFCollection<LFVolume> GetAllVolumes()
        {
            throw new NotImplementedException();
        }

        public override LFCollection<LFVolume> GetWritableVolumes()
        {
            throw new NotImplementedException();
        }

        public override LFCollection<LFCommonStamp> GetAllPublicStamps()
        {
            throw new NotImplementedException();
        }

        public override LFCommonStamp GetPublicStampByName(String name)
        {
            throw new NotImplementedException();
        }

        public override LFCommonStamp GetPublicStampById(Int32 id)
        {
            throw new NotImplementedException();
        }

        public override LFCollection<LFCommonStamp> GetAllPersonalStamps()
        {
            throw new NotImplementedException();
        }

        public override LFCollection<LFLinkType> GetAllLinkTypes()
        {
            throw new NotImplementedException();
        }

        public override LFLinkType GetLinkTypeById(Int32 id)
        {
            throw new NotImplementedException();
        }

        public override LFTemplate GetTemplateByID(Int32 id)
        {
            throw new NotImplementedException();
        }

        public override LFTemplate GetTemplateByName(String name)
        {
            throw new NotImplementedException();
        }

        public override LFTemplateField GetTemplateFieldByName(String name)
        {
            throw new NotImplementedException();
        }

        public override LFTag GetTagByID(Int32 id)
        {
            throw new NotImplementedException();
        }

        public override LFTag GetTagByName(String name)
        {
            throw new NotImplementedException();
        }

        public override ILFEntry GetEntryByGuid(String guid)
        {
            try
            {
                // The type name depends on Data.Version, so one lookup method serves sessions of
                // different repository versions.
                String objectTypeName = ReflectedClass.CreateClassTypeString("Entry", Data.Version);
                Type type = Type.GetType(objectTypeName);
                // The overload is chosen by its parameter types: Guid for the key, and the
                // run-time type of the session instance that BackingObject returns here.
                MethodInfo method = type.GetMethod("GetEntryInfo",
                    new Type[2] { typeof(System.Guid), BackingObject.GetType() });
                // GetEntryInfo is static, so Invoke gets null as its target. The Guid is parsed
                // before the call, so a malformed or null guid string throws its parse error
                // directly and is not wrapped by reflection.
                Object retVal = method.Invoke(null, new Object[2] { new System.Guid(guid), BackingObject });
                // The returned object is wrapped as it is, with no check of its type.
                return new BackedEntry(retVal, Connection);
            }
            catch (TargetInvocationException ex)
            {
                if (ex.InnerException != null)
                {
                    ex.Data["OriginalTrace"] = ex.InnerException.StackTrace;
                    // Rethrowing the inner exception lets callers catch the repository's own
                    // exception type rather than the reflection wrapper.
                    throw ex.InnerException;
                }
                // With no inner exception, the plain throw rethrows the TargetInvocationException
                // and keeps its stack trace.
                throw;
            }
        }

        public override ILFEntry GetEntryById(Int32 id)
        {
            try
            {
                String objectTypeName = ReflectedClass.CreateClassTypeString("Entry", Data.Version);
                Type type = Type.GetType(objectTypeName);
                // Uses the same lookup as GetEntryByGuid, but selects the overload whose key
                // parameter is Int32.
                MethodInfo method = type.GetMethod("GetEntryInfo",
                    new Type[2] { typeof(System.Int32), BackingObject.GetType() });
                // The id is boxed into the argument array, and Invoke unboxes it for the Int32
                // parameter.
                Object retVal = method.Invoke(null, new Object[2] { id, BackingObject });
                return new BackedEntry(retVal, Connection);
            }
            catch (TargetInvocationException ex)
            {
                if (ex.InnerException != null)
                {
                    ex.Data["OriginalTrace"] = ex.InnerException.StackTrace;
                    throw ex.InnerException;
                }
                // Exceptions are unwrapped in the same way as in GetEntryByGuid.
                throw;
            }
        }

        public override ILFEntry GetEntryByPath(String path)
        {
            try
            {
                String objectTypeName = ReflectedClass.CreateClassTypeString("Entry", Data.Version);
                Type type = Type.GetType(objectTypeName);
                // Selects the overload whose key parameter is String. The path is passed on
                // unchanged, so any checking of it happens inside the invoked method.
                MethodInfo method = type.GetMethod("GetEntryInfo",
                    new Type[2] { typeof(String), BackingObject.GetType() });
                Object retVal = method.Invoke(null, new Object[2] { path, BackingObject });
                return new BackedEntry(retVal, Connection);
            }
            catch (TargetInvocationException ex)
            {
                if (ex.InnerException != null)
                {
                    ex.Data["OriginalTrace"] = ex.InnerException.StackTrace;
                    throw ex.InnerException;
                }
                // Exceptions are unwrapped in the same way as in GetEntryByGuid.
                throw;
            }
        }

        public override LFCollection<ILFSecurableTrustee> GetAllUsers()
        {
            throw new NotImplementedException();
        }

        public override ILFEntry CreateNewEntry(LFEntryType entryType)
        {
            throw new NotImplementedException();
        }

        public override LFEntryLink CreateEntryLink()
        {
            throw new NotImplementedException();
        }

        public override LFActivityStream GetActivities(Int64 startSequenceNumber, Int64 endSequenceNumber)
        {
            throw new NotImplementedException();
        }

        public override LFActivityStream GetActivitiesByGUID(String entryGuid, Boolean ascending)
        {
            throw new NotImplementedException();
        }

        public override LFNotificationManager GetNotificationManager()
        {
            throw new NotImplementedException();
        }

        public override IEnumerable<ILFEntry> RunSearch(LFSearchOptions options, LFSearchProgress progress)
        {
            throw new NotImplementedException();
        }

        public override LFSearchResultListing RunSearchListing(LFSearchOptions searchOptions, LFSearchProgress searchProgress, LFSearchListingParams parameters)
        {
            throw new NotImplementedException();
        }

        public override LFBriefcaseExporter CreateBriefcaseExporter()
        {
            throw new NotImplementedException();
        }

        public override LFSecuredLDAPAccountCollection GetAllSecuredLDAPAccounts()
        {
            throw new NotImplementedException();
        }

        public override LFSecuredDomainAccountCollection GetSecuredDomainAccounts()
        {
            throw new NotImplementedException();
        }

        public override LFEntryListingParams CreateEntryListingParams()
        {
            throw new NotImplementedException();
        }

        public override LFSearchListingParams CreateSearchListingParams()
        {
            throw new NotImplementedException();
        }

        public override LFCertificateStore GetCertificateStore()
        {
            throw new NotImplementedException();
        }

        public override Byte[] GetDocumentManifestById(Int32 documentId)
        {
            throw new NotImplementedException();
        }

        public override Byte[] GetDocumentManifestByIdAndSignatureList(Int32 documentId, IEnumerable<LFDocumentSignature> targetSignatures)
        {
            throw new NotImplementedException();
        }

        public override LFTemplateField CreateNewTemplateField()
        {
            throw new NotImplementedException();
        }

        public override LFCommonStamp CreateNewCommonStamp()
        {
            throw new NotImplementedException();
        }

        public override LFJournal CreateJournal()
        {
            throw new NotImplementedException();
        }

        public override LFBusinessProcessDatabase GetBusinessProcessDatabase()
        {
            throw new NotImplementedException();
        }

        public override Int32 GetNotificationPort()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The getter returns Data.Instance rather than the wrapper, so reflected calls receive the
        /// session object their signatures expect. The setter stores into the base slot that Data
        /// reads. Example: after assigning a new wrapper W, the getter returns W.Instance.
        /// </summary>
        public override Object BackingObject
        {
            get
            {
                return Data.Instance;
            }
            set
            {
                base.BackingObject = value;
            }
        }

        public override LFAccountReference CreateAccountReference(String trustee)
        {
            throw new NotImplementedException();
        }

        public override LFEntryAccessRule CreateEntryAccessRule(LFAccountReference account, LFAccessRight entryRights, LFEntryAceScope scope, AccessControlType type)
        {
            throw new NotImplementedException();
        }

        public override LFEntryAccessRule CreateEntryAccessRule(NTAccount ntAccount, LFAccessRight entryRights, LFEntryAceScope scope, AccessControlType type)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Wraps the untyped object returned by a reflected GetEntryInfo call as an ILFEntry. The
        /// raw object stays reachable through LFObject.BackingObject.
        /// </summary>
        private class BackedEntry : LFObject, ILFEntry
        {
            /// <summary>
            /// The entry is held as Object, with no check of its type or for null.
            /// </summary>
            public BackedEntry(Object entry, LFConnection connection)
                : base(entry, connection)
            {
            }

            public Boolean IsRecord
            {
                get { throw new NotImplementedException(); }
            }

            public String Name
            {
                get { throw new NotImplementedException(); }
                set { throw new NotImplementedException(); }
            }

            public LFEntryType EntryType
            {
                get { throw new NotImplementedException(); }
            }

            public Boolean IsShortcut
            {
                get { throw new NotImplementedException(); }
            }

            public String EntryGUID
            {
                get { throw new NotImplementedException(); }
            }

            public Boolean IsLocked
            {
                get { throw new NotImplementedException(); }
            }

            public ILFFolder ParentFolder
            {
                get { throw new NotImplementedException(); }
            }

            public String FullPath
            {
                get { throw new NotImplementedException(); }
            }

            public Int32 ID
            {
                get { throw new NotImplementedException(); }
            }

            public String OwnerName
            {
                get { throw new NotImplementedException(); }
            }

            public LFAccessRights Rights
            {
                get { throw new NotImplementedException(); }
            }

            public String DisplayName
            {
                get { throw new NotImplementedException(); }
            }

            public LFTagData TagData
            {
                get { throw new NotImplementedException(); }
            }

            public DateTime CreationTimeUTC
            {
                get { throw new NotImplementedException(); }
            }

            public DateTime ModifiedTimeUTC
            {
                get { throw new NotImplementedException(); }
            }

            public void LockObject(LFLockType type)
            {
                throw new NotImplementedException();
            }

            public void UnlockObject()
            {
                throw new NotImplementedException();
            }

            public void Update()
            {
                throw new NotImplementedException();
            }

            public void Delete()
            {
                throw new NotImplementedException();
            }

            public void Purge()
            {
                throw new NotImplementedException();
            }

            public void CreateCopyOf(ILFEntry sourceEntry, String name, ILFFolder parentFolder, Boolean autoRename)
            {
                throw new NotImplementedException();
            }

            public void Move(ILFFolder destinationFolder, Boolean autoRename)
            {
                throw new NotImplementedException();
            }

            public LFActivityStream GetActivities(Boolean sortAscending)
            {
                throw new NotImplementedException();
            }

            public LFCollection<ILFShortcut> GetAllShortcuts()
            {
                throw new NotImplementedException();
            }

            public void SetOwner(ILFSecurableTrustee newOwner)
            {
                throw new NotImplementedException();
            }

            public LFCollection<LFEntryLink> FindLinks()
            {
                throw new NotImplementedException();
            }

            public LFEntrySecurity GetAccessControl()
            {
                throw new NotImplementedException();
            }

            public IList<Int32> GetAllShortcutIds()
            {
                throw new NotImplementedException();
            }

            public Boolean HasAllRights(params LFAccessRight[] rights)
            {
                throw new NotImplementedException();
            }
        }
    }
}
