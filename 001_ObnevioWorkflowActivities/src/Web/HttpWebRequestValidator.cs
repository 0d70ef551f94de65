/*
 * Checks an HTTP web request activity at design time and reports problems as design-level errors.
 * It checks the token strings in the URL fragment, the timeout, the request body (except for web
 * forms), a custom accept format and each request header value. The timeout must then be a whole
 * number or contain tokens. Last, it looks up the activity's web service in the default
 * connection's settings. It reports an error when the service is not found there or when the
 * lookup throws.
 */
using System;

using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.ComponentModel;

namespace Obnevio.Workflow.Activities.Web
{
    /// <summary>
    /// Validator for <see cref="HttpWebRequestActivityProxy"/> objects.
    /// </summary>
    public class HttpWebRequestValidator : TokenValidatorBase
    {
        /// <summary>
        /// Validates the activity.
        /// </summary>
        /// <param name="context">The validation context.</param>
        public override void Validate(ValidationContext context)
        {
            base.Validate(context);

            HttpWebRequestActivityProxy webRequestActivityProxy = context.Proxy as HttpWebRequestActivityProxy;

            // Any other proxy type gets only the base validation.
            if (webRequestActivityProxy == null)
            {
                return;
            }

            if (webRequestActivityProxy.WebRequestOptions != null)
            {
                // Token strings are checked only when WebRequestOptions is set, and the timeout
                // check further down applies the same test.
                ValidateTokenString(context, webRequestActivityProxy.WebRequestOptions.UrlFragment, Resources.HttpWebRequestActivityProxy_RequestOptions);
                ValidateTokenString(context, webRequestActivityProxy.WebRequestOptions.Timeout, Resources.HttpWebRequestActivityProxy_RequestOptions);

                // Web forms skip the body checks, the same way the summary leaves the body out for
                // forms.
                if (!(webRequestActivityProxy is Web.WebForm.WebFormActivityProxy) && webRequestActivityProxy.WebRequestOptions.HasRequestBody())
                {
                    ValidateTokenString(context, webRequestActivityProxy.WebRequestOptions.RequestBody, Resources.HttpWebRequestActivityProxy_RequestOptions);
                    ValidateTokenString(context, webRequestActivityProxy.WebRequestOptions.RequestBodyType, Resources.HttpWebRequestActivityProxy_RequestOptions);
                }
            }

            if (webRequestActivityProxy.ResultOptions != null &&
                webRequestActivityProxy.ResultOptions.Accept == WebRequestAcceptType.Custom)
            {
                ValidateTokenString(context, webRequestActivityProxy.ResultOptions.CustomFormat, Resources.HttpWebRequestActivityProxy_ResultOptions);
            }

            foreach (var requestHeader in webRequestActivityProxy.WebRequestHeaders.RequestHeaders)
            {
                ValidateTokenString(context, requestHeader.Value, Resources.HttpWebRequestActivityProxy_WebRequestHeaders);
            }

            int timeout;

            // Example: "30" parses and passes. "abc" neither parses nor contains tokens, so it is
            // reported. A value that contains tokens is accepted without parsing.
            if (webRequestActivityProxy.WebRequestOptions != null &&
                !int.TryParse(webRequestActivityProxy.WebRequestOptions.Timeout, out timeout) &&
                !TokenParser.HasTokens(webRequestActivityProxy.WebRequestOptions.Timeout))
            {
                this.AddError(ActivityWarnings.Validation_HttpWebRequest_InvalidTimeout, webRequestActivityProxy, ErrorLevel.Design, false);
            }

            try
            {
                WorkflowWebService webService = webRequestActivityProxy.GetWebService();

                if (webService != null)
                {
                    using (WorkflowConnection connection = WorkflowConnection.CreateDefaultConnection())
                    {
                        // The second argument to GetItem is false, and a null result means the
                        // service is not present in the server settings, which is reported as not
                        // synchronized.
                        var webServiceObject = connection.Settings.WebServices.GetItem(webService.Name, false);

                        if (webServiceObject == null)
                        {
                            this.AddError(WER.FormatErrorMessage(WFErr.WebServiceNotSynchronized, webService.Name), webRequestActivityProxy, ErrorLevel.Design, false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the lookup or the connection becomes a design-level error
                // that includes the exception message, instead of propagating out of Validate.
                this.AddError(String.Format(Resources.Validation_Web_ServerNotFound, ex.Message), webRequestActivityProxy, ErrorLevel.Design, false);
            }
        }
    }
}
