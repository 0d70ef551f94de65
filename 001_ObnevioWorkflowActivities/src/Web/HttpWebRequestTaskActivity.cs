using System.Workflow.ComponentModel;
using System.Diagnostics;
using System.Collections.Generic;
using System.IO;

using Obnevio.Workflow.Activities.Web.Runtime;
using Obnevio.Workflow.Activities.Web.WebForm;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.IO;
using Obnevio.Workflow.ComponentModel.Objects;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.Web
{
    /// <summary>
    /// The TaskActivity object for setting the result of a WebFormTaskActivity.
    /// </summary>
    public class HttpWebRequestTaskActivity : TaskActivityBase
    {
        /// <summary>
        /// Option Dependency Property.
        /// </summary>
        public static DependencyProperty OptionsProperty;

        /// <summary>
        /// Option Dependency Property Name.
        /// </summary>
        public static string OptionsPropertyName = "Options";
        
        // Size of result (in bytes) above which the content is kept as a file. The content length is doubled before comparing against this value.
        private const int STORE_IN_FILE_SIZE = 100000;
        
        /// <summary>
        /// Static HttpWebRequestTaskActivity Constructor.
        /// </summary>
        static HttpWebRequestTaskActivity()
        {
            OptionsProperty = System.Workflow.ComponentModel.DependencyProperty.Register(
                OptionsPropertyName,
                typeof(HttpWebRequestProxyOptions),
                typeof(HttpWebRequestTaskActivity),
                new PropertyMetadata(DependencyPropertyOptions.Metadata));
        }

        /// <summary>
        /// Store the results that we get back from the webservice call.
        /// </summary>
        public FileBookmark ResultFile
        {
            get
            {
                return (FileBookmark)GetValue(WorkflowFileData.WorkflowFileDataProperty);
            }
            set
            {
                SetValue(WorkflowFileData.WorkflowFileDataProperty, value);
            }
        }

        /// <summary>
        /// Input cookies to use when sending the HTTP request. This property will
        /// override any attached cookies to this activity.
        /// </summary>
        public CookieJar InputCookies
        {
            get
            {
                return (CookieJar)GetValue(CookieJar.InputCookiesProperty);
            }
            set
            {
                SetValue(CookieJar.InputCookiesProperty, value);
            }
        }

        /// <summary>
        /// Output cookies to use when sending the HTTP request. This property will
        /// be set to the cookies that were in <see cref="InputCookies"/> plus any
        /// new or updated cookies that were returned from the target server.
        /// </summary>
        public CookieJar OutputCookies
        {
            get
            {
                return (CookieJar)GetValue(CookieJar.OutputCookiesProperty);
            }
            set
            {
                SetValue(CookieJar.OutputCookiesProperty, value);
            }
        }

        /// <summary>
        /// Gets/Sets the Options.
        /// </summary>
        public HttpWebRequestProxyOptions Options
        {
            get
            {
                return (HttpWebRequestProxyOptions)GetValue(OptionsProperty);
            }
            set
            {
                SetValue(OptionsProperty, value);
            }
        }

        /// <summary>
        /// Executes the given task. Should submit/run the task using a TaskService.
        /// </summary>
        /// <param name="executionContext">The ActivityExecutionContext context.</param>
        /// <returns>The ActivityExecutionStatus.</returns>
        protected override ActivityExecutionStatus ExecuteTask(ActivityExecutionContext executionContext)
        {
            // Without the web task service the activity records a warning, unsubscribes and closes
            // rather than throwing, so the workflow continues with no result values set.
            IWebTaskService taskService = ActivityUtils.GetService<IWebTaskService>(executionContext);
            if (taskService == null)
            {
                TrackWarning(WER.NewInvalidOperationException(WFErr.FailedToFindService, new object[] {"IWebTaskService"}));
                Unsubscribe(executionContext, this);
                return ActivityExecutionStatus.Closed;
            }

            ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);

            // Create provider.
            HttpWebRequestTaskOptions options = CreateTaskOptions(executionContext, tokenService);
            // The web service is looked up by the id stored in Options; if no entry matches, the
            // cast yields null and reading its Name throws.
            IAttachedPropertyCollection webServiceCollection = ActivityUtils.GetAttachedPropertyContainer(executionContext, WorkflowWebServiceCollection.WorkflowWebServiceCollectionProperty);
            var webService = (WorkflowWebService) webServiceCollection.GetProperty(this.Options.WebServiceId);
            options.ServerName = webService.Name;
            // The service definition is fetched by name as XML; an empty or whitespace-only
            // definition stops the activity with an exception instead of sending a request with no
            // target.
            string webServiceObjectXml = ServerApplication.GetOptions().GetExternalObjectXml(webService.Name, WorkflowExternalObjectType.ServiceReference, true);
            if (string.IsNullOrWhiteSpace(webServiceObjectXml))
            {
                throw WER.NewInvalidOperationException(WFErr.SharePointServerNotFound, new object[] { webService.Name });
            }
            var webServiceProperties = new WebServiceProperties();
            webServiceProperties.LoadXml(webServiceObjectXml, "WebService", null, null, true);
            
            // Cookies are picked by the service's base URL, so only cookies scoped to that service
            // are attached to the request.
            SetCookies(executionContext, webServiceProperties.ServiceURL, options);

            // Create ExecuteTaskOptions.
            ExecuteTaskOptions taskOptions = CreateExecuteOptions(executionContext);
            // When the service is set to run activities as tasks, the request must be queued and
            // is never run inline.
            taskOptions.NeverExecuteDirectly = webServiceProperties.RunActivitiesAsTasks;
            // The service properties are attached only after the cookies are set and the execute
            // options are created.
            options.SetWebService(webServiceProperties);

            // Execute task.
            ExecuteTaskResult executeTaskResult = taskService.Execute(taskOptions, options);

            // The token is kept so that a submitted task can later be matched to its result.
            TaskToken = executeTaskResult.TaskToken;

            if (executeTaskResult.Status == ExecuteTaskStatus.Submitted)
            {
                // The Workflow Server has accepted our request. Wait for the response.
                return ActivityExecutionStatus.Executing;
            }

            // The Workflow Server has executed the task on the designer.
            return ProcessTaskDirectlyExecutedEvent(executionContext, executeTaskResult.DirectExecuteResults);
        }

        /// <summary>
        /// Sets any cookies found in <see cref="InputCookies"/> to the <paramref name="taskOptions"/>.
        /// </summary>
        private void SetCookies(ActivityExecutionContext executionContext, string scopingURL, HttpWebRequestTaskOptions taskOptions)
        {
            // When InputCookies is null, RequestCookies is left untouched, so whatever
            // CreateTaskOptions put there is sent.
            var inputCookies = InputCookies;
            if (inputCookies != null)
            {
                var requestCookies = inputCookies.FindCookies(scopingURL);

                // Do not send a blank CookiePlate -- the CookiePlate normally contains cookies
                // that will be sent to the URL. Some servers don't like it when we send an empty
                // CookiePlate. If there isn't any cookies, just set requestCookies to null;
                if (requestCookies != null)
                {
                    // A clone is sent so the request never changes the cookies held in the input
                    // jar.
                    taskOptions.RequestCookies = requestCookies.Clone();
                }
                else
                {
                    taskOptions.RequestCookies = null;
                }
            }
        }
        
        /// <summary>
        /// Gets the process of the task service.
        /// </summary>
        /// <param name="context">The ActivityExecutionContext context.</param>
        /// <returns>The ProcessOfTaskService.</returns>
        protected override ITaskServiceBase GetTaskService(ActivityExecutionContext context)
        {
            // This must return the same service type that ExecuteTask uses, or results from
            // submitted tasks would go to a different service.
            return ActivityUtils.GetService<IWebTaskService>(context);
        }

        /// <summary>
        /// Allows users to override the way the results are handled.
        /// </summary>
        /// <param name="executionContext">The ActivityExecutionContext context.</param>
        /// <param name="results">The results of the task.</param>
        protected override void ProcessResults(ActivityExecutionContext executionContext, TaskResults results)
        {
            var tokenService = ActivityUtils.GetTokenService(executionContext);
            
            // Set default values.
            string contentFile = string.Empty;
            string responseDescription = string.Empty;
            long contentLength = 0;
            int responseStatus = 0;
            bool succeeded = false;
            HttpHeaderCollection webResponseHeaders = new HttpHeaderCollection();
            HttpWebRequestTaskResults result = null;
            // OutputCookies is set before any results are read, so it holds a jar even when the
            // request failed or returned nothing.
            CookieJar cookieJar = GetOutputCookieJar();
            OutputCookies = cookieJar;
            // Set the results.
            if (results.SuccessWithResults)
            {
                // Only the first result object is read; a successful result is expected to hold an
                // HttpWebRequestTaskResults at index 0.
                result = (HttpWebRequestTaskResults)results.ResultObjects[0];
                contentFile = result.ContentFile;
                responseStatus = result.ResponseStatus;
                succeeded = result.IsSuccess;
                contentLength = result.ContentLength;
                responseDescription = result.ResponseDescription;
                webResponseHeaders = result.ResponseHeaders;

                if (result.ResponseCookies != null)
                {
                    // Response cookies are merged into the output jar, which is the input jar
                    // itself unless CloneSourceCookieJar is set, so without that option they also
                    // show up in InputCookies.
                    cookieJar.UpdateCookies(result.ResponseCookies);
                }
            }

            if (ActivityUtils.IsDebuggingEnabled(executionContext))
            {
                cookieJar.TrackCookies(executionContext);
            }

            // ResultFile is left as it was when the task returned no results.
            if (result != null)
            {
                ResultFile = result.Bookmark;
            }

            if (!string.IsNullOrEmpty(contentFile))
            {
                // Set the token.
                var wfFileToken = new WFFileToken(contentFile);

                // If total file size bytes is greater than 100K, then store the results in a file. (We multiply by 2 because each character is 2 bytes. So if we have
                // a 50000 character string, then the file size is 100K.
                if (contentLength * 2 > STORE_IN_FILE_SIZE)
                {
                    // Large content is stored as a file token, not as text. For example, 60000
                    // characters gives 120000 bytes, which is over 100000, so the file is kept;
                    // 40000 characters gives 80000 bytes, which is stored as text.
                    tokenService.SetTokenValue(Resources.ResourceManager, executionContext.Activity, "WebRequestContentToken", wfFileToken);
                }
                else
                {
                    // Small content is stored as the string form of the file token.
                    tokenService.SetTokenValue(Resources.ResourceManager, executionContext.Activity, "WebRequestContentToken", wfFileToken.ToString());
                }
            }
            else
            {
                // With no content file the token is set to empty, so later steps never see a value
                // left over from an earlier run.
                tokenService.SetTokenValue(Resources.ResourceManager, executionContext.Activity, "WebRequestContentToken", string.Empty);
            }

            // These tokens are always set, so after a failure they hold the defaults: 0, 0, empty
            // and false.
            tokenService.SetTokenValue(Resources.ResourceManager, executionContext.Activity, "WebRequestContentLengthToken", contentLength);
            tokenService.SetTokenValue(Resources.ResourceManager, executionContext.Activity, "WebRequestResponseStatusToken", responseStatus);
            tokenService.SetTokenValue(Resources.ResourceManager, executionContext.Activity, "WebRequestResponseDescriptionToken", responseDescription);
            tokenService.SetTokenValue(Resources.ResourceManager, executionContext.Activity, "WebRequestSucceededToken", succeeded);

            if (webResponseHeaders != null)
            {
                foreach (HttpHeader httpResponseHeader in webResponseHeaders)
                {
                    // One token is added per response header, with the header name placed into the
                    // resource format string.
                    string tokenName = string.Format(Resources.HttpWebRequest_ResponseToken, httpResponseHeader.Name);
                    tokenService.SetTokenValue(this, tokenName, httpResponseHeader.Value);
                }
            }
        }

        /// <summary>
        /// Create the HttpWebRequestTaskOptions that will be used to execute the request.
        /// Subclasses will override this to provide different HttpWebRequestTaskOptions.
        /// </summary>
        protected virtual HttpWebRequestTaskOptions CreateTaskOptions(ActivityExecutionContext executionContext, ITokenService tokenService)
        {
            var taskOptions = new HttpWebRequestTaskOptions();

            // Options is cloned so that resolving tokens below never writes resolved values back
            // into the designed activity.
            taskOptions.ProxyOptions = Options.Clone();

            // Use a directory that's the activity name for downloads.
            var fileDir = new WFDirectoryInfo(QualifiedName, executionContext.Activity);

            // Downloads go to a folder named after the activity's qualified name, which is created
            // on first use.
            if (!fileDir.Exists)
            {
                fileDir.Create();
            }

            taskOptions.FileDirectory = fileDir.FullName;

            // Resolve tokens in the URL, Timeout, Request Body, Custom Format, and Header Values.
            taskOptions.ProxyOptions.WebRequestOptions.UrlFragment = tokenService.ResolveTokens(executionContext.Activity, taskOptions.ProxyOptions.WebRequestOptions.UrlFragment);

            taskOptions.ProxyOptions.WebRequestOptions.Timeout = tokenService.ResolveTokens(executionContext.Activity, taskOptions.ProxyOptions.WebRequestOptions.Timeout);

            // The body and body type are resolved only when the request has a body, and the custom
            // format only when Accept is Custom.
            if (taskOptions.ProxyOptions.WebRequestOptions.HasRequestBody())
            {
                taskOptions.ProxyOptions.WebRequestOptions.RequestBody = tokenService.ResolveTokens(executionContext.Activity, taskOptions.ProxyOptions.WebRequestOptions.RequestBody);
                taskOptions.ProxyOptions.WebRequestOptions.RequestBodyType = tokenService.ResolveTokens(executionContext.Activity, taskOptions.ProxyOptions.WebRequestOptions.RequestBodyType);
            }

            if (taskOptions.ProxyOptions.ResultOptions.Accept == WebRequestAcceptType.Custom)
            {
                taskOptions.ProxyOptions.ResultOptions.CustomFormat = tokenService.ResolveTokens(executionContext.Activity, taskOptions.ProxyOptions.ResultOptions.CustomFormat);
            }

            foreach (HttpHeader header in taskOptions.ProxyOptions.WebRequestHeaders.RequestHeaders)
            {
                // Header placeholders can resolve to several values; they are joined with ", ".
                // For example, the values a and b become "a, b".
                ResolveTokenResults results = tokenService.ResolveTokens(executionContext.Activity, header.Value, default(ResolveTokenMethod), true);
                var values = new List<object>();
                results.AddResultValuesToList(values, true);
                header.Value = string.Join(", ", values.ToArray());
            }

            return taskOptions;
        }

        private CookieJar GetOutputCookieJar()
        {
            var outputJar = InputCookies;
            if (outputJar == null)
            {
                outputJar = new CookieJar();
            }
            else if (Options.AdvancedOptions.CloneSourceCookieJar)
            {
                // Cloning keeps response cookies out of the input jar; without it the input jar is
                // changed in place.
                outputJar = outputJar.Clone();
            }

            return outputJar;
        }
    }
}
