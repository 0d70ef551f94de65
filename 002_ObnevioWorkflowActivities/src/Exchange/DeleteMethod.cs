namespace Obnevio.Workflow.Activities.Exchange
{
    /// <summary>
    /// How an Exchange item is deleted; the members stand in the order of Exchange's own delete modes.
    /// </summary>
    public enum DeleteMethod
    {
        HardDelete,
        SoftDelete,
        MoveToDeletedItems
    }
}
