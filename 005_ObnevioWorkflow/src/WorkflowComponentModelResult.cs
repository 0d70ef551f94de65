namespace Obnevio.Workflow
{
    /// <summary>
    /// WFErr codes under the names the certificate and directory operations give them.
    /// </summary>
    public static class WorkflowComponentModelResult
    {
        public const int CertificateHasNoPrivateKey = WFErr.CertificateDoesNotHavePrivateKey;
        public const int CertificateNotExistsInCertificateStore = WFErr.CertificateWasNotFoundInStore;
        public const int CertificateIsInvalid = WFErr.CertificateCouldNotBeVerified;
        public const int UserManagerProviderNotExists = WFErr.TrusteeDirectoryNotFound;
        public const int UserManagerProviderPropertyNotExists = WFErr.TrusteeDirectoryPropertyNotFound;
    }
}
