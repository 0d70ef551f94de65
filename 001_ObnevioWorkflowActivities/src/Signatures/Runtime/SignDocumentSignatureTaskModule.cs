/*
 * Signs a repository document at workflow run time. OnExecute opens the entry and gathers the
 * signatures to target through SignatureUtilities. It then loads a signing certificate from the
 * local machine store and a resized signature image, adds one signature, and records its ID as the
 * task result. Problems with the entry, missing targets, the certificate or the signing call
 * become task warnings rather than exceptions. After a successful signing, the targeted signature
 * objects are disposed.
 */
using System;

using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Obnevio.ComponentModel;
using Obnevio.Connection.Lfso;
using Obnevio.Project;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.IO;
using Microsoft.Win32;

#pragma warning disable 1591
namespace Obnevio.Workflow.Activities.Signatures.Runtime
{
    /// <summary>
    /// Contains the runtime logic for sign document signature task.
    /// </summary>
    public class SignDocumentSignatureTaskModule : ObnevioTaskModuleImpl<SignDocumentSignatureTaskOptions>
    {
        #region Methods
        /// <summary>
        /// Called when the routing task is invoked to perform the task.
        /// </summary>
        /// <param name="results">The results for this task.</param>
        protected override void OnExecute(List<object> results)
        {
            using (ILFEntry entry = GetEntryById(Options.Entry.Id, true))
            {
                // A non-document entry ends the task with a warning and no result.
                if (entry.EntryType != LFEntryType.Document)
                {
                    AddWarning(Obnevio.Workflow.WER.NewInvalidOperationException(
                        WFErr.SourceEntryIsNotDocument, entry.FullPath));
                    return;
                }

                SignDocumentOptions proxyOptions = Options.ProxyOptions;
                // The comment is passed only when IncludeComment is set; otherwise null is passed.
                string comment = proxyOptions.Properties.IncludeComment
                    ? proxyOptions.Properties.Comment
                    : null;

                string signatureImageMimeType;
                // Null when the image file is missing or could not be read; a read failure has
                // already added a warning. Signing still goes ahead with the null image.
                byte[] signatureImage = GetTargetImage(Options.SignatureImage, out signatureImageMimeType);
                List<LFDocumentSignature> targetedSignatures = new List<LFDocumentSignature>();

                ILFDocument document = (ILFDocument)entry;

                // Copied into a new set because missing IDs are removed from it below, which
                // leaves Options.TargetSignatureIds as it was.
                HashSet<int> targetSignatureIds = new HashSet<int>(Options.TargetSignatureIds);

                SignatureUtilities.RetrieveTargetSignatures(proxyOptions.Target, targetSignatureIds, targetedSignatures, document);

                // Example: targets {3, 5, 8} with only 3 and 8 found gives a warning listing 5,
                // and signing continues with the two found signatures. If none are found, the task
                // stops after the warning.
                if (targetSignatureIds.Count > 0 && targetSignatureIds.Count != targetedSignatures.Count)
                {
                    HashSet<int> foundIds = new HashSet<int>();
                    foreach (var sig in targetedSignatures)
                    {
                        foundIds.Add(sig.SignatureId);
                    }

                    targetSignatureIds.ExceptWith(foundIds);

                    AddWarning(string.Format(ActivityWarnings.MissingSignatureTargets, string.Join(", ", targetSignatureIds)));

                    if (targetedSignatures.Count == 0)
                    {
                        return;
                    }
                }

                try
                {
                    byte[] certificate = GetCertificateData();

                    using (LFSigningKeyPair keyPair = document.ConstructKeyPair(certificate))
                    {
                        // Comments longer than 800 characters are cut to their first 800.
                        if (comment != null && comment.Length > 800)
                        {
                            comment = comment.Substring(0, 800);
                        }
                        // Adds the new signature over the targeted signatures using the key pair,
                        // image and comment. Its ID becomes the single result of the task.
                        using (Obnevio.Connection.Lfso.LFDocumentSignature signature = document.AddSignature(
                            LFSignatureMethod.lfsmGdPicture,
                            null,
                            keyPair,
                            targetedSignatures,
                            signatureImage,
                            signatureImageMimeType,
                            comment))
                        {
                            SignDocumentSignatureTaskResult result = new SignDocumentSignatureTaskResult();
                            result.SignatureId = signature.SignatureId;
                            results.Add(result);
                        }
                    }

                    // Runs only after signing succeeded. Failures while disposing the targeted
                    // signatures are logged for diagnostics and do not become warnings.
                    try
                    {
                        foreach (LFDocumentSignature signature in targetedSignatures)
                        {
                            signature.Dispose();
                        }
                        targetedSignatures.Clear();
                        targetedSignatures = null;
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.DiagnosticException(ex);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure from the certificate, the key pair or the signing call becomes a
                    // warning, so no result is added.
                    AddWarning(ex);
                }
            }
        }

        /// <summary>
        /// Opens the specific Certificate Store and finds the certificate with the specific thumbprint.
        /// </summary>
        /// <returns></returns>
        private byte[] GetCertificateData()
        {
            // The store named by the configured string is opened read-only at the local machine
            // location. The finally block closes it whether a certificate is returned or an
            // exception is thrown.
            X509Store store = new X509Store(Options.CertificateStore, StoreLocation.LocalMachine);
            try
            {
                store.Open(OpenFlags.ReadOnly);

                // Passing true limits the search to valid certificates. Among the matches, the
                // first one with a private key is exported as PFX bytes for the key pair.
                X509Certificate2Collection certificates =
                    store.Certificates.Find(X509FindType.FindByThumbprint, Options.CertificateThumbprint, true);

                if (certificates != null && certificates.Count > 0)
                {
                    X509Certificate2 targetCertificate = null;
                    foreach (X509Certificate2 certificate in certificates)
                    {
                        if (certificate.HasPrivateKey)
                        {
                            targetCertificate = certificate;
                            break;
                        }
                    }
                    if (targetCertificate != null)
                    {
                        return targetCertificate.Export(X509ContentType.Pfx);
                    }
                    else
                    {
                        throw Obnevio.Workflow.WER.NewInvalidOperationException(
                            WFErr.CertificateDoesNotHavePrivateKey,
                            Options.CertificateThumbprint);
                    }
                }
                else
                {
                    throw Obnevio.Workflow.WER.NewInvalidOperationException(
                        WFErr.CertificateWasNotFoundInStore,
                        Options.CertificateThumbprint, Options.CertificateStore);
                }
            }
            finally
            {
                store.Close();
            }
        }

        private byte[] GetTargetImage(WorkflowFileData fileData, out string fileMimeType)
        {
            fileMimeType = string.Empty;
            // The workflow path is mapped to a Windows file. When the file does not exist, the
            // result is null and the MIME type stays empty.
            WFFileInfo fileInfo = new WFFileInfo(fileData.WorkflowPath);
            if (fileInfo.Exists)
            {
                try
                {
                    using (WindowsFileRef windowsRef = fileInfo.GetWindowsFileReference())
                    {
                        /// Get the Content Type for the image
                        fileMimeType = GetMimeType(Path.GetExtension(windowsRef.WindowsPath));

                        // GetResizedImage returns the original bytes when the image is within the
                        // limits, and a redrawn PNG otherwise.
                        using (MemoryStream stream = SignatureUtilities.GetResizedImage(windowsRef.WindowsPath))
                        {
                            /// Return the resized image.
                            return stream.ToArray();
                        }
                    }
                }
                catch (Exception ex)
                {
                    AddWarning(ex);
                }
            }
            return null;
        }

        private string GetMimeType(string extension)
        {
            string fileMimeType = "application/unknown";

            if (!string.IsNullOrEmpty(extension))
            {
                if (!extension.StartsWith("."))
                {
                    extension = "." + extension;
                }

                // The fallback is built from the extension: ".png" gives "image/png", and "jpg"
                // first gains a dot and then gives "image/jpg". An empty extension keeps
                // "application/unknown".
                fileMimeType = string.Format("image/{0}", extension.Substring(1));

                try
                {
                    // A non-empty string in the extension's Content Type value under
                    // HKEY_CLASSES_ROOT replaces the fallback. Registry failures become warnings,
                    // and the fallback is returned.
                    RegistryKey regKey = Registry.ClassesRoot.OpenSubKey(extension.ToLowerInvariant());
                    if (regKey != null)
                    {
                        object regValue = regKey.GetValue("Content Type", string.Empty);
                        if ((regValue is string) && !string.IsNullOrEmpty((string)regValue))
                        {
                            fileMimeType = (string)regValue;
                        }
                        regKey.Close();
                    }
                }
                catch (Exception ex)
                {
                    AddWarning(ex);
                }
            }

            return fileMimeType;
        }
        #endregion
    }
}
#pragma warning restore 1591
