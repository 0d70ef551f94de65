/*
 * Writes a file listing one document's signatures for a workflow task. OnExecute registers a
 * result naming the listing file, opens the entry and stops with a warning if it is not a
 * document. It turns the retrieval flags into a version filter and verification flags, gathers
 * signatures through GetSignatures, and writes one DocumentSignatureInformation record per
 * signature to a SignatureListing, covering validity, counter-signature status, signer, comment,
 * time, id and certificate subject. A counter-signature dictionary is shared between GetSignatures
 * and the loop so each signature is asked once, and a thumbprint cache fetches each certificate
 * once per run.
 */
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.ComponentModel;
using System;
using System.Collections.Generic;
using Obnevio.Workflow.ComponentModel.IO;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.Activities.Signatures.Runtime
{
    public class GetDocumentSignatureTaskModule : ObnevioTaskModuleImpl<GetDocumentSignatureTaskOptions>
    {

        protected override void OnExecute(List<object> results)
        {
            GetDocumentSignatureTaskResult taskResult = new GetDocumentSignatureTaskResult();
            GetDocumentSignatureOptions options = Options.ProxyOptions;

            taskResult.FileName = Options.SignatureListingFile;
            // The result is added before the entry is checked, so even after the early return the
            // results still name the listing file.
            results.Add(taskResult);

            WFFileInfo signatureListingFile = new WFFileInfo(taskResult.FileName);
            using (WindowsFileRef fileReference=signatureListingFile.GetWindowsFileReference())
            using (ILFEntry entry = GetEntryById(Options.Entry.Id, true))
            {
                if (LFEntryType.Document != entry.EntryType)
                {
                    AddWarning(WER.NewInvalidOperationException(WFErr.SourceEntryIsNotDocument, entry.FullPath));
                    return;
                }
                ILFDocument document = (ILFDocument)entry;

                //set the latest version option
                int latestVersion = -1;
                // latestVersion stays -1, meaning no version filter, unless LatestVersion is
                // requested and the document is under version control. Only in that case is
                // VerifyCurrentRevision added.
                SignatureVerificationFlags verificationFlags = 0;
                if (options.HasFlag(SignatureRetrievalOptions.LatestVersion))
                {
                    LFVersionControlInfo vControlInfo = document.VersionControlInfo;
                    if (vControlInfo.IsUnderVersionControl)
                    {
                        latestVersion = vControlInfo.LatestVersionNumber;
                        verificationFlags |= SignatureVerificationFlags.VerifyCurrentRevision;
                    }
                }

                if (options.HasFlag(SignatureRetrievalOptions.IgnoreKeyValidity))
                {
                    verificationFlags |= SignatureVerificationFlags.IgnoreKeyValidity;
                }
                if (options.HasFlag(SignatureRetrievalOptions.CheckRecursive))
                {
                    verificationFlags |= SignatureVerificationFlags.CheckRecursive;
                }

                //for checking to see if a counter signature is a counter signature
                Dictionary<int, bool> counterSignatureIds = new Dictionary<int, bool>();
                // GetSignatures already drops signatures from other versions when latestVersion is
                // positive, and drops counter signatures when that flag is set. It fills
                // counterSignatureIds for every signature it tests.
                List<LFDocumentSignature> targetSignatures = new List<LFDocumentSignature>(GetSignatures(document, latestVersion, options.HasFlag(SignatureRetrievalOptions.ExcludeCounterSignatures), counterSignatureIds));

                using (LFCertificateStore certStore = Connection.Repository.GetCertificateStore())
                {
                    // Keyed by thumbprint, so signatures made with the same certificate trigger
                    // only one store lookup.
                    Dictionary<String, LFX509Certificate> thumbprintCache = new Dictionary<string, LFX509Certificate>();
                    using (SignatureListing listing = SignatureListing.CreateForWrite(fileReference.WindowsPath))
                    {
                        foreach (LFDocumentSignature signature in targetSignatures)
                        {
                            DocumentSignatureInformation signatureInformation = new DocumentSignatureInformation();
                            // These defaults stand unless verification runs and reports otherwise,
                            // so unverified signatures are listed as valid and unmodified.
                            signatureInformation.IsValid = true;
                            signatureInformation.IsModified = false;
                            signatureInformation.DocumentVersion = signature.DocumentVersion;

                            // When this test fails, the record is still added below with only the
                            // defaults and the document version filled in.
                            if (latestVersion == -1 || signatureInformation.DocumentVersion == latestVersion)
                            {
                                // The counter-signature flag is stored on every record. When
                                // ExcludeCounterSignatures is set, GetSignatures has already
                                // cached this answer, so no second query reaches the signature.
                                signatureInformation.IsCounterSignature = IsCounterSignature(signature, counterSignatureIds);

                                if (options.HasFlag(SignatureRetrievalOptions.ExcludeCounterSignatures) && signatureInformation.IsCounterSignature)
                                {
                                    continue;
                                }

                                if (options.HasFlag(SignatureRetrievalOptions.Verify))
                                {
                                    try
                                    {
                                        // InvalidSignature clears IsValid and
                                        // DocumentAndSignatureBlobCorrupted sets IsModified; any
                                        // other status leaves the defaults. A thrown error marks
                                        // the signature invalid and adds a warning, but the record
                                        // is still written.
                                        SignatureVerificationStatus verificationStatus = signature.VerifyEx(verificationFlags, certStore);
                                        if (verificationStatus == SignatureVerificationStatus.InvalidSignature)
                                        {
                                            signatureInformation.IsValid = false;
                                        }
                                        if (verificationStatus == SignatureVerificationStatus.DocumentAndSignatureBlobCorrupted)
                                        {
                                            signatureInformation.IsModified = true;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        signatureInformation.IsValid = false;
                                        AddWarning(ex);
                                    }
                                }
                                signatureInformation.SignerSID = signature.SignerSID;
                                signatureInformation.SignerName = GetSignatureSignerName(signature);
                                signatureInformation.Comment = signature.Comments;
                                signatureInformation.SignedOn = signature.TimeStamp;
                                signatureInformation.SignatureId = signature.SignatureId;

                                try
                                {
                                    LFX509Certificate cert;
                                    // Only successful lookups are cached. When the lookup throws,
                                    // nothing is stored and the exception text goes into IssuedTo
                                    // in place of a subject, so the record is still written.
                                    if (!thumbprintCache.TryGetValue(signature.SigningCertificateThumbprint, out cert))
                                    {
                                        cert = certStore.GetCertificateByThumbprint(signature.SigningCertificateThumbprint);
                                        thumbprintCache[signature.SigningCertificateThumbprint] = cert;
                                    }
                                    signatureInformation.IssuedTo = cert.Subject;
                                }
                                catch (Exception ex)
                                {
                                    signatureInformation.IssuedTo = ex.Message;
                                    WfLog.Trace(ex);
                                }

                            }
                            // Every signature in targetSignatures gets a record here, except the
                            // counter signatures skipped above.
                            listing.AddSignature(signatureInformation);
                        }
                    }
                }
            }

        }


        /// <summary>
        /// Gets the signatures of the document.
        /// </summary>
        /// <param name="document"></param>
        /// <returns>The signatures of the document.</returns>
        private IEnumerable<LFDocumentSignature> GetSignatures(
            ILFDocument document,
            int latestVersion,
            bool ignoreCounterSignatures,
            Dictionary<int, bool> counterSignatureIds)
        {
            List<LFDocumentSignature> signatures =
                new List<LFDocumentSignature>();

            foreach (LFDocumentSignature signature in document.GetDocumentSignatures())
            {
                // A latestVersion of 0 or less keeps every version, so -1 means no filter. With a
                // latest version of 3, only signatures on version 3 are kept.
                if (latestVersion <= 0 || signature.DocumentVersion == latestVersion)
                {
                    // Short-circuit: the counter-signature lookup, and so the cache entry, happens
                    // only when counter signatures are being excluded.
                    if (!ignoreCounterSignatures
                        || !IsCounterSignature(signature, counterSignatureIds))
                    {
                        signatures.Add(signature);
                    }
                }
            }

            return signatures;
        }



        /// <summary>
        /// Gets the name of the signer for the specified document signature, or an empty
        /// string if the signer name could not be looked up.
        /// </summary>
        /// <param name="signature"></param>
        /// <returns></returns>
        private string GetSignatureSignerName(LFDocumentSignature signature)
        {
            try
            {
                return signature.Connection.Repository.GetTrusteeBySID(signature.SignerSID).Name;
            }
            catch (Exception ex)
            {
                // The failure is only traced, not added as a warning, so an unknown signer leaves
                // the task result unaffected.
                WfLog.Trace(ex);
            }
            return String.Empty;
        }

        /// <summary>
        /// Memoizes by SignatureId. The first call for an id asks the signature itself and stores
        /// the answer; later calls with that id reuse it. The caller owns the dictionary, which
        /// lives for one execution.
        /// </summary>
        private static bool IsCounterSignature(LFDocumentSignature signature, Dictionary<int, bool> counterSignatureIds)
        {
            bool isCounterSignature = false;
            if (!counterSignatureIds.TryGetValue(signature.SignatureId, out isCounterSignature))
            {
                isCounterSignature = signature.IsCounterSignature;
                counterSignatureIds[signature.SignatureId] = isCounterSignature;
            }

            return isCounterSignature;
        }

    }
}
