namespace Obnevio.Connection.Lfso
{
    /// <summary>
    ///Stores constants that are used throughout the project.
    /// </summary>
    public class LFConstants
    {
        /// <summary>
        /// The buffer size for all file stream reads and writes (128 * 1024 = 131072 bytes).
        /// </summary>
        public const int StandardStreamBufferLength = 131072;
    }
}
