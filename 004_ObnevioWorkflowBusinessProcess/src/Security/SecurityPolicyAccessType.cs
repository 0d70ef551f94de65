namespace Obnevio.Workflow.BusinessProcess.Security
{
    /// <summary>
    /// View is shown as "ViewDetails". Unknown is last and has no display name.
    /// </summary>
    public enum SecurityPolicyAccessType
    {
        [CommonBusinessProcessDisplayName("Start")]
        Start,
        [CommonBusinessProcessDisplayName("ViewDetails")]
        View,
        [CommonBusinessProcessDisplayName("Edit")]
        Edit,
        Unknown
    }
}
