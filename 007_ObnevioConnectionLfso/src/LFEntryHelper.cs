using Obnevio.Collections;
using Obnevio.RepositoryAccess;
using Obnevio.Workflow;
using System;
using System.Collections.Generic;

namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// this class provides helper functions for lf entries (folders and documents)
    /// including creating a folder with auto resolving name conflict in thread safe
    /// way, copy/move document pages from one doc to another doc or within one
    /// doc etc.
    /// </summary>
    public static class LFEntryHelper
    {
        /// <summary>
        /// create a folder under the given parent folder on the default database,
        /// it will follows whatever the settings on the parent folder with check
        /// out, naming resolution and other settings.
        /// </summary>
        /// <param name="database">The database to create folder on.</param>
        /// <param name="parentFolder">The parent folder to create the folder under.</param>
        /// <param name="name">The name of the folder to be created.</param>
        /// <param name="autoRename">
        ///     If true, it will follow the server settings if there is already an entry under the
        ///     given parent folder with the same name, otherwise, it won't create the
        ///     folder.
        /// </param>
        /// <param name="autoUnlock">Whether autounlock the entry when the creation is done.</param>
        /// <param name="defaultVolume">The default volume you want to create the folder with or null if you don't want to specify default volume. </param>
        /// <returns>The folder that's just created, or the existing one if a folder with the same path already exists.</returns>
        /// <exception cref="ArgumentNullException">If parentFolder or name is null.</exception>
        public static ILFFolder CreateFolder(LFDatabase database, ILFFolder parentFolder, string name, bool autoRename, bool autoUnlock, LFVolume defaultVolume)
        {
            if (parentFolder == null)
            {
                throw WER.NewArgumentNullException("parentFolder");
            }
            if (string.IsNullOrEmpty(name))
            {
                throw WER.NewArgumentNullException("name");
            }

            // The parent path may already end in a backslash, as a root folder's path does, so the
            // separator is added only when missing to avoid a doubled "\\".
            string slash = "\\";

            string path;
            if (parentFolder.FullPath.EndsWith(slash))
            {
                path = parentFolder.FullPath + name;
            }
            else
            {
                path = parentFolder.FullPath + slash + name;
            }
            
            // One lock object per full path: runs creating the same path serialize on it, while
            // runs on different paths proceed in parallel.
            object folderPathLock = null;
            // The dictionary itself is shared by all callers, so lookup and insert must happen
            // under the dictionary lock or two runs could each store their own lock object for the
            // same path.
            lock (folderPathDictionaryLock)
            {
                if (!folderPathLocks.TryGetValue(path, out folderPathLock))
                {
                    folderPathLock = new object();
                    folderPathLocks[path] = folderPathLock;
                }
            }

            ILFFolder toReturn;

            //We want to lock so multiple run at the same time, to get the folder.
            //Otherwise they could both try to create the same folder, and one would fail.
            lock(folderPathLock)
            {
                // The finally block removes the path's entry whether creation succeeds or throws,
                // so the dictionary does not grow with every path ever created.
                try
                {
                    ILFEntry currentEntry;
                    // The existence check must happen inside the per-path lock; done outside, two
                    // runs could both see no folder and both try to create it, and one would fail.
                    // An entry at the path that is not a folder falls through to creation.
                    if (database.TryGetEntryByPath(path, out currentEntry) && currentEntry is ILFFolder)
                    {
                        //Folder already exists, return.
                        toReturn = currentEntry as ILFFolder;
                        // Returning from inside the try still runs the finally, so the path's lock
                        // entry is removed on this path too.
                        return toReturn;
                    }

                    // The new entry exists only in memory until Create is called; properties set
                    // before that would have no folder to apply to.
                    ILFFolder folderEntry = (ILFFolder)database.CreateNewEntry(LFEntryType.Folder);

                    // With autoRename false, a name clash makes the server refuse the creation and
                    // the exception propagates to the caller.
                    folderEntry.Create(name, parentFolder, autoRename);

                    if (defaultVolume != null)
                    {
                        folderEntry.DefaultVolume = defaultVolume;
                    }

                    //we only perform autoUnlock if the folder has been created successfully
                    if (autoUnlock)
                    {
                        // Unlocking is skipped if Create or the volume assignment throws, since
                        // the exception leaves before reaching here.
                        folderEntry.UnlockObject();
                    }

                    toReturn = folderEntry;
                }
                finally
                {
                    //Don't care whether or not it succeeds, we can let it get cleaned up at the next cleanup of that dictionary
                    lock (folderPathDictionaryLock)
                    {
                        //We don't need the lock anymore.
                        folderPathLocks.Remove(path);
                    }
                }
            }
            return toReturn;
        }

        /// <summary>
        /// move pages from source doc to the target doc, over whole doc or the given
        /// page ranges, the target location choice is also provided. 
        /// new doc (sourceDoc has no pages at all after the completion of move)
        /// if the doc is a new doc e.g. created from LFWeb, it can optionally be deleted, 
        /// otherwise, an empty new doc will stay in the database.
        /// </summary>
        /// <param name="sourceDoc">the source doc</param>
        /// <param name="targetDoc">the target doc</param>
        /// <param name="targetPageLoc">where to move the pages to on the target doc</param>
        /// <param name="pageRangeString">pageRangeString, null to move all doc</param>
        /// <param name="deleteNoPageDoc">whether to delete the source doc if it has no pages left</param>
        /// <returns>Number of document pages moved.</returns>
        public static int MoveDocPagesBetweenTwoDocs(
            ILFDocument sourceDoc, ILFDocument targetDoc, Pair<int, LFDocumentPageLocation> targetPageLoc,
            string pageRangeString, bool deleteNoPageDoc)
        {
            // Null documents or an invalid page location throw before any pages are opened or
            // locked.
            CheckParameters(sourceDoc, targetDoc, targetPageLoc);

            int numPagesMoved = 0;

            using (LFDocumentPages sourcePages = sourceDoc.Pages)
            {
                using (LFDocumentPages targetPages = targetDoc.Pages)
                {
                    bool sourcePagesLocked = false;
                    bool targetPagesLocked = false;
                    try
                    {
                        // If the source pages are already locked, nothing is moved and 0 is
                        // returned; the same holds for the target pages below. Only locks taken
                        // here are released in the finally.
                        if (!sourcePages.IsLocked)
                        {
                            // lock the pages for the source doc 
                            sourcePages.LockObject(LFLockType.Write);
                            sourcePagesLocked = true;

                            if (!targetPages.IsLocked)
                            {
                                // lock the page for the target doc 
                                targetPages.LockObject(LFLockType.Write);
                                targetPagesLocked = true;

                                int sourcePageCount = sourcePages.Count;
                                // The count before the move is kept so that a document that was
                                // empty to begin with is never treated as emptied by this move.
                                int originalSourcePageCount = sourcePageCount;

                                // given targetPageLoc, make target index, 1-based
                                int targetIndex = GetTargetIndex(targetPageLoc, targetPages.Count);

                                // mark pages for move
                                PageRange pageRange = new PageRange();
                                // A null range selects every page, per the documented contract.
                                pageRange.Range = pageRangeString;
                                for (int i = 1; i <= sourcePageCount; i++)
                                {
                                    if (pageRange.IsInRange(i))
                                    {
                                        sourcePages.MarkPageByIndex(i);
                                        numPagesMoved++;
                                    }
                                }
                                // With no pages selected nothing is moved and deleteNoPageDoc
                                // keeps its value, but the delete below also requires pages to
                                // have moved.
                                if (numPagesMoved > 0)
                                {
                                    sourcePages.MoveMarkedPages(targetIndex, targetPages);

                                    int newSourcePageCount = sourcePages.Count;
                                    // Deletion stays requested only if the source had pages and
                                    // now has none, e.g. 3 pages before and 0 after.
                                    deleteNoPageDoc &= originalSourcePageCount != 0 && newSourcePageCount == 0;
                                }
                            }
                        }
                    }
                    finally
                    {
                        // unlock pages if we locked it
                        if (targetPagesLocked && targetPages != null && targetPages.IsLocked)
                        {
                            targetPages.UnlockObject();
                        }
                        if (sourcePagesLocked && sourcePages != null && sourcePages.IsLocked)
                        {
                            sourcePages.UnlockObject();
                        }
                    }

                    // Deletion runs after the page locks are released, and only when the document
                    // has no electronic file, so a document that still holds one is kept.
                    if (numPagesMoved > 0
                        && sourceDoc.ElectFile.IsEmpty
                        && deleteNoPageDoc)
                    {
                        //the doc is a new doc, delete it if needed
                        sourceDoc.Delete();
                    }
                }
            }

            return numPagesMoved;
        }

        /// <summary>
        /// copy pages from source doc to the target doc, over whole doc or the 
        /// given page ranges, the target location choice is also provided.
        /// </summary>
        /// <param name="sourceDoc">the source doc, whose pages are going to be copied</param>
        /// <param name="targetDoc">the target doc, which the new pages are to be inserted</param>
        /// <param name="targetPageLoc">
        /// where in the target document do we put the copied pages? <para />
        /// If the page location is PageLocationAny and the target page index is beyond the last
        /// page of document, it will be inserted at the end of the document.
        /// </param>
        /// <param name="pageRangeString">
        /// This is a string containing a set of comma or semicolon 
        /// delimited page ranges. Each page range consists of a starting
        /// page index, followed by a dash, followed by an ending page index.
        /// For example, "1-4" would select 4 pages, starting at page 1
        /// and ending at page 4. null to copy whole document pages.
        /// </param>
        /// <returns>Number of document pages copied.</returns>
        public static int CopyDocPagesBetweenTwoDocs(
            ILFDocument sourceDoc, ILFDocument targetDoc, Pair<int, LFDocumentPageLocation> targetPageLoc,
            string pageRangeString)
        {
            // Null documents or an invalid page location throw before any pages are opened or
            // locked.
            CheckParameters(sourceDoc, targetDoc, targetPageLoc);

            int numPagesCopied = 0;

            using (LFDocumentPages sourcePages = sourceDoc.Pages)
            {
                using (LFDocumentPages targetPages = targetDoc.Pages)
                {
                    bool sourcePagesLocked = false;
                    bool targetPagesLocked = false;
                    try
                    {
                        // lock the pages for the source doc 
                        if (!sourcePages.IsLocked)
                        {
                            sourcePages.LockObject(LFLockType.Write);
                            sourcePagesLocked = true;

                            // lock the page for the target doc
                            if (!targetPages.IsLocked)
                            {
                                targetPages.LockObject(LFLockType.Write);
                                targetPagesLocked = true;

                                int sourcePageCount = sourcePages.Count;

                                // given targetPageLoc, make target index, 1-based
                                int targetIndex = GetTargetIndex(targetPageLoc, targetPages.Count);

                                // mark pages for copy
                                PageRange pageRange = new PageRange();
                                pageRange.Range = pageRangeString;
                                for (int i = 1; i <= sourcePageCount; i++)
                                {
                                    if (pageRange.IsInRange(i))
                                    {
                                        sourcePages.MarkPageByIndex(i);
                                        numPagesCopied++;
                                    }
                                }
                                if (numPagesCopied > 0)
                                {
                                    sourcePages.CopyMarkedPages(targetIndex, targetPages);
                                }
                            }
                        }
                    }
                    finally
                    {
                        // unlock pages if we locked it
                        if (targetPagesLocked && targetPages != null && targetPages.IsLocked)
                        {
                            targetPages.UnlockObject();
                        }
                        if (sourcePagesLocked && sourcePages != null && sourcePages.IsLocked)
                        {
                            sourcePages.UnlockObject();
                        }
                    }
                }
            }

            return numPagesCopied;
        }

        /// <summary>
        /// moves pages within one doc, over whole doc or the given page ranges
        /// the target location choice is also provided. 
        /// use with caution: if pages are moved to a index like shifting, it may
        /// end up with wrong pages order.
        /// e.g. pages 1-2-3, to move page 1 to before page 2, it should be 
        /// moveDocPagesOnSameDoc(doc, Pair&lt;int,PageLocation&gt;.make(2, PageLocation.Any), "1")
        /// and will result in pages 2-1-3
        /// </summary>
        /// <param name="sourceAndTargetDoc">the doc to move pages on</param>
        /// <param name="targetPageLoc">where in the doc do we put the moved pages</param>
        /// <param name="pageRangeString">
        /// This is a string containing a set of comma or semicolon 
        /// delimited page ranges. Each page range consists of a starting
        /// page index, followed by a dash, followed by an ending page index.
        /// For example, "1-4" would select 4 pages, starting at page 1
        /// and ending at page 4. null to copy whole document pages.
        /// </param>
        /// <returns>Number of document pages moved.</returns>
        public static int MoveDocPagesOnSameDoc(
            ILFDocument sourceAndTargetDoc, Pair<int, LFDocumentPageLocation> targetPageLoc,
            string pageRangeString)
        {
            // Throws on a null document or an invalid page location before the pages are touched.
            CheckParameters(sourceAndTargetDoc, targetPageLoc);

            int numPagesMoved = 0;

            using (LFDocumentPages pages = sourceAndTargetDoc.Pages)
            {
                bool locked = false;
                try
                {
                    // lock the pages 
                    if (!pages.IsLocked)
                    {
                        pages.LockObject(LFLockType.Write);
                        locked = true;

                        int pageCount = pages.Count;
                        // The index refers to positions before the move, so moving pages to a
                        // point after themselves shifts the result, as the summary warns.
                        int targetIndex = GetTargetIndex(targetPageLoc, pageCount);

                        // mark pages for move
                        PageRange pageRange = new PageRange();
                        pageRange.Range = pageRangeString;
                        for (int i = 1; i <= pageCount; i++)
                        {
                            if (pageRange.IsInRange(i))
                            {
                                pages.MarkPageByIndex(i);
                                numPagesMoved++;
                            }
                        }
                        if (numPagesMoved > 0)
                        {
                            // Source and target are the same page set, so the move reorders within
                            // one document.
                            pages.MoveMarkedPages(targetIndex, pages);
                        }
                    }
                }
                finally
                {
                    // unlock pages if we locked it
                    if (locked && pages != null && pages.IsLocked)
                    {
                        pages.UnlockObject();
                    }
                }
            }

            return numPagesMoved;
        }

        /// <summary>
        /// 	copies pages within a doc, over whole doc or the given 
        /// 	page range, can specify where to move the pages to
        /// 	use with caution: if pages are moved to a index that shifting, it may
        /// 	end up with wrong pages order.
        /// 	e.g. pages 1-2-3, to move page 1 to before page 1, it should be 
        /// 	moveDocPagesOnSameDoc(doc, Pair&lt;int,PageLocation&gt;.make(1, PageLocation.Any), "1")
        ///		and will result in pages 1-1-2-3
        /// </summary>
        /// <param name="sourceAndTargetDoc">the doc to copy pages on</param>
        /// <param name="targetPageLoc">where in the doc to put the copied pages</param>
        /// <param name="pageRangeString">
        /// This is a string containing a set of comma or semicolon 
        /// delimited page ranges. Each page range consists of a starting
        /// page index, followed by a dash, followed by an ending page index.
        /// For example, "1-4" would select 4 pages, starting at page 1
        /// and ending at page 4. null to copy whole document pages.
        /// </param>
        /// <returns>Number of document pages copied.</returns>
        public static int CopyDocPagesOnSameDoc(
            ILFDocument sourceAndTargetDoc, Pair<int, LFDocumentPageLocation> targetPageLoc,
            string pageRangeString)
        {
            // Throws on a null document or an invalid page location before the pages are touched.
            CheckParameters(sourceAndTargetDoc, targetPageLoc);

            int numPagesCopied = 0;

            using (LFDocumentPages pages = sourceAndTargetDoc.Pages)
            {
                bool locked = false;
                try
                {
                    // lock the pages 
                    if (!pages.IsLocked)
                    {
                        pages.LockObject(LFLockType.Write);
                        locked = true;

                        int pageCount = pages.Count;
                        // The index refers to positions before the copy, e.g. index 1 on pages
                        // 1-2-3 with range "1" gives 1-1-2-3.
                        int targetIndex = GetTargetIndex(targetPageLoc, pageCount);

                        // mark pages for copy
                        PageRange pageRange = new PageRange();
                        pageRange.Range = pageRangeString;
                        for (int i = 1; i <= pageCount; i++)
                        {
                            if (pageRange.IsInRange(i))
                            {
                                pages.MarkPageByIndex(i);
                                numPagesCopied++;
                            }
                        }
                        if (numPagesCopied > 0)
                        {
                            pages.CopyMarkedPages(targetIndex, pages);
                        }
                    }
                }
                finally
                {
                    // unlock pages if we locked it
                    if (locked && pages != null && pages.IsLocked)
                    {
                        pages.UnlockObject();
                    }
                }
            }

            return numPagesCopied;
        }

        /// <summary>
        /// 	follows the entry pointed to if the entry(referenced entry) is a shortcut
        /// </summary>
        /// <param name="entry">entry ref or shortcut</param>
        /// <returns>referenced entry or itself if it's not a shortcut</returns>
        public static ILFEntry FollowShortcut(ILFEntry entry)
        {
            ILFEntry toReturn;
            // A null entry is returned unchanged rather than throwing.
            if (entry == null || !entry.IsShortcut)
            {
                toReturn = entry;
                return toReturn;
            }

            // Only one level is followed; if the referenced entry is itself a shortcut it is
            // returned as is.
            ILFEntry realEntry = ((ILFShortcut)entry).EntryReferenced;

            return realEntry;
        }

        /// <summary>
        /// covert targetPageLoc and target doc page count to the index to move to, note:
        /// LFDocumentPages.move...(int targetIndex...) is 1-based, doc is always 1-based.
        /// </summary>
        /// <param name="targetPageLoc">the target page location</param>
        /// <param name="targetDocPageCount">the page count of target doc</param>
        /// <returns>target index to move to (1-based)</returns>
        private static int GetTargetIndex(Pair<int, LFDocumentPageLocation> targetPageLoc, int targetDocPageCount)
        {
            // Any location other than the three handled cases keeps index 1, the start of the
            // document.
            int targetIndex = 1;
            switch (targetPageLoc.Second)
            {
                case LFDocumentPageLocation.FirstPage:
                    targetIndex = 1;
                    break;
                case LFDocumentPageLocation.LastPage:
                    targetIndex = targetDocPageCount + 1;
                    break;
                case LFDocumentPageLocation.AnyPage:
                    // A requested index beyond the end is clamped to append, e.g. index 9 on a
                    // 5-page document gives 6.
                    targetIndex = targetPageLoc.First > targetDocPageCount ? targetDocPageCount + 1 : targetPageLoc.First;
                    break;
            }
            return targetIndex;
        }

        private static bool CheckDocumentPageLocationValid(Pair<int, LFDocumentPageLocation> pageLoc)
        {
            // The cast to object forces a reference comparison, so any == overload on Pair is
            // bypassed.
            if (pageLoc == null)
            {
                return false;
            }
            switch (pageLoc.Second)
            {
                case LFDocumentPageLocation.UnkownPage:
                    return false;
                case LFDocumentPageLocation.AnyPage:
                    // Only AnyPage uses the number, which must be at least 1 since page indexes
                    // are 1-based; FirstPage and LastPage ignore it.
                    if (pageLoc.First < 1)
                    {
                        return false;
                    }
                    break;
            }
            return true;
        }

        private static void CheckParameters(ILFDocument sourceDoc, ILFDocument targetDoc,
            Pair<int, LFDocumentPageLocation> targetPageLoc)
        {
            if (sourceDoc == null)
            {
                throw WER.NewArgumentNullException("sourceDoc");
            }
            if (targetDoc == null)
            {
                throw WER.NewArgumentNullException("targetDoc");
            }
            if (!CheckDocumentPageLocationValid(targetPageLoc))
            {
                throw WER.NewArgumentOutOfRangeException("targetPageLoc");
            }
        }

        private static void CheckParameters(ILFDocument sourceAndTargetDoc,
            Pair<int, LFDocumentPageLocation> targetPageLoc)
        {
            if (sourceAndTargetDoc == null)
            {
                throw WER.NewArgumentNullException("sourceAndTargetDoc");
            }
            if (!CheckDocumentPageLocationValid(targetPageLoc))
            {
                throw WER.NewArgumentOutOfRangeException("targetPageLoc");
            }
        }

        private static object folderPathDictionaryLock = new object();

        private static Dictionary<string, object> folderPathLocks = new Dictionary<string, object>();
    }
}
