namespace Obnevio.Workflow.Activities.Forms
{
    /// <summary>The error codes under the names the forms steps give them: the WFErr codes whose texts WER gives.</summary>
    internal static class ActivityError
    {
        /// <summary>The index of the item to update is out of range.</summary>
        public const int InvalidOperation_ActivityUpdateCollectionItemNotFound = WFErr.IndexOutOfRange;

        public const int OperationInvalid_UnableToUseAttachedProperty = WFErr.OperationInvalid_UnableToUseAttachedProperty;
    }
}
