/*
 * Checks a certificate in the local machine "Workflow Store" by thumbprint. It returns true or
 * false for validity, or throws when the certificate can't be checked. Initialize only stores the
 * required "Thumprint" parameter, and Execute uses it.
 */
using System.Security.Cryptography.X509Certificates;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Connection;

namespace Obnevio.Workflow.Operations.Certificates
{
    internal class VerifyCertificateOperation : WcfOperationBase
    {
        private string thumbprint;

        protected override KnownOperation Operation => KnownOperation.RegisterCertificate;

        public override void Initialize(WcfOperationContext context)
        {
            thumbprint = context.Parameters.GetParameter<string>("Thumprint");
            if (string.IsNullOrEmpty(thumbprint))
            {
                throw WER.NewArgumentNullException("Thumprint");
            }

            base.Initialize(context);
        }

        /// <summary>
        /// The first search keeps only valid certificates. Among those, the first one that has a
        /// private key is verified and its result returned. If valid matches exist but none has a
        /// private key, it throws. If no valid match exists, a second search includes invalid ones.
        /// Finding one there returns false, and finding none throws, naming the thumbprint and the
        /// store.
        /// </summary>
        public override WcfOperationResult Execute(WcfOperationContext context)
        {
            X509Store x509Store = new X509Store("Workflow Store", StoreLocation.LocalMachine);
            x509Store.Open(OpenFlags.ReadWrite);
            try
            {
                X509Certificate2Collection x509Certificate2Collection = x509Store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, true);
                if (x509Certificate2Collection != null && x509Certificate2Collection.Count > 0)
                {
                    X509Certificate2 x509Certificate = null;
                    X509Certificate2Enumerator enumerator = x509Certificate2Collection.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        X509Certificate2 current = enumerator.Current;
                        if (current.HasPrivateKey)
                        {
                            x509Certificate = current;
                            break;
                        }
                    }

                    if (x509Certificate != null)
                    {
                        // The certificate already passed the validOnly search, but Verify is
                        // called again and its result is returned as is.
                        return WcfOperationResult.Create(x509Certificate.Verify());
                    }

                    throw WER.NewInvalidOperationException(WorkflowComponentModelResult.CertificateHasNoPrivateKey, thumbprint);
                }

                x509Certificate2Collection = x509Store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false);
                if (x509Certificate2Collection != null && x509Certificate2Collection.Count > 0)
                {
                    return WcfOperationResult.Create(false);
                }

                throw WER.NewInvalidOperationException(WorkflowComponentModelResult.CertificateNotExistsInCertificateStore, thumbprint, x509Store.Name);
            }
            finally
            {
                x509Store.Close();
            }
        }
    }
}
