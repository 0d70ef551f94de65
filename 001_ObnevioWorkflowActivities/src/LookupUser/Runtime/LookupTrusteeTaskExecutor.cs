/*
 * Resolves a trustee (a user or a group) from task options and packages it as the result of a
 * workflow task. Execute drives the run. ResolveUser picks a provider and calls FindUser, then the
 * flags filter the match or swap it for its first manager. Round-robin routing may replace a group
 * with one member, and a working folder is chosen from ProcessFolderMap, the custom folder or the
 * user's own folder. GetEmailToken and GetManagerToken build mailbox strings, and group members or
 * managers can be written to a trustee listing file. Exceptions are caught in Execute and returned
 * as the result's critical error.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;
using System.Workflow.Runtime;

using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DirectoryServices;
using Obnevio.Workflow.ComponentModel.IO;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Runtime.Systems.Delegator;
using Obnevio.Workflow.Runtime.Systems.Tasks;

namespace Obnevio.Workflow.Activities.LookupUser.Runtime
{
    /// <summary>
    /// Runs the lookup for LookupTrusteeTaskOptions and registers a matching task service with each
    /// workflow runtime it is attached to.
    /// </summary>
    public class LookupTrusteeTaskExecutor : TaskExecutorBase<LookupTrusteeTaskOptions>
    {
        /// <summary>
        /// Task service exposed as ILookupTrusteeTaskService. Beyond its base class, it only
        /// reports the task type it was constructed with.
        /// </summary>
        class LookupUserTaskService : TaskRuntimeServiceBase, ILookupTrusteeTaskService
        {
            private string taskType;

            public LookupUserTaskService(ITaskRuntime runtime, string taskType)
                : base(runtime)
            {
                this.taskType = taskType;
            }

            protected override string TaskType
            {
                get { return taskType; }
            }
        }

        public override void NotifyWorkflowRuntimeAdded(WorkflowRuntime runtime)
        {
            // The lookup service is added before the base handler runs, so it is already in the
            // runtime when the base setup executes.
            runtime.AddService(new LookupUserTaskService(Runtime, TaskType));
            base.NotifyWorkflowRuntimeAdded(runtime);
        }

        /// <summary>
        /// Creates the service only when the requested type is ILookupTrusteeTaskService or a type
        /// that implements it, and returns true to report that the request was handled. Any other
        /// type yields false and adds nothing.
        /// </summary>
        public override bool HandleMissingTaskService(WorkflowRuntime runtime, Type taskServiceType)
        {
            if (typeof(ILookupTrusteeTaskService).IsAssignableFrom(taskServiceType))
            {
                runtime.AddService(new LookupUserTaskService(Runtime, TaskType));
                return true;
            }

            return false;
        }

        /// <summary>
        /// Finds an user based on the search value provided.
        /// </summary>
        protected override ITaskResult Execute(LookupTrusteeTaskOptions options, TaskExecutorContext status)
        {
            // Created outside the try so that the catch at the end can store a failure on it. The
            // method returns this result instead of throwing.
            TaskResult result = new TaskResult();
            try
            {
                LookupTrusteeTaskResult lookupTaskResult = new LookupTrusteeTaskResult();

                // step 1: try resolve user
                WorkflowUserProvider provider;
                // provider receives the execution clone that did the search; later steps use it to
                // resolve managers, members and email addresses.
                WorkflowUser workflowUser = ResolveUser(options, out provider);

                // step 2: determine intended user
                List<WorkflowUserProxy> retrieveManagers = null;
                // A match of the wrong kind is discarded, either a user when only groups were
                // asked for or a group when only users were asked for. It then ends in the
                // lookup-failed error below.
                if (workflowUser != null && options.HasOption(LookupTrusteeOptionFlags.RetrieveGroup) && !workflowUser.IsGroup)
                    workflowUser = null;
                else if (workflowUser != null && options.HasOption(LookupTrusteeOptionFlags.RetrieveUser) && workflowUser.IsGroup)
                    workflowUser = null;

                // step 3: get managers (if asked for) for user or first user in a list of users
                bool inputWasFound = workflowUser != null;
                // Keeps the found trustee's display text, so a missing-manager error names that
                // trustee rather than the raw search value.
                string managerSearchValue = null;
                if (workflowUser != null && options.HasOption(LookupTrusteeOptionFlags.RetrieveManagers))
                {
                    managerSearchValue = workflowUser.ToString();
                    // The whole manager list is copied for WriteOutManagers before workflowUser is
                    // replaced by the first manager.
                    retrieveManagers = new List<WorkflowUserProxy>(workflowUser.Managers);

                    // With no managers the trustee is dropped, and since inputWasFound is already
                    // true the no-manager error follows. Otherwise the first manager, resolved to
                    // a full user, is used for every later step.
                    if (workflowUser.Managers.Count == 0)
                        workflowUser = null;
                    else
                        provider.TryResolveQualifiedName(workflowUser.Managers[0].QualifiedName, out workflowUser); // get real user not proxy
                }

                // NoManagerWasFoundForTrustee is raised when the trustee resolved but had no
                // managers. LookupUserFailed is raised when nothing matched or the kind filter
                // discarded the match.
                if (workflowUser == null)
                {
                    if (managerSearchValue == null)
                        managerSearchValue = options.SearchValue;

                    if (inputWasFound && options.HasOption(LookupTrusteeOptionFlags.RetrieveManagers))
                        throw WER.NewInvalidOperationException(WFErr.NoManagerWasFoundForTrustee, managerSearchValue, options.ProviderName);
                    else
                        throw WER.NewInvalidOperationException(WFErr.LookupUserFailed, managerSearchValue, options.ProviderName);
                }

                // FirstUser is built from the looked-up trustee before any round-robin choice;
                // only its WorkingFolder is overwritten after the loop.
                lookupTaskResult.FirstUser = TranslateUser(workflowUser);

                // step 4: get breakdown if using round robin
                //         if chosen member has no working folder, pick next member
                string folder = null;
                bool goToNextGroup = false;
                // originalGroup stays fixed while workflowUser may change to each round-robin
                // member. lastGroupTried records the first member found without a folder, so a
                // full cycle through the group can be detected.
                WorkflowUser originalGroup = workflowUser;
                WorkflowUser lastGroupTried = null;
                // Runs once, unless round-robin routing over a group picks a member with no
                // folder; then another member is requested.
                do
                {
                    goToNextGroup = false;
                    if (options.HasOption(LookupTrusteeOptionFlags.RoundRobinRouting) && originalGroup.IsGroup)
                    {
                        GroupRoutingService service = new GroupRoutingService();
                        // Each call asks the routing service for the next member under this
                        // subscription. RoundRobinUser is overwritten on each pass, so it ends as
                        // the member actually chosen.
                        workflowUser = service.RequestNextUser(options.SubscriptionId, originalGroup);
                        lookupTaskResult.RoundRobinUser = TranslateUser(workflowUser);
                    }

                    // step 5: get the working folder
                    if (options.FolderMap != null)
                    {
                        // Folder precedence is the folder map match, then the custom folder, then
                        // the user's own working folder. Blank or whitespace values fall through
                        // to the next source.
                        TrusteeFolderMapItem item = ProcessFolderMap(options, workflowUser);
                        if (item != null)
                            folder = item.Folder;
                    }

                    if (string.IsNullOrWhiteSpace(folder))
                        folder = options.CustomFolder;

                    if (string.IsNullOrWhiteSpace(folder))
                        folder = workflowUser.WorkingFolder;

                    // Under round robin, a member with no folder adds a warning and forces another
                    // pass. Example: members A and B both lack folders. A is recorded and warned
                    // about, then B is warned about. When A comes round again it matches
                    // lastGroupTried and NoValidFolders is thrown.
                    if (options.HasOption(LookupTrusteeOptionFlags.RoundRobinRouting) && originalGroup.IsGroup && string.IsNullOrWhiteSpace(folder))
                    {
                        Exception innerException = WER.NewInvalidOperationException(WFErr.UserHadNoFolder, workflowUser.ToString());
                        lookupTaskResult.Warnings.Add(innerException.Message);
                        goToNextGroup = true;

                        if (lastGroupTried == null)
                        {
                            lastGroupTried = workflowUser;
                        }
                        else if (lastGroupTried.Id == workflowUser.Id)
                        {
                            // if we have already come back to the same user after finding none of the users have any folder assignment 
                            // then we will stop the search for any potential user.
                            throw WER.NewInvalidOperationException(WFErr.NoValidFolders);
                        }
                    }
                    else if (options.HasOption(LookupTrusteeOptionFlags.ReturnUserWithValidFolderOnly) && string.IsNullOrWhiteSpace(folder))
                    {
                        // Without round robin, a missing folder adds a warning only when
                        // ReturnUserWithValidFolderOnly is set, and the user is still returned.
                        // The error code passed differs for groups and users.
                        int errorCode = (workflowUser.IsGroup) ? 712 : 711;
                        Exception innerException = WER.NewInvalidOperationException(errorCode, workflowUser.ToString());
                        lookupTaskResult.Warnings.Add(innerException.Message);
                    }

                } while (goToNextGroup);

                // Set after the loop, so FirstUser carries the folder chosen for the final member
                // when round robin ran, or for the trustee itself otherwise.
                lookupTaskResult.FirstUser.WorkingFolder = folder;

                // step 6: get email token
                if (options.HasOption(LookupTrusteeOptionFlags.CreateGroupEmailToken))
                {
                    // The group email list always comes from the original trustee's members. The
                    // round-robin member is given the same array.
                    lookupTaskResult.FirstUser.GroupEmail = GetEmailToken(options, originalGroup, provider, lookupTaskResult);
                    if (lookupTaskResult.RoundRobinUser != null)
                        lookupTaskResult.RoundRobinUser.GroupEmail = lookupTaskResult.FirstUser.GroupEmail;
                }

                // step 6: get "email to my manager" token
                if (options.HasOption(LookupTrusteeOptionFlags.CreateManagerToken))
                {
                    // With round robin, FirstUser gets the group's managers and RoundRobinUser
                    // gets the chosen member's managers. Without it, FirstUser gets the managers
                    // of the trustee in workflowUser.
                    WorkflowUser managerUser = workflowUser;
                    if (lookupTaskResult.RoundRobinUser != null)
                        managerUser = originalGroup;

                    lookupTaskResult.FirstUser.ManagersEmail = GetManagerToken(options, managerUser, provider, lookupTaskResult, status);
                    if (lookupTaskResult.RoundRobinUser != null)
                        lookupTaskResult.RoundRobinUser.ManagersEmail = GetManagerToken(options, workflowUser, provider, lookupTaskResult, status);
                }

                // step 7: convert to tl file if group and asked to get members
                // or convert managers to tl file
                if (workflowUser.IsGroup)
                {
                    // Tests the final workflowUser: after round robin this is the chosen member,
                    // and after RetrieveManagers it is the first manager. Without GetGroupMembers
                    // only the member count is reported. A non-group with a captured manager list
                    // writes the managers out instead.
                    if (options.HasOption(LookupTrusteeOptionFlags.GetGroupMembers))
                        WriteOutGroupMembers(options, workflowUser, provider, lookupTaskResult);
                    else
                        lookupTaskResult.ResultCount = workflowUser.GroupMembers.Count;
                }
                else if (retrieveManagers != null)
                    WriteOutManagers(options, retrieveManagers, provider, lookupTaskResult);

                result.SetResult(lookupTaskResult);
            }
            catch (Exception exception)
            {
                // Every failure ends here, including the lookup errors thrown above. Warnings
                // gathered before the failure are not returned, because SetResult was never
                // reached.
                result.CriticalError = exception;
            }

            return result;
        }

        /// <summary>
        /// Attempts to resolve the user and return it as a WorkflowUser.
        /// 
        /// Will return null if no user anywhere
        /// </summary>
        internal static WorkflowUser ResolveUser(
            LookupTrusteeTaskOptions options,
            out WorkflowUserProvider provider)
        {
            WorkflowUser retVal = null;
            provider = null;

            // The property hint names the user property FindUser tries first. The branches that
            // search by account replace it.
            WorkflowUserPropertyProxy property = new WorkflowUserPropertyProxy(options.PropertyHint);
            WorkflowUserProviderProxy proxy = new WorkflowUserProviderProxy(options.ProviderName, null);

            // figure out the search value; if user has strung together
            // provider + search value, then we need to parse it out
            string searchValue = options.SearchValue;

            ResolutionContext resolutionContext = new ResolutionContext();
            // Member loading is turned on only for GetGroupMembers and CreateGroupEmailToken, the
            // two options that list or mail the members.
            resolutionContext.ResolveGroupMembers = (options.HasOption(LookupTrusteeOptionFlags.GetGroupMembers) || options.HasOption(LookupTrusteeOptionFlags.CreateGroupEmailToken));
            resolutionContext.ResolveGroups = false; // we dont need to know the user's groups
            // Managers are loaded for the manager token and for RetrieveManagers, which reads
            // workflowUser.Managers.
            resolutionContext.ResolveManagers = (options.HasOption(LookupTrusteeOptionFlags.CreateManagerToken) || options.HasOption(LookupTrusteeOptionFlags.RetrieveManagers));

            // try search for exact user -- prefix first 
            if (proxy != null)
                provider = UserManager.GetProvider(proxy.QualifiedName);

            // Resolution order: first the provider named in the options, then a provider encoded
            // in a qualified-name search value. For the "lf" prefix it is a provider on the server
            // given by RepositoryHint, and for other prefixes any provider with that prefix. A
            // plain search value is tried against each provider in turn.
            if (provider == null)
            {
                string proxyPrefix, proxyPath, proxyAccount, proxySid;
                // When the search value parses as a qualified name, its prefix and path identify
                // the provider to use.
                if (WorkflowUserProvider.TryParseQualifiedname(searchValue, out proxyPrefix, out proxyPath, out proxyAccount, out proxySid))
                {
                    provider = UserManager.GetProvider(WorkflowUserProvider.CreateProviderQualifiedName(proxyPrefix, proxyPath));
                    if (provider != null)
                    {
                        provider = provider.CreateExecutionClone(resolutionContext); // get a working copy (e.g. with account @ domain-name set)
                        retVal = FindUser(provider, property, searchValue, options.HasOption(LookupTrusteeOptionFlags.RetrieveUser), options.HasOption(LookupTrusteeOptionFlags.RetrieveGroup));
                    }
                    else if (string.Equals(proxyPrefix, "lf", StringComparison.OrdinalIgnoreCase))
                    {
                        // check if we know what server we want to look in
                        string serverPath = options.RepositoryHint;

                        // With no repository hint nothing is searched, and the method returns null
                        // with provider still null.
                        if (!string.IsNullOrEmpty(serverPath))
                        {
                            provider = UserManager.GetProvider(WorkflowUserProvider.CreateProviderQualifiedName(proxyPrefix, serverPath));

                            if (provider != null)
                            {
                                provider = provider.CreateExecutionClone(resolutionContext); // get a working copy (e.g. with account @ domain-name set)
                                // The search switches to the account property, using the part
                                // parsed into proxySid as the value instead of the full qualified
                                // name.
                                property = new WorkflowUserPropertyProxy("account");
                                searchValue = proxySid;
                                retVal = FindUser(provider, property, searchValue, options.HasOption(LookupTrusteeOptionFlags.RetrieveUser), options.HasOption(LookupTrusteeOptionFlags.RetrieveGroup));
                            }
                        }
                    }
                    else
                    {
                        property = new WorkflowUserPropertyProxy("account");
                        searchValue = proxySid;

                        // check for any user with the prefix
                        foreach (WorkflowUserProvider userProvider in UserManager.Providers)
                        {
                            // Each provider whose prefix matches is tried until one finds the
                            // user. A clone that finds nothing is discarded, so provider stays
                            // null when none succeed.
                            if (provider == null && string.Equals(proxyPrefix, userProvider.Prefix, StringComparison.OrdinalIgnoreCase))
                            {
                                WorkflowUserProvider tmpProvider = userProvider.CreateExecutionClone(resolutionContext); // get a working copy (e.g. with account @ domain-name set)
                                retVal = FindUser(tmpProvider, property, searchValue, options.HasOption(LookupTrusteeOptionFlags.RetrieveUser), options.HasOption(LookupTrusteeOptionFlags.RetrieveGroup));

                                if (retVal != null)
                                {
                                    provider = tmpProvider;
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // find user in any materialized provider
                    foreach (WorkflowUserProvider testProvider in UserManager.Providers)
                    {
                        // provider is reassigned on each pass. When no provider finds anything, it
                        // is left as the clone of the last one tried, or null if there are no
                        // providers.
                        provider = testProvider.CreateExecutionClone(resolutionContext); // get a working copy (e.g. with account @ domain-name set)
                        retVal = FindUser(provider, property, searchValue, options.HasOption(LookupTrusteeOptionFlags.RetrieveUser), options.HasOption(LookupTrusteeOptionFlags.RetrieveGroup));

                        if (retVal != null)
                            break;
                    }
                }
            }
            else
            {
                // A provider named in the options is cloned and searched with the unparsed search
                // value and the original property hint.
                provider = provider.CreateExecutionClone(resolutionContext); // get a working copy (e.g. with account @ domain-name set)
                retVal = FindUser(provider, property, searchValue, options.HasOption(LookupTrusteeOptionFlags.RetrieveUser), options.HasOption(LookupTrusteeOptionFlags.RetrieveGroup));
            }

            return retVal;
        }

        /// <summary>
        /// Translates a WorkflowUser to a TaskUser, which is output of all LookupTrustee Task.
        /// </summary>
        internal static LookupTrustee TranslateUser(WorkflowUser workflowUser)
        {
            // Copies the identity fields into the task's output type. DefaultFolder keeps the
            // user's own working folder, while Execute sets WorkingFolder separately.
            LookupTrustee user = new LookupTrustee();

            user.Id = workflowUser.Id;
            user.DisplayName = workflowUser.DisplayName;
            user.AccountName = workflowUser.AccountName;
            user.Email = workflowUser.Email;
            user.IsGroup = workflowUser.IsGroup;
            user.QualifiedName = workflowUser.QualifiedName;
            user.DefaultFolder = workflowUser.WorkingFolder;

            if (workflowUser.AddlProperties != null)
            {
                // Additional properties are stored under their property name, and the other
                // properties are applied after them through the same SetProperty call.
                foreach (KeyValuePair<WorkflowUserProperty, string> pair in workflowUser.AddlProperties)
                    user.SetProperty(pair.Key.Name, pair.Value);
            }

            if (workflowUser.OtherProperties != null)
            {
                foreach (KeyValuePair<string, string> pair in workflowUser.OtherProperties)
                    user.SetProperty(pair.Key, pair.Value);
            }

            return user;
        }

        /// <summary>
        /// Writes each resolvable member of the group to a trustee listing at the task's workflow
        /// file, creating its directory first. Reports the file and the number of trustees written.
        /// Members the provider cannot resolve are skipped, so ResultCount can be lower than the
        /// group size.
        /// </summary>
        private static void WriteOutGroupMembers(
            LookupTrusteeTaskOptions options,
            WorkflowUser workflowUser,
            WorkflowUserProvider provider,
            LookupTrusteeTaskResult taskResult)
        {
            if (workflowUser.IsGroup)
            {
                WFFileInfo wffi = new WFFileInfo(options.WorkflowFile);
                if (wffi != null)
                {
                    WFDirectoryInfo wfd = wffi.Directory;
                    if (!wfd.Exists) wfd.Create();
                }

                using (WindowsFileRef tlfileReference = wffi.GetWindowsFileReference())
                {
                    using (TrusteeListing listing = TrusteeListing.CreateForWrite(tlfileReference.WindowsPath, null, provider.Properties.AdditionalProperties))
                    {
                        foreach (WorkflowUserProxy proxy in workflowUser.GroupMembers)
                        {
                            WorkflowUser user;
                            if (provider != null && provider.TryResolveQualifiedName(proxy.QualifiedName, out user))
                            {
                                // get the default working folder
                                string defaultWorkingFolder = user.WorkingFolder;

                                // check the folder map
                                string folder = string.Empty;
                                if (options.FolderMap != null)
                                    folder = options.FolderMap.FindUserFolder(user.QualifiedName);

                                // check if we found none, check custom folder
                                if (string.IsNullOrWhiteSpace(folder))
                                    folder = options.CustomFolder;

                                // check if nothing specified, use working folder
                                if (string.IsNullOrWhiteSpace(folder))
                                    folder = defaultWorkingFolder;

                                // add to listing
                                listing.AddTrustee(user, folder);
                            }
                        }

                        taskResult.ResultFile = options.WorkflowFile;
                        taskResult.ResultCount = listing.TrusteeCount;
                    }
                }
            }
        }

        /// <summary>
        /// Produces the same listing output as WriteOutGroupMembers, but over the manager list
        /// captured before the trustee was replaced by its first manager. Here the folder checks
        /// use IsNullOrEmpty, so a whitespace-only map or custom folder is kept instead of falling
        /// through.
        /// </summary>
        private static void WriteOutManagers(
            LookupTrusteeTaskOptions options,
            List<WorkflowUserProxy> managers,
            WorkflowUserProvider provider,
            LookupTrusteeTaskResult taskResult)
        {
            WFFileInfo wffi = new WFFileInfo(options.WorkflowFile);
            if (wffi != null)
            {
                WFDirectoryInfo wfd = wffi.Directory;
                if (!wfd.Exists) wfd.Create();
            }

            using (WindowsFileRef tlfileReference = wffi.GetWindowsFileReference())
            {
                using (TrusteeListing listing = TrusteeListing.CreateForWrite(tlfileReference.WindowsPath, null, provider.Properties.AdditionalProperties))
                {
                    foreach (WorkflowUserProxy proxy in managers)
                    {
                        WorkflowUser user;
                        if (provider != null && provider.TryResolveQualifiedName(proxy.QualifiedName, out user))
                        {
                            // get the default working folder
                            string defaultWorkingFolder = user.WorkingFolder;

                            // check the folder map
                            string folder = string.Empty;
                            if (options.FolderMap != null)
                                folder = options.FolderMap.FindUserFolder(user.QualifiedName);

                            // check if we found none, check custom folder
                            if (string.IsNullOrEmpty(folder))
                                folder = options.CustomFolder;

                            // check if nothing specified, use working folder
                            if (string.IsNullOrEmpty(folder))
                                folder = defaultWorkingFolder;

                            // add to listing
                            listing.AddTrustee(user, folder);
                        }
                    }

                    taskResult.ResultFile = options.WorkflowFile;
                    taskResult.ResultCount = listing.TrusteeCount;
                }
            }
        }

        /// <summary>
        /// Builds one mailbox string for each manager that resolves and has an email address.
        /// MailAddress formats it as the quoted display text followed by the address in angle
        /// brackets. Managers without an email are left out with no warning.
        /// </summary>
        private static string[] GetManagerToken(
            LookupTrusteeTaskOptions options,
            WorkflowUser trustee,
            WorkflowUserProvider provider,
            LookupTrusteeTaskResult taskResult,
            TaskExecutorContext status)
        {
            List<string> emails = new List<string>();

            foreach (WorkflowUserProxy user in trustee.Managers)
            {
                try
                {
                    if (user != null)
                    {
                        WorkflowUser fullUser = null;
                        if (provider != null && provider.TryResolveQualifiedName(user.QualifiedName, out fullUser))
                        {
                            try
                            {
                                if (string.IsNullOrEmpty(fullUser.Email) == false)
                                {
                                    MailAddress address = new MailAddress(fullUser.Email, fullUser.ToString());
                                    emails.Add(address.ToString());
                                }
                            }
                            catch (FormatException formatError)
                            {
                                var err = string.Format("{0} [{1}-{2}]", formatError.Message, fullUser.Email, fullUser.ToString());
                                taskResult.Warnings.Add(err);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any other failure for one manager is logged as an activity warning carrying
                    // the workflow instance details, and the loop moves on to the next manager.
                    var exWfContext = new Exception(string.Format("Unable to resolve manager: '{0}'", user.QualifiedName), ex);
                    exWfContext.Data["InstanceId"] = status.InstanceId;
                    exWfContext.Data["WorkflowName"] = status.WorkflowName;
                    exWfContext.Data["WorkflowId"] = status.WorkflowId;
                    exWfContext.Data["DisplayName"] = user.DisplayName;

                    WfLog.HandleActivityWarning(exWfContext);
                }
            }

            return emails.ToArray();
        }

        /// <summary>
        /// Formats addresses the same way as GetManagerToken, but over the group's members. Only
        /// FormatException is caught here, so any other exception from resolving a member reaches
        /// Execute's catch and fails the task.
        /// </summary>
        private static string[] GetEmailToken(
            LookupTrusteeTaskOptions options,
            WorkflowUser trustee,
            WorkflowUserProvider provider,
            LookupTrusteeTaskResult taskResult)
        {
            List<string> groupEmails = new List<string>();

            foreach (WorkflowUserProxy user in trustee.GroupMembers)
            {
                WorkflowUser fullUser = null;
                if (provider != null && provider.TryResolveQualifiedName(user.QualifiedName, out fullUser))
                {
                    try
                    {
                        if (string.IsNullOrEmpty(fullUser.Email) == false)
                        {
                            MailAddress address = new MailAddress(fullUser.Email, fullUser.ToString());
                            groupEmails.Add(address.ToString());
                        }
                    }
                    catch (FormatException formatError)
                    {

                        var err = string.Format("{0} [{1}-{2}]", formatError.Message, fullUser.Email, fullUser.ToString());
                        taskResult.Warnings.Add(err);
                    }
                }
            }

            return groupEmails.ToArray();
        }

        /// <summary>
        /// Finds a user using the provider.  It will search first by the specified property, then by qualified name, then by a general search.
        /// </summary>
        private static WorkflowUser FindUser(
            WorkflowUserProvider provider,
            WorkflowUserPropertyProxy proxyProperty,
            string searchValue,
            bool findUsers,
            bool findGroups)
        {
            WorkflowUser retVal = null;

            // search by the provided property first, to be more specific with the search
            if (WorkflowUserProvider.IsQualifiedName(searchValue) == false)
            {
                if (proxyProperty != null && provider != null)
                {
                    WorkflowUserProperty strongProperty = provider.FindProperty(proxyProperty);

                    if (strongProperty != null)
                    {
                        // Asks for at most one match, and the first hit is returned at once.
                        IList<WorkflowUser> found = provider.FindUsersWithProperty(strongProperty, searchValue, 1, findUsers, findGroups);
                        if (found.Count > 0)
                            return found[0];
                    }
                }
            }

            // search by name/sid
            if (retVal == null && provider != null)
            {
                // The value is next tried as a qualified name. Only if that fails is a general
                // search run.
                if (!provider.TryResolveQualifiedName(searchValue, out retVal))
                {
                    // search 
                    SearchForUserOptions searchOptions = new SearchForUserOptions()
                    {
                        IncludeGroups = findGroups,
                        IncludeUsers = findUsers,
                    };

                    List<WorkflowUserProxy> proxies = provider.SearchForUsers(null, searchValue, searchOptions);
                    // A single hit is resolved whatever its kind. With several hits, the first
                    // that passes the kind filter and resolves wins. No hits leaves the result
                    // null.
                    if (proxies.Count == 1) provider.TryResolveQualifiedName(proxies[0].QualifiedName, out retVal);
                    else if (proxies.Count > 1)
                    {
                        foreach (WorkflowUserProxy search in proxies)
                        {
                            // filtering to make sure we dont get someone we didnt want to
                            bool searchBoth = findGroups && findUsers || (findGroups == false && findUsers == false);
                            if ((searchBoth || (search.IsGroup && findGroups) || (search.IsGroup == false && findUsers)))
                            {
                                if (provider.TryResolveQualifiedName(search.QualifiedName, out retVal) && retVal != null)
                                    break;
                            }
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Processes the folder map element provided to see if this WorkflowUser's parent group has a specific folder defined.
        /// </summary>
        private static TrusteeFolderMapItem ProcessFolderMap(
            LookupTrusteeTaskOptions options,
            WorkflowUser user)
        {
            // Makes up to eight passes over the map, strictest first: full qualified name,
            // prefix/sid/account, prefix/path/sid, prefix/path/account, prefix/sid,
            // prefix/account, sid alone, then account alone. A pass runs only if all earlier ones
            // failed, and within a pass the first item in map order wins. Null means no item
            // matched.
            TrusteeFolderMapItem retVal = null;

            // precompute details of the trustee
            string tPrefix, tPath, tAccount, tSid;
            // The trustee's parts are parsed once here and compared against each item's parts in
            // every later pass.
            WorkflowUserProvider.TryParseQualifiedname(user.QualifiedName, out tPrefix, out tPath, out tAccount, out tSid);

            // check for full id match
            foreach (TrusteeFolderMapItem item in options.FolderMap.Items)
            {
                // All comparisons in every pass are ordinal and ignore case.
                if (string.Equals(item.UserQualifiedName, user.QualifiedName, StringComparison.OrdinalIgnoreCase))
                {
                    retVal = item;
                    break;
                }
            }

            // check for prefix/sid/account match
            if (retVal == null)
            {
                foreach (TrusteeFolderMapItem item in options.FolderMap.Items)
                {
                    string itemPrefix, itemPath, itemAccount, itemSid;
                    WorkflowUserProvider.TryParseQualifiedname(item.UserQualifiedName, out itemPrefix, out itemPath, out itemAccount, out itemSid);

                    // Path is ignored in this pass, so an item from another path under the same
                    // provider prefix can match.
                    if (string.Equals(itemPrefix, tPrefix, StringComparison.OrdinalIgnoreCase) &&
                        string.Equals(itemSid, tSid, StringComparison.OrdinalIgnoreCase) &&
                        string.Equals(itemAccount, tAccount, StringComparison.OrdinalIgnoreCase))
                    {
                        retVal = item;
                        break;
                    }
                }
            }

            // check for prefix/path/sid match
            if (retVal == null)
            {
                foreach (TrusteeFolderMapItem item in options.FolderMap.Items)
                {
                    string itemPrefix, itemPath, itemAccount, itemSid;
                    WorkflowUserProvider.TryParseQualifiedname(item.UserQualifiedName, out itemPrefix, out itemPath, out itemAccount, out itemSid);

                    if (string.Equals(itemPrefix, tPrefix, StringComparison.OrdinalIgnoreCase) &&
                        string.Equals(itemPath, tPath, StringComparison.OrdinalIgnoreCase) &&
                        string.Equals(itemSid, tSid, StringComparison.OrdinalIgnoreCase))
                    {
                        retVal = item;
                        break;
                    }
                }
            }

            // check for prefix/path/account match
            if (retVal == null)
            {
                foreach (TrusteeFolderMapItem item in options.FolderMap.Items)
                {
                    string itemPrefix, itemPath, itemAccount, itemSid;
                    WorkflowUserProvider.TryParseQualifiedname(item.UserQualifiedName, out itemPrefix, out itemPath, out itemAccount, out itemSid);

                    if (string.Equals(itemPrefix, tPrefix, StringComparison.OrdinalIgnoreCase) &&
                        string.Equals(itemPath, tPath, StringComparison.OrdinalIgnoreCase) &&
                        string.Equals(itemAccount, tAccount, StringComparison.OrdinalIgnoreCase))
                    {
                        retVal = item;
                        break;
                    }
                }
            }

            // check for more lenient prefix/sid match
            if (retVal == null)
            {
                foreach (TrusteeFolderMapItem item in options.FolderMap.Items)
                {
                    string itemPrefix, itemPath, itemAccount, itemSid;
                    WorkflowUserProvider.TryParseQualifiedname(item.UserQualifiedName, out itemPrefix, out itemPath, out itemAccount, out itemSid);

                    if (string.Equals(itemPrefix, tPrefix, StringComparison.OrdinalIgnoreCase) &&
                        string.Equals(itemSid, tSid, StringComparison.OrdinalIgnoreCase))
                    {
                        retVal = item;
                        break;
                    }
                }
            }

            // check for more lenient prefix/account match
            if (retVal == null)
            {
                foreach (TrusteeFolderMapItem item in options.FolderMap.Items)
                {
                    string itemPrefix, itemPath, itemAccount, itemSid;
                    WorkflowUserProvider.TryParseQualifiedname(item.UserQualifiedName, out itemPrefix, out itemPath, out itemAccount, out itemSid);

                    if (string.Equals(itemPrefix, tPrefix, StringComparison.OrdinalIgnoreCase) &&
                        string.Equals(itemAccount, tAccount, StringComparison.OrdinalIgnoreCase))
                    {
                        retVal = item;
                        break;
                    }
                }
            }

            // check for sid only match
            if (retVal == null)
            {
                foreach (TrusteeFolderMapItem item in options.FolderMap.Items)
                {
                    string itemPrefix, itemPath, itemAccount, itemSid;
                    WorkflowUserProvider.TryParseQualifiedname(item.UserQualifiedName, out itemPrefix, out itemPath, out itemAccount, out itemSid);

                    // Sid alone ignores the prefix, so an item from a different provider can
                    // match.
                    if (string.Equals(itemSid, tSid, StringComparison.OrdinalIgnoreCase))
                    {
                        retVal = item;
                        break;
                    }
                }
            }

            // check for account only match
            if (retVal == null)
            {
                foreach (TrusteeFolderMapItem item in options.FolderMap.Items)
                {
                    string itemPrefix, itemPath, itemAccount, itemSid;
                    WorkflowUserProvider.TryParseQualifiedname(item.UserQualifiedName, out itemPrefix, out itemPath, out itemAccount, out itemSid);

                    if (string.Equals(itemAccount, tAccount, StringComparison.OrdinalIgnoreCase))
                    {
                        retVal = item;
                        break;
                    }
                }
            }

            return retVal;
        }
    }
}
