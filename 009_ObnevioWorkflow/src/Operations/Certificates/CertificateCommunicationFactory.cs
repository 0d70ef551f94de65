/*
 * Handles certificate requests for the workflow server. It lists certificates from the local
 * machine store named "Workflow Store", and it builds the register, unregister and verify
 * operations. The download opens the store read-only and optionally filters by thumbprint. It
 * exports each public certificate as base64 and returns the strings as a serialized list. Other
 * operations go to the base factory.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.Operations.Certificates
{
    internal class CertificateCommunicationFactory : CommunicationServiceFactory
    {
        /// <summary>
        /// Only FetchCertificates is claimed. Other transfers return false without asking the base.
        /// </summary>
        public override bool CanCreateDownload(KnownTransfer transferType)
        {
            if (transferType == KnownTransfer.FetchCertificates)
            {
                return true;
            }

            return false;
        }

        public override bool CanCreateOperation(KnownOperation operation)
        {
            if (operation == KnownOperation.RegisterCertificate || operation == KnownOperation.UnregisterCertificate || operation == KnownOperation.VerifyCertificate)
            {
                return true;
            }

            return base.CanCreateOperation(operation);
        }

        public override ItemDownloadBase CreateDownload(ItemData data)
        {
            if (data.ItemType == KnownTransfer.FetchCertificates)
            {
                return CreateCertificateInformationDownload(data);
            }

            return base.CreateDownload(data);
        }

        public override WcfOperationBase CreateOperation(OperationCommand data)
        {
            switch (data.Operation)
            {
                case KnownOperation.RegisterCertificate:
                    return new RegisterCertificateOperation();

                case KnownOperation.UnregisterCertificate:
                    return new UnregisterCertificateOperation();

                case KnownOperation.VerifyCertificate:
                    return new VerifyCertificateOperation();

                default:
                    return base.CreateOperation(data);
            }
        }

        /// <summary>
        /// The "Thumprint" parameter is optional. With it, the result holds only certificates with
        /// that thumbprint. Without it, every certificate in the store is returned. Find is called
        /// with validOnly false, so expired or untrusted certificates are included. An unknown
        /// thumbprint gives an empty list rather than an error.
        /// </summary>
        private ItemDownloadBase CreateCertificateInformationDownload(ItemData data)
        {
            string parameter = data.GetParameter<string>("Thumprint");
            List<string> list = new List<string>();
            X509Store x509Store = new X509Store("Workflow Store", StoreLocation.LocalMachine);
            x509Store.Open(OpenFlags.ReadOnly);
            try
            {
                X509Certificate2Collection x509Certificate2Collection = null;
                if (!string.IsNullOrEmpty(parameter))
                {
                    x509Certificate2Collection = x509Store.Certificates.Find(X509FindType.FindByThumbprint, parameter, false);
                }
                else
                {
                    x509Certificate2Collection = x509Store.Certificates;
                }

                X509Certificate2Enumerator enumerator = x509Certificate2Collection.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    // X509ContentType.Cert exports only the public certificate, so no private key
                    // leaves the store in this download.
                    byte[] rawData = enumerator.Current.Export(X509ContentType.Cert);
                    string item = Convert.ToBase64String(rawData);
                    list.Add(item);
                }
            }
            finally
            {
                // Closing in finally releases the store even if an export throws. The list is
                // serialized only after the store is closed.
                x509Store.Close();
            }

            BinaryFileDownload binaryFileDownload = new BinaryFileDownload();
            binaryFileDownload.SerializeItems(list);
            return binaryFileDownload;
        }
    }
}
