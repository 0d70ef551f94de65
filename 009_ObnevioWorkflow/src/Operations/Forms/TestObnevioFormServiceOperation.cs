/*
 * Checks that a forms service can be reached with settings supplied by the client. Initialize
 * loads the external object XML from "Value" into WebServiceProperties and requires a service URL.
 * Execute sends an authenticated GET to the service's business process listing and parses the
 * reply as XML. Success means only that the request completed and the body loaded as XML; none of
 * the content is returned.
 */
using System;
using System.IO;
using System.Net;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.Objects;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Runtime.Forms;

namespace Obnevio.Workflow.Operations.Forms
{
  internal class TestObnevioFormServiceOperation : WcfOperationBase
  {
    private readonly WebServiceProperties properties = new WebServiceProperties();

    protected override KnownOperation Operation => KnownOperation.TestObnevioFormService;

    public override void Initialize(WcfOperationContext context)
    {
      String externalObjectXml = context.Parameters.GetParameter<String>("Value");
      if (String.IsNullOrWhiteSpace(externalObjectXml))
        throw WER.NewArgumentNullException("Value");
      properties.LoadXml(externalObjectXml, "WebService");
      // A missing service URL is reported as a missing "Host" argument.
      if (String.IsNullOrWhiteSpace(properties.ServiceURL))
        throw WER.NewArgumentNullException("Host");
      base.Initialize(context);
    }

    public override WcfOperationResult Execute(WcfOperationContext context)
    {
      String str = properties.ServiceURL;
      // A trailing slash is added only when absent, so a base with or without one yields exactly
      // one slash before api/BusinessProcess/Listing.
      if (!str.EndsWith("/"))
        str += "/";
      String requestUriString = str + "api/BusinessProcess/Listing";
      HttpWebRequest httpWebRequest = (HttpWebRequest) WebRequest.Create(requestUriString);
      httpWebRequest.Method = "GET";
      FormActionBase.SetCredentials(httpWebRequest, properties);
      using (HttpWebResponse response = (HttpWebResponse) httpWebRequest.GetResponse())
      {
        using (StreamReader streamReader = new StreamReader(response.GetResponseStream()))
        {
          try
          {
            XmlDocument xmlDocument = new XmlDocument();
            // With no resolver, loading the document cannot fetch external resources.
            xmlDocument.XmlResolver = null;
            xmlDocument.Load(streamReader);
            XmlElement xmlElement = xmlDocument["Response"];
            if (xmlElement != null)
            {
              xmlElement.GetAttribute("Version");
              xmlElement.GetAttribute("Type");
            }
          }
          catch (XmlException ex)
          {
            // A parse error whose message mentions DOCTYPE becomes
            // FormsServerNotConfiguredException naming the request host; any other XML error is
            // rethrown unchanged.
            if (ex.Message.Contains("DOCTYPE"))
              throw new FormsServerNotConfiguredException(httpWebRequest.RequestUri.Host, ex);
            throw;
          }
        }
      }
      return WcfOperationResult.DefaultSuccess;
    }
  }
}
