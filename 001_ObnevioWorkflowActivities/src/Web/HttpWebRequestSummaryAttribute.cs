/*
 * Builds the text summary shown for an HTTP web request activity, or an empty string for any other
 * activity. The main section lists the method and URL, an optional request body, the timeout, the
 * expected response content and the redirect flag. Optional sections can follow: the form fields
 * for web form activities, the input cookie target, the request headers and the saved response
 * headers. Each section is added only when it has content, and a blank line separates it from the
 * one before. The private helpers each return one section, and GetSummary joins them in that
 * order.
 */
using System;
using System.Text;
using Obnevio.ComponentModel;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.BusinessProcess;

namespace Obnevio.Workflow.Activities.Web
{
    /// <summary>
    /// Provides runtime summaries for HTTP web request activities.
    /// </summary>
    public class HttpWebRequestSummaryAttribute : SummaryGenerationAttribute
    {
        /// <summary>
        /// Gets the summary.
        /// </summary>
        /// <param name="context">The summary generation context.</param>
        /// <returns>The summary.</returns>
        public override string GetSummary(ActivitySummaryContext context)
        {
            if (context.Activity is HttpWebRequestActivityProxy)
            {
                // For a web form the request body is left out of the main section, and the form
                // fields are listed in a section of their own.
                bool isForm = context.Activity is WebForm.WebFormActivityProxy;

                HttpWebRequestActivityProxy webRequestActivityProxy = (HttpWebRequestActivityProxy)context.Activity;

                string mainActivityDescription = MainSummary(webRequestActivityProxy, !isForm);
                if (isForm)
                {
                    // Sections are joined with two newlines, so each one starts after a blank
                    // line; the same pattern is used for every later section.
                    mainActivityDescription = string.Format("{0}\n\n{1}",
                        mainActivityDescription, FormDataSummary(context.Activity as WebForm.WebFormActivityProxy));
                }

                // Check if the input cookies are empty. If so, do not display the input cookies in the summary description.
                if (!string.IsNullOrEmpty(webRequestActivityProxy.InputCookiesTarget))
                {

                    string cookieActivityDescription = string.Format(Summaries.HttpWebRequest_InputCookies, webRequestActivityProxy.InputCookiesTarget);

                    mainActivityDescription = string.Format("{0}\n\n{1}",
                        mainActivityDescription, cookieActivityDescription);
                }

                HttpWebRequestHeadersOptions requestHeaders = webRequestActivityProxy.WebRequestHeaders;
                // Each header section is added only when its options object exists and its list is
                // not empty, so no heading appears above an empty list.
                if (requestHeaders != null && requestHeaders.RequestHeaders.Count > 0)
                {
                    mainActivityDescription = string.Format("{0}\n\n{1}",
                        mainActivityDescription, RequestHeaderSummary(requestHeaders));
                }

                HttpWebResponseHeadersOptions responseHeaders = webRequestActivityProxy.WebResponseHeaders;
                if (responseHeaders != null && responseHeaders.ResponseHeaders.Count > 0)
                {
                    mainActivityDescription = string.Format("{0}\n\n{1}",
                        mainActivityDescription, ResponseHeaderSummary(responseHeaders));
                }

                return mainActivityDescription;
            }
            else
            {
                return string.Empty;
            }
        }

        private string FormDataSummary(Obnevio.Workflow.Activities.Web.WebForm.WebFormActivityProxy activity)
        {
            StringBuilder stringBuilder = new StringBuilder();

            stringBuilder.Append(Summaries.HttpForm_FormData);

            foreach (Obnevio.Workflow.Activities.Web.WebForm.FormField field in activity.FormData.FormFields)
            {
                // Empty field options are shown as the auto-configured text, and an empty transfer
                // encoding is shown as "binary", instead of leaving gaps in the summary line.
                string contentType = String.IsNullOrEmpty(field.Options.ContentType) ? Resources.WebFormActivity_AutoConfigured : field.Options.ContentType;
                string filename = String.IsNullOrEmpty(field.Options.Filename) ? Resources.WebFormActivity_AutoConfigured : field.Options.Filename;
                string contentTransferEncoding = String.IsNullOrEmpty(field.Options.ContentTransferEncoding) ? "binary" : field.Options.ContentTransferEncoding;

                bool isFile = field.IsFieldFile();

                // The file flag and the AutoConfigure flag give four cases, each with its own
                // format. Auto-configured fields show only the name and value. A manual file field
                // also shows the filename, content type and transfer encoding. A manual text field
                // also shows the content type.
                if (isFile && field.Options.AutoConfigure)
                {
                    stringBuilder.AppendBulletLine(string.Format(Summaries.HttpForm_BasicFile, field.Name, field.Value));
                }
                else if (isFile && !field.Options.AutoConfigure)
                {
                    stringBuilder.AppendBulletLine(string.Format(Summaries.HttpForm_FileField, field.Name, field.Value, filename, contentType, contentTransferEncoding));
                }
                else if (!isFile && !field.Options.AutoConfigure)
                {
                    stringBuilder.AppendBulletLine(string.Format(Summaries.HttpForm_TextField, field.Name, field.Value, contentType));
                }
                else
                {
                    stringBuilder.AppendBulletLine(string.Format(Summaries.HttpForm_BasicText, field.Name, field.Value));
                }
            }

            return stringBuilder.ToString();
        }

