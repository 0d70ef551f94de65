using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Runtime.Caching;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using System.Threading;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.DirectoryServices;

namespace Obnevio.Workflow.Runtime.DirectoryServices
{
    /// <summary>
    /// Provides access to Obnevio Directory users.
    /// </summary>
    /// <remarks>
    /// Supports the app provider designation. For example:
    /// Prefix:
    /// LF
    /// Properties:
    /// AppProvider=Ext;Help Desk
    /// SearchValue=ADProvider/AppProvider/Help Desk
    /// </remarks>
    public class ObnevioDirectoryUserProvider : WorkflowUserProvider
    {
        /// <summary>
        /// Returns lfql string for running a query returning all properties -of a single trustee.
        /// </summary>
        static string lfqlQuerySinglePropertyFormatString =
     @"SELECT T.trustee_id, T.trustee_name,T.type, T.sid
 FROM LF.Trustee AS T, LF.Trustee_attr as TA
 WHERE TA.attr_name = {0} AND TA.attr_val LIKE {1} AND T.sid = TA.sid";

        /// <summary>
        /// Returns lfql string for running a query returning all properties -of a single trustee.
        /// </summary>
        static string lfqlQueryPropertiesFormatString =
    @"SELECT T.trustee_id, T.trustee_name, T.type, T.sid
 FROM LF.Trustee AS T, LF.Trustee_attr as TA
 WHERE TA.attr_val LIKE {0} AND T.sid = TA.sid";

        /// <summary>
        /// Exact, case-as-stored equality on the trustee name; SearchForTrusteeByAccountName uses
        /// it whenever allowWildcard is false, which is the case for both Find methods.
        /// </summary>
        static string lfqlSearchForTrusteeWithName =
    @"SELECT T.trustee_id, T.trustee_name, T.type, T.sid
 FROM LF.Trustee as T
 WHERE T.trustee_name = {0}";

        /// <summary>
        /// Same columns as the exact query but matched with LIKE, so one search string can match
        /// several trustees; only SearchForUsers asks for it, through SearchForTrusteeByAccountName
        /// with allowWildcard set.
        /// </summary>
        static string lfqlSearchForTrusteeWithNameWildcard =
    @"SELECT T.trustee_id, T.trustee_name, T.type, T.sid
 FROM LF.Trustee as T
 WHERE T.trustee_name LIKE {0}";

        /// <summary>
        /// Equality on the sid column; SearchForTrusteeBySID runs it first, and only for strings
        /// that begin with S and contain a dash.
        /// </summary>
        static string lfqlSearchForTrusteeWithSID =
    @"SELECT T.trustee_id, T.trustee_name, T.type, T.sid
 FROM LF.Trustee as T
 WHERE T.sid = {0}";

        /// <summary>
        /// Yields attribute name and value pairs, read as columns 1 and 2 by both
        /// PopulateAttributes overloads; the overload with an attribute list appends extra AND/OR
        /// clauses directly after this WHERE clause.
        /// </summary>
        static string lfqlQueryPropertiesByName =
    @"SELECT TA.attr_name, TA.attr_val
 FROM LF.Trustee_attr as TA
 WHERE TA.trustee_name = {0}";

        /// <summary>
        /// Same pair query keyed by SID; PopulateAttributes picks it on connections at Lfso81 or
        /// later when the result's Id does not parse as an integer.
        /// </summary>
        static string lfqlQueryPropertiesBySID =
   @"SELECT TA.attr_name, TA.attr_val
 FROM LF.Trustee_attr as TA
 WHERE TA.SID = {0}";

        /// <summary>
        /// Compares the trustee_id column with the passed value; RetrieveProxyTrusteeQueryBySID
        /// falls back to it on connections older than RepositoryAccess104, which call the
        /// repository directly instead.
        /// </summary>
        static string lfqlQueryProxyTrusteeQueryBySID =
    @"SELECT trustee_id, trustee_name, sid
 FROM LF.Trustee as T
 WHERE T.trustee_id = {0}";

        /// <summary>
        /// Fallback for RetrieveProxyResultByAccountName on connections older than
        /// RepositoryAccess104; ProcessProxyQueryResult reads only its first row.
        /// </summary>
        static string lfqlQueryProxyTrusteeQueryByName =
    @"SELECT trustee_id, trustee_name, sid
 FROM LF.Trustee as T
 WHERE T.trustee_name = {0}";

        /// <summary>
        /// Text that FormatLFQLCommand puts in place of a null argument, without escaping; a null
        /// name therefore yields the clause "T.trustee_name = NULL".
        /// </summary>
        static string lfqlNULL = "NULL";

        /// <summary>
        /// Attribute filter for proxy lookups, holding the display name and email search values;
        /// PopulateProxyAttributes builds it on first use and reuses it for the life of the
        /// provider.
        /// </summary>
        private List<string> displayNameAttrList;

        /// <summary>
        /// Each provider instance owns its own cache object, so cached account names are shared by
        /// all searches made through this instance and by no other instance.
        /// </summary>
        private LDAPAccountNameCache accountNameCache = new LDAPAccountNameCache();

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ObnevioDirectoryUserProvider()
            : base()
        {
            // The prefix assignment below goes through the overridden setter, so the value ends up
            // in the base class while the getter keeps returning the constant.
            this.ProviderType = UserProviderType.Custom;
            this.Prefix = "LF";
        }

        /// <summary>
        /// Constructor taking the options stored server side.
        /// </summary>
        /// <param name="optionData"></param>
        public ObnevioDirectoryUserProvider(UserProviderOptionsData optionData)
            : this()
        {
            // CreateConnection reads OptionsData.DistinguishedName on every call, so an instance
            // built with the default constructor needs OptionsData assigned before any search or
            // update.
            this.OptionsData = optionData;
        }

        /// <summary>
        /// Prefix to be displayed.
        /// </summary>
        public override string Prefix
        {
            get
            {
                // Whatever was assigned, the getter reports "LF"; SetManagers compares the prefix
                // parsed from each manager's qualified name against this value.
                return "LF";
            }
            set
            {
                // The assigned value only reaches the base property; this getter never reads it
                // back.
                base.Prefix = value;
            }
        }

