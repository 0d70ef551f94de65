/*
 * Two attachment kinds, Entry and File, each with a localized display-name key.
 */
namespace Obnevio.Workflow.ComponentModel
{
    public enum AttachmentType
    {
        [SRDisplayName("AttachmentType_Entry")]
        Entry = 0,
        [SRDisplayName("AttachmentType_File")]
        File = 1
    }
}
