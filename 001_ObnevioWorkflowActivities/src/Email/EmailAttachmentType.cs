/*
 * Attachment sources for an email, with explicit values 0 to 3; File, 0, is the default.
 */
using System.Workflow.ComponentModel.Design;
using Obnevio.Workflow;

namespace Obnevio.Workflow.Activities.Email
{
    #region Email Enums
    #region EmailAttachmentType
    public enum EmailAttachmentType
    {
        File = 0,
        Volume = 1,
        Folder = 2,
        FolderTree = 3
    }
    #endregion
    #endregion
}
