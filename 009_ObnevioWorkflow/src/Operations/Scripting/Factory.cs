/*
 * Extends the communication service factory with scripting features. It creates the
 * ResolveAssembly and SaveScriptReference operations and serves the script reference download, and
 * passes every other operation or transfer to the base factory.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
using System.Security;
using System.Security.Cryptography;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.Operations.Scripting
{
  internal class Factory : CommunicationServiceFactory
  {
    public override Boolean CanCreateOperation(KnownOperation operation)
    {
      if (operation == KnownOperation.ResolveAssembly || operation == KnownOperation.SaveScriptReference)
        return true;
      return base.CanCreateOperation(operation);
    }

    public override WcfOperationBase CreateOperation(OperationCommand data)
    {
      if (data.Operation == KnownOperation.ResolveAssembly)
        return new ResolveAssemblyOperation();
      if (data.Operation == KnownOperation.SaveScriptReference)
        return new SaveScriptReferenceOperation();
      return base.CreateOperation(data);
    }

    public override Boolean CanCreateDownload(KnownTransfer transferType)
    {
      if (transferType == KnownTransfer.ScriptReference)
        return true;
      return base.CanCreateDownload(transferType);
    }

    public override ItemDownloadBase CreateDownload(ItemData data)
    {
      if (data.ItemType == KnownTransfer.ScriptReference)
        return this.CreateScriptReferenceDownload();
      return base.CreateDownload(data);
    }

    /// <summary>
    /// All script references are streamed into a binary download. When the scripting system is
    /// unavailable or yields no references, an empty in-memory download of ExternalObjectData is
    /// returned instead, so callers always get a download object.
    /// </summary>
    private ItemDownloadBase CreateScriptReferenceDownload()
    {
      ScriptingServicesSystem system = ServerApplication.GetSystem<ScriptingServicesSystem>();
      if (system != null)
      {
        BinaryFileDownload binaryFileDownload = new BinaryFileDownload();
        int num = 0;
        using (BinaryFileDownloadStream fileDownloadStream = binaryFileDownload.OpenItemStream())
        {
          foreach (ExternalObjectData allScriptReference in system.GetAllScriptReferences())
            fileDownloadStream.WriteItem(allScriptReference);
          // ItemsWritten is read while the stream is still open, before the using block disposes
          // it.
          num = fileDownloadStream.ItemsWritten;
        }
        // A binary download with zero items is discarded in favour of the empty memory download.
        if (num != 0)
          return binaryFileDownload;
      }
      return new MemoryDownload<ExternalObjectData>();
    }
  }
}
