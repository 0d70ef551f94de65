/*
 * Carries out a move or copy of pages at workflow run time. OnExecute resolves the source and
 * target entries from the task options, by ID when the ID is positive and by full path otherwise,
 * and follows shortcuts to the entries they reference. It then calls the same-document or the
 * two-document routine, depending on whether both entries resolve to one ID. Each routine converts
 * the chosen location into an index and position pair with GetTargetPageLoc and delegates the page
 * work to LFEntryHelper. It adds warnings instead of throwing when the location cannot be parsed
 * or no page was moved, and the finally block disposes the entries held at the end.
 */
using System;
using System.Collections.Generic;

using Obnevio.Collections;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities.MovePage;

namespace Obnevio.Workflow.Activities.MovePage
{
    public sealed class MovePageTaskModule : ObnevioTaskModuleImpl<MovePageTaskOptions>
    {
        private enum MovePageEntryType
        {
            [SRDisplayName("MovePage_SourceEntry")]
            SourceEntry,

            [SRDisplayName("MovePage_TargetEntry")]
            TargetEntry
        }

        protected override void OnExecute(List<object> results)
        {
            ILFEntry srcEntry = null;
            ILFEntry tgtEntry = null;

            try
            {
                int srcEntryId = Options.SourceEntry.Id;
                int tgtEntryId = Options.TargetEntry.Id;

                // A positive ID is looked up directly. Zero or a negative ID means the entry is
                // found by its full path, and the ID is then taken from the entry found.
                if (srcEntryId > 0)
                {
                    if (!this.Database.TryGetEntryById(srcEntryId, out srcEntry))
                    {
                        throw WER.NewInvalidOperationException(WFErr.MovePageSourceEntryNotFound);
                    }
                }
                else
                {
                    if (!this.Database.TryGetEntryByPath(this.Options.SourceEntry.FullPath, out srcEntry))
                    {
                        throw WER.NewInvalidOperationException(WFErr.MovePageSourceEntryNotFound);
                    }

                    srcEntryId = srcEntry.ID;
                }

                // A shortcut is replaced by the entry it points to, and the shortcut object is
                // disposed here because the finally block only sees the replacement.
                if (srcEntry.IsShortcut)
                {
                    ILFEntry src = srcEntry;
                    srcEntry = ((ILFShortcut)srcEntry).EntryReferenced;
                    srcEntryId = srcEntry.ID;
                    src.Dispose();
                }

                // When the target ID from the options already equals the resolved source ID, the
                // target is never opened and tgtEntry stays null; the same-document branch below
                // then uses only the source.
                if (srcEntryId != tgtEntryId)
                {
                    if (tgtEntryId > 0)
                    {
                        if (!this.Database.TryGetEntryById(tgtEntryId, out tgtEntry))
                        {
                            throw WER.NewInvalidOperationException(WFErr.MovePageTargetEntryNotFound);
                        }
                    }
                    else
                    {
                        if (!this.Database.TryGetEntryByPath(this.Options.TargetEntry.FullPath, out tgtEntry))
                        {
                            throw WER.NewInvalidOperationException(WFErr.MovePageTargetEntryNotFound);
                        }
                        else
                        {
                            tgtEntryId = tgtEntry.ID;
                        }
                    }

                    if (tgtEntry.IsShortcut)
                    {
                        ILFEntry tgt = tgtEntry;
                        tgtEntry = ((ILFShortcut)tgtEntry).EntryReferenced;
                        tgtEntryId = tgtEntry.ID;
                        tgt.Dispose();
                    }
                }
                
                // This is checked again after target shortcuts are resolved, so a target shortcut
                // pointing at the source document also takes the same-document path. In either
                // branch a non-document entry is reported only when it is a folder.
                if (srcEntryId == tgtEntryId)
                {
                    if (srcEntry is ILFDocument)
                    {
                        MovePageTaskResults moveResults = new MovePageTaskResults();
                        moveResults.MovedPagesCount = MoveOrCopyPagesOnSameDoc((ILFDocument)srcEntry, this.Options.Options);
                        results.Add(moveResults);
                    }
                    else if (srcEntry is ILFFolder) 
                    {
                        AddWarning(WER.FormatErrorMessage(WFErr.SourceEntryIsNotDocument, srcEntry.Name));
                    }
                }
                else
                {
                    // Both entries must be documents. Otherwise each folder among the two is
                    // reported separately and no result is added.
                    if ((srcEntry is ILFDocument) && (tgtEntry is ILFDocument))
                    {
                        MovePageTaskResults moveResults = new MovePageTaskResults();
                        moveResults.MovedPagesCount = MoveOrCopyPagesBetweenTwoDocs((ILFDocument)srcEntry, (ILFDocument)tgtEntry, this.Options.Options);
                        results.Add(moveResults);
                    }
                    else
                    {
                        if (srcEntry is ILFFolder)
                        {
                            AddWarning(WER.FormatErrorMessage(WFErr.SourceEntryIsNotDocument, srcEntry.Name));
                        }

                        if (tgtEntry is ILFFolder)
                        {
                            AddWarning(WER.FormatErrorMessage(WFErr.TargetEntryIsNotDocument, tgtEntry.Name));
                        }
                    }
                }   
            }
            finally
            {
                // Runs on success and after any of the not-found exceptions. tgtEntry is null here
                // when the target was never opened.
                if (srcEntry != null)
                {
                    srcEntry.Dispose();
                    srcEntry = null;
                }
                if (tgtEntry != null)
                {
                    tgtEntry.Dispose();
                    tgtEntry = null;
                }
            }
        }

