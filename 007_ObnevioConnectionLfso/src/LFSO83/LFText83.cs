using LFSO83Lib;
namespace Obnevio.Connection.Lfso.LFSO83
{
  /// <summary> <para>Represents a Long Text or Memo template field</para> 
  /// </summary>
  internal sealed class LFText83 : LFText
  {

    /// <summary>
    /// Constructs an LFText83 object given an ILFText object and the LFConnection that was used to retrieve the ILFText object from the repository.
    /// </summary>
    /// <param name="backingObject"></param>
    /// <param name="conn"></param>
    public LFText83(LFSO83Lib.ILFText backingObject, LFConnection conn) : base(backingObject, conn)
    {
    }

    /// <summary>The underlying ILFText object.</summary>
    private LFSO83Lib.ILFText LFSO
    {
      get
      {
        // The cast assumes the base class holds an ILFText.
        return (LFSO83Lib.ILFText)BackingObject;
      }
    }

    /// <summary>Opens a read stream on the Long Text value.</summary>
    public override LFTextReadStream ReadStream
    {
      get
      {
        // Each read creates a new wrapper around the stream the COM object returns, so callers
        // should keep one instance rather than reading the property again between Open and Close.
        return new LFTextReadStream83(LFSO.ReadStream, Connection);
      }
    }

    /// <summary>Opens a write stream on the Long Text value.</summary>
    public override LFTextWriteStream WriteStream
    {
      get
      {
        // As with ReadStream, every access builds a new wrapper, so Open, Write and Close should
        // all go through the same instance.
        return new LFTextWriteStream83(LFSO.WriteStream, Connection);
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
