/*
 * Extends the communication service factory with forms features. It claims the
 * TestObnevioFormService operation and the form-process-fields and form-listing downloads, and
 * passes every other operation or transfer to the base factory. Both downloads load the web
 * service settings of an external object chosen by id. They then query the forms service through
 * an action object that is disposed once its data is read.
 */
using System;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel.Objects;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Runtime.Forms;

namespace Obnevio.Workflow.Operations.Forms
{
  internal class Factory : CommunicationServiceFactory
  {
    public override Boolean CanCreateDownload(KnownTransfer transferType)
    {
      if (transferType == KnownTransfer.FormProcessFields || transferType == KnownTransfer.FormListing)
        return true;
      return base.CanCreateDownload(transferType);
    }

    public override Boolean CanCreateOperation(KnownOperation operation)
    {
      if (operation == KnownOperation.TestObnevioFormService)
        return true;
      return base.CanCreateOperation(operation);
    }

    public override WcfOperationBase CreateOperation(OperationCommand data)
    {
      KnownOperation operation = data.Operation;
      if (operation == KnownOperation.TestObnevioFormService)
        return new TestObnevioFormServiceOperation();
      return base.CreateOperation(data);
    }

    public override ItemDownloadBase CreateDownload(ItemData data)
    {
      ItemDownloadBase itemDownloadBase1;
      // Form process fields need both an external object id and a non-empty FormId naming the form
      // whose fields are retrieved.
      if (data.ItemType == KnownTransfer.FormProcessFields)
      {
        Int32? idParameter1 = data.GetIdParameter<Int32>();
        if (!idParameter1.HasValue)
          throw WER.NewArgumentNullException("Id");
        String parameter1 = data.GetParameter<String>("FormId");
        if (String.IsNullOrEmpty(parameter1))
          throw WER.NewArgumentNullException("FormId");
        String externalObjectXml1 = ServerApplication.GetOptions().GetExternalObjectXml(idParameter1.Value, false);
        WebServiceProperties webServiceProperties1 = new WebServiceProperties();
        // The stored XML of the external object is loaded into WebServiceProperties, which the
        // action then uses to reach the forms service.
        webServiceProperties1.LoadXml(externalObjectXml1, "WebService");
        // The action is disposed as soon as the fields are wrapped in the download.
        using (GetBusinessProcessDefinitionAction processDefinitionAction = new GetBusinessProcessDefinitionAction(webServiceProperties1))
          itemDownloadBase1 = new BinaryFileDownload(processDefinitionAction.RetrieveProcessFields(parameter1));
      }
      else if (data.ItemType == KnownTransfer.FormListing)
      {
        // The form listing needs only the external object id; no form id is read.
        Int32? idParameter2 = data.GetIdParameter<Int32>();
        if (!idParameter2.HasValue)
          throw WER.NewArgumentNullException("Id");
        String externalObjectXml2 = ServerApplication.GetOptions().GetExternalObjectXml(idParameter2.Value, false);
        WebServiceProperties webServiceProperties2 = new WebServiceProperties();
        webServiceProperties2.LoadXml(externalObjectXml2, "WebService");
        using (GetBusinessProcessListingAction processListingAction = new GetBusinessProcessListingAction(webServiceProperties2))
          itemDownloadBase1 = new BinaryFileDownload(processListingAction.RetrieveForms());
      }
      else
        itemDownloadBase1 = base.CreateDownload(data);
      return itemDownloadBase1;
    }
  }
}
