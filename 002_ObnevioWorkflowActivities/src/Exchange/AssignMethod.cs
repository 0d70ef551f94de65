namespace Obnevio.Workflow.Activities.Exchange
{
    /// <summary>
    /// How an item reaches the mailbox of the user it is assigned to: saved into that mailbox's folder, or saved while
    /// impersonating the user.
    /// </summary>
    public enum AssignMethod
    {
        SaveToFolder,
        Impersonation
    }
}
