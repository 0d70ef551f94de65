using Obnevio.Workflow.ComponentModel.Objects;
using System;
using System.Net;
using System.IO;
using System.Xml;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace Obnevio.Workflow.Runtime.Forms
{
    /// <summary>
    /// Class to interface with the Forms API for start a business process
    /// </summary>
    public class StartBusinessProcessAction : FormActionBase
    {
        #region Constants

        // the api path to use to call this action
        private const string APIPath = "api/BusinessProcess/{0}/Instance";

        #endregion

        #region Members

        // submission data
        private ProcessSubmissionData submissionData;

        #endregion

        /// <summary>
        /// Constructor for this action
        /// </summary>
        public StartBusinessProcessAction(WebServiceProperties properties, ProcessSubmissionData submissionData)
            : base(properties)
        {
            this.submissionData = submissionData;
        }

        /// <summary>
        /// Starts a new instance of a business process.
        /// </summary>
        public XmlDocument StartInstance(string businessProcessId)
        {
            XmlDocument xmlRtn = new XmlDocument();
            // The response is disposed before returning, so the XML must be fully loaded inside
            // this block; the returned document does not depend on the stream.
            using (HttpWebResponse webResponse = GetResponse(string.Format(APIPath, businessProcessId)))
            {
                using (Stream rs = webResponse.GetResponseStream())
                {
                    try
                    {
                        xmlRtn.Load(rs);
                        return xmlRtn;
                    }
                    catch (XmlException ex)
                    {
                        // A body containing a DOCTYPE is treated as a sign the host answered with
                        // an HTML page rather than the API's XML, so it is reported as an
                        // unconfigured forms server; any other parse error is rethrown unchanged.
                        if (ex.Message.Contains("DOCTYPE"))
                        {
                            throw new FormsServerNotConfiguredException(Host, ex);
                        }
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the length of the request
        /// </summary>
        /// <param name="request"></param>
        protected override void SetRequestLength(HttpWebRequest request)
        {
            //do nothing
        }

        /// <summary>
        /// Sets the method to post
        /// </summary>
        /// <param name="request"></param>
        protected override void SetRequestMethod(HttpWebRequest request)
        {
            request.Method = "POST";
        }

        /// <summary>
        /// Process the request before it is sent
        /// </summary>
        /// <param name="request"></param>
        protected override void ProcessRequest(HttpWebRequest request)
        {
            //the data is sent as JSON, so we need to serialize the object to the request string

            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(ProcessSubmissionData));
            // The content type is a custom value rather than application/json, so the forms server
            // must accept this exact string. It is set before the request stream is opened, after
            // which the request's headers can no longer change.
            request.ContentType = "x-workflow/json";

            // Writing to the request stream must happen before the base processing that sends the
            // request; no content length is set (see SetRequestLength), so the body length is left
            // to the request stream.
            using (var stream = request.GetRequestStream())
            {
                serializer.WriteObject(stream, submissionData);
            }

            base.ProcessRequest(request);
        }
    }

    /// <summary>
    /// Serialized as JSON by DataContractJsonSerializer; only members marked DataMember are
    /// written, and renaming one changes the JSON key the forms server receives.
    /// </summary>
    [DataContract]
    public class SubmissionAttributeData
    {
        [DataMember]
        public int AttributeId { get; set; }

        [DataMember]
        public string MemberPath { get; set; }

        [DataMember]
        public string Value { get; set; }

        [DataMember]
        public string Type { get; set; }
    }
}
