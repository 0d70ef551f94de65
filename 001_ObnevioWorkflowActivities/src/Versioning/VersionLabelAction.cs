/*
 * Label actions numbered 0 to 2, Append being the zero default; each has a localized display-name
 * key.
 */
namespace Obnevio.Workflow.Activities.Versioning
{
    public enum VersionLabelAction
    {
        [SRDisplayName("VersionLabelAction_Append")]
        Append = 0,
        [SRDisplayName("VersionLabelAction_Replace")]
        Replace,
        [SRDisplayName("VersionLabelAction_Clear")]
        Clear
    }
}
