/*
 * Handles three search-filter requests: deleting a saved filter, running a search and streaming
 * the permitted results to the client, and saving a filter under the caller's name. Each operation
 * has the same two steps. Initialize reads and checks the request parameters into fields and then
 * calls the base Initialize. Execute then uses those fields. All persistence goes through a
 * SearchFilterProvider that is created and disposed inside each Execute or Initialize. The search
 * operation returns its results as a pending binary download identified by a transfer id, not
 * inline.
 */
using System;
using System.Collections.Generic;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.BusinessProcess;
using System.Security.Principal;
using System.Threading;
using System.Globalization;
using System.IO;
using System.Linq;
using Obnevio.Workflow.Connection;
using System.Security.Cryptography;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Operations.Tracking
{
    /// <summary>
    /// WCF operation to delete a filter.
    /// </summary>
    internal sealed class DeleteSearchFilterOperation : WcfOperationBase
    {
        #region Fields
        /// <summary>
        /// Id of the saved filter to remove. Only Initialize sets it, and Initialize rejects a
        /// missing id, so Execute always has a value.
        /// </summary>
        private Guid filterId;
        #endregion

        #region Private properties

        /// <summary>
        /// Gets the workflow operation.
        /// </summary>		
        protected override KnownOperation Operation
        {
            get { return KnownOperation.DeleteSearchFilter; }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Called when [initialize].
        /// </summary>
        /// <param name="context">The context.</param>
        public override void Initialize(WcfOperationContext context)
        {
            // The id comes from the standard Id parameter. When the client sent none, the
            // operation fails before the base initialisation runs.
            Guid? id = context.Parameters.GetIdParameter<Guid>();
            if (id == null)
            {
                throw WER.NewArgumentNullException("Id");
            }

            this.filterId = id.Value;

            base.Initialize(context);
        }

        /// <summary>
        /// Called when the client attempts to execute this operation.
        /// </summary>
        public override WcfOperationResult Execute(WcfOperationContext context)
        {
            using (var filterProvider = new SearchFilterProvider())
            {
                // Success is reported once RemoveFilter returns without throwing. The provider is
                // disposed right after the removal because nothing else here needs it.
                filterProvider.RemoveFilter(this.filterId);
            }

            return WcfOperationResult.DefaultSuccess;
        }
        #endregion
    }

    /// <summary>
    /// WCF operation to filter workflow instances.
    /// </summary>
    internal sealed class FilterInstancesOperation : WcfOperationBase
    {
        #region Fields

        /// <summary>
        /// Filter options.
        /// </summary>
        private FilterOptions options;


        /// <summary>
        /// Specify the local date from where the client filter was requested.
        /// </summary>
        private DateTime? localDate;


        /// <summary>
        /// Specifies the local timezone the client was in when the filter was requested.
        /// </summary>
        private TimeZoneInfo localTimeZone;


        /// <summary>
        /// Specifiest the local culture the client was in when the filter was requested.
        /// </summary>
        private CultureInfo localCulture;
        #endregion

        #region Private properties

        /// <summary>
        /// Gets the workflow operation.
        /// </summary>		
        protected override KnownOperation Operation
        {
            get { return KnownOperation.SearchFilterInstances; }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Called when [initialize].
        /// </summary>
        /// <param name="context">The context.</param>
        public override void Initialize(WcfOperationContext context)
        {
            // Permission is checked before any parameter is read, so an unauthorised caller fails
            // even with a valid filter.
            PermissionChecker.CheckPermission(ComponentModel.WorkflowServerActionTypes.SearchInstances);

            this.options = context.Parameters.GetParameter<FilterOptions>("Value");
            // There are three cases. Options with no FilterId are used as sent. Options that name
            // a FilterId are replaced by that saved filter's options. With no options at all, the
            // request's Id parameter is used. If neither gives an id, options stays null and
            // Execute returns plain success with no results.
            if (this.options == null || this.options.FilterId != null)
            {
                Guid? id = this.options != null ? this.options.FilterId : context.Parameters.GetIdParameter<Guid>();
                if (id != null)
                {
                    using (var filterProvider = new SearchFilterProvider())
                    {
                        Filter filter = filterProvider.GetFilter(id.Value);
                        this.options = filter.Options;
                    }
                }
            }
            this.localDate = context.Parameters.GetNullableParameter<DateTime>("LocalDate");
            string timeZone = context.Parameters.GetParameter<string>("TimeZone");

            // The client should be sending the locale id they are in. But older
            // clients will not send this info
            int cultureId = context.Parameters.GetNullableParameter<int>("Culture") ?? CultureInfo.CurrentCulture.LCID;
            try
            {
                // A culture id that cannot be turned into a culture is logged and replaced by the
                // server's current culture, so the request does not fail.
                this.localCulture = new CultureInfo(cultureId);
            }
            catch (Exception e)
            {
                WfLog.Trace(e);
                this.localCulture = CultureInfo.CurrentCulture;
            }

            try
            {
                // An empty zone string means the server's local zone. A string
                // FromSerializedString cannot parse is logged and leaves the field null, which the
                // check below turns into the local zone. So localTimeZone is never null once
                // Initialize finishes.
                this.localTimeZone = !string.IsNullOrEmpty(timeZone) ? TimeZoneInfo.FromSerializedString(timeZone) : TimeZoneInfo.Local;
            }
            catch (Exception e)
            {
                WfLog.Trace(e);
            }

            if (this.localTimeZone == null)
            {
                this.localTimeZone = TimeZoneInfo.Local;
            }

            base.Initialize(context);
        }

        /// <summary>
        /// Called when the client attempts to execute this operation.
        /// </summary>
        public override WcfOperationResult Execute(WcfOperationContext context)
        {
            List<FilterResult> data = new List<FilterResult>();

            if (this.options != null)
            {
                using (SearchQuery query = new SearchQuery())
                {
                    // We need absolute local time to convert that to the current server time and run the search. The following is bakwards compatible with older clients.
                    if (this.localTimeZone != null)
                    {
                        // Initialize always leaves a zone set, so this replaces any client-sent
                        // LocalDate with the current UTC time in the client's zone. For example,
                        // 12:00 UTC in a UTC+2 zone gives 14:00.
                        this.localDate = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, this.localTimeZone);
                    }

                    // Runs only when no zone is set. Server local time and the server zone are
                    // then used together, so the date and the zone agree.
                    if (!this.localDate.HasValue)
                    {
                        this.localDate = DateTime.Now;
                        this.localTimeZone = TimeZoneInfo.Local;
                    }

                    query.LocalDate = this.localDate.Value;
                    query.LocalCulture = this.localCulture;
                    query.TimeZone = this.localTimeZone;

                    data = query.RunSearch(this.options);

                    // When the search finds nothing, no download is created and the plain success
                    // result is returned.
                    if (data.Count > 0)
                    {
                        // When this called internally, the principal is set to null. We should use that since this is
                        // online admin work flow. When called externally, for instance via ActiveX control, the thread's
                        // principal is set but the instance's principal is not set.
                        IPrincipal userId = Thread.CurrentPrincipal;
                        IPrincipal instanceUserId = PermissionChecker.GetPrincipalFromOperationContext(context);

                        // Results are written one by one into a binary download stream instead of
                        // being returned in the result.
                        BinaryFileDownload download = new BinaryFileDownload();
                        using (BinaryFileDownloadStream stream = download.OpenItemStream())
                        {
                            foreach (FilterResult result in data)
                            {
                                // Results the caller may not view are marked Filtered and never
                                // written to the stream. If every result is filtered, the client
                                // still receives a transfer id, and its stream holds no items.
                                result.Filtered = !PermissionChecker.IsAuthorizedToViewWorkflow(result.InstanceData.WorkflowId, userId, instanceUserId);
                                if (!result.Filtered)
                                {
                                    result.InstanceData.WorkflowViewUrl = ServerApplication.GetUrlToInstance(result.InstanceData.WorkflowName, result.InstanceData.InstanceId);
                                    // The normal and fullscreen business-process view URLs are
                                    // added only when flag 2L is set on the instance data.
                                    if (result.InstanceData.HasFlag(2L))
                                    {
                                        result.InstanceData.BPViewUrl = ServerApplication.GetUrlToBPInstance(result.InstanceData.WorkflowName, result.InstanceData.InstanceId, false);
                                        result.InstanceData.FullscreenBPViewUrl = ServerApplication.GetUrlToBPInstance(result.InstanceData.WorkflowName, result.InstanceData.InstanceId, true);
                                    }

                                    stream.WriteItem(result);
                                }
                            }
                        }

                        // The download is attached to the context so the client can fetch the
                        // stream with the transfer id returned next.
                        context.PendingDownload = download;
                        return WcfOperationResult.Create(download.TransferId);
                    }
                }
            }

            return WcfOperationResult.DefaultSuccess;
        }
        #endregion
    }

    /// <summary>
    /// WCF operation to save a user's filter.
    /// </summary>
    internal sealed class SaveSearchFilterOperation : WcfOperationBase
    {
        #region Fields

        /// <summary>
        /// Search criteria.
        /// </summary>
        private Filter filter;
        #endregion

        #region Private properties

        /// <summary>
        /// Gets the workflow operation.
        /// </summary>		
        protected override KnownOperation Operation
        {
            get { return KnownOperation.SaveSearchFilter; }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Called when [initialize].
        /// </summary>
        /// <param name="context">The context.</param>
        public override void Initialize(WcfOperationContext context)
        {
            this.filter = context.Parameters.GetParameter<Filter>("Value");
            if (this.filter == null)
            {
                // A missing filter stops the operation before the base initialisation, so Execute
                // can assume the field is set.
                throw WER.NewArgumentNullException("Value");
            }
            base.Initialize(context);
        }

        /// <summary>
        /// Called when the client attempts to execute this operation.
        /// </summary>
        public override WcfOperationResult Execute(WcfOperationContext context)
        {
            using (var filterProvider = new SearchFilterProvider())
            {
                IPrincipal caller = Thread.CurrentPrincipal;
                // The author comes from the calling thread's principal whenever it has an
                // identity, overriding the AuthorName the client sent. The filter's own AuthorName
                // is used only when no identity is present.
                string authorName = caller != null && caller.Identity != null ? caller.Identity.Name : this.filter.AuthorName;
                WcfTrusteeInformation trustee = WcfTrusteeInformation.CreateUser(authorName);

                // The resolved trustee's id and name are written into the filter first, so the
                // duplicate check and the stored filter both use the same owner.
                this.filter.AuthorId = trustee.UserId;
                this.filter.AuthorName = trustee.UserName;

                Dictionary<string, FilterInfo> dictionary = new Dictionary<string, FilterInfo>();

                // Indexes the author's existing filters by name. If two share a name, the later
                // one wins.
                foreach (FilterInfo current in filterProvider.GetFilters(trustee.UserId, trustee.UserName))
                {
                    // I don't check explicitly for same filter name, that is the same as the current one passed down.
                    // The only way this will happen is if it is a save operation not a saveas operation. So I check
                    // explicitly same filter = and I don't mind the O(n) here since the number of filters should be limited
                    dictionary[current.FilterName] = current;
                }

                FilterInfo nameMatch;
                // A name match is an error only when it belongs to a different FilterId. Saving
                // filter A again as "Open items" passes, while a new filter named "Open items"
                // throws DuplicateSearchFilterName.
                if (dictionary.TryGetValue(this.filter.Name, out nameMatch))
                {
                    if (nameMatch.FilterId != this.filter.FilterId)
                    {
                        throw WER.NewInvalidOperationException(WFErr.DuplicateSearchFilterName, this.filter.Name);
                    }
                }

                // Serialization happens inside the using block, while the provider is still open.
                filterProvider.Serialize(this.filter);
            }

            return WcfOperationResult.DefaultSuccess;
        }
        #endregion
    }
}
