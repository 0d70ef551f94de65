/*
 * Validates token syntax in the URL fields of two web URL activity proxies and builds a summary
 * for one of them. Both validators run the base checks first, then check every search URL's name,
 * query and base URL and every plain URL's base URL; they differ only in the proxy type they
 * accept. The summary attribute joins the generated summaries of the plain and search URL lists.
 */
using Obnevio.Workflow.Activities.WebUrl.SearchUrl;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.WebUrl
{
    public class WebLinkUrlActivityValidator : TokenValidatorBase
    {
        public override void Validate(ValidationContext context)
        {
            base.Validate(context);

            var proxy = context.Proxy as WebLinkUrlActivityProxy;
            // Any other proxy type gets only the base validation.
            if (proxy == null)
            {
                return;
            }

            if (proxy.SearchWebUrls != null)
            {
                foreach (var searchWebUrl in proxy.SearchWebUrls)
                {
                    // All three search fields are reported under the same search URL label; the
                    // plain URLs below use the default label.
                    ValidateTokenString(context, searchWebUrl.SearchName, Resources.WebAccessActivity_SearchUrls_Name);
                    ValidateTokenString(context, searchWebUrl.SearchQuery, Resources.WebAccessActivity_SearchUrls_Name);
                    ValidateTokenString(context, searchWebUrl.BaseUrl, Resources.WebAccessActivity_SearchUrls_Name);
                }
            }

            if (proxy.WebUrls != null)
            {
                foreach (var webUrl in proxy.WebUrls)
                {
                    ValidateTokenString(context, webUrl.BaseUrl);
                }
            }
        }
    }

    public class WebAccessUrlActivityValidator : TokenValidatorBase
    {
        public override void Validate(ValidationContext context)
        {
            base.Validate(context);

            var proxy = context.Proxy as WebAccessUrlActivityProxy;
            if (proxy == null)
            {
                return;
            }

            if (proxy.SearchWebUrls != null)
            {
                foreach (var searchWebUrl in proxy.SearchWebUrls)
                {
                    ValidateTokenString(context, searchWebUrl.SearchName, Resources.WebAccessActivity_SearchUrls_Name);
                    ValidateTokenString(context, searchWebUrl.SearchQuery, Resources.WebAccessActivity_SearchUrls_Name);
                    ValidateTokenString(context, searchWebUrl.BaseUrl, Resources.WebAccessActivity_SearchUrls_Name);
                }
            }

            if (proxy.WebUrls != null)
            {
                foreach (var webUrl in proxy.WebUrls)
                {
                    ValidateTokenString(context, webUrl.BaseUrl);
                }
            }
        }
    }

    public class WebAccessUrlActivityProxySummaryAttribute : SummaryGenerationAttribute
    {
        public override string GetSummary(ActivitySummaryContext context)
        {
            if (context.Activity is WebAccessUrlActivityProxy)
            {
                var proxy = (WebAccessUrlActivityProxy)context.Activity;

                var webUrls = ComponentModel.SummaryGenerationUtil.GetSummary(proxy, nameof(proxy.WebUrls));
                var searchUrls = ComponentModel.SummaryGenerationUtil.GetSummary(proxy, nameof(proxy.SearchWebUrls));
                // A blank line separates the two parts only when both are non-empty; with only web
                // URLs the result is just their summary.
                var mainSummary = string.IsNullOrEmpty(searchUrls) || string.IsNullOrEmpty(webUrls) ? "{0}{1}" : "{0}\n\n{1}";

                return string.Format(mainSummary, webUrls, searchUrls);
            }
            // Activities of any other type get no summary.
            return string.Empty;
        }
    }
}
