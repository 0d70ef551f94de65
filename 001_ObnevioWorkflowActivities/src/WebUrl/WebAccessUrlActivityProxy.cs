/*
 * Designer proxy for the web access URL activity. It exposes entry URLs and search URLs for
 * editing and publishes a pair of tokens for each: one under the configured name and a mobile
 * variant prefixed with LFMobileURL. The base class detects renamed tokens; the override here
 * extends the lists it compares so each mobile variant is renamed together with its regular token.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.ComponentModel;
using Obnevio.Workflow.Activities.WebUrl.SearchUrl;

namespace Obnevio.Workflow.Activities.WebUrl
{
    [ProxyFor(typeof(WebUrlActivity))]
    [SRDisplayName("WebAccessActivity_Name")]
    [SRDescription("WebAccessActivity_Desc")]
    [CommonWorkflowCategory("CategoryTokens")]
    [SRBitmap("webAccess")]
    [Obnevio.ComponentModel.DesignerVisible(true)]
    [Obnevio.ComponentModel.HelpTopic("Generate Web Access URLs")]
    [WebAccessUrlActivityProxySummary]
    [Designer(typeof(WebAccessUrlActivityValidator), typeof(LFValidatorBase))]
    [CombinedPropertiesSummary("MobileOptions", "WebUrls")]
    public class WebAccessUrlActivityProxy : WebUrlActivityProxy
    {
        #region Constructors

        public WebAccessUrlActivityProxy()
        {

        }

        #endregion

        #region Properties

        /// <summary>
        /// Overridden only to attach the search URL edit control and display attributes; the list
        /// itself stays in the base.
        /// </summary>
        [SortableAttribute(15)]
        [SRDisplayName("WebAccessActivity_SearchUrls_Name")]
        [EditControlAttribute(typeof(Obnevio.Workflow.Activities.WebUrl.SearchUrl.UI.WebAccessSearchUrlEditControl), false)]
        [ListSummary(UseExtraLine = true)]
        public override List<SearchUrlProxyOptions> SearchWebUrls
        {
            get
            {
                return base.SearchWebUrls;
            }
            set
            {
                base.SearchWebUrls = value;
            }
        }

        /// <summary>
        /// Overridden only to attach the entry URL edit control and display attributes.
        /// </summary>
        [SortableAttribute(12)]
        [SRDisplayName("WebAccessActivity_Urls_Name")]
        [EditControlAttribute(typeof(Obnevio.Workflow.Activities.WebUrl.UI.WebAccessUrlEditControl), false)]
        [ListSummary(UseExtraLine = true)]
        public override List<EntryWebUrlProxy> WebUrls
        {
            get
            {
                return base.WebUrls;
            }
            set
            {
                base.WebUrls = value;
            }
        }

        #endregion
        #region Overrides

        public override object GetProperty(string propertyName)
        {
            return base.GetProperty(propertyName);
        }

        /// <summary>
        /// Two tokens per entry URL and per search URL, so two entry URLs and one search URL give
        /// six tokens, all typed string and flagged as URLs.
        /// </summary>
        public override IEnumerable<Token> GetManagedTokens(CultureInfo cultureInfo)
        {
            List<Token> managedTokens = new List<Token>();
            foreach (EntryWebUrlProxy p in this.WebUrls)
            {
                managedTokens.Add(new Token(this.SafeName, p.TokenName, typeof(string), null, false, TokenMetaTypes.ExternalUrl | TokenMetaTypes.Url));
                managedTokens.Add(new Token(this.SafeName, "LFMobileURL " + p.TokenName, typeof(string), null, false, TokenMetaTypes.ExternalUrl | TokenMetaTypes.Url));
            }

            foreach (SearchUrlProxyOptions p in this.SearchWebUrls)
            {
                managedTokens.Add(new Token(this.SafeName, p.TokenName, typeof(string), null, false, TokenMetaTypes.ExternalUrl | TokenMetaTypes.Url));
                managedTokens.Add(new Token(this.SafeName, "LFMobileURL " + p.TokenName, typeof(string), null, false, TokenMetaTypes.ExternalUrl | TokenMetaTypes.Url));
            }
            return managedTokens;
        }

        /// <summary>
        /// The caller's lists are changed during the call and restored before returning. Mobile
        /// copies are added only when both lists have the same length and are paired by position;
        /// otherwise the base compares the regular tokens alone.
        /// </summary>
        protected override IEnumerable<RenamedToken> GetRenamedTokens(List<ITokenProxyOptions> oldValue, List<ITokenProxyOptions> newValue)
        {
            if (oldValue.Count == newValue.Count)
            {
                int length = oldValue.Count;
                List<ITokenProxyOptions> temporaryOldValues = new List<ITokenProxyOptions>();
                List<ITokenProxyOptions> temporaryNewValues = new List<ITokenProxyOptions>();
                for (int i = 0; i < length; i++)
                {
                    // For each URLs, temporarily add a second one with a different name (so differences should appear in the properties)
                    Guid tokenId = Guid.NewGuid();

                    ITokenProxyOptions oldOptions = oldValue[i].Clone() as ITokenProxyOptions;
                    oldOptions.TokenName = "LFMobileURL " + oldOptions.TokenName;
                    oldOptions.TokenId = tokenId;
                    oldValue.Add(oldOptions);
                    temporaryOldValues.Add(oldOptions);

                    ITokenProxyOptions newOptions = newValue[i].Clone() as ITokenProxyOptions;
                    newOptions.TokenName = "LFMobileURL " + newOptions.TokenName;
                    newOptions.TokenId = tokenId;
                    newValue.Add(newOptions);
                    temporaryNewValues.Add(newOptions);
                }
                // The base sees lists twice as long, with the regular entries first and their
                // mobile copies after them.
                IEnumerable<RenamedToken> tokenList = base.GetRenamedTokens(oldValue, newValue);
                // Removing the temporary copies returns the caller's lists to their original
                // contents.
                foreach (ITokenProxyOptions removeOption in temporaryOldValues)
                {
                    oldValue.Remove(removeOption);
                }
                foreach (ITokenProxyOptions addOption in temporaryNewValues)
                {
                    newValue.Remove(addOption);
                }
                return tokenList;
            }
            else
                return base.GetRenamedTokens(oldValue, newValue);
        }
        #endregion
    }
}
