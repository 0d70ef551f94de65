/*
 * Downloads the documents attached to one attribute of a submission as a multipart reply, saves
 * them under a given directory and returns a bookmark for each saved file. Free space is checked
 * against the reply's length before any body is read. ResponseProcessor then splits the parts,
 * using the boundary from the X-LF-BOUNDARY header.
 */
using static Obnevio.Workflow.CommonWorkflowSR;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.IO;
using Obnevio.Workflow.ComponentModel.Objects;
using Microsoft.Win32;
using System.IO;
using System.Net;

namespace Obnevio.Workflow.Runtime.Forms
{
    public class GetFileAttachmentsRequest : FormActionBase
    {
        /// <summary>
        /// The slots are instance, submission and attribute, in that order. DownloadFiles takes
        /// attributeId before submissionId, so its Format call reorders the two.
        /// </summary>
        public const string APIPath = "api/BusinessProcess/Instance/{0}/Submission/{1}/Documents/{2}";
        
        public GetFileAttachmentsRequest(WebServiceProperties webService)
            : base(webService)
        {
        }

        public FileBookmarkCollection DownloadFiles(string instanceId, string attributeId, string submissionId, WFDirectoryInfo directoryInformation)
        {
            FileBookmarkCollection attachmentFiles = new FileBookmarkCollection();

            using (HttpWebResponse response = this.GetResponse(string.Format(APIPath, instanceId, submissionId, attributeId)))
            {
                VerifyFreeSpace(response.ContentLength, directoryInformation);
                ResponseProcessor responseReader = new ResponseProcessor(response.Headers["X-LF-BOUNDARY"].ToString(), directoryInformation.FullName, response.ContentLength);

                using (Stream stream = response.GetResponseStream())
                {
                    responseReader.RetrieveAndStoreAttachment(stream);
                    attachmentFiles.AddRange(responseReader.GetDownloadedAttachments());
                }
            }

            return attachmentFiles;
        }

        /// <summary>
        /// Overrides the base timeout with the server's forms file download timeout option.
        /// </summary>
        protected override int GetOperationTimeout()
        {
            return (int)ServerApplication.GetOptions().GetServerOption(WorkflowServerOptionType.FormsFileDownloadOperationTimeout);
        }

        private void VerifyFreeSpace(long length, WFDirectoryInfo directoryInformation)
        {
            using (WindowsFileRef fileReference = directoryInformation.GetWindowsFileReference())
            {
                DriveInfo driveInformation = new DriveInfo(Path.GetPathRoot(fileReference.WindowsPath));
                // ContentLength is -1 when the reply declares no length, and that value passes
                // this check.
                if (driveInformation.AvailableFreeSpace < length)
                {
                    throw new IOException("Not enough disk space");
                }
            }
        }
    }
}
