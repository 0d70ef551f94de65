namespace Obnevio.Workflow.Activities.Sequence
{
    /// <summary>The error codes under the names the synchronization sequence gives them: the WFErr codes whose texts WER gives.</summary>
    internal static class ErrorCodes
    {
        public const int InvalidService = WFErr.InvalidService;
        public const int SynchronizationLockExpired = WFErr.ContextedLockTimedOut;
        public const int SimpleSynchronizationSequenceEmptyLockName = WFErr.LockContextIsNullOrEmpty;
        public const int PropertyCannotBeNegativeOrZero = WFErr.PropertyCannotBeNegativeOrZero;
    }

    /// <summary>The resource keys the synchronization sequence's attributes name (Resources and Summaries).</summary>
    internal static class SRKeys
    {
        public const string SynchronizationActivity_DisplayName = nameof(Resources.SynchronizationActivity_DisplayName);
        public const string SynchronizationActivity_Description = nameof(Resources.SynchronizationActivity_Description);
        public const string SynchronizationActivity_Options = nameof(Resources.SynchronizationActivity_Options);
        public const string SynchronizationActivity_MessagesToLog = nameof(Resources.SynchronizationActivity_MessagesToLog);
        public const string SynchronizationActivity_WorkflowScope = nameof(Summaries.SynchronizationActivity_WorkflowScope);
        public const string SynchronizationActivity_GlobalScope = nameof(Summaries.SynchronizationActivity_GlobalScope);
        public const string SynchronizationActivity_Timeout = nameof(Summaries.SynchronizationActivity_Timeout);
    }
}
