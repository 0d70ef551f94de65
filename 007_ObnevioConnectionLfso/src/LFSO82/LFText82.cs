using LFSO82Lib;
namespace Obnevio.Connection.Lfso.LFSO82
{
  /// <summary> <para>Represents a Long Text or Memo template field</para> 
  /// </summary>
  internal sealed class LFText82 : LFText
  {

    /// <summary>
    /// Constructs an LFText82 object given an ILFText object and the LFConnection that was used to retrieve the ILFText object from the repository.
    /// </summary>
    /// <param name="backingObject"></param>
    /// <param name="conn"></param>
    public LFText82(LFSO82Lib.ILFText backingObject, LFConnection conn) : base(backingObject, conn)
    {
    }

    /// <summary>The underlying ILFText object.</summary>
    private LFSO82Lib.ILFText LFSO
    {
      get
      {
        // The cast assumes the base class holds an ILFText.
        return (LFSO82Lib.ILFText)BackingObject;
      }
    }

    /// <summary>Opens a read stream on the Long Text value.</summary>
    public override LFTextReadStream ReadStream
    {
      get
      {
        // Each read creates a new wrapper around the stream the COM object returns, so callers
        // should keep one instance rather than reading the property again between Open and Close.
        return new LFTextReadStream82(LFSO.ReadStream, Connection);
      }
    }

    /// <summary>Opens a write stream on the Long Text value.</summary>
    public override LFTextWriteStream WriteStream
    {
      get
      {
        // As with ReadStream, every access builds a new wrapper, so Open, Write and Close should
        // all go through the same instance.
        return new LFTextWriteStream82(LFSO.WriteStream, Connection);
      }
    }

    /// <summary>Sets or gets the string value of a Long Text value.</summary>
    public override string Text
    {
      get
      {
        // Reads the whole value as a string in one call, in contrast to the streams, which move it
        // in pieces.
        return LFSO.Text;
      }
      set
      {
        LFSO.Text = value;
      }
    }
  }
}
