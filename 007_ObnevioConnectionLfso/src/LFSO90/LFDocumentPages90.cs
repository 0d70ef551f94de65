using System.Collections.Generic;
using System.Collections;
using Obnevio.Connection.Lfso.LFSO90;
using LFSO90Lib;

namespace Obnevio.Connection.Lfso.LFSO90
{
  /// <summary>
  /// A Obnevio SDK version 9.0 implementation of a LFDocumentPages object.
  /// </summary>
  internal sealed class LFDocumentPages90 : LFDocumentPages
  {
    /// <summary>
    /// Initializes an instance of the LFDocumentPages90 class
    /// </summary>
    /// <param name="pages">The Obnevio COM API object that backs all functionality for this object</param>
    public LFDocumentPages90(LFSO90Lib.ILFDocumentPages pages, LFConnection conn) : base(pages, conn) { }

    /// <summary>
    /// Casts the stored backing object on every access, so it must always be an ILFDocumentPages;
    /// any other object makes each member throw InvalidCastException.
    /// </summary>
    private LFSO90Lib.ILFDocumentPages LFSO  { get { return (LFSO90Lib.ILFDocumentPages)this.BackingObject; } }

    /// <summary>
    /// The number of the pages associated with the document.
    /// </summary>
    public override int Count
    { get { return this.LFSO.Count; } }

    /// <summary>
    /// The number of pages currently selected for editing purposes in this collection.
    /// </summary>
    public override int MarkedPageCount
    { get { return this.LFSO.MarkedPageCount; } }

    /// <summary>
    /// Indicates whether the object's pages are part of a collection whose locks have been locked with LockObject().
    /// </summary>
    public override bool IsLocked
    { get { return this.LFSO.IsLocked; } }

    /// <summary>
    /// Copies all selected pages from the source LFDocumentPages collection to the target collection at the specified target index.
    /// </summary>
    /// <param name="targetIndex">The index in the target collection where the first selected source collection page is to be inserted. 
    /// If the targetIndex is greater than the number of pages in the target collection, it is assumed that the source collection pages 
    /// are to be appended to the target collection.</param>
    /// <param name="targetDocumentPages">The target collection receipient of the source pages.</param>
    public override void CopyMarkedPages(int targetIndex, LFDocumentPages targetDocumentPages)
    {
        // The target must wrap a COM LFDocumentPages object, because its backing object is cast
        // directly; a wrapper from another SDK version throws InvalidCastException before any page
        // is copied.
        this.LFSO.CopyMarkedPages(targetIndex, (LFSO90Lib.LFDocumentPages)targetDocumentPages.BackingObject);
    }

    /// <summary>
    /// Retrieves a page within the collection identified by an sequential index.
    /// </summary>
    /// <param name="index">The sequential number of the desired page. The first page has an index number of 0.</param>
    /// <returns>A single LFPage object representing a page in the collection.</returns>
    public override LFPage GetPage(int index)
    {
      // Each call wraps the COM page in a new LFPage90, so two calls with the same index give two
      // distinct wrappers over the same page. The index is zero-based and passed on unchecked.
      return new LFPage90(LFSO[index], this.Connection);
    }

    /// <summary>
    /// A custom generic enumerator that is used when foreach looping on an LFDocumentPages.
    /// </summary>
    public override System.Collections.Generic.IEnumerator<LFPage> GetEnumerator()
    {
        // The enumerator is an iterator, so the COM collection is only walked when the caller
        // starts a foreach, and each page is wrapped as it is yielded.
        LFSO90Lib.ILFPage lfsoPage;
        
        foreach (LFSO90Lib.ILFPage tmpLFSOPage in this.LFSO)
        {
            // The loop variable is already typed as ILFPage, so this cast changes nothing.
            lfsoPage = (LFSO90Lib.ILFPage)tmpLFSOPage;
            yield return new LFPage90(lfsoPage, this.Connection);
        }
    }

    /// <summary>
    /// Locks the entire collection, using the specified type of lock (e.g., shared lock, exclusive lock).
    /// </summary>
    /// <param name="type">Indicates whether the object lock is a shared lock or an exclusive lock.</param>
    public override void LockObject(LFLockType type)
    {
        // The workflow lock type is mapped to the COM enum before the call, because the two enums
        // are separate types.
        LFSO.LockObject(Enum90.ToLFSO90(type));
    }

    /// <summary>
    /// Selects a page in the collection, marking it for editing purposes.
    /// </summary>
    /// <param name="index">The index of the page that is to be selected. An index of 0 is the first page.</param>
    public override void MarkPageByIndex(int index)
    {
      this.LFSO.MarkPageByIndex(index);
    }

    /// <summary>
    /// Moves all selected pages from the source Documentpages object to the target collection at the specified target index and normalizes the pages.
    /// </summary>
    /// <param name="targetIndex">The index of the first page where the source pages are to be moved in the target collection.</param>
    /// <param name="targetDocumentPages">The target collection receipient of the source pages</param>
    public override void MoveMarkedPages(int targetIndex, LFDocumentPages targetDocumentPages)
    {
        // As with copying, the target's backing object must be a COM LFDocumentPages or the cast
        // throws.
        this.LFSO.MoveMarkedPages(targetIndex, (LFSO90Lib.LFDocumentPages)targetDocumentPages.BackingObject);
    }

    /// <summary>
    /// Unlocks the lock count of all pages in the collection. This method unlocks current locks previously applied using LockObject(lockType) or LockPageByIndex(index, lockType).
    /// </summary>
    public override void UnlockObject()
    {
      this.LFSO.UnlockObject();
    }

    /// <summary>
    /// Updates any changes made to document pages.
    /// </summary>
    public override void Update()
    {
      // Page changes such as marks, copies, moves and new pages are only saved by this call.
      this.LFSO.Update();
    }

    /// <summary>
    /// Creates an empty page at a given index location within in a LFDocumentPages collection.
    /// </summary>
    /// <param name="index">The zero-based index position of the desired page to be created.</param>
    /// <returns>The newly created page object</returns>
    public override LFPage CreateNewPage(int index)
    {
        // The new COM page is wrapped with the same connection as the collection.
        return new LFPage90(LFSO.CreateNewPage(index), this.Connection);
    }
  }
}
