/*
 * Deletes chosen digital signatures from one repository document as a workflow task. It opens the
 * entry named in the options and ends with a warning if that entry is not a document. Otherwise
 * SignatureUtilities collects the signatures that match the proxy target and the stored id set,
 * and each one is deleted and then disposed. A signature that is already gone is ignored, and any
 * other failure becomes a warning, so one bad signature does not stop the rest.
 */
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.ComponentModel;
using System;
using System.Collections.Generic;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.Activities.Signatures.Runtime
{
    public class DeleteSignatureTaskModule : ObnevioTaskModuleImpl<DeleteSignaturesTaskOptions>
    {
        protected override void OnExecute(List<object> results)
        {
            using (ILFEntry entry = GetEntryById(Options.Entry.Id, true))
            {
                if (LFEntryType.Document != entry.EntryType)
                {
                    // A wrong entry type is reported as a warning, not thrown, so the task ends
                    // without deleting anything.
                    AddWarning(WER.NewInvalidOperationException(WFErr.SourceEntryIsNotDocument, entry.FullPath));
                    return;
                }

                List<LFDocumentSignature> signatures = new List<LFDocumentSignature>();

                ILFDocument document = (ILFDocument)entry;

                // The helper fills the empty list passed in, so the list holds nothing until this
                // call returns.
                SignatureUtilities.RetrieveTargetSignaturesForDeletion(Options.ProxyOptions.Target, Options.TargetSignatureIds, signatures, document);
                
                //It is possible  that signatures could no longer contain the target signature here
                //These can be logged as deletion tasks because they do not return an error
                foreach (LFDocumentSignature signature in signatures)
                {
                    try
                    {

                        signature.Delete(true);
                        signature.Dispose();

                    }
                    catch (Exception ex)
                    {
                        // The repository's not-found error is the only failure swallowed silently;
                        // every other exception is recorded and the loop moves on to the next
                        // signature.
                        if (!LFSOException.IsCRException(ex, CrErrorEnum.IDS_SIGERR_SIGNATURE_NOT_FOUND))
                        {
                            AddWarning(ex);
                        }
                    }

                    
                }

            }
        }

    }
}
