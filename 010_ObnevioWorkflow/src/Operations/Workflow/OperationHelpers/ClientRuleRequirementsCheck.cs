/*
 * Enforces a business process's client starting rules before a workflow starts: entry filters,
 * metadata filters and the security policy, applied to the starting entry and the initiator.
 * Initialize loads the starting-instructions and security-policy documents only when starting
 * rules are enforced for a business process. Run repeats that guard, so Initialize must run first.
 * Run opens a repository connection, reads one listing row for the starting entry into an
 * EntryFilterData, and evaluates the filters; the metadata filter calls back into GetFieldValue
 * and GetIsTagSet, which lazily load the entry, its fields and its tags through the Connection,
 * EntryID and Entry properties that Run sets. A second connection, which may be built from the
 * client's user token, then evaluates the security policy and any entry rights it requires.
 */
using Obnevio.Workflow.BusinessProcess.Filters;
using Obnevio.Workflow.BusinessProcess.Security;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Objects;
using Obnevio.Workflow.ServiceManagement;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Obnevio.Workflow.BusinessProcess;
using SecurityPolicyAccessType = Obnevio.Workflow.BusinessProcess.Security.SecurityPolicyAccessType;
using SecurityPolicyToken = Obnevio.Workflow.BusinessProcess.Security.SecurityPolicyToken;
using SecurityPolicyEvaluator = Obnevio.Workflow.BusinessProcess.Security.SecurityPolicyEvaluator;

namespace Obnevio.Workflow.Operations.Workflow.OperationHelpers
{
    internal class ClientRuleRequirementsCheck : IStartWorkflowOperation
    {
        #region Public Fields

        /// <summary>
        /// Set by Initialize and read by every check, so Initialize must be called before Run.
        /// </summary>
        internal StartWorkflowDirectlyContext CreationContext { get; set; }

        public StartingInstructionsDocument StartingInstructions { get; set; }

        public SecurityPolicyDocument SecurityPolicy { get; set; }

        #endregion Public Fields

        #region Private Fields

        /// <summary>
        /// Non-null only while a connection opened in Run is live; it is cleared in each finally
        /// block, so the lazy loaders return null or cached results when called outside that
        /// window.
        /// </summary>
        private LFConnection Connection { get; set; }

        /// <summary>
        /// Zero until Run finds a starting entry with a positive id; the lazy loaders treat a value
        /// of zero or less as no entry.
        /// </summary>
        private Int32 EntryID { get; set; }

        /// <summary>
        /// Loaded on first demand by GetFieldValue, GetIsTagSet or CheckPermission, with any
        /// shortcut resolved to its target; cleared after the filter checks, so CheckPermission
        /// reloads it on the security connection.
        /// </summary>
        private ILFEntry Entry { get; set; }

        private LFFieldData FieldData { get; set; }

        private LFTagData TagData { get; set; }

        /// <summary>
        /// Holds only names of tags found on the entry, each mapped to true; this class never
        /// clears it, so it lives as long as the instance.
        /// </summary>
        private Dictionary<String, Boolean> TagCache { get; set; }

        /// <summary>
        /// Filled from the listing row only when the security filter is rechecked and a starting
        /// entry was read; CheckPermission prefers it over loading the entry.
        /// </summary>
        private LFAccessRight? Permissions { get; set; }

        #endregion Private Fields

        #region Public

        public ClientRuleRequirementsCheck()
        {
            // Tag names compare case-insensitively, so "Approved" and "APPROVED" hit the same
            // cache slot.
            TagCache = new Dictionary<String, Boolean>(StringComparer.OrdinalIgnoreCase);
        }

        #endregion Public

        #region Public Methods

        public void Initialize(StartWorkflowDirectlyContext context)
        {
            CreationContext = context;
            // Both flags must hold; otherwise the documents stay null and Run returns early on the
            // same test.
            if (!CreationContext.EnforceStartingRules || !CreationContext.IsBusinessProcess)
            {
                return;
            }

            StartingInstructions = context.LoadBPStartingInstructionsDocument();
            SecurityPolicy = context.LoadBPSecurityDocument();
        }

