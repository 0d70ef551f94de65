/*
 * Publishes a workflow attachment through a multi-step server operation. Initialize checks
 * permission, validates the parameters and reserves a temporary file under "$~". It then either
 * writes the supplied bytes there or registers a pending upload for "Source".
 * ProcessUploadedParameter moves an uploaded binary into that same file. Execute runs once no
 * uploads are pending, adding or updating the attachment from the temporary file.
 */
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.IO;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Runtime;
using System;

namespace Obnevio.Workflow.Operations.Attachments
{
    class PublishAttachmentOperation : WcfOperationBase
    {
        protected override KnownOperation Operation
        {
            get
            {
                return KnownOperation.PublishAttachment;
            }
        }

        /// <summary>
        /// Temporary file shared by Initialize, ProcessUploadedParameter and Execute; it stays null
        /// until Initialize has run.
        /// </summary>
        WFFileInfo attachmentFile;
        ExternalObjectData optionData;
        string extension = String.Empty;

        public override void Initialize(WcfOperationContext context)
        {
            PermissionChecker.CheckPermission(WorkflowServerActionTypes.PublishAttachment);

            // A missing Flag counts as false; when true, the attachment bytes are neither written
            // nor requested.
            bool flag = context.Parameters.GetNullableParameter<bool>("Flag") ?? false;
            this.optionData = context.Parameters.GetParameter<ExternalObjectData>("Value");
            this.extension = context.Parameters.GetParameter<string>("Extension");

            if (this.optionData == null)
            {
                throw WER.NewArgumentNullException("Value");
            }

            // A null extension skips this check and adds nothing to the generated name.
            if (this.extension != null && this.extension.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0)
            {
                throw new ArgumentException("The extension contains characters that are not valid in a file name.", "Extension");
            }

            //Create a temporary directory
            WFDirectory.CreateDirectory("$~");

            string checksum = context.Parameters.GetParameter<string>("Checksum");

            //Create a new temporary file name
            this.attachmentFile = new WFFileInfo(Guid.NewGuid().ToString() + this.extension,
                "$~", checksum);

            //Get the data for the new attachment
            byte[] attachmentData = context.Parameters.GetParameter<byte[]>("Source");
            // With no inline bytes, the "Source" parameter is queued for upload, and execution
            // waits until ProcessUploadedParameter has handled it.
            if (attachmentData == null && !flag)
            {
                //So, we don't have the data for the attachment, need to request it
                MissingParameterData needAttachmentData = new MissingParameterData();
                needAttachmentData.ParameterName = "Source";
                context.PendingUploads.Add(needAttachmentData);
            }
            else if (!flag)
            {
                //We have the data, need to store it for later use
                WFFile.WriteAllBytes(this.attachmentFile, attachmentData);
            }

            // Runs after the pending upload list is filled.
            base.Initialize(context);
        }

        protected override void ProcessUploadedParameter(WcfOperationContext context, MissingParameterData data)
        {
            // Only a binary upload for "Source" is moved into the temporary file; other parameters
            // go straight to the base handler.
            if (data.ParameterName == "Source" && data.UploadData is BinaryFileUpload)
            {
                BinaryFileUpload fileUpload = data.UploadData;

                using (WindowsFileRef windowsRef = attachmentFile.GetWindowsFileReference())
                {
                    fileUpload.MoveToFile(windowsRef.WindowsPath);
                }
            }

            base.ProcessUploadedParameter(context, data);
        }

        public override bool IsReadyForExecute(WcfOperationContext context)
        {
            // Requires Initialize to have set the file and every requested upload to be processed.
            return context.PendingUploads.Count == 0 && this.attachmentFile != null;
        }

        public override WcfOperationResult Execute(WcfOperationContext context)
        {
            WorkflowFileSystem system = ServerApplication.GetSystem<WorkflowFileSystem>();

            // An Id of zero or less creates a new attachment; a positive Id such as 42 updates
            // attachment 42.
            if (optionData.Id <= 0)
            {
                return WcfOperationResult.Create(system.AddAttachment(
                    this.optionData.Name, this.optionData.Description, this.attachmentFile));
            }
            else
            {
                return WcfOperationResult.Create(system.UpdateAttachment(
                    this.optionData.Id, this.optionData.Name, this.optionData.Description, this.attachmentFile));
            }
        }
    }
}
