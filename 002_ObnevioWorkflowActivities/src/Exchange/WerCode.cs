namespace Obnevio.Workflow.Activities.Exchange
{
    /// <summary>The error codes under the names the iCalendar step gives them: the WFErr codes of the same errors, whose texts WER gives.</summary>
    internal static class WerCode
    {
        /// <summary>The item has no fields.</summary>
        public const int ICalendar_Fields_Empty = WFErr.Exchange_NoFieldsConfigured;

        /// <summary>A field names an attachment the workflow does not hold.</summary>
        public const int TRProperty_InternalID = WFErr.UnknownAttachmentNotFound;

        /// <summary>A field names an attachment the server has no id for.</summary>
        public const int TRProperty_Id = WFErr.OperationInvalid_UnableToUseAttachedProperty;
    }
}
