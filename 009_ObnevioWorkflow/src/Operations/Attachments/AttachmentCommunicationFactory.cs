/*
 * Serves attachment requests for the workflow server. It answers which transfers and operations it
 * handles, builds the publish and delete operation objects, and turns an attachment id into a
 * binary file download. For a download, the id leads to a stored external object. Its XML gives a
 * relative path, which is resolved to a Windows file that is streamed back. Operations not built
 * here go to the base factory.
 */
using ComponentModel = Obnevio.Workflow.ComponentModel;
using System.IO;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Operations.Attachments
{
    internal class AttachmentCommunicationFactory : CommunicationServiceFactory
    {
        /// <summary>
        /// Only the Attachment transfer is claimed here. Every other transfer type gets false
        /// without asking the base factory.
        /// </summary>
        public override bool CanCreateDownload(KnownTransfer transferType)
        {
            if (transferType == KnownTransfer.Attachment)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// SaveAttachment is claimed here, but CreateOperation below builds only Publish and
        /// Delete, so any other value goes to the base factory.
        /// </summary>
        public override bool CanCreateOperation(KnownOperation operation)
        {
            if (operation == KnownOperation.PublishAttachment || operation == KnownOperation.DeleteAttachment || operation == KnownOperation.SaveAttachment)
            {
                return true;
            }

            return base.CanCreateOperation(operation);
        }

        public override ItemDownloadBase CreateDownload(ItemData data)
        {
            if (data.ItemType == KnownTransfer.Attachment)
            {
                return CreateAttachmentDownload(data);
            }
            return base.CreateDownload(data);
        }

        public override WcfOperationBase CreateOperation(OperationCommand data)
        {
            switch (data.Operation)
            {
                case KnownOperation.PublishAttachment:
                    return new PublishAttachmentOperation();
                case KnownOperation.DeleteAttachment:
                    return new DeleteAttachmentOperation();
            }
            return base.CreateOperation(data);
        }

        /// <summary>
        /// The Id parameter is required, and a missing one throws before any lookup. The external
        /// object's XML is read under the "FileAttachment" root to get Path. That path is placed
        /// after "$:\", so a Path of "docs\a.pdf" becomes "$:\docs\a.pdf", which WFFileInfo then
        /// maps to a Windows file reference.
        /// </summary>
        private ItemDownloadBase CreateAttachmentDownload(ItemData data)
        {
            int? id = data.GetIdParameter<int>();
            if (id == null)
            {
                throw WER.NewArgumentNullException("Id");
            }

            ExternalObjectData eo = ServerApplication.GetOptions().GetExternalObject(id.Value, true, false);
            ComponentModel.AttachmentOptionSerializer serializer = new ComponentModel.AttachmentOptionSerializer();
            serializer.LoadXml(eo.Value, "FileAttachment");
            // The file reference is disposed when the method returns. The download is built from
            // the WindowsPath string it exposed before that happens.
            using (ComponentModel.IO.WindowsFileRef fileReferenceFromUnknownPath = new ComponentModel.IO.WFFileInfo(string.Format("{0}:\\{1}", "$", serializer.Path)).GetWindowsFileReference())
            {
                return new BinaryFileDownload(new FileInfo(fileReferenceFromUnknownPath.WindowsPath));
            }
        }
    }
}