        public int MoveOrCopyPagesBetweenTwoDocs(ILFDocument sourceDoc, ILFDocument targetDoc, MovePageOptions options)
        {
            if (sourceDoc == null)
            {
                throw WER.NewArgumentNullException("sourceDoc");
            }
            if (targetDoc == null)
            {
                throw WER.NewArgumentNullException("targetDoc");
            }

            // An unparseable insert index yields Unknown, which ends the call with a
            // PageIndexInvalid warning and zero pages before any page is touched.
            Pair<int, LFDocumentPageLocation> pair
                = GetTargetPageLoc(options.PageLocation.PageLocation, options.PageLocation.PageInsertIndex);
            if (pair.Second == LFDocumentPageLocation.Unknown)
            {
                AddWarning(string.Format(WorkflowErrors.PageIndexInvalid, options.PageLocation.PageInsertIndex));
                return 0;
            }

            bool docHadPage = false;
            int movedPages = 0;
            // Copy copies pages, while Move and any other action value move them. The
            // delete-empty-docs flag is tested bitwise from Flags and passed only on the move
            // path.
            switch (options.MovePageAction)
            {
                case MovePageAction.Copy:
                    movedPages = LFEntryHelper.CopyDocPagesBetweenTwoDocs(sourceDoc, targetDoc,
                        pair, options.PageRange);
                    docHadPage = (movedPages == 0);
                    break;
                case MovePageAction.Move:
                default:
                    bool delete = (options.Flags & MovePageOptionFlags.DeleteEmptyDocs) == MovePageOptionFlags.DeleteEmptyDocs;

                    movedPages = LFEntryHelper.MoveDocPagesBetweenTwoDocs(sourceDoc, targetDoc,
                        pair, options.PageRange, delete);
                    docHadPage = (movedPages == 0);
                    break;
            }

            // docHadPage means zero pages were handled. With no page range given this is reported
            // as DocumentHadNoPages, and with a range as NoPageMatched naming that range.
            if (docHadPage)
            {
                if (string.IsNullOrEmpty(options.PageRange))
                {
                    AddWarning(string.Format(WorkflowErrors.DocumentHadNoPages));
                }
                else
                {
                    AddWarning(string.Format(WorkflowErrors.NoPageMatched, options.PageRange));
                }
            }

            return movedPages;
        }

        /// <summary>
        /// Follows the same flow as MoveOrCopyPagesBetweenTwoDocs on one document, but this path
        /// has no delete-empty-docs option.
        /// </summary>
        public int MoveOrCopyPagesOnSameDoc(ILFDocument sourceAndTargetDoc, MovePageOptions options)
        {
            if (sourceAndTargetDoc == null)
            {
                throw WER.NewArgumentNullException("sourceAndTargetDoc");
            }

            Pair<int, LFDocumentPageLocation> pair
                = GetTargetPageLoc(options.PageLocation.PageLocation, options.PageLocation.PageInsertIndex);
            if (pair.Second == LFDocumentPageLocation.Unknown)
            {
                AddWarning(string.Format(WorkflowErrors.PageIndexInvalid, options.PageLocation.PageInsertIndex));
                return 0;
            }

            bool docHadPage = false;
            int movedPages = 0;
            switch (options.MovePageAction)
            {
                case MovePageAction.Copy:
                    movedPages = LFEntryHelper.CopyDocPagesOnSameDoc(sourceAndTargetDoc, pair, options.PageRange);
                    docHadPage = (movedPages == 0);
                    break;
                case MovePageAction.Move:
                default:
                    movedPages = LFEntryHelper.MoveDocPagesOnSameDoc(sourceAndTargetDoc, pair, options.PageRange);
                    docHadPage = (movedPages == 0);
                    break;
            }

            if (docHadPage)
            {
                if (String.IsNullOrEmpty(options.PageRange))
                {
                    AddWarning(String.Format(WorkflowErrors.DocumentHadNoPages));
                }
                else
                {
                    AddWarning(String.Format(WorkflowErrors.NoPageMatched, options.PageRange));
                }
            }

            return movedPages;
        }

        /// <summary>
        /// Maps the designer location to an index and position: Prepend gives (1, BeforePage),
        /// Append gives (-1, AfterPage), and any other value parses pageInsertIndex. For example
        /// "0" or "-2" gives (1, BeforePage), "3" gives (4, AtPage), and null or "abc" gives (0,
        /// Unknown).
        /// </summary>
        private Pair<int, LFDocumentPageLocation> GetTargetPageLoc(MovePageLocation location, string pageInsertIndex)
        {
            int index = 1;
            LFDocumentPageLocation pageLocation = LFDocumentPageLocation.BeforePage;
            switch (location)
            {
                case MovePageLocation.Prepend:
                    index = 1;
                    pageLocation = LFDocumentPageLocation.BeforePage;
                    break;
                case MovePageLocation.Append:
                    index = -1;
                    pageLocation = LFDocumentPageLocation.AfterPage;
                    break;
                default:
                    if (int.TryParse(pageInsertIndex, out index))
                    {
                        if (index < 1)
                        {
                            index = 1;
                            pageLocation = LFDocumentPageLocation.BeforePage;
                        }
                        else
                        {
                            // A parsed page number of 1 or more is incremented before it is paired
                            // with AtPage, so 1 becomes 2.
                            ++index;
                            pageLocation = LFDocumentPageLocation.AtPage;
                        }
                    }
                    else
                    {
                        // Unknown is the value both callers check for to reject the location.
                        index = 0;
                        pageLocation = LFDocumentPageLocation.Unknown;
                    }
                    break;
            }

            return new Pair<int, LFDocumentPageLocation>(index, pageLocation);
        }
    }
}
