namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Specifies the origin where the seek operation begins.
    /// </summary>
    public enum LFSeekOrigin
    {
        /// <summary>
        /// Begin seeking from the start of the file.
        /// </summary>
        Set = 0,
        /// <summary>
        /// Begin seeking from the current position in the file.
        /// </summary>
        Current = 1,
        /// <summary>
        /// Begin seeking from the end of the file.
        /// </summary>
        End = 2
    }
}
