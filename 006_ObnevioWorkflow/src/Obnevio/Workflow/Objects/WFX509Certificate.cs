using System.Security.Cryptography.X509Certificates;
using Obnevio.Workflow.Connection;

namespace Obnevio.Workflow.Objects
{
    /// <summary>
    /// A certificate of the workflow server's certificate store (its download of the store,
    /// <see cref="KnownTransfer.FetchCertificates"/>, gave it).
    /// </summary>
    public class WFX509Certificate
    {
        private readonly X509Certificate2 certificate;

        public WFX509Certificate(X509Certificate2 certificate)
        {
            this.certificate = certificate;
        }

        /// <summary>Whether the workflow server can verify the certificate's chain (its VerifyCertificate operation, by thumbprint).</summary>
        public bool Verify()
        {
            using (WorkflowConnection connection = WorkflowConnection.CreateDefaultConnection())
            {
                OperationCommand command = new OperationCommand(KnownOperation.VerifyCertificate);
                command.SetParameter("Thumprint", this.certificate.Thumbprint);
                return (bool)connection.ExecuteCommand(command).Value;
            }
        }
    }
}
