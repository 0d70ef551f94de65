using System;
using System.Collections.Generic;

namespace Obnevio.Connection.Lfso
{
  //
  // Summary:
  //     Provides a base class for all collections in Obnevio.
  //
  // Type parameters:
  //   T:
  //     The type that the collection applies to.
  public abstract class LFCollection<T> : LFObject, System.Collections.Generic.IEnumerable<T>, System.Collections.IEnumerable
  {
    //
    // Summary:
    //     The number of items in the collection.
    public abstract int? Count { get; }

    //
    // Summary:
    //     Returns an enumerator that iterates through the collection.
    //
    // Returns:
    //     An enumerator that can be used to iterate through the collection.
    public abstract IEnumerator<T> GetEnumerator();

    /// <summary>
    /// Both forms hand the COM backing object straight to LFObject; this one also passes the server
    /// connection.
    /// </summary>
    protected LFCollection( object backingObject, LFConnection conn ) : base ( backingObject, conn ) { }
    protected LFCollection( object backingObject ) : base ( backingObject ) { }


    /// <summary>
    /// Non-generic callers such as data binding get the same enumerator as foreach over T, so
    /// derived classes implement only the typed GetEnumerator.
    /// </summary>
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }
  }
}
