/*
 * Downloads one submission of a business process instance as XML and hands back the loaded
 * XmlDocument without reading any of its content.
 */
using Obnevio.Workflow.ComponentModel.Objects;
using System.IO;
using System.Net;
using System.Xml;

namespace Obnevio.Workflow.Runtime.Forms
{
    public class GetBusinessProcessSubmissionAction : FormActionBase
    {
        /// <summary>
        /// The instance id fills {0} and the submission id fills {1}, in the same order as
        /// GetData's parameters.
        /// </summary>
        private const string APIPath = "api/BusinessProcess/Instance/{0}/Submission/{1}";

        public GetBusinessProcessSubmissionAction(WebServiceProperties properties)
            : base(properties)
        { 
        }

        public XmlDocument GetData(string instanceId, string submissionId)
        {
            XmlDocument submitDataDoc = new XmlDocument();
            submitDataDoc.XmlResolver = null;

            using (HttpWebResponse response = this.GetResponse(string.Format(APIPath, instanceId, submissionId)))
            {
                using (Stream stream = response.GetResponseStream())
                {
                    try
                    {
                        submitDataDoc.Load(stream);
                        return submitDataDoc;
                    }
                    catch (XmlException ex)
                    {
                        // As in the listing and definition actions, a DOCTYPE parse error becomes
                        // FormsServerNotConfiguredException with Host; other XML errors are
                        // rethrown.
                        if (ex.Message.Contains("DOCTYPE"))
                        {
                            throw new FormsServerNotConfiguredException(Host, ex);
                        }
                        else
                        {
                            throw;
                        }
                    }
                }
            }
        }
    }
}
