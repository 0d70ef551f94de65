using System;
using System.Net;
using System.IO;
using System.Xml;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Objects;
using System.ComponentModel;
using System.Diagnostics;

namespace Obnevio.Workflow.Runtime.Forms
{
    /// <summary>
    /// Entry part of form action base
    /// </summary>
    public abstract class FormActionBase : IDisposable
    {
        private WebServiceProperties properties;
        private string host;

        /// <summary>
        /// Initializes a new instance of the <see cref="FormActionBase"/> class.
        /// </summary>
        /// <param name="webService">The webservice properties.</param>
        protected FormActionBase(WebServiceProperties webService)
        {
            this.properties = webService;
            this.host = this.properties.ServiceURL;

            if (string.IsNullOrEmpty(host))
            {
                // A missing service URL fails at construction. properties itself must be non-null
                // or the previous line throws.
                throw WER.NewArgumentNullException("host");
            }

            if (!host.EndsWith("/"))
            {
                host = host + "/";
            }
        }

        /// <summary>
        /// Gets the host address.
        /// </summary>
        /// <value>
        /// The host.
        /// </value>
        public string Host
        {
            get { return host; }
        }

        /// <summary>
        /// Gets the server response based on the operation defined by the API fragment.  
        /// </summary>
        /// <param name="apiFragment">The API fragment.</param>
        /// <returns></returns>        
        public HttpWebResponse GetResponse(string apiFragment)
        {
            Uri uri = new Uri(host + apiFragment);
            return GetResponse(uri);
        }

        /// <summary>
        /// A operation specific for the derived classes that wants to process the request.
        /// </summary>
        /// <param name="request">The request object.</param>
        protected virtual void ProcessRequest(HttpWebRequest request)
        {
            // allow derived class to optionally process this request
        }

        /// <summary>
        /// Gets the operation timeout.  This value is simply looked up from the configuration.
        /// </summary>
        /// <returns></returns>
        protected virtual int GetOperationTimeout()
        {
            // return the value instead of the configured setting since this way also is used by
            // the ReportingForm classes which do not have access to a configured runtime.
            return (Int32)ServerApplication.GetOptions().GetServerOption(WorkflowServerOptionType.FormsFileGeneralOperationTimeout);
        }

        /// <summary>
        /// Gets the FLOWS server response from the request uri.  
        /// </summary>
        /// <param name="uri">Formed Uri with the FLOWS server endpoint and the target operation</param>        
        /// <returns></returns>
        protected HttpWebResponse GetResponse(Uri uri)
        {
            HttpWebRequest request = null;
            try
            {
                //create the request with the formed uri
                request = (HttpWebRequest)WebRequest.Create(uri);

                request.Headers["FormClientVersion"] = "9.0.0.0";
                request.Headers["LFWF-Workflow-Host"] = Environment.MachineName;
                // The timeout covers GetResponse and GetRequestStream, but not reads of the
                // response stream.
                request.Timeout = this.GetOperationTimeout();

                //get the method type of the operation
                SetRequestMethod(request);

                //get the request length
                SetRequestLength(request);

                // configure automatic or manually put credentials on the request
                SetCredentials(request, this.properties);

                // allow server's certificates to not be actively approved in peer-to-peer SSL communication situations.
                using (properties.AcceptInvalidCertificates ? 
                    InvalidCertificateManager.SetupValidationCallback(request) :
                    null)
                {
                    //some actions require additional processing methods
                    ProcessRequest(request);

                    //get the response from the FLOWS server
                    return (HttpWebResponse)request.GetResponse();
                }

            }
            catch (WebException webError)
            {
                // Diagnostics are attached to the original WebException before any translation, so
                // both the original and a translated error carry the URI and status.
                webError.Data["Status"] = webError.Status.ToString();
                if (uri != null)
                {
                    webError.Data["URI"] = uri.ToString();
                }
                
                FormsApiException apiException = ProcessWebException(request, webError);
                if (apiException != null)
                {
                    apiException.Data["Status"] = webError.Status.ToString();
                    if (uri != null)
                    {
                        apiException.Data["URI"] = uri.ToString();
                    }
                    // A recognised server error body is rethrown as FormsApiException with the
                    // WebException as its inner error. Otherwise the original is rethrown with its
                    // stack preserved.
                    throw apiException;
                }
                else
                {
                    throw;
                }
            }
            catch (Exception error)
            {
                if (uri != null)
                {
                    error.Data["URI"] = uri.ToString();
                }
                // request is null if WebRequest.Create failed, and SetRequestData skips that case.
                SetRequestData( error, request );
                throw;
            }
        }

        /// <summary>
        /// This method sets the request length. 
        /// </summary>
        /// <param name="request">The request.</param>
        protected virtual void SetRequestLength(HttpWebRequest request)
        {
            // Default for bodiless GET requests. Derived classes that send a body must override
            // this and SetRequestMethod together.
            request.ContentLength = 0;
        }