        /// <summary>
        /// Implementation for the user search.
        /// </summary>
        /// <param name="property"></param>
        /// <param name="propertyValue"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public override bool FindUserWithProperty(WorkflowUserProperty property, object propertyValue, out WorkflowUser user)
        {
            // Set first so that every false return, including an early one, leaves the out
            // parameter null.
            user = null;

            // An empty converted value returns false before any connection is opened.
            var propVal = ConvertPropertyValueToString(property, propertyValue);
            if (string.IsNullOrEmpty(propVal))
            {
                return false;
            }

            //create LF connection
            using (var connection = this.CreateConnection())
            {
                // CreateConnection gives null when no system profile matches the options, and the
                // search then reports no user instead of throwing.
                if (connection == null)
                    return false;

                // Throws when the connecting account lacks the trustee-name search privilege; the
                // using block still disposes the connection.
                CheckConnection(connection, this);

                //execute query for the property
                if (property == Properties.IdProperty)
                {
                    // checking specifically for SIDs
                    var tr = this.SearchForTrusteeBySID(connection, propVal);
                    // SearchForTrusteeBySID accepts either an SID-shaped string or an integer
                    // trustee id; with no match this branch returns false and does not fall
                    // through to the generic attribute search.
                    if (tr != null)
                    {
                        PopulateAttributes(connection, tr);
                        user = CreateUserFromResult(connection, tr);
                        return true;
                    }
                    return false;
                }
                else if (property == Properties.AccountNameProperty)
                {
                    // checking specifically for account names
                    var trusteeResults = SearchForTrusteeByAccountName(connection, propVal, false);
                    if (trusteeResults != null && trusteeResults.Count > 0)
                    {
                        // Only the first exact match becomes the user; the name search already
                        // includes the domain-account fallbacks, so this can be a domain account
                        // with no repository row.
                        PopulateAttributes(connection, trusteeResults[0]);
                        user = CreateUserFromResult(connection, trusteeResults[0]);
                        return true;
                    }
                    return false;
                }
                else if (property == Properties.EmailProperty)
                {
                    // we want to strip out the double slashes - strip of the email into the accountProperty
                    try
                    {
                        // Backslashes are removed and the value is parsed as a mail address, so a
                        // value carrying a display name and angle brackets reduces to the bare
                        // address part. A value that cannot be parsed throws, is caught below, and
                        // is searched unchanged; either way the email case continues to the
                        // generic attribute search that follows.
                        var address = new System.Net.Mail.MailAddress(propVal.Replace("\\", string.Empty));

                        // put only the email as the email value.
                        if(address != null && !string.IsNullOrEmpty(address.Address))
                        {
                            propVal = address.Address;
                        }
                    }
                    catch
                    {
                    }
                }

                var trusteeResultsOut = new List<TrusteeResult>();
                // Matches rows whose attribute named by SearchValue is LIKE the value; with an
                // empty SearchValue, any attribute whose value matches counts.
                SearchForTrusteesByProperty(connection, property.SearchValue, propVal, trusteeResultsOut);
                if (trusteeResultsOut.Count > 0)
                {
                    // Several trustees may match, but only the first one in query order is
                    // resolved.
                    PopulateAttributes(connection, trusteeResultsOut[0]);
                    user = CreateUserFromResult(connection, trusteeResultsOut[0]);
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Implementation for the user search.
        /// </summary>
        /// <param name="property"></param>
        /// <param name="propertyValue"></param>
        /// <returns></returns>
        public override IList<WorkflowUser> FindUsersWithProperty(WorkflowUserProperty property, object propertyValue, int limit, bool findUsers, bool findGroups)
        {
            // The list is returned even on early exits, so callers always get a list and never
            // null.
            var outUsers = new List<WorkflowUser>();

            var propVal = ConvertPropertyValueToString(property, propertyValue);
            if (string.IsNullOrEmpty(propVal))
            {
                return outUsers;
            }

            //create LF connection
            using (var trustees = this.CreateConnection())
            {
                if (trustees == null)
                    return outUsers;

                CheckConnection(trustees, this);

                //execute query for the property
                if (property == Properties.IdProperty)
                {
                    // checking specifically for SIDs
                    var tr = this.SearchForTrusteeBySID(trustees, propVal);
                    if (tr != null)
                    {
                        // With both flags false, a SID or id match returns nothing here, whereas
                        // the generic branch further down treats both-false as "accept
                        // everything".
                        if ((findGroups && tr.IsGroup) || (findUsers && !tr.IsGroup))
                        {
                            PopulateAttributes(trustees, tr);
                            var user = CreateUserFromResult(trustees, tr);
                            outUsers.Add(user);
                        }
                    }
                    return outUsers;
                }
                else if (property == Properties.AccountNameProperty)
                {
                    // checking specifically for account names
                    IEnumerable<TrusteeResult> search = SearchForTrusteeByAccountName(trustees, propVal, false);
                    // The filter applies only when exactly one flag is set; when both or neither
                    // are set, every match is kept. For example, findUsers true and findGroups
                    // false keeps only results whose IsGroup is false.
                    if (findUsers ^ findGroups)
                    {
                        if (findUsers)
                        {
                            search = search.Where(tr => !tr.IsGroup);
                        }
                        else if (findGroups)
                        {
                            search = search.Where(tr => tr.IsGroup);
                        }
                    }
                    // At most one trustee is returned on the account-name path, whatever limit is.
                    if (search != null && search.Count() > 0)
                    {
                        var tr = search.FirstOrDefault();
                        PopulateAttributes(trustees, tr);
                        var user = CreateUserFromResult(trustees, tr);
                        outUsers.Add(user);
                    }
                    return outUsers;
                }
                else if (property == Properties.EmailProperty)
                {
                    // we want to strip out the double slashes - strip of the email into the accountProperty
                    try
                    {
                        var address = new System.Net.Mail.MailAddress(propVal.Replace("\\", string.Empty));

                        // put only the email as the email value.
                        if (address != null && !string.IsNullOrEmpty(address.Address))
                        {
                            propVal = address.Address;
                        }
                    }
                    catch
                    {
                    }
                }

                var results = new List<TrusteeResult>();
                SearchForTrusteesByProperty(trustees, property.SearchValue, propVal, results);
                // The limit bounds the number of rows examined, not the number added. With limit
                // 5, findUsers only, and two of the first five rows being groups, three users come
                // back even if more users follow; a limit of 0 or less returns nothing.
                for (int i = 0; i < results.Count && i < limit; i++)
                {
                    var tr = results[i];
                    // Accept the row when both flags are set, when neither is set, or when the
                    // row's kind matches the one flag that is set.
                    if (findGroups && findUsers || (!findGroups && !findUsers) || (findGroups && tr.IsGroup || findUsers && !tr.IsGroup))
                    {
                        PopulateAttributes(trustees, tr);
                        var user = CreateUserFromResult(trustees, tr);
                        outUsers.Add(user);
                    }
                }
                return outUsers;
            }
        }

        /// <summary>
        /// Implementation for search method.
        /// </summary>
        /// <param name="proxyProperty"></param>
        /// <param name="searchString"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        public override List<WorkflowUserProxy> SearchForUsers(WorkflowUserPropertyProxy proxyProperty, string searchString, SearchForUserOptions options)
        {
            // options is dereferenced here and later for IncludeGroups and IncludeUsers, so it
            // must not be null.
            var additionalProperties = options.AdditionalProperties;
            var trusteeResults = new List<TrusteeResult>();
            var outProxies = new List<WorkflowUserProxy>();

            using (var trustees = this.CreateConnection())
            {
                if (trustees == null)
                    return outProxies;

                CheckConnection(trustees, this);

                // A given property restricts the search to that one attribute; if FindProperty
                // cannot map the proxy, nothing is searched and the list comes back empty.
                if (proxyProperty != null)
                {
                    var property = FindProperty(proxyProperty);
                    if (property != null)
                    {
                        this.SearchForTrusteesByProperty(trustees, property.SearchValue, searchString, trusteeResults);
                    }
                }
                else
                {
                    // With no property given, every known property contributes matches. The same
                    // trustee can therefore appear several times in trusteeResults, and the name
                    // set below removes the repeats.
                    foreach (var property in Properties.GetAllProperties())
                    {
                        if (property == Properties.IdProperty)
                        {
                            var tr = this.SearchForTrusteeBySID(trustees, searchString);
                            if (tr != null)
                            {
                                trusteeResults.Add(tr);
                            }
                        }
                        else if (property == Properties.AccountNameProperty)
                        {
                            // Only this path passes allowWildcard true, so account names are
                            // matched with LIKE rather than by exact name.
                            trusteeResults.AddRange(SearchForTrusteeByAccountName(trustees, searchString, true));
                        }
                        else if (!string.IsNullOrEmpty(property.SearchValue))
                        {
                            // Other properties without a SearchValue are skipped, because an empty
                            // SearchValue would turn into a match on any attribute.
                            this.SearchForTrusteesByProperty(trustees, property.SearchValue, searchString, trusteeResults);
                        }
                    }
                }

                // Case-insensitive set of names already emitted; it removes the repeats gathered
                // by the per-property searches above.
                var trusteeNameCache = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                var attrList = new List<string>();
                // The display name is always fetched because it is used as the proxy's display
                // text.
                attrList.Add(Properties.DisplayNameProperty.SearchValue);

                // populate necessary attributes
                if (additionalProperties != null)
                {
                    // Each additional property that FindProperty can map adds its SearchValue to
                    // the attribute filter, so PopulateAttributes fetches only what is needed.
                    foreach (WorkflowUserPropertyProxy addl in additionalProperties)
                    {
                        WorkflowUserProperty prop = this.FindProperty(addl);
                        if (prop != null)
                        {
                            attrList.Add(prop.SearchValue);
                        }
                    }
                }

                foreach (var tr in trusteeResults)
                {
                    // Results of an excluded kind are dropped before any further query is made for
                    // them.
                    if (tr.IsGroup && !options.IncludeGroups)
                    {
                        continue;
                    }
                    else if (!tr.IsGroup && !options.IncludeUsers)
                    {
                        continue;
                    }

                    // if the name has already been added in the LDAP search
                    string name = tr.AccountName;
                    // The raw account name is checked first. For domain or LDAP accounts both the
                    // raw name and the name returned by the cache go into the set, so a later row
                    // in either form is skipped.
                    if (!trusteeNameCache.Contains(name))
                    {
                        if(tr.IsNotLFAccount)
                        {
                            try
                            {
                                trusteeNameCache.Add(name);
                                // The displayed name becomes the repository's trustee name for
                                // this account, served from the 15-minute cache when present; a
                                // failed lookup is logged and the raw name is kept.
                                name = accountNameCache.GetAccountName(trustees, name);
                            }
                            catch (Exception e)
                            {
                                Obnevio.ExceptionHandler.DiagnosticException(e);
                            }
                        }

                        trusteeNameCache.Add(name);

                        // For domain or LDAP account names that carry a SID, the Id getter returns
                        // that SID, so the qualified name carries the SID instead of a numeric id.
                        var id = tr.Id;
                        var displayName = string.Empty;

                        // The attribute query is limited to the display name and the requested
                        // additional properties.
                        PopulateAttributes(trustees, tr, attrList);
                        if (tr.Attributes.ContainsKey(Properties.DisplayNameProperty.SearchValue))
                        {
                            displayName = tr.Attributes[Properties.DisplayNameProperty.SearchValue];
                        }

                        // When the display name attribute is missing, the proxy gets an empty
                        // display name, with no fallback to the account name as proxy creation
                        // does elsewhere.
                        var outUserProxy = WorkflowUserProxy.Create(this.CreateQualifiedName(id, name), displayName, tr.IsGroup);
                        outProxies.Add(outUserProxy);

                        // An additional property is set on the proxy only when its attribute came
                        // back; missing ones are left unset instead of null.
                        if (additionalProperties != null)
                        {
                            foreach (WorkflowUserPropertyProxy addl in additionalProperties)
                            {
                                WorkflowUserProperty prop = this.FindProperty(addl);
                                if (prop != null && tr.Attributes.ContainsKey(prop.SearchValue))
                                {
                                    outUserProxy.SetProperty(prop.Name, tr.Attributes[prop.SearchValue]);
                                }
                            }
                        }
                    }
                }
            }

            // The output order follows trusteeResults, which follows the order of the properties
            // searched.
            return outProxies;
        }

        /// <summary>
        /// Implementation for applying changes to an LF directory user.
        /// </summary>
        /// <param name="qualifiedName"></param>
        /// <param name="values"></param>
        public override void ApplyChanges(string qualifiedName, Dictionary<string, string> values)
        {
            WorkflowUser user;
            // A qualified name that does not resolve to a user is ignored silently, and no
            // connection is opened.
            if (this.TryResolveQualifiedName(qualifiedName, out user))
            {
                using (var connection = this.CreateConnection())
                {
                    if (connection == null)
                        return;

                    CheckConnection(connection, this);

                    // Keys are property names. Unknown or read-only properties are skipped without
                    // any error, and the rest are applied one at a time in dictionary order.
                    foreach (var name in values.Keys)
                    {
                        var prop = FindProperty(name);
                        if (prop != null && !prop.IsReadOnly)
                        {
                            // Each change fetches, updates and disposes the trustee separately; a
                            // failure throws out of the loop and leaves later keys unapplied.
                            ApplyPropertyChange(connection, user, prop, values[name]);
                        }
                    }
                }
            }
        }
        #region Privates

        private static void CheckConnection(LFConnection connection, WorkflowUserProvider provider)
        {
            // Every public entry point calls this right after opening the connection, so every
            // search or update needs the trustee-name search privilege.
            if (!connection.HasPrivilege(LFPrivilege.SearchTrusteeName))
            {
                throw WER.NewInvalidOperationException(WFErr.UserProviderLacksSufficientRights, connection.UserName, provider.ProviderDisplayName);
            }
        }

        private static string FormatLFQLCommand(string query, params object[] parameters)
        {
            // Rewrites the params array in place: each non-null argument is turned into a string
            // and escaped, and each null becomes the NULL literal.
            for(int i = 0; i < parameters.Length; i++)
            {
                parameters[i] = parameters[i] == null ? lfqlNULL : LfqlHelper.EscapeLfqlString(parameters[i].ToString());
            }
            // Placeholders are filled by position, so a query with {0} and {1} needs two arguments
            // or string.Format throws a FormatException.
            return string.Format(query, parameters);
        }

        /// <summary>
        /// create LF connection
        /// </summary>
        /// <returns></returns>
        private LFConnection CreateConnection()
        {
            // The server option is cast directly to bool, so it must be stored as a boolean value.
            var disableApiV9 = (bool)ServerApplication.GetOptions().GetServerOption(WorkflowServerOptionType.OptionDisableLfsoV9);

            // Profiles are looked up by repository GUID, which is kept in
            // OptionsData.DistinguishedName.
            var profile = ServerApplication.GetSystem<ObnevioManagementSystem>().GetSystemProfileByRepositoryGuid(OptionsData.DistinguishedName);

            if (disableApiV9 && profile != null)
            {
                // When the option is set, the profile's version is forced to Lfso90 before the
                // connection opens. The connection's Version then decides which query forms
                // PopulateAttributes and the proxy lookups choose.
                profile.Version = LfsoVersion.Lfso90;
            }

            if (profile == null)
            {
                return null;
            }

            // The connection opens at the profile's version, and callers dispose it through their
            // using blocks.
            return LFConnection.OpenConnection(profile, profile.Version);
        }

        private void ApplyPropertyChange(LFConnection connection, WorkflowUser workflowUser, WorkflowUserProperty property, string propertyValue)
        {
            // Properties backed by an app provider are written through ApplyProviderChange, never
            // as a trustee attribute.
            if (!string.IsNullOrEmpty(property.AppProvider))
            {
                ApplyProviderChange(workflowUser, property, propertyValue);
            }
            else
            {
                ILFSecurableTrustee trustee = null;
                try
                {
                    // throwError is left at true, so if every lookup fails the first exception
                    // reaches the caller of ApplyChanges.
                    trustee = GetTrustee(connection, workflowUser);
                    if (trustee != null)
                    {
                        trustee.SetAttribute(property.SearchValue, propertyValue);
                        // Updates made through this provider instance are serialized on the
                        // instance itself; the attribute is set outside the lock.
                        lock (this)
                        {
                            trustee.Update();
                        }
                    }
                }
                finally
                {
                    // Disposal sits in finally so the trustee handle is released even when
                    // SetAttribute or Update throws.
                    if (trustee != null)
                    {
                        ((IDisposable)trustee).Dispose();
                    }
                }
            }
        }

        private ILFSecurableTrustee GetTrustee(LFConnection connection, WorkflowUser user, bool throwError = true)
        {
            // Tries four lookups in order (positive integer id, SID-like id, trustee name, domain
            // account) and returns the first that succeeds. Only the earliest exception is kept.
            // For example, Id "12" tries GetTrustee(12), while Id "0" fails the positive check,
            // does not start with S, and goes on to the name lookups.
            Exception exception = null;
            int trusteeId;
            if (!string.IsNullOrEmpty(user.Id) && int.TryParse(user.Id, out trusteeId) && trusteeId > 0)
            {
                try
                {
                    return connection.Repository.GetTrustee(trusteeId);
                }
                catch (Exception ex)
                {
                    if (exception == null)
                    {
                        exception = ex;
                    }
                }
            }

            // The SID check only looks for a leading S, in either case; a malformed SID makes
            // GetTrusteeBySID throw, and the next lookup is then tried.
            if (!string.IsNullOrEmpty(user.Id) && user.Id.StartsWith("S", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    return connection.Repository.GetTrusteeBySID(user.Id);
                }
                catch (Exception ex)
                {
                    if (exception == null)
                    {
                        exception = ex;
                    }
                }
            }

            // A trustee name lookup comes first; LookupDomainAccount is attempted only when it
            // throws.
            if (!string.IsNullOrEmpty(user.AccountName))
            {
                try
                {
                    return connection.Repository.GetTrusteeByName(user.AccountName);
                }
                catch (Exception ex)
                {
                    if (exception == null)
                    {
                        exception = ex;
                    }
                }

                try
                {
                    return connection.Repository.LookupDomainAccount(user.AccountName);
                }
                catch (Exception ex)
                {
                    if (exception == null)
                    {
                        exception = ex;
                    }
                }
            }

            // With throwError false, as CreateUserFromResult passes, a failed lookup gives null.
            // Without an id or account name nothing is attempted and null is returned either way.
            if(exception != null && throwError)
            {
                throw exception;
            }

            return null;
        }

        private void SetUserGroups(LFConnection connection, WorkflowUser workflowUser, TrusteeResult result, ResolutionContext context, ILFSecurableTrustee trustee)
        {
            // The list is created once and then appended to, so calling this twice on one user
            // would add groups twice.
            if (workflowUser.Groups == null)
            {
                workflowUser.Groups = new List<WorkflowUserProxy>();
            }

            // Groups are taken from the trustee's GroupNames and keyed by that name both in the
            // proxy cache and in the failed set.
            foreach (var groupAccountName in trustee.GroupNames)
            {
                // A proxy already cached by this resolution context is reused, so each group is
                // queried at most once per context.
                if (context.ProxyCache.ContainsKey(groupAccountName))
                {
                    workflowUser.Groups.Add(context.ProxyCache[groupAccountName]);
                }
                else if (!context.FailedGroups.Contains(groupAccountName))
                {
                    try
                    {
                        var trusteeResult = this.RetrieveProxyResultByAccountName(connection, groupAccountName);
                        WorkflowUserProxy outGroupProxy = null;
                        if (trusteeResult != null)
                        {
                            // ProcessProxyQueryResult never sets IsGroup, so it is set here
                            // because the name came from the group list.
                            trusteeResult.IsGroup = true;

                            // Only the display name and email attributes are fetched for a group
                            // proxy.
                            this.PopulateProxyAttributes(connection, trusteeResult);
                            // This also stores the proxy in the context cache under the group's
                            // account name.
                            outGroupProxy = CreateUserProxyFromProxyResult(workflowUser, trusteeResult, context.ProxyCache);
                        }
                        if (outGroupProxy != null)
                        {
                            workflowUser.Groups.Add(outGroupProxy);
                        }
                        else
                        {
                            // A lookup that finds no trustee is recorded as failed, so other users
                            // resolved in the same context do not retry it.
                            context.FailedGroups.Add(groupAccountName);
                        }
                    }
                    catch (Exception e)
                    {
                        Obnevio.ExceptionHandler.DiagnosticException(e);
                        context.FailedGroups.Add(groupAccountName);
                    }
                }
            }
        }

        private void SetGroupMembers(WorkflowUser workflowUser, TrusteeResult result, ResolutionContext context, ILFSecurableTrustee resultTrustee)
        {
            if (workflowUser.GroupMembers == null)
            {
                workflowUser.GroupMembers = new List<WorkflowUserProxy>();
            }

            // A trustee that is not a group leaves GroupMembers as an empty list.
            var obnevioGroup = resultTrustee as ILFGroup;
            if (obnevioGroup == null)
                return;

            // Members are indexed from 1 up to and including Count; each member handle is disposed
            // after use.
            for (int i = 1; i <= obnevioGroup.Count; i++)
            {
                using (var trustee = obnevioGroup.GetGroupMember(i))
                {
                    // Only direct user members are added here, and nested groups are left out.
                    if (trustee.IsUser)
                    {
                        AddTrusteeToGroup(workflowUser, context, trustee);
                    }
                }
            }

            try
            {
                // Managed domain users are added after the direct members; a failure here is
                // logged and the members gathered so far are kept.
                foreach (var trustee in obnevioGroup.RetrieveDomainAccounts(RetrieveDomainAccountOption.ManagedUsers))
                {
                    AddTrusteeToGroup(workflowUser, context, trustee);
                }
            }
            catch(Exception e)
            {
                Obnevio.ExceptionHandler.DiagnosticException(e);
            }
        }

        private void AddTrusteeToGroup(WorkflowUser workflowUser, ResolutionContext context, ILFSecurableTrustee trustee)
        {
            // Members are keyed by trustee name in the shared proxy cache and the failed-users
            // set.
            var memberAccountName = trustee.Name;

            if (context.ProxyCache.ContainsKey(memberAccountName))
            {
                workflowUser.GroupMembers.Add(context.ProxyCache[memberAccountName]);
            }
            else if (!context.FailedUsers.Contains(memberAccountName))
            {
                try
                {
                    // A member with no display name attribute shows its account name instead.
                    var memberDisplayname = GetAttributeValue(trustee, Properties.DisplayNameProperty.SearchValue);
                    if (string.IsNullOrEmpty(memberDisplayname))
                    {
                        memberDisplayname = memberAccountName;
                    }

                    // The member's qualified name is built from its SID, not from a numeric
                    // trustee id.
                    var memberId = trustee.SID;

                    // The proxy's group flag is simply the opposite of IsUser.
                    var memberUserProxy = WorkflowUserProxy.Create(this.CreateQualifiedName(memberId, memberAccountName), memberDisplayname, !(trustee.IsUser));
                    var memberEmail = GetAttributeValue(trustee, Properties.EmailProperty.SearchValue);
                    // Email is set even when the attribute is missing, so the property may hold
                    // whatever GetAttributeValue returned for an absent attribute.
                    memberUserProxy.SetProperty(Properties.EmailProperty.Name, memberEmail);

                    // Caching here lets later group or manager lookups in the same context reuse
                    // this proxy.
                    context.ProxyCache[memberAccountName] = memberUserProxy;
                    workflowUser.GroupMembers.Add(memberUserProxy);
                }
                catch (Exception e)
                {
                    context.FailedUsers.Add(memberAccountName);
                    Obnevio.ExceptionHandler.DiagnosticException(e);
                }
            }
        }

        private string GetAttributeValue(ILFSecurableTrustee trustee, string attributeName)
        {
            string val;
            // The boolean result of TryGetAttributeValue is ignored, and whatever it wrote to the
            // out value is returned.
            trustee.TryGetAttributeValue(attributeName, out val);
            return val;
        }

        private WorkflowUser CreateUserFromResult(LFConnection connection, TrusteeResult result)
        {
            // Uses the provider's current ResolutionContext, which may be null; the overload below
            // then makes a fresh one.
            var context = this.ResolutionContext;
            return this.CreateUserFromResult(connection, result, context);
        }

        private WorkflowUser CreateUserFromResult(LFConnection connection, TrusteeResult result, ResolutionContext context)
        {
            if (result == null)
            {
                return null;
            }

            // A fresh context means nothing is shared with other resolutions, so group and manager
            // lookups start with empty caches.
            if (context == null)
            {
                // create a new resolution context if none is given
                context = new ResolutionContext();
            }

            var workflowUser = new WorkflowUser();
            string value = null;

            // proceed to interpret each known property
            foreach (var prop in Properties.GetAllProperties())
            {
                // First pass: each non-app-provider property takes its value from the attributes
                // fetched earlier. Id and AccountName come from the result itself whatever the
                // attributes hold.
                value = null;
                if (string.IsNullOrEmpty(prop.AppProvider))
                {
                    if(!string.IsNullOrEmpty(prop.SearchValue) && result.Attributes.ContainsKey(prop.SearchValue))
                    {
                        value = result.Attributes[prop.SearchValue];
                    }

                    this.AssignPropertyToUser(result, workflowUser, value, prop);
                }
            }

            ILFSecurableTrustee trustee = null;
            try
            {
                // The trustee is fetched with throwError false and any remaining exception is
                // swallowed, so resolution continues without group data when the trustee cannot be
                // reached.
                trustee = GetTrustee(connection, workflowUser, false);
            }
            catch
            {
                trustee = null;
            }

            // When the attribute query returned nothing, the trustee object supplies the
            // attributes and the same pass runs again.
            if(result.Attributes.Count == 0 && trustee != null)
            {
                trustee.PopulateAttributeDictionary(result.Attributes);
                foreach (var prop in Properties.GetAllProperties())
                {
                    value = null;
                    if (string.IsNullOrEmpty(prop.AppProvider))
                    {
                        if (!string.IsNullOrEmpty(prop.SearchValue) && result.Attributes.ContainsKey(prop.SearchValue))
                        {
                            value = result.Attributes[prop.SearchValue];
                        }

                        this.AssignPropertyToUser(result, workflowUser, value, prop);
                    }
                }
            }

            // The qualified name is built and the user cached as a proxy under its account name
            // before any id correction, so lookups of this user during group and manager
            // resolution find it.
            workflowUser.QualifiedName = this.CreateQualifiedName(workflowUser);

            workflowUser.IsGroup = result.IsGroup;

            // cache the name as a user with an empty properties property.
            context.ProxyCache[workflowUser.AccountName] = WorkflowUserProxy.Create(workflowUser.QualifiedName, workflowUser.ToString(), workflowUser.IsGroup);
            if (trustee != null)
            {
                // set the id if it has not been assigned already
                if (result.Id == "0")
                {
                    // An Id of "0" is replaced by the trustee's SID, and the qualified name and
                    // cached proxy are rebuilt so they match.
                    result.Id = trustee.SID;
                    workflowUser.Id = result.Id;
                    workflowUser.QualifiedName = this.CreateQualifiedName(workflowUser);
                    context.ProxyCache[workflowUser.AccountName] = WorkflowUserProxy.Create(workflowUser.QualifiedName, workflowUser.ToString(), workflowUser.IsGroup);
                }

                // Populate Groups
                if (context.ResolveGroups)
                {
                    // Groups and members need the trustee object, so both are skipped when
                    // GetTrustee gave null.
                    this.SetUserGroups(connection, workflowUser, result, context, trustee);
                }

                // Populate group members
                if (context.ResolveGroupMembers)
                {
                    // Members are resolved only when the context asks for them; a non-group
                    // trustee yields an empty list.
                    this.SetGroupMembers(workflowUser, result, context, trustee);
                }
            }

            // Populate Managers
            // its okay if it is by account name, because we should already have the cache
            if (context.ResolveManagers)
            {
                // Managers come from the manager attribute, not from the trustee, so they are
                // resolved even without a trustee object.
                SetManagers(connection, workflowUser, result, context);
            }

            // Populate all other props
            foreach (var prop in Properties.GetAllProperties())
            {
                // App-provider properties are resolved last, after Id, names, groups and managers
                // are set, so RequestUserProviderProperty sees a populated user.
                if (!string.IsNullOrEmpty(prop.AppProvider))
                {
                    object val = this.RequestUserProviderProperty(prop, workflowUser);
                    value = this.ConvertPropertyValueToString(prop, val);
                    this.AssignPropertyToUser(result, workflowUser, value, prop);
                }
            }

            //user type written to OtherProperties
            if (trustee != null)
            {
                // The trustee type is recorded under "LFUserType" and the trustee handle is
                // released here, at the end of resolution.
                workflowUser.OtherProperties["LFUserType"] = trustee.TrusteeType.ToString();
                ((IDisposable)trustee).Dispose();
            }

            return workflowUser;
        }

        private void SetManagers(LFConnection connection, WorkflowUser workflowUser, TrusteeResult result, ResolutionContext context)
        {
            string managerString = string.Empty;
            // The manager attribute holds one qualified name per line, split on
            // Environment.NewLine with empty lines dropped; a missing attribute gives no managers
            // but still an empty list.
            if (result.Attributes.ContainsKey(Properties.ManagerProperty.SearchValue))
            {
                managerString = result.Attributes[Properties.ManagerProperty.SearchValue];
            }
            var managerStrings = managerString.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

            if (workflowUser.Managers == null)
            {
                workflowUser.Managers = new List<WorkflowUserProxy>();
            }

            for (int i = 0; i < managerStrings.Length; i++)
            {
                var qualifiedname = managerStrings[i];
                string prefix, providerName, distinguishedname, name;
                // Only names that parse and carry this provider's prefix are used, and managers
                // from other providers are ignored.
                if ((WorkflowUserProvider.TryParseQualifiedname(qualifiedname, out prefix, out providerName, out distinguishedname, out name) && prefix == this.Prefix))
                {
                    // Manager proxies are keyed by the name part of the qualified name, so a user
                    // already resolved in this context is reused.
                    if (context.ProxyCache.ContainsKey(name))
                    {
                        workflowUser.Managers.Add(context.ProxyCache[name]);
                    }
                    else if (!context.FailedUsers.Contains(name))
                    {
                        try
                        {
                            // The name part is tried as an account name first; only when that
                            // finds nothing is the distinguished-name part tried as an id.
                            var trusteeResult = this.RetrieveProxyResultByAccountName(connection, name);
                            WorkflowUserProxy outManagerProxy = null;
                            if (trusteeResult != null)
                            {
                                this.PopulateProxyAttributes(connection, trusteeResult);
                                outManagerProxy = CreateUserProxyFromProxyResult(workflowUser, trusteeResult, context.ProxyCache);
                            }
                            else
                            {
                                trusteeResult = this.RetrieveProxyTrusteeQueryBySID(connection, distinguishedname);

                                if (trusteeResult != null)
                                {
                                    PopulateProxyAttributes(connection, trusteeResult);
                                    outManagerProxy = CreateUserProxyFromProxyResult(workflowUser, trusteeResult, context.ProxyCache);
                                }
                            }

                            if (outManagerProxy != null)
                            {
                                workflowUser.Managers.Add(outManagerProxy);
                            }
                        }
                        catch (Exception e)
                        {
                            // Any failure marks the name as failed for the rest of the context,
                            // and the remaining managers are still processed.
                            context.FailedUsers.Add(name);
                            Obnevio.ExceptionHandler.DiagnosticException(e);
                        }
                    }
                }
            }
        }

        private WorkflowUserProxy CreateUserProxyFromProxyResult(WorkflowUser workflowUser, TrusteeResult result, Dictionary<string, WorkflowUserProxy> proxyCache)
        {
            string displayName = string.Empty;
            if (result.Attributes.ContainsKey(Properties.DisplayNameProperty.SearchValue))
            {
                displayName = result.Attributes[Properties.DisplayNameProperty.SearchValue];
            }

            // An empty or missing display name falls back to the account name.
            if (string.IsNullOrEmpty(displayName))
            {
                displayName = result.AccountName;
            }

            string id = result.Id;
            string name = result.AccountName;
            var proxy = WorkflowUserProxy.Create(this.CreateQualifiedName(id, name), displayName, result.IsGroup);

            // Every known property whose SearchValue is among the fetched attributes is copied
            // onto the proxy; after PopulateProxyAttributes that is the display name and email.
            foreach (var prop in Properties.GetAllProperties())
            {
                if (result.Attributes.ContainsKey(prop.SearchValue))
                {
                    proxy.SetProperty(prop.Name, result.Attributes[prop.SearchValue]);
                }
            }

            // The proxy is cached under the account name and replaces any earlier entry.
            proxyCache[name] = proxy;
            return proxy;
        }

        private void AssignPropertyToUser(TrusteeResult result, WorkflowUser workflowUser, string value, WorkflowUserProperty property)
        {
            // Additional properties are checked first and stored even when the value is null,
            // keyed by the property object.
            if (property.IsAdditionalProperty)
            {
                if (workflowUser.AddlProperties == null)
                {
                    workflowUser.AddlProperties = new Dictionary<WorkflowUserProperty, string>();
                }

                workflowUser.AddlProperties[property] = value;
            }
            else if (property == Properties.IdProperty)
            {
                // Id and AccountName ignore the passed value and copy from the result, so the
                // attribute passes cannot overwrite them.
                workflowUser.Id = result.Id;
            }
            else if (property == Properties.AccountNameProperty)
            {
                workflowUser.AccountName = result.AccountName;
            }
            else if (property == Properties.DisplayNameProperty)
            {
                workflowUser.DisplayName = value;
            }
            else if (property == Properties.EmailProperty)
            {
                workflowUser.Email = value;
            }
            else if (property == Properties.FolderProperty)
            {
                // Properties matching none of these branches are not stored on the user.
                workflowUser.WorkingFolder = value;
            }
        }

        private void PopulateAttributes(LFConnection connection, TrusteeResult result)
        {
            try
            {
                string lfQlCommand = string.Empty;
                // On Lfso81 or later, an Id that parses as an integer is queried by account name
                // and any other Id, such as a SID, by SID; older versions always query by account
                // name. For example, Id "42" uses the name query.
                if ((int)connection.Version >= (int)LfsoVersion.Lfso81)
                {
                    int trusteeId;
                    if(int.TryParse(result.Id, out trusteeId))
                    {
                        lfQlCommand = FormatLFQLCommand(lfqlQueryPropertiesByName, result.AccountName);
                    }
                    else
                    {
                        lfQlCommand = FormatLFQLCommand(lfqlQueryPropertiesBySID, result.Id);
                    }
                }
                else
                {
                    lfQlCommand = FormatLFQLCommand(lfqlQueryPropertiesByName, result.AccountName);
                }

                using (var query = connection.Repository.RunQuery(lfQlCommand))
                {
                    while (query.MoveNext())
                    {
                        // Column indexes start at 1 here. A name that appears twice keeps the
                        // later value.
                        string attrName = query.GetColumnByIndexAsString(1);
                        string attrVal = query.GetColumnByIndexAsString(2);
                        result.Attributes[attrName] = attrVal;
                    }
                }
            }
            catch (Exception e)
            {
                // Failures are swallowed, and the result keeps whatever attributes were read
                // before the error.
                Obnevio.Workflow.WfLog.HandleExceptionDontCare(e);
            }
        }

        private void PopulateProxyAttributes(LFConnection connection, TrusteeResult result)
        {
            // The list is built once, on the first proxy lookup.
            if (this.displayNameAttrList == null)
            {
                this.displayNameAttrList = new List<string>();
                this.displayNameAttrList.Add(Properties.DisplayNameProperty.SearchValue);
                this.displayNameAttrList.Add(Properties.EmailProperty.SearchValue);
            }
            this.PopulateAttributes(connection, result, this.displayNameAttrList);
        }

        private void PopulateAttributes(LFConnection connection, TrusteeResult result, List<string> attributes)
        {
            try
            {
                string lfQlCommand = null;
                if ((int)connection.Version >= (int)LfsoVersion.Lfso81)
                {
                    int trusteeId;
                    if (int.TryParse(result.Id, out trusteeId))
                    {
                        lfQlCommand = FormatLFQLCommand(lfqlQueryPropertiesByName, result.AccountName);
                    }
                    else
                    {
                        lfQlCommand = FormatLFQLCommand(lfqlQueryPropertiesBySID, result.Id);
                    }
                }
                else
                {
                    lfQlCommand = FormatLFQLCommand(lfqlQueryPropertiesByName, result.AccountName);
                }

                // For the attributes a and b the query gains " AND ( TA.attr_name = a OR
                // TA.attr_name = b)", with each name escaped. A null or empty list adds no filter,
                // so every attribute is fetched.
                StringBuilder builder = new StringBuilder(lfQlCommand);
                if (attributes != null && attributes.Count > 0)
                {
                    for (int i = 0; i < attributes.Count; i++)
                    {
                        if (i == 0)
                        {
                            builder.AppendFormat(" AND ( TA.attr_name = {0}", LfqlHelper.EscapeLfqlString(attributes[i]));
                        }
                        else
                        {
                            builder.AppendFormat(" OR  TA.attr_name = {0}", LfqlHelper.EscapeLfqlString(attributes[i]));
                        }

                        if (i == attributes.Count - 1)
                        {
                            builder.Append(")");
                        }
                    }
                }

                // Rows are stored just as in the unfiltered overload, and errors are likewise
                // swallowed below.
                using (var query = connection.Repository.RunQuery(builder.ToString()))
                {
                    while (query.MoveNext())
                    {
                        string attrName = query.GetColumnByIndexAsString(1);
                        string attrVal = query.GetColumnByIndexAsString(2);
                        result.Attributes[attrName] = attrVal;
                    }
                }
            }
            catch (Exception e)
            {
                Obnevio.Workflow.WfLog.HandleExceptionDontCare(e);
            }
        }

        /// <summary>
        /// Builds a trustee search for a specific trustee given an account or a group name. Must be called on a open connection.
        /// </summary>
        /// <param name="connection">The open connection.</param>
        /// <param name="searchString">The search string.</param>
        /// <param name="allowWildcard">Option to do a wildcard search.</param>
        /// <returns>The trustee search results.</returns>
        private List<TrusteeResult> SearchForTrusteeByAccountName(LFConnection connection, string searchString, bool allowWildcard)
        {
            try
            {
                string lfqlQueryString = null;
                // Wildcard matching is used only when the caller asks for it; otherwise the name
                // must match exactly.
                if (allowWildcard)
                {
                    lfqlQueryString = FormatLFQLCommand(lfqlSearchForTrusteeWithNameWildcard, searchString);
                }
                else
                {
                    lfqlQueryString = FormatLFQLCommand(lfqlSearchForTrusteeWithName, searchString);
                }
                List<TrusteeResult> trusteeResults = null;

                using (var query = connection.Repository.RunQuery(lfqlQueryString))
                {
                    // A null query result is treated as no rows, so the fallbacks below still run.
                    if (query != null)
                    {
                        trusteeResults = this.ProcessQueryResults(query);
                    }
                    else
                    {
                        trusteeResults = new List<TrusteeResult>();
                    }
                }

                // Check if the user is a domain\user
                if (trusteeResults.Count == 0)
                {
                    // With no repository rows, the raw string is tried as a domain account; a
                    // failure is ignored and the next fallback runs.
                    try
                    {
                        if (!string.IsNullOrWhiteSpace(searchString))
                        {
                            var account = connection.Repository.LookupDomainAccount(searchString);
                            var tr = new TrusteeResult();
                            tr.AccountName = account.Name;
                            tr.Id = account.SID;
                            tr.IsGroup = !(account.IsUser);
                            tr.SID = account.SID;
                            trusteeResults.Add(tr);
                        }
                    }
                    catch
                    {
                    }
                }

                if (trusteeResults.Count == 0)
                {
                    // A string containing '@' is then tried through GetTrustee with the string
                    // itself.
                    if (searchString.IndexOf('@') != -1)
                    {
                        try
                        {
                            if (!string.IsNullOrWhiteSpace(searchString))
                            {
                                var account = connection.Repository.GetTrustee(searchString);
                                var tr = new TrusteeResult();
                                tr.AccountName = account.Name;
                                tr.Id = account.SID;
                                tr.IsGroup = !(account.IsUser);
                                tr.SID = account.SID;
                                trusteeResults.Add(tr);
                            }
                        }
                        catch (Exception e)
                        {
                            Obnevio.Workflow.WfLog.TraceVerbose(e.ToString());
                        }
                    }

                    // The last fallback runs only when the string has neither a backslash nor an
                    // '@'.
                    int backSlashIndex = searchString.IndexOf('\\');
                    if(backSlashIndex == -1)
                    {
                        backSlashIndex = searchString.IndexOf('@');
                    }
                    // Try the different option
                    if (backSlashIndex == -1 && trusteeResults.Count == 0 && !string.IsNullOrWhiteSpace(searchString))
                    {
                        try
                        {
                            // On RepositoryAccess104 or later, the bare name is qualified with the
                            // current process's domain: "name" becomes "DOMAIN\name", where DOMAIN
                            // is Environment.UserDomainName.
                            if ((int)connection.Version >= (int)LfsoVersion.RepositoryAccess104)
                            {
                                searchString = string.Format(@"{0}\{1}", Environment.UserDomainName, searchString);
                            }

                            var account = connection.Repository.LookupDomainAccount(searchString);
                            var tr = new TrusteeResult();
                            tr.AccountName = account.Name;
                            tr.Id = account.SID;
                            tr.IsGroup = !(account.IsUser);
                            tr.SID = account.SID;
                            trusteeResults.Add(tr);
                        }
                        catch (COMException ex)
                        {
                            // That one COM error code is only traced verbosely; any other
                            // COMException goes to HandleExceptionDontCare.
                            if (ex.ErrorCode == unchecked((int)0x80040304))
                            {
                                Obnevio.Workflow.WfLog.TraceVerbose(ex.ToString());
                            }
                            else
                            {
                                Obnevio.Workflow.WfLog.HandleExceptionDontCare(ex);
                            }
                        }
                    }
                }

                return trusteeResults;
            }
            catch (COMException ex)
            {
                if (ex.ErrorCode == unchecked((int)0x80040304))
                {
                    Obnevio.Workflow.WfLog.TraceVerbose(ex.ToString());
                }
                else
                {
                    Obnevio.Workflow.WfLog.HandleExceptionDontCare(ex);
                }
            }
            catch (Exception e)
            {
                Obnevio.Workflow.WfLog.HandleExceptionDontCare(e);
            }

            // Every failure path returns an empty list and never null, which lets callers index or
            // AddRange without a null check.
            return new List<TrusteeResult>();
        }

        private TrusteeResult SearchForTrusteeBySID(LFConnection connection, string searchString)
        {
            try
            {
                int trusteeId;
                // SID-shaped means starting with an uppercase S, which is case-sensitive unlike
                // GetTrustee, and containing a dash; any other string is tried as an integer
                // trustee id.
                if (!string.IsNullOrEmpty(searchString) && searchString.StartsWith("S") && searchString.Contains("-"))
                {
                    var query = FormatLFQLCommand(lfqlSearchForTrusteeWithSID, searchString);
                    using (var result = connection.Repository.RunQuery(query))
                    {
                        var trusteeResults = ProcessQueryResults(result);
                        if (trusteeResults != null && trusteeResults.Count > 0)
                        {
                            // The first repository row wins; only when there is none is the
                            // security identifier lookup below tried.
                            return trusteeResults[0];
                        }
                    }

                    // Also in security identifiers
                    try
                    {
                        // The SecurityIdentifier constructor throws on a malformed SID string,
                        // which ends up in the empty catch and a null result.
                        if (!string.IsNullOrEmpty(searchString) && searchString.StartsWith("S") && searchString.Contains("-"))
                        {
                            var securityIdentifier = new SecurityIdentifier(searchString);
                            var idInfo = connection.Repository.GetTrusteeBySID(searchString);
                            return new TrusteeResult()
                            {
                                AccountName = idInfo.Name,
                                Id = idInfo.SID,
                                SID = idInfo.SID,
                                IsGroup = !idInfo.IsUser
                            };
                        }
                    }
                    catch
                    {
                    }
                }

                else if (int.TryParse(searchString, out trusteeId))
                {
                    // For an integer id the returned Id is the input string, while the SID comes
                    // from the trustee.
                    try
                    {
                        var userInfo = connection.Repository.GetTrustee(trusteeId);
                        return new TrusteeResult()
                        {
                            AccountName = userInfo.Name,
                            SID = userInfo.SID,
                            Id = searchString,
                            IsGroup = !userInfo.IsUser
                        };
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception e)
            {
                Obnevio.Workflow.WfLog.TraceVerbose(e.ToString());
            }

            return null;
        }

        private void SearchForTrusteesByProperty(LFConnection connection, string propName, string searchString, List<TrusteeResult> results)
        {
            try
            {
                string query = null;
                // With no property name, the search matches any attribute whose value is LIKE the
                // search string.
                if (string.IsNullOrEmpty(propName))
                {
                    query = FormatLFQLCommand(lfqlQueryPropertiesFormatString, searchString);
                }
                else
                {
                    query = FormatLFQLCommand(lfqlQuerySinglePropertyFormatString, propName, searchString);
                }

                using (var queryResult = connection.Repository.RunQuery(query))
                {
                    // Matches are appended to the caller's list, so repeated calls can add the
                    // same trustee more than once.
                    results.AddRange(this.ProcessQueryResults(queryResult));
                }
            }
            catch (Exception e)
            {
                // Unlike most helpers here, failures go to HandleException, and the caller's list
                // keeps whatever it held before.
                Obnevio.Workflow.WfLog.HandleException(e);
            }
        }

        /// <summary>
        /// This is for providing fast proxy queries. When there is no chance of domain proxies being added.
        /// </summary>
        /// <param name="searchString"></param>
        /// <returns></returns>
        private TrusteeResult RetrieveProxyResultByAccountName(LFConnection connection, string searchString)
        {
            try
            {
                // Newer connections call the repository by name directly; older ones read the
                // first row of the LFQL query.
                if((int)connection.Version >= (int)LfsoVersion.RepositoryAccess104)
                {
                    return ProcessProxyQueryResult(connection.Repository.GetTrusteeByName(searchString));
                }

                string query = FormatLFQLCommand(lfqlQueryProxyTrusteeQueryByName, searchString);
                using (var queryResult = connection.Repository.RunQuery(query))
                {
                    return this.ProcessProxyQueryResult(queryResult);
                }
            }
            catch (Exception e)
            {
                // Any failure gives null, which callers treat as not found.
                Obnevio.Workflow.WfLog.HandleExceptionDontCare(e);
            }

            return null;
        }

        private TrusteeResult RetrieveProxyTrusteeQueryBySID(LFConnection connection, string userSID)
        {
            try
            {
                // Newer connections look up by SID directly; older ones compare the value with
                // trustee_id in LFQL.
                if ((int)connection.Version >= (int)LfsoVersion.RepositoryAccess104)
                {
                    return ProcessProxyQueryResult(connection.Repository.GetTrusteeBySID(userSID));
                }

                string query = FormatLFQLCommand(lfqlQueryProxyTrusteeQueryBySID, userSID);
                using (var queryResult = connection.Repository.RunQuery(query))
                {
                    return this.ProcessProxyQueryResult(queryResult);
                }
            }
            catch (Exception e)
            {
                Obnevio.Workflow.WfLog.HandleExceptionDontCare(e);
            }

            return null;
        }

        private static TrusteeResult ProcessProxyQueryResult(ILFSecurableTrustee trustee)
        {
            // IsGroup stays false and Attributes stays empty, so callers set the group flag and
            // fetch attributes themselves.
            return new TrusteeResult()
            {
                Id = trustee.SID,
                AccountName = trustee.Name,
                SID = trustee.SID
            };
        }

        // Returns a TrusteeResult for the first row that was found in the query.
        private TrusteeResult ProcessProxyQueryResult(LFQueryResult queryResult)
        {
            // Only the first row is read; Id is column 1 until column 3 supplies a SID, which then
            // replaces it, and a missing third column is ignored.
            if (queryResult.MoveNext())
            {
                TrusteeResult result = new TrusteeResult();
                result.Id = queryResult.GetColumnByIndexAsString(1);
                result.AccountName = queryResult.GetColumnByIndexAsString(2);
                try
                {
                    result.SID = queryResult.GetColumnByIndexAsString(3);
                    result.Id = result.SID;
                }
                catch
                {
                }
                return result;
            }

            return null;
        }

        // Returns list of TrusteeResult, one for each row that was found in the query.
        private List<TrusteeResult> ProcessQueryResults(LFQueryResult queryResult)
        {
            // Rows are collected in query order.
            List<TrusteeResult> trusteeResults = new List<TrusteeResult>();
            // Rows are deduplicated by account name without regard to case, and the first row
            // wins: two rows for "Admins" and "admins" give one result.
            var nameCache = new Dictionary<string, TrusteeResult>(StringComparer.OrdinalIgnoreCase);
            while (queryResult.MoveNext())
            {
                TrusteeResult trusteeResult = null;
                var accountName = queryResult.GetColumnByIndexAsString(2);
                if (!nameCache.ContainsKey(accountName))
                {
                    trusteeResult = new TrusteeResult();
                    trusteeResult.Id = queryResult.GetColumnByIndexAsString(1);
                    trusteeResult.AccountName = queryResult.GetColumnByIndexAsString(2);
                    trusteeResult.Attributes = new Dictionary<string, string>();
                    // A type column equal to "G" marks a group; any other value counts as a user.
                    trusteeResult.IsGroup = (queryResult.GetColumnByIndexAsString(3) == "G");

                    try
                    {
                        // When a fourth column exists, the SID becomes the Id; otherwise Id keeps
                        // the trustee_id value.
                        trusteeResult.SID = queryResult.GetColumnByIndexAsString(4);
                        trusteeResult.Id = trusteeResult.SID;
                    }
                    catch { }

                    nameCache[accountName] = trusteeResult;

                    // Olny non-repeats
                    trusteeResults.Add(trusteeResult);
                }
                else
                {
                    trusteeResult = nameCache[accountName];
                }
            }

            return trusteeResults;
        }

        #endregion Privates

        // This class stores properties members of the search result queries
        #region Private types

        /// <summary>
        /// Class used in user resolution queries
        /// </summary>
        private class TrusteeResult
        {
            /// <summary>
            /// Stored id, which the Id getter overrides with the SID for domain and LDAP accounts.
            /// </summary>
            private string id;

            public TrusteeResult()
            {
                // Attributes always starts as an empty dictionary, so the attribute code can index
                // it without a null check.
                this.Attributes = new Dictionary<string, string>();
            }

            public string Id
            {
                // For a domain or LDAP name with a SID, the SID is returned: AccountName
                // "DOMAIN\name" with a SID set returns that SID even after Id is set to "7". Other
                // accounts return the stored id.
                get
                {
                    // switch to using the sid for domain accounts.
                    if (this.IsNotLFAccount && !string.IsNullOrEmpty(this.SID))
                    {
                        return this.SID;
                    }
                    return this.id;
                }
                set
                {
                    this.id = value;
                }
            }

            public bool IsNotLFAccount
            {
                // A name with a backslash or an '@', or one containing all three of "CN=", "OU="
                // and "DC=", counts as a non-repository account; a null name does not.
                get
                {
                    // check if it is a domain accoun
                    if (this.AccountName != null)
                    {
                        if (this.AccountName.Contains("\\") || this.AccountName.Contains("@"))
                        {
                            return true;
                        }
                        // or a LDAP account
                        else if (this.AccountName.Contains("CN=") && this.AccountName.Contains("OU=") && this.AccountName.Contains("DC="))
                        {
                            return true;
                        }
                    }
                    return false;
                }
            }

            public string AccountName { get; set; }
            public bool IsGroup { get; set; }
            public string SID { get; set; }
            /// <summary>
            /// The setter allows replacing the dictionary; ProcessQueryResults does so with a new
            /// empty one.
            /// </summary>
            public Dictionary<string, string> Attributes { get; set; }

            public override string ToString()
            {
                // The account name is the text form, and it may be null.
                return this.AccountName;
            }
        }

        #endregion Private types

        /// <summary>
        /// Maps an account name to the repository's trustee name, so repeated searches avoid a
        /// repository call for each domain account.
        /// </summary>
        public class LDAPAccountNameCache
        {
            /// <summary>
            /// Named memory cache owned by this instance; entries expire 15 minutes after their
            /// last read.
            /// </summary>
            private MemoryCache cache = new MemoryCache("lf_ldap_account_names", null);
            /// <summary>
            /// Lets many readers check the cache at once while a miss is filled under a single
            /// writer.
            /// </summary>
            private ReaderWriterLockSlim cacheLock = new ReaderWriterLockSlim();

            public string GetAccountName(LFConnection connection, string accountName)
            {
                // Get Lock
                using(new Obnevio.ReadLock(cacheLock))
                {
                    // A cached non-empty string is returned; an empty string or any other cached
                    // value returns the name as passed.
                    var value = cache.Get(accountName, null);
                    if (value != null)
                    {
                        if(value is string && !string.IsNullOrEmpty((string)value))
                        {
                            return value as string;
                        }
                        // string is empty, return accountname
                        return accountName;
                    }
                }

                // Aqcuire outside of a read lock
                using (new Obnevio.WriteLock(cacheLock))
                {
                    // Checked again under the write lock because another thread may have filled
                    // the entry between releasing the read lock and taking the write lock.
                    var value = cache.Get(accountName, null);
                    if (value != null)
                    {
                        if (value is string && !string.IsNullOrEmpty((string)value))
                        {
                            return value as string;
                        }
                        // string is empty, return accountname
                        return accountName;
                    }

                    // Not acquiringfrom the cache
                    var tr = connection.Repository.GetTrusteeByName(accountName);

                    // only update the value.
                    var policy = new CacheItemPolicy();
                    // The expiry is sliding, so each read pushes it back another 15 minutes.
                    policy.SlidingExpiration = TimeSpan.FromMinutes(15);
                    // The repository's trustee name is stored, and also returned, for the account
                    // name used as the key.
                    cache.Set(accountName, tr.Name, policy, null);

                    return tr.Name;
                }
            }
        }
    }

}
