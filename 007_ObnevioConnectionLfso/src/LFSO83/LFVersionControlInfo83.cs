using LFSO83Lib;
namespace Obnevio.Connection.Lfso.LFSO83
{
  /// <summary>
  /// Contains information about an entry's versioning state.
  /// </summary> 
  internal class LFVersionControlInfo83 : LFVersionControlInfo
  {
    /// <summary>
    /// Constructs an LFVersionControlInfo83 object given an ILFVersionControlInfo object and the LFConnection that was used to retrieve the object from the repository.
    /// </summary>
    /// <param name="backingObject"></param>
    /// <param name="connection"></param>
    public LFVersionControlInfo83(LFSO83Lib.ILFVersionControlInfo backingObject, LFConnection connection)
      : base(backingObject, connection)
    {
    }

    /// <summary> <para>Determines whether a Obnevio entry is under version control</para> <para> </para> </summary>
    /// <returns>Is True if version-controlled, otherwise, is False</returns>
    public override bool  IsUnderVersionControl
    {
      get
      {
        // Every member reads through VersionInfo, so the backing object must be an
        // ILFVersionControlInfo.
        return VersionInfo.IsVersionControlled;
      }
    }

    /// <summary> <para>Determines whether a Obnevio entry is checked out</para> <para> </para> </summary>
    /// <returns>Is True if currently checked out, otherwise, is False</returns>
    public override bool  IsCheckedOut
    {
      get
      {
        return VersionInfo.IsCheckedOut; 
      }
    }

    /// <summary> <para>Determines whether the Obnevio entry is currently checked out by the current user</para> <para> </para> </summary>
    /// <returns>Is True if currently checked out, otherwise, is False</returns>
    public  override bool  IsCheckedOutByMe
    {
      get
      {
        return VersionInfo.IsCheckedOutByMe;
      }
    }

    /// <summary> <para>Gets the latest version number of the Obnevio entry</para> <para> </para> </summary>
    /// <returns>Number of latest version</returns>
    public override int  LatestVersionNumber
    {
      get
      {
        // The latest version number is taken as the count of the version history, which assumes
        // versions are numbered from 1 with no gaps; for example, a history of 3 entries gives 3.
        return ((LFSO83Lib.ILFVersionHistory)VersionInfo.VersionHistory).Count;
      }
    }
       
    /// <summary> <para>Puts the Obnevio entry under version control</para> <para> </para> </summary>
    /// <returns></returns>
    public  override void  PutUnderVersionControl()
    {
      // Hands the call directly to the COM object.
      VersionInfo.PutUnderVersionControl();
    }
    
    /// <summary>The underlying ILFVersionControlInfo object.</summary>
    private LFSO83Lib.ILFVersionControlInfo VersionInfo
    {
      get
      {
        return (LFSO83Lib.ILFVersionControlInfo)BackingObject;
      }
    }
  }
}
