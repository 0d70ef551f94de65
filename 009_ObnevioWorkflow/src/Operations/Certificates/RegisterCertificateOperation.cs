/*
 * Imports a base64 certificate into the local machine "Workflow Store" and returns its thumbprint.
 * It can optionally replace a previously registered certificate. Initialize reads and decodes the
 * parameters, and Execute relies on the fields it sets.
 */
using System.Security.Cryptography.X509Certificates;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Connection;

namespace Obnevio.Workflow.Operations.Certificates
{
    internal class RegisterCertificateOperation : WcfOperationBase
    {
        /// <summary>
        /// Raw certificate bytes decoded from the base64 "Value" parameter. Execute reads them.
        /// </summary>
        private byte[] data;

        /// <summary>
        /// Encrypted password text. It is decrypted only when a password-protected file (one with a
        /// private key) is imported.
        /// </summary>
        private string passwordCipher;

        /// <summary>
        /// Thumbprint of the certificate this registration replaces. It may be null or empty.
        /// </summary>
        private string originalThumbprint;

        protected override KnownOperation Operation => KnownOperation.RegisterCertificate;

        public override void Initialize(WcfOperationContext context)
        {
            string parameter = context.Parameters.GetParameter<string>("Value");
            passwordCipher = context.Parameters.GetParameter<string>("Password");
            originalThumbprint = context.Parameters.GetParameter<string>("Thumprint");
            // "Value" is checked for emptiness before the permission check. The base64 decode runs
            // after it, so malformed base64 from an authorized caller throws a FormatException at
            // this point.
            if (string.IsNullOrEmpty(parameter))
            {
                throw WER.NewArgumentNullException("Value");
            }

            PermissionChecker.CheckPermission(WorkflowServerActionTypes.EditWorkflowServerSettings);
            data = System.Convert.FromBase64String(parameter);
            base.Initialize(context);
        }

        public override WcfOperationResult Execute(WcfOperationContext context)
        {
            X509Store x509Store = new X509Store("Workflow Store", StoreLocation.LocalMachine);
            x509Store.Open(OpenFlags.ReadWrite);
            try
            {
                // With a password, the private key is loaded as Exportable and PersistKeySet, so
                // the key stays stored with the certificate once it is added. Without a password,
                // only the public certificate is read.
                X509Certificate2 x509Certificate = null;
                if (!string.IsNullOrEmpty(passwordCipher))
                {
                    SecureString secureString = new SecureString(passwordCipher, true);
                    x509Certificate = new X509Certificate2(data, secureString.Decrypt(), X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
                }
                else
                {
                    x509Certificate = new X509Certificate2(data);
                }

                X509Chain x509Chain = new X509Chain(true);
                x509Chain.Build(x509Certificate);
                // A certificate that fails Verify is rejected before it reaches the store.
                if (!x509Certificate.Verify())
                {
                    throw WER.NewInvalidOperationException(WorkflowComponentModelResult.CertificateIsInvalid);
                }

                // The new certificate is added before the old one is removed. If adding throws,
                // the original registration stays in place. When both thumbprints match (ignoring
                // case), nothing is removed, so re-registering the same certificate keeps it.
                x509Store.Add(x509Certificate);
                if (!string.IsNullOrEmpty(originalThumbprint) && !string.Equals(originalThumbprint, x509Certificate.Thumbprint, System.StringComparison.OrdinalIgnoreCase))
                {
                    X509Certificate2Collection collection = x509Store.Certificates.Find(X509FindType.FindByThumbprint, originalThumbprint, false);
                    x509Store.RemoveRange(collection);
                }

                return WcfOperationResult.Create(x509Certificate.Thumbprint);
            }
            finally
            {
                x509Store.Close();
            }
        }
    }
}
