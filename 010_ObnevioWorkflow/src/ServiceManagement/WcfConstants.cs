namespace Obnevio.Workflow.ServiceManagement
{
    /// <summary>
    /// Keys of the values that the server's operations attach to an exception's Data for the
    /// client (ResultTypeKey is the one StartWorkflowDirectlyOperation reads back as the result
    /// code of a refused start).
    /// </summary>
    public static class WcfConstants
    {
        public const string ResultTypeKey = "ResultTypeKey";
        public const string Workflow = "Workflow";
        public const string Rights = "Rights";
        public const string Role = "Role";
        public const string Authenticated = "Authenticated";
        public const string Demands = "Demands";
        public const string Principal = "Principal";
        public const string AuthenticationType = "AuthenticationType";
        public const string IsAuthenticated = "IsAuthenticated";
    }
}
