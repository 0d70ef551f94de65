using System.Collections.Generic;
using LFSO90Lib;
using LFFault = Obnevio.Connection.LFSOException;
using System.Drawing;

namespace Obnevio.Connection.Lfso.LFSO90
{
  /// <summary>
  /// Returns locations of the search hits (keyword matches). The LFWordLocations object is returned from the WordLocations of ILFPage.
  /// </summary> 
  internal sealed class LFWordLocations90 : LFWordLocations
  {
    /// <summary>
    /// Constructs an LFWordLocations90 object given an ILFWordLocations object and the LFConnection that was used to retrieve the ILFWordLocations object from the repository.
    /// </summary>
    /// <param name="wordLocations"></param>
    /// <param name="conn"></param>
    public LFWordLocations90(LFSO90Lib.ILFWordLocations wordLocations, LFConnection conn)
      : base(wordLocations, conn)
    {
    }
    /// <summary>The underlying ILFWordLocations object.</summary>
    private LFSO90Lib.ILFWordLocations LFSO
    {
      get
      {
        // The cast assumes the base class holds an ILFWordLocations.
        return (LFSO90Lib.ILFWordLocations)BackingObject;
      }
    }
    /// <summary> <para>Locations of all matched words</para> <para> </para> </summary>
    /// <returns>Enumeration of all locations</returns>
    public override IEnumerable<Rectangle> Locations
    {
      get
      {
        // This is an iterator, so the COM collection is only read when the caller enumerates the
        // result, and it is read again on each new enumeration.
        foreach (LFRectStruct location in LFSO.AllLocations)
        {
          // Edge coordinates are turned into origin plus size; for example, Left 10, Top 20, Right
          // 50, Bottom 35 gives a 40 by 15 rectangle at (10, 20).
          Rectangle rect = new Rectangle(location.Left, location.Top, location.Right - location.Left, location.Bottom - location.Top);

          yield return rect;
        }
      }
    }
    /// <summary> <para>Returns the number of rectangular areas</para> <para> </para> </summary>
    /// <returns>Number of rectangular areas</returns>
    public override int Count
    {
      get
      {
        return LFSO.Count;
      }
    }
  }
}