        /// <summary>
        /// Returns null whenever the body cannot be interpreted. Every failure inside is swallowed
        /// so the caller falls back to the original WebException.
        /// </summary>
        private FormsApiException ProcessWebException(HttpWebRequest request, WebException error)
        {
            try
            {
                SetRequestData(error, request);

                WebResponse response = error.Response;
                SetResponseData( error, response );

                string errorData = string.Empty;
                if( response != null )
                {
                    // Reading the error body consumes the response stream, so it can be read only
                    // once.
                    using( Stream stream = response.GetResponseStream() )
                    using( StreamReader sr = new StreamReader( stream ) )
                    {
                        errorData = sr.ReadToEnd();
                    }
                }
                error.Data["Details"] = errorData;

                if( !string.IsNullOrEmpty( errorData ) )
                {
                    try
                    {
                        // NOTE: Well known REST API Errors
                        //       The HTML error returned from IIS has an intermediate page type when using FLOWS on IIS.
                        //       In this situation the throw the error as a FormsApiException and not a general WebException
                        //       because the error is useful information and not just a HTTP status.

                        // Custom web service exception
                        if (errorData.StartsWith("<exception"))
                        {
                            using (StringReader reader = new StringReader(errorData))
                            using (XmlReader xml = XmlReader.Create(reader))
                            {
                                if (xml.ReadToFollowing("exception"))
                                {
                                    ApiException apiException = new ApiException();
                                    xml.ReadStartElement();
                                    apiException.Status = xml.ReadElementContentAsInt();
                                    apiException.Detail = xml.ReadElementContentAsString();
                                    return new FormsApiException(
                                        apiException.Detail + Environment.NewLine + error.Message, error);
                                }
                            }
                        }
                        else
                        {
                            // IIS HTML error
                            string leader = "<p xmlns=\"\">";
                            int iStart = errorData.IndexOf(leader);
                            if (iStart != -1)
                            {
                                iStart += leader.Length;
                                int iEnd = errorData.IndexOf("</p>", iStart);
                                if (iEnd != -1)
                                {
                                    leader = errorData.Substring(iStart, iEnd - iStart);
                                    if (!string.IsNullOrEmpty(leader))
                                    {
                                        return new FormsApiException(leader + Environment.NewLine + error.Message, error);
                                    }
                                }
                            }
                        }

                    }
                    catch
                    {
                        // NoOp - if the error is not of our strict XML or HTML format, throw the original error.
                    }
                }
            }
            catch (Exception ex)
            {
                WfLog.Trace(error);
                WfLog.Trace(ex);
                // NoOp - shouldn't happen, but ignoring in favor of the original web exception.
            }
            return null;

        }

        private void SetResponseData( Exception error, WebResponse response )
        {
            if( response != null )
            {
                // Headers are copied with a prefix so they do not collide with keys already in the
                // exception's Data.
                foreach( string headerKey in response.Headers.Keys )
                {
                    string keyName = "ResponseHeader:" + headerKey;
                    error.Data[keyName] = response.Headers[headerKey];
                }

                if( response is HttpWebResponse )
                {
                    HttpWebResponse http = (HttpWebResponse)response;
                    error.Data["HttpStatusCode"] = http.StatusCode.ToString();
                    error.Data["Description"] = http.StatusDescription;
                    error.Data["Method"] = http.Method;
                }
            }
        }

        private void SetRequestData( Exception error, HttpWebRequest request )
        {
            if( request != null )
            {
                foreach( string headerKey in request.Headers.Keys )
                {
                    string keyName = "RequestHeader:" + headerKey;
                    error.Data[keyName] = request.Headers[headerKey];
                }
            }
        }

        /// <summary>
        /// Sets the request method. This is configured in all of the desired action methods
        /// </summary>
        /// <param name="request">Request object</param>
        protected virtual void SetRequestMethod(HttpWebRequest request)
        {
            request.Method = "GET";
        }

        internal static void SetCredentials(HttpWebRequest request, WebServiceProperties properties)
        {
            // A blank user name means the process's own Windows credentials are used. Otherwise an
            // explicit credential is set.
            if (string.IsNullOrWhiteSpace(properties.UserName))
            {
                request.UseDefaultCredentials = true;
            }
            else
            {
                request.Credentials = SetCredentials(properties);
            }
        }

        /// <summary>
        /// Sets the credentials using the properties passed in.  This also supports specifying a domain
        /// prefix.  
        /// </summary>
        /// <param name="properties">WebServiceProperties</param>
        /// <returns>NetworkCredential</returns>
        private static NetworkCredential SetCredentials(WebServiceProperties properties)
        {
            NetworkCredential credential = null;

            SecureString password = new SecureString(properties.PasswordCipher, true, "PASSPHRASE_PLACEHOLDER");
            if (properties.UserName.Contains(@"\"))
            {
                string[] parts = properties.UserName.Split('\\');
                if (parts.Length == 2)
                {
                    credential = new NetworkCredential(parts[1], password.Decrypt(), parts[0]);
                }
            }

            if (credential == null)
            {
                credential = new NetworkCredential(properties.UserName, password.Decrypt());
            }

            return credential;
        }

        #region IDisposable implementation

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Releases resources used by this object.
        /// </summary>
        /// <param name="disposing">If true, the client is calling <see cref="Dispose()"/>.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Derived classes do not need to implement the functionality but they may if they
            // manage an unmanaged objects.
        }

        #endregion

        /// <summary>
        /// Defines a method that a certificate validator can use to validate a
        /// <see cref="X509Certificate"/>.
        /// </summary>
        /// <param name="sender">The object that is validating the certificate.</param>
        /// <param name="certificate">The <see cref="X509Certificate"/> to validate.</param>
        /// <param name="chain">The <see cref="X509Chain"/> associated with the certificate.</param>
        /// <param name="sslPolicyErrors">The <see cref="SslPolicyErrors"/> associated with the certificate.</param>
        /// <returns>
        /// <b>true</b> if the specified certificate is valid; otherwise, <b>false</b>.
        /// </returns>
        protected virtual bool RemoteCertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // Accepts the certificate only when there are no policy errors. Derived classes may
            // override this.
            return sslPolicyErrors == SslPolicyErrors.None;
        }
    }
}
