namespace Obnevio.Workflow
{
    /// <summary>Error codes as the activities name them: each is the <see cref="WFErr"/> code of the same error, whose text WER gives.</summary>
    public static class WEC
    {
        public const int CouldNotConnectEmailServer = WFErr.EmailServerNotFound;
        public const int EmailServerIsDisabled = WFErr.EmailServerDisabled;
        public const int EmailFromAddressMissing = WFErr.EmailAddressNotSpecified;
        public const int EmailAttachmentNotFound = WFErr.UnknownAttachmentNotFound;
        public const int CustomWorkflowActivity_WorkflowRef_Removed = WFErr.OperationInvalid_UnableToUseAttachedProperty;
        public const int ExchangeItemActivity_Exchange_EmptyOptionsError = WFErr.Exchange_NoFieldsConfigured;
    }
}
