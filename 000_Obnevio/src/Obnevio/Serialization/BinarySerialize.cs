using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization.Formatters.Binary;

namespace Obnevio.Serialization
{
    /// <summary>Binary serialization of [Serializable] objects into a deflate-compressed stream.</summary>
    public static class BinarySerialize
    {
        /// <summary>Serializes the object and compresses it; the stream is returned at position 0.</summary>
        public static MemoryStream SerializeToCompressedMemoryStream(object value)
        {
            MemoryStream result = new MemoryStream();
            using (DeflateStream deflate = new DeflateStream(result, CompressionMode.Compress, true))
            {
                new BinaryFormatter().Serialize(deflate, value);
            }
            result.Position = 0;
            return result;
        }

        /// <summary>Reads back what SerializeToCompressedMemoryStream wrote, from the stream's current position.</summary>
        public static T DeserializeCompressedMemoryStream<T>(this Stream stream)
        {
            using (DeflateStream deflate = new DeflateStream(stream, CompressionMode.Decompress, true))
            {
                return (T)new BinaryFormatter().Deserialize(deflate);
            }
        }
    }
}
