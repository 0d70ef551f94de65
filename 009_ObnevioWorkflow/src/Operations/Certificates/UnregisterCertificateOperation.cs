/*
 * Removes a certificate from the local machine "Workflow Store" by thumbprint, unless a stored
 * external object of type X509Certificate still refers to it. Initialize validates the "Thumprint"
 * parameter and checks permission before Execute runs.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.Objects;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.Operations.Certificates
{
    internal class UnregisterCertificateOperation : WcfOperationBase
    {
        private string thumbprint;

        protected override KnownOperation Operation => KnownOperation.UnregisterCertificate;

        public override void Initialize(WcfOperationContext context)
        {
            thumbprint = context.Parameters.GetParameter<string>("Thumprint");
            if (string.IsNullOrEmpty(thumbprint))
            {
                throw WER.NewArgumentNullException("Thumprint");
            }

            PermissionChecker.CheckPermission(WorkflowServerActionTypes.EditWorkflowServerSettings);
            base.Initialize(context);
        }

        /// <summary>
        /// Each stored certificate external object is read under the "Certificate" root and
        /// compared by thumbprint, ignoring case. If any match, the method reports success and
        /// leaves the store untouched, so a certificate still in use is never removed. Otherwise
        /// every store entry with that thumbprint is removed. Find uses validOnly false, so invalid
        /// copies are removed too. If none match, it still reports success.
        /// </summary>
        public override WcfOperationResult Execute(WcfOperationContext context)
        {
            OptionsSystem options = ServerApplication.GetOptions();
            ExternalObjectData[] allExternalObjects = options.GetAllExternalObjects(WorkflowExternalObjectType.X509Certificate, true);
            foreach (ExternalObjectData externalObjectData in allExternalObjects)
            {
                CertificateProperties certificateProperties = new CertificateProperties();
                certificateProperties.LoadXml(externalObjectData.Value, "Certificate");
                if (string.Equals(certificateProperties.Thumbprint, thumbprint, StringComparison.OrdinalIgnoreCase))
                {
                    return WcfOperationResult.DefaultSuccess;
                }
            }

            X509Store x509Store = new X509Store("Workflow Store", StoreLocation.LocalMachine);
            x509Store.Open(OpenFlags.ReadWrite);
            try
            {
                // Initialize has already rejected an empty thumbprint, so this branch runs
                // whenever Execute is reached after it.
                if (!string.IsNullOrEmpty(thumbprint))
                {
                    X509Certificate2Collection collection = x509Store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false);
                    x509Store.RemoveRange(collection);
                }

                return WcfOperationResult.DefaultSuccess;
            }
            finally
            {
                x509Store.Close();
            }
        }
    }
}
