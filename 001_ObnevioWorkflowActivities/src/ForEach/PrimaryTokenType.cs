namespace Obnevio.Workflow.Activities.ForEach
{
    /// <summary>
    /// The type a for-each-value loop takes its values as; it gives the loop's CurrentValue token its
    /// meta types (WorkflowTokenManager.GetMetaTypes).
    /// </summary>
    public enum PrimaryTokenType
    {
        /// <summary>Text, compared without regard to case; the type when none is stored.</summary>
        CaselessStringToken,
    }
}
