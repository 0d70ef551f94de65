using LFSO82Lib;
using LFFault = Obnevio.Connection.LFSOException;

namespace Obnevio.Connection.Lfso.LFSO82
{
  /// <summary>
  /// Provides access to retrieve data from a top comment or template field stored as Long Text.
  /// </summary> 
  internal class LFTextReadStream82 : LFTextReadStream
  {

    /// <summary>
    /// Constructs an LFTextReadStream82 given a LFTextReadStream and the LFConnection that was used to retrieve the LFTextReadStream object from the repository.
    /// </summary>
    /// <param name="textStream"></param>
    /// <param name="conn"></param>
    internal LFTextReadStream82(LFSO82Lib.LFTextReadStream textStream, LFConnection conn)
      : base(textStream, conn)
    {
    }

    /// <summary>The underlying LFTextReadStream object.</summary>
    private LFSO82Lib.LFTextReadStream LFSO
    {
      get
      {
        // The cast assumes the base class holds an LFSO82Lib.LFTextReadStream.
        return (LFSO82Lib.LFTextReadStream)BackingObject;
      }
    }

    /// <summary> <para>Provides access to the text's total length</para> <para> </para> </summary>
    /// <returns>Corresponds to the text's total length</returns>
    public override long DataLength
    {
      get
      {
        return LFSO.DataLength;
      }
    }

    /// <summary> <para>Provides access to the text stream's current lock state</para> <para> </para> </summary>
    /// <returns>Corresponds to the text stream's current lock state</returns>
    public override bool IsLocked
    {
      get
      {
        return LFSO.IsLocked;
      }
    }

    /// <summary>
    /// Releases the read lock that Open took.
    /// </summary>
    public override void Close()
    {
      LFSO.Close();
    }

    /// <summary> <para>Exports the stream contents to the specified file</para> <para> </para> </summary>
    /// <param name="filepath">Specifies the full path of the export file.</param>
    /// <returns></returns>
    public override void Export(string filepath)
    {
      LFSO.Export(filepath);
    }

    /// <summary> <para>Opens the text stream and locks the object for reading</para> <para> </para> </summary>
    /// <returns></returns>
    public override void Open()
    {
      // Must be called before ReadData or ReadToBuffer, because it opens the stream and locks the
      // object for reading.
      LFSO.Open();
    }

    /// <summary> <para>Reads a specified amount from the text stream</para> <para> </para> </summary>
    /// <param name="amountRequested">Specifies the number of bytes to read.</param>
    /// <returns>Resulting byte array</returns>
    public override object ReadData(int amountRequested)
    {
      // Returns the bytes as an object, as the COM call gives them; callers cast it to a byte
      // array.
      return LFSO.ReadData(amountRequested);
    }

    /// <summary> <para>Reads into a buffer at its current offset</para> <para> </para> </summary>
    /// <param name="buffer"></param>
    /// <returns>Number of bytes read during the operation</returns>
    public override int ReadToBuffer(ref object buffer)
    {
      // The buffer is passed by reference so the COM call can fill it; the return value is the
      // number of bytes actually read.
      return LFSO.ReadToBuffer(ref buffer);
    }
    
    public override void Update()
    {
      LFSO.Update();
    }
  }
}
