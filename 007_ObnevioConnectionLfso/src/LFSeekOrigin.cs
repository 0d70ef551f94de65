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
        End = 2,
        /// <summary>
        /// The other names that the callers give these origins.
        /// </summary>
        Start = Set,
        LF_SEEK_ORIGIN_SET = Set,
        LF_SEEK_ORIGIN_CUR = Current,
        LF_SEEK_ORIGIN_END = End
    }
}
