using System;
using System.Collections.Generic;
using System.Collections;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;

namespace Obnevio.Connection.Lfso.LFSO81
{
  sealed class LFCollection81<T> : LFCollection<T>
  {
    internal LFCollection81(object backingObject, LFConnection connection)
      : base(backingObject, connection)
    {
    }

    internal LFCollection81(object backingObject)
      : base(backingObject)
    {
    }

    #region properties

    /// <summary>
    /// Returns null instead of throwing when the backing object is not an 8.1 COM collection.
    /// </summary>
    public override Nullable<int> Count
    {
      get
      {
        if (BackingObject is LFSO81Lib.ILFCollection)
        {
          return ((LFSO81Lib.ILFCollection)BackingObject).Count;
        }
        return null;
      }
    }

    #endregion

    #region methods

    public override IEnumerator<T> GetEnumerator()
    {
      return new LFCollectionEnumerator81<T>(BackingObject, this.Connection);
    }

    #endregion
  }

  partial class LFCollectionEnumerator81<T> : IEnumerator<T>
  {
    /// <summary>
    /// Walks a COM collection whose indexes are 1-based, from 1 up to Count inclusive.
    /// </summary>
    private LFSO81Lib.ILFCollection collection;
    private LFConnection connection;
    private T current;
    /// <summary>
    /// Starts at 1 because the COM collection is indexed from 1, not 0.
    /// </summary>
    private int currentIndex = 1;

    /// <summary>
    /// Creates a new LFCollectionEnumerator for the given COM collection
    /// </summary>
    /// <param name="collection">The COM collection to be enumerated</param>
    public LFCollectionEnumerator81(object collection, LFConnection connection)
    {
      this.collection = (LFSO81Lib.ILFCollection)collection;
      this.connection = connection;
      this.current = default(T);
    }

    #region IEnumerator<ILF_Base> Members
    /// <summary>
    /// Provides direct access to the current element of the collection.
    /// </summary>
    public T Current
    {
      get
      {
        return current;
      }
    }
    #endregion

    #region IEnumerator Members
    object System.Collections.IEnumerator.Current
    {
      get
      {
        return this.current;
      }
    }
    #endregion

    #region IDisposable Members
    /// <summary>
    /// Releases nothing, because the collection is owned by whoever created it.
    /// </summary>
    public void Dispose()
    {

    }
    #endregion

    /// <summary>
    /// Moves the enumerator to the next element in the collection.
    /// </summary>
    /// <returns>Returns true if the next element was accessable. If this
    /// method returns true, Current will refer to an element in the list.</returns>
    public bool MoveNext()
    {
      // With no collection, enumeration yields nothing instead of throwing.
      if (this.collection == null)
        return false;

      // Count is read again on every call, so a collection with 3 items yields indexes 1, 2 and 3
      // and then stops at 4.
      if (this.currentIndex <= (int)this.collection.Count)
      {
        object outputObj = collection[this.currentIndex];
        // Each raw COM item is converted before being exposed as T. A cast failure here throws
        // during enumeration.
        this.current = (T)ConvertObject(outputObj);
        this.currentIndex++;
        return true;
      }

      return false;
    }

    #region Reset()
    /// <summary>
    /// Resets the enumerator to the start of the COM collection
    /// </summary>
    public void Reset()
    {
      // Goes back to the 1-based start, not 0.
      this.currentIndex = 1;
      this.current = default(T);
    }
    #endregion

  }
}