        private string MainSummary(HttpWebRequestActivityProxy activity, bool includeRequestBody)
        {
            WorkflowWebService workflowWebService = activity.WorkflowWebServiceReference;
            string urlFragment = activity.WebRequestOptions.UrlFragment;

            string url = workflowWebService == null ? CommonWorkflowStrings.Unknown : workflowWebService.ServiceURL;
            if (urlFragment.StartsWith("/") || (workflowWebService != null && url.EndsWith("/")) || (workflowWebService == null && string.IsNullOrEmpty(urlFragment)))
            {
                url = string.Format("{0}{1}", url, urlFragment);
            }
            else
            {
                url = string.Format("{0}/{1}", url, urlFragment);
            }

            string accept;
            // A custom accept type shows the custom format, or the unknown text when it is empty;
            // any other type shows the enum value's display name.
            if (activity.ResultOptions.Accept == WebRequestAcceptType.Custom)
            {
                string customFormat = activity.ResultOptions.CustomFormat;
                accept = string.IsNullOrEmpty(customFormat) ? CommonWorkflowStrings.Unknown : customFormat;
            }
            else
            {
                accept = AttributeHelper.GetDisplayName(activity.ResultOptions.Accept);
            }

            StringBuilder descriptionStringBuilder = new StringBuilder();
            string httpMethod = AttributeHelper.GetDisplayName(activity.WebRequestOptions.HttpMethod);
            descriptionStringBuilder.Append(string.Format(Summaries.HttpWebRequest_Summary, httpMethod, url));
            var options = activity.WebRequestOptions;
            // The body line needs both the caller's flag, which is false for web forms, and a body
            // set on the request options.
            if (includeRequestBody && options.HasRequestBody())
            {
                descriptionStringBuilder.AppendBulletLine(string.Format(Summaries.HttpWebRequest_RequestBody, options.RequestBodyType, options.RequestBody));
            }

            descriptionStringBuilder.AppendBulletLine(string.Format(Summaries.HttpWebRequest_Timeout, activity.WebRequestOptions.Timeout));
            descriptionStringBuilder.AppendBulletLine(string.Format(Summaries.HttpWebRequest_ResponseContent, accept));

            // The redirect line appears only when redirects are allowed; no line is written when
            // they are off.
            if (activity.AdvancedOptions.AllowAutoRedirect)
            {
                descriptionStringBuilder.AppendBulletLine(Summaries.HttpWebRequest_AllowRedirect);
            }

            return descriptionStringBuilder.ToString();
        }

        private string RequestHeaderSummary(HttpWebRequestHeadersOptions options)
        {
            StringBuilder descriptionStringBuilder = new StringBuilder();
            descriptionStringBuilder.Append(Summaries.HttpWebRequest_RequestHeaders);

            foreach (HttpHeader header in options.RequestHeaders)
            {
                // Each request header is shown as "Name: Value" on its own bullet line.
                string line = string.Format("{0}: {1}", header.Name, header.Value);
                descriptionStringBuilder.AppendBulletLine(line);
            }

            return descriptionStringBuilder.ToString();
        }

        private string ResponseHeaderSummary(HttpWebResponseHeadersOptions options)
        {
            StringBuilder descriptionStringBuilder = new StringBuilder();
            descriptionStringBuilder.Append(Summaries.HttpWebRequest_ResponseHeaders);

            // Response headers are stored as plain names, so each one is listed as it is.
            foreach (string header in options.ResponseHeaders)
            {
                descriptionStringBuilder.AppendBulletLine(header);
            }

            return descriptionStringBuilder.ToString();
        }
    }
}
