using LFSO83Lib;
using LFFault = Obnevio.Connection.LFSOException;

namespace Obnevio.Connection.Lfso.LFSO83
{
  /// <summary>
  /// Provides access to store data stored as Long Text.
  /// </summary> 
  internal class LFTextWriteStream83 : LFTextWriteStream
  {
    /// <summary>
    /// Constructs an LFTextWriteStream83 object given an LFTextWriteStream and the LFConnection that was used to retrieve the LFTextWriteStream object from the repository.
    /// </summary>
    /// <param name="writeStream"></param>
    /// <param name="connection"></param>
    internal LFTextWriteStream83(LFSO83Lib.LFTextWriteStream writeStream, LFConnection connection)
      : base(writeStream, connection)
    {
    }

    /// <summary>The underlying LFTextWriteStream object.</summary>
    private LFSO83Lib.LFTextWriteStream LFSO
    {
      get
      {
        // The cast assumes the base class holds an LFSO83Lib.LFTextWriteStream.
        return (LFSO83Lib.LFTextWriteStream)BackingObject;
      }
    }

    /// <summary> <para>Indicates whether the stream is locked.</para> <para> </para> </summary>
    /// <returns>Corresponds to the stream's current lock state.</returns>
    public override bool IsLocked
    {
      get
      {
        return LFSO.IsLocked;
      }
    }

    /// <summary>
    /// Releases the lock that Open took.
    /// </summary>
    public override void Close()
    {
      LFSO.Close();
    }

    /// <summary> <para>Imports a specified text file into a text stream.</para> <para> </para> </summary>
    /// <param name="filepath">Specifies the name of the text file whose data is to be imported.</param>
    /// <returns></returns>
    public override void Import(string filepath)
    {
      LFSO.Import(filepath);
    }

    /// <summary> <para>Opens a text stream for writing and truncates its size as specified.</para> <para> </para> </summary>
    /// <param name="size">Specifies the size, in bytes, to which the text stream is to be truncated.</param>
    /// <returns></returns>
    public override void Open(long size)
    {
      // The size sets the length in bytes the stream is truncated to when opened, so existing text
      // beyond it is lost.
      LFSO.Open(size);
    }
    
    public override void Update()
    {
      LFSO.Update();
    }

    /// <summary> <para>Writes to the text stream from a byte array at its current write offset.</para> <para> </para> </summary>
    /// <param name="byteArray">Specifies the byte array that is to be written to the text stream.</param>
    /// <returns></returns>
    public override void Write(object byteArray)
    {
      // Writes at the current write offset, so successive calls append one after another.
      LFSO.Write(byteArray);
    }
  }
}
