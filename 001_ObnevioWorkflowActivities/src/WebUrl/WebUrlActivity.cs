/*
 * Runtime side of the web URL activity. GetTaskOptions turns the published WebUrlActivityOptions
 * into task options, resolving tokens and attaching a profile and, for entry links, an entry to
 * each URL. ProcessResults then writes each returned URL back as a token value. An entry comes
 * from the URL's own binding when one is set, and from the root activity's starting entry when
 * none is. Profiles are looked up once for each distinct profile id.
 */
using Obnevio.Serialization;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.WebUrl.Runtime;
using Obnevio.Workflow.Activities.WebUrl.UI;
using Obnevio.Workflow.ComponentModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.Workflow.Activities.WebUrl
{
    public class WebUrlActivity : ProfileTaskObnevioActivityBase
    {
        public WebUrlActivity()
        {
        }
        
        public WebUrlActivityOptions Options
        {
            get { return (WebUrlActivityOptions)OptionsBase; }
            set { OptionsBase = value; }
        }

        protected override void ProcessResults(System.Workflow.ComponentModel.ActivityExecutionContext executionContext, TaskResults results)
        {
            // Nothing is set unless the task reported success with results, and only UrlTaskResult
            // objects become tokens; other result objects are skipped.
            if (results.SuccessWithResults)
            {
                ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);
                foreach (object result in results.ResultObjects)
                {
                    if (result is UrlTaskResult)
                    {
                        UrlTaskResult urlResult = (UrlTaskResult)result;
                        tokenService.SetTokenValue(this, urlResult.TokenName, urlResult.TokenValue);
                    }
                }
            }
        }

        protected override IObnevioTaskOptions GetTaskOptions(System.Workflow.ComponentModel.ActivityExecutionContext context)
        {
            ActivityTaskOptions options = new ActivityTaskOptions();

            // Retrieve the starting entry from the root activity
            System.Workflow.ComponentModel.Activity root = ActivityUtils.GetRootActivity(context.Activity);
            EntryInformation82 entryInformation = root.GetValue(EntryInformation82.EntryInformationProperty) as EntryInformation82;

            ITokenService tokenService = ActivityUtils.GetTokenService(context);
            // Caches profiles by id, so several URLs that share one profile cause a single
            // GetProfile call.
            Dictionary<Guid, ObnevioTaskProfile> profiles = new Dictionary<Guid, ObnevioTaskProfile>();

            options.MobileOptions = this.Options.MobileOptions;
            // MobileHost may contain tokens, so it is resolved against the current activity before
            // the task runs.
            options.MobileOptions.MobileHost = tokenService.ResolveTokens(context.Activity, options.MobileOptions.MobileHost);

            foreach (UrlOptions item in this.Options.Urls)
            {
                UrlTaskOptions urlItem = new UrlTaskOptions();

                ObnevioTaskProfile profile;
                if (profiles.TryGetValue(item.ProfileId, out profile) == false)
                {
                    profile = GetProfile(context, item.ProfileId);
                    profiles[item.ProfileId] = profile;
                }

                urlItem.Profile = profile;
                // Search links carry no entry, so they skip the binding lookup and no entry is
                // assigned for them.
                if (item.LinkType != WebAccessLinkType.SearchName && item.LinkType != WebAccessLinkType.SearchQuery)
                {
                    EntryInformation82 ei = null;
                    // The URL's property name selects a dependency property of type
                    // EntryInformation82, whose binding, if set, carries this URL's entry.
                    System.Workflow.ComponentModel.DependencyProperty dependencyProperty = System.Workflow.ComponentModel.DependencyProperty.FromName(item.PropertyName, typeof(EntryInformation82));                    
                    if (IsBindingSet(dependencyProperty))
                    {                        
                        // For some work, binding may have been set
                        ei = this.GetValue(dependencyProperty) as EntryInformation82;
                    }
                    else
                    {
                        // Otherwise, we default to the root/starting entry
                        ei = entryInformation;
                    }

                    // If we still don't have an entry, then we can't progress
                    if (ei == null)
                    {
                        // A missing entry is only a tracked warning, not a failure: the URL is
                        // still added, with an empty entry whose Id is 0.
                        TrackWarning(WER.NewInvalidOperationException(
                            WFErr.BoundEntryNotFound,
                            item.TokenName));
                        urlItem.Entry = new ObnevioTaskEntry();
                        urlItem.Entry.Id = 0;
                    }
                    else
                    {
                        urlItem.Entry = new ObnevioTaskEntry(ei);
                        // Checks the entry against the repository of this URL's profile before the
                        // entry is used.
                        ActivityUtils.VerifyEntry(ei, urlItem.Profile.Profile.Repository, context);
                    }
                }
                urlItem.TokenName = item.TokenName;
                urlItem.DatabaseId = item.WebLinkDatabaseId;
                // BaseUrl and Search are resolved for tokens per URL; the link type and link
                // option are copied unchanged.
                urlItem.BaseUrl = tokenService.ResolveTokens(context.Activity, item.BaseUrl);
                urlItem.Search = tokenService.ResolveTokens(context.Activity, item.Search);
                urlItem.LinkType = item.LinkType;
                urlItem.LinkOption = item.LinkOption;
                options.URLs.Add(urlItem);
            }

            return options;
        }
    }
}
