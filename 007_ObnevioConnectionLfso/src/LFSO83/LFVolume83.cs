using LFSO83Lib;

namespace Obnevio.Connection.Lfso.LFSO83
{
  /// <summary>
  /// Represents a device's volume.
  /// </summary>
  internal sealed class LFVolume83 : LFVolume
  {
    /// <summary>
    /// Constructs an LFVolume83 given an ILFVolume and the LFConnection that was used to retrieve the ILFVolume from the repository
    /// </summary>
    /// <param name="volume"></param>
    /// <param name="connection"></param>
    public LFVolume83(LFSO83Lib.ILFVolume volume, LFConnection connection)
      : base(volume, connection)
    {
    }

    /// <summary>The underlying ILFVolume object.</summary>
    private LFSO83Lib.ILFVolume LFSO
    {
      get
      {
        // The cast assumes the base class holds an ILFVolume.
        return (LFSO83Lib.ILFVolume)BackingObject;
      }
    }
    /// <summary>Gets the ID number of the volume</summary>
    public override int ID
    {
      get
      {
        // ID is a number, while UniqueId below is a separate string identifier.
        return LFSO.ID;
      }
    }
      
    /// <summary>Gets the name of the volume</summary> 
    public override string Name
    {
      get
      {
        return LFSO.Name;
      }
    }
    
    /// <summary>Gets the unique ID of the volume</summary>
    public override string UniqueId
    {
      get
      {
        // The COM member is spelled UniqueID; this property keeps the library's UniqueId spelling.
        return LFSO.UniqueID;
      }
    }
  }
}