        public void Run()
        {
            if (!CreationContext.EnforceStartingRules || !CreationContext.IsBusinessProcess)
            {
                return;
            }

            //Checking the Client Start Rules
            Dictionary<String, Object> writeBackParameters = new Dictionary<String, Object>();
            // Resolves the starting entry and initiator from the creation parameters; the starting
            // entry may be null and is checked before use.
            EntryInformation82 startingEntryWriteBack = WorkflowParameters.SetStartingEntry(CreationContext.CreationDetails.Parameters, writeBackParameters);
            Initiator initiatorWriteBack = WorkflowParameters.SetInitiator(CreationContext.CreationDetails.Parameters, writeBackParameters);
            // The catch below only tags LFSO exceptions and rethrows with throw; so every failure
            // keeps its original stack.
            try
            {
                //Checking the Client Filter Rules
                if ((StartingInstructions.EntryFilters != null && StartingInstructions.EntryFilters.EntryConditions.Count > 0) ||
                    StartingInstructions.MetadataFilters != null && StartingInstructions.MetadataFilters.EntryConditions.Count > 0)
                {
                    // A connection is opened only when at least one of the entry or metadata
                    // filter groups has conditions; otherwise only the security check runs.
                    using (var connection = LFConnection.OpenConnection(CreationContext.LoadBPConnectionProfile().ToConnectionInfo()))
                    {
                        Connection = connection;
                        try
                        {
                            // Each requested column is read back from row 1 of the single-entry
                            // listing below.
                            LFEntryListingParams lel = connection.Repository.CreateEntryListingParams();
                            lel.AddStandardColumn(LFColumnType.FullPath);
                            lel.AddStandardColumn(LFColumnType.DefaultName);
                            lel.AddStandardColumn(LFColumnType.TemplateName2);
                            lel.AddStandardColumn(LFColumnType.EntryType2);
                            lel.AddStandardColumn(LFColumnType.Extension);
                            lel.AddStandardColumn(LFColumnType.MimeType);
                            lel.AddStandardColumn(LFColumnType.NumPages);
                            lel.AddStandardColumn(LFColumnType.SourceRepoType);
                            // The rights columns are requested only when they will be read into
                            // Permissions.
                            if (CreationContext.RecheckClientRuleSecurityFilter)
                            {
                                lel.AddStandardColumn(LFColumnType.PostProcessingUserRights);
                                lel.AddStandardColumn(LFColumnType.AccessRights);
                            }

                            // With no starting entry these defaults stand (empty strings, type
                            // None, zero pages), so the filters still run against an empty
                            // description and can reject the start.
                            EntryFilterData filterData = new EntryFilterData()
                            {
                                User = initiatorWriteBack.Name
                            };

                            filterData.EntryFullPath = String.Empty;
                            filterData.EntryTemplateName = String.Empty;
                            filterData.EntryType = EntryTypeChoices.None;
                            filterData.Extension = String.Empty;
                            filterData.Mimetype = String.Empty;
                            filterData.PageCount = 0;

                            // Stays as the invalid-entry message when no entry is found, so the
                            // error messages below then show that text in place of a name.
                            String entryName = WER.FormatErrorMessage(WFErr.InvalidEntrySpecified); // Entry could not be found
                            if (startingEntryWriteBack != null && startingEntryWriteBack.Id > 0)
                            {
                                using (var currentEntryRow = connection.Repository.GetSingleEntryListing(startingEntryWriteBack.Id, lel))
                                {
                                    // The only place Run sets EntryID, which enables the lazy
                                    // loaders for this entry.
                                    EntryID = startingEntryWriteBack.Id;

                                    String foundEntryParentPath = currentEntryRow.GetDatumByColTypeAsString(1, LFColumnType.FullPath);
                                    entryName = currentEntryRow.GetDatumByColTypeAsString(1, LFColumnType.DefaultName);
                                    // Joins parent path and name with one backslash, e.g.
                                    // "\Invoices" + "A1" gives "\Invoices\A1", while "\" + "A1"
                                    // gives "\A1".
                                    String entryFullPath = (foundEntryParentPath.EndsWith(@"\") ?
                                        foundEntryParentPath + entryName :
                                        foundEntryParentPath + @"\" + entryName);
                                    LFEntryType EntryType = (LFEntryType)currentEntryRow.GetDatumByColType(1, LFColumnType.EntryType2);
                                    // When the entry type reads Unknown, the source repository
                                    // type decides: a source document becomes Element, a source
                                    // folder or shortcut becomes Remote, and anything else stays
                                    // Unknown.
                                    if (LFEntryType.Unknown == EntryType)
                                    {
                                        LFEntryType sourceRepoEntryType = (LFEntryType)currentEntryRow.GetDatumByColType(1, LFColumnType.SourceRepoType);
                                        switch (sourceRepoEntryType)
                                        {
                                            case LFEntryType.Document:
                                                EntryType = LFEntryType.Element;
                                                break;
                                            case LFEntryType.Folder:
                                            case LFEntryType.Shortcut:
                                                EntryType = LFEntryType.Remote;
                                                break;
                                        }
                                    }
                                    object numPagesObj = currentEntryRow.GetDatumByColType(1, LFColumnType.NumPages);
                                    // Any value that is not an Int32, DBNull included, counts as
                                    // zero pages.
                                    if (numPagesObj is DBNull || !(numPagesObj is Int32))
                                    {
                                        numPagesObj = 0;
                                    }

                                    filterData.EntryFullPath = entryFullPath;
                                    filterData.EntryTemplateName = currentEntryRow.GetDatumByColTypeAsString(1, LFColumnType.TemplateName2);
                                    filterData.EntryType = Convert(EntryType);
                                    filterData.Extension = currentEntryRow.GetDatumByColTypeAsString(1, LFColumnType.Extension);
                                    filterData.Mimetype = currentEntryRow.GetDatumByColTypeAsString(1, LFColumnType.MimeType);
                                    filterData.PageCount = System.Convert.ToInt32(numPagesObj);
                                    if (CreationContext.RecheckClientRuleSecurityFilter)
                                    {
                                        // A missing access-right value becomes None, so
                                        // Permissions always has a value here and CheckPermission
                                        // then compares against it instead of loading the entry.
                                        Permissions = currentEntryRow.GetAccessRightOfRow(1) ?? LFAccessRight.None;
                                    }
                                }
                            }

                            // The entry filter is applied only on recheck, while the metadata
                            // filter below is evaluated whenever this block runs.
                            if (CreationContext.RecheckClientRuleRequirementsFilter)
                            {
                                if (!StartingInstructions.MatchesEntryFilterEx(filterData))
                                {
                                    Exception ex = WER.NewInvalidOperationException(WFErr.BPFilterRequirementCheck, entryName);
                                    ex.Data[WcfConstants.ResultTypeKey] = 1;
                                    throw ex;
                                }
                            }

                            // The match runs first with the two callbacks, which may load fields
                            // and tags through Connection; a failure throws only when metadata
                            // filters exist, and their FailReason goes into the message.
                            if (!StartingInstructions.MatchesMetadataFilter(filterData, GetFieldValue, GetIsTagSet) &&
                                StartingInstructions.MetadataFilters != null)
                            {
                                Exception ex = WER.NewInvalidOperationException(WFErr.BPMetadataFilterRequirementCheck, entryName, StartingInstructions.MetadataFilters.FailReason);
                                ex.Data[WcfConstants.ResultTypeKey] = 1;
                                throw ex;
                            }
                        }
                        finally
                        {
                            // Runs before the using block disposes the connection, so later
                            // callbacks or CheckPermission never reuse objects from it.
                            TagData = null;
                            FieldData = null;
                            Entry = null;
                            Connection = null;
                        }
                    }
                }

                // Runs whether or not the filter block above ran.
                if (CreationContext.RecheckClientRuleSecurityFilter)
                {
                    //Checking the Client Security Rules
                    //this will check to verify initiator has enough rights it may need to check the starting entry's EntryAccessRights if
                    //it has been specified in the Entry Access Rights
                    ConnectionProfile bpConnectionProfile;
                    bool checkRequiredEntryRights;
                    // Only when a client user token was applied does checkRequiredEntryRights
                    // become true.
                    GetConnectionProfile(out bpConnectionProfile, out checkRequiredEntryRights);
                    ConnectionInfo connectionInfo = bpConnectionProfile.ToConnectionInfo();
                    // Only a connection built from the client's user token gets a fresh instance
                    // id and TerminateOnClose; a plain profile connection opens as configured.
                    if (checkRequiredEntryRights)
                    {
                        connectionInfo.SetInstanceId(Guid.NewGuid().ToString());
                    }

                    using (var connection = LFConnection.OpenConnection(connectionInfo))
                    {
                        Connection = connection;
                        if (checkRequiredEntryRights)
                        {
                            connection.TerminateOnClose = true;
                        }

                        try
                        {
                            SecurityGroupProvider securityGroupProvider = new SecurityGroupProvider(connection);
                            // Evaluates Start access for the initiator's SID against the loaded
                            // policy, resolving group membership through the caching provider
                            // below.
                            SecurityPolicyToken token = new SecurityPolicyEvaluator(SecurityPolicy, securityGroupProvider).GetSecurityPolicyToken(SecurityPolicy, initiatorWriteBack.SID, SecurityPolicyAccessType.Start);
                            if (!token.IsAuthorized)
                            {
                                Exception ex = WER.NewAccessDeniedException(initiatorWriteBack.Name, 742);
                                ex.Data[WcfConstants.Workflow] = CreationContext.CreationDetails.WorkflowName;
                                ex.Data[WcfConstants.ResultTypeKey] = 1;
                                throw ex;
                            }

                            // Entry rights named by the token are checked only on a user-token
                            // connection; without one they are not checked.
                            if (token.RequiredEntryRights != null && checkRequiredEntryRights)
                            {
                                if (!CheckPermission(connection, startingEntryWriteBack, token.RequiredEntryRights))
                                {
                                    Exception ex = WER.NewAccessDeniedException(initiatorWriteBack.Name, 742);
                                    ex.Data[WcfConstants.Workflow] = CreationContext.CreationDetails.WorkflowName;
                                    // Rights are joined with no separator, e.g. {"R","W"} becomes
                                    // "RW".
                                    ex.Data[WcfConstants.Rights] = String.Join(String.Empty, token.RequiredEntryRights);
                                    ex.Data[WcfConstants.ResultTypeKey] = 1;
                                    throw ex;
                                }
                            }
                        }
                        finally
                        {
                            Connection = null;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Only exceptions that LFSOException recognizes get result type 3 written into
                // their Data.
                if (LFSOException.IsLFSOException(e))
                {
                    e.Data[WcfConstants.ResultTypeKey] = 3;
                }
                throw;
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Parses the token's short-form rights and reports whether the initiator holds all of
        /// them, using in turn the listing-row Permissions, the loaded entry, or a pass when there
        /// is no starting entry.
        /// </summary>
        private Boolean CheckPermission(LFConnection connection, EntryInformation82 startingEntry, String[] rights)
        {
            List<LFAccessRight> requiredRights = new List<LFAccessRight>();
            foreach (String rightValue in rights)
            {
                LFAccessRight right = Parse(rightValue);

                //Convert entry rights in security token to LFAccessRight and add to required rights.

                requiredRights.Add(right);
            }
            // Every required flag must be present, e.g. Permissions of Read|Browse passes a
            // requirement of {Read} and fails one of {Write}.
            if (Permissions.HasValue)
            {
                foreach (LFAccessRight right in requiredRights)
                {
                    if (!(Permissions.Value.HasFlag(right)))
                    {
                        return false;
                    }
                }
                return true;
            }
            else if (startingEntry != null && startingEntry.Id > 0)
            {
                // Loads the entry on the current Connection, which here is the security
                // connection, because the filter phase cleared Entry.
                if (Entry == null)
                {
                    EntryID = startingEntry.Id;
                    Entry = GetTargetEntry();
                }

                //See if the starting entry has the required rights.

                return Entry.HasAllRights(requiredRights.ToArray());
            }
            else
            {
                // With no starting entry there is nothing to compare rights against, so the check
                // passes.
                return true;
            }
        }

        /// <summary>
        /// Starts from the business process profile and switches to a profile derived from the
        /// client's user token when the authentication settings ask for it;
        /// checkRequiredEntryRights is true only after that switch succeeds.
        /// </summary>
        private void GetConnectionProfile(out ConnectionProfile bpConnectionProfile, out Boolean checkRequiredEntryRights)
        {
            bpConnectionProfile = CreationContext.LoadBPConnectionProfile();
            checkRequiredEntryRights = false;

            if (CreationContext.UseLFAuthentication || CreationContext.RequireLFAuthenticatedUser)
            {
                //If auth settings indicate, we will impersonate client so we can check rights/create identity

                Object userTokenObj;
                // Tries both key spellings; a missing token is an error only when an authenticated
                // user is required.
                if (!(CreationContext.CreationDetails.Parameters.TryGetValue("$usertoken", out userTokenObj) ||
                    CreationContext.CreationDetails.Parameters.TryGetValue("$userToken", out userTokenObj)) &&
                    CreationContext.RequireLFAuthenticatedUser)
                {
                    throw WER.NewInvalidOperationException(WFErr.AccessIsDenied, WER.NewInvalidOperationException(WFErr.LFUserTokenNotPresentAndIsRequired));
                }

                // A token that is missing or not a string falls to the else branch below.
                var userToken = userTokenObj as String;
                if (userToken != null)
                {
                    try
                    {
                        // If the token cannot be turned into a profile, the cause is logged and
                        // access is denied.
                        bpConnectionProfile = ConnectionProfile.FromProfileAndUserToken(bpConnectionProfile, userToken);
                        checkRequiredEntryRights = true;
                    }
                    catch (Exception x)
                    {
                        WfLog.HandleExceptionNoEvent(x);
                        throw WER.NewInvalidOperationException(WFErr.AccessIsDenied, WER.NewInvalidOperationException(WFErr.LFUserTokenNotUnderstoodUpgradeRequired));
                    }
                }
                else
                {
                    if (CreationContext.RequireLFAuthenticatedUser)
                    {
                        throw WER.NewInvalidOperationException(WFErr.AccessIsDenied, WER.NewInvalidOperationException(WFErr.LFUserTokenNotUnderstoodUpgradeRequired));
                    }

                    // When authentication is optional, a missing or non-string token is only
                    // traced and the service profile is kept.
                    WfLog.Trace(WER.FormatErrorMessage(WFErr.LFUserTokenNotUnderstoodUpgradeRequired));
                }
            }
        }

        /// <summary>
        /// Returns a field value of the starting entry, or null when no connection or entry is
        /// available or the entry has no template; fields are preloaded once per run and reused.
        /// </summary>
        private Object GetFieldValue(String fieldName)
        {
            if (Connection != null && EntryID > 0)
            {
                if (FieldData == null)
                {
                    if (Entry == null)
                    {
                        Entry = GetTargetEntry();
                    }

                    if (Entry is ILFHasTemplate)
                    {
                        FieldData = ((ILFHasTemplate)Entry).PreloadFields();
                    }
                }

                if (FieldData != null)
                {
                    return FieldData.GetFieldValue(fieldName);
                }
            }
            return null;
        }

        /// <summary>
        /// Answers from the cache first; on a miss it loads the entry's tags once per run, records
        /// every tag name as set, and reports false for names not among them.
        /// </summary>
        private Boolean GetIsTagSet(String tagName)
        {
            Boolean isTagSet;
            if (TagCache.TryGetValue(tagName, out isTagSet))
            {
                return isTagSet;
            }

            if (Connection != null && EntryID > 0)
            {
                if (TagData == null)
                {
                    if (Entry == null)
                    {
                        Entry = GetTargetEntry();
                    }
                    TagData = Entry.TagData;
                }

                if (TagData != null)
                {
                    // Tag indexes run from 1 to Count inclusive.
                    for (Int32 i = 1; i <= TagData.Count; i++)
                    {
                        LFTag tag = TagData.GetTag(i);
                        TagCache[tag.Name] = true;
                    }
                }
            }

            return TagCache.TryGetValue(tagName, out isTagSet) ? isTagSet : false;
        }

        /// <summary>
        /// Loads the entry by EntryID on the current Connection; a shortcut is replaced by the
        /// entry it references and the shortcut object is disposed.
        /// </summary>
        private ILFEntry GetTargetEntry()
        {
            ILFEntry target = Connection.Repository.GetEntryById(EntryID);
            if (target.IsShortcut)
            {
                ILFShortcut shortcut = (ILFShortcut)target;
                target = shortcut.EntryReferenced;
                shortcut.Dispose();
            }
            return target;
        }

        private EntryTypeChoices Convert(LFEntryType entryType)
        {
            switch (entryType)
            {
                case LFEntryType.Document:
                    return EntryTypeChoices.Document;
                case LFEntryType.Unknown:
                    return EntryTypeChoices.Unknown;
                case LFEntryType.Folder:
                    return EntryTypeChoices.Folder;
                case LFEntryType.Shortcut:
                    return EntryTypeChoices.Shortcut;
                case LFEntryType.Remote:
                    return EntryTypeChoices.Remote;
                case LFEntryType.Element:
                    return EntryTypeChoices.Element;
                default:
                    // Unmapped entry types are reported to the filters as Document.
                    return EntryTypeChoices.Document; //Entry type not valid; defaulting to document
            }
        }

        /// <summary>
        /// A short form missing from the map leaves the enum's default value.
        /// </summary>
        private LFAccessRight Parse(String right)
        {
            LFAccessRight accessRight;
            shortFormToRightMap.TryGetValue(right, out accessRight);
            return accessRight;
        }

        /// <summary>
        /// Built once in the static constructor from every LFAccessRight value's short name; if two
        /// values share a short name, the later one in Enum.GetValues order wins.
        /// </summary>
        private static Dictionary<String, LFAccessRight> shortFormToRightMap;

        /// <summary>
        /// Supplies group identifiers for policy evaluation, caching each result for five minutes
        /// in a static dictionary shared by every instance and connection; it shadows the
        /// namespace-level SecurityGroupProvider inside this class.
        /// </summary>
        private class SecurityGroupProvider : ISecurityGroupProvider
        {
            public SecurityGroupProvider(LFConnection connection)
            {
                Connection = connection;
            }

            private LFConnection Connection { get; set; }

            public String[] GetAllGroupIdentifiers(String securityIdentifier, Boolean isGroup)
            {
                // The key combines identifier and flag, e.g. "abc" with false gives "abc$False";
                // the flag affects only the key and is not passed to the repository.
                String cacheKey = securityIdentifier + "$" + isGroup.ToString();
                SecurityGroupCache cachedGroup;
                //Checking cache of all groups for this user
                if (groupCache.TryGetValue(cacheKey, out cachedGroup) && DateTime.UtcNow - cachedGroup.CacheTime < TimeSpan.FromMinutes(5))
                {
                    return cachedGroup.GroupIdentifiers;
                }

                String[] groups = Connection.Repository.GetAllGroupIdentifiers(securityIdentifier);
                cachedGroup = new SecurityGroupCache()
                {
                    CacheTime = DateTime.UtcNow,
                    GroupIdentifiers = groups
                };
                groupCache[cacheKey] = cachedGroup;
                return groups;
            }
            private static ConcurrentDictionary<String, SecurityGroupCache> groupCache = new ConcurrentDictionary<String, SecurityGroupCache>();
        }

        /// <summary>
        /// One cached group list together with the UTC time it was fetched, used to judge its age.
        /// </summary>
        private class SecurityGroupCache
        {
            public String[] GroupIdentifiers { get; set; }
            public DateTime CacheTime { get; set; }
        }

        #endregion Private Methods

        static ClientRuleRequirementsCheck()
        {
            shortFormToRightMap = new Dictionary<String, LFAccessRight>(StringComparer.OrdinalIgnoreCase); //short forms are case insensitive
            foreach (LFAccessRight accessRight in Enum.GetValues(typeof(LFAccessRight)))
            {
                String shortForm = accessRight.GetShortName();
                shortFormToRightMap[shortForm] = accessRight;
            }
        }
    }
}
