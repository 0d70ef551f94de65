/*
 * Builds, sends and records one HTTP request for a workflow web task. SendWebRequest drives the
 * flow: GetServerProperties resolves the target service, ConstructBasicRequest creates the
 * HttpWebRequest with URL, credentials, timeout, method and Accept, SetRequestOptions adds
 * cookies, headers and the body, and GetResponse hands whatever came back to ProcessResults.
 * ProcessResults writes the response body to a new GUID-named .response file and fills Results,
 * LocationHeader and Warnings, which callers read once SendWebRequest returns. Options must be
 * assigned before SendWebRequest, and the prerequestCookies field carries the cookies captured
 * before sending into the cookie filtering done after a redirect. isTest switches all file access
 * between System.IO.File and the workflow file layer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Runtime.Forms;
using Obnevio.Workflow.Activities.Web.WebForm;
using Obnevio.Workflow.Runtime.Systems.Tasks;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Objects;
using Obnevio.Serialization;
using Obnevio.Collections;

using WorkflowIO = Obnevio.Workflow.ComponentModel.IO.WFFile;

namespace Obnevio.Workflow.Activities.Web.Runtime
{
    /// <summary>
    /// Provides methods for connecting to a web service and sending an HTTP request.
    /// </summary>
    public class WebRequestService : IWebRequestService
    {
        /// <summary>
        /// Must be assigned through Options before SendWebRequest; every stage reads it, and
        /// GetServerProperties also writes the resolved web service back into it so later stages
        /// can read its ServiceURL.
        /// </summary>
        private HttpWebRequestTaskOptions options;
        private HttpWebRequestTaskResults results;
        /// <summary>
        /// Cookies the container held for the request URI before any Cookie header was merged and
        /// before sending; ProcessResults compares them with the container's cookies afterward when
        /// auto redirect is on.
        /// </summary>
        private CookieCollection prerequestCookies;
        /// <summary>
        /// When true, body files are read and result files written with System.IO.File instead of
        /// the workflow file layer; the constructor always assigns this, so a parameterless
        /// construction leaves it false.
        /// </summary>
        private bool isTest = true;
        /// <summary>
        /// Empty until ProcessResults sees a response; afterward always an absolute URL, either the
        /// server's Location value or one built from the request's scheme and authority.
        /// </summary>
        private string locationHeader = string.Empty;
        private MimeMap mimeMap = new MimeMap();

        /// <summary>
        /// Holds warning strings and exception objects in the order they arose; WebTaskExecutor
        /// copies each into the task result.
        /// </summary>
        private List<object> warnings = new List<object>();

        /// <summary>
        /// Initializes a new instance of the WebRequestService class.
        /// </summary>
        public WebRequestService(bool isTest = false)
        {
            this.isTest = isTest;
        }

        /// <summary>
        /// Takes the location header and returns it as a string.
        /// </summary>
        public string LocationHeader
        {
            get
            {
                return this.locationHeader;
            }
            set
            {
                this.locationHeader = value;
            }
        }

        /// <summary>
        /// Reads the mime map and returns it as a MimeMap object.
        /// </summary>
        public MimeMap MimeMap
        {
            get
            {
                return this.mimeMap;
            }
            set
            {
                this.mimeMap = value;
            }
        }

        /// <summary>
        /// Retrieves HttpWebrequest TaskOptions
        /// </summary>
        public HttpWebRequestTaskOptions Options
        {
            get
            {
                return this.options;
            }
            set
            {
                this.options = value;
            }
        }

        /// <summary>
        /// Represents the results of HTTP web requests
        /// </summary>
        public HttpWebRequestTaskResults Results
        {
            get
            {
                return this.results;
            }
            set
            {
                this.results = value;
            }
        }

        /// <summary>
        /// Contains warnings for activities
        /// </summary>
        public List<object> Warnings
        {
            get
            {
                return this.warnings;
            }
            set
            {
                this.warnings = value;
            }
        }

        /// <summary>
        /// Gets or sets an exception that occurred during the web request operation
        /// </summary>
        public Tuple<WebActivityException, HttpExceptionHandler> CriticalError { get; set; }

        /// <summary>
        /// Combines two url fragments together. 
        /// Ensures there is a '/' separator between the two fragments.
        /// </summary>
        /// <param name="baseUrl">The base url.</param>
        /// <param name="relativeUrl">The relative url.</param>
        /// <returns></returns>
        public static string CombineUrl(string baseUrl, string relativeUrl)
        {
            string url;
            if (!baseUrl.EndsWith("/") && !relativeUrl.StartsWith("/"))
            {
                url = string.Format("{0}/{1}", baseUrl, relativeUrl);
            }
            else
            {
                url = string.Format("{0}{1}", baseUrl, relativeUrl);
            }

            // The joined text is run through IDN mapping into a Uri and returned in Uri.ToString
            // form, so the result can differ in escaping from the input text.
            Uri combined = CommonWorkflowSR.Convert.PerformIdnMapping(url);
            return combined.ToString();
        }

        /// <summary>
        /// Generates a boundary for multipart form requests
        /// </summary>
        /// <returns>Boundary</returns>
        public static string GenerateRandomBoundary()
        {
            // Guid.ToString gives 32 hex digits plus four hyphens; removing the hyphens leaves a
            // boundary of "----Boundary" followed by 32 random hex characters, which field content
            // is unlikely to contain.
            string guid = Guid.NewGuid().ToString().Replace("-", string.Empty);
            return string.Format("----Boundary{0}", guid);
        }

        /// <summary>
        /// Sends the HttpWebRequest.
        /// </summary>
        public void SendWebRequest()
        {
            // Load web service from external object
            WebServiceProperties webService = this.GetServerProperties(this.options.WebService, this.options.ServerName);

            // Construct options that persist to task result
            HttpWebRequestOptions requestOptions = this.options.ProxyOptions.WebRequestOptions;
            // Both option objects come from the same ProxyOptions; the request options drive
            // method, URL, timeout and body, and the result options only pick the Accept header.
            HttpResultOptions resultOptions = this.options.ProxyOptions.ResultOptions;

            // Construct web request
            HttpWebRequest webRequest = this.ConstructBasicRequest(requestOptions, resultOptions, webService);
            // The certificate callback is installed only for services that accept invalid
            // certificates; a null resource is allowed in a using statement. Both the request body
            // writes and the response read run inside the block, so the callback covers the whole
            // exchange before it is disposed.
            using (var setFunc = webService.AcceptInvalidCertificates ? InvalidCertificateManager.SetupValidationCallback(webRequest) : null)
            {
                this.SetRequestOptions(requestOptions, webRequest);
                this.GetResponse(webRequest);
            }
        }

        /// <summary>
        /// Order matters here: the cookie container must exist before the header loop because a
        /// "cookie" header is merged into it, and every header must be set before the body is
        /// written, since HttpWebRequest rejects header changes once the request stream has been
        /// opened.
        /// </summary>
        private void SetRequestOptions(HttpWebRequestOptions requestOptions, HttpWebRequest request)
        {
            // Apply advanced options
            request.AllowAutoRedirect = this.options.ProxyOptions.AdvancedOptions.AllowAutoRedirect;

            // Create a cookie container for this request and pass in request cookies from previous task
            // When a redirect occurs and allow auto redirect is false, the request must include the same cookies from the previous request result.
            // When a redirect occurs and allow auto redirect is true, the request cookie container holds the first request pre-request cookies, plus any new cookies the server sends.
            request.CookieContainer = this.options.RequestCookies != null ? this.options.RequestCookies.ToCookieContainer() : new CookieContainer(5000, 500, 4096);

            // Taken before the header loop, so cookies supplied through a "cookie" header are not
            // part of this snapshot.
            this.prerequestCookies = request.CookieContainer.GetCookies(request.RequestUri);

            // Transform the header names to lower case and combine duplicate headers
            Dictionary<string, string> sortedHeaders = this.PreprocessHeaders(this.options.ProxyOptions.WebRequestHeaders.RequestHeaders);
            foreach (KeyValuePair<string, string> rawHeader in sortedHeaders)
            {
                this.AddHeader(rawHeader.Key, rawHeader.Value, request);
            }

            // Content-Type from the body type is used only when no header supplied one; the form
            // branch replaces it in every case.
            if (requestOptions.HasRequestBody())
            {
                // Make sure the content-type is set
                if (string.IsNullOrEmpty(request.ContentType))
                {
                    request.ContentType = requestOptions.RequestBodyType;
                }

                // A form always gets a fresh multipart boundary, overriding both any content-type
                // header and the body type, and the same boundary string must reach
                // WriteRequestForm so the parts match the header.
                if (this.options.HasForm)
                {
                    string boundary = GenerateRandomBoundary();
                    request.ContentType = string.Format("multipart/form-data; boundary={0}", boundary);
                    this.WriteRequestForm(request, this.options.FormData, boundary);
                }
                else if (!requestOptions.RequestBodyIsFilePath)
                {
                    // RequestBody holds either literal text or a file path; RequestBodyIsFilePath
                    // selects which, and a form takes precedence over both.
                    this.WriteRequestBody(request, requestOptions.RequestBody);
                }
                else
                {
                    this.WriteRequestFile(request, requestOptions.RequestBody);
                }
            }
        }

        private void HandleServerException(Exception ex)
        {
            WfLog.HandleExceptionDontCare(ex);
        }

        /// <summary>
        /// Seeds the bookmark with the GUID file name and the ".response" extension. The source
        /// parent and name come from the last two path segments: "/api/v1/items" splits into "",
        /// "api", "v1", "items", giving parent "v1" and name "items"; a path of "/" gives two empty
        /// strings.
        /// </summary>
        private static void CreateResultFileBookmark(Uri uri, string fileName, string filePath, FileBookmark resultFile)
        {
            resultFile.WorkflowPath = filePath;
            resultFile.FileName = fileName;
            resultFile.Extension = ".response";
            resultFile.SourcePath = uri.AbsolutePath;

            if (resultFile.SourcePath != null)
            {
                string[] names = resultFile.SourcePath.Split('/');
                if (names.Length > 1)
                {
                    resultFile.SourceParent = names[names.Length - 2];
                    resultFile.SourceName = names[names.Length - 1];
                }
            }
        }

        /// <summary>
        /// Picks the file name and extension in order of precedence: a Content-Disposition
        /// attachment name, then a last URL segment whose extension MIMEUtility recognises, then
        /// the MIME map lookup on the response content type. Only the first source that matches
        /// sets the name.
        /// </summary>
        private static void SetFileNameAndExtension(HttpWebResponse response, FileBookmark resultFile, MimeMap mimeMap, Uri uri)
        {
            bool isFileNameNotSet = true;

            // Set the file name and extension based on the content disposition header
            string header = response.Headers["Content-Disposition"];
            if (!string.IsNullOrEmpty(header))
            {
                string attachmentHeader = "attachment; filename=";
                // Matches only the exact prefix "attachment; filename=" (any case). For
                // `attachment; filename="report.pdf"` the quotes are trimmed, giving name "report"
                // and extension ".pdf"; any other disposition form falls through to the URL.
                if (header.StartsWith(attachmentHeader, StringComparison.OrdinalIgnoreCase))
                {
                    string filename = header.Substring(attachmentHeader.Length).Trim(new char[] { '"', '\'' });
                    resultFile.FileName = Path.GetFileNameWithoutExtension(filename);
                    resultFile.Extension = Path.GetExtension(filename);
                    isFileNameNotSet = false;
                }
            }
            // Set the file name and extension based on the URI local path
            if (isFileNameNotSet && uri.Segments.Length > 0)
            {
                string lastURISegment = uri.Segments.Last();
                if (!string.IsNullOrEmpty(lastURISegment))
                {
                    int indexOfDotInSegment = lastURISegment.LastIndexOf('.');
                    if (indexOfDotInSegment != -1)
                    {
                        string fileName = Uri.UnescapeDataString(lastURISegment.Substring(0, indexOfDotInSegment));
                        string extension = Uri.UnescapeDataString(lastURISegment.Substring(indexOfDotInSegment));

                        // Ensure that the found extension is a valid MIME extension
                        bool isMimeExtension;
                        string mimeType = MIMEUtility.GetMimeType(extension, out isMimeExtension);
                        // The URL extension is used only when MIMEUtility reports it as a known
                        // MIME extension, in which case its MIME type also replaces the response
                        // Content-Type on the bookmark.
                        if (isMimeExtension)
                        {
                            resultFile.MimeType = mimeType;
                            resultFile.FileName = fileName;
                            resultFile.Extension = extension;
                            isFileNameNotSet = false;
                        }
                    }
                }
            }
            // Set the file extension to the MIME extension mapping
            if (mimeMap != null && isFileNameNotSet)
            {
                // Reached only when neither source above matched; the current extension, normally
                // ".response", is passed as the third argument of the lookup on the response MIME
                // type.
                resultFile.Extension = mimeMap.GetExtension(resultFile.MimeType, true, resultFile.Extension);
            }
        }

        /// <summary>
        /// Header names arrive lowercased from PreprocessHeaders, so every case label must be
        /// lowercase. HttpWebRequest rejects restricted headers through Headers.Add, so those are
        /// routed to their typed properties instead.
        /// </summary>
        private void AddHeader(string name, string value, HttpWebRequest request)
        {
            try
            {
                switch (name)
                {
                    case "accept":
                        request.Accept = value;
                        break;
                    case "connection":
                        // "keep-alive" and "close" go to KeepAlive because
                        // HttpWebRequest.Connection throws when given either value; any other
                        // value is passed to Connection.
                        if (string.Equals(value, "keep-alive", StringComparison.OrdinalIgnoreCase))
                        {
                            request.KeepAlive = true;
                        }
                        else if (string.Equals(value, "close", StringComparison.OrdinalIgnoreCase))
                        {
                            request.KeepAlive = false;
                        }
                        else
                        {
                            request.Connection = value;
                        }

                        break;
                    case "content-length":
                        long length;
                        // A value that is not a whole number is dropped without a warning; a valid
                        // one can still be replaced by WriteRequestBody, which sets the length
                        // from the encoded body.
                        if (!long.TryParse(value, out length))
                        {
                            break;
                        }

                        // Make sure the correct content length is set.
                        request.ContentLength = length;
                        break;
                    case "content-type":
                        request.ContentType = value;
                        break;
                    case "expect":
                        request.Expect = value;
                        break;
                    case "date":
                        DateTime date;
                        // Dates that DateTime.TryParse cannot read are dropped silently, and the
                        // same holds for if-modified-since below.
                        if (!DateTime.TryParse(value, out date))
                        {
                            break;
                        }

                        request.Date = date;
                        break;
                    case "if-modified-since":
                        DateTime modifiedDate;
                        if (!DateTime.TryParse(value, out modifiedDate))
                        {
                            break;
                        }

                        request.IfModifiedSince = modifiedDate;
                        break;
                    case "cookie":
                        // The value goes into the cookie container for the request URI rather than
                        // the header collection, so it is sent together with the cookies carried
                        // over from the previous task.
                        request.CookieContainer.SetCookies(request.RequestUri, value);
                        break;
                    case "referer":
                        request.Referer = value;
                        break;
                    case "transfer-encoding":
                        // Make sure that sending chunked is set to true before the transfer-encoding header is set.
                        request.SendChunked = true;
                        request.TransferEncoding = value;
                        break;
                    case "user-agent":
                        request.UserAgent = value;
                        break;
                    case "host":
                        // This should always match the host header in the URL. Therefore, it does not need to be set.
                        break;
                    // Range values are ignored and never reach the request.
                    case "range":
                        break;
                    default:
                        // Any other name goes to the header collection, where a restricted name
                        // makes Headers.Add throw ArgumentException.
                        request.Headers.Add(name, value);
                        break;
                }
            }
            catch (Exception ex)
            {
                // The exact type check means only a plain ArgumentException becomes the
                // header-invalid message; derived types such as ArgumentNullException are stored
                // as the exception itself. Either way the loop continues with the remaining
                // headers.
                if (ex.GetType() == typeof(ArgumentException))
                {
                    this.Warnings.Add(string.Format(ActivityWarnings.WebRequest_HeaderInvalid, name));
                }
                else
                {
                    this.Warnings.Add(ex);
                }
            }
        }

        private HttpWebRequest ConstructBasicRequest(HttpWebRequestOptions requestOptions, HttpResultOptions resultOptions, WebServiceProperties properties)
        {
            // Construct url
            string url = CombineUrl(properties.ServiceURL, requestOptions.UrlFragment);
            HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;

            // A blank user name sends the credentials of the running process; otherwise
            // SetCredentials builds explicit credentials from the stored user name and password.
            if (string.IsNullOrWhiteSpace(properties.UserName))
            {
                request.UseDefaultCredentials = true;
            }
            else
            {
                request.Credentials = this.SetCredentials(properties);
            }

            // Set advanced options
            string timeout = requestOptions.Timeout;
            if (!string.IsNullOrEmpty(timeout))
            {
                int timeoutValue;
                // The value is milliseconds as HttpWebRequest.Timeout uses; text such as "30s"
                // adds a warning and leaves the default timeout in place.
                if (int.TryParse(timeout, out timeoutValue))
                {
                    request.Timeout = timeoutValue;
                }
                else
                {
                    this.Warnings.Add(string.Format(ActivityWarnings.WebRequest_TimeoutNotInt, timeout));
                }
            }

            switch (requestOptions.HttpMethod)
            {
                case WebRequestHttpMethod.Get:
                    request.Method = "GET";
                    break;
                case WebRequestHttpMethod.Post:
                    request.Method = "POST";
                    break;
                case WebRequestHttpMethod.Put:
                    request.Method = "PUT";
                    break;
                case WebRequestHttpMethod.Delete:
                    request.Method = "DELETE";
                    break;
                case WebRequestHttpMethod.Patch:
                    request.Method = "PATCH";
                    break;
                default:
                    // Any other enum member is sent as its own name in upper case.
                    request.Method = requestOptions.HttpMethod.ToString().ToUpperInvariant();
                    break;
            }

            // Result options
            if (resultOptions.Accept == WebRequestAcceptType.Custom)
            {
                request.Accept = resultOptions.CustomFormat;
            }
            else
            {
                switch (resultOptions.Accept)
                {
                    case WebRequestAcceptType.HTML:
                        request.Accept = "text/html";
                        break;
                    case WebRequestAcceptType.Text:
                        request.Accept = "text/plain";
                        break;
                    case WebRequestAcceptType.XML:
                        request.Accept = "application/xml";
                        break;
                    case WebRequestAcceptType.JSON:
                        request.Accept = "application/json";
                        break;
                }
            }

            return request;
        }

        /// <summary>
        /// Creates an empty file and disposes the stream at once so no handle stays open; used only
        /// when no response arrived.
        /// </summary>
        private void Create(string filePath)
        {
            if (this.isTest)
            {
                File.Create(filePath).Dispose();
            }
            else
            {
                WorkflowIO.Create(filePath).Dispose();
            }
        }

        /// <summary>
        /// Turns every outcome into one ProcessResults call: a normal response, a server error
        /// response, or a synthetic status when the server could not be reached. Exceptions other
        /// than WebException propagate to the caller.
        /// </summary>
        private void GetResponse(HttpWebRequest request)
        {
            HttpWebResponse webResponse = null;
            try
            {
                int responseStatus = 0;
                string responseDescription = string.Empty;
                try
                {
                    webResponse = (HttpWebResponse)request.GetResponse();
                }
                catch (WebException ex)
                {
                    // ProtocolError means the server did answer with a failing status, so its
                    // response is processed like a success to capture status, headers and body.
                    if (ex.Status == WebExceptionStatus.ProtocolError)
                    {
                        webResponse = (HttpWebResponse)ex.Response;

                        // Explain the failure when a redirected POST request was converted into another method
                        if (webResponse != null && this.options.ProxyOptions.AdvancedOptions.AllowAutoRedirect && (webResponse.StatusCode == HttpStatusCode.MethodNotAllowed || webResponse.StatusCode == HttpStatusCode.NotFound) && webResponse.Method != request.Method)
                        {
                            if (string.Equals(request.Method, "POST"))
                            {
                                responseDescription = "The POST request was redirected and converted into a GET post. Turn off allow auto redirect and post to the new location.";
                            }
                        }
                    }
                    else if (ex.Status == WebExceptionStatus.Timeout)
                    {
                        this.Warnings.Add(ex);
                        // A timeout has no response, so 408 is reported with the timeout text and
                        // ProcessResults receives a null response.
                        responseStatus = (int)HttpStatusCode.RequestTimeout;
                        responseDescription = Resources.WebRequest_Timeout;
                    }
                    else
                    {
                        this.Warnings.Add(ex);
                        // Other failures such as name resolution or refused connections are
                        // reported as 500 with the status name and message, for example
                        // "NameResolutionFailure: ...".
                        responseStatus = (int)HttpStatusCode.InternalServerError;
                        responseDescription = string.Format("{0}: {1}", ex.Status.ToString(), ex.Message);
                    }
                }

                this.ProcessResults(request, webResponse, request.RequestUri, responseStatus, responseDescription);
            }
            finally
            {
                // Closes the response for both success and error responses, releasing the
                // connection; ProcessResults has already copied the body by this point.
                if (webResponse != null)
                {
                    webResponse.Close();
                }
            }
        }

        private WebServiceProperties GetServerProperties(WebServiceProperties serverProperties, string serverName)
        {
            // Retrieve web services using external object name if they weren't set with the XML
            if (serverProperties == null)
            {
                serverProperties = new WebServiceProperties();
                // When the options carry no service, its definition is loaded by server name from
                // the stored external object XML.
                string serializedServices = ServerApplication.GetOptions().GetExternalObjectXml(serverName, WorkflowExternalObjectType.ServiceReference, true);
                if (string.IsNullOrWhiteSpace(serializedServices))
                {
                    // Blank XML means no service of that name exists, so this throws the
                    // WebServiceNotFound error carrying the server name.
                    throw WER.NewInvalidOperationException(WER.Error.WebServiceNotFound, serverName);
                }

                serverProperties.LoadXml(serializedServices, "WebService", null, null, true);
            }
            //we can't have a null web service as it will throw an exception later on
            this.options.SetWebService(serverProperties);

            return serverProperties;
        }

        private Stream OpenRead(string filePath)
        {
            return this.isTest ? File.OpenRead(filePath) : WorkflowIO.OpenRead(filePath);
        }

        private Stream OpenWrite(string filePath)
        {
            // Neither open mode truncates, but the path always carries a fresh GUID name, so there
            // is no earlier content to be left behind.
            return this.isTest ? File.OpenWrite(filePath) : WorkflowIO.Open(filePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None);
        }

        /// <summary>
        /// Merges headers by lowercase name: "Accept: a" and "ACCEPT: b" become one "accept" entry
        /// with value "a, b", keeping the order in which they were declared.
        /// </summary>
        private Dictionary<string, string> PreprocessHeaders(HttpHeaderCollection headerCollection)
        {
            Dictionary<string, string> sortedHeaders = new Dictionary<string, string>();
            foreach (HttpHeader rawHeader in headerCollection)
            {
                // Make all header names lowercase
                string lowerCase = rawHeader.Name.ToLowerInvariant();
                if (!sortedHeaders.ContainsKey(lowerCase))
                {
                    // Set the header values if a header with that name was not declared before
                    sortedHeaders[lowerCase] = rawHeader.Value;
                }
                else
                {
                    // Concatenate the the values together if there were multiple headers with the same name
                    sortedHeaders[lowerCase] = string.Join(", ", new string[] { sortedHeaders[lowerCase], rawHeader.Value });
                }
            }

            return sortedHeaders;
        }

        private void ProcessResults(HttpWebRequest request, HttpWebResponse response, Uri uri, int statusCode, string description)
        {
            string uid = Guid.NewGuid().ToString();
            // The GUID names both the file and the bookmark; FileDirectory "C:\work" gives
            // "C:\work\<guid>.response".
            string resultLocation = string.Format("{0}\\{1}.response", this.options.FileDirectory, uid);

            FileBookmark resultFile = new FileBookmark();
            CreateResultFileBookmark(uri, uid, resultLocation, resultFile); // Sets base result information (file name and source info)
            resultFile.SourceId = uri.Scheme;
            // The default only survives when there is no response; otherwise the response
            // Content-Type replaces it.
            resultFile.MimeType = "text/html"; // Default MIME type

            if (response == null)
            {
                // Create a content file if the server could not be reached
                this.Create(resultLocation);
                this.results = new HttpWebRequestTaskResults()
                {
                    ResponseStatus = statusCode,
                    ResponseDescription = description,
                    IsSuccess = false,
                    ContentLength = 0,
                    ContentFile = resultLocation,
                    Bookmark = resultFile
                };
            }
            else
            {
                resultFile.MimeType = response.ContentType;
                resultFile.SourceType = response.ContentEncoding;
                SetFileNameAndExtension(response, resultFile, this.mimeMap, uri);

                // Read after the exchange, so it includes any cookies the server set during
                // redirects.
                CookieCollection responseCookies = request.CookieContainer.GetCookies(request.RequestUri);

                // Only include the cookies in the response cookie plate that were set by this web request
                CookiePlate cookiePlate = new CookiePlate(this.options.WebService.ServiceURL, response.Cookies);

                // Only construct a more restrictive cookie plate if redirects occured.
                if (request.AllowAutoRedirect && this.prerequestCookies != null && responseCookies != null && responseCookies.Count > 0)
                {
                    // With auto redirect on and cookies present after the exchange, the plate is
                    // built from the snapshot before sending, the container afterward and the
                    // final response cookies; otherwise only the final response's cookies are
                    // used.
                    cookiePlate = CookiePlate.Create(this.options.WebService.ServiceURL, this.prerequestCookies, responseCookies, response.Cookies);
                }
                else
                {
                    cookiePlate = new CookiePlate(this.options.WebService.ServiceURL, response.Cookies);
                }

                this.results = new HttpWebRequestTaskResults()
                {
                    ResponseStatus = (int)response.StatusCode,
                    ResponseDescription = string.IsNullOrEmpty(description) ? response.StatusDescription : description + Environment.NewLine + response.StatusDescription,
                    IsSuccess = (int)response.StatusCode >= 200 && (int)response.StatusCode < 300,
                    ContentLength = response.ContentLength,
                    Bookmark = resultFile,
                    ResponseCookies = cookiePlate,
                };

                // Parse the response headers based on the options set in the task options
                this.results.ResponseHeaders = new HttpHeaderCollection();
                // Only the header names listed in the options are copied; a missing header is
                // stored as an empty string, so every requested name appears exactly once in the
                // result.
                foreach (string responseHeaderName in this.options.ProxyOptions.WebResponseHeaders.ResponseHeaders)
                {
                    string headerValue = response.Headers[responseHeaderName];
                    HttpHeader header = new HttpHeader() { Name = responseHeaderName, Value = headerValue == null ? string.Empty : headerValue };
                    this.results.ResponseHeaders.Add(header);
                }

                // Parse the location header for the activity to report the redirect URL if there was a redirect sent by the server
                this.locationHeader = response.Headers["Location"];
                this.locationHeader = string.IsNullOrEmpty(this.locationHeader) ? string.Empty : this.locationHeader;

                // Transform the location header into an absolute URI if it was relative
                if (!this.locationHeader.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                {
                    this.locationHeader = CombineUrl(uri.GetLeftPart(UriPartial.Authority), locationHeader);
                }
            }

            // Applies to both branches, so the synthetic 408 and 500 results also warn when
            // WarnOnFailedRequest is set.
            if (this.results.ResponseStatus >= 400 && this.Options.ProxyOptions.AdvancedOptions.WarnOnFailedRequest)
            {
                Warnings.Add(string.Format(Resources.HttpWebRequest_FailedRequestWarning, results.ResponseStatus, results.ResponseDescription));
            }

            // Write the readable result contents to disk if there were user-readable contents.
            if (response != null)
            {
                // The body is copied only for a real response, and ContentFile is set only once
                // the copy has finished, so a failed copy leaves it unset.
                using (Stream stream = response.GetResponseStream())
                using (Stream fileStream = this.OpenWrite(resultLocation))
                {
                    stream.CopyTo(fileStream);
                    this.results.ContentFile = resultLocation;
                }
            }
        }

        private NetworkCredential SetCredentials(WebServiceProperties properties)
        {
            NetworkCredential netCredential = null;
            SecureString decryptor = new SecureString(properties.PasswordCipher, true, "<encryption-key>");

            // Set network credentials with domains
            if (properties.UserName.Contains("\\"))
            {
                string[] domainLogon = properties.UserName.Split('\\');
                // Exactly one backslash is needed; "a\b\c" splits into three parts, so the whole
                // string is used as a user name without a domain.
                if (domainLogon.Length == 2)
                {
                    netCredential = new NetworkCredential(domainLogon[1], decryptor.Decrypt(), domainLogon[0]);
                }
            }

            // Set network credentials without a domain if there is a single string with no domain 
            if (netCredential == null)
            {
                netCredential = new NetworkCredential(properties.UserName, decryptor.Decrypt());
            }

            return netCredential;
        }

        /// <summary>
        /// Writes one multipart part: headers from CreateHeaders, then the content, then a line
        /// break so the next boundary starts on its own line.
        /// </summary>
        private void WriteField(FormField field, Stream requestStream, string boundary)
        {
            // Set the filename and content type as blank if the form is being sent as plain text content
            string fileName = string.Empty;
            // Text fields go out as plain text with no file name; file fields take the bookmark's
            // full name and MIME type.
            string contentType = "text/plain";

            if (field.HasFile)
            {
                fileName = field.Bookmark.FullName;
                contentType = field.Bookmark.MimeType;
            }

            // Get headers for this boundary
            byte[] headers = Encoding.UTF8.GetBytes(field.CreateHeaders(fileName, contentType, "binary", boundary));
            requestStream.Write(headers, 0, headers.Length);

            // Write the form content
            if (field.HasFile)
            {
                using (Stream fileStream = field.Bookmark.OpenRead())
                {
                    // File content is streamed in 4 KB chunks rather than loaded whole.
                    byte[] buffer = new byte[4096];
                    int bytesRead = 0;
                    while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
                    {
                        requestStream.Write(buffer, 0, bytesRead);
                    }
                }
            }
            else
            {
                byte[] bodyText = Encoding.UTF8.GetBytes(field.Value);
                requestStream.Write(bodyText, 0, bodyText.Length);
            }

            byte[] lastBoundary = Encoding.UTF8.GetBytes(Environment.NewLine);
            requestStream.Write(lastBoundary, 0, lastBoundary.Length);
        }

        private void WriteRequestBody(HttpWebRequest request, string data)
        {
            byte[] requestData = Encoding.UTF8.GetBytes(data);
            // The length is the UTF-8 byte count, not the character count ("é" counts as 2), and
            // it must be set before GetRequestStream; it replaces any content-length header value.
            request.ContentLength = requestData.Length;

            // Send request data
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(requestData, 0, requestData.Length);
            }
        }

        private void WriteRequestFile(HttpWebRequest request, string filePath)
        {
            // No ContentLength is set here, so only a content-length header, if one was given,
            // supplies it.
            using (Stream requestStream = request.GetRequestStream())
            using (Stream fileStream = this.OpenRead(filePath))
            {
                byte[] buffer = new byte[4096];
                int bytesRead = 0;
                while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
                {
                    requestStream.Write(buffer, 0, bytesRead);
                }

                fileStream.Close();
            }
        }

        private void WriteRequestForm(HttpWebRequest request, FormDataOptions form, string boundary)
        {
            // Write out the form fields
            using (Stream stream = request.GetRequestStream())
            {
                foreach (FormField field in form.FormFields)
                {
                    this.WriteField(field, stream, boundary);
                }

                // Add the boundary to the end of the request body and get the bytes.
                byte[] lastBoundary = Encoding.UTF8.GetBytes(string.Format("--{0}--\r\n", boundary));
                stream.Write(lastBoundary, 0, lastBoundary.Length);
            }
        }
    }
}
