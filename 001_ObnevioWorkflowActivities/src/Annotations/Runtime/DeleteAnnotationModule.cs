/*
 * Removes one annotation, chosen by entry, page number and annotation id. When the connection
 * supports direct operations this takes a single call; otherwise it write-locks the document,
 * fetches the page and annotation, removes it and updates the page. Entries that are not documents
 * are skipped without a warning. Errors for an invalid argument or an invalid annotation are
 * swallowed, so the task ends quietly, while any other exception is rethrown.
 */
using System;
using System.Collections.Generic;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using LFSO = Obnevio.Connection.Lfso;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Annotations.Runtime
{
	public sealed class DeleteAnnotationModule : ObnevioTaskModuleImpl<DeleteAnnotationTaskOptions>
	{
        protected override void OnExecute(List<object> results)
        {
            try
            {
                using (LFSO.ILFEntry entry = GetEntryById(Options.EntryId, true))
                {
                    LFSO.ILFDocument doc = entry as LFSO.ILFDocument;
                    if (doc != null)
                    {
                        // The direct path does no locking in this class.
                        if (Connection.VersionSupports.DirectOperations)
                            Connection.DirectOperations.DeleteAnnotation(entry.ID, Options.PageNumber, Options.AnnotationId);
                        else
                        {
                            // Locks the whole document rather than a single page, and the finally
                            // block releases the lock even if the removal throws.
                            doc.LockObject(LFSO.LFLockType.Write);
                            try
                            {
                                using (LFSO.LFDocumentPages pages = doc.Pages)
                                using (LFSO.LFPage page = pages.GetPage(Options.PageNumber))
                                using (LFSO.LFAnnotation annot = page.GetAnnotationByID(Options.AnnotationId))
                                {
                                    page.RemoveAnnotation(annot);
                                    page.Update();
                                }
                            }
                            finally
                            {
                                doc.UnlockObject();
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                //  An invalid argument or invalid annotation is ignored
                if (!LFSOException.IsCRException(e, CrErrorEnum.cErrorInvalidArgument)
                    && !LFSOException.IsLFSOException(e, LfsoErrorEnum.LfsoErrorIvalidAnnotation))
                {
                    // The bare throw rethrows the original exception with its stack trace.
                    throw;
                }
            }
        }
	}
}
