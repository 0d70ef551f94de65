/*
 * Designer-side model of the web URL activity. It keeps entry-bound URLs, search URLs and mobile
 * options in one WebUrlProxyOptions object and exposes them both as typed properties and through
 * the string-keyed GetProperty and SetProperty pair. Publish turns this model into
 * WebUrlActivityOptions, assigns it to the Options property and adds one entry binding for each
 * entry URL. Initialize and Uninitialize attach and detach a TokensChanged handler on the root
 * token service so that validation is refreshed. Token renames and display-name changes rewrite or
 * refresh the stored values, and XML persistence is handed to the options object.
 */
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.Activities.WebUrl;
using Obnevio.Workflow.Activities.WebUrl.Runtime;
using Obnevio.Workflow.Activities.WebUrl.SearchUrl;
using Obnevio.Workflow.Activities.WebUrl.UI;
using Obnevio.Workflow.ComponentModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace Obnevio.Workflow.Activities.WebUrl
{
    [DesignerVisible(false)]
    [DefaultProperty("WebUrls")]
    [CombinedPropertiesSummary("WebUrls")]
    public abstract class WebUrlActivityProxy : ProfileActivityProxy, ISupportBindingValidation, IManageTokens, ITokenRenamedSource, ITokenRenamedTarget
    {
        public const string SearchWebUrlsPropertyName = "SearchWebUrls";
        public const string WebUrlsPropertyName = "WebUrls";
        protected const string OptionsPropertyName = "Options";
        protected const string MobileOptionsPropertyName = "MobileOptions";

        /// <summary>
        /// Single backing store for all three properties; ReadProperties replaces this instance, so
        /// any reference to the old one no longer reflects the activity.
        /// </summary>
        private WebUrlProxyOptions options = new WebUrlProxyOptions();

        public WebUrlActivityProxy()
        {
            // Opts into display-name change notifications for other activities, which
            // OnAnyActivityDisplayNameChanged below uses to refresh entry summaries.
            SubscribeToAnyActivityDisplayNameChanged = true;
        }

        [SortableAttribute(11)]
        [SRDisplayName("WebAccessActivity_MobileHost")]
        [EditControl(typeof(MobileUrlEditControl), false)]
        public virtual MobileOptions MobileOptions
        {
            get { return Options.MobileOptions; }
            set
            {
                // A change is raised only when the values differ; the old value is captured first
                // so that OnPropertyChanged receives both the old and the new value.
                if (Options.MobileOptions != value)
                {
                    MobileOptions oldValue = Options.MobileOptions;
                    Options.MobileOptions = value;
                    OnPropertyChanged(MobileOptionsPropertyName, oldValue, value);
                }
            }
        }

        [ListSummary(UseExtraLine = true)]
        public virtual List<SearchUrlProxyOptions> SearchWebUrls
        {
            get { return options.SearchWebUrls; }
            set
            {
                if (options.SearchWebUrls != value)
                {
                    List<SearchUrlProxyOptions> oldValue = options.SearchWebUrls;
                    options.SearchWebUrls = value;

                    OnPropertyChanged(SearchWebUrlsPropertyName, oldValue, value);
                }
            }
        }

        [Browsable(false)]
        public string[] StartingUrls
        {
            get
            {
                // Collects distinct base URLs in order, entry URLs first and then search URLs;
                // Contains compares strings ordinally, so URLs that differ only in case both
                // appear.
                List<string> baseURLs = new List<string>();
                if (this.WebUrls != null)
                {
                    foreach (EntryWebUrlProxy info in this.WebUrls)
                    {
                        if (!baseURLs.Contains(info.BaseUrl))
                        {
                            baseURLs.Add(info.BaseUrl);
                        }
                    }
                }

                if (this.SearchWebUrls != null)
                {
                    foreach (SearchUrlProxyOptions info in this.SearchWebUrls)
                    {
                        if (!baseURLs.Contains(info.BaseUrl))
                        {
                            baseURLs.Add(info.BaseUrl);
                        }
                    }
                }
                return baseURLs.ToArray();
            }
        }

        [ListSummary(UseExtraLine = true)]
        public virtual List<EntryWebUrlProxy> WebUrls
        {
            get { return options.WebUrls; }
            set
            {
                if (options.WebUrls != value)
                {
                    List<EntryWebUrlProxy> oldValue = options.WebUrls;
                    options.WebUrls = value;

                    OnPropertyChanged(WebUrlsPropertyName, oldValue, value);
                }
            }
        }

        [Browsable(false)]
        protected WebUrlProxyOptions Options
        {
            get { return options; }
        }

        public override object GetProperty(string propertyName)
        {
            // Unknown names fall through to the base class, so these three names take precedence
            // over any base property with the same name.
            if (propertyName == WebUrlsPropertyName)
            {
                return this.WebUrls;
            }
            if (propertyName == SearchWebUrlsPropertyName)
            {
                return this.SearchWebUrls;
            }
            if (propertyName == MobileOptionsPropertyName)
            {
                return this.MobileOptions;
            }
            return base.GetProperty(propertyName);
        }

        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            // Appends the three property names after the base names; this list has to stay in step
            // with GetProperty and SetProperty.
            List<string> propertyNames = new List<string>(base.GetPropertyNames());
            propertyNames.Add(WebUrlsPropertyName);
            propertyNames.Add(SearchWebUrlsPropertyName);
            propertyNames.Add(MobileOptionsPropertyName);

            return propertyNames.AsReadOnly();
        }

        public override void Initialize(IWorkflow workflow)
        {
            base.Initialize(workflow);

            if (workflow.RootActivity != null)
            {
                // The root activity is cast to IActivityProxyEx, so a root that does not implement
                // it throws InvalidCastException here.
                IProxyTokenService service = ((IActivityProxyEx)workflow.RootActivity).GetTokenService();
                if (service != null)
                {
                    // Balanced by the removal in Uninitialize, which works because delegates built
                    // from the same instance method compare equal.
                    service.TokensChanged += new EventHandler(TokenService_TokensChanged);
                }
            }
        }

        IEnumerable<RenamedToken> ITokenRenamedSource.GetRenamedTokens(string propertyName, object oldValue, object newValue)
        {
            // Only the two list properties can rename tokens; both lists are projected to
            // ITokenProxyOptions so that one comparison routine serves both, and any other
            // property returns null.
            if (propertyName == WebUrlsPropertyName)
            {
                List<ITokenProxyOptions> oldValues = ((List<EntryWebUrlProxy>)oldValue).ToList<ITokenProxyOptions>();
                List<ITokenProxyOptions> newValues = ((List<EntryWebUrlProxy>)newValue).ToList<ITokenProxyOptions>();
                return GetRenamedTokens(oldValues, newValues);
            }
            if (propertyName == SearchWebUrlsPropertyName)
            {
                List<ITokenProxyOptions> oldValues = ((List<SearchUrlProxyOptions>)oldValue).ToList<ITokenProxyOptions>();
                List<ITokenProxyOptions> newValues = ((List<SearchUrlProxyOptions>)newValue).ToList<ITokenProxyOptions>();
                return GetRenamedTokens(oldValues, newValues);
            }

            return null;
        }

        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);

            // This local shadows the options field: it is the runtime form built from the designer
            // data, not the designer store.
            WebUrlActivityOptions options = new WebUrlActivityOptions();

            Guid profileId = this.ProfileId;
            // Cloned, so the published options do not share the mobile options object with the
            // designer model.
            options.MobileOptions = this.MobileOptions.Clone();
            // Only the first eight entry URLs are published, each given an entry property name by
            // its index 0 to 7; any further entries are left out, which ValidateProperty reports
            // as a TooManyEntries warning.
            for (int i = 0; i < 8 && i < this.WebUrls.Count; ++i)
            {
                EntryWebUrlProxy info = this.WebUrls[i];
                string name = EntryInformation82.GetEntryPropertyName(i);
                // Defaults to this activity's profile; a bound activity that exposes a profile id
                // overrides it, so the URL uses the connection of the activity that supplied its
                // entry.
                Guid infoProfileId = profileId;
                if (info.Entry != null)
                {
                    // Prefers the live proxy reference and falls back to looking the activity up
                    // by its stored safe name.
                    IActivityProxyEx boundActivity = info.Entry.BoundActivityProxy;
                    if (boundActivity == null)
                    {
                        boundActivity = this.RootActivity.GetActivityBySafeName(info.Entry.BoundActivity);
                    }
                    
                    if (boundActivity != null && boundActivity is IConnectionProfileId)
                    {
                        infoProfileId = ((IConnectionProfileId)boundActivity).ProfileId;
                    }
                }
                UrlOptions item = new UrlOptions(info, infoProfileId, name);
                options.Urls.Add(item);

                // Publishes the entry binding under the same indexed name passed to UrlOptions;
                // GetBindingPropertyType types these names as EntryInformation82.
                OnPublishBinding(publisher, name, info.Entry);
            }

            // Search URLs have no cap of eight and no entry binding, and each one uses this
            // activity's profile.
            for (int i = 0; i < this.SearchWebUrls.Count; ++i)
            {
                SearchUrlProxyOptions searchOption = this.SearchWebUrls[i];
                Guid profileID = profileId;
                UrlOptions item = new UrlOptions(searchOption, profileID);
                options.Urls.Add(item);
            }

            publisher.AssignToProperty(this, OptionsPropertyName, options);
        }

        public override bool SetProperty(string propertyName, object value)
        {
            // The casts assume a value of the matching type; assigning through the typed
            // properties keeps change notification.
            if (propertyName == WebUrlsPropertyName)
            {
                this.WebUrls = (List<EntryWebUrlProxy>)value;

                return true;
            }
            if (propertyName == SearchWebUrlsPropertyName)
            {
                this.SearchWebUrls = (List<SearchUrlProxyOptions>)value;

                return true;
            }
            if (propertyName == MobileOptionsPropertyName)
            {
                this.MobileOptions = (MobileOptions)value;

                return true;
            }
            return base.SetProperty(propertyName, value);
        }

        ActivityBindingProxy[] ISupportBindingValidation.GetBindings(string property)
        {
            if (property == WebUrlsPropertyName)
            {
                // Returns one binding for each entry URL in list order, including a null one for
                // an unbound URL; other properties have no bindings.
                List<ActivityBindingProxy> bindings = new List<ActivityBindingProxy>();
                if (this.WebUrls != null)
                {
                    foreach (EntryWebUrlProxy info in this.WebUrls)
                    {
                        bindings.Add(info.Entry);
                    }
                }
                return bindings.ToArray();
            }
            return null;
        }

        Type[] ISupportBindingValidation.GetBindingTypes(string property)
        {
            if (property == WebUrlsPropertyName)
            {
                return new Type[] { typeof(EntryInformation82) };
            }
            return null;
        }

        string[] ISupportBindingValidation.GetPropertiesWithBindingsToValidate()
        {
            // Only WebUrls holds bindings to validate; search URLs carry no entries.
            return new string[] { WebUrlsPropertyName };
        }

        public abstract IEnumerable<Token> GetManagedTokens(CultureInfo cultureInfo);

        public override void Uninitialize(IWorkflow workflow)
        {
            base.Uninitialize(workflow);

            if (workflow.RootActivity != null)
            {
                IProxyTokenService service = ((IActivityProxyEx)workflow.RootActivity).GetTokenService();
                if (service != null)
                {
                    // Removes the handler added in Initialize, so the token service no longer
                    // calls into this proxy.
                    service.TokensChanged -= new EventHandler(TokenService_TokensChanged);
                }
            }
        }

        protected override Type GetBindingPropertyType(IWorkflowProxyPublisher publisher, string property, ActivityBindingProxy binding)
        {
            // The indexed entry property names used during Publish are bound as
            // EntryInformation82.
            if (EntryInformation82.IsEntryProperty(property))
            {
                return typeof(EntryInformation82);
            }

            return base.GetBindingPropertyType(publisher, property, binding);
        }

        protected virtual IEnumerable<RenamedToken> GetRenamedTokens(List<ITokenProxyOptions> oldValue, List<ITokenProxyOptions> newValue)
        {
            return ActivityTokenUtil.GetRenamedTokens(this, oldValue, newValue);
        }

        protected override void OnAnyActivityDisplayNameChanged(IActivityProxyEx activity, ChangedEventArgs<string> e)
        {
            base.OnAnyActivityDisplayNameChanged(activity, e);

            // A refresh is needed when an entry is bound to the renamed activity, or when an
            // unbound entry, which falls back to the starting entry, sees the root activity
            // renamed.
            bool refresh = false;
            foreach (EntryWebUrlProxy info in this.WebUrls)
            {
                if ((info.Entry != null) && (info.Entry.BoundActivityProxy == activity))
                {
                    refresh = true;
                }
                else if ((info.Entry == null) && (activity == this.RootActivity))
                {
                    refresh = true;
                }
            }

            if (refresh)
            {
                this.NotifyPropertyRefresh(WebUrlsPropertyName, true, false, false);
                this.Description.RefreshSummary();
            }
        }

        protected override void OnPropertyChanged(string property, object oldValue, object newValue)
        {
            base.OnPropertyChanged(property, oldValue, newValue);

            // A new safe name changes the full token names used in the uniqueness checks, so both
            // lists are validated again.
            if (property == "SafeName")
            {
                this.RefreshPropertyValidationErrors(WebUrlsPropertyName);
                this.RefreshPropertyValidationErrors(SearchWebUrlsPropertyName);
            }
        }

        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);

            // Replaces the stored options rather than merging into them, so any values set before
            // loading are discarded.
            this.options = new WebUrlProxyOptions();
            this.options.ReadXml(reader, null, null);

        }

        public void OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            // any of the string-valued properties could reference tokens.
            // we need to inspect each one of them and update them
            bool isRefreshNeeded = false;

            foreach (SearchUrlProxyOptions item in this.SearchWebUrls)
            {
                string newValue;
                if (ActivityTokenUtil.UpdateNameOfTokens(item.SearchName, oldName, newName, part, data, out newValue))
                {
                    item.SearchName = newValue;
                    this.NotifyPropertyRefresh(SearchWebUrlsPropertyName, true, true, true);
                    isRefreshNeeded = true;
                }
                if (ActivityTokenUtil.UpdateNameOfTokens(item.SearchQuery, oldName, newName, part, data, out newValue))
                {
                    item.SearchQuery = newValue;
                    this.NotifyPropertyRefresh(SearchWebUrlsPropertyName, true, true, true);
                    isRefreshNeeded = true;
                }
                if (ActivityTokenUtil.UpdateNameOfTokens(item.BaseUrl, oldName, newName, part, data, out newValue))
                {
                    item.BaseUrl = newValue;
                    this.NotifyPropertyRefresh(SearchWebUrlsPropertyName, true, true, true);
                    isRefreshNeeded = true;
                }

            }

            foreach (EntryWebUrlProxy info in this.WebUrls)
            {
                string newValue;
                if (ActivityTokenUtil.UpdateNameOfTokens(info.BaseUrl, oldName, newName, part, data, out newValue))
                {
                    info.BaseUrl = newValue;
                    this.NotifyPropertyRefresh(WebUrlsPropertyName, true, true, true);
                    isRefreshNeeded = true;
                }
            }

            string finalMobileHostValue;
            // Uses the field directly rather than the MobileOptions setter, so no old and new
            // comparison is made; the explicit refresh notifies listeners instead.
            if (ActivityTokenUtil.UpdateNameOfTokens(this.options.MobileOptions.MobileHost, oldName, newName, part, data, out finalMobileHostValue))
            {
                this.options.MobileOptions.MobileHost = finalMobileHostValue;
                this.NotifyPropertyRefresh(MobileOptionsPropertyName, true, true, true);
                isRefreshNeeded = true;
            }

            if (isRefreshNeeded)
            {
                this.Description.RefreshSummary();
            }
        }

        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);

            // At least one URL across both lists is required; the error is added while either list
            // property is being validated.
            if (propertyName == WebUrlsPropertyName || propertyName == SearchWebUrlsPropertyName)
            {
                if (((WebUrls == null && SearchWebUrls == null) || (WebUrls.Count + SearchWebUrls.Count == 0)))
                {
                    collection.AddError(ActivityWarnings.Validation_EntryWebUrlRequired);
                }
            }


            if (propertyName == WebUrlsPropertyName)
            {
                IEnumerable<string> messages = ActivityBindingUtil.ValidateBindings(this, propertyName);
                collection.AddErrors(messages);

                // Uniqueness is checked against tokens that already exist plus names added by
                // earlier items in this loop, so a token name repeated within the list warns on
                // its second occurrence.
                List<string> existingTokenNames = ActivityTokenUtil.GetExistingTokenNames(this);
                foreach (EntryWebUrlProxy info in this.WebUrls)
                {
                    string message;
                    if (!ActivityTokenUtil.IsTokenUnique(this.SafeName, info.TokenName, existingTokenNames, out message))
                    {
                        collection.AddWarning(message);
                    }
                    existingTokenNames.Add(string.Format(Resources.TokenFullNameFormat, this.SafeName, info.TokenName));
                }

                // Matches the cap of eight applied in Publish; this warning is low level.
                if (this.WebUrls.Count > 8)
                {
                    collection.AddWarning(ActivityWarnings.TooManyEntries, WarningLevel.Low, 8);
                }
            }
            if (propertyName == SearchWebUrlsPropertyName)
            {
                // Starts again from the existing names; names added during the WebUrls check are
                // not carried over.
                List<string> existingTokenNames = ActivityTokenUtil.GetExistingTokenNames(this);
                foreach (SearchUrlProxyOptions info in this.SearchWebUrls)
                {
                    string message;
                    if (!ActivityTokenUtil.IsTokenUnique(this.SafeName, info.TokenName, existingTokenNames, out message))
                    {
                        collection.AddWarning(message);
                    }
                    existingTokenNames.Add(string.Format(Resources.TokenFullNameFormat, this.SafeName, info.TokenName));
                }
            }
        }

        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);

            // Writes the whole options object as one element after the base properties, matching
            // what ReadProperties reads.
            this.options.WriteXml(writer, null);

        }
        private void TokenService_TokensChanged(object sender, EventArgs e)
        {
            // Token changes anywhere in the workflow can alter uniqueness results, so both lists
            // are validated again.
            this.RefreshPropertyValidationErrors(WebUrlsPropertyName);
            this.RefreshPropertyValidationErrors(SearchWebUrlsPropertyName);
        }
    }
}
